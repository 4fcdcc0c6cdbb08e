/*
 * Runs the helper card picker shown before a battle and hands the chosen helper to the quest info
 * scene's view model. The list comes from the view model, or from a server request when the view
 * model asks for a fresh list. FadeIn shows the list, or only its background, on its first frame.
 * On a later frame it picks the state that Tick drives: waiting for the helper list reply, waiting
 * for the sort window to close, or waiting for the list animation before a tutorial tip. Clicks
 * count only once the state is back at None, and FadeOut waits for the list's end animation.
 */
using System.Collections.Generic;
using System.Linq;
using Machikoro;
using UI;


namespace UiScene
{
	public class BattleMenuHelperSelectView : HeaderMenuViewBase
	{
		private enum EndState
		{
			None,
			QuitAnimWait,
			EndWait,
			End
		}

		protected BattleMenuHelperSelectViewModel viewModel;

		protected BattleMenuUi battleMenu;

		private EndState endState = EndState.None;

		enum State
		{
			Start,
			ApiPlayerRandomBattleStart,
			None,
			SortSelect,
			ShowWaiting,
			End
		}

		/// <summary>
		/// Tick ignores Start. A later FadeIn call replaces Start with ApiPlayerRandomBattleStart
		/// or ShowWaiting.
		/// </summary>
		private State state = State.Start;

		private float waitTime = 0;

		/// <summary>
		/// Entry taken from the clicked row. It is null for the leading empty row.
		/// </summary>
		private PlayerListItemViewModel selectedFriend;

		/// <summary>
		/// Event texts from UpdateQuestBalloon. OnEndPlayerRandomBattleStartApi applies them again
		/// because it resets the balloons.
		/// </summary>
		private List<string> helpBalloonTextList = new List<string>();
		public BattleMenuHelperSelectView()
			: base()
		{
		}

		protected override bool Init(bool isFirstFrame)
		{
			if (isFirstFrame) {
				viewModel = this.GetViewModel<BattleMenuHelperSelectViewModel>();
				battleMenu = UIManager.Instance.GetBattleMenuUi();
				endState = EndState.None;
				// Points the shared sort window at the helper sort sets before the sort button can
				// open it.
				UIManager.Instance.GetCommonMenuUi().SortWindow.SetSortSetList(SortWindow.ESortGroups.Helper);
			}
			return true;
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			if (isFirstFrame) {
				this.PrevSceneId = viewModel.PrevUiSceneId;
				state = State.Start;
				List<PlayerListItemViewModel> dataList = null;
				// For a fresh fetch only the background shows now. The list is drawn when the
				// reply reaches OnEndPlayerRandomBattleStartApi.
				if (!viewModel.UpdateDataList) {
					dataList = GetHelperDataList();
					battleMenu.HelperSelectRoot.ResetBalloon();
					battleMenu.HelperSelectRoot.Show(dataList, viewModel.SelectedHelperCard);
				} else {
					battleMenu.HelperSelectRoot.ShowBG();
				}

				GlobalMenuUi globalMenuUi = UIManager.Instance.GetGlobalMenuUi();
				if (globalMenuUi != null) {
					globalMenuUi.HeaderMenuRoot.HideMenu();
				}

				UpdateQuestBalloon();

				// Returning false keeps FadeIn running, so the next call picks the state Tick
				// starts in.
				return false;
			}

			if (waitTime > 0) {
				waitTime -= Engine.GameDeltaTime;
				return false;
			}

			if (viewModel.UpdateDataList) {
				this.KickPlayerRandomBattleStartApi();
				state = State.ApiPlayerRandomBattleStart;
			}
			else {
				state = State.ShowWaiting;
			}

			return true;
		}

		protected override void OnTopSceneChanged(bool isTopScene)
		{
			if (isTopScene) {
			}
		}
		
		protected override void Tick(bool isFirstFrame)
		{
			if (IsTopScene) {
				switch (state) {
				case State.None:
					break;
				case State.ApiPlayerRandomBattleStart:
					OnStateApiPlayerRandomBattleStart();
					break;
				case State.SortSelect:
					OnStateSortSelect();
					break;
				case State.ShowWaiting:
					this.ExecStateShowWating();
					break;
				}
			}
		}

