using System.Collections.Generic;
using UnityEngine;
using Machikoro;

namespace UI
{
	/// <summary>
	/// What the combine, sell, evolve and awaken panels of BuildingCombinerList share: the cards
	/// chosen from the card list (a base card where the mode has one, then materials), the labels
	/// that mark them in the list, and the request sent on confirm. Each panel says which cards it
	/// takes and which request it sends.
	/// </summary>
	public abstract class BuildingCombinerPanel : EngineBehaviour
	{
		public CardListTabButtonGroup.ETabType TabType { get; set; }

		/// <summary>
		/// 最大素材数
		/// </summary>
		public int MaxMaterialNum = 10;

		public CardViewModel BaseCard { get; protected set; }

		protected readonly List<CardViewModel> materials = new List<CardViewModel>();

		/// <summary>
		/// The request went out; the screen waits for its answer.
		/// </summary>
		public bool SentConfirm { get; private set; }

		/// <summary>
		/// Confirm was pressed but the choice cannot be sent.
		/// </summary>
		public bool CantSendConfirm { get; private set; }

		/// <summary>
		/// Whether the mode starts with a base card that the materials go into.
		/// </summary>
		protected abstract bool UsesBaseCard { get; }

		/// <summary>
		/// Whether a card can be chosen: as base when none is chosen yet, else as material.
		/// </summary>
		protected abstract bool CanChoose(CardViewModel card, bool asBase);

		/// <summary>
		/// Whether the choice is complete enough to send.
		/// </summary>
		protected abstract bool CanConfirm();

		protected abstract WebApi.WebApiBase CreateConfirmApi();

		public CardViewModel GetMaterialCard(int index)
		{
			return index >= 0 && index < materials.Count ? materials[index] : null;
		}

		public bool IsCardInMaterial(CardViewModel card)
		{
			return card != null && materials.Exists(a => a.UniqueId == card.UniqueId);
		}

		/// <summary>
		/// A tapped card: the base first, then materials; a chosen card tapped again is put back.
		/// </summary>
		public bool IncrementSelection(BuildingListButton button)
		{
			CardViewModel card = button == null ? null : button.GetCard();
			if (card == null || SentConfirm)
			{
				return false;
			}
			if (BaseCard != null && BaseCard.UniqueId == card.UniqueId)
			{
				SetBaseCard(null);
				return true;
			}
			if (IsCardInMaterial(card))
			{
				materials.RemoveAll(a => a.UniqueId == card.UniqueId);
				ShowLabel(card, false);
				OnSelectionChanged();
				return true;
			}
			if (UsesBaseCard && BaseCard == null)
			{
				if (!CanChoose(card, true))
				{
					return false;
				}
				SetBaseCard(card);
				return true;
			}
			if (materials.Count >= MaxMaterialNum || !CanChoose(card, false))
			{
				return false;
			}
			AddMaterial(card);
			OnSelectionChanged();
			return true;
		}

		public bool ProcessClick(ButtonBase button)
		{
			BuildingListButton card = button == null ? null : button.GetComponentInChildren<BuildingListButton>();
			return IncrementSelection(card);
		}

		/// <summary>
		/// Sends the choice; false, with CantSendConfirm set, when it is not complete.
		/// </summary>
		public bool TryConfirm()
		{
			SentConfirm = false;
			CantSendConfirm = false;
			if (!CanConfirm())
			{
				CantSendConfirm = true;
				return false;
			}
			SentConfirm = UiScene.AppUiSceneView.ExecWebApi(CreateConfirmApi(), -1, true);
			CantSendConfirm = !SentConfirm;
			return SentConfirm;
		}

		/// <summary>
		/// The server took the request: the chosen cards are gone, so the choice starts over.
		/// </summary>
		public bool Confirm()
		{
			Reset();
			UpdateCardList();
			return true;
		}

		public void ConfirmFailed()
		{
			SentConfirm = false;
			CantSendConfirm = false;
		}

		public void ResetPressed()
		{
			if (SentConfirm)
			{
				return;
			}
			ClearSelection();
		}

		public void Reset()
		{
			SentConfirm = false;
			CantSendConfirm = false;
			ClearSelection();
		}

		/// <summary>
		/// Marks the chosen cards again after the card list was refilled.
		/// </summary>
		public void UpdateCardList()
		{
			if (BaseCard != null)
			{
				ShowLabel(BaseCard, true);
			}
			for (int i = 0; i < materials.Count; ++i)
			{
				ShowLabel(materials[i], true);
			}
		}

		public void ShowMenu()
		{
			gameObject.SetActive(true);
		}

		public void HideMenu()
		{
			gameObject.SetActive(false);
		}

		protected void SetBaseCard(CardViewModel card)
		{
			if (BaseCard != null)
			{
				ShowLabel(BaseCard, false);
			}
			// Materials were chosen for the old base.
			ClearMaterials();
			BaseCard = card;
			if (card != null)
			{
				ShowLabel(card, true);
				OnBaseCardChosen();
			}
			OnSelectionChanged();
		}

		/// <summary>
		/// Lets a mode choose the materials that go with the base card itself.
		/// </summary>
		protected virtual void OnBaseCardChosen()
		{
		}

		protected void AddMaterial(CardViewModel card)
		{
			materials.Add(card);
			ShowLabel(card, true);
		}

		/// <summary>
		/// A card kept from use as material or sale: a favourite, the helper card or a card in a
		/// deck.
		/// </summary>
		protected static bool IsProtected(CardViewModel card)
		{
			MachikoroViewModel vm = MachikoroClient.ViewModel;
			return card.IsFavorite
				|| (vm.PlayerInfo.HelperCard != null && vm.PlayerInfo.HelperCard.UniqueId == card.UniqueId)
				|| vm.IsCardInAnyDeck(card.UniqueId);
		}

		protected void ClearMaterials()
		{
			for (int i = 0; i < materials.Count; ++i)
			{
				ShowLabel(materials[i], false);
			}
			materials.Clear();
		}

		void ClearSelection()
		{
			ClearMaterials();
			if (BaseCard != null)
			{
				ShowLabel(BaseCard, false);
				BaseCard = null;
			}
			OnSelectionChanged();
		}

		protected virtual void OnSelectionChanged()
		{
		}

		protected static List<ulong> GetUniqueIds(List<CardViewModel> cards)
		{
			return cards.ConvertAll(a => a.UniqueId);
		}

		static void ShowLabel(CardViewModel card, bool set)
		{
			CommonMenuUi commonUi = UIManager.Instance.GetCommonMenuUi();
			if (commonUi != null && commonUi.CardListWindow != null && commonUi.CardListWindow.BuyList != null)
			{
				commonUi.CardListWindow.BuyList.ShowSelectedLabel(card, set);
			}
		}
	}
}
