/*
 * Builds the quest-group lists shown on the battle menu and drives what happens when one of them
 * is tapped. The view model rebuilds exactly one list per Setup call for the chosen category
 * (ranking, quest, event plus raid, or friend) and picks a default group. It also resolves a group
 * to its first playable quest and creates the partner-room join task. The view shows that list on
 * fade-in and routes button presses by category to a quest list, a friend battle, a detail popup
 * or a ranking start. Ranking starts run through a small per-frame state machine covering cost
 * checks, shop detours, matching-type selection and partner-room joins. State is shared through
 * the view model's CanStartRankingBattle flag and SelectedMatchingType, which the
 * matching-selection scene sets and this view consumes once.
 */
using System;
using System.Collections.Generic;

using Machikoro;
using UI;
using WebApi;

namespace UiScene
{
	#region ViewModel

	public class BattleMenuQuestGroupSelectViewModel : UiSceneViewModel
	{
		/// <summary>
		/// Holds at most one list, added by Setup; GetList returns questData[0], so Setup must run
		/// before any GetList call, including the one inside SetSelectQuestCategory.
		/// </summary>
		List<List<BattleMenuQuestData>>	questData = new List<List<BattleMenuQuestData>>();


		/// <summary>
		/// True only while no tutorial is playing and the tutorial manager reports ranking battles
		/// as unlocked.
		/// </summary>
		public bool IsRankingBattleUnlocked
		{
			get
			{
				TutorialManager tutorialManager = EngineSingleton<TutorialManager>.Instance;
				return tutorialManager.IsPlaying == false &&
					tutorialManager.IsRankingBattleUnlocked;
			}
		}

		/// <summary>
		/// ランキングバトル開始条件を満たしているかどうか
		/// </summary>
		public bool CanStartRankingBattle
		{
			get;
			set;
		}

		/// <summary>
		/// 選択対戦タイプ
		/// </summary>
		public BattleMenuSelectMatchingContentViewModel.MatchingType SelectedMatchingType
		{
			get;
			private set;
		}

		#region Method

		/// <summary>
		/// Pulls the choice made on the matching-selection scene into this view model. A non-None
		/// choice raises CanStartRankingBattle for Tick to act on. The source selection is then
		/// reset, so the same choice is consumed only once. It runs from Setup and again whenever
		/// this scene becomes top.
		/// </summary>
		public void UpdateSelectMachingType()
		{
			var maching = UiSceneView.GetViewModel<BattleMenuSelectMatchingContentViewModel>((int)UiSceneId.BattleMenuSelectMatching);
			SelectedMatchingType = maching.SelectedMatchingType;
			if (SelectedMatchingType != BattleMenuSelectMatchingContentViewModel.MatchingType.None)
			{
				CanStartRankingBattle = true;
				maching.ResetSelectMatchingType();
			}

		}


		/// <summary>
		/// Rebuilds the list for the category, then sets the category, which picks a default group
		/// from that new list; the order matters because the default is read from questData. A
		/// groupId above zero overrides the default, so the -1 default keeps it. A category outside
		/// the switch adds no list.
		/// </summary>
		public void Setup(QuestCategory category = QuestCategory.Ranking, int groupId = -1)
		{
			DeleteAllQuestData();
			switch (category)
			{
				case QuestCategory.Ranking:	questData.Add(CreateQuestDataToRanking());	break;
				case QuestCategory.Quest:	questData.Add(CreateCategoryQuestDataList());	break;
				case QuestCategory.Event:
				case QuestCategory.Raid:	questData.Add(CreateCategoryEventDataList());	break;
				case QuestCategory.Friend:	questData.Add(CreateQuestDataToFriend());	break;
			}
			SetSelectQuestCategory(category);
			if (groupId > 0)
			{
				SetSelectQuestGroupId(groupId);
			}

			// マッチング方法選択データセットアップ
			var maching = UiSceneView.GetViewModel<BattleMenuSelectMatchingContentViewModel>((int)UiSceneId.BattleMenuSelectMatching);
			maching.Setup();
			UpdateSelectMachingType();
		}

		public IList<int> GetRankingQuestGroupIdList()
		{
			return MachikoroClient.ViewModel.GetQuestGroupIdListInCategory(QuestCategory.Ranking);
		}

		public IList<int> GetFriuendQuestGroupIdList()
		{
			return MachikoroClient.ViewModel.GetQuestGroupIdListInCategory(QuestCategory.Friend);
		}

		/// <summary>
		/// The category argument is not consulted; whatever list Setup built last is returned, and
		/// it is the same instance held in questData.
		/// </summary>
		public List<BattleMenuQuestData>	GetList(QuestCategory category)
		{
			return questData[0];
		}
		#endregion



		#region Category
		/// <summary>
		/// 現在選択中のメニューに表示中のクエスト分類(*_Root パネルに表示する)
		/// </summary>
		public QuestCategory QuestCategory
		{
			get;
			set;
		}

		/// <summary>
		/// Changing the category always re-derives SelectQuestGroupId from the current list, so any
		/// explicit group must be set after this call.
		/// </summary>
		public void SetSelectQuestCategory(QuestCategory category)
		{
			QuestCategory = category;
			ResetSelectQuestGroupId();
		}
		#endregion