		/// <summary>
		/// A missing request, or one that did not succeed, counts as an empty helper list, so the
		/// scene still moves on to ShowWaiting.
		/// </summary>
		private void OnStateApiPlayerRandomBattleStart()
		{
			WebApi.BattleHelperList api = WebApi.WebApiManager.WebApi as WebApi.BattleHelperList;
			if (api != null && api.IsSucceeded) {
				OnEndPlayerRandomBattleStartApi(api.ResponseData);
				state = State.ShowWaiting;
			}
			else {
				OnEndPlayerRandomBattleStartApi(new PlayerListItemViewModel[]{});
				state = State.ShowWaiting;
			}
		}

		private void OnStateSortSelect()
		{
			// Polled every frame until the shared sort window closes. DataSort reads the chosen
			// order from game options.
			if (!UIManager.Instance.GetCommonMenuUi().SortWindow.IsMenuComplete()) {
				return;
			}

			viewModel.DataSort();
			battleMenu.HelperSelectRoot.ResetList(GetHelperDataList(), viewModel.SelectedHelperCard);
			battleMenu.HelperSelectRoot.UpdateDisp(viewModel.SortSet);
			// Returning to None opens clicks again.
			state = State.None;
		}
		
		protected override bool FadeOut(bool isFirstFrame)
		{
			if (isFirstFrame) {
				// The end animation starts on the first call, and later calls wait until
				// HelperSelectRoot stops playing.
				battleMenu.HelperSelectRoot.StartEndAnimation();
				endState = EndState.QuitAnimWait;
				
				CardDetailPopup popup = UIManager.Instance.GetBuildingWindow();
				if (popup != null && !popup.IsMenuComplete) {
					popup.HideMenu();
				}
				
				return false;
			}

			if (battleMenu.HelperSelectRoot.IsPlaying()) {
				return false;
			}

			endState = EndState.End;
			return true;
		}

		public override void Uninit()
		{
			if (battleMenu.HelperSelectRoot != null) {
				battleMenu.HelperSelectRoot.Hide();
			}
			CardDetailPopup detailPopup = UIManager.Instance.GetBuildingWindow();
			if (detailPopup != null && !detailPopup.IsMenuComplete) {
				detailPopup.HideMenu();
			}
		}

		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			// Clicks are taken only in None. Nothing reacts while loading, sorting or animating,
			// and after a decide the End state blocks a second click.
			if (state != State.None) {
				return false;
			}
			
			CardDetailPopup popup = UIManager.Instance.GetBuildingWindow();
			// Back closes an open card detail popup first, without leaving the scene.
			if (popup != null && !popup.IsMenuComplete && buttonPressed.ButtonID == EButtonID.Common_Back) {
				popup.HideMenu();
				return true;
			}
			
			if (base.OnButtonClicked(buttonPressed)) {
				return true;
			}
			
			switch (buttonPressed.ButtonID) {
			case EButtonID.BattleMenuHelperSelectDecide:
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1.0f);
				selectedFriend = buttonPressed.GetComponentInParent<BattleMenuHelperSelectListItem>().GetDispData();

				// The choice goes straight into the quest info scene's view model. A null entry,
				// or one with no helper card, clears its helper.
				var questInfoViewModel = UiSceneView.GetViewModel<BattleMenuQuestInfoViewModel>((int)UiSceneId.BattleMenuQuestInfo);
				if (selectedFriend == null || selectedFriend.HelperCard == null) {
					questInfoViewModel.Helper = null;
				}
				else {
					questInfoViewModel.Helper = selectedFriend;
				}

