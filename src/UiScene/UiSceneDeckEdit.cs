using System.Collections.Generic;
using UnityEngine;
using UI;
using Machikoro;
using Machikoro.Model;

namespace UiScene
{
	/// <summary>
	/// デッキ編集。The deck select state pages through the battle decks and sets the main deck;
	/// the deck edit state shows the edit menu over the chosen deck and the card list until the
	/// edit ends: a card picked in the list (or the deck) is added or removed, the deck is reset,
	/// filled, renamed or copied to another deck. The deck index chosen is kept in the view model
	/// and saved when it becomes the main deck; an edited deck is posted when the edit ends.
	/// </summary>
	public class UiSceneDeckEdit : HeaderMenuViewBase
	{
		public enum EState
		{
			None,
			DeckSelect,
			DeckEdit,
			End,
			NameInput,
			SaveWait,
		}

		public EState State { get; private set; }

		private UiSceneDeckEditViewModel viewModel;
		private DeckEditTop deckTop;
		private DeckEditMenuRoot deckMenu;
		private CardListRoot cardList;
		private CardViewModel selectedCard;
		private CardListTabButtonGroup.ETabType tab;
		// The deck a copy is made from, while the select state picks the deck it goes to (-1: none).
		private int copyFrom = -1;

		protected override bool Init(bool isFirstFrame)
		{
			viewModel = GetViewModel<UiSceneDeckEditViewModel>();
			deckTop = Object.FindObjectOfType<DeckEditTop>();
			deckMenu = Object.FindObjectOfType<DeckEditMenuRoot>();
			cardList = UIManager.Instance.GetCommonMenuUi().CardListWindow;
			if (deckTop != null)
			{
				// The deck's card spaces are made after the top registered its buttons, the menus' buttons
				// before the scene was there to take them.
				deckTop.RegisterButtons(deckTop.gameObject);
				deckTop.RegisterButtons(deckMenu.gameObject);
			}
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
				UIManager.Instance.GetGlobalMenuUi().HeaderMenuRoot.HideMenu();
				UIManager.Instance.GetCommonMenuUi().TitleMenuRoot.HideMenu();
				if (cardList != null)
				{
					cardList.HideList(true);
				}
				State = SaveDeck(viewModel.DeckIndex) ? EState.SaveWait : EState.End;
			}
			// A posted deck is saved before the screen closes.
			if (State == EState.SaveWait && !IsTopScene)
			{
				return false;
			}
			State = EState.End;
			return true;
		}

		protected override void Tick(bool isFirstFrame)
		{
			base.Tick(isFirstFrame);
			if (State == EState.SaveWait && IsTopScene)
			{
				State = EState.DeckSelect;
			}
			if (State != EState.NameInput || UIManager.Instance.IsShowingPopUpInputWindow(true))
			{
				return;
			}
			State = EState.DeckEdit;
			if (UIManager.Instance.GetPopUpInputWindowButtonID(true) == EButtonID.Common_Window_Ok)
			{
				MachikoroClient.ViewModel.GetDeck(viewModel.DeckIndex).Name = UIManager.Instance.GetPopupInputWindowText(true);
				ShowDeck(true);
			}
		}

		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			if (base.OnButtonClicked(buttonPressed))
			{
				return true;
			}

