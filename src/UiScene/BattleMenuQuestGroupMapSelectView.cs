/*
 * Drives the quest-group map screen of the battle menu through the scene steps Init, FadeIn, Tick,
 * FadeOut and Uninit. It reads and writes the selection and difficulty through
 * BattleMenuQuestGroupMapSelectViewModel and draws through the battle menu's QuestMapMenu. FadeIn
 * builds the map and places the player icon. A small state machine in Tick then either counts down
 * a few frames before the help tip, or waits for the unlock animation to finish and records it.
 * Clicks are handled only while the state is None: a map icon opens the quest list scene, and the
 * level button cycles difficulty and rebuilds the map.
 */
using System.Collections.Generic;
using UnityEngine;
using UI;
using Machikoro;

namespace UiScene
{

	public class BattleMenuQuestGroupMapSelectView : HeaderMenuViewBase
	{
		/// <summary>
		/// StartWait counts waitFrame down before the help tip, UnlockEventStart and UnlockEvent
		/// run the unlock animation, and None is idle and the only state in which buttons are
		/// handled.
		/// </summary>
		enum State
		{
			StartWait = 0,
			None,
			UnlockEventStart,
			UnlockEvent,
		}

		private BattleMenuQuestGroupMapSelectViewModel viewModel;

		//シーンのインスタンス
		private BattleMenuUi battleMenu;
		private int selectQuestId;
		/// <summary>
		/// Shared by two phases: FadeIn sets it to 5 for ExecStartWait, and the first FadeOut frame
		/// sets it to 2 for the closing delay.
		/// </summary>
		private int waitFrame;
		State currentState = State.None;

		public BattleMenuQuestGroupMapSelectView()
		{

		}

		protected override bool Init(bool isFirstFrame)
		{
			// Every later step reads these two cached references, so Init has to run before
			// FadeIn.
			viewModel = GetViewModel<BattleMenuQuestGroupMapSelectViewModel> ();
			battleMenu = UIManager.Instance.GetBattleMenuUi();

			return true;
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			//最初に行う
			if (isFirstFrame)
			{
				// The first call only sets the previous scene and the start state and then returns
				// false, so the map setup below runs on the next call.
				PrevSceneId = 87;
				currentState = State.StartWait;
				return false;
			}

			//難易度が違うものを選択していた場合はデフォルトをクエストを選択する
			if( viewModel.HasQuestSameDifficulty( viewModel.Difficulty, viewModel.SelectQuestGroupId ) == false )
			{
				viewModel.ResetSelectQuestGroupId();
			}

			//UIの表示
			GlobalMenuUi gl = UIManager.Instance.GetGlobalMenuUi();
			if( gl != null )
			{
				gl.PlayerStatus.ShowMenu();
				gl.PlayerStatus.SetEnableShopButton(true);
				gl.HeaderMenuRoot.ShowMenu(false);
			}
			CommonMenuUi cui=UIManager.Instance.GetCommonMenuUi();
			if( cui!=null ){
				cui.TitleMenuRoot.SetTitle(ResourceManager.CommonTextTable.GetText("Battle"));
				cui.TitleMenuRoot.ShowMenu(false, false);            
			}
			if( battleMenu.BG != null )         
			{
				battleMenu.BG.Hide();
			}			

			//画面を表示する

			//解放演出があったかどうか
			bool hasUnlockEvent = MachikoroClient.ViewModel.LocalMiscModel.IsQuestUnlockEvent(viewModel.StoryId);

			//解放演出があったら、難易度のデフォルト値をかえる
			if (hasUnlockEvent)
			{
				// The true argument selects the entry before the newest unlocked one, so the
				// player icon starts on the previously unlocked group.
				viewModel.ResetSelectQuestGroupId(true);
			}

			int avatarImageId = MachikoroClient.ViewModel.PlayerInfo.AvatarImageId;

			battleMenu.QuestMapMenu.Show ();
			// The map is rebuilt only when a refresh was requested, which Setup does. ResetMapEnd
			// clears the flag, so coming back to this scene reuses the built map.
			if (viewModel.IsResetMap)
			{
				battleMenu.QuestMapMenu.SetupMap (viewModel.GetQuestDataList(viewModel.Difficulty), viewModel.Difficulty);
				viewModel.ResetMapEnd ();
			}

			SetDifficultyButton (viewModel.Difficulty);
			battleMenu.QuestMapMenu.SetupPlayer (avatarImageId);

			// This is the index in the full list for the difficulty, locked entries included. When
			// it is -1, the scroll and player position are left unchanged.
			int selectedIconIndex = GetMapIconIndexFromQuestGroupId (viewModel.SelectQuestGroupId);
			if (selectedIconIndex >= 0)
			{
				battleMenu.QuestMapMenu.ResetScrollPos (selectedIconIndex);
				SetPlayerPos (selectedIconIndex);
			}

			//選択した直後の場合、解放演出を開始する
			if (hasUnlockEvent)
			{
				// This overrides the StartWait set on the first frame, so the help tip waits for
				// the unlock animation instead of the frame countdown.
				currentState = State.UnlockEventStart;
				battleMenu.QuestMapMenu.StartUnlock ();
			}

			waitFrame = 5;

			return true;
		}