				state = State.End;
				End();
				return true;
			case EButtonID.BattleMenuHelperSelectSort:
				UIManager.Instance.GetCommonMenuUi().SortWindow.ShowMenu();
				state = State.SortSelect;
				return true;
			// Tapping a helper's card opens the detail popup for it. A row with no helper card
			// takes the click and does nothing.
			case EButtonID.Building_Type:
				BattleMenuHelperSelectListItem item = buttonPressed.GetComponentInParent<BattleMenuHelperSelectListItem>();
				PlayerListItemViewModel viewModel = item.GetDispData();
				if (viewModel == null || viewModel.HelperCard == null) {
					return true;
				}
				if (popup != null) {
					popup.ShowMenu(CardDetailBase.SoundMode.Anytime);
					CardViewModel card = item.GetDispData().HelperCard;
				
				popup.SetCard(card, false);
				}
				return true;
			}
			return false;
		}

		public override bool OnButtonHeld(ButtonBase buttonPressed)
		{
			// Holds are taken but ignored while ShowWaiting waits for the list animation.
			if (state == State.ShowWaiting) {
				return true;
			}
			switch (buttonPressed.ButtonID) {
			case EButtonID.Building_Type:	// 施設カード詳細
				CardDetailPopup popup = UIManager.Instance.GetBuildingWindow();
				BattleMenuHelperSelectListItem item = buttonPressed.GetComponentInParent<BattleMenuHelperSelectListItem>();
				PlayerListItemViewModel viewModel = item.GetDispData();
				if (viewModel == null || viewModel.HelperCard == null) {
					return true;
				}
				if (popup != null) {
					popup.ShowMenu(CardDetailBase.SoundMode.Anytime);
					CardViewModel card = item.GetDispData().HelperCard;
				
				popup.SetCard(card, false);
				}
				return true;
			}
			return base.OnButtonHeld(buttonPressed);
		}

		public override bool OnBack()
		{
			// Back is refused while the sort window is open and is left for that window.
			if (state == State.SortSelect) {
				return false;
			}
			this.End();
			return true;
		}
		
		private void UpdateQuestBalloon()
		{
			helpBalloonTextList.Clear();

			// Adds at most one balloon text, picked by who the helper level max buff applies to.
			if (MachikoroClient.ViewModel.ScheduleBuffEffect.IsHelperCardLevelMaxEffected) {
				switch (MachikoroClient.ViewModel.ScheduleBuffEffect.HelperCardLevelMaxTarget) {
				case ScheduleBuffEffectTarget.None:
					helpBalloonTextList.Add(ResourceManager.BattleTextTable.GetText("EventHelpCardLvMaxEffect_None"));
					break;
				case ScheduleBuffEffectTarget.Friend:
					helpBalloonTextList.Add(ResourceManager.BattleTextTable.GetText("EventHelpCardLvMaxEffect_Friend"));
					break;
				case ScheduleBuffEffectTarget.TeamMember:
					helpBalloonTextList.Add(ResourceManager.BattleTextTable.GetText("EventHelpCardLvMaxEffect_TeamMenber"));
					break;
				case ScheduleBuffEffectTarget.All:
					helpBalloonTextList.Add(ResourceManager.BattleTextTable.GetText("EventHelpCardLvMaxEffect_All"));
					break;
				}
			}

			// Only non-empty text is applied, so the balloon stays as ResetBalloon left it when no
			// event is active.
			if (helpBalloonTextList.Count > 0) {
				battleMenu.HelperSelectRoot.SetEventBalloon(helpBalloonTextList);
			}
		}
		
		/// <summary>
		/// Copies the view model's list. Unless the quest forces helper use, it puts a null row at
		/// index 0 that the decide handler treats as no helper. For example, three fetched helpers
		/// give four rows for an optional quest and three for a forced one.
		/// </summary>
		private List<PlayerListItemViewModel> GetHelperDataList()
		{
			List<PlayerListItemViewModel> helperList = new List<PlayerListItemViewModel>(viewModel.DataList);
			QuestData questData = ResourceManager.QuestDatabase.GetQuest(viewModel.QuestId);
			if (questData.HelperUseType != HelperCardUseType.ForceUse) {
				helperList.Insert(0, null);
			}
			return helperList;
		}
		
		private bool KickPlayerRandomBattleStartApi()
		{
			var api = new WebApi.BattleHelperList();
			return this.ExecWebApi(api);
		}

		/// <summary>
		/// Stores the reply and sorts it by the saved option. Then it redraws the list and its sort
		/// display and applies again the event balloons that ResetBalloon cleared.
		/// </summary>
		private void OnEndPlayerRandomBattleStartApi(PlayerListItemViewModel[] list)
		{
			viewModel.DataList = list.ToList();
			viewModel.DataSort();
			battleMenu.HelperSelectRoot.ResetBalloon();
			battleMenu.HelperSelectRoot.Show(GetHelperDataList(), viewModel.SelectedHelperCard);
			battleMenu.HelperSelectRoot.UpdateDisp(viewModel.SortSet);
			
			if (helpBalloonTextList.Count > 0) {
				battleMenu.HelperSelectRoot.SetEventBalloon(helpBalloonTextList);
			}
		}

		private void ExecStateShowWating()
		{
			// Waits for the list's entry animation, then shows the helper tutorial tip if its flag
			// asks for it. Only after that does None open input.
			if (battleMenu.HelperSelectRoot.IsPlaying()) {
				return;
			}

			if (EngineSingleton<TutorialManager>.Instance.ShowsHelp(HelpFlags.BattleSelectHelpCard)) {
				EngineSingleton<TutorialManager>.Instance.ShowHelp("SceneTips_Help_Facility", HelpFlags.BattleSelectHelpCard);
			}
			
			state = State.None;
		}
	}
}
