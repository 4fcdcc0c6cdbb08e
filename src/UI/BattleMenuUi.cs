/*
 * Holds the battle menu screens. CreateObject instantiates each prefab in a fixed order, one per
 * frame. For each one it caches the screen component in a read-only property, registers the
 * prefab's buttons and, for all but the balloon manager, hides it so the screens start closed.
 * Hide closes whichever screens exist, and Reset hides them and then clears all the properties;
 * Reset also runs on each level load. Callers should yield on CreateObjectRoutine before reading
 * the properties, since each stays null until its prefab has been created and is null again after
 * Reset.
 */
using System.Collections;
using UnityEngine;

namespace UI
{
	/// <summary>
	/// バトルメニューUIの一覧定義
	/// </summary>
	public class BattleMenuUi : EngineInitializeBehaviour
	{
		// バトルトップ
		public GameObject TopPrefab;
		/// <summary>
		/// Like each screen property below, it is set only by CreateObject and cleared by Reset. It
		/// stays null when its prefab was not instantiated.
		/// </summary>
		public BattleMenuTop Top{
			get;
			private set;
		}

		// クエストグループ選択
		public GameObject QuestGroupSelectPrefab;
		public BattleMenuQuestGroupSelect QuestGroupSelect{
			get;
			private set;
		}

		// フレンドサブメニュー
		public GameObject FriendSubPrefab;
		public BattleMenuFriendSubMenu FriendSub{
			get;
			private set;
		}

		/// <summary>
		/// Each public prefab field is read by CreateObject, and the matching property is filled
		/// from the created instance.
		/// </summary>
		public GameObject QuestPrefab;
		public BattleMenuQuest QuestSelect{
			get;
			private set;
		}

		// マルチ用クエスト選択
		public GameObject QuestSoloPrefab;
		public BattleMenuQuestSelectForSingle SingleQuestSelect{
			get;
			private set;
		}

		// マルチ用クエスト情報詳細
		public GameObject QuestInfoPrefab;
		public BattleMenuQuestInfo QuestInfo{
			get;
			private set;
		}

		// 部屋番号入力
		public GameObject RoomPasscodeInputPrefab;
		public BattleMenuRoomPasscodeInput RoomPasscodeInput{
			get;
			private set;
		}

		// フレンドバトルの集合場所の選択
		public GameObject ConvergeFriendPerfab;
		public BattleMenuFriendBattleRoomMenu ConvergeFriend{
			get;
			private set;
		}

		// バトルBG
		public GameObject BGPrefab;
		public BattleMenuBG BG{
			get;
			private set;
		}

		// マッチングのフリー選択
		public GameObject SelectMatchingPrefab;
		public BattleMenuSelectMatching SelectMatchingRoot{
			get;
			private set;
		}	

		// マルチ用クエストマルチプレイ
		public GameObject QuestMatchingRoomPrefab;
		public BattleMenuQuestMatching QuestMatchingRoot{
			get;
			private set;
		}

		// 報酬一覧
		public GameObject RewardInfoPrefab;
		public BattleMenuRewardInfo RewardInfoRoot{
			get;
			private set;
		}
		
		// タイル詳細
		public GameObject MapDetailePrefab;
		public BattleMenuMapDetail MapDetaileRoot{
			get;
			private set;
		}

		// クエスト詳細情報
		public GameObject QuestInfoDetailPrefub;
		public BattleMenuQuestInfoDetail QuestInfoDetailRoot{
			get;
			private set;
		}
		
		// ヘルパー選択
		public GameObject HelperSelectPrefab;
		public BattleMenuHelperSelect HelperSelectRoot{
			get;
			private set;
		}
		
		// 吹き出し画像
		public GameObject BalloonImageManagerPrefab;
		/// <summary>
		/// Not hidden by Hide, unlike the other screens.
		/// </summary>
		public BattleMenuBalloonImageManager BalloonImageManager{
			get;
			private set;
		}
		
		// マップので切り開く系のメニュー
		public GameObject QuestMapMenuPrefab;
		public BattleMenuQuestMapMenu QuestMapMenu{
			get;
			private set;
		}

		// ----------------------------------------------


		/// <summary>
		/// Awake this instance.
		/// </summary>
		private	void Awake()
		{

		}

		/// <summary>
		/// ロード終了通知
		/// </summary>
		/// <param name="level">Level.</param>
		private void OnLevelWasLoaded( int level ){
			// Unity sends this on each scene load. Reset hides the screens and clears the
			// properties, which stay null until CreateObject runs again.
			Reset();
		}

		/// <summary>
		/// オブジェクトの生成
		/// </summary>
		public Coroutine CreateObjectRoutine()
		{
			// Returns the Coroutine so a caller can yield on it and wait until all screens exist.
			return StartCoroutine( CreateObject() );
		}

