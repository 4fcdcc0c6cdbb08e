/*
 * Runs the home top screen as a phased screen. Init caches the view model and the home menu UI,
 * and every later phase relies on them. FadeIn does its work on the first frame only: it runs the
 * view model's one-time setup, rebuilds the four sub menus, and fills the footer, header and
 * player status. Afterwards, Tick polls the view model for changed counts and redraws the sub
 * menus when one changed. A click passes through the top-scene check, the base handler and the
 * bottom-button lock in that order. A sub menu item's id is then cast to the enum of the footer's
 * current sub menu, and the matching screen is opened after its view model is set up.
 */
using UnityEngine;
using UI;
using Machikoro;

namespace UiScene
{
	/// <summary>
	/// Home top screen: the footer tabs with their sub menus (menu, card, social, shop), the
	/// header and player status, and the town's own buttons (avatar, dice, profile, deck, town
	/// edit). The tabs, battle, gacha, mission and team buttons are handled by HomeMenuViewBase;
	/// this screen fills the sub menus and opens the screen of the sub menu item pressed.
	/// </summary>
	public class HomeMenuMainView : HomeMenuViewBase
	{
		/// <summary>
		/// Set in Init. The IsInitialized flag on it keeps its Setup to a single run however often
		/// this screen fades in.
		/// </summary>
		private HomeMenuMainViewModel viewModel;
		private HomeMenuUi homeMenu;

		protected override bool Init(bool isFirstFrame)
		{
			viewModel = GetViewModel<HomeMenuMainViewModel>();
			homeMenu = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
			return true;
		}

		/// <summary>
		/// Returns false on the first frame, so the fade-in completes on the next call. Sub menu
		/// lists, banners and badges are rebuilt on every fade-in, but viewModel.Setup runs only
		/// while IsInitialized is false.
		/// </summary>
		protected override bool FadeIn(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				if (!viewModel.IsInitialized)
				{
					viewModel.Setup();
					viewModel.IsInitialized = true;
				}
				// UpdateSubMenuList must run before ResetSubMenus, so the lists handed to the
				// footer already carry the current mail and friend counts.
				viewModel.UpdateSubMenuList();
				ResetSubMenus();

				homeMenu.FooterMenuRoot.ShowMenu();
				homeMenu.FooterMenuRoot.SetupBanner(viewModel.BannerDataList);
				homeMenu.FooterMenuRoot.SetEnableRanking(viewModel.IsRankingBattleUnlocked);
				homeMenu.FooterMenuRoot.SetMissionCount(viewModel.GetSpecialDataCount());
				// The Menu tab shows the mail count and the Social tab shows the friend count.
				homeMenu.FooterMenuRoot.SetButtonBadgeCount(HomeMenuRoot.BottomButtonType.Menu, MachikoroClient.ViewModel.TotalMailCount);
				homeMenu.FooterMenuRoot.SetButtonBadgeCount(HomeMenuRoot.BottomButtonType.Social, MachikoroClient.ViewModel.HomeFriendBadgeCount);

				GlobalMenuUi globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
				if (globalMenu != null)
				{
					globalMenu.HeaderMenuRoot.HideMenu();
					globalMenu.PlayerStatus.ShowMenu();
					globalMenu.PlayerStatus.SetVisiblePlayerIcon(true);
					globalMenu.Chat.ShowChat(0);
				}

				SetupGlobalChat(true);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Back from a sub screen the footer, status and chat come back and the badges are
		/// refreshed.
		/// </summary>
		protected override void OnTopSceneChanged(bool isTopScene)
		{
			// Footer input follows top-scene state: it is disabled while a sub screen covers home
			// and enabled again on return. The rest runs only on return.
			homeMenu.FooterMenuRoot.SetEnableInput(isTopScene);
			if (!isTopScene)
			{
				return;
			}
			homeMenu.FooterMenuRoot.ShowMenu();
			// The mission count is read again on every return, so a screen opened from here can
			// change it.
			homeMenu.FooterMenuRoot.SetMissionCount(viewModel.GetSpecialDataCount());

			GlobalMenuUi globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			if (globalMenu != null)
			{
				globalMenu.HeaderMenuRoot.HideMenu();
				globalMenu.PlayerStatus.ShowMenu();
				globalMenu.PlayerStatus.SetVisiblePlayerIcon(true);
			}
		}

		protected override void Tick(bool isFirstFrame)
		{
			base.Tick(isFirstFrame);

			// Badges follow the mail and friend counts; the sub menus are redrawn only when a
			// count changed.
			viewModel.UpdateSubMenuList();
			// ClearReqRefresh runs after the redraw, so the next Tick redraws only if
			// UpdateSubMenuList flags another change.
			if (viewModel.IsRefresh)
			{
				ResetSubMenus();
				homeMenu.FooterMenuRoot.UpdateSubMenu();
				viewModel.ClearReqRefresh();
			}
		}

		/// <summary>
		/// The first frame closes every open sub menu and returns false. The second call ends the
		/// fade-out.
		/// </summary>
		protected override bool FadeOut(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				homeMenu.FooterMenuRoot.CloseAllSubMenu();
				return false;
			}
			return true;
		}