		#region QuestGroupId
		/// <summary>
		/// 現在選択しているQuestGroupId
		/// </summary>
		public int SelectQuestGroupId
		{
			get;
			private set;
		}
		public void SetSelectQuestGroupId(int groupId)
		{
			SelectQuestGroupId = groupId;
		}
		/// <summary>
		/// Quest categories default to the last entry and every other category to the first. With
		/// three quest entries, index becomes 2. An empty or null list leaves SelectQuestGroupId
		/// unchanged.
		/// </summary>
		public void ResetSelectQuestGroupId()
		{
			// クエストグループに関しては、最後のグループをデフォルトのグループにする。
			List<BattleMenuQuestData> questDataList = GetList(QuestCategory);
			if (questDataList != null && questDataList.Count >0)
			{
				int index = 0;
				if (QuestCategory == QuestCategory.Quest)
				{
					index = questDataList.Count-1;
				}

				SelectQuestGroupId = questDataList[index].GroupId;
			}
		}

		/// <summary>
		/// ViewModelから、現在のQuestGroupId の最初に有効なクエストのクエストIDを取得する
		/// </summary>
		/// <returns></returns>
		public int GetQuestIdFromCurrentQuestGroupId()
		{
			return GetQuestIdFromQuestGroupId(SelectQuestGroupId);
		}

		/// <summary>
		/// ViewModelから、指定した QuestGroupId から、最初に有効なクエストIDを取得する。
		/// </summary>
		/// <returns></returns>
		public int GetQuestIdFromQuestGroupId(int groupId)
		{
			SortedList<int, QuestStatusViewModel> statusList = MachikoroClient.ViewModel.GetQuestGroupStatus(groupId);
			if (statusList == null)
			{
				return -1;
			}

			int	resultQuestId = -1;
			for (int i=0;i<statusList.Values.Count;++i)
			{
				if (statusList.Values[i] != null &&
					statusList.Values[i].IsPlayable)
				{
					resultQuestId = statusList.Values[i].QuestId;
					break;
				}
			}
			return resultQuestId;
		}

		#endregion

		#region PartnerRoom

		/// <summary>
		/// Kept after creation so OnJoinPartnerRoom can read the quest id of the join that just
		/// finished.
		/// </summary>
		public JoinPartnerRoomTask JoinPartnerRoomTask
		{
			get;
			private set;
		}

		/// <summary>
		/// パートナールーム作成(組んでいるチームとパートナールーム）
		/// </summary>
		/// <returns></returns>
		public WebApiTask ApiTaskPartnerRoomJoinForTeam()
		{
			var questId = GetQuestIdFromCurrentQuestGroupId();
			var teamId = MachikoroClient.ViewModel.PlayerInfo.TeamId;
			JoinPartnerRoomTask = new JoinPartnerRoomTask(questId, teamId);
			return JoinPartnerRoomTask;
		}
		/// <summary>
		/// パートナールーム作成(ランダムパートナールーム作成）
		/// </summary>
		/// <returns></returns>
		public WebApiTask ApiPartnerRoomJoinForRandom()
		{
			var questId = GetQuestIdFromCurrentQuestGroupId();
			ulong teamId = 0;
			JoinPartnerRoomTask = new JoinPartnerRoomTask(questId, teamId);
			return JoinPartnerRoomTask;
		}

		#endregion

		#region Private

		/// <summary>
		/// Clears each inner list before dropping it, so any list previously returned by GetList is
		/// emptied as well.
		/// </summary>
		private void	DeleteAllQuestData()
		{
			for (int i=0;i<questData.Count;i++)
			{
				questData[i].Clear();
			}
			questData.Clear();
		}

		/// <summary>
		/// ユーザーに選択されることを想定されていないクエストグループか
		/// </summary>
		/// <param name="questGroupId"></param>
		/// <returns></returns>
		private bool IsTestQuestGroup(int questGroupId)
		{
			// クエストグループ分類で判別する
			return QuestTypeUtil.IsTestQuestGroup(questGroupId);
		}


