/*
 * Shows the login bonus window: it builds the menu from a prefab picked by the bonus id, then
 * moves it through WindowState values once per Tick. Init builds the menu and sets the first card.
 * FadeIn fills the card items and plays the stamp sound. Tick waits for the open animation and the
 * stamp, then turns on the buttons and the passport panel and enters Ready. Button clicks act only
 * in Ready and can start a card flip or a close. FadeOut plays the close animation, and Uninit
 * destroys the instance. Both tell the view model the menu is complete.
 */
using DeNA.Anjin.Utilities;
using Machikoro;
using UI;
using UnityEngine;

namespace UiScene
{
	public class LogInBonusMenuView : UiSceneView
	{
		private LogInBonusMenuViewModel viewModel;
		/// <summary>
		/// Component on the created instance; it is null when creation failed, and FadeIn and
		/// FadeOut check that to skip their work.
		/// </summary>
		private LogInBonusMenu logInBonusMenu;
		private GameObject loginBonusObj;
		/// <summary>
		/// True while the current page's card is shown and false for the next page's card; it flips
		/// on each card change.
		/// </summary>
		private bool isCurrentPage;

		public enum WindowState
		{
			StartError,
			WindowAnimeEndWait,
			IconMarkEndWait,
			StampAnimWait,
			StampAnimeEndWait,
			CardChangeStart,
			CardOutAnimeWait,
			CardInAnimeWait,
			Ready,
			WindowCloseStart,
			WindowCloseEnd,
			End
		}

		LogInBonusMenuView.WindowState WindowStatus;

		/// <summary>
		/// Seconds left before the stamp plays in StampAnimWait, reduced by Engine.GameDeltaTime
		/// each Tick.
		/// </summary>
		private float waitTime = 0;

		protected override bool Init( bool isFirstFrame )
		{
            viewModel = GetViewModel<LogInBonusMenuViewModel>();

			isCurrentPage = true;

            if (!CreateMenuRoot(viewModel.LoginBonusViewModel.Id))
            {
                // Tick sees StartError, calls OnBack once and moves to End, so a missing prefab
                // closes the scene instead of stalling it.
                WindowStatus = WindowState.StartError;
                return true;
            }

			logInBonusMenu.SetButtonEnable( false );
			logInBonusMenu.ChangeNowNextLoginBonusCard( isCurrentPage );
			logInBonusMenu.SetActivePassportMenu( false );

			// スタンプが押下されるときはスタンプ表示してはいけない
			if ( !viewModel.PlaysStampAnim )
			{
				logInBonusMenu.StampAnimation( LogInBonusMenuStamp.StampAnimNameNum.IdleStamp, viewModel.RewardIndex );
			}

			WindowStatus = WindowState.WindowAnimeEndWait;
			return true;
		}

		/// <summary>
		/// Returns false when the instance is null or lacks a LogInBonusMenu; in the second case
		/// the instance is destroyed, so neither failure leaves an object behind.
		/// </summary>
		bool CreateMenuRoot( int bonusId )
		{
			// 重複の削除
			DeleteMenu();

            var loginBonusPrefab = ResourceManager.GetLoginBonusPrefab( bonusId );
			// 新たに生成
			loginBonusObj = EngineBehaviour.InstantiateUiPrefab( loginBonusPrefab, true );
			if ( loginBonusObj == null )
			{
				return false;
			}

			// ログインボーナスメニュー
			logInBonusMenu = loginBonusObj.GetComponent<LogInBonusMenu>();
			if ( logInBonusMenu == null )
			{
				DeleteMenu();
				return false;
			}

			logInBonusMenu.RegisterButtons( loginBonusObj );

			return true;
		}

		/// <summary>
		/// Both fields are null-checked, so a second call, or a call before any menu exists, does
		/// nothing.
		/// </summary>
		void DeleteMenu()
		{
			if ( logInBonusMenu != null )
			{
				logInBonusMenu = null;
			}

			if ( loginBonusObj != null )
			{
				UnityEngine.Object.DestroyObject( loginBonusObj );
				loginBonusObj = null;
			}
		}

