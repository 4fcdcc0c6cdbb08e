using UnityEngine;
using UI;
using Machikoro;

namespace UiScene
{
	/// <summary>
	/// 街編集。Shows the town edit menu over the home town and puts the editor in edit mode. On
	/// leaving, a changed town is written back to the home deck and posted to the server.
	/// </summary>
	public class UiSceneHomeEdit : HeaderMenuViewBase
	{
		private enum State
		{
			None,
			Edit,
			SaveWait,
		}

		private UiSceneHomeEditViewModel viewModel;
		private MachiEditMenu editMenu;
		private State state;
		private Machikoro.ERoadType roadType = Machikoro.ERoadType.Type_Road;
		// Cards whose buildings were removed: taken out of the town deck when it is saved.
		private readonly System.Collections.Generic.List<ulong> removedCards = new System.Collections.Generic.List<ulong>();
		private bool removeShown;

		protected override bool Init(bool isFirstFrame)
		{
			viewModel = GetViewModel<UiSceneHomeEditViewModel>();
			editMenu = EngineSingleton<UIManager>.Instance.GetHomeMenuUi().MachiEditMenu;
			return true;
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				UIManager.Instance.GetHomeMenuUi().FooterMenuRoot.HideMenu();
				editMenu.ShowMenu();
				editMenu.StartNormalMode();
				if (viewModel.TownEditor != null)
				{
					viewModel.TownEditor.IsTownDirty = false;
					viewModel.TownEditor.EnableTownInput(true);
					viewModel.TownEditor.StartMoveBuildingMode();
				}
				if (viewModel.TownCamera != null)
				{
					viewModel.TownCamera.StartEditMode();
				}
				GlobalMenuUi globalMenu = UIManager.Instance.GetGlobalMenuUi();
				globalMenu.HeaderMenuRoot.ShowMenu(false);
				globalMenu.PlayerStatus.SetVisiblePlayerIcon(false);
				removedCards.Clear();
				removeShown = false;
				editMenu.ShowRemoveButton(false);
				state = State.Edit;
			}
			return true;
		}

		/// <summary>
		/// The remove button shows while a building is picked.
		/// </summary>
		protected override void Tick(bool isFirstFrame)
		{
			base.Tick(isFirstFrame);
			TownEditor editor = viewModel == null ? null : viewModel.TownEditor;
			if (state == State.Edit && editor != null && editor.IsBuildingSelected() != removeShown)
			{
				removeShown = !removeShown;
				editMenu.ShowRemoveButton(removeShown);
			}
		}

