/*
 * Runs the card list screen used to combine, sell, evolve or awaken buildings, taking the mode
 * from its view model. Init and FadeIn wire up the shared card list window and combiner list,
 * switch the environment to editor mode, and choose the title and starting tab for the mode.
 * Confirm passes the selection to the combiner list; Tick then waits for the request to be sent
 * and for the web API result, and records stats on success. Back saves town edits through
 * EndTownEditApiTask and leaves once the save succeeds. Uninit restores town mode and reloads the
 * town after a successful confirmation.
 */
using Machikoro;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WebApi;

namespace UiScene
{
	public class UiSceneCombinerListView : HomeMenuWithBgViewBase
	{
		private enum EState
		{
			Normal,
			WaitSendConfirm,
			WaitConfirm,
			SaveInfoWait
		}

		private UiSceneCombinerListViewModel viewModel;

		private BuildingCombinerUI combinerMenu;

		private CommonMenuUi commonUI;

		private CardListRoot cardListWindow;

		private BuildingCombinerList combinerList;

		/// <summary>
		/// Card selected last. Reselecting the same card does not reopen its detail window.
		/// </summary>
		private CardViewModel prevSelectedData;

		/// <summary>
		/// Set by any successful confirmation. Uninit then reloads the main town.
		/// </summary>
		private bool updateMap;

		private UiSceneCombinerListView.EState state;

		/// <summary>
		/// Seconds to wait after starting a save before its task is polled. SaveInfo sets it to
		/// 0.2.
		/// </summary>
		private float waitTimer;

		protected override bool Init(bool isFirstFrame)
		{
			this.viewModel = this.GetViewModel<UiSceneCombinerListViewModel>();
			this.combinerMenu = EngineSingleton<UIManager>.Instance.GetCombinerUI();
			this.commonUI = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
			this.cardListWindow = this.commonUI.CardListWindow;
			this.cardListWindow.SetShowInDeckIndex(false, 0);
			this.combinerList = this.combinerMenu.CombinerList;
			SelectButtonGroup buildingBtnGroup = this.cardListWindow.BuildingBtnGroup;
			if (buildingBtnGroup != null)
			{
				buildingBtnGroup.onSelectChange.AddListener(new UnityAction<ButtonBase, ButtonBase>(this.SelectedButtonChanged));
			}
			this.state = UiSceneCombinerListView.EState.Normal;
			// Editor mode lasts until Uninit switches back to Town.
			Engine.EnvController.SetEnvMode(EnvMode.Editor, false);
			return true;
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			// Back always targets scene 11. FadeOut compares against 11 to decide whether to hide
			// the combiner background.
			this.PrevSceneId = 11;
			this.combinerMenu.CombinerBG.ShowMenu();
			this.updateMap = false;
			SelectButtonGroup buildingBtnGroup = this.cardListWindow.BuildingBtnGroup;
			if (buildingBtnGroup != null)
			{
				buildingBtnGroup.onSelectChange.AddListener(new UnityAction<ButtonBase, ButtonBase>(this.SelectedButtonChanged));
			}
			this.commonUI.TitleMenuRoot.ShowMenu(false, false);
			string title = string.Empty;
			// A mode not listed here leaves the title empty.
			switch (this.viewModel.combinerMode)
			{
			case BuildingCombinerList.EMode.Combine:
				title = ResourceManager.CommonTextTable.GetFormatText("CombineTitle", new object[0]);
				break;
			case BuildingCombinerList.EMode.Sell:
				title = ResourceManager.CommonTextTable.GetFormatText("SellTitle", new object[0]);
				break;
			case BuildingCombinerList.EMode.Evolve:
				title = ResourceManager.CommonTextTable.GetFormatText("EvolveTitle", new object[0]);
				break;
			case BuildingCombinerList.EMode.Awaken:
				title = ResourceManager.CommonTextTable.GetFormatText("AwakenTitle", new object[0]);
				break;
			}
			this.commonUI.TitleMenuRoot.SetTitle(title);
			this.ShowScene();
			base.HideTown();
			return true;
		}

		protected override void OnTopSceneChanged(bool isTopScene)
		{
			if (isTopScene)
			{
				GlobalMenuUi globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
				if (globalMenuUi != null)
				{
					globalMenuUi.HeaderMenuRoot.ShowMenu(false);
				}
			}
		}

