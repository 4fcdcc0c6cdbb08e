/*
 * Detail window for an event shop product. It shows the title, a time-limit label and a stock
 * balloon, plus an optional check button and agreement buttons. ShowMenu activates the window and
 * chooses which of those buttons appear, SetProductInfo fills the texts from a
 * ShopProductViewModel, and the In and Out animations are played and polled separately. IsChecked
 * is the only state the window keeps; it is set through SetCheck, which also toggles the check
 * mark image.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
	/// <summary>
	/// イベントコンテンツ詳細
	/// </summary>
	public class ShopEventContentWindow : EngineBehaviour
	{
		/// <summary>バナー/ShopMenuBanner</summary>
		public Image BannerImage;
		/// <summary>価格表示イメージ</summary>
		public Image PriceImage;
		/// <summary>アニメーター</summary>
		public Animator Animator;
		/// <summary>Title</summary>
		public Text TitleText;
		/// <summary>time limit</summary>
		public Text LimitText;
		/// <summary>BoxBalloonRoot</summary>
		public GameObject BalloonRoot;
		/// <summary>BoxBalloonText</summary>
		public Text BalloonText;

		/// <summary>チェックボタン</summary>
		public GameObject CheckButtonRoot;
		/// <summary>チェックありイメージ</summary>
		public GameObject CheckButtonImageRoot;

		/// <summary>規約ボタン</summary>
		public GameObject[] AgreementButton;

		#region アニメーション

#pragma warning disable 109
		//アニメハッシュ取得
		private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
		private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");
#pragma warning restore 109

		#endregion

		void Awake()
		{
			// IsChecked starts false, so on load the check mark image is hidden to match it.
			SetCheck(IsChecked);
		}

		public void SetCheck(bool check)
		{
			IsChecked = check;
			if (CheckButtonImageRoot != null)
			{
				CheckButtonImageRoot.SetActive(check);
			}
		}

		/// <summary>オープンアニメーション開始</summary>
		public void ShowMenu(bool isEnableCheckButton = false)
		{
			gameObject.SetActive(true);
			if (CheckButtonRoot != null)
			{
				CheckButtonRoot.SetActive(isEnableCheckButton);
			}

			if(AgreementButton != null)
			{
				for(int i = 0; i < AgreementButton.Length; i++)
				{
                    if (AgreementButton[i] == null)
                    {
                        continue;
                    }
                    // Agreement buttons are shown only when the build enables web views; null
                    // entries are skipped.
                    AgreementButton[i].SetActive(BuildConfig.IsWebViewEnabled);
				}
			}
		}

		/// <summary>非表示</summary>
		public void HideMenu()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// 情報セット
		/// </summary>
		/// <param name="product"></param>
		public void SetProductInfo(ShopProductViewModel product)
		{
			if (product == null)
			{
				return;
			}

			if (TitleText != null)
			{
				TitleText.text = product.Title;
			}

			// 期間限定ボタンチェック
			bool isLimitButton = product.EndAt > 0;
			// For novice-only products, the player's novice mode decides instead of EndAt. For
			// example, a novice-only product with EndAt 0 still shows a limit while the player is
			// a novice.
			if (product.IsNoviceOnly)
			{
				isLimitButton = MachikoroClient.ViewModel.PlayerInfo.IsNoviceMode;
			}
			if (isLimitButton)
			{
				if (LimitText != null)
				{
					if (product.IsNoviceOnly)
					{
						// Novice-only products count down to the player's NoviceEndAt rather than
						// to the product's own end time.
						string timeLimit = MachikoroClient.GetTimeShopLimitString(MachikoroClient.ViewModel.PlayerInfo.NoviceEndAt);
						string limitText = ResourceManager.CommonTextTable.GetFormatText("ShopEventContentLimit", timeLimit);
						LimitText.text = limitText;
					}
					else
					{
						string timeLimit = MachikoroClient.GetTimeShopLimitString(product.EndAt);
						string limitText = ResourceManager.CommonTextTable.GetFormatText("ShopEventContentLimit", timeLimit);
						LimitText.text = limitText;
					}
				}
			}
			else
			{
				if (LimitText != null)
				{
					// The text is cleared rather than hidden, so the label from a previous product
					// does not stay on screen.
					LimitText.text = string.Empty;
				}
			}

			// 限定表示バルーン
			bool isLimit = product.StockMax > 0;
			// A StockMax above 0 marks a limited-stock product; the balloon then shows the current
			// Stock through the ShopGachaLimitCount template.
			if (BalloonRoot != null)
			{
				BalloonRoot.SetActive(isLimit);
			}

			if (isLimit)
			{
				if(BalloonText != null)
				{
					BalloonText.text = ResourceManager.CommonTextTable.GetFormatText("ShopGachaLimitCount", product.Stock);
				}
			}
		}

		/// <summary>開くアニメ開始</summary>
		public void StartOpenAnimation()
		{
			if (Animator != null)
			{
				Animator.Play(AnimationNameHash_In);
			}
		}

		/// <summary>閉じるアニメ開始</summary>
		public void StartCloseAnimation()
		{
			if (Animator != null)
			{
				Animator.Play(AnimationNameHash_Out);
			}
		}

		/// <summary>アニメーション中のみtrue</summary>
		public bool IsPlayingAnimation
		{
			get
			{
				if (Animator != null)
				{
					// True while the current state of layer 0 has not finished its first pass,
					// e.g. during the In animation.
					return Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
				}
				return false;
			}
		}


		/// <summary>
		/// チェックしているか
		/// </summary>
		public bool IsChecked
		{
			get;
			private set;
		}
	}
}