		/// <summary>
		/// Appends to the given list one entry per group in the category that is selectable and not
		/// a test group, using the group id as both Id and GroupId. Picture type and Param depend
		/// on the group kind; the Friend kind keeps the defaults. It always returns true.
		/// </summary>
		private bool CreateQuestDataToQuest(QuestCategory questCategory, ref List<BattleMenuQuestData> list)
		{
			var MachikoroViewModel = MachikoroClient.ViewModel;
			var textTable = ResourceManager.GetTextTable(ResourceManager.ETextTable.QuestGroupTitle);
			int raidBattleIndex = -1;
			var groupIds = MachikoroViewModel.GetQuestGroupIdListInCategory(questCategory);
			for (int index = 0; index < groupIds.Count; index++)
			{
				var groupId = groupIds[index];
				if (IsTestQuestGroup(groupId))
				{
					continue;
				}
				if (MachikoroViewModel.IsSelectableQuestGroup(groupId))
				{
					BattleMenuQuestData	data = new BattleMenuQuestData();
					data.Id		 = groupId;
					data.GroupId = groupId;
					data.HasInfomation = false;
					// 見え方に関するパラメータ
					QuestGroup qg = QuestTypeUtil.GroupIdToQuestGroup( groupId );
					if( qg == QuestGroup.Tutorial) 
					{
						data.Param = 0;
						data.PictureType = QuestPictureType.Tutorial;
					}
					else if( qg == QuestGroup.Quest)
					{
						// Chapter number is the group id offset by 1000, e.g. group 1003 gives
						// Param 3.
						data.Param = groupId - 1000;
						data.PictureType = QuestPictureType.Chapter;
						data.IsBoss		 = HasBossBattle(groupId);
					}
					else if ( qg == QuestGroup.Friend )
					{
					}
					else {
						data.PictureType = QuestPictureType.EventText;
						data.Param 		 = 0;
						data.IsBoss		 = HasBossBattle(groupId);

						// 画像が登録されている場合は、そちらを表示するよう設定を更新
						QuestGroupData groupData = ResourceManager.QuestDatabase.GetQuestGroup( groupId );
						if( groupData != null && !String.IsNullOrEmpty( groupData.AssetName ) )
						{
							data.PictureType = QuestPictureType.EventPicture;
							data.FileName = groupData.AssetName;
						}

						if (IsRaidBattle(groupId))
						{
							raidBattleIndex = list.Count;
						}
					}

					// Title text is looked up by the group id written as a decimal string.
					data.Title		 = textTable.GetText(groupId.ToString());
					data.IsClear	 = MachikoroViewModel.AreAllGroupQuestsCleared(groupId);
					data.IsPresentDiamond= false;  // リソース無い。ダイヤマークはチェックだけです
					data.IsNew		 = MachikoroViewModel.HasNewGroupQuest(groupId);

					list.Add(data);
				}
			}
			return true;
		}

		private List<BattleMenuQuestData> CreateCategoryQuestDataList()
		{
			List<BattleMenuQuestData> list = new List<BattleMenuQuestData>();
			CreateQuestDataToQuest(QuestCategory.Quest, ref list);
			return list;
		}

		/// <summary>
		/// Event groups come first, followed by raid groups in the same list.
		/// </summary>
		private List<BattleMenuQuestData> CreateCategoryEventDataList()
		{
			List<BattleMenuQuestData> list = new List<BattleMenuQuestData>();
			CreateQuestDataToQuest(QuestCategory.Event, ref list);
			CreateQuestDataToQuest(QuestCategory.Raid, ref list);
			return list;
		}

		/// <summary>
		/// Id is the index in the unfiltered group id list, not the position in the result. For
		/// groups [10, 20, 30] with 20 not selectable, the entries are (Id 0, group 10) and (Id 2,
		/// group 30). GetQuestIndexFromDataId looks the Id up, so the mapping still resolves.
		/// </summary>
		private List<BattleMenuQuestData> CreateQuestDataToRanking()
		{
			var MachikoroViewModel = MachikoroClient.ViewModel;
			// ランキングバトル用クエスト作成
			List<BattleMenuQuestData> list = new List<BattleMenuQuestData>();
			var groupIds = GetRankingQuestGroupIdList();
			for (int i = 0, count = (int)groupIds.Count; i < count; i++)
			{
				int groupId = groupIds[i];
				// 現在選択可能なクエストのみ登録
				if (!MachikoroViewModel.IsSelectableQuestGroup(groupId))
					continue;

				BattleMenuQuestData	data = new BattleMenuQuestData();
				data.Id	 	 = i;
				data.GroupId = groupIds[i];
				data.PictureType = QuestPictureType.Ranking;
				data.HasInfomation = false;
				data.IsBoss = false;

				list.Add(data);
			}
			return list;
		}

