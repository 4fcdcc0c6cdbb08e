/*
 * Shows a mail count as decimal text on the first Text component found on or under MailButton, and
 * does nothing when there is none.
 */
using UnityEngine;
using UnityEngine.UI;

using Machikoro;

namespace UI
{
	public class OptionMailRoot : EngineBehaviour
	{
		public GameObject MailButton;

		//--------------------------------
		/// <summary>
		/// メール数を設定する
		/// </summary>
		//--------------------------------
		public void SetMailCount(int count)
		{
			var text = MailButton.GetComponentInChildren<Text>();
			if (null != text)
			{
				text.text = "" + count;
			}
		}
	}
}