		/// <summary>
		/// It finishes at once when no menu exists. Otherwise it does its setup on the first frame
		/// and returns true on the next.
		/// </summary>
		protected override bool FadeIn( bool isFirstFrame )
		{
			if ( logInBonusMenu == null )
			{
				return true;
			}
            
			if ( isFirstFrame )
			{
				// スタンプ押下SE再生
				if ( viewModel.PlaysStampAnim )
				{
					AudioManager.PlaySystemSound( 625, 1f, false );
				}

				// 今ページは現在ページか
				SetLoginBonusCardItem( isCurrentPage, viewModel.PlaysStampAnim );

				// アイコンのマーク替えを行う
				if ( viewModel.PlaysStampAnim )
				{
					// The mark is set only when the index is within the current page. For example,
					// PageSize 7 with RewardIndex 7 marks nothing.
					if ( viewModel.RewardIndex < viewModel.PageSize )
					{
						logInBonusMenu.SetNextGetItemMark( viewModel.RewardIndex, true );
					}
				}

				WindowStatus = WindowState.WindowAnimeEndWait;
				return false;
			}
			return true;
		}

		protected override void OnTopSceneChanged( bool isTopScene )
		{
		}

		protected override void Tick( bool isFirstFrame )
		{
			switch ( WindowStatus )
			{
			case WindowState.StartError:
				//窓起動待ちを作成した場合、起動途中からウィンドウをトップから消す。
				OnBack();
				WindowStatus = WindowState.End;
				break;

			case WindowState.WindowAnimeEndWait:
				// 窓開閉アニメーション終了待ち
				if ( !logInBonusMenu.IsPlayingStartAnim() )
				{
					// Init and FadeIn both set WindowAnimeEndWait; this Stamp call runs only when
					// PlaysStampAnim is set, and StampAnimeEndWait only waits on it then.
					if ( viewModel.PlaysStampAnim )
					{
						logInBonusMenu.StampAnimation( LogInBonusMenuStamp.StampAnimNameNum.Stamp, viewModel.RewardIndex );
					}
					WindowStatus = WindowState.StampAnimeEndWait;
				}
				break;

			// Waits until the marker animation at RewardIndex stops. It then goes to the timed
			// wait, or plays the idle stamp when no stamp is pressed.
			case WindowState.IconMarkEndWait:
				// アイコンのマーク替えアニメーション終了待ち
				if ( !logInBonusMenu.IsPlayMarkerAnim( viewModel.RewardIndex ) )
				{
					// スタンプが押下される場合はウエイトを入れる
					if ( viewModel.PlaysStampAnim )
					{
						waitTime = 0.35f;
						WindowStatus = WindowState.StampAnimWait;
					}
					else // スタンプが押下されない場合は直に待機アニメーションを行う
					{
						logInBonusMenu.StampAnimation( LogInBonusMenuStamp.StampAnimNameNum.IdleStamp, viewModel.RewardIndex );
						WindowStatus = WindowState.StampAnimeEndWait;
					}
				}
				break;

			case WindowState.StampAnimWait:
				// ウエイト処理
				if ( waitTime > 0 && InputManager.IsInputNone( 0, true ) )
				{
					waitTime -= Engine.GameDeltaTime;
				}
				else
				{
					logInBonusMenu.StampAnimation( LogInBonusMenuStamp.StampAnimNameNum.Stamp, viewModel.RewardIndex );
					WindowStatus = WindowState.StampAnimeEndWait;
				}
				break;

			case WindowState.StampAnimeEndWait:
				// スタンプ押下アニメーション、スタンプアニメーションが終わり終わり、パッシブメニュー処理へ
				bool stamp = viewModel.PlaysStampAnim ? !logInBonusMenu.IsPlayingStampAnim( viewModel.RewardIndex ) : true;
				bool anim = !logInBonusMenu.IsPlayingAnim();

				if ( stamp && anim )
				{
					logInBonusMenu.SetButtonEnable( true );	// ボタンの有効
					logInBonusMenu.SetPageButtonEnable( viewModel.IsExistNext ); //左右ボタンの処理

					// Passport and Event share the same panel and differ only in the limit text;
					// other bonus types leave the panel hidden, as Init set it.
					bool isPassport = logInBonusMenu.BonusType == LoginBonusType.Passport;
					bool isEvent = logInBonusMenu.BonusType == LoginBonusType.Event;
					if ( isPassport )
					{
						logInBonusMenu.SetActivePassportMenu( isPassport );
						logInBonusMenu.UpdatePassportText( viewModel.GetPassportLimitTimeText() );
					}
					else if ( isEvent )
					{
						logInBonusMenu.SetActivePassportMenu( isEvent );
						logInBonusMenu.UpdatePassportText( viewModel.GetLimitTimeText() );
					}

					WindowStatus = WindowState.Ready;
				}
				break;

			case WindowState.Ready:
				// なにもしない無限ループ
				break;

			case WindowState.CardChangeStart:
				// カードを切り替えるボタンが押されて非常に短い時間だけこの状態になる
				logInBonusMenu.InfoSpaceCardAnim( false );
				WindowStatus = WindowState.CardOutAnimeWait;
				break;

			case WindowState.CardOutAnimeWait:
				// カードを切り替えるボタンが押された場合、カードアウトアニメーションが終わるとこの状態になる

				// カードアウトアニメーションが終わったら、次カードを現在カードにして、現カードのアイテムをセットして、
				if ( !logInBonusMenu.IsPlayingAnimInfoSpace() )
				{
					// The page flips only after the out animation ends, so the old items are never
					// swapped while still visible.
					isCurrentPage = !isCurrentPage;

					logInBonusMenu.ChangeNowNextLoginBonusCard( isCurrentPage );

					// Passes false so the stamp animation never replays when the player returns to
					// a page.
					SetLoginBonusCardItem( isCurrentPage, false );

					logInBonusMenu.InfoSpaceCardAnim( true );
					WindowStatus = WindowState.CardInAnimeWait;
				}
				break;

			case WindowState.CardInAnimeWait:
				// カードinアニメーションが終了した場合

				if ( !logInBonusMenu.IsPlayingAnimInfoSpace() )
				{
					WindowStatus = WindowState.Ready;
				}
				break;

			// Entered from PutClose. It waits for any running animation, then WindowCloseEnd waits
			// again before EndMenu and a second OnBack.
			case WindowState.WindowCloseStart:
				if ( !logInBonusMenu.IsPlayingAnim() )
				{
					WindowStatus = WindowState.WindowCloseEnd;
				}
				break;

			case WindowState.WindowCloseEnd:
				if ( !logInBonusMenu.IsPlayingAnim() )
				{
					logInBonusMenu.EndMenu();
					OnBack();
				}
				break;
			}
		}
		protected override bool FadeOut( bool isFirstFrame )
		{
			if ( logInBonusMenu == null )
			{
                viewModel.SetMenuComplete();
				return true;
			}

			if ( isFirstFrame )
			{
				logInBonusMenu.StartCloseAnimation();

				return false;
			}

			if ( logInBonusMenu.IsPlayingAnimation() )
			{
				return false;
			}

			logInBonusMenu.HideMenu();

            viewModel.SetMenuComplete();
			return true;
		}