		/// <summary>
		/// Uses the same Id-is-unfiltered-index scheme as the ranking list, but with the friend
		/// picture type.
		/// </summary>
		private List<BattleMenuQuestData> CreateQuestDataToFriend()
		{
			var MachikoroViewModel = MachikoroClient.ViewModel;
			// フレンドバトル用クエスト作成
			List<BattleMenuQuestData> list = new List<BattleMenuQuestData>();
			var groupIds = GetFriuendQuestGroupIdList();
			for (int i = 0, count = (int)groupIds.Count; i < count; i++)
			{
				int groupId = groupIds[i];
				// 現在選択可能なクエストのみ登録
				if (!MachikoroViewModel.IsSelectableQuestGroup(groupId))
					continue;

				BattleMenuQuestData	data = new BattleMenuQuestData();
				data.Id	 	 = i;
				data.GroupId = groupIds[i];
				data.PictureType = QuestPictureType.Friend;
				data.HasInfomation = false;
				data.IsBoss = false;
				list.Add(data);
			}
			return list;
		}
		/// <summary>
		/// A group counts as a boss group when any of its quests uses the boss BGM; entries with no
		/// status or no quest data are skipped.
		/// </summary>
		private bool HasBossBattle(int questGroupId)
		{
			var MachikoroViewModel = MachikoroClient.ViewModel;
			SortedList<int, QuestStatusViewModel> statusList = MachikoroViewModel.GetQuestGroupStatus(questGroupId);
			if (statusList == null)
			{
				return false;
			}

			for (int i=0,count=(int)statusList.Values.Count;i<count;i++)
			{
				QuestStatusViewModel status = statusList.Values[i]; 
				QuestData questData = (status == null) ? null : ResourceManager.QuestDatabase.GetQuest( status.QuestId);  
				if (questData != null && questData.BgmType == QuestBgmType.QuestBoss)
				{
					// BGMが　ボスバトル場合は、ボスクエストとして扱う
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Only the first quest in the group's status list decides whether the group is a raid; an
		/// empty or missing list gives false.
		/// </summary>
		private bool IsRaidBattle(int questGroupId)
		{
			var MachikoroViewModel = MachikoroClient.ViewModel;
			SortedList<int, QuestStatusViewModel> statusList = MachikoroViewModel.GetQuestGroupStatus(questGroupId);
			if (statusList == null)
			{
				return false;
			}

			if (statusList.Values.Count <= 0)
			{
				return false;
			}
			QuestStatusViewModel status = statusList.Values[0];
			var questData = (status == null) ? null : ResourceManager.QuestDatabase.GetQuest(status.QuestId);
			if (questData != null)
			{
				return BattleUtils.IsRaidBattle(questData.BattleMode);
			}
			return false;
		}
		#endregion

	}

	#endregion ViewModel




	#region View

	public class BattleMenuQuestGroupSelectView : HeaderMenuViewBase
	{
		/// <summary>
		/// Field set once in Init; the same name is shadowed by a local in GoToRankingBattle.
		/// </summary>
		BattleMenuQuestGroupSelectViewModel viewModel;
		UI.BattleMenuUi battleMenu;
		/// <summary>
		/// Drives Tick. StartQuestReq has no case in Tick, so while it holds nothing happens there
		/// until another step or FadeIn resets it.
		/// </summary>
		State state;
		/// <summary>
		/// Quest id carried from StartCrunchCost to ExecCrunchCostConfirm, so the shop opened after
		/// the dialog matches the missing resource.
		/// </summary>
		int SelectQuestId;

		private enum State
		{
			None,
			StartQuestReq,			// ゲーム開始
			CrunchConstConfirm,		// エラーから課金誘導のサインを処理待ち
			WaitingShop,			// ショップ表示待ち
			JoiningPartnerRoom,		// パートナールーム参加待ち

		}

		#region Methods

		protected override bool	Init( bool isFirstFrame )
		{
			viewModel = this.GetViewModel<BattleMenuQuestGroupSelectViewModel>();
			battleMenu = EngineSingleton<UIManager>.Instance.GetBattleMenuUi();
			return true;
		}

		/// <summary>
		/// On the first frame it fills the list from the view model's current category and group,
		/// shows the header and title menus, and picks the ranking background for the ranking
		/// category. It clears any pending start request and returns the state machine to None. The
		/// help check runs on every fade-in frame.
		/// </summary>
		protected override bool	FadeIn( bool isFirstFrame )
		{
			// 戦闘設定Ui表示
			if( isFirstFrame == true )
			{
				// 戻るシーン ID (フェードイン中は、効かない）
				this.PrevSceneId = (int)UiSceneId.BattleMenuMain;

				// Ui表示開始
				battleMenu.QuestGroupSelect.Show();

				// QuestGroupSelectUi にデフォルトのクエストグループで表示させる
				battleMenu.QuestGroupSelect.SetQuestList( viewModel.QuestCategory, viewModel.GetList( viewModel.QuestCategory ), viewModel.SelectQuestGroupId);

				var globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();

				//グローバルメニュー
				if( globalMenu != null )
				{
					globalMenu.PlayerStatus.ShowMenu();
					globalMenu.PlayerStatus.SetEnableShopButton( true );

					globalMenu.HeaderMenuRoot.ShowMenu(/* isTopIn = */ false ); 
				} 

				//共通メニュー
				var commonMenu = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
				if( commonMenu != null )
				{ 
					//タイトル
					commonMenu.TitleMenuRoot.SetTitle( ResourceManager.CommonTextTable.GetText( "Battle" ) );
					commonMenu.TitleMenuRoot.ShowMenu(/* isTopIn = */ false ); 
				}

				// 演出開始
				battleMenu.QuestGroupSelect.PlayAnimation_MissionIn();
				if (viewModel.QuestCategory == QuestCategory.Ranking) {
					battleMenu.BG.SetupBGTypeRanking();
				}
				else{
					battleMenu.BG.ResetBG();
				}

				viewModel.CanStartRankingBattle = false;
				state = State.None;
			}
 
			ExecHelpMessage(viewModel.QuestCategory);

			return true;
		}

		/// <summary>
		/// When a scene stacked on top closes, the matching choice it produced is copied in here.
		/// That can raise CanStartRankingBattle for the next Tick.
		/// </summary>
		override protected void OnTopSceneChanged( bool isTopScene )
		{
			if( isTopScene )
			{
				var uiManager = EngineSingleton<UIManager>.Instance;
				UI.GlobalMenuUi globalMenu = uiManager.GetGlobalMenuUi();
				if( globalMenu != null )
				{
					globalMenu.HeaderMenuRoot.ShowMenu(/* isTopIn = */ false ); 
				}
				//選択している対戦タイプを更新する
				viewModel.UpdateSelectMachingType();
			}
		}

		/// <summary>
		/// Runs only while this scene is top, so states such as WaitingShop persist while the shop
		/// or a dialog scene covers it.
		/// </summary>
		protected override void	Tick( bool isFirstFrame )
		{
			// 入力処理など
			if( IsTopScene == false )
				return;
			switch (state)
			{
				case State.None:
					// The state is set to StartQuestReq before the call, so branches inside
					// OnStartRankingBattle can overwrite it with None or JoiningPartnerRoom. The
					// flag is cleared afterwards so the request fires once.
					if (viewModel.CanStartRankingBattle)
					{
						// ボタンが押され、それに対する処理終了を許可された
						state = State.StartQuestReq;

						// クエスト開始を試みる。
						OnStartRankingBattle();
						viewModel.CanStartRankingBattle = false;
					}
					break;

				case State.CrunchConstConfirm:
				    // クエスト開始エラー確認ダイアログの結果確認
					ExecCrunchCostConfirm();
					break;

				// Reached on the first top-scene frame after the shop closes; the quest is not
				// retried automatically.
				case State.WaitingShop:
					// ショップから帰ってきてからの再戦とかしない
					state = State.None;
					break;

				case State.JoiningPartnerRoom:
					OnJoinPartnerRoom();
					break;
					
			}
		}
		
		/// <summary>
		/// The first frame starts the out animation and always returns false. Later frames keep
		/// returning false until that animation stops playing.
		/// </summary>
		protected override bool	FadeOut( bool isFirstFrame )
		{
			if( isFirstFrame == true )
			{
				var globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();

				//グローバルメニュー
				if( globalMenu != null )
				{
					globalMenu.HeaderMenuRoot.HideMenu();
				}
				//共通メニュー
				var commonMenu = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
				if( commonMenu != null )
				{ 
					commonMenu.TitleMenuRoot.HideMenu();
				}
				battleMenu.QuestGroupSelect.PlayAnimation_MissionOut();
				// フェードアウト完了までに時間がかかる演出のときはここでフェードアウトを待たせる
				return false;
			}

			// クエスト選択画面表示演出待ち
			if( battleMenu.QuestGroupSelect.IsPlaying() )
				return false; 

			return true;
		}

		/// <summary>
		/// Hides the battle menu and the header and title menus even if FadeOut did not complete.
		/// </summary>
		override public void Uninit()
		{
			if( battleMenu != null)
			{
				battleMenu.Hide();
			}

			var globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();

			//グローバルメニュー
			if( globalMenu != null )
			{
				globalMenu.HeaderMenuRoot.HideMenu();
			}
			//共通メニュー
			var commonMenu = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
			if( commonMenu != null )
			{ 
				commonMenu.TitleMenuRoot.HideMenu( true );
			}
		}

		/// <summary>
		/// The base handler gets first refusal; only the quest icon and quest detail buttons are
		/// handled here, and anything else reports false.
		/// </summary>
		public override bool	 OnButtonClicked(ButtonBase buttonPressed)
		{
			if( base.OnButtonClicked(buttonPressed) )
			{
				return true;
			}


			switch(buttonPressed.ButtonID)
			{
				case EButtonID.BattleMenuQuestModeSelectIcon:
					AudioManager.PlaySystemSound( (int)Sound.SeId.SE_01 );
					return PushQuestButton(buttonPressed);

				case EButtonID.BattleMenuQuestDetail:
					AudioManager.PlaySystemSound( (int)Sound.SeId.SE_01 );
					OpenQuestDetaile(buttonPressed.GetComponentInParent<BattleMenuTopQuestButton>() );
					return true;

			}

			return false;
		}


		public override bool	 OnButtonHeld(ButtonBase buttonPressed)
		{
			return false;
		}
		/// <summary>
		/// クエスト選択へ
		/// </summary>
		/// <returns></returns>
		private bool GoToQuestListScene(int questGroupId)
		{
			viewModel.SetSelectQuestGroupId(questGroupId);
			// 対象クエストがあるので、一覧に進む
			int sceneId = (int)UiSceneId.BattleMenuQuestSelectForSingle;
			var scene = UiSceneView.GetViewModel<BattleMenuQuestSelectForSingleViewModel>(sceneId);
			scene.Setup(questGroupId, -1, (int)UiSceneId.BattleMenuQuestGroupSelect);
			ChangeNextScene(sceneId);
			return true;
		}

		/// <summary>
		/// フレンド対戦に進む
		/// </summary>
		/// <param name="dataId"></param>
		/// <returns></returns>
		private bool GoToFriendBattle(int dataId)
		{
			int questIndex = GetQuestIndexFromDataId(QuestCategory.Friend, dataId);
			var questList = viewModel.GetList(QuestCategory.Friend);
			int questGroupId = questList[questIndex].GroupId;
			viewModel.SetSelectQuestGroupId(questList[questIndex].Id);
			// 対象クエストがあるので、一覧に進む
			int sceneId = (int)UiSceneId.BattleMenuQuestSelect;
			var scene = UiSceneView.GetViewModel<BattleMenuQuestSelectViewModel>(sceneId);
			scene.Setup(questGroupId, string.Empty, (int)UiSceneId.BattleMenuQuestGroupSelect);
			ChangeNextScene(sceneId);
			return true;
		}


		/// <summary>
		/// ランキング対戦に進む
		/// </summary>
		/// <returns></returns>
		private bool GoToRankingBattle(int dataId)
		{
			int questGroupId = GetQuestGroupIdFromDataId(QuestCategory.Ranking, dataId);
			viewModel.SetSelectQuestGroupId(questGroupId);
	
			// ランキングバトルのクエストはクエストグループIDのみしか保持していない
			int questId = viewModel.GetQuestIdFromCurrentQuestGroupId();
			QuestData questData = ResourceManager.QuestDatabase.GetQuest( questId );

			//コスト足りない。ルビー足りない
			if (!CanStartQuest(questId))
			{
				// クエスト開始時に足りない
				StartCrunchCost(questId);
				return true;
			}

			// ランキングバトルでありかつチーム戦である場合のみ、マッチング方法の選択を行う
			if( !QuestTypeUtil.IsRankingBattle( questData.QuestGroup ) ||
			    !BattleUtils.IsTeamBattle( questData.BattleMode ) ) {
				viewModel.CanStartRankingBattle = true;
			} else {
				// This local viewModel is the matching-selection view model; its choice returns
				// through OnTopSceneChanged and UpdateSelectMachingType.
				BattleMenuSelectMatchingContentViewModel viewModel = UiSceneView.GetViewModel<BattleMenuSelectMatchingContentViewModel>((int)UiSceneId.BattleMenuSelectMatching);
				viewModel.Setup();
				EngineSingleton<UiSceneManager>.Instance.CreateScene( (int)UiSceneId.BattleMenuSelectMatching, SceneId );
				AudioManager.PlaySystemSound( (int)Sound.SeId.SE_01 );
			}

			return true;
		}

		/// <summary>
		/// dataId から、該当するリスト上の index を取得
		/// </summary>
		/// <param name="category">QuestCategory</param>
		/// <param name="dataId">dataId</param>
		/// <returns>リスト上のindex</returns>
		private int	GetQuestIndexFromDataId(QuestCategory category, int dataId)
		{
			int retIndex = 0;
			List<BattleMenuQuestData> list = viewModel.GetList(category);
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].Id == dataId)
				{
					retIndex = i;
					break;
				}
			}

			return retIndex;
		}