		protected override void OnTopSceneChanged(bool isTopScene)
		{
			if(isTopScene)
			{
				GlobalMenuUi gl = UIManager.Instance.GetGlobalMenuUi();
				if( gl != null )
				{
					gl.HeaderMenuRoot.ShowMenu(false);
				}
			}
		}

		protected override void Tick(bool isFirstFrame)
		{
			// While another scene is on top, no state advances, so the countdown and the unlock
			// handling pause.
			if (IsTopScene == false)
				return;

			switch (currentState)
			{
				case State.StartWait:
					ExecStartWait();
					break;

				case State.None:
					break;

				//解放演出
				case State.UnlockEventStart:
					ExecUnlockEventStart();
					break;
				case State.UnlockEvent:
					ExecUnlockEvent();
					break;
			}
		}

		protected override bool FadeOut(bool isFirstFrame)
		{
			if( isFirstFrame )
			{
				// The first frame hides the header, the title and the map and shows the
				// background. Setting waitFrame to 2 makes two more calls return false, and the
				// third call finishes the fade-out.
				GlobalMenuUi gl = UIManager.Instance.GetGlobalMenuUi();
				if( gl != null )
				{
					gl.HeaderMenuRoot.HideMenu();
				}
				CommonMenuUi cui=UIManager.Instance.GetCommonMenuUi();
				if( cui!=null ){
					cui.TitleMenuRoot.HideMenu(false);
				}
				battleMenu.QuestMapMenu.Hide();
				battleMenu.BG.Show();

				waitFrame = 2;
				return false;
			}

			if (waitFrame > 0)
			{
				--waitFrame;
				return false;
			}

			return true;
		}

		public override void Uninit()
		{
			if (battleMenu != null && battleMenu.QuestMapMenu != null)
				battleMenu.QuestMapMenu.Hide();

			GlobalMenuUi gl = UIManager.Instance.GetGlobalMenuUi();
			if( gl != null )
			{
				gl.HeaderMenuRoot.HideMenu();
			}

			CommonMenuUi cui = UIManager.Instance.GetCommonMenuUi ();
			if (cui != null) {
				cui.TitleMenuRoot.HideMenu (true);
			}
		}

		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			// Returning true here swallows the click, so no scene change or difficulty change
			// starts during the wait or the unlock sequence.
			if (currentState != State.None)
				return true;

			if (base.OnButtonClicked(buttonPressed))
			{
				return true;
			}


			switch (buttonPressed.ButtonID)
			{
				case EButtonID.BattleMenuQuestModeSelectIcon:
					AudioManager.PlaySystemSound( 4, 1f, false );
					// The map button component is found among the pressed button's parents.
					// PushQuestButton returns false when that component or its data is missing.
					return PushQuestButton (buttonPressed.GetComponentInParent<BattleMenuQuestMapButton>());

				case EButtonID.BattleMenuChallengeLevelChange:
					PushedChangeLevelButton ();
					return true;
			}
			return false;
		}


		public override bool OnButtonHeld(ButtonBase buttonPressed)
		{
			return false;
		}

		private void ExecStartWait()
		{
			if( waitFrame > 0 )
			{
				waitFrame--;
				return;
			}

			// Runs once, when the countdown reaches zero, and then returns to idle.
			ExecHelpMessage(viewModel.QuestCategory); 

			currentState = State.None;
		}

		private void ExecUnlockEventStart()
		{
			// Spends one tick before ExecUnlockEvent starts polling the map's unlock animation.
			currentState = State.UnlockEvent;
		}

		private void ExecUnlockEvent()
		{
			// Keeps returning while the map reports the animation as running. If QuestMapMenu is
			// null, the event finishes at once.
			if (battleMenu.QuestMapMenu != null && battleMenu.QuestMapMenu.IsUnlockEvent())
				return;

			ExecHelpMessage(viewModel.QuestCategory);

			//選択しているクエストグループまで取得
			List<BattleMenuQuestData> questList = viewModel.GetQuestDataList(viewModel.Difficulty);
			// Walks the unlocked entries from the start and stops at the first locked one, keeping
			// the last unlocked group id. For example, with A and B unlocked and C locked, it
			// records B. The id stays 0 if the first entry is locked.
			int lastSelectGroupId = 0;
			for (int i = 0; i < questList.Count; i++)
			{
				if (questList[i].IsUnlock == false)
					break;
				lastSelectGroupId = questList[i].GroupId;
			}

			MachikoroClient.ViewModel.LocalMiscModel.OnQuestUnlockEvent(viewModel.StoryId, lastSelectGroupId);
			MachikoroClient.Instance.SaveMiscModel();


			currentState = State.None;
		}

		//QuestGroupIdから非表示になるアイコンも含めて取得する
		private int GetMapIconIndexFromQuestGroupId(int groupId)
		{
			// Returns the first position whose GroupId matches, or -1 when there is no list for
			// the difficulty or no match.
			List<BattleMenuQuestData> questList = viewModel.GetQuestDataList(viewModel.Difficulty);
			if( questList == null )
				return -1;
			
			for (int i = 0; i < questList.Count; i++)
			{
				if ( questList[i].GroupId == groupId)
				{
					return i;
				}
			}
			return -1;
		}

