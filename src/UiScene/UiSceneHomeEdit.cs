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
				state = State.Edit;
			}
			return true;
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
			var api = new WebApi.DecksDeckIdPost(client.GetDeckId(deckIndex), MachikoroViewModel.CreateDeckModel(deck));
			editor.IsTownDirty = false;
			return ExecWebApi(api);
		}
	}
}