		/// <summary>
		/// dataId から、該当するリスト上のクエストグループId を取得
		/// </summary>
		/// <param name="category">QuestCategory</param>
		/// <param name="dataId">dataId</param>
		/// <returns>リスト上のクエストグループId</returns>
		private int GetQuestGroupIdFromDataId(QuestCategory category, int dataId)
		{
			int retIndex = GetQuestIndexFromDataId(category, dataId);
			List<BattleMenuQuestData> list = viewModel.GetList(category);
			
			return list[retIndex].GroupId;
		}

		/// <summary>
		/// 一覧でクエストボタンを押され時の処理
		/// </summary>
		/// <returns></returns>
		private bool PushQuestButton(ButtonBase buttonPressed)
		{
			BattleMenuTopQuestButton questButton = buttonPressed.GetComponent<BattleMenuTopQuestButton>();
			if (questButton == null)
			{
				questButton = buttonPressed.GetComponentInParent<BattleMenuTopQuestButton>();

				if (questButton == null)
				{
					return false;
				}
			}
			int dataId = questButton.QuestId;
			bool raidJoin = questButton.IsRaidJoin;
			if (raidJoin)
			{
				// レイド部屋入室扱いなので遷移してはいけない
				return true;
			}

			switch (viewModel.QuestCategory)
			{
				case QuestCategory.Ranking:	return GoToRankingBattle(dataId);
				case QuestCategory.Quest:	return GoToQuestListScene(dataId);
				case QuestCategory.Event:
				case QuestCategory.Raid:	return GoToQuestListScene(dataId);
				case QuestCategory.Friend:  return GoToFriendBattle(dataId);

			}
			return true;
		}

