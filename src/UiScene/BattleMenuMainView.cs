/*
 * Drives the battle menu's top screen, and also declares BattleMenuQuestData, a plain record of a
 * quest's display fields. On fade-in the view shows the top panel, the header, the player status
 * and the title. It also fills event balloons over the quest, ranking and event buttons from the
 * active schedule buffs and plays the mission entry animation. Fade-out hides the header and title
 * and waits for the exit animation. Each category button sets up the next scene's view model
 * through PushQuestButton before changing scene, and the friend search button opens the room
 * password scene.
 */
using System.Collections.Generic;
using Machikoro;
using UI;

namespace UiScene
{
	public class BattleMenuQuestData
	{
		public int Id;
		public int GroupId;
		public QuestPictureType PictureType;
		public int Param;
		public string FileName;
		public bool IsUnlock;
		public bool IsNew;
		public bool IsClear;
		public bool IsPresentDiamond;
		public string Title;
		public bool IsBoss;
		public bool HasInfomation;
	}
	
	public class BattleMenuMainView : HeaderMenuViewBase
	{
		private BattleMenuMainViewModel viewModel;
		
		private BattleMenuUi battleMenu;
		
		/// <summary>
		/// Balloon texts for each button. UpdateQuestBalloon clears and refills them on each
		/// fade-in.
		/// </summary>
		private List<string> questBalloonTextList = new List<string>();
		private List<string> rankingBalloonTextList = new List<string>();
		private List<string> eventBalloonTextList = new List<string>();
		private List<string> freeBattleBalloonTextList = new List<string>();

		public BattleMenuMainView()
			: base()
		{
		}

		protected override bool Init(bool isFirstFrame)
		{
			viewModel = this.GetViewModel<BattleMenuMainViewModel>();
			battleMenu = UIManager.Instance.GetBattleMenuUi();
			return true;
		}
		
		protected override bool FadeIn(bool isFirstFrame)
		{
			if (isFirstFrame) {
				battleMenu.Top.Show();
				battleMenu.Top.ResetBalloon();
				// The view model keeps the ranking button off while a tutorial plays.
				battleMenu.Top.SetRankingBattleEnable(viewModel.IsRankingBattleUnlocked);
				
				GlobalMenuUi globalMenuUi = UIManager.Instance.GetGlobalMenuUi();
				if (globalMenuUi != null) {
					globalMenuUi.PlayerStatus.ShowMenu();
					globalMenuUi.PlayerStatus.SetEnableShopButton(true);
					globalMenuUi.HeaderMenuRoot.ShowMenu(false);
				}
				
				CommonMenuUi commonMenuUi = UIManager.Instance.GetCommonMenuUi();
				if (commonMenuUi != null) {
					commonMenuUi.TitleMenuRoot.SetTitle(ResourceManager.CommonTextTable.GetText("Battle"));
					commonMenuUi.TitleMenuRoot.ShowMenu(false);
				}

				UpdateQuestBalloon();
				
				battleMenu.Top.PlayAnimation_MissionIn();

				battleMenu.BG.ResetBG();
			}
			
			// FadeIn returns true on its first call, so this help check runs in the same call as
			// the setup.
			if (EngineSingleton<TutorialManager>.Instance.ShowsHelp(HelpFlags.BattleMenuTop)) {
				EngineSingleton<TutorialManager>.Instance.ShowHelp("SceneTips_Battle_Top", HelpFlags.BattleMenuTop);
			}
			
			return true;
		}
		
		protected override void OnTopSceneChanged(bool isTopScene)
		{
			// Shows the header again whenever this scene becomes top, because scenes opened over
			// it, such as the helper picker, hide it.
			if (isTopScene) {
				var globalMenu = UIManager.Instance.GetGlobalMenuUi();
				if (globalMenu != null) {
					globalMenu.HeaderMenuRoot.ShowMenu(false);
				}
			}
		}
		
		protected override void Tick(bool isFirstFrame)
		{
		}

