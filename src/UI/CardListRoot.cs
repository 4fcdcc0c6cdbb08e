using System.Collections.Generic;
using UnityEngine;
using Machikoro;

namespace UI
{
	/// <summary>
	/// Card list window of the common menu: the card tabs, the card list and the card detail
	/// window. A screen sets the view type (which tabs it offers), then a tab and where the cards
	/// come from: the cards the player holds or every card of the picture book. The list follows
	/// the sort kept for the screen's sort group.
	/// </summary>
	public class CardListRoot : EngineBehaviour
	{
		/// <summary>
		/// 画面の種類。Each maps to the tabs of CardListTabButtonGroup.EViewType.
		/// </summary>
		public enum EViewType
		{
			Type_Combiner,
			Type_Evolve,
			Type_Sell,
			Type_Awaken,
			Type_SelectHelpCard,
			Type_SelectAvatarCard,
		}

		/// <summary>
		/// カードの参照先
		/// </summary>
		public enum ECardReferenceType
		{
			/// <summary>所持カード</summary>
			HaveCardList,
			/// <summary>図鑑(全カード)</summary>
			PictureBook,
		}

		public BuildingList BuyList;
		public CardListTabButtonGroup TabGroup;
		public CardDetailWindow DetailWindow;
		public SelectButtonGroup BuildingBtnGroup;
		public Animator Animator;

		private EViewType viewType;
		private CardListTabButtonGroup.ETabType tabType;
		private ECardReferenceType referenceType;
		private CardViewModel selectedCard;
		private bool showsInDeckIndex;
		private int inDeckIndex;
		private bool allowFavoriteChange;

		public bool MenuShowing { get { return gameObject.activeSelf; } }

		public bool IsSelectingSort
		{
			get
			{
				CommonMenuUi commonUi = UIManager.Instance.GetCommonMenuUi();
				return commonUi != null && commonUi.SortWindow != null && !commonUi.SortWindow.IsMenuComplete();
			}
		}

		public bool AllowInput
		{
			set
			{
				if (BuyList != null)
				{
					BuyList.AllowInput = value;
				}
			}
		}

		public void SetViewType(EViewType type)
		{
			viewType = type;
			UIManager.Instance.GetCommonMenuUi().SortWindow.SetSortSetList(GetSortGroup(CardListTabButtonGroup.ETabType.Battle));
		}

		/// <summary>
		/// Opens the list on a tab; the tab buttons follow.
		/// </summary>
		public void SetCardList(CardListTabButtonGroup.ETabType tab, ECardReferenceType reference)
		{
			SetCardListBase(tab, reference);
			UpdateSelectTabButton(tab);
		}

		/// <summary>
		/// Fills the list with the cards of the tab, sorted by the choice kept for the tab's sort
		/// group.
		/// </summary>
		public void SetCardListBase(CardListTabButtonGroup.ETabType tab, ECardReferenceType reference)
		{
			tabType = tab;
			referenceType = reference;
			List<CardListItem> items = GetCardItems(tab, reference);
			SortWindow.ESortGroups group = GetSortGroup(tab);
			int accessorIndex = MachikoroClient.GameOption.SortGroupMem[(int)group];
			ESortSet sortSet = SortWindow.sortGroups[(int)group][accessorIndex];
			if (BuyList != null)
			{
				BuyList.SetCardList(items, sortSet);
				BuyList.ShowInDeckState(showsInDeckIndex, inDeckIndex);
			}
		}

		public void UpdateSelectTabButton(CardListTabButtonGroup.ETabType tab)
		{
			if (TabGroup != null)
			{
				TabGroup.SetSelectButton(tab);
			}
		}

		public void SetShowInDeckIndex(bool show, int deckIndex = 0)
		{
			showsInDeckIndex = show;
			inDeckIndex = deckIndex;
		}

		public void ShowList(bool instant)
		{
			gameObject.SetActive(true);
			if (!instant && Animator != null)
			{
				Animator.Play("In");
			}
		}

		public void HideList(bool instant)
		{
			if (!instant && Animator != null && gameObject.activeSelf)
			{
				Animator.Play("Out");
			}
			HideDetailWindow(true);
			gameObject.SetActive(false);
		}

		public void ShowDetailWindow(CardViewModel card, bool showsNewIcon)
		{
			if (DetailWindow == null || card == null)
			{
				return;
			}
			DetailWindow.SetCardInfo(card, showsNewIcon, ECardViewInfo.Rarity);
			DetailWindow.ShowMenu();
		}

		public void HideDetailWindow(bool instant)
		{
			if (DetailWindow != null)
			{
				DetailWindow.HideMenu();
			}
		}

		/// <summary>
		/// Selects a card of the list and shows it in the detail window.
		/// </summary>
		public void SetSelectedButton(CardViewModel card, bool all)
		{
			selectedCard = card;
			if (BuyList != null && card != null)
			{
				BuyList.SetSelectedButton(card, all);
			}
			ShowDetailWindow(card, card != null && card.IsNew);
		}

		public CardViewModel GetSelectedCardInfo()
		{
			return selectedCard;
		}

		/// <summary>
		/// A card pressed in the help card or avatar choice becomes the selection.
		/// </summary>
		public void HelpCardSelectButtonClicked(ButtonBase button)
		{
			BuildingListButtonRoot root = button == null ? null : button.GetComponentInParent<BuildingListButtonRoot>();
			if (root == null || root.GetCard() == null)
			{
				return;
			}
			SetSelectedButton(root.GetCard(), false);
		}