			MachikoroViewModel client = MachikoroClient.ViewModel;
			DeckViewModel deck = client.GetDeck(viewModel.DeckIndex);
			if (State == EState.DeckEdit && deck != null)
			{
				switch (buttonPressed.ButtonID)
				{
				case EButtonID.Building_Type:
					return SelectCard(buttonPressed.GetComponentInChildren<BuildingListButton>(), deck);
				case EButtonID.Deck_Add_Building:
					AddCard(selectedCard, deck, true);
					return EndChange();
				case EButtonID.Deck_Remove_Building:
					client.RemoveCardFromDeck(deck, selectedCard.UniqueId);
					return EndChange();
				case EButtonID.Deck_Reset:
					foreach (CardModel card in new List<CardModel>(deck.Cards))
					{
						client.RemoveCardFromDeck(deck, card.id);
					}
					return EndChange();
				case EButtonID.Deck_Auto:
					// The held cards that the deck takes fill its free places.
					for (int i = 0; i < client.CardCount; ++i)
					{
						AddCard(client.GetCardByIndex(i), deck, false);
					}
					return EndChange();
				case EButtonID.Deck_Change_Name:
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_01);
					UIManager.Instance.ShowPopUpInputWindow(true, new PopUpInputInfo { text = ResourceManager.CommonTextTable.GetText("DeckNameEdit") }, false);
					State = EState.NameInput;
					return true;
				case EButtonID.Deck_Copy:
					// The deck select state picks the deck the cards are copied to.
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
					copyFrom = viewModel.DeckIndex;
					EndEdit();
					if (deckTop != null)
					{
						deckTop.SetDeckSelectView(true);
					}
					return true;
				}
			}

			switch (buttonPressed.ButtonID)
			{
			case EButtonID.Deck_Select:
				if (State != EState.DeckSelect || copyFrom < 0)
				{
					return false;
				}
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
				if (copyFrom != viewModel.DeckIndex)
				{
					List<CardModel> cards = client.GetDeck(viewModel.DeckIndex).Cards;
					cards.Clear();
					foreach (CardModel card in client.GetDeck(copyFrom).Cards)
					{
						cards.Add(new CardModel { id = card.id, x = card.x, y = card.y });
					}
					ShowDeck(true);
					if (SaveDeck(viewModel.DeckIndex))
					{
						State = EState.SaveWait;
					}
				}
				copyFrom = -1;
				if (deckTop != null)
				{
					deckTop.SetDeckSelectView(false);
				}
				return true;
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
					deckTop.SetDeckEditView();
				}
				if (cardList != null)
				{
					cardList.ShowList(false);
					cardList.TabGroup.SetViewType(CardListTabButtonGroup.EViewType.Deck);
					cardList.SetShowInDeckIndex(true, viewModel.DeckIndex);
					tab = CardListTabButtonGroup.ETabType.Battle;
					cardList.SetCardList(tab, CardListRoot.ECardReferenceType.HaveCardList);
					cardList.ReRegisterButtons();
				}
				selectedCard = null;
				State = EState.DeckEdit;
				return true;
			case EButtonID.CardListTab_Battle:
				return ChangeTab(CardListTabButtonGroup.ETabType.Battle);
			case EButtonID.CardListTab_Support:
				return ChangeTab(CardListTabButtonGroup.ETabType.Support);
			case EButtonID.CardListTab_BattleChara:
				return ChangeTab(CardListTabButtonGroup.ETabType.BattleChara);
			}

			// The edit menu's end button goes back to choosing a deck; the edited deck is posted.
			if (State == EState.DeckEdit && deckTop != null && buttonPressed == deckTop.ButtonEnd)
			{
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_03);
				EndEdit();
				if (SaveDeck(viewModel.DeckIndex))
				{
					State = EState.SaveWait;
				}
				return true;
			}
			return false;
		}

		private void EndEdit()
		{
			if (deckMenu != null)
			{
				deckMenu.ShowSelectMenu();
			}
			if (deckTop != null)
			{
				deckTop.SetInteractive(false);
				deckTop.SetDeckSelectView(false);
			}
			if (cardList != null)
			{
				cardList.HideList(false);
			}
			State = EState.DeckSelect;
			ShowDeck(true);
		}

		private bool ChangeTab(CardListTabButtonGroup.ETabType tab)
		{
			if (State != EState.DeckEdit || cardList == null)
			{
				return false;
			}
			this.tab = tab;
			AudioManager.PlaySystemSound((int)Sound.SeId.SE_01);
			cardList.SetCardList(tab, CardListRoot.ECardReferenceType.HaveCardList);
			cardList.ReRegisterButtons();
			return true;
		}

		/// <summary>
		/// A card picked in the list or the deck: the edit menu offers to remove it when the deck
		/// holds it, else to add it.
		/// </summary>
		private bool SelectCard(BuildingListButton button, DeckViewModel deck)
		{
			if (button == null || button.GetCard() == null)
			{
				return false;
			}
			AudioManager.PlaySystemSound((int)Sound.SeId.SE_01);
			selectedCard = button.GetCard();
			if (deckMenu != null)
			{
				if (MachikoroClient.ViewModel.IsCardInDeck(deck, selectedCard.UniqueId))
				{
					deckMenu.ShowEditBuildingRemove();
				}
				else
				{
					deckMenu.ShowEditBuildingAdd();
				}
			}
			return true;
		}

		/// <summary>
		/// Adds a card to the deck's free place for it; a card the deck's rules refuse is left out,
		/// with its message when asked.
		/// </summary>
		private void AddCard(CardViewModel card, DeckViewModel deck, bool showsMessage)
		{
			MachikoroViewModel client = MachikoroClient.ViewModel;
			if (card == null || card.IsDecoration || client.IsCardInDeck(deck, card.UniqueId))
			{
				return;
			}
			string message = null;
			if (!client.CanAddCardToDeck(deck, card.UniqueId) || !(card.IsFacilityCard || card.IsMagicCard || card.IsBoostCard))
			{
				message = "DeckCardCannotAdd";
			}
			else if (client.CheckCharaCardDuplicate(deck, card))
			{
				message = "DeckCharaDuplicate";
			}
			else if (!client.AddCardToDeck(deck, card.UniqueId))
			{
				message = "DeckNoSpace";
			}
			if (message != null && showsMessage)
			{
				UIManager.Instance.ShowPopUpWindow(new PopUpInfo(EPopUpLayout.Button1, ResourceManager.CommonTextTable.GetText(message)));
			}
		}

		/// <summary>
		/// Shows the deck and the list as changed; the edit menu waits for the next card.
		/// </summary>
		private bool EndChange()
		{
			AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
			selectedCard = null;
			if (deckMenu != null)
			{
				deckMenu.ShowEditNone();
			}
			ShowDeck(true);
			if (cardList != null)
			{
				cardList.ResetAddRequestToHelpCardSelect();
				cardList.SetCardListBase(tab, CardListRoot.ECardReferenceType.HaveCardList);
				cardList.ReRegisterButtons();
			}
			return true;
		}

		/// <summary>
		/// Posts the deck when it differs from the server's.
		/// </summary>
		private bool SaveDeck(int deckIndex)
		{
			var task = new WebApi.EndTownEditApiTask(MachikoroClient.ViewModel.GetDeckId(deckIndex));
			return task.IsModified && ExecWebApiTask(task);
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