		//アイコンをセットする
		private void SetPlayerPos(int mapIconIndex)
		{
			battleMenu.QuestMapMenu.SetPlayerPosition (mapIconIndex);
		}

		private void SetDifficultyButton(int difficulty)
		{
			battleMenu.QuestMapMenu.SetButtonInfo (difficulty);
		}

		//マップ更新
		private void UpdateMap(int difficulty)
		{
			// Difficulty changes first because the selection check, the button and the map all
			// read the new value.
			viewModel.ChangeDifficulty (difficulty);

			//もし難易度が違うものを選択していた場合はデフォルトにする
			if( viewModel.HasQuestSameDifficulty( difficulty, viewModel.SelectQuestGroupId ) == false )
			{
				viewModel.ResetSelectQuestGroupId();
			}

			SetDifficultyButton (viewModel.Difficulty);
			battleMenu.QuestMapMenu.SetupMap(viewModel.GetQuestDataList(viewModel.Difficulty), viewModel.Difficulty);

			//メニューがリセットされたのでプレイヤーの位置を選択してあったクエストに置いてあげる
			int selectedIconIndex = GetMapIconIndexFromQuestGroupId (viewModel.SelectQuestGroupId);
			if (selectedIconIndex >= 0)
			{
				// The player icon moves only when it is not already on the selected group's icon.
				if (battleMenu.QuestMapMenu.GetPlayerPositionIconIndex () != selectedIconIndex)
				{
					SetPlayerPos (selectedIconIndex);
				}
			}

			if( battleMenu.QuestMapMenu.IsScrollPosInEnableRange() == false )
			{
				// If the rebuild leaves the scroll position outside the valid range, it is reset
				// around the player icon's index.
				battleMenu.QuestMapMenu.ResetScrollPos( battleMenu.QuestMapMenu.GetPlayerPositionIconIndex() );
			}
		}

		//一覧に飛ぶ
		private bool GoToQuestListScene( int questGroupId )
		{
			// The selection is stored before leaving, so returning to this map finds the player on
			// the chosen group.
			viewModel.SetSelectQuestGroupId( questGroupId );

			//一覧のシーンに飛ばす
			int changeSceneId = 91;
			BattleMenuQuestSelectForSingleViewModel sceneViewModel = UiSceneView.GetViewModel<BattleMenuQuestSelectForSingleViewModel> (changeSceneId);
			sceneViewModel.Setup (questGroupId, -1, 89, viewModel.Difficulty);
			ChangeNextScene( changeSceneId, false );
			return true;
		}


		private int GetQuestIndexFromDataId(QuestCategory category, int dataId)
		{
			// Returns 0 when no entry has the given Id, so the caller falls back to the first
			// entry.
			int retIndex = 0;

			//データIDから該当するクエストを検索する
			List<BattleMenuQuestData> quests = viewModel.GetQuestDataList(viewModel.Difficulty);
			for (int i = 0; i < quests.Count; ++i)
			{
				if (quests[i].Id == dataId)
				{
					retIndex = i;
					break;
				}
			}

			return retIndex;
		}

		private int GetQuestGroupIdFromDataId(QuestCategory category, int dataId)
		{
			int questIndex = GetQuestIndexFromDataId(category, dataId);
			List<BattleMenuQuestData> quests = viewModel.GetQuestDataList(viewModel.Difficulty);

			return quests[questIndex].GroupId;
		}

		//マップにある各縄張りをクリックしたら
		private bool PushQuestButton(BattleMenuQuestMapButton button)
		{
			if (button == null)
				return false;

			if (button.QuestData == null)
				return false;

			// Entries are built with Id equal to GroupId, so the data Id serves directly as the
			// group id.
			int questGroupId = button.QuestData.Id;

			return GoToQuestListScene (questGroupId);
		}

		//難易度変更ボタンをおしたら
		private void PushedChangeLevelButton()
		{
			AudioManager.PlaySystemSound( 3, 1f, false );
			// Cycles the difficulty: with QuestDifficultyNum at 3 it goes 0, 1, 2 and then back to
			// 0.
			int i  = viewModel.Difficulty;
			i++;
			if( i >= MachikoroClient.GameConfig.QuestDifficultyNum )
			{
				i = 0;
			}
			UpdateMap(i);
		}

		//ヘルプメッセージを表示する
		private void ExecHelpMessage(QuestCategory category)
		{
			//クエストメニューを選択した時の一回目だけヘルプを表示する
			HelpFlags f = HelpFlags.QuestMenu;
			string helpPageId = "SceneTips_SingleBattle_Top";
			// The page appears only while TutorialManager reports the quest-menu help flag as
			// still to show, and ShowHelp receives that same flag.
			if (f != 0 && TutorialManager.Instance.ShowsHelp (f)){
				TutorialManager.Instance.ShowHelp(helpPageId, f);
			}
		}
	}
}
