/*
 * Builds and drives the home screen's bottom-bar sub menus, badge counts, town name, chat ticker
 * and event banner. Setup creates one sub menu per SubMenuRoot slot in subMenuList. The sub-menu
 * methods call Setup first, so they work even when called before Awake. A SubMenuType value
 * indexes subMenuList, and a BottomButtonType value indexes BottomButtonList. UpdateSubMenu copies
 * each sub menu's badge total onto the bottom button at the same index, and Update shows the back
 * button while any sub menu or the ranking menu is open.
 */
using System.Collections.Generic;
using Machikoro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class HomeMenuRoot : EngineBehaviour
	{
		/// <summary>
		/// 一番下のボタンの種類
		/// </summary>
		public enum BottomButtonType : int
		{
			/// <summary>
			/// None is -1 so it matches no index; the other values index BottomButtonList directly,
			/// so Deck at 5 needs six entries.
			/// </summary>
			None = -1,
			Menu,
			Card,
			Social,
			Shop,
			Gacha,
			Deck,
		}

		/// <summary>
		/// 一時メニューの種類
		/// </summary>
		public enum SubMenuType : int
		{
			/// <summary>
			/// Values index subMenuList and line up with the first four bottom buttons, so
			/// SubMenuRoot needs at least four slots for every type to resolve.
			/// </summary>
			None = -1,
			Menu,
			Card,
			Social,
			Shop,
		}

		private enum AnimationState
		{
			Close,
			StartOpen,
			Opening,
			Opened,
			StartClose,
			Closing,
		}

		// ミッションバッジ
		public HomeButtonBadge MissionBadge;
		// タウン名のRoot
		public GameObject TownNameRoot;
		// タウン名の親
		public Text TownName;
		// ランキング
		public ButtonBase RankingButton;
		// 下のボタンリスト.
		public HomeButtonBadge[] BottomButtonList;
		// サブメニューの戻るボタン
		public GameObject SubMenuBackButtonRoot;

		// サブメニューのPrefab
		public GameObject SubMenuPrefab;
		// サブメニューのRootの親.
		public GameObject[] SubMenuRoot;
		// 写真入力用のPrefab.
		public GameObject CamGesturesPrefab;
		// 写真入力用の親.
		public GameObject CamGesturesRoot;

		// サブメニューの管理用
		private HomeSubMenuRoot[] subMenuList = null;

		// メニュー用画像リスト
		public Sprite[] ImageListMenu;
		// カード用画像リスト
		public Sprite[] ImageListCard;
		// ソーシャル用画像リスト
		public Sprite[] ImageListSocial;
		// ショップ用画像リスト
		public Sprite[] ImageListShop;

		public HomeMenuBannerControl EventBannerControl;

		// グローバルチャット
		public HomeGlobalChat GlobalChat;

		// 現在開いているサブメニューの種類
		public SubMenuType CurrentSubMenuType { get; private set; }

		/// <summary>
		/// Reloads one sub menu's items together with the sprite set for that type; nothing happens
		/// if the list was not built or the slot is empty.
		/// </summary>
		public void ResetSubMenuItem(SubMenuType type, List<HomeSubMenuItem> menuList)
		{			
			if (type == SubMenuType.None)
			{
				return;
			}

			int menu = (int)type;
			if (this.subMenuList != null)
			{
				if (this.subMenuList[menu] != null)
				{
					this.subMenuList[menu].ResetListData(menuList, this.GetImageList(type));
				}
			}
		}

		/// <summary>
		/// Falls back to null for None or any unlisted value.
		/// </summary>
		private Sprite[] GetImageList(SubMenuType type)
		{
			switch (type)
			{
			case SubMenuType.Menu:
				return this.ImageListMenu;
			case SubMenuType.Card:
				return this.ImageListCard;
			case SubMenuType.Social:
                return this.ImageListSocial;
			case SubMenuType.Shop:
                return this.ImageListShop;
			default:
				return null;
			}
		}

		void Awake()
		{
			this.Setup();
		}

		/// <summary>
		/// Once the sub menus are built, the null check makes later calls return at once; if
		/// SubMenuPrefab or SubMenuRoot is unassigned the list stays null and the sub-menu methods
		/// below return their empty results.
		/// </summary>
		private void Setup()
		{
			if (this.subMenuList != null)
			{
				return;
			}

			this.CurrentSubMenuType = SubMenuType.None;

			// 戻るボタンを押したとき用のサブメニュー作成
			if (SubMenuPrefab != null && SubMenuRoot != null)
			{
				int rootLength = this.SubMenuRoot.Length;
				this.subMenuList = new HomeSubMenuRoot[rootLength];
				for (int i = 0; i < rootLength; ++i)
				{
					GameObject obj = EngineBehaviour.InstantiatePrefab(this.SubMenuPrefab, this.SubMenuRoot[i], true);
					// Searching inactive children too finds a sub menu whose root starts hidden; a
					// prefab without the component leaves a null slot, which the callers check.
					this.subMenuList[i] = obj.GetComponentInChildren<HomeSubMenuRoot>(true);

					// Instantiateすると位置が変わるので元に戻しておく
					obj.transform.localPosition = Vector3.zero;
				}
			}

			// カメラのタッチ入力用 Prefab作成
			if (this.CamGesturesPrefab != null)
			{
				this.CamGesturesRoot = EngineBehaviour.InstantiatePrefab(this.CamGesturesPrefab, this.gameObject, true);
			}

			// 数を全部リセットしておく.
			this.ResetButtonBadgeCount();

		}

		// Update is called once per frame
		void Update()
		{	
			// 現在開いている、すべてのメニューが閉じているかどうか
			if (this.SubMenuBackButtonRoot != null)
			{
				// The back button is refreshed only while a ranking menu exists; otherwise it
				// keeps the state OpenSubMenu last gave it.
				HomeRankingMenu homeRanking = UIManager.Instance.GetHomeMenuUi().RankingMenu;
				if (homeRanking != null)
				{
					bool isOpenedRanking = UIManager.Instance.GetHomeMenuUi().RankingMenu.IsOpened;
					this.SubMenuBackButtonRoot.SetActive(this.IsOpenedAnySubMenu() || isOpenedRanking);	
				}
			}
		}

		public void SetEnableInput(bool enable)
		{
			this.Setup();

			UIManager.Instance.GetHomeMenuUi().RankingMenuRoot.SetEnableInput(enable);

			if (this.subMenuList != null)
			{
				for (int i = 0; i < this.subMenuList.Length; ++i)
				{
					if (this.subMenuList[i] != null)
					{
						this.subMenuList[i].SetEnableInputList(enable);	
					}
				}
			}
		}

		public void SetTownNameVisible(bool set)
		{
            this.TownNameRoot.SetActive(set);
		}

		public void SetTownName(string text)
		{
			this.TownName.text = text;
		}

		/// <summary>
		/// 表示.
		/// </summary>
		public void ShowMenu()
		{
			this.gameObject.SetActive(true);
		}

		/// <summary>
		/// 非表示.
		/// </summary>
		public void HideMenu()
		{
			this.gameObject.SetActive(false);
		}

		/// <summary>
		/// ランキング画面へのアクセス権限のボタン.
		/// </summary>
		/// <param name="isEnable">If set to <c>true</c> true.</param>
		public void SetEnableRanking(bool isEnable)
		{
			if (this.RankingButton != null)
			{
				this.RankingButton.interactable = isEnable;	
			}
		}
		/// <summary>
		/// ランキング画面が開いていたら.
		/// </summary>
		public bool IsOpenedRanking()
		{
			HomeRankingMenu homeRanking = UIManager.Instance.GetHomeMenuUi().RankingMenu;
			// Unity's object-to-bool conversion also treats a destroyed ranking menu as closed.
			if (homeRanking)
			{
				return (homeRanking.IsOpened);	
			}
			return false;
		}

		/// <summary>
		/// サブメニュー（ボタンを押すと開くメニュー）を取得
		/// </summary>
		/// <returns>The sub menu.</returns>
		/// <param name="menuType">Menu type.</param>
		public HomeSubMenuRoot GetSubMenu(SubMenuType menuType)
		{
			this.Setup();

			if (this.subMenuList == null || menuType == SubMenuType.None)
			{
				return null;
			}
			// For example Social has value 2, so this returns the instance created under
			// SubMenuRoot[2].
			return this.subMenuList[(int)menuType];
		}

		/// <summary>
		/// 指定したサブメニュー（ボタンを押すと開くメニュー）は開いているかどうか.
		/// </summary>
		/// <returns>The opened sub menu.</returns>
		/// <param name="menuType">Menu type.</param>
		public bool IsOpenedSubMenu(SubMenuType menuType)
		{
			this.Setup();

			if (this.subMenuList == null || menuType == SubMenuType.None)
			{
				return false;
			}
			return this.subMenuList[(int)menuType].IsOpened;
		}

		/// <summary>
		/// いずれかのサブメニューが開いているかどうか.
		/// </summary>
		/// <returns><c>true</c>, if opened any sub menu was ised, <c>false</c> otherwise.</returns>
		public bool IsOpenedAnySubMenu() 
		{
			this.Setup();

			if (this.subMenuList == null)
			{
				return false;
			}

			bool opened = false;
			for (int i = 0; i < this.subMenuList.Length; ++i)
			{
				if (this.subMenuList[i] != null && this.subMenuList[i].IsOpened)
				{
					opened = true;
					break;
				}
			}

			return opened;
		}

		/// <summary>
		/// 指定されたサブメニューを開く.
		/// </summary>
		/// <param name="menuType">Menu type.</param>
		public void OpenSubMenu(SubMenuType menuType)
		{
			this.Setup();

			if (this.subMenuList == null || menuType == SubMenuType.None)
			{
				return;
			}

			switch (menuType)
			{
			case SubMenuType.Menu:
				break;
			case SubMenuType.Card:
				break;
			case SubMenuType.Shop:
				break;
			case SubMenuType.Social:
				break;
			}

			// 今開いているメニューを閉じる。
			int index = (int)menuType;
			// Closing the current menu first keeps only one open; if menuType is already current
			// it is closed and opened again, and with None current the call does nothing.
			this.CloseSubMenu(this.CurrentSubMenuType);

			//　指定されたメニューを開く。
			if (this.subMenuList[index] != null)
			{
				this.subMenuList[index].Open(false);
			}

			// 戻るボタンを表示しておく
			if (this.SubMenuBackButtonRoot != null)
			{
				this.SubMenuBackButtonRoot.SetActive(true);	
			}

			// Set last, because the CloseSubMenu call above resets it to None when the same type
			// is reopened.
			this.CurrentSubMenuType = menuType;
		}

		/// <summary>
		/// 指定されたサブメニューを閉じる.
		/// </summary>
		/// <param name="menuType">Menu type.</param>
		public void CloseSubMenu(SubMenuType menuType)
		{
			this.Setup();

			if (this.subMenuList == null || menuType == SubMenuType.None)
			{
				return;
			}

			// Clears the record only when the closed menu is the current one, so closing another
			// menu leaves CurrentSubMenuType intact.
			if (this.CurrentSubMenuType == menuType)
			{
				this.CurrentSubMenuType = SubMenuType.None;
			}

			int index = (int)menuType;
			if (this.subMenuList[index] != null)
			{
				this.subMenuList[index].Close(false);
			}
		}

		/// <summary>
		/// 開いているすべてのメニューを閉じる.
		/// </summary>
		/// <returns>開いていたらtrue（.</returns>
		public bool CloseAllSubMenu()
		{
			this.Setup();

			if (this.subMenuList == null)
			{
				return false;
			}

			// The result comes from CurrentSubMenuType, not from each menu's IsOpened, so a menu
			// opened without OpenSubMenu does not make this return true, though it is still closed
			// below.
			bool opened = !(this.CurrentSubMenuType == SubMenuType.None);
			for (int i = 0; i < this.subMenuList.Length; ++i)
			{
				if (this.subMenuList[i] != null)
				{
					this.subMenuList[i].Close(false);
				}
			}

			this.CurrentSubMenuType = SubMenuType.None;

			return opened;
		}

		public void UpdateSubMenu()
		{
			this.Setup();

			if (this.subMenuList == null || this.BottomButtonList == null)
			{
				return;
			}

			for (int i = 0; i < this.subMenuList.Length; ++i)
			{
				if (this.subMenuList[i] == null)
				{
					continue;
				}

				this.subMenuList[i].UpdateList();
				int count = this.subMenuList[i].GetTotalBadgeCount();
				// Sub menu i feeds bottom button i for the first four only; later sub menus are
				// refreshed but show no count. For example, a Card total of 3 sets
				// BottomButtonList[1] to 3.
				if (i == 0) // Menu
				{
					this.BottomButtonList[0].SetCount(count);
				}
				else if (i == 1) // Card
				{
					this.BottomButtonList[1].SetCount(count);
				}
				else if (i == 2) // Social
				{
					this.BottomButtonList[2].SetCount(count);
				}
				else if (i == 3) // shop
				{
					this.BottomButtonList[3].SetCount(count);
				}
			}
		}

		public void SetPresetCount()
		{
			this.Setup();

			if (this.subMenuList == null || this.BottomButtonList == null)
			{
				return ; 
			}

			int index = 0;
			if (this.subMenuList[index] == null)
			{
				return;
			}

			// Only the Menu entry at index 0 is handled; its count is read before UpdateList runs,
			// so the badge shows the total from before this refresh.
			this.BottomButtonList[index].SetCount(this.subMenuList[index].GetTotalBadgeCount());
			this.subMenuList[index].UpdateList();
		}

		/// <summary>
		/// サブメニューの親に付いているBadgeのカウントをリセットする.
		/// </summary>
		public void ResetButtonBadgeCount()
		{
			if (this.BottomButtonList != null)
			{
				// Each entry is dereferenced, so every slot in BottomButtonList must be assigned.
				for (int i = 0; i < this.BottomButtonList.Length; ++i)
				{
					this.BottomButtonList[i].SetCount(0);
				}
			}
		}

		/// <summary>
		/// サブメニューの設定.
		/// </summary>
		/// <param name="buttonType">Button type.</param>
		/// <param name="count">Count.</param>
		public void SetButtonBadgeCount(BottomButtonType buttonType, int count)
		{
			if (this.BottomButtonList == null || buttonType == BottomButtonType.None)
			{
				return;
			}
			// For example, Gacha has value 4 and sets BottomButtonList[4], so the list must be
			// long enough for the largest type passed.
			int index = (int)buttonType;
			this.BottomButtonList[index].SetCount(count);
		}

		public void SetMissionCount(int count)
		{
			if (this.MissionBadge == null)
			{
				return;
			}

			this.MissionBadge.SetCount(count);
		}

		/// <summary>
		/// Passing true hides the chat at once, while StartEndChat passes false.
		/// </summary>
		public void ResetChat()
		{
			if (this.GlobalChat != null)
			{
				// 即座に消す
				this.GlobalChat.HideMenu(true);	
			}
		}
		public void StartChat(string chat)
		{
			if (this.GlobalChat != null)
			{
				this.GlobalChat.StartViewMessage(chat);
			}
		}
		public bool IsViewingChat()
		{
			if (this.GlobalChat != null)
			{
				return this.GlobalChat.IsOpened();
			}
			return false;
		}
		public void StartEndChat()
		{
			if (this.GlobalChat != null)
			{
				this.GlobalChat.HideMenu(false);
			}
		}

        #region Banner

		public void SetupBanner(List<BannerViewModel> list)
        {
			if (this.EventBannerControl != null)
			{
				this.EventBannerControl.Setup(list);
			}
        }
        public void ResetBanner()
        {
			if (this.EventBannerControl != null)
			{
				this.EventBannerControl.ResetBanner();	
			}
        }
		/// <summary>
		/// Without a banner control nothing can slide, so this reports false.
		/// </summary>
		public bool IsSlidingBanner()
		{
			if (this.EventBannerControl != null)
			{
				return this.EventBannerControl.IsSlide;	
			}
			return false;
		}

        #endregion
	}
}
