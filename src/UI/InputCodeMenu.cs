/*
 * Runs a text-entry panel. ShowMenu activates it and clears the field, GetInputCode returns the
 * raw text, and Update keeps the OK button interactable only while that text is non-empty. The
 * open, close and info-text helpers follow the pattern of the other menus.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class InputCodeMenu : EngineBehaviour
	{

		public InputField InputField;
		public ButtonBase OKButton;
		public Text InfoText;

		public Animator Animator;

		private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
		private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");

		public string GetInputCode()
		{
			return InputField.text;
		}

		public void ShowMenu()
		{
			gameObject.SetActive(true);

            // Clearing on each show drops any text left over from the previous opening.
            InputField.text = string.Empty;
		}

        public void RestartInput()
        {
            InputField.text = string.Empty;
        }

		public void HideMenu()
		{
			gameObject.SetActive(false);
		}

		public void SetInfoText(string text)
		{
			// InfoText is optional; without it the message is simply dropped.
			if (InfoText != null)
			{
				InfoText.text = text;
			}
		}

		/// <summary>
		/// 開くアニメーションを開始する
		/// </summary>
		public void StartOpenAnimation()
		{
			if (Animator == null)
			{
				return;
			}
		
			Animator.Play(AnimationNameHash_In);
		}

		/// <summary>
		/// 閉じるアニメーションを開始する
		/// </summary>
		public void StartCloseAnimation()
		{
			if (Animator == null)
			{
				return;
			}
		
			Animator.Play(AnimationNameHash_Out);
		}

		/// <summary>
		/// アニメーションが終了しているか判定する
		/// </summary>
		/// <returns></returns>
		public bool IsPlayingAnim()
		{
			if (Animator == null)
			{
				return false;
			}
			if (Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
			{
				return true;
			}
			return false;
		}

		void Update()
		{
			if (!gameObject.activeSelf)
			{
				return;
			}

			if (OKButton != null)
			{
				// An empty field disables OK. Whitespace-only text still enables it, because the
				// text is compared without trimming.
				OKButton.interactable = (InputField.text != string.Empty);
			}
		}
	}
}