		/// <summary>
		/// True means the click was handled. While another screen is on top, every click is
		/// swallowed here. The base handler (tabs, battle, gacha and so on) goes before the
		/// IsDisableBottomButton lock, so the lock only blocks the buttons handled below.
		/// </summary>
		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			if (!IsTopScene)
			{
				return true;
			}
			if (base.OnButtonClicked(buttonPressed))
			{
				return true;
			}
			if (IsDisableBottomButton)
			{
				return false;
			}

			switch (buttonPressed.ButtonID)
			{
			// The ranking tab's list tabs, its view tabs (this period, the last) and its rewards.
			case EButtonID.Ranking_Tab:
				// A button with this id is cast straight to RankingTag, so it must carry that
				// component.
				homeMenu.RankingMenuRoot.ChangeRanking(((RankingTag)buttonPressed).GetMyTag());
				return true;
			case EButtonID.Ranking_ViewType_Ranking:
				homeMenu.RankingMenuRoot.ChangeViewType(RankingMenuRoot.EViewType.CurrentRanking);
				return true;
			case EButtonID.Ranking_ViewType_OldRanking:
				homeMenu.RankingMenuRoot.ChangeViewType(RankingMenuRoot.EViewType.OldRanking);
				return true;
			case EButtonID.Home_Reward:
				Decide();
				// The reward screen is set up and created with this screen's id through
				// CreateScene rather than ChangeNextScene.
				GetViewModel<UiSceneRankingRewardViewModel>((int)UiSceneId.RankingReward).Setup();
				EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.RankingReward, SceneId);
				return true;
			case EButtonID.Home_SubMenuItem:
				{
					HomeSubMenuListButtonRoot root = buttonPressed.GetComponentInParent<HomeSubMenuListButtonRoot>();
					// The item id lives on the parent HomeSubMenuListButtonRoot's ButtonScript.
					// Without either one, the click is left unhandled and no sound plays.
					if (root == null || root.ButtonScript == null)
					{
						return false;
					}
					// The footer's current sub menu decides which item enum the id is cast to in
					// OpenSubMenuItem.
					HomeMenuRoot.SubMenuType subMenuType = homeMenu.FooterMenuRoot.CurrentSubMenuType;
					PushedBackGround();
					return OpenSubMenuItem(subMenuType, root.ButtonScript.ItemId);
				}
			case EButtonID.Home_Avatar:
				{
					Decide();
					int sceneId = (int)UiSceneId.AvatarSelectMenuMain;
					GetViewModel<AvatarSelectMenuMainViewModel>(sceneId).Setup(true, SceneId);
					ChangeNextScene(sceneId, false);
				}
				return true;
			case EButtonID.Home_Dice:
				{
					Decide();
					int sceneId = (int)UiSceneId.DiceSelectMenuMain;
					GetViewModel<DiceSelectMenuMainViewModel>(sceneId).Setup(true, SceneId);
					ChangeNextScene(sceneId, false);
				}
				return true;
			case EButtonID.Home_Profile:
				Decide();
				OpenProfile(MachikoroClient.ViewModel.PlayerInfo.PlayerId);
				return true;
			case EButtonID.Machi_Deck_Edit:
				{
					Decide();
					int sceneId = (int)UiSceneId.DeckEdit;
					// Deck edit opens on the player's current deck index.
					GetViewModel<UiSceneDeckEditViewModel>(sceneId).Setup(MachikoroClient.ViewModel.CurrentDeckIndex, false, false);
					ChangeNextScene(sceneId, false);
				}
				return true;
			case EButtonID.Machi_Town:
				{
					// Town edit needs the HomeScene's TownEditor and TownCamera. When the engine's
					// scene is not a HomeScene, the click returns false before any sound.
					HomeScene homeScene = Engine.SceneBase as HomeScene;
					if (homeScene == null)
					{
						return false;
					}
					Decide();
					int sceneId = (int)UiSceneId.HomeEdit;
					GetViewModel<UiSceneHomeEditViewModel>(sceneId).SetupTownEdit(homeScene.TownEditor, homeScene.TownCamera);
					ChangeNextScene(sceneId, false);
				}
				return true;
			}
			return false;
		}

		private void ResetSubMenus()
		{
			// Each footer sub menu is filled from its own list on the view model. This runs on
			// fade-in and whenever Tick sees a refresh request.
			homeMenu.FooterMenuRoot.ResetSubMenuItem(HomeMenuRoot.SubMenuType.Menu, viewModel.ETCMenuList);
			homeMenu.FooterMenuRoot.ResetSubMenuItem(HomeMenuRoot.SubMenuType.Card, viewModel.CardMenuList);
			homeMenu.FooterMenuRoot.ResetSubMenuItem(HomeMenuRoot.SubMenuType.Social, viewModel.SocialMenuList);
			homeMenu.FooterMenuRoot.ResetSubMenuItem(HomeMenuRoot.SubMenuType.Shop, viewModel.ShopMenuList);
		}

		/// <summary>
		/// Opens the screen of a sub menu item; the item id is its position in the enum of its
		/// sub menu.
		/// </summary>
		private bool OpenSubMenuItem(HomeMenuRoot.SubMenuType subMenuType, int itemId)
		{
			// Example: in the Card sub menu, item id 2 becomes (CardMenuItemType)2. The ids the
			// view model hands out must follow each enum's order. An unknown sub menu type returns
			// false.
			switch (subMenuType)
			{
			case HomeMenuRoot.SubMenuType.Menu:
				return OpenMenuItem((SubMenuItemType)itemId);
			case HomeMenuRoot.SubMenuType.Card:
				return OpenCardItem((CardMenuItemType)itemId);
			case HomeMenuRoot.SubMenuType.Social:
				return OpenSocialItem((SocialMenuItemType)itemId);
			case HomeMenuRoot.SubMenuType.Shop:
				return OpenShopItem((ShopMenuItemType)itemId);
			}
			return false;
		}

		private bool OpenMenuItem(SubMenuItemType item)
		{
			switch (item)
			{
			case SubMenuItemType.Mail:
				GetViewModel<MailMenuMainViewModel>((int)UiSceneId.MailMenuMain).Setup(MailMenuMainView.ListState.AdminPresent);
				return Open(UiSceneId.MailMenuMain);
			case SubMenuItemType.Option:
				GetViewModel<EtcMenuOptionViewModel>((int)UiSceneId.EtcMenuOption).Setup();
				return Open(UiSceneId.EtcMenuOption);
			case SubMenuItemType.Info:
				GetViewModel<InformationViewModel>((int)UiSceneId.Infomation).Setup();
				return Open(UiSceneId.Infomation);
			case SubMenuItemType.Help:
				GetViewModel<HelpMenuViewModel>((int)UiSceneId.HelpMenu).Setup();
				return Open(UiSceneId.HelpMenu);
			// LoginBonus and Title do not go through Open, so they play the decide sound
			// themselves.
			case SubMenuItemType.LoginBonus:
				// Every login bonus of the player, one card after another over the home (the day's own show has
				// taken them off the play list).
				Decide();
				GetViewModel<LogInBonusDetailViewModel>((int)UiSceneId.LoginBonusDetail).Setup();
				EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.LoginBonusDetail, SceneId);
				return true;
			case SubMenuItemType.AnotherMenu:
				GetViewModel<EtcMenuAnotherViewModel>((int)UiSceneId.EtcMenuAnother).Setup();
				return Open(UiSceneId.EtcMenuAnother);
			case SubMenuItemType.Title:
				Decide();
				// The click result is whatever ChangeTitleLevel returns.
				return ChangeTitleLevel();
			}
			return false;
		}

		private bool OpenCardItem(CardMenuItemType item)
		{
			switch (item)
			{
			case CardMenuItemType.Combine:
				// All four card actions share the combiner list screen and differ only by the mode
				// handed to its view model.
				return OpenCombiner(BuildingCombinerList.EMode.Combine);
			case CardMenuItemType.Evolve:
				return OpenCombiner(BuildingCombinerList.EMode.Evolve);
			case CardMenuItemType.Sell:
				return OpenCombiner(BuildingCombinerList.EMode.Sell);
			case CardMenuItemType.Arousal:
				return OpenCombiner(BuildingCombinerList.EMode.Awaken);
			case CardMenuItemType.PictureBookBuilding:
				GetViewModel<PictureBookMenuMainViewModel>((int)UiSceneId.PictureBook).Setup(EEtcPictureBookItem.Building);
				return Open(UiSceneId.PictureBook);
			case CardMenuItemType.PictureBookChara:
				GetViewModel<PictureBookMenuMainViewModel>((int)UiSceneId.PictureBook).Setup(EEtcPictureBookItem.Chara);
				return Open(UiSceneId.PictureBook);
			}
			return false;
		}

		private bool OpenCombiner(BuildingCombinerList.EMode mode)
		{
			GetViewModel<UiSceneCombinerListViewModel>((int)UiSceneId.CombinerList).Setup(mode);
			return Open(UiSceneId.CombinerList);
		}

		private bool OpenSocialItem(SocialMenuItemType item)
		{
			switch (item)
			{
			case SocialMenuItemType.Team:
				Decide();
				// The decide sound plays first, and ApiTeamProfileMyself's result becomes the
				// click result.
				return ApiTeamProfileMyself();
			case SocialMenuItemType.Friend:
				GetViewModel<FriendMenuViewModel>((int)UiSceneId.FriendMenuMain).Setup(FriendMenuView.ListState.Friend);
				return Open(UiSceneId.FriendMenuMain);
			case SocialMenuItemType.Mute:
				GetViewModel<FriendMenuViewModel>((int)UiSceneId.FriendMenuMain).Setup(FriendMenuView.ListState.Mute);
				return Open(UiSceneId.FriendMenuMain);
			case SocialMenuItemType.FriendSearch:
				GetViewModel<FriendSearchViewModel>((int)UiSceneId.FriendSearchMenu).Setup();
				return Open(UiSceneId.FriendSearchMenu);
			}
			return false;
		}

		private bool OpenShopItem(ShopMenuItemType item)
		{
			switch (item)
			{
			case ShopMenuItemType.Shop:
				GetViewModel<ShopMenuMainViewModel>((int)UiSceneId.ShopMenuMain).Setup();
				return Open(UiSceneId.ShopMenuMain);
			case ShopMenuItemType.KoroTicket:
				GetViewModel<ShopMenuTicketViewModel>((int)UiSceneId.ShopMenuTicket).Setup(SceneId);
				return Open(UiSceneId.ShopMenuTicket);
			case ShopMenuItemType.ItemBox:
				// The item box always opens on the Heart category.
				GetViewModel<ItemBoxViewModel>((int)UiSceneId.ItemBox).Setup(ItemBoxViewModel.ShowItemCategory.Heart);
				return Open(UiSceneId.ItemBox);
			case ShopMenuItemType.Passport:
				GetViewModel<ShopMenuPassportViewModel>((int)UiSceneId.ShopMenuPassport).Setup(SceneId);
				return Open(UiSceneId.ShopMenuPassport);
			}
			return false;
		}

		/// <summary>
		/// Every plain sub menu item ends here: the sound plays, then ChangeNextScene's result is
		/// returned as the click result.
		/// </summary>
		private bool Open(UiSceneId sceneId)
		{
			Decide();
			return ChangeNextScene((int)sceneId, false);
		}

		private static void Decide()
		{
			AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
		}

		// A shortcut closes every screen before it opens its own; Home, the last on the stack, ends too.
		public override bool OnEnd()
		{
			End();
			return true;
		}

		// The global chat's and the promotions' messages show in the footer's chat line.
		protected override void UpdateViewChat(string chat)
		{
			homeMenu.FooterMenuRoot.StartChat(chat);
		}

		protected override bool IsViewingChat()
		{
			return homeMenu.FooterMenuRoot.IsViewingChat();
		}
	}
}