		private void ShowScene()
		{
			EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().PlayerStatus.SetVisiblePlayerIcon(false);
			EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().HeaderMenuRoot.ShowMenu(false);
			// Awaken opens on the BattleChara tab. The other three modes open on Battle, each with
			// its own view type.
			switch (this.viewModel.combinerMode)
			{
			case BuildingCombinerList.EMode.Combine:
				this.cardListWindow.SetViewType(CardListRoot.EViewType.Type_Combiner);
				this.cardListWindow.SetCardListBase(CardListTabButtonGroup.ETabType.Battle, CardListRoot.ECardReferenceType.HaveCardList);
				this.cardListWindow.UpdateSelectTabButton(CardListTabButtonGroup.ETabType.Battle);
				this.combinerList.SetTabType(CardListTabButtonGroup.ETabType.Battle);
				break;
			case BuildingCombinerList.EMode.Sell:
				this.cardListWindow.SetViewType(CardListRoot.EViewType.Type_Sell);
				this.cardListWindow.SetCardListBase(CardListTabButtonGroup.ETabType.Battle, CardListRoot.ECardReferenceType.HaveCardList);
				this.cardListWindow.UpdateSelectTabButton(CardListTabButtonGroup.ETabType.Battle);
				this.combinerList.SetTabType(CardListTabButtonGroup.ETabType.Battle);
				break;
			case BuildingCombinerList.EMode.Evolve:
				this.cardListWindow.SetViewType(CardListRoot.EViewType.Type_Evolve);
				this.cardListWindow.SetCardListBase(CardListTabButtonGroup.ETabType.Battle, CardListRoot.ECardReferenceType.HaveCardList);
				this.cardListWindow.UpdateSelectTabButton(CardListTabButtonGroup.ETabType.Battle);
				this.combinerList.SetTabType(CardListTabButtonGroup.ETabType.Battle);
				break;
			case BuildingCombinerList.EMode.Awaken:
				this.cardListWindow.SetViewType(CardListRoot.EViewType.Type_Awaken);
				this.cardListWindow.SetCardListBase(CardListTabButtonGroup.ETabType.BattleChara, CardListRoot.ECardReferenceType.HaveCardList);
				this.cardListWindow.UpdateSelectTabButton(CardListTabButtonGroup.ETabType.BattleChara);
				this.combinerList.SetTabType(CardListTabButtonGroup.ETabType.BattleChara);
				break;
			}
			this.cardListWindow.ShowList(false);
			this.cardListWindow.HideDetailWindow(false);
			this.combinerList.SetMode(this.viewModel.combinerMode);
			this.combinerList.ShowMenu();
			this.prevSelectedData = null;
		}

		protected override void Tick(bool isFirstFrame)
		{
			switch (this.state)
			{
			case UiSceneCombinerListView.EState.Normal:
				break;
			case UiSceneCombinerListView.EState.WaitSendConfirm:
				// Waits until the combiner list reports that the request went out, or that it
				// could not be sent, which returns the state to Normal.
				if (this.combinerList.DidSendConfirm())
				{
					this.state = UiSceneCombinerListView.EState.WaitConfirm;
				}
				else if (this.combinerList.CantSendConfirm())
				{
					this.state = UiSceneCombinerListView.EState.Normal;
				}
				break;
			case UiSceneCombinerListView.EState.WaitConfirm:
				// Called each frame until the web API result arrives. Success or failure sets the
				// state to Normal; a missing WebApi leaves it in WaitConfirm.
				this.OnCombinerConfirmed();
				break;
			case UiSceneCombinerListView.EState.SaveInfoWait:
				// After the 0.2 second delay, the save task is polled. Success leaves the scene,
				// while failure or a missing task starts the save again.
				if (this.waitTimer > 0f)
				{
					this.waitTimer -= Engine.GameDeltaTime;
				}
				else
				{
					WebApiTask webApiTask = WebApiManager.WebApiTask;
					if (webApiTask != null)
					{
						if (webApiTask.IsSucceeded)
						{
							this.OnBack();
							this.state = UiSceneCombinerListView.EState.Normal;
						}
						else if (webApiTask.IsFailed)
						{
							this.SaveInfo();
						}
					}
					else
					{
						this.SaveInfo();
					}
				}
				break;
			}
			// The base tick runs after this scene's own state handling.
			base.Tick(isFirstFrame);
		}