		public override void Uninit()
		{
			if ( logInBonusMenu != null )
			{
				logInBonusMenu.HideMenu();
			}

			// 重複の削除
			DeleteMenu();

            if (viewModel != null)
            {
                viewModel.SetMenuComplete();
            }
        }

		public override bool OnButtonClicked( ButtonBase buttonPressed )
		{
			// Clicks during opening, stamping, card flips or closing are ignored, which keeps the
			// state sequence from being interrupted.
			if ( WindowStatus != WindowState.Ready )
			{
				return false;
			}

			CardDetailPopup detailWindow = UIManager.Instance.GetBuildingWindow();

            // The inner if belongs to the outer one. When a detail popup is open and not complete,
            // Back or any click while it is active only hides the popup and consumes the click.
            if (detailWindow != null)
                if (!detailWindow.IsMenuComplete && (buttonPressed.ButtonID == EButtonID.Common_Back || detailWindow.gameObject.activeSelf))
                {
                    detailWindow.HideMenu();
                    return true;
                }
			switch ( buttonPressed.ButtonID )
			{
			case EButtonID.Login_Bonus_NextCard:	// 次、前のカードへ切り替える
				PutNextButton();
				return true;

			case EButtonID.Login_Bonus_Close:		// 窓を閉じると、窓の背景に触ると
				PutClose();
				return true;

			case EButtonID.Login_Bonus_PassportShop:
				PutPassportShop();
				return true;

			case EButtonID.Building_Type:
				PutCardButton( buttonPressed, detailWindow );
				return true;

			case EButtonID.Mission_ItemIcon:
				{
					// The icon's item is looked up on its ancestors. The click is consumed even
					// when no item is found or the flag data is missing.
					LogInBonusMenuItem logInItem = buttonPressed.GetComponentInParent<LogInBonusMenuItem>();
					if ( logInItem != null )
					{
						// フラッグ
						if ( logInItem.ItemType == ItemType.Flag )
						{
							AudioManager.PlaySystemSound( 3, 1f, false );
							FlagData config = ResourceManager.FlagDatabase.GetData( logInItem.ItemId );
							if ( config != null )
							{
								// The flag id is converted with the flag type before being passed
								// to the title detail window.
								int id = FlagTypeUtils.FlagIdToId( config.Type, logInItem.ItemId );

								var vm = GetViewModel<PlayerTitleDetailWindowViewModel>( (int)UiSceneId.PlayerTitleDetailWindow );
								vm.Setup( id );

								UiSceneManager.Instance.CreateScene( (int)UiSceneId.PlayerTitleDetailWindow , SceneId , false );
							}
						}
						// アイテム
						else if ( logInItem.ItemType == ItemType.Item )
						{
							AudioManager.PlaySystemSound( 3, 1f, false );
							var vm = GetViewModel<UiSceneItemDetaileWindowViewModel>( (int)UiSceneId.ItemDetaileWindow );
							vm.Setup( logInItem.ItemId, logInItem.ItemNum );
							UiSceneManager.Instance.CreateScene( (int)UiSceneId.ItemDetaileWindow , SceneId , false );
						}
					}
					return true;
				}
			default:
				// Unhandled buttons go to the base class; the click is reported as handled only if
				// the base handled it.
				if ( base.OnButtonClicked( buttonPressed ) )
				{
					return true;
				}
				break;
			}

			return false;
		}

