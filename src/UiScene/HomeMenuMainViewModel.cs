/*
 * Builds the home screen's four sub-menu lists (card, other, social, shop) from the values of
 * their enums and keeps their badge counts in step with the client view model. Setup fills each
 * list through CreateSubMenuList, with names looked up in the HomeSubMenu text table. Setup must
 * run before UpdateSubMenuList, because the update methods index straight into the built lists.
 * When a badge count changes, IsRefresh is raised so the UI can redraw. The other members pass
 * through state held by MachikoroClient.ViewModel and the TutorialManager singleton.
 */
using System.Collections.Generic;
using Machikoro;

namespace UiScene
{
	/// <summary>
	/// View model that the home footer reads to draw its sub-menus, badges, banners and unlock
	/// state.
	/// </summary>
	public class HomeMenuMainViewModel : UiSceneViewModel
	{
		//カードメニュー
		public List<UI.HomeSubMenuItem> CardMenuList { get; private set; }
		//その他メニュー
		public List<UI.HomeSubMenuItem> ETCMenuList{ get; private set; }
		//ソーシャルメニュー
		public List<UI.HomeSubMenuItem> SocialMenuList{ get; private set; }
		//ショップメニュー
		public List<UI.HomeSubMenuItem> ShopMenuList{ get; private set; }
		
		// チームに参加しているか
		public bool IsJoinedTeam
		{
			get
			{
				return Machikoro.MachikoroClient.ViewModel.IsJoinedTeam;
			}
		}
		
		// 通知分
		public bool IsInitialized
		{
			get;
			set;
		}
		
		// バナー情報
		public List<BannerViewModel> BannerDataList
		{
			get
			{
				return Machikoro.MachikoroClient.ViewModel.Banners;
			}
		}

		// UIだけ更新する必要がないかどうか。住人バナー通信完了後はフレーム終わり直前まで立っている。
		public bool IsRefresh { get; private set; }

		// UIだけ更新する必要があるのでフラグ立てる
		public void ReqRefresh()
		{
			IsRefresh = true;
		}
		
		// UIだけ更新する必要なくなったのでフラグ下ろす
		// 住民バナー通信処理の完了直後に立て、街表示の反映時に下す。
		public void ClearReqRefresh()
		{
			IsRefresh = false;
		}
		
		// 特別な制限時間付きコンテンツ数を取得する
		public int GetSpecialDataCount()
		{
			// Counts missions that are in their active period and are either cleared or new; a
			// mission that is both counts once. For example, three active missions (one cleared,
			// one new, one neither) plus any number of inactive ones give 2.
			int count = 0;
			var missions = MachikoroClient.ViewModel.Missions;
			for (int i = 0; i < missions.Count; ++i)
			{
				MissionViewModel data = missions[i];
				if ( !data.IsActive )
				{
					// 期間中の報酬以外は数えない
					continue;
				}
				
				if ( data.IsCleared || data.IsNew )
				{
					count++;
				}
			}
			return count;
		}
		
		// ランキング報酬バトルが解禁されているかどうか
		public bool IsRankingBattleUnlocked
		{
			get
			{
				return EngineSingleton<TutorialManager>.Instance.IsRankingBattleUnlocked;
			}
		}
		
		//ホームメニューが解禁されているか
		public bool IsHomeMenuUnlocked 
		{
			get
			{
				return EngineSingleton<TutorialManager>.Instance.IsHomeMenuUnlocked;
			}
		}
		
