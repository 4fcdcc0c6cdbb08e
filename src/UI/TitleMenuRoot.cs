using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	/// <summary>
	/// Title banner of the common menu: the screen name and an optional sub title. Screens set
	/// the texts, then show it; the texts reach the labels when the banner is shown.
	/// </summary>
	public class TitleMenuRoot : EngineBehaviour
	{
		public Text TitleText;
		public Text SubTitleText;
		public Animator Animator;

		static readonly int AnimationNameHash_MenuTitleIn	= Animator.StringToHash("Base Layer.MenuTitleIn");
		static readonly int AnimationNameHash_MenuTitleOut	= Animator.StringToHash("Base Layer.MenuTitleOut");

		string title = string.Empty;
		string subTitle = string.Empty;

		/// <summary>
		/// メニュータイトルの文章をセット。
		/// </summary>
		public void SetTitle(string text)
		{
			title = text ?? string.Empty;
		}

		/// <summary>
		/// サブタイトルの文章をセット。空なら非表示。
		/// </summary>
		public void SetSubTitle(string text)
		{
			subTitle = text ?? string.Empty;
		}

		/// <summary>
		/// メニューを表示。isFirstFrame shows the banner at once without the in animation;
		/// updateLabels false keeps the texts already on the labels.
		/// </summary>
		public void ShowMenu(bool isFirstFrame, bool updateLabels = true)
		{
			if (updateLabels)
			{
				UpdateLabels();
			}
			gameObject.SetActive(true);
			if (!isFirstFrame && Animator != null)
			{
				Animator.Play(AnimationNameHash_MenuTitleIn);
			}
		}

		/// <summary>
		/// メニューを非表示。updateLabels also clears the sub title, so the next screen starts
		/// with the title alone.
		/// </summary>
		public void HideMenu(bool updateLabels = true)
		{
			if (updateLabels)
			{
				subTitle = string.Empty;
			}
			if (Animator != null && gameObject.activeSelf)
			{
				Animator.Play(AnimationNameHash_MenuTitleOut);
			}
			gameObject.SetActive(false);
		}

		public bool IsClosed()
		{
			return !gameObject.activeSelf;
		}

		void UpdateLabels()
		{
			if (TitleText != null)
			{
				TitleText.text = title;
			}
			if (SubTitleText != null)
			{
				SubTitleText.text = subTitle;
				SubTitleText.gameObject.SetActive(!string.IsNullOrEmpty(subTitle));
			}
		}
	}
}
