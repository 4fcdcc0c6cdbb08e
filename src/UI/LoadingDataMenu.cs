/*
 * Drives the loading screen: a progress bar with a car at its end, info and percent text, and a
 * tip carousel shown through LoadingTipsMenu. Each tip shows for DefaultViewTime seconds; the menu
 * sits in Changing until the tip panel reports View, then counts down in Wait and advances. While
 * waiting, taps on the left or right ranges or horizontal swipes step through tips, and every step
 * restarts the timer. Tips come from ResourceManager.DownloadTipsDatabase, read afresh on each
 * access.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Tips;

namespace UI
{
	public class LoadingDataMenu : EngineBehaviour
	{
		private const float DefaultViewTime = 7;
		enum State
		{
			None = 0,
			Wait,
			Changing,
		}

		public GameObject Bar;
		public Text InfoText;
		public Text RateText;

		public LoadingTipsMenu TipsMenu;

		public GameObject Car;


		//---
		public RectTransform LeftButtonRange;
		public RectTransform RightButtonRange;

		//---
		State currentState;
		int tipsIndex;
		float waitTime;

		bool isInputBegin;
		bool isInputLeftButton;
		bool isInputRightButton;
		float currentMovementX;
		Vector2 oldInputPos;



		List<DownloadTipsData> DataList
		{
			get
			{
				return ResourceManager.DownloadTipsDatabase == null ? null : ResourceManager.DownloadTipsDatabase.DataList;
			}
		}

		RectTransform BarRectTransform;

		void Awake()
		{
			BarRectTransform = Bar.GetComponent<RectTransform>();

			tipsIndex = 0;
			// Forced so the first tip appears at once without its in-animation.
			ChangeTips(0, true);
		}

		// Use this for initialization
		void Start()
		{
		}

		// Update is called once per frame
		void Update()
		{
			switch (currentState)
			{
			case State.None:
				break;
			case State.Wait:
				if (waitTime > 0)
				{
					UpdateInput();
					waitTime -= Engine.GameDeltaTime;
				}
				else
				{
					UpdateChangeBanner();
				}
				break;
			case State.Changing:
				// Resets the gesture once the finger lifts, so the next touch in Wait records a
				// fresh start point.
				if (InputManager.IsInputNone(0))
				{
					isInputBegin = false;
				}
				if (TipsMenu.IsView())
				{
					currentState = State.Wait;
				}
				break;
			}
		}

		void UpdateChangeBanner(bool isForce=false)
		{
			if (DataList == null)
			{
				return;
			}
			if (!isForce)
			{
				// With one tip or none there is nothing to rotate, so the timer restarts and the
				// same tip stays.
				if (DataList.Count <= 1)
				{
					waitTime = DefaultViewTime;
					return;
				}
			}
			tipsIndex++;
			// Wraps around: with 3 tips, index 2 steps to 0.
			if (tipsIndex >= DataList.Count)
			{
				tipsIndex = 0;
			}
			
			ChangeTips(tipsIndex, isForce);	
		}

		void ChangeTips(int index, bool isForce=false)
		{
			if(TipsMenu != null)
			{
				TipsMenu.StartTips(DataList[index], isForce);
			}
			waitTime = DefaultViewTime;
			currentState = State.Changing;
		}

		void UpdateCar()
		{
			if (Car == null || BarRectTransform == null)
			{
				return;
			}
			// Places the car at the bar's world x plus its width times the fill scale; x 100,
			// width 400 and rate 0.5 give 300.
			float barScaleX = BarRectTransform.position.x + BarRectTransform.rect.width * BarRectTransform.localScale.x;
			Car.transform.position = new Vector3( barScaleX, Car.transform.position.y, Car.transform.position.z );
		}

		void UpdateInput()
		{
			var inputPosition = InputManager.GetPosition(0);

			if (InputManager.IsInputNone(0))
			{
				// A button press counts only if the touch both started and ended inside the same
				// range.
				if (isInputLeftButton)
				{
					var btnPos = Engine.UiCamera.ScreenToWorldPoint(inputPosition);
					if (IsContainsButton(ref LeftButtonRange, ref btnPos))
					{
						PushedLeftButton();
					}
				}
				else if (isInputRightButton)
				{
					var btnPos = Engine.UiCamera.ScreenToWorldPoint(inputPosition);
					if (IsContainsButton(ref RightButtonRange, ref btnPos))
					{
						PushedRightButton();
					}
				}

				isInputBegin = false;
				isInputLeftButton = false;
				isInputRightButton = false;
				return;
			}


			if (DataList == null || DataList.Count <= 1)
			{
				return;
			}
			
			// The first held frame records the start point and which button range, if any, was
			// touched.
			if (!isInputBegin)
			{
				oldInputPos = inputPosition;
				isInputBegin = true;
				currentMovementX = 0;

				var btnPos = Engine.UiCamera.ScreenToWorldPoint(inputPosition);
				if (IsContainsButton(ref LeftButtonRange, ref btnPos))
				{
					isInputLeftButton = true;
				}
				else if (IsContainsButton(ref RightButtonRange, ref btnPos))
				{
					isInputRightButton = true;
				}

				return;
			}
			
			//---
			var diff = inputPosition - oldInputPos;
			var diffX = diff.x;
			currentMovementX += diffX;
			oldInputPos = inputPosition;

			// Movement accumulates across frames; once it reaches 10 units either way, the latest
			// frame's direction picks the step, e.g. -4, -4, -3 sums to -11 and goes left.
			// Clearing the button flags stops the release from also counting as a tap.
			if(Mathf.Abs(currentMovementX) >= 10)
			{
				var isLeft = diffX < 0;
				if(isLeft)
				{
					PushedLeftButton();
				}
				else
				{
					PushedRightButton();
				}
				isInputLeftButton = false;
				isInputRightButton = false;
				currentMovementX = 0;
			}
		}

		#region
		bool IsContainsButton(ref RectTransform range, ref Vector3 touchPoint)
		{
			if(range == null)
			{
				return false;
			}
			// The touch is made relative to the range's world position and tested against its
			// local rect.
			var convertPos = (touchPoint-range.position);
			return range.rect.Contains(convertPos);
		}
		#endregion

		#region

		public void SetInfoText(string infoText)
		{
			if(InfoText != null)
			{
				InfoText.text = infoText;
			}
		}

		public void SetRateText(float rate)
		{
			if(RateText != null)
			{
				// The cast truncates: 0.456 shows as 45.
				var ratePer = (int)(rate*100);
				var str = ResourceManager.BuiltInTextTable.GetFormatText("LoadingGameRate", ratePer);
				RateText.text = str;
			}
		}

		public void SetBar(float rate)
		{
			Bar.transform.localScale = new Vector3( rate, 1, 1 );

			UpdateCar();
		}


		#endregion

		#region

		public void ShowMenu()
		{
			this.gameObject.SetActive(true);
		}

		public void HideMenu()
		{
			this.gameObject.SetActive(false);
		}


		public void PushedLeftButton()
		{
			tipsIndex--;
			if (tipsIndex < 0)
			{
				tipsIndex = DataList.Count-1;
			}
			ChangeTips(tipsIndex);
		}

		public void PushedRightButton()
		{
			tipsIndex++;
			if (tipsIndex >= DataList.Count)
			{
				tipsIndex = 0;
			}
			ChangeTips(tipsIndex);
		}
		#endregion
	}
}