		private void SaveInfo()
		{
			MachikoroViewModel viewModel = MachikoroClient.ViewModel;
			ulong deckId = viewModel.GetDeckId(0);
			ulong deckId2 = viewModel.GetDeckId(0);
			EndTownEditApiTask endTownEditApiTask = new EndTownEditApiTask(deckId, deckId2);
			// When IsModified is false there is nothing to save, and the scene leaves at once
			// without calling the web API.
			if (endTownEditApiTask.IsModified)
			{
				AppUiSceneView.ExecWebApiTask(endTownEditApiTask, this.SceneId, true);
				this.waitTimer = 0.2f;
				this.state = UiSceneCombinerListView.EState.SaveInfoWait;
				return;
			}
			this.OnBack();
		}

		protected override bool FadeOut(bool isFirstFrame)
		{
			CommonMenuUi commonMenuUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
			if (isFirstFrame)
			{
				this.combinerList.HideMenu();
				this.cardListWindow.HideList(true);
				this.cardListWindow.AllowFavoriteChange(true);
				if (commonMenuUi != null)
				{
					commonMenuUi.TitleMenuRoot.HideMenu(false);
				}
				SelectButtonGroup buildingBtnGroup = this.cardListWindow.BuildingBtnGroup;
				if (buildingBtnGroup != null)
				{
					buildingBtnGroup.onSelectChange.RemoveListener(new UnityAction<ButtonBase, ButtonBase>(this.SelectedButtonChanged));
				}
				// The background is hidden and the combine event reported only when the scene
				// heads to scene 11, either reserved or by going back.
				if (this.ReservedSceneId == 11 || (this.GoesBack && this.PrevSceneId == 11))
				{
					this.combinerMenu.CombinerBG.HideMenu();
					AnalysisManager.CardCombineDone();
				}
				base.ShowTown();
				return false;
			}
			// FadeOut finishes when there is no common UI or when its title menu has closed.
			return !(commonMenuUi != null) || commonMenuUi.TitleMenuRoot.IsClosed();
		}