		/// <summary>
		/// A held card shows its details without changing the selection.
		/// </summary>
		public void ShowHeldButton(ButtonBase button)
		{
			BuildingListButtonRoot root = button == null ? null : button.GetComponentInParent<BuildingListButtonRoot>();
			if (root != null && root.GetCard() != null)
			{
				ShowDetailWindow(root.GetCard(), false);
			}
		}

		public void ResetAddRequestToHelpCardSelect()
		{
			selectedCard = null;
			if (BuyList != null)
			{
				BuyList.UnselectButton();
			}
			HideDetailWindow(true);
		}

		/// <summary>
		/// The list's buttons go to the scene shown now.
		/// </summary>
		public void ReRegisterButtons()
		{
			if (Engine.SceneBase != null)
			{
				Engine.SceneBase.RegisterButtons(gameObject);
			}
		}

		public void AllowFavoriteChange(bool allow)
		{
			allowFavoriteChange = allow;
		}

		public void ShowSortWindow()
		{
			SortWindow sort = UIManager.Instance.GetCommonMenuUi().SortWindow;
			sort.SetSortSetList(GetSortGroup(tabType));
			sort.ShowMenu();
		}

		/// <summary>
		/// The sort group of the screen's list on a tab.
		/// </summary>
		private SortWindow.ESortGroups GetSortGroup(CardListTabButtonGroup.ETabType tab)
		{
			switch (viewType)
			{
			case EViewType.Type_Combiner:
				return tab == CardListTabButtonGroup.ETabType.Support ? SortWindow.ESortGroups.Combine_Support
					: tab == CardListTabButtonGroup.ETabType.Material ? SortWindow.ESortGroups.Combine_Material : SortWindow.ESortGroups.Combine_Battle;
			case EViewType.Type_Evolve:
				return tab == CardListTabButtonGroup.ETabType.Support ? SortWindow.ESortGroups.Evolve_Support
					: tab == CardListTabButtonGroup.ETabType.Material ? SortWindow.ESortGroups.Evolve_Material : SortWindow.ESortGroups.Evolve_Battle;
			case EViewType.Type_Sell:
				return tab == CardListTabButtonGroup.ETabType.Support ? SortWindow.ESortGroups.Sell_Support
					: tab == CardListTabButtonGroup.ETabType.Material ? SortWindow.ESortGroups.Sell_Material
					: tab == CardListTabButtonGroup.ETabType.Chara ? SortWindow.ESortGroups.Sell_Chara : SortWindow.ESortGroups.Sell_Battle;
			case EViewType.Type_Awaken:
				return tab == CardListTabButtonGroup.ETabType.MaterialChara ? SortWindow.ESortGroups.Awaken_Material_Chara : SortWindow.ESortGroups.Awaken_Battle_Chara;
			case EViewType.Type_SelectHelpCard:
				return SortWindow.ESortGroups.SelectHelper;
			case EViewType.Type_SelectAvatarCard:
				return SortWindow.ESortGroups.PictureBookChara;
			}
			return SortWindow.ESortGroups.CardBox;
		}

		/// <summary>
		/// The cards of a tab: the player's cards, or every card of the picture book.
		/// </summary>
		private static List<CardListItem> GetCardItems(CardListTabButtonGroup.ETabType tab, ECardReferenceType reference)
		{
			var items = new List<CardListItem>();
			MachikoroViewModel vm = MachikoroClient.ViewModel;
			if (reference == ECardReferenceType.HaveCardList)
			{
				for (int i = 0; i < vm.CardCount; ++i)
				{
					CardViewModel card = vm.GetCardByIndex(i);
					if (card != null && IsTabCard(tab, card))
					{
						items.Add(new CardListItem(card));
					}
				}
			}
			else
			{
				// The picture book lists the catalogue cards the player has won, at level 1, with the
				// card id as instance id, as PictureBookList shows them.
				foreach (var pair in ResourceManager.CardDatabase.CardMap)
				{
					if (pair.Value == null || vm.TryGetCardBookStatus(pair.Value.Id) != CardBookStatus.Won)
					{
						continue;
					}
					var item = new CardListItem((ulong)pair.Value.Id, pair.Value.Id, 1);
					if (item.Card != null && IsTabCard(tab, item.Card))
					{
						items.Add(item);
					}
				}
			}
			return items;
		}

		/// <summary>
		/// Whether a card belongs on a tab: characters carry a chara id, support cards are boosts,
		/// materials are the cards that are neither and only give experience.
		/// </summary>
		public static bool IsTabCard(CardListTabButtonGroup.ETabType tab, CardViewModel card)
		{
			bool isChara = card.CharaID > 0;
			switch (tab)
			{
			case CardListTabButtonGroup.ETabType.Battle:
				return !isChara && card.IsBattleCard;
			case CardListTabButtonGroup.ETabType.Support:
				return !isChara && card.IsBoostCard;
			case CardListTabButtonGroup.ETabType.Material:
				return !isChara && !card.IsBattleCard && !card.IsBoostCard && !card.IsDecoration && card.MaterialExp > 0;
			case CardListTabButtonGroup.ETabType.Chara:
				return isChara;
			case CardListTabButtonGroup.ETabType.BattleChara:
				return isChara && card.IsBattleCard;
			case CardListTabButtonGroup.ETabType.MaterialChara:
				return isChara && card.MaterialExp > 0;
			case CardListTabButtonGroup.ETabType.Facility:
				return card.IsFacilityCard;
			case CardListTabButtonGroup.ETabType.Decoration:
				return card.IsDecoration;
			}
			return true;
		}
	}
}
