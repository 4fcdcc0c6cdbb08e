/*
 * Plays paged text one character at a time. AddText splits input into pages, ShowMenu moves to
 * OpenWait, and the next Tick resets the indexes and enters Speaking; a page that is fully typed
 * waits in NextWait. The Next button first completes the current page, then plays a sound and
 * moves to the next page, or to End after the last. Clicks during OpenWait are consumed without
 * effect.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class TalkMessageWindow : EngineBehaviour
	{
		private const string Delimiter = "----";
		/// <summary>
		/// Pages are split on a line holding only "----".
		/// </summary>
		static string[] kFeedPage = new string[] { "\n" + Delimiter + "\n" };
		
		
		protected enum State
		{
			End,
			OpenWait,
			Speaking,
			NextWait,
		}
		protected State CurrentState { get; set; }

		public Text Info;
		public Text Name;

		public GameObject NextButton;
		
		private int currentTextIndex;
		private string viweText;
		private int currentMessageIndex;
		private float currentTime;
		private List<string> textList = new List<string>();
		private float speed = 0.05f;


		#region
		public virtual bool IsPlaying()
		{
			return CurrentState != State.End;
		}
		public virtual bool IsOpened()
		{
			// Relies on enum order: true for Speaking and NextWait only.
			return (int)CurrentState >= (int)State.Speaking;
		}
		public virtual bool IsShowing()
		{
			return this.gameObject.activeSelf;
		}

		public virtual void ShowMenu()
		{
			this.gameObject.SetActive(true);
			CurrentState = State.OpenWait;
		}
		public virtual void HideMenu()
		{
			this.gameObject.SetActive(false);
			CurrentState = State.End;
		}

		public virtual void SetName(string name)
		{
			if(Name != null)
			{
				Name.text = name;
			}
		}

		public virtual void AddText(string text)
		{
			if(string.IsNullOrEmpty(text))
			{
				return;
			}
			// Line endings become "\n" first so the delimiter matches; "A\r\n----\r\nB" becomes
			// pages "A" and "B". Each call appends pages to those already queued.
			var delimiteredText = text.Replace("\r\n", "\n");
			delimiteredText = delimiteredText.Replace("\r", "\n");

			string[] texts = delimiteredText.Split(kFeedPage, System.StringSplitOptions.None);
			for(int i = 0, n = texts.Length; i < n; ++i)
			{
				textList.Add(texts[i]);
			}
		}

		public virtual void ClearText()
		{
			textList.Clear();
			SetText(string.Empty);
			currentTextIndex = 0;
			currentMessageIndex = 0;
			currentTime = 0;
		}

		public virtual void SetMessageSpeed(float second)
		{
			speed = second;
		}
		#endregion

		// Use this for initialization
		void Awake()
		{
			Init();
		}

		// Update is called once per frame
		void Update()
		{
			Tick();
		}

		#region
		protected virtual void Init()
		{
			CurrentState = State.End; 
			RegisterButtons(this.gameObject);
		}

		protected virtual void Tick()
		{
			switch( CurrentState )
			{
			case State.OpenWait:
					ExecOpenWait();
				break;
			case State.Speaking:
					ExecSpeaking();
				break;
			case State.NextWait:
					ExecNextWait();
				break;
			default:
				break;
			}
		}
		public override bool ButtonClicked(ButtonBase buttonPressed)
		{
			if(CurrentState == State.OpenWait)
			{
				return true;
			}
			if(buttonPressed.ButtonID == EButtonID.Common_Next)
			{
				ExecClicked();
				return true;
			}
			return false;
		}


		public void EndAllMessage()
		{
			// Ends the sequence without hiding the window or clearing the queued pages.
			CurrentState = State.End;
		}

		public void ExecClicked()
		{
			if(CurrentState == State.Speaking)
			{
				viweText = textList[currentTextIndex];
				SetText(viweText);
				CurrentState = State.NextWait;
			}
			else if(CurrentState == State.NextWait)
			{
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_01);
				//---
				currentTextIndex++;
				// With 3 pages, a click on the third raises the index to 3 and ends.
				if(currentTextIndex < textList.Count)
				{
					currentMessageIndex = 0;
					currentTime = 0;
					viweText = string.Empty;
					SetText(viweText);
					CurrentState = State.Speaking;
				}
				else
				{
					CurrentState = State.End;
				}
			}
		}


		protected void ExecOpenWait()
		{
			CurrentState = State.Speaking;
			currentTextIndex = 0;
			currentMessageIndex = 0;
			currentTime = 0;
			viweText = string.Empty;
			SetText(viweText);
		}
		
		protected void ExecSpeaking()
		{
			// With no pages queued the window goes straight to NextWait, and the next click ends
			// it.
			if(currentTextIndex >= textList.Count)
			{
				CurrentState = State.NextWait;
				return;
			}

			if(currentMessageIndex < textList[currentTextIndex].Length)
			{
				currentTime += Engine.GameDeltaTime;
				// speed is seconds per character: at 0.05 about 20 characters a second appear,
				// never more than one per frame.
				if(currentTime < speed)
				{
					return;
				}
				currentTime = 0;

				viweText += textList[currentTextIndex][currentMessageIndex];
				SetText(viweText);				
				currentMessageIndex++;
			}
			else
			{
				CurrentState = State.NextWait;
			}

		}

		protected void ExecNextWait()
		{
			//現状特に処理は行わない
		}

		protected void SetText(string text)
		{
			if(Info == null)
			{
				return;
			}

			Info.text = text;
		}
		#endregion
	}

}
