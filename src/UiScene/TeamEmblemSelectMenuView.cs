/*
 * Lets the player browse team emblems and choose one. The view model builds one list entry per
 * non-null emblem in the team database. It keeps the Select ids (highlighted) apart from the
 * Decide ids (committed) and flags the entry matching the Select ids. The view moves the highlight
 * on each list press. On back, if the pick differs from the Decide ids, it asks for confirmation.
 * Then it either sends a TeamEmblemSet request or, when the API flag is off, commits directly, and
 * it shows a message before committing and leaving. Callers read the Decide ids once this scene
 * closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UI;
using Machikoro;

namespace UiScene {
public class TeamEmblemSelectMenuViewModel : UiSceneViewModel
	{
		/// <summary>
		/// Index of the highlighted entry in emblemList, or -1 when no entry matches the Select
		/// ids.
		/// </summary>
		private int selectListIndex = 0;
		private List<UI.TeamEmblemViewModel> emblemList = new List<UI.TeamEmblemViewModel>();
		public List<UI.TeamEmblemViewModel> EmblemList
		{
			get { return emblemList; }
		}

		/// <summary>
		/// メニュー選択中のEmblemのアイコンID
		/// </summary>
		public int SelectEmblemIconId { get; private set; }
		/// <summary>
		/// メニュー選択中のEmblemの背景ID
		/// </summary>
		public int SelectEmblemBgId { get; private set; }
		/// <summary>
		/// メニュー選択中のEmblemの枠ID
		/// </summary>
		public int SelectEmblemFrameId { get; private set; }

		/// <summary>
		/// メニュー決定したEmblemのアイコンID
		/// </summary>
		public int DecideEmblemIconId { get; private set; }
		/// <summary>
		/// メニュー決定したEmblemの背景ID
		/// </summary>
		public int DecideEmblemBgId { get; private set; }
		/// <summary>
		/// メニュー決定したEmblemの枠ID
		/// </summary>
		public int DecideEmblemFrameId { get; private set; }

		public bool IsEnableApi { get; private set; }

		/// <summary>
		/// Resets both the Select and Decide ids to the given emblem and rebuilds the list. FadeIn
		/// of the view reads EmblemList, so this must run before the scene is created. With
		/// isEnableApi false, confirming commits without a server request.
		/// </summary>
		public void Setup(int iconId, int bgId, int frameId, bool isEnableApi = true)
		{
			SelectEmblemIconId = iconId;
			SelectEmblemBgId = bgId;
			SelectEmblemFrameId = frameId;
			
			DecideEmblemIconId = iconId;
			DecideEmblemBgId = bgId;
			DecideEmblemFrameId = frameId;

			IsEnableApi = isEnableApi;

			CreateList();
		}

		/// <summary>
		/// Moves the highlight by clearing the old flag and searching for the entry matching all
		/// three ids. For example, with entries (1,1,1) at index 0 highlighted and (2,1,1) at index
		/// 1, passing 2,1,1 clears index 0 and flags index 1. A triple that matches nothing leaves
		/// the index at -1 and no entry flagged. The third argument is stored as the frame id.
		/// </summary>
		public void ChangeTeamEmblemId(int iconId, int bgId, int bandId)
		{
			SelectEmblemIconId = iconId;
			SelectEmblemBgId = bgId;
			SelectEmblemFrameId = bandId;

			// Skipped when the previous search found nothing, since -1 is not a valid index.
			if (selectListIndex >= 0)
			{
				emblemList[selectListIndex].IsSelect = false;
			}

			selectListIndex = GetSelectIndexFromList();
			if (selectListIndex >= 0)
			{
				emblemList[selectListIndex].IsSelect = true;
			}
		}

		public void DecideTeamEmblemId()
		{
			DecideEmblemIconId = SelectEmblemIconId;
			DecideEmblemBgId = SelectEmblemBgId;
			DecideEmblemFrameId = SelectEmblemFrameId;
		}

		/// <summary>
		/// Null database entries are skipped, so list indices can differ from database indices. A
		/// null map leaves the list empty and the index untouched.
		/// </summary>
		private void CreateList()
		{
			emblemList.Clear();

			List<TeamEmblemData> emblemMap = ResourceManager.TeamDatabase.EmblemMap;
			if (emblemMap == null)
			{
				return;
			}

			for (int i = 0; i < emblemMap.Count; i++)
			{
				if (emblemMap[i] == null)
				{
					continue;
				}
				UI.TeamEmblemViewModel teamEmblemViewModel = new UI.TeamEmblemViewModel();
				teamEmblemViewModel.Data = emblemMap[i];
				teamEmblemViewModel.IsSelect = false;
				teamEmblemViewModel.IsNew = false;
				emblemList.Add(teamEmblemViewModel);
			}

			SetupList();
		}

		private void SetupList()
		{
			selectListIndex = GetSelectIndexFromList();
			if (selectListIndex >= 0)
			{
				emblemList[selectListIndex].IsSelect = true;
			}
		}

		/// <summary>
		/// 現在選択しているEmblemIdから現在ListのIndexを取得
		/// </summary>
		/// <returns></returns>
		private int GetSelectIndexFromList()
		{
			for (int i = 0; i < emblemList.Count; i++)
			{
				// The first entry matching all three ids wins if there are duplicates.
				if (emblemList[i].Data.IconId == SelectEmblemIconId && emblemList[i].Data.BgId == SelectEmblemBgId && emblemList[i].Data.FrameId == SelectEmblemFrameId)
				{
					return i;
				}
			}
			return -1;
		}
	}

	public class TeamEmblemSelectMenuView : HeaderMenuViewBase
	{
		private enum State
		{
			StartWait,
			None,
			ConfirmChangeEmblem,
			WaitChangeEmblem,
			FinishChangeEmblem,
			ErrorChangeEmblem,
		}

		private TeamEmblemSelectMenuViewModel viewModel;
		private UI.GlobalMenuUi globalMenuUi;
		private UI.TeamEmblemSelectMenu menu;

		/// <summary>
		/// Entry last pressed during this visit. Null means nothing was pressed, so back leaves
		/// without asking.
		/// </summary>
		private UI.TeamEmblemViewModel selectEmblemData = null;

		private State currentState = State.None;

		protected override bool Init(bool isFirstFrame)
		{
			viewModel = GetViewModel<TeamEmblemSelectMenuViewModel>();

			globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			UI.TeamMenuUi teamMenuUi = EngineSingleton<UIManager>.Instance.GetTeamMenuUi();
			if (teamMenuUi != null)
			{
				menu = teamMenuUi.TeamEmblemSelectRoot;
			}

			selectEmblemData = null;

			return true;
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			currentState = State.StartWait;

			if (isFirstFrame)
			{
				if (globalMenuUi != null)
				{
					globalMenuUi.HeaderMenuRoot.HideMenu();
				}
				
				if (menu != null)
				{
					menu.ShowMenu();
					// A scroll rate of 0 opens the list at its start.
					menu.Setup(viewModel.EmblemList, 0f);
				}

				selectEmblemData = null;
			}

			currentState = State.None;

			return true;
		}

		protected override void OnTopSceneChanged(bool isTopScene)
		{
		}

		protected override void Tick(bool isFirstFrame)
		{
			// Unlike the state steps below, the base Tick runs even when this scene is not on top.
			base.Tick(isFirstFrame);

			if (IsTopScene == false)
			{
				return;
			}

			switch (currentState)
			{
				case State.None:
					break;

				case State.ConfirmChangeEmblem:
					ExecConfirm();
					break;

				case State.WaitChangeEmblem:
					OnChangeTeamEmblem();
					break;

				case State.FinishChangeEmblem:
					ExecFinishChangeTeamEmblem();
					break;

				case State.ErrorChangeEmblem:
					ErrorChangeTeamEmblem();
					break;
			}
		}

		protected override bool FadeOut(bool isFirstFrame)
		{
			if (menu == null) return true;

			if (isFirstFrame)
			{
				menu.HideMenu();
				return false;
			}

			if (!menu.IsClosed())
			{
				return false;
			}

			return true;
		}

		public override void Uninit()
		{
			if (menu != null)
			{
				menu.HideMenu(true);
			}
		}

		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			// Clicks are consumed and ignored in StartWait, and passed on unhandled in
			// ErrorChangeEmblem, which Tick resets to None on its next run.
			if (currentState == State.StartWait)
			{
				return true;
			}

			if (currentState == State.ErrorChangeEmblem)
			{
				return false;
			}

			if (base.OnButtonClicked(buttonPressed)) return true;

			switch (buttonPressed.ButtonID)
			{
				case EButtonID.Team_Change_Emblem:
					PushedListButton(buttonPressed);
					return true;
			}

			return false;
		}

		/// <summary>
		/// Leaves directly when nothing was picked or the pick equals the Decide ids. Otherwise it
		/// opens the confirmation and stays.
		/// </summary>
		public override bool OnBack()
		{
			if (selectEmblemData == null)
			{
				return base.OnBack();
			}

			if (viewModel.DecideEmblemBgId == selectEmblemData.Data.BgId && viewModel.DecideEmblemFrameId == selectEmblemData.Data.FrameId && viewModel.DecideEmblemIconId == selectEmblemData.Data.IconId)
			{
				return base.OnBack();
			}

			StartConfirm();
			return true;
		}

		private void PushedListButton(ButtonBase buttonPressed)
		{
			TeamEmblemListButton listButton = buttonPressed.GetComponentInChildren<TeamEmblemListButton>();
			if (listButton == null)
			{
				return;
			}

			AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1f);

			// Reference comparison: pressing the already-picked entry again does not rebuild the
			// list.
			bool isEqual = (selectEmblemData == listButton.TeamEmblemData);

			selectEmblemData = listButton.TeamEmblemData;

			if (!isEqual)
			{
				viewModel.ChangeTeamEmblemId(selectEmblemData.Data.IconId, selectEmblemData.Data.BgId, selectEmblemData.Data.FrameId);

				// The current scroll position is kept, so rebuilding to show the new highlight
				// does not jump the list.
				float scrollRate = menu.GetListScrollRate();
				menu.Setup(viewModel.EmblemList, scrollRate);
			}
		}

		private void StartConfirm()
		{
			string message = ResourceManager.CommonTextTable.GetText("TeamEmblemChangeConfirm");
			// Three-button popup. Yes commits, Cancel leaves without committing, and any other
			// answer returns to browsing with the pick kept.
			PopUpInfo window = new PopUpInfo(EPopUpLayout.Button3, message);
			EngineSingleton<UIManager>.Instance.ShowPopUpWindow(window);
			currentState = State.ConfirmChangeEmblem;
		}

		private void ExecConfirm()
		{
			UIManager uiManager = EngineSingleton<UIManager>.Instance;

			if (uiManager.IsShowingPopUpWindow(PopUpWindowType.Normal)) return;

			bool yes = (uiManager.GetPopUpWindowButtonID(PopUpWindowType.Normal) == EButtonID.Common_Window_Yes);
			bool cancel = (uiManager.GetPopUpWindowButtonID(PopUpWindowType.Normal) == EButtonID.Common_Window_Cancel);

			if (yes)
			{
				if (viewModel.IsEnableApi)
				{
					StartChangeEmblem();
				}
				else
				{
					ChangeTeamEmblemSuccess();
				}

			}
			else if (cancel)
			{
				// Leaving here keeps the old Decide ids, so a caller sees the emblem unchanged.
				base.OnBack();
				currentState = State.None;
			}
			else
			{
				currentState = State.None;
			}
		}

		/// <summary>
		/// Sends the picked ids to the server. If nothing was picked or the request cannot start,
		/// it goes to ErrorChangeEmblem, which only returns to None and keeps the scene open.
		/// </summary>
		private bool StartChangeEmblem()
		{
			if (selectEmblemData == null)
			{
				currentState = State.ErrorChangeEmblem;
				return false;
			}

			int iconId = selectEmblemData.Data.IconId;
			int bgId = selectEmblemData.Data.BgId;
			int frameId = selectEmblemData.Data.FrameId;

			WebApi.TeamEmblemSet api = new WebApi.TeamEmblemSet(iconId, bgId, frameId);

			if (ExecWebApi(api))
			{
				currentState = State.WaitChangeEmblem;
				return true;
			}

			currentState = State.ErrorChangeEmblem;
			return false;
		}

		private void OnChangeTeamEmblem()
		{
			WebApi.WebApiBase result = WebApi.WebApiManager.WebApi;
			// The result is checked on the first frame after the request starts; a missing or
			// unsuccessful result is treated as an error.
			if (result != null && result.IsSucceeded)
			{
				ChangeTeamEmblemSuccess();
			}
			else
			{
				currentState = State.ErrorChangeEmblem;
			}
		}

		private void ChangeTeamEmblemSuccess()
		{
			// Only the message is shown here; the ids are committed once the message is closed.
			currentState = State.FinishChangeEmblem;
			string message = ResourceManager.CommonTextTable.GetText("TeamEmblemChanged");
			StartMessage(message);
		}

		private void ExecFinishChangeTeamEmblem()
		{
			if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal)) return;

			// Re-applies the picked ids as Select, then copies them to Decide, so callers that
			// read the Decide ids get the new emblem.
			viewModel.ChangeTeamEmblemId(selectEmblemData.Data.IconId, selectEmblemData.Data.BgId, selectEmblemData.Data.FrameId);
			viewModel.DecideTeamEmblemId();

			float scrollRate = menu.GetListScrollRate();
			menu.Setup(viewModel.EmblemList, scrollRate);

			currentState = State.None;

			// Calls base.OnBack directly, skipping this class's check that would otherwise ask for
			// confirmation again.
			base.OnBack();
		}

		private void ErrorChangeTeamEmblem()
		{
			currentState = State.None;
		}
	}
}
