/*
 * Controls a passport status dialog: it sets the dialog's message text, shows or hides it, plays
 * the close state by a precomputed hash, and reports whether layer 0 is still partway through a
 * state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class PassportStatusWindowRoot : EngineBehaviour
	{
		public Text ContentText;
		public Animator animator;

		/// <summary>
		/// Hashed once from the full state path, so Play can target the state without a string
		/// lookup on each call.
		/// </summary>
		private static readonly int AnimationNameHash_PassportConfirmDialogOut =
			Animator.StringToHash("Base Layer.PassportConfirmDialogOut");

		//----------------------------------------------------------
		/// <summary>
		/// 連携中テキストを設定する
		/// </summary>
		//----------------------------------------------------------
		public void SetContentText(string text)
		{
			ContentText.text = text;
		}

		public void PlayOpenAnime()
		{
		}

		//----------------------------------------------------------
		/// <summary>
		/// 開閉アニメーションを開始する
		/// </summary>
		//----------------------------------------------------------
		public void PlayCloseAnime()
		{
			animator.Play(AnimationNameHash_PassportConfirmDialogOut);
		}

		//---------------------------------
		/// <summary>
		/// 開閉アニメーションの再生中かどうかを取得する
		/// </summary>
		//---------------------------------
		public bool isPlayAnim()
		{
			if (animator == null)
			{
				return false;
			}

			// Any state on layer 0 counts here, not only the close state, so this is also true
			// during other states whose normalized time is still below 1.
			var stateInfo = animator.GetCurrentAnimatorStateInfo(0);
			return stateInfo.normalizedTime < 1f; //それぞれのステートの再生時間が1以上かどうか
		}

		public void ShowMenu()
		{
			gameObject.SetActive(true);
		}

		public void HideMenu()
		{
			gameObject.SetActive(false);
		}
	}
}