		/// <summary>
		/// 合言葉入力画面へ遷移する
		/// </summary>
		/// <returns></returns>
		private bool SearchFriendRoom()
		{
			int sceneId = (int)UiSceneId.BattleMenuRoomPasswordInput;
			var scene = UiSceneView.GetViewModel<BattleMenuRoomPasswordInputViewModel>(sceneId);
			scene.Setup(SceneId, PasscodeInputMode.SearchRoom, 0);
			ChangeNextScene(sceneId);
			return true;
		}

		/// <summary>
		/// クエスト詳細へ遷移する
		/// </summary>
		/// <param name="button"></param>
		private void	OpenQuestDetaile(BattleMenuTopQuestButton button)
		{
			if( button == null )
				return;

			int questGroupId = GetQuestGroupIdFromDataId(viewModel.QuestCategory, button.QuestId);

			var questId = viewModel.GetQuestIdFromQuestGroupId(questGroupId);

			BattleMenuQuestMapDetailViewModel detailViewModel = UiSceneView.GetViewModel<BattleMenuQuestMapDetailViewModel>((int)UiSceneId.BattleMenuMapDetail);
			detailViewModel.Setup(questId);
			EngineSingleton<UiSceneManager>.Instance.CreateScene( (int)UiSceneId.BattleMenuMapDetail, SceneId );
		}
		/// <summary>
		/// ランキングバトル選択処理(選択したクエストのIDを処理する)
		/// </summary>
		private void OnStartRankingBattle()
		{
			int questId = viewModel.GetQuestIdFromCurrentQuestGroupId();
			QuestData questData = ResourceManager.QuestDatabase.GetQuest( questId );
			//マッチング選択処理開始。2対2の場合は選択されたマッチング方法に従って分岐させる
			if (questData.BattleMode != BattleMode.TwoOnTwo)
			{
				SelectRankingBattleQuest( questId );
				AudioManager.PlaySystemSound( (int)Sound.SeId.SE_01 );
			}
			else
			{
				switch (viewModel.SelectedMatchingType) {
					// No type chosen, or a join that is not started, returns the state to None.
					case BattleMenuSelectMatchingContentViewModel.MatchingType.None:
						state = State.None;
						break;
					case BattleMenuSelectMatchingContentViewModel.MatchingType.PasscodeMatching:	// 部屋の合言葉マッチング				
						ChangeInputPasscodeScene( questId );	
						break;
					case BattleMenuSelectMatchingContentViewModel.MatchingType.TeamPartnerMatching:	// チームプレイヤーマッチング
						if( !JoinPartnerRoomForTeam( ) )
							state = State.None;
						break;
					case BattleMenuSelectMatchingContentViewModel.MatchingType.RandomPartnerMatching:	// ランダムプレイヤーマッチング
						if( !JoinPartnerRoomForRandom() )
							state = State.None;
						break;				
				}
			}
		}

