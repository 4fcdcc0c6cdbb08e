using System.Collections.Generic;
using Machikoro;

namespace UI
{
	/// <summary>
	/// Talk window of the global menu, played from the talk data: StartPlayTalkData looks up the
	/// rows of a label and shows their messages page by page, with the assignment texts put in
	/// place of {0}, {1} ... (the player's name, a card name).
	/// </summary>
	public class TalkMessageWindowRoot : TutorialMessageWindowRoot
	{
		/// <summary>
		/// 差し込み文字列。index 0 は {0}。
		/// </summary>
		private readonly List<string> assigmentTexts = new List<string>();

		/// <summary>
		/// Hides the window when the last page has been read.
		/// </summary>
		private bool hidesOnEnd;

		public void ResetAssigmentText()
		{
			assigmentTexts.Clear();
		}

		public void SetAssigmentText(string text, int index = 0)
		{
			while (assigmentTexts.Count <= index)
			{
				assigmentTexts.Add(string.Empty);
			}
			assigmentTexts[index] = text ?? string.Empty;
		}

		/// <summary>
		/// Plays the talk rows of the label. clearsText drops the pages still queued; hidesOnEnd
		/// hides the window after the last page; appends adds the pages behind those being played
		/// without restarting the window.
		/// </summary>
		public void StartPlayTalkData(string label, bool clearsText = true, bool hidesOnEnd = false, bool appends = false)
		{
			if (clearsText)
			{
				ClearText();
			}
			this.hidesOnEnd = hidesOnEnd;

			List<string> messages = GetTalkMessages(label);
			for (int i = 0; i < messages.Count; ++i)
			{
				AddText(Assign(messages[i]));
			}

			if (!appends || !IsPlaying())
			{
				ShowMenu();
			}
		}

		/// <summary>
		/// The rows of a label start at the row holding the label and run to its END row or to
		/// the next labelled row.
		/// </summary>
		static List<string> GetTalkMessages(string label)
		{
			var messages = new List<string>();
			TalkDatabase database = ResourceManager.TalkDataBase;
			if (database == null || string.IsNullOrEmpty(label))
			{
				return messages;
			}
			bool inLabel = false;
			for (int i = 0, n = database.DataCount; i < n; ++i)
			{
				TalkData data = database.GetData(i);
				if (data == null)
				{
					continue;
				}
				if (!string.IsNullOrEmpty(data.Label))
				{
					if (inLabel)
					{
						break;
					}
					inLabel = data.Label == label;
				}
				if (!inLabel)
				{
					continue;
				}
				if (data.Command == TalkCommand.END)
				{
					break;
				}
				if (!string.IsNullOrEmpty(data.Message))
				{
					messages.Add(data.Message);
				}
			}
			return messages;
		}

		string Assign(string message)
		{
			for (int i = 0; i < assigmentTexts.Count; ++i)
			{
				message = message.Replace("{" + i + "}", assigmentTexts[i]);
			}
			return message;
		}

		protected override void Tick()
		{
			bool wasPlaying = IsPlaying();
			base.Tick();
			if (wasPlaying && !IsPlaying() && hidesOnEnd)
			{
				HideMenu();
			}
		}
	}
}