		/// <summary>
		/// The edit menu's buttons: road, building, remove, preview, reset, background and the buildings' show and hide.
		/// </summary>
		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			if (base.OnButtonClicked(buttonPressed))
			{
				return true;
			}
			TownEditor editor = viewModel.TownEditor;
			if (editor == null || state != State.Edit)
			{
				return false;
			}
			switch (buttonPressed.ButtonID)
			{
			case EButtonID.CreateTown_Road:
			{
				// The menu's road button, or a road of its list.
				RoadListButton road = buttonPressed.GetComponentInParent<RoadListButton>();
				if (road != null && road.RoadType != Machikoro.ERoadType.Type_None)
				{
					roadType = road.RoadType;
				}
				editor.StartCreateRoadMode(roadType);
				editMenu.StartRoadMode(editor.MapType);
				editMenu.SetSelectedRoad(roadType);
				return true;
			}
			case EButtonID.CreateTown_Building:
				editor.StartMoveBuildingMode();
				editMenu.StartNormalMode();
				return true;
			case EButtonID.CreateTown_Remove:
				if (editor.IsBuildingSelected())
				{
					ulong removed = editor.GetBuildingInfo(editor.currentSelectBuildingID).UniqueId;
					removedCards.Add(removed);
					MachikoroClient.ViewModel.CurrentTownData.BuildingList.RemoveAll(card => card.id == removed);
					editor.DeleteBuilding(editor.currentSelectBuildingID);
					editor.IsTownDirty = true;
				}
				return true;
			case EButtonID.CreateTown_Preview:
				editor.StartNoneMode(false, TownNpcActorManager.SceneType.TopScene, TownEditor.ViewMode.Preview);
				if (viewModel.TownCamera != null)
				{
					viewModel.TownCamera.StartNormalMode();
				}
				editMenu.StartPreviewMode();
				editMenu.SetTownName(MachikoroClient.ViewModel.GetMyTownName());
				return true;
			case EButtonID.CreateTown_PreviewEnd:
				editor.StartMoveBuildingMode();
				if (viewModel.TownCamera != null)
				{
					viewModel.TownCamera.StartEditMode();
				}
				editMenu.StartNormalMode();
				return true;
			case EButtonID.CreateTown_Reset:
				if (editor.IsRoadMode())
				{
					// Road mode's reset clears the roads.
					editor.ResetGridDataAll();
					editor.IsTownDirty = true;
					return true;
				}
				// Otherwise the town goes back to its saved deck.
				MachikoroClient.ViewModel.SetTownData(MachikoroClient.ViewModel.GetTownDeck(), false);
				editor.ResetTown(MachikoroClient.ViewModel.CurrentTownData);
				editor.StartMoveBuildingMode();
				removedCards.Clear();
				editor.IsTownDirty = false;
				return true;
			case EButtonID.CreateTown_SelectBG:
				editor.EndMoveBuildingMode();
				editMenu.StartTownBGMode(editor.MapType);
				return true;
			case EButtonID.Select_TownBG:
			{
				TownBGButton bg = buttonPressed.GetComponentInParent<TownBGButton>();
				if (bg != null && bg.MapType != editor.MapType)
				{
					TownCreation.TownData town = editor.ConvertCurrentTownToTownData();
					town.MapType = bg.MapType;
					editor.ResetTown(town);
					editor.StartMoveBuildingMode();
					editor.IsTownDirty = true;
				}
				return true;
			}
			case EButtonID.CreateTown_ShowBuilding:
			case EButtonID.CreateTown_HideBuilding:
			{
				bool show = buttonPressed.ButtonID == EButtonID.CreateTown_ShowBuilding;
				editor.SetBuildingsVisible(show);
				editMenu.SetBuildingShowing(show);
				return true;
			}
			}
			return false;
		}

		/// <summary>
		/// A changed town is posted before the screen closes; the fade waits for the answer.
		/// </summary>
		protected override bool FadeOut(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				editMenu.HideMenu();
				UIManager.Instance.GetGlobalMenuUi().HeaderMenuRoot.HideMenu();
				UIManager.Instance.GetHomeMenuUi().FooterMenuRoot.ShowMenu();
				if (viewModel.TownEditor != null)
				{
					viewModel.TownEditor.StartNoneMode(false, TownNpcActorManager.SceneType.TopScene, TownEditor.ViewMode.Normal);
				}
				if (viewModel.TownCamera != null)
				{
					viewModel.TownCamera.StartNormalMode();
				}
				if (SaveTown())
				{
					state = State.SaveWait;
					return false;
				}
				state = State.None;
				return true;
			}
			if (state == State.SaveWait && !IsTopScene)
			{
				return false;
			}
			state = State.None;
			return true;
		}

		/// <summary>
		/// Back stays in the edit while a building stands on another (the editor tints it), so such a town is not posted.
		/// </summary>
		public override bool OnBack()
		{
			if (viewModel.TownEditor != null && viewModel.TownEditor.IsBuildingOverlap())
			{
				return true;
			}
			return base.OnBack();
		}

		/// <summary>
		/// Opened over the home town: back goes to the home menu, through FadeOut and its save.
		/// </summary>
		protected override bool ChangeHomeLevel()
		{
			return ChangeNextScene((int)UiSceneId.HomeMenuMain, false);
		}

		private bool SaveTown()
		{
			TownEditor editor = viewModel.TownEditor;
			if (editor == null || !editor.IsTownDirty)
			{
				return false;
			}
			editor.EnableTownInput(false);

			MachikoroViewModel client = MachikoroClient.ViewModel;
			int deckIndex = client.GetTownDeckIndex();
			TownCreation.TownData town = editor.ConvertCurrentTownToTownData();
			town.SaveToDeck();
			DeckViewModel deck = client.GetDeck(deckIndex);
			deck.Cards.RemoveAll(card => removedCards.Contains(card.id));
			removedCards.Clear();
			var api = new WebApi.DecksDeckIdPost(client.GetDeckId(deckIndex), MachikoroViewModel.CreateDeckModel(deck));
			editor.IsTownDirty = false;
			return ExecWebApi(api);
		}
	}
}
