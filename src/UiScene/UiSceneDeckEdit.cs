using UnityEngine;
using UI;
using Machikoro;

namespace UiScene
{
	/// <summary>
	/// デッキ編集。The deck select state pages through the battle decks and sets the main deck;
	/// the deck edit state shows the edit menu over the chosen deck until the edit ends. The deck
	/// index chosen is kept in the view model and saved when it becomes the main deck.
	/// </summary>
	public class UiSceneDeckEdit : HeaderMenuViewBase
	{
		public enum EState
		{
			None,
			DeckSelect,
			DeckEdit,
			End,
		}

		public EState State { get; private set; }

		private UiSceneDeckEditViewModel viewModel;
		private DeckEditTop deckTop;
		private DeckEditMenuRoot deckMenu;

		protected override bool Init(bool isFirstFrame)
		{
			viewModel = GetViewModel<UiSceneDeckEditViewModel>();
			deckTop = Object.FindObjectOfType<DeckEditTop>();
			deckMenu = Object.FindObjectOfType<DeckEditMenuRoot>();
			return true;
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				if (deckMenu != null)
				{
					deckMenu.ShowMenu();
					deckMenu.ShowSelectMenu();
				}
				if (deckTop != null)
				{
					deckTop.ResetView();
				}
				ShowDeck(true);

				CommonMenuUi commonMenu = UIManager.Instance.GetCommonMenuUi();
				commonMenu.TitleMenuRoot.SetTitle(ResourceManager.CommonTextTable.GetText("DeckEdit"));
				commonMenu.TitleMenuRoot.ShowMenu(false, false);

				GlobalMenuUi globalMenu = UIManager.Instance.GetGlobalMenuUi();
				globalMenu.HeaderMenuRoot.ShowMenu(!viewModel.IsDefaultHomeButtonIntractable);
				State = EState.DeckSelect;
			}
			return true;
		}

		protected override bool FadeOut(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				State = EState.End;
				UIManager.Instance.GetGlobalMenuUi().HeaderMenuRoot.HideMenu();
				UIManager.Instance.GetCommonMenuUi().TitleMenuRoot.HideMenu();
			}
			return true;
		}

		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			if (base.OnButtonClicked(buttonPressed))
			{
				return true;
			}

			switch (buttonPressed.ButtonID)
			{
			case EButtonID.Deck_ArrowL:
				return ChangeDeck(-1);
			case EButtonID.Deck_ArrowR:
				return ChangeDeck(1);
			case EButtonID.Deck_Set_Main:
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
				viewModel.SaveCurrentDeckIndex();
				return true;
			case EButtonID.Deck_Start_Edit:
				if (State != EState.DeckSelect)
				{
					return false;
				}
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
				if (deckMenu != null)
				{
					deckMenu.ShowEditMenu();
				}
				if (deckTop != null)
				{
					deckTop.SetInteractive(true);
					deckTop.EnableButtons(true);
				}
				State = EState.DeckEdit;
				return true;
			}

			// The edit menu's end button goes back to choosing a deck.
			if (State == EState.DeckEdit && deckTop != null && buttonPressed == deckTop.ButtonEnd)
			{
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_03);
				if (deckMenu != null)
				{
					deckMenu.ShowSelectMenu();
				}
				deckTop.SetInteractive(false);
				State = EState.DeckSelect;
				ShowDeck(true);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Pages to the previous or next battle deck, wrapping round at the ends.
		/// </summary>
		private bool ChangeDeck(int step)
		{
			if (State != EState.DeckSelect)
			{
				return false;
			}
			int battleDeckCount = MachikoroClient.ViewModel.DeckCount - MachikoroViewModel.MinBattleDeckIndex;
			if (battleDeckCount <= 0)
			{
				return false;
			}
			AudioManager.PlaySystemSound((int)Sound.SeId.SE_01);
			int position = (viewModel.DeckIndex - MachikoroViewModel.MinBattleDeckIndex + step + battleDeckCount) % battleDeckCount;
			viewModel.SetDeckIndex(position + MachikoroViewModel.MinBattleDeckIndex);
			ShowDeck(false);
			return true;
		}

		private void ShowDeck(bool instant)
		{
			if (deckTop == null)
			{
				return;
			}
			DeckViewModel deck = MachikoroClient.ViewModel.GetDeck(viewModel.DeckIndex);
			if (deck != null)
			{
				deckTop.SetDeck(deck, viewModel.DeckIndex, instant);
			}
		}
	}
}