		/// <summary>
		/// ランクマッチ選択にしたがってシーン遷移
		/// </summary>
		/// <param name="questId"></param>
		/// <returns></returns>
		private bool SelectRankingBattleQuest(int questId)
		{
			int deckIndex = MachikoroClient.ViewModel.CurrentDeckIndex;

			// クエストが選ばれていたら次のシーンへ
			if (questId > 0)
			{
				int sceneId = (int)UiSceneId.BattleMenuQuestInfo;
				var viewModel = UiSceneView.GetViewModel<BattleMenuQuestInfoViewModel>(sceneId);
				viewModel.Setup(SceneId, questId, deckIndex);
				ChangeNextScene(sceneId);
				return true;
			}

			return false;
		}
 
		/// <summary>
		/// クエスト開始できるか
		/// </summary>
		private bool CanStartQuest(int questId)
		{
			QuestData questData = ResourceManager.QuestDatabase.GetQuest( questId );
			if (questData == null)
			{
				return false;
			}

			if (questData.CostType == ItemType.Stamina)
			{
				// スタミナ足りないかチェック
				int hasStamina = MachikoroClient.ViewModel.PlayerInfo.Stamina;
				int stamina = questData.Cost.num;
				if (MachikoroClient.ViewModel.ScheduleBuffEffect.IsStaminaReduceEffected)
				{
					// スタミナ軽減効果適用
					stamina = MachikoroClient.ViewModel.ScheduleBuffEffect.ReducedStamina(stamina);
				}
				return stamina <= hasStamina;
			}
			else if (questData.CostType == ItemType.Heart)
			{
				// ハート足りないかチェック
				int hasHeart = MachikoroClient.ViewModel.PlayerInfo.Heart;
				return questData.Cost.num <= hasHeart;
			}
			else if (questData.CostType == ItemType.Diamond)
			{
				// ルビー足りないかチェック
				int hasDiamond = MachikoroClient.ViewModel.PlayerInfo.Diamond;
				return questData.Cost.num <= hasDiamond;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// クエスト開始できない表示 表示
		/// </summary>
		/// <param name="questId"></param>
		private void StartCrunchCost(int questId)
		{
			QuestData questData = ResourceManager.QuestDatabase.GetQuest( questId );
			if (questData == null)
			{
				return;
			}

			SelectQuestId = questId;
			state = State.CrunchConstConfirm;

			if (questData.CostType == ItemType.Stamina)
			{
				// スタミナ足りない
				string message = ResourceManager.CommonTextTable.GetText("MissionError3");
				StartMessage(message, UiSceneView.MessageButtonType.YesNo,
					UiSceneView.MessageErrorType.Error);
				return;
			}
			else if (questData.CostType == ItemType.Heart)
			{
				// ハート足りない
				string message = ResourceManager.CommonTextTable.GetText("MissionError");
				StartMessage(message, UiSceneView.MessageButtonType.YesNo,
					UiSceneView.MessageErrorType.Error);
				return;
			}
			else if (questData.CostType == ItemType.Diamond)
			{
				// ルビー足りない
				string message = ResourceManager.CommonTextTable.GetText("MissionError2");
				StartMessage(message, UiSceneView.MessageButtonType.YesNo,
					UiSceneView.MessageErrorType.Error);
				return;
			}
		}


		/// <summary>
		/// リソース（ハート、ルビー、スタミナ）不足メッセージ表示終了(確認のメッセージを見ること）
		/// </summary>
		private void ExecCrunchCostConfirm()
		{
			// エラーウィンドウ表示中の場合は、エラーウィンドウの操作を優先
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Error) == true)
			{
				return;
			}

			// 状態遷移
			state = State.None;

			// ショップへ
            bool yes = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID( PopUpWindowType.Error ) == EButtonID.Common_Window_Yes;

			if (yes)
			{
				QuestData questData = ResourceManager.QuestDatabase.GetQuest(SelectQuestId);
				if (questData == null)
				{
					return;
				}
				StartCallShop(questData.CostType);
			}
		}

