/*
 * Shows or hides the prompt arrow by activating or deactivating its own GameObject.
 */
namespace UI
{
	using UnityEngine;

	/// <summary>
	/// サイコロふりふりしてくれと促す矢印の制御.
	/// </summary>
	public class DiceRollNavigate : EngineBehaviour
	{
		/// <summary>矢印を表示する.</summary>
		public void ShowMenu()
		{
			this.gameObject.SetActive(true);
		}

		/// <summary>矢印を非表示にする.</summary>
		public void HideMenu()
		{
			this.gameObject.SetActive(false);
		}
	}
}