		/// <summary>
		/// 次、前ボタンが押下された時の処理
		/// </summary>
		void PutNextButton()
		{
			AudioManager.PlaySystemSound( 3, 1f, false );
			WindowStatus = WindowState.CardChangeStart;
		}

		/// <summary>
		/// ウィンドウ閉じるボタン押された時の処理
		/// </summary>
		void PutClose()
		{
			AudioManager.PlaySystemSound( 3, 1f, false );
			// Only Ready starts the close, so a second click after the state has moved on plays
			// the sound but does nothing else.
			switch ( WindowStatus )
			{
			case WindowState.Ready:
				WindowStatus = WindowState.WindowCloseStart;
				OnBack();
				break;
			}
		}
        /// <summary>
        /// シルバーパスポートボタン押下
        /// </summary>
        void PutPassportShop()
        {
            AudioManager.PlaySystemSound(3, 1f, false);
            OpenPassportShop();
        }

		/// <summary>
		/// カードボタン押下
		/// </summary>
		/// <param name="buttonPressed">プレスしたボタン</param>
		void PutCardButton( ButtonBase buttonPressed, CardDetailPopup detailWindow )
		{
			AudioManager.PlaySystemSound( 3, 1f, false );

			if ( detailWindow != null )
			{
				// windowを開く
				detailWindow.ShowMenu( CardDetailBase.SoundMode.Anytime );
				// Assumes the pressed Building_Type button carries a BuildingListButton to supply
				// the card.
				BuildingListButton listButton = buttonPressed.GetComponent<BuildingListButton>();
				detailWindow.SetCard( listButton.GetCard(), false );
			}
		}

		/// <summary>
		/// 表示しているページに対して LoginBonusMenu の UIProperties にデータをセットする
		/// </summary>
		/// <param name="showsCurrentPage">今ページ表示か</param>
		/// <param name="playsStampAnim">スタンプアニメ再生するか</param>
		void SetLoginBonusCardItem( bool showsCurrentPage, bool playsStampAnim )
		{
			// 今ページが現在ページであるか
			var itemList = showsCurrentPage ? viewModel.BonusItemList : viewModel.NextBonusItemList;
			// For the next page the index is moved back by one page. For example, RewardIndex 9
			// with PageSize 7 gives 2.
			var rewardIndex = showsCurrentPage ? viewModel.RewardIndex : viewModel.RewardIndex - viewModel.PageSize;

			logInBonusMenu.CheckBonusItemsList( itemList , rewardIndex , viewModel.LoginBonusType , playsStampAnim , viewModel.IsFlare );
		}

		public override bool OnButtonHeld( ButtonBase buttonPressed )
		{
			return false;
		}

		private void SetOtherButtonsActive( bool set )
		{
            EngineSingleton<UIManager>.Instance.SetUIEnableState(EUITag.PopUP_Window_Below, set);
		}
        /// <summary>
        /// Sets up the passport shop view model with this scene's id, then opens that scene over
        /// this one.
        /// </summary>
        private void OpenPassportShop()
        {
            AudioManager.PlaySystemSound(3, 1f, false);
            var vm = GetViewModel<ShopMenuPassportViewModel>( (int)UiSceneId.ShopMenuPassport );
            vm.Setup( this.SceneId );
            UiSceneManager.Instance.CreateScene( (int)UiSceneId.ShopMenuPassport , SceneId , false );
        }
	}
}
