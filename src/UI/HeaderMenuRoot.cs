using UnityEngine;

namespace UI
{
	/// <summary>
	/// Header of the global menu holding the back and home buttons. Screens show it on entry and
	/// hide it when they leave or open a full window.
	/// </summary>
	public class HeaderMenuRoot : EngineBehaviour
	{
		public ButtonBase BackButton;
		public ButtonBase HomeButton;
		public Animator Animator;

		static readonly int AnimationNameHash_HeaderIn	= Animator.StringToHash("Base Layer.HeaderIn");
		static readonly int AnimationNameHash_HeaderOut	= Animator.StringToHash("Base Layer.HeaderOut");

		/// <summary>
		/// isFirstFrame shows the header at once, without the in animation.
		/// </summary>
		public void ShowMenu(bool isFirstFrame)
		{
			gameObject.SetActive(true);
			if (!isFirstFrame && Animator != null)
			{
				Animator.Play(AnimationNameHash_HeaderIn);
			}
		}

		public void HideMenu()
		{
			if (Animator != null && gameObject.activeSelf)
			{
				Animator.Play(AnimationNameHash_HeaderOut);
			}
			gameObject.SetActive(false);
		}
	}
}