		/// <summary>
		/// オブジェクトの生成
		/// </summary>
		/// <returns>The object.</returns>
		private IEnumerator CreateObject()
		{
			// Each screen goes through the same steps: instantiate, find its component including
			// inactive children, register its buttons, then hide it. If instantiation returns
			// null, the property stays null and the steps are skipped.
			GameObject topObj = InstantiateUiPrefab( TopPrefab, true );
			if( topObj != null )
			{
				Top = topObj.GetComponentInChildren<BattleMenuTop>( true );
				RegisterButtons( topObj );

				// 初期状態閉じておく
				Top.Hide();
			}
			// Yielding null after each screen spreads creation over frames, one screen per frame.
			yield return null;

			// クエストグループ選択
			GameObject selectGroupObj = InstantiateUiPrefab( QuestGroupSelectPrefab, true );
			if( selectGroupObj != null )
			{
				// Like the others this lookup includes inactive children.
				QuestGroupSelect = selectGroupObj.GetComponentInChildren<BattleMenuQuestGroupSelect>( true );
				RegisterButtons( selectGroupObj );

				// 初期状態は閉じる
				QuestGroupSelect.Hide();
			}
			yield return null;

			// フレンドバトルサブメニュー
			GameObject friendSubObj = InstantiateUiPrefab( FriendSubPrefab, true );
			if( friendSubObj != null )
			{
				FriendSub = friendSubObj.GetComponentInChildren<BattleMenuFriendSubMenu>( true );
				RegisterButtons( friendSubObj );

				// 初期状態は閉じる
				FriendSub.Hide();
			}
			yield return null;
		
			GameObject questObj = InstantiateUiPrefab( QuestPrefab, true );
			if( questObj != null )
			{
				QuestSelect = questObj.GetComponentInChildren<BattleMenuQuest>( true );
				RegisterButtons( questObj );

				// 初期状態閉じておく
				QuestSelect.Hide();
			}
			yield return null;
		
			// マルチ用クエスト選択
			GameObject questSoloObj = InstantiateUiPrefab ( QuestSoloPrefab, true );
			if( questSoloObj != null )
			{
				SingleQuestSelect = questSoloObj.GetComponentInChildren< BattleMenuQuestSelectForSingle >( true );
				RegisterButtons ( questSoloObj );

				// 初期状態閉じておく
				SingleQuestSelect.Hide();
			}
			yield return null;

			// マルチ用クエスト情報
			GameObject questInfoObj = InstantiateUiPrefab( QuestInfoPrefab, true );
			if( questInfoObj != null )
			{
				QuestInfo = questInfoObj.GetComponentInChildren<BattleMenuQuestInfo>( true );
				RegisterButtons( questInfoObj );

				// 初期状態閉じておく
				QuestInfo.Hide();
			}
			yield return null;

			// ルーム部屋番号入力UI
			GameObject passcodeObj = InstantiateUiPrefab( RoomPasscodeInputPrefab, true );
			if( passcodeObj != null )
			{
				this.RoomPasscodeInput = passcodeObj.GetComponentInChildren< BattleMenuRoomPasscodeInput >( true );
				RegisterButtons ( passcodeObj );

				// 初期状態無効
				this.RoomPasscodeInput.Hide();
			}
			yield return null;
			
			// フレンドバトルの集合場所
			GameObject convergeFriendObj = InstantiateUiPrefab( ConvergeFriendPerfab, true );
			if( convergeFriendObj != null )
			{
				ConvergeFriend = convergeFriendObj.GetComponentInChildren<BattleMenuFriendBattleRoomMenu>( true );
				RegisterButtons( convergeFriendObj );

				// 無効化
				ConvergeFriend.Hide();
			}
			yield return null;

			// バトルBG
			GameObject bgObj = InstantiateUiPrefab( BGPrefab, true );
			if( bgObj != null )
			{
				BG = bgObj.GetComponentInChildren< BattleMenuBG >( true );
				RegisterButtons ( bgObj );
				BG.Hide();
			}
			yield return null;

			// マッチングの新規規
			GameObject selectMatchingObj = InstantiateUiPrefab( SelectMatchingPrefab, true );
			if( selectMatchingObj != null )
			{
				SelectMatchingRoot = selectMatchingObj.GetComponentInChildren<BattleMenuSelectMatching>( true );
				RegisterButtons( selectMatchingObj );
				SelectMatchingRoot.Hide();
			}
			yield return null;

			// クエストマルチプレイ
			GameObject matchingRoomObj = InstantiateUiPrefab( QuestMatchingRoomPrefab, true );
			if( matchingRoomObj != null )
			{
				QuestMatchingRoot = matchingRoomObj.GetComponentInChildren< BattleMenuQuestMatching >( true );
				RegisterButtons ( matchingRoomObj );
				
				// 初期状態閉じておく
				QuestMatchingRoot.Hide();
			}
			yield return null;

			// 報酬一覧
			GameObject rewardObj = InstantiateUiPrefab( RewardInfoPrefab, true );
			if (rewardObj != null)
			{
				RewardInfoRoot = rewardObj.GetComponentInChildren<BattleMenuRewardInfo>(true);
				RegisterButtons(rewardObj);
				// This screen, the map detail and the quest detail close with HideMenu rather than
				// Hide.
				RewardInfoRoot.HideMenu();
			}
			yield return null;
			
			// 地図
			GameObject mapDetailObj = InstantiateUiPrefab( MapDetailePrefab, true );
			if (mapDetailObj != null)
			{
				MapDetaileRoot = mapDetailObj.GetComponentInChildren<BattleMenuMapDetail>(true);
				RegisterButtons(mapDetailObj);
				MapDetaileRoot.HideMenu();
			}
			yield return null;

			// クエスト詳細情報サブメニュー
			GameObject questInfoDetailObj = InstantiateUiPrefab( QuestInfoDetailPrefub, true );
			if (questInfoDetailObj != null)
			{
				QuestInfoDetailRoot = questInfoDetailObj.GetComponentInChildren<BattleMenuQuestInfoDetail>(true);
				RegisterButtons(questInfoDetailObj);
				QuestInfoDetailRoot.HideMenu();
			}
			yield return null;
			
			
			// ヘルパー選択
			GameObject helperSelectObj = InstantiateUiPrefab( HelperSelectPrefab, true );
			if (helperSelectObj != null)
			{
				HelperSelectRoot = helperSelectObj.GetComponentInChildren<BattleMenuHelperSelect>(true);
				RegisterButtons(helperSelectObj);
				HelperSelectRoot.Hide();
			}
			yield return null;
			
			// 吹き出し画像
			GameObject balloonObj = InstantiateUiPrefab( BalloonImageManagerPrefab, true );
			if (balloonObj != null)
			{
				// This one is read with GetComponent on the instance root only, has no buttons
				// registered and is not hidden.
				BalloonImageManager = balloonObj.GetComponent<BattleMenuBalloonImageManager>();
			}
			yield return null;
			
			
			// サブメニュー
			GameObject mapMenuObj = InstantiateUiPrefab( QuestMapMenuPrefab, true );
			if (mapMenuObj != null)
			{
				QuestMapMenu = mapMenuObj.GetComponent<BattleMenuQuestMapMenu>();
				// Init runs before the buttons are registered and the menu is hidden; this is the
				// only screen here with an Init step.
				QuestMapMenu.Init();
				RegisterButtons(mapMenuObj);
				QuestMapMenu.Hide();
			}
			yield return null;
		}
		