		/// <summary>
		/// Rebuilds all four menus and clears both flags, so it can be called again; existing lists
		/// are reused and emptied inside CreateSubMenuList rather than replaced.
		/// </summary>
		public void Setup()
		{
			this.IsRefresh = false;
			this.IsInitialized = false;
			
			if ( CardMenuList == null )
			{
				CardMenuList = new List<UI.HomeSubMenuItem>();
			}
			if ( ETCMenuList == null )
			{
				ETCMenuList = new List<UI.HomeSubMenuItem>();
			}
			if ( SocialMenuList == null )
			{
				SocialMenuList = new List<UI.HomeSubMenuItem>();
			}
			if ( ShopMenuList == null )
			{
				ShopMenuList = new List<UI.HomeSubMenuItem>();
			}
			
			// Each enum value is cast from its loop index, so the keys assume the enum's values
			// run from 0 to count-1 with no gaps. Each key is the prefix plus the value's name.
			int cardMenuCount = Utils.EnumLength<CardMenuItemType>();
			string[] cardMenuNameKeyList = new string[cardMenuCount];
			for ( int i = 0; i < cardMenuNameKeyList.Length; ++i )
			{
				CardMenuItemType type = (CardMenuItemType)i;
				cardMenuNameKeyList[ i ] = "CardMenu_" + type.ToString();
			}
			CreateSubMenuList( CardMenuList, cardMenuCount, cardMenuNameKeyList );
			
			int etcMenuCount = Utils.EnumLength<SubMenuItemType>();
			string[] etcMenuNameKeyList = new string[etcMenuCount];
			for ( int i = 0; i < etcMenuNameKeyList.Length; ++i )
			{
				SubMenuItemType type = (SubMenuItemType)i;
				
				// Hack for store approval
				if ( !BuildConfig.IsWebViewEnabled )
				{
					if ( type == SubMenuItemType.Help
						|| type == SubMenuItemType.Info )
					{
						// A null key makes CreateSubMenuList leave this entry out, so the Help and
						// Info items are absent when the web view is disabled.
						etcMenuNameKeyList[ i ] = null;
						continue;
					}
				}
				
				etcMenuNameKeyList[ i ] = "SubMenu_" + type.ToString();
			}
			CreateSubMenuList( ETCMenuList, etcMenuCount, etcMenuNameKeyList );
			
			int socialMenuCount = Utils.EnumLength<SocialMenuItemType>();
			string[] socialMenuNameKeyList = new string[socialMenuCount];
			for ( int i = 0; i < socialMenuNameKeyList.Length; ++i )
			{
				SocialMenuItemType type = (SocialMenuItemType)i;
				socialMenuNameKeyList[ i ] = "SocialMenu_" + type.ToString();
			}
			CreateSubMenuList( SocialMenuList, socialMenuCount, socialMenuNameKeyList );
			
			int shopMenuCount = Utils.EnumLength<ShopMenuItemType>();
			string[] shopMenuNameKeyList = new string[shopMenuCount];
			for ( int i = 0; i < shopMenuNameKeyList.Length; ++i )
			{
				ShopMenuItemType type = (ShopMenuItemType)i;
				shopMenuNameKeyList[ i ] = "ShopMenu_" + type.ToString();
			}
			CreateSubMenuList( ShopMenuList, shopMenuCount, shopMenuNameKeyList );
			// No shop key is ever null, so index 3 is the fourth ShopMenuItemType value. It is
			// flagged isConstruct whenever buying a passport is not enabled.
			ShopMenuList[3].isConstruct = !IsEnableBuyPassport(); 
		}
		/// <summary>
		/// Turns a key array into menu items, skipping null keys. The item's id keeps the enum
		/// ordinal, while its index is its position in the filtered list. For example, if key 1 is
		/// null, the value at ordinal 2 gets id 2 but index 1. Returns without touching the list if
		/// either argument is null.
		/// </summary>
		private void CreateSubMenuList( List<UI.HomeSubMenuItem> itemList, int itemNum, string[] nameKeyList )
		{
			if ( itemList == null || nameKeyList == null )
			{
				return;
			}
			int[] idList = new int[itemNum];
			for ( int i = 0; i < idList.Length; ++i )
			{
				idList[ i ] = i;
			}

			var	textTable = ResourceManager.GetTextTable( ResourceManager.ETextTable.HomeSubMenu );

			itemList.Clear();
			for ( int i = 0; i < idList.Length; ++i )
			{
				if ( nameKeyList[ i ] == null )
				{
					continue;
				}

				var	item = new UI.HomeSubMenuItem();
				item.index = itemList.Count;
				item.id = idList[ i ];
				item.name = textTable.GetText( nameKeyList[ i ] );
				item.isConstruct = false;
				itemList.Add( item );
			}
		}

		/// <summary>
		/// Called after Setup. Only the other-menu and social badges are refreshed here; the card
		/// and shop updaters are empty.
		/// </summary>
		public void UpdateSubMenuList()
		{
			UpdateSubMenu_Menu();
			UpdateSubMenu_Card();
			UpdateSubMenu_Social();
			UpdateSubMenu_Shop();
		}

		private void UpdateSubMenu_Menu()
		{
			if ( ETCMenuList == null )
			{
				return;
			}
			// The old value is read first so that a real change can be detected. Only a change
			// calls ReqRefresh; an unchanged mail count leaves IsRefresh as it was.
			int cacheBadge = ETCMenuList[0].badgeNum;
			int badge = MachikoroClient.ViewModel.TotalMailCount;

			ETCMenuList[0].badgeNum = badge;			

			if ( cacheBadge != badge ) 
			{
				ReqRefresh();
			}
		}
		
		private void UpdateSubMenu_Card()
		{
		}
		
		private void UpdateSubMenu_Social()
		{
			if ( SocialMenuList == null )
			{
				return;
			}
			
			// The second social item carries the friend badge; it is refreshed the same way as the
			// mail badge.
			int cacheBadge = SocialMenuList[1].badgeNum;
			int thisBadge = MachikoroClient.ViewModel.HomeFriendBadgeCount;

			SocialMenuList[1].badgeNum = thisBadge;

			if ( cacheBadge != thisBadge ) 
			{
				ReqRefresh();
			}
		}
		
		private void UpdateSubMenu_Shop()
		{
		}
		
		private bool IsEnableBuyPassport()
		{
			return MachikoroClient.IsEnableBuyPassport();
		}
	}
}
