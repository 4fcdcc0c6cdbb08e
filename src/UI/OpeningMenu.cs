/*
 * Shows and hides the opening menu object and passes animation control to an optional
 * OpeningMenuAnimation. If no animator is assigned, starting the animation does nothing to it and
 * IsPlayingAnimation returns false.
 */
using Machikoro;


namespace UI
{
	public class OpeningMenu : EngineBehaviour
	{
		public OpeningMenuAnimation Animator;
		public UnityEngine.ParticleSystem CloudEffect;

		private void Awake()
		{
		}

		private void Start()
		{
		}

		private void Update()
		{
		}

		/// <summary>
		/// メニューを表示する
		/// </summary>
		public void ShowMenu()
		{
			gameObject.SetActive(true);
		}

		/// <summary>
		/// メニューを非表示にする
		/// </summary>
		public void HideMenu()
		{
			// The animator's flag is reset before the object is deactivated, so IsPlayingAnimation
			// returns false after hiding even if the end of the animation was never reported.
			if (Animator != null)
			{
				// アニメーター初期化
				Animator.ResetAnimationState();
			}

			gameObject.SetActive(false);
		}

		/// <summary>
		/// オープニングアニメーションを開始する
		/// </summary>
		public void StartOpenAnimation()
		{
			if (Animator != null)
			{
				Animator.StartOpenAnimation();
			}

			if (CloudEffect != null)
			{

			}
		}

		/// <summary>
		/// オープニングアニメーションを再生中であるか
		/// </summary>
		public bool IsPlayingAnimation()
		{
			if (Animator != null)
			{
				return Animator.IsPlayingAnimation();
			}

			return false;
		}
	}
}