		/// <summary>
		/// 足りない資源へのショップ遷移する
		/// </summary>
		/// <param name="type"></param>
		private void StartCallShop(ItemType type)
		{
			switch (type)
			{
				case ItemType.Stamina:
					{
						ShopMenuStaminaViewModel shopViewModel = UiSceneView.GetViewModel<ShopMenuStaminaViewModel>((int)UiSceneId.ShopMenuStamina);
						shopViewModel.Setup(0);
						EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ShopMenuStamina, SceneId);
						break;
					}
				case ItemType.Heart:
					{
						ShopMenuHeartViewModel shopViewModel = UiSceneView.GetViewModel<ShopMenuHeartViewModel>((int)UiSceneId.ShopMenuHeart);
						shopViewModel.Setup(0);
						EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ShopMenuHeart, SceneId);
						break;
					}
				case ItemType.Diamond:
					{
						ShopMenuDiamondViewModel shopViewModel = UiSceneView.GetViewModel<ShopMenuDiamondViewModel>((int)UiSceneId.ShopMenuDiamond);
						shopViewModel.Setup((int)UiSceneId.BattleMenuQuestGroupSelect);
						EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.ShopMenuDiamond, SceneId);
						break;
					}
			}
			state = State.WaitingShop;
		}


		/// <summary>
		/// Ranking, quest, event and friend categories each map to a help flag and message key.
		/// Raid maps to none, so it never shows help. The tutorial manager decides whether the help
		/// is actually shown.
		/// </summary>
		void ExecHelpMessage(QuestCategory category)
		{
			// ヘルプ表示フラグを選択タスク
			HelpFlags helpFlags = HelpFlags.None;
			string helpMessageKey = null;

			if (QuestCategory.Ranking == category)
			{
				helpFlags = HelpFlags.RankingBattleMenu;        	// ヘルプで使用するフラグ
				helpMessageKey = "SceneTips_RankingBattle_Top";	// ヘルプメッセージのキー
			}
			else if (QuestCategory.Quest == category)
			{
				helpFlags = HelpFlags.QuestMenu;
				helpMessageKey = "SceneTips_SingleBattle_Top";	// ヘルプメッセージのキー
			}
			else if (QuestCategory.Event == category)
			{
				helpFlags = HelpFlags.EventTop;
				helpMessageKey = "SceneTips_SingleBattle_Event_Top";	// ヘルプメッセージのキー
			}
			else if (QuestCategory.Friend == category)
			{
				helpFlags = HelpFlags.FriendRoomList;
				helpMessageKey = "SceneTips_FriendBattle_Host";	// ヘルプメッセージのキー
			}

			if (HelpFlags.None != helpFlags)
			{
				TutorialManager tutorialManager = EngineSingleton<TutorialManager>.Instance;
				// ヘルプ表示
				if (tutorialManager.ShowsHelp(helpFlags))
				{
					// ヘルプ表示
					tutorialManager.ShowHelp(helpMessageKey, helpFlags);
				}
			}
		}

		/// <summary>
		/// 合言葉入力ルームシーン遷移
		/// </summary>
		/// <param name="questId"></param>
		/// <returns></returns>
		private bool ChangeInputPasscodeScene(int questId)
		{
			int sceneId = (int)UiSceneId.BattleMenuRoomPasswordInput;
			var scene = UiSceneView.GetViewModel<BattleMenuRoomPasswordInputViewModel>(sceneId);
			PasscodeInputMode mode = PasscodeInputMode.CreateFriendRoom;
			scene.Setup(SceneId, mode, questId);
			ChangeNextScene(sceneId);
			return true;
		}

		/// <summary>
		/// パートナールーム作成(組んでいるチームとパートナールーム）
		/// </summary>
		/// <returns></returns>
		private bool JoinPartnerRoomForTeam()
		{
			// チームプレイヤー成立処理を呼び出す
			WebApiTask apiTask = viewModel.ApiTaskPartnerRoomJoinForTeam();
			if (apiTask != null && ExecWebApiTask(apiTask))
			{
				state = State.JoiningPartnerRoom; 
				return true;
			}
			return false;
		}
		/// <summary>
		/// パートナールーム作成(ランダムパートナールーム作成）
		/// </summary>
		/// <returns></returns>
		private bool JoinPartnerRoomForRandom()
		{
			// ランダム作成処理を呼び出す
			WebApiTask apiTask = viewModel.ApiPartnerRoomJoinForRandom();
			if (apiTask != null && ExecWebApiTask(apiTask))
			{
				state = State.JoiningPartnerRoom;
				return true;
			}
			return false;
		}
		/// <summary>
		/// パートナールームジョイン
		/// </summary>
		/// <returns></returns>
		private bool OnJoinPartnerRoom()
		{
			state = State.None;

			WebApiTask apiTask = WebApiManager.WebApiTask;
			if (apiTask != null && apiTask.IsSucceeded)
			{
				// ネットワーク接続成功処理
				JoinPartnerRoomTask joinTask = viewModel.JoinPartnerRoomTask;

				// クエスト情報シーンへ
				int questId = joinTask.QuestId;
				int deckIndex = MachikoroClient.ViewModel.CurrentDeckIndex;
				
				// クエストが選ばれていたら次のシーンへ
				if (questId > 0)
				{
					int sceneId = (int)UiSceneId.BattleMenuQuestInfo;
					var infoViewModel = UiSceneView.GetViewModel<BattleMenuQuestInfoViewModel> (sceneId);
					infoViewModel.Setup (SceneId, questId, deckIndex);
					ChangeNextScene (sceneId);
					return true;
				}
			}
			return false;
		}

		#endregion
  
	}
	#endregion
}