		public override void Uninit()
		{
			// Player icon, header and background are restored only when the reserved scene is 11.
			if (this.ReservedSceneId == 11)
			{
				EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().PlayerStatus.SetVisiblePlayerIcon(true);
				EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().HeaderMenuRoot.HideMenu();
				this.combinerMenu.CombinerBG.HideMenu();
			}
			HomeScene homeScene = Engine.SceneBase as HomeScene;
			// Reloads the main town only if a confirmation succeeded during this visit.
			if (this.updateMap && homeScene != null)
			{
				homeScene.LoadMainTown();
			}
			Engine.EnvController.SetEnvMode(EnvMode.Town, false);
		}

		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			// A Back press while the sort selector is open is not handled here. No input is
			// handled until the building window reports that its menu is complete.
			if ((buttonPressed.ButtonID != EButtonID.Common_Back || !this.cardListWindow.IsSelectingSort) && EngineSingleton<UIManager>.Instance.GetBuildingWindow().IsMenuComplete)
			{
				// Back in Normal starts the save rather than leaving directly. In other states
				// Back falls through to the base handler.
				if (buttonPressed.ButtonID == EButtonID.Common_Back && this.state == UiSceneCombinerListView.EState.Normal)
				{
					this.SaveInfo();
					return true;
				}
				if (base.OnButtonClicked(buttonPressed))
				{
					return true;
				}
				switch (buttonPressed.ButtonID)
				{
				case EButtonID.Building_Type:
				{
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1f, false);
					// Tapping a card clears its new flags and adds it to the selection, and the
					// result of IncrementSelection is returned. A button without a
					// BuildingListButton falls through and returns false.
					BuildingListButton componentInChildren = buttonPressed.GetComponentInChildren<BuildingListButton>();
					if (componentInChildren != null)
					{
						CardViewModel card = componentInChildren.GetCard();
						card.IsNew = false;
						card.NewRemoved = true;
						componentInChildren.GetParent().ShowNewIcon(true);
						return this.combinerList.IncrementSelection(componentInChildren);
					}
					break;
				}
				case EButtonID.Combiner_Confirm:
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1f, false);
					this.ConfirmCombiner();
					break;
				case EButtonID.Combiner_Reset:
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_03, 1f, false);
					this.combinerList.ResetPressed();
					break;
				case EButtonID.Deck_Sort:
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1f, false);
					this.cardListWindow.ShowSortWindow();
					break;
				case EButtonID.CardListTab_Battle:
					this.UpdateTab(CardListTabButtonGroup.ETabType.Battle);
					break;
				case EButtonID.CardListTab_Support:
					this.UpdateTab(CardListTabButtonGroup.ETabType.Support);
					break;
				case EButtonID.CardListTab_Material:
					this.UpdateTab(CardListTabButtonGroup.ETabType.Material);
					break;
				case EButtonID.CardListTab_Chara:
					this.UpdateTab(CardListTabButtonGroup.ETabType.Chara);
					break;
				case EButtonID.CardListTab_BattleChara:
					this.UpdateTab(CardListTabButtonGroup.ETabType.BattleChara);
					break;
				case EButtonID.CardListTab_MatChara:
					this.UpdateTab(CardListTabButtonGroup.ETabType.MaterialChara);
					break;
				}
			}
			return false;
		}

		public override bool OnButtonHeld(ButtonBase buttonPressed)
		{
			if (base.OnButtonHeld(buttonPressed))
			{
				return true;
			}
			// Holding a card shows its held preview, but only while the list is showing.
			if (buttonPressed.ButtonID == EButtonID.Building_Type && this.cardListWindow.MenuShowing)
			{
				this.cardListWindow.ShowHeldButton(buttonPressed);
				return true;
			}
			return false;
		}

		private void UpdateTab(CardListTabButtonGroup.ETabType type)
		{
			AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1f, false);
			this.cardListWindow.SetCardListBase(type, CardListRoot.ECardReferenceType.HaveCardList);
			this.combinerList.UpdateCardList();
			this.combinerList.SetTabType(type);
		}

		private bool ConfirmCombiner()
		{
			// If TryConfirm fails, the state stays Normal.
			if (this.combinerList.TryConfirm())
			{
				this.state = UiSceneCombinerListView.EState.WaitSendConfirm;
				return true;
			}
			return false;
		}

		private bool OnCombinerConfirmed()
		{
			if (WebApiManager.WebApi == null)
			{
				return false;
			}
			// Stats are recorded per mode. Combine counts only once missions are unlocked, and an
			// awaken success is counted only when LastAwakenResult equals "success".
			if (WebApiManager.WebApi.IsSucceeded)
			{
				this.state = UiSceneCombinerListView.EState.Normal;
				this.updateMap = true;
				this.combinerList.Confirm();
				StatsViewModel stats = MachikoroClient.ViewModel.Stats;
				switch (this.viewModel.combinerMode)
				{
				case BuildingCombinerList.EMode.Combine:
					if (EngineSingleton<TutorialManager>.Instance.IsMissionUnlocked)
					{
						MachikoroClient.ViewModel.Stats.CombineCount++;
						MachikoroClient.ViewModel.Stats.CombineExp += this.combinerList.CombineRoot.ExpGain;
						break;
					}
					break;
				case BuildingCombinerList.EMode.Sell:
					MachikoroClient.ViewModel.Stats.SellCount++;
					break;
				case BuildingCombinerList.EMode.Evolve:
					MachikoroClient.ViewModel.Stats.EvolveCount++;
					break;
				case BuildingCombinerList.EMode.Awaken:
					MachikoroClient.ViewModel.Stats.AwakenTryCount++;
					if (MachikoroClient.ViewModel.LastAwakenResult == "success")
					{
						MachikoroClient.ViewModel.Stats.AwakenCount++;
					}
					break;
				}
				return true;
			}
			if (WebApiManager.WebApi.IsFailed)
			{
				this.combinerList.ConfirmFailed();
				this.state = UiSceneCombinerListView.EState.Normal;
				WebApiErrorCode error = WebApiManager.WebApi.Error;
				// An InvalidCards error also clears the current selection.
				if (error == WebApiErrorCode.InvalidCards)
				{
					this.combinerList.ResetPressed();
				}
			}
			return false;
		}

		public void SelectedButtonChanged(ButtonBase button, ButtonBase prevButton)
		{
			if (button != null)
			{
				BuildingListButton componentInChildren = button.GetComponentInChildren<BuildingListButton>();
				if (componentInChildren != null)
				{
					// The detail window opens only when a card with a different UniqueId is
					// selected. A null button clears the remembered card.
					if (this.prevSelectedData == null || this.prevSelectedData.UniqueId != componentInChildren.GetCard().UniqueId)
					{
						this.cardListWindow.ShowDetailWindow(componentInChildren.GetCard(), false);
					}
					this.prevSelectedData = componentInChildren.GetCard();
				}
			}
			else
			{
				this.prevSelectedData = null;
			}
		}
	}
}