		/// <summary>
		/// 削除
		/// </summary>
		public void Reset()
		{
			// Hide must run first: it skips null properties, so clearing them beforehand would
			// leave the screens open.
			Hide();

			// Every property that CreateObject sets is cleared here, so a new CreateObject run
			// starts from null references.
			Top = null;
			QuestGroupSelect = null;
			FriendSub = null;

			QuestSelect = null;
			SingleQuestSelect = null;
			QuestInfo = null;

			RoomPasscodeInput = null;
			ConvergeFriend = null;

			BG = null;
			this.SelectMatchingRoot = null;
			this.QuestMatchingRoot = null;
			RewardInfoRoot = null;
			MapDetaileRoot = null;
			QuestInfoDetailRoot = null;
			HelperSelectRoot = null;
			BalloonImageManager = null;
			QuestMapMenu = null;
		}

		/// <summary>
		/// Initialize this instance.
		/// </summary>
		protected override void Initialize()
		{
			// Adds nothing to the base initialization.
			base.Initialize();
		}

		/// <summary>
		/// 閉じる
		/// </summary>
		public void Hide()
		{
			// Each screen is null-checked, so Hide can be called before CreateObject finishes or
			// after Reset and then closes only the screens that exist.
			if( Top != null ){
				Top.Hide();
			}

			// クエストグループ選択
			if (QuestGroupSelect != null)
			{
				QuestGroupSelect.Hide();
			}

			// フレンドサブメニュー
			if (FriendSub != null)
			{
				FriendSub.Hide();
			}
			
			if( QuestSelect != null ){
				QuestSelect.Hide();
			}

			if( this.SingleQuestSelect != null ){
				this.SingleQuestSelect.Hide();
			}
			if( this.QuestInfo != null ){
				this.QuestInfo.Hide();
			}
			if( RoomPasscodeInput != null ){
				RoomPasscodeInput.Hide();
			}
			
			if( ConvergeFriend != null ){
				ConvergeFriend.Hide();
			}

			if( BG != null ){
				BG.Hide();
			}
			
			if( SelectMatchingRoot != null ){
				SelectMatchingRoot.Hide();
			}
			if( this.QuestMatchingRoot != null ){
				this.QuestMatchingRoot.Hide();
			}

			// 報酬一覧
			if (this.RewardInfoRoot != null)
			{
				// The same three screens use HideMenu here as in CreateObject.
				this.RewardInfoRoot.HideMenu();
			}
			
			// 地図
			if (this.MapDetaileRoot != null)
			{
				this.MapDetaileRoot.HideMenu();
			}
			
			if (this.QuestInfoDetailRoot != null)
			{
				this.QuestInfoDetailRoot.HideMenu();
			}

			// ヘルパー選択
			if (this.HelperSelectRoot != null)
			{
				this.HelperSelectRoot.Hide();
			}
			
			// クエスト選択系のサブメニュー非表示
			if (this.QuestMapMenu != null)
			{
				// QuestMapMenu is closed with Hide like most screens, while BalloonImageManager is
				// left as it is.
				this.QuestMapMenu.Hide();
			}
		}
	}
}