		protected override bool FadeOut(bool isFirstFrame)
		{
			if (isFirstFrame) {
				GlobalMenuUi globalMenu = UIManager.Instance.GetGlobalMenuUi();
				if (globalMenu != null) {
					globalMenu.HeaderMenuRoot.HideMenu();
				}
				
				CommonMenuUi commonMenuUi = UIManager.Instance.GetCommonMenuUi();
				if (commonMenuUi != null) {
					commonMenuUi.TitleMenuRoot.HideMenu(false);
				}

				// The first call starts the exit animation. Later calls return true only once the
				// top panel stops playing.
				battleMenu.Top.PlayAnimation_MissionOut();

				return false;
			}

			if (battleMenu.Top.IsPlaying()) {
				return false;
			}
			return true;
		}

		public override void Uninit()
		{
			// Hides the whole battle menu, the header and the title, in case the scene ends
			// without fading out.
			battleMenu.Hide();
			GlobalMenuUi globalMenu = UIManager.Instance.GetGlobalMenuUi();
			if (globalMenu != null) {
				globalMenu.HeaderMenuRoot.HideMenu();
			}

			CommonMenuUi commonMenuUi = UIManager.Instance.GetCommonMenuUi();
			if (commonMenuUi != null) {
				commonMenuUi.TitleMenuRoot.HideMenu(true);
			}

		}

		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			if (base.OnButtonClicked(buttonPressed)) {
				return true;
			}
			switch (buttonPressed.ButtonID) {
			case EButtonID.BattleMenuRankingBattle:
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1.0f);
				PushQuestButton(QuestCategory.Ranking);
				return true;
			case EButtonID.BattleMenuQuest:
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1.0f);
				PushQuestButton(QuestCategory.Quest);
				return true;
			case EButtonID.BattleMenuEvent:
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1.0f);
				PushQuestButton(QuestCategory.Event);
				return true;
			case EButtonID.BattleMenuFriendBattle:
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1.0f);
				PushQuestButton(QuestCategory.Friend);
				return true;
			case EButtonID.BattleMenuConvergeFriend:
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1.0f);
				SearchFriendRoom();
				return true;
			}
			return false;
		}

		public override bool OnButtonHeld(ButtonBase buttonPressed)
		{
			return false;
		}

		private bool PushQuestButton(QuestCategory category)
		{
			// Every category takes the default branch. Quest goes to the map select scene and any
			// other category to group select, and each target view model is set up with the
			// category and -1 first.
			switch (category) {
			default:
				if(category == QuestCategory.Quest){
					BattleMenuQuestGroupMapSelectViewModel vm = EngineSingleton<UiSceneManager>.Instance.GetViewModel<BattleMenuQuestGroupMapSelectViewModel>((int)UiSceneId.BattleMenuQuestMapSelect);
					vm.Setup(category, -1);
					ChangeNextScene((int)UiSceneId.BattleMenuQuestMapSelect);
				}else{
					BattleMenuQuestGroupSelectViewModel vm = EngineSingleton<UiSceneManager>.Instance.GetViewModel<BattleMenuQuestGroupSelectViewModel>((int)UiSceneId.BattleMenuQuestGroupSelect);
					vm.Setup(category, -1);
					ChangeNextScene((int)UiSceneId.BattleMenuQuestGroupSelect);
				}
				break;
			}
			
			return true;
		}

		private bool SearchFriendRoom()
		{
			int ui_scene = (int)UiSceneId.BattleMenuRoomPasswordInput;
			BattleMenuRoomPasswordInputViewModel vm = GetViewModel<BattleMenuRoomPasswordInputViewModel>(ui_scene);
			// Passes this scene as the return scene and opens the password screen in room search
			// mode, with zero for the last two arguments.
			vm.Setup(SceneId, PasscodeInputMode.SearchRoom, 0, 0);
			ChangeNextScene(ui_scene);
			return true;
		}
		
		private void UpdateQuestBalloon()
		{
			//チュートリアル中はスキップ
			TutorialManager tutorial = EngineSingleton<TutorialManager>.Instance;
			if (!tutorial.IsHomeMenuUnlocked) {
				return;
			}

			// All four lists are cleared first, so texts do not pile up over repeated fade-ins.
			questBalloonTextList.Clear();
			rankingBalloonTextList.Clear();
			eventBalloonTextList.Clear();
			freeBattleBalloonTextList.Clear();

			// The drop and gold bonuses add text to quest, event and ranking. The stamina
			// reduction adds text only to quest and event.
			if (MachikoroClient.ViewModel.ScheduleBuffEffect.IsBattleDropAdditionalEffected) {
				questBalloonTextList.Add(ResourceManager.BattleTextTable.GetText("EventItemEffect"));
				eventBalloonTextList.Add(ResourceManager.BattleTextTable.GetText("EventItemEffect"));
				rankingBalloonTextList.Add(ResourceManager.BattleTextTable.GetText("EventItemEffect"));
			}
			if (MachikoroClient.ViewModel.ScheduleBuffEffect.IsBattleGoldAddionalEffected) {
				questBalloonTextList.Add(ResourceManager.BattleTextTable.GetText("EventGoldEffect"));
				eventBalloonTextList.Add(ResourceManager.BattleTextTable.GetText("EventGoldEffect"));
				rankingBalloonTextList.Add(ResourceManager.BattleTextTable.GetText("EventGoldEffect"));
			}
			if (MachikoroClient.ViewModel.ScheduleBuffEffect.IsStaminaReduceEffected) {
				// A reduction of 0 or less picks the _Zero text. For example, 0 gives
				// EventStaminaReduceEffect_Zero and 500 gives EventStaminaReduceEffect.
				bool isZero = MachikoroClient.ViewModel.ScheduleBuffEffect.StaminaReducePermyriad <= 0;
				string textKey = isZero ? "EventStaminaReduceEffect_Zero" : "EventStaminaReduceEffect";
				questBalloonTextList.Add(ResourceManager.BattleTextTable.GetText(textKey));
				eventBalloonTextList.Add(ResourceManager.BattleTextTable.GetText(textKey));
			}

			if (MachikoroClient.ViewModel.ScheduleBuffEffect.IsFriendDropAdditionalEffected) {
				rankingBalloonTextList.Add(ResourceManager.BattleTextTable.GetText("EventFriendEffect"));
				MachikoroViewModel viewModel = MachikoroClient.ViewModel;
				IList<int> raidList = viewModel.GetQuestGroupIdListInCategory(QuestCategory.Raid);
				// The friend drop text reaches event only if some raid group that is not a test
				// group can be selected. The loop stops at the first one, so event gets at most
				// one such text.
				for (int i = 0; i < raidList.Count; ++i) {
					int groupId = raidList[i];
					if (QuestTypeUtil.IsTestQuestGroup(groupId)) {
						continue;
					}
					
					if (viewModel.IsSelectableQuestGroup(groupId, -1)) {
						eventBalloonTextList.Add(ResourceManager.BattleTextTable.GetText("EventFriendEffect"));
						break;
					}
				}
			}
			
			// Only non-empty lists are applied, so a balloon with no text stays as ResetBalloon
			// left it in FadeIn.
			if (questBalloonTextList.Count > 0) {
				battleMenu.Top.SetQuestBalloon(questBalloonTextList);
			}
			if (rankingBalloonTextList.Count > 0) {
				battleMenu.Top.SetRankingBalloon(rankingBalloonTextList);
			}
			if (eventBalloonTextList.Count > 0) {
				battleMenu.Top.SetEventBalloon(eventBalloonTextList);
			}
			if (freeBattleBalloonTextList.Count > 0) {
				battleMenu.Top.SetFreeBattleBalloon(freeBattleBalloonTextList);
			}
		}
	}
}
