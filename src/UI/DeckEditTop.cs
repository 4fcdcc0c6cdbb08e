/*
 * Drives the top-level deck-edit panel. It keeps two DeckEditView instances and uses viewIndex to
 * pick the one at the middle position, and most public methods just forward to that view.
 * MoveDeckLeft and MoveDeckRight slide the current view out and the other one in, then swap
 * viewIndex. The panel also tracks which focus overlay is showing and switches between deck-select
 * and deck-edit button sets. It shows the menu with the In animation, and hides it with the Out
 * animation plus a named coroutine that turns Root off once the animation ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Machikoro;

namespace UI {
	public class DeckEditTop : EngineBehaviour
	{
		public GameObject	Root;
		public Animator		DeckAnimator;
		public ButtonBase	ButtonRemoveAll;
		public Text			RemoveAllText;
		public ButtonBase	ButtonAuto;
		public ButtonBase	ButtonAddFromAll;
		public ButtonBase	ButtonEnd;
		public ButtonBase	ButtonCopy;
		public ButtonBase	ButtonSwitch;
		public DeckEditFocus
							BuildingFocus;
		public DeckEditFocus
							OtherFocus;
		public GameObject	InfoTextRoot;
		public Text			InfoText;
		public GameObject	DeckCopyRoot;
		public GameObject	DeckSelectBtnRoot;
		public GameObject	DeckArrowBtnRoot;
		public GameObject	DeckEditBtnRoot;
		public Text			DeckSelectBtnText;
		/// <summary>
		/// Index into DeckViewList of the view now at the middle position. It only ever takes the
		/// values 0 and 1.
		/// </summary>
		private int			viewIndex = 0;
		public DeckEditView [] DeckViewList;
		private bool		isDeckEdit = false;
		private bool		showingFocus = false;
		private bool		isBuildingFocus = false;
		private float		lerpRate = 0.4f;
		private int			focusIndex = 0;
		public GameObject [] DeckIcons;
		public GameObject [] DeckOnIcons;
		public Text			DeckNum;
		private int			deckIndex = 0;
		private int			maxDeck = 0;
		private DeckViewModel deckBase;

		private static readonly int AnimationNameHash_In = Animator.StringToHash ("Base Layer.In");
		private static readonly int AnimationNameHash_Out = Animator.StringToHash ("Base Layer.Out");

		void Awake ()
		{
			RegisterButtons (this.gameObject);
		}

		void Update ()
		{
		}

		/// <summary>
		/// Puts view 0 in the middle and view 1 on the right, matching viewIndex 0, so the two
		/// sliding views start from a known layout.
		/// </summary>
		public void ResetView ()
		{
			viewIndex = 0;
			DeckViewList [0].SetMid ();
			DeckViewList [1].SetRight ();
		}

		/// <summary>
		/// The index argument is taken as one-based. For example, with DeckCount 4 and index 2,
		/// maxDeck is 3, icons 0–2 are shown, on-icon 1 is lit, and the label reads "2/3".
		/// </summary>
		public void SetDeck (DeckViewModel deck, int index, bool instant)
		{
			this.deckBase = deck;
			this.deckIndex = index - 1;
			this.maxDeck = MachikoroClient.ViewModel.DeckCount - 1;

			for (int i = 0; i < DeckIcons.Length; i++)
				DeckIcons [i].SetActive (i < maxDeck);

			for (int i = 0; i < DeckOnIcons.Length; i++)
				DeckOnIcons [i].SetActive (i == deckIndex);

			DeckNum.text = (deckIndex + 1) + "/" + maxDeck;

			DeckViewList [viewIndex].SetDeck (deck, index, instant);
		}

		public void SetInteractive (bool set)
		{
			ButtonAuto.GetComponent<Image> ().raycastTarget = set;
			DeckViewList [viewIndex].SetInteractive (set);
		}

		public void EnableButtons (bool set)
		{
			ButtonRemoveAll.interactable = set;
			ButtonAuto.interactable = set;
			ButtonAddFromAll.interactable = set;
			ButtonEnd.interactable = set;
			ButtonCopy.interactable = set;
			ButtonSwitch.interactable = set;
		}

		public int GetBuildingCount ()
		{
			return DeckViewList [viewIndex].GetBuildingCount ();
		}

		public void ShowSpaceFrame (CardViewModel card, bool set)
		{
			if (card == null)
				return;

			DeckViewList [viewIndex].ShowSpaceFrame (card, set);
		}

		public void ShowBuildingSpaceFrame (bool set, int index)
		{
			DeckViewList [viewIndex].ShowBuildingSpaceFrame (set, index);
		}

		public void ShowCharaSpaceFrame (bool set, int index)
		{
			DeckViewList [viewIndex].ShowCharaSpaceFrame (set, index);
		}

		public void ShowSupportSpaceFrame (bool set, int index)
		{
			DeckViewList [viewIndex].ShowSupportSpaceFrame (set, index);
		}

		public void HideAllFocus ()
		{
			HideBuildingFocus (false);
			HideOtherFocus ();
		}

		public void ShowBuildingFocus (int diceIndex)
		{
			// The view decides whether this dice row can take focus. When it refuses, the focus
			// flags and the overlay stay as they were.
			if (!DeckViewList [viewIndex].ShowBuildingFocus (diceIndex))
				return;

			showingFocus = true;
			isBuildingFocus = true;
			focusIndex = diceIndex;
			BuildingFocus.ShowFocus (focusIndex);
		}

		/// <summary>
		/// keepRemove is passed to the view untouched. HighLightDiceRow forwards its keep flag
		/// here.
		/// </summary>
		public void HideBuildingFocus (bool keepRemove)
		{
			showingFocus = false;
			isBuildingFocus = false;
			focusIndex = 0;
			BuildingFocus.HideFocus ();
			DeckViewList [viewIndex].HideBuildingFocus (keepRemove);
		}

		public int GetMaxBuildingFocus ()
		{
			return DeckViewList [viewIndex].GetMaxBuildingFocus ();
		}

		public void ShowOtherFocus (int typeIndex)
		{
			if (!DeckViewList [viewIndex].ShowOtherFocus (typeIndex))
				return;

			showingFocus = true;
			isBuildingFocus = false;
			focusIndex = typeIndex;
			OtherFocus.ShowFocus (focusIndex);
		}

		public void HideOtherFocus ()
		{
			showingFocus = false;
			isBuildingFocus = false;
			focusIndex = 0;
			OtherFocus.HideFocus ();
			DeckViewList [viewIndex].HideOtherFocus ();
		}

		public int GetMaxOtherFocus ()
		{
			return DeckViewList [viewIndex].GetMaxOtherFocus ();
		}

		public void ShowInfoText (bool set, string text)
		{
			InfoTextRoot.SetActive (set);
			InfoText.text = text;
		}

		public bool IsCardInDeck (CardViewModel card)
		{
			return DeckViewList [viewIndex].IsCardInDeck (card);
		}

		public int GetOpenDiceIndex (int diceIndex)
		{
			return DeckViewList [viewIndex].GetOpenDiceIndex (diceIndex);
		}

		public int GetBuildingCardIndex (CardViewModel card)
		{
			return DeckViewList [viewIndex].GetBuildingCardIndex (card);
		}

		/// <summary>
		/// Turns the flat building slot index into a dice row, with five slots per row as in
		/// DeckEditSpace.Dice. For example, 7 becomes 1, and -1 for a card not found is passed
		/// through.
		/// </summary>
		public int GetBuildingCardDice (CardViewModel card)
		{
			var index = GetBuildingCardIndex (card);
			if (index == -1)
				return index;
			return index / 5;
		}

		public int GetCharacterCardIndex (CardViewModel card)
		{
			return DeckViewList [viewIndex].GetCharacterCardIndex (card);
		}

		public int GetSupportCardIndex (CardViewModel card)
		{
			return DeckViewList [viewIndex].GetSupportCardIndex (card);
		}

		public BuildingListButtonRoot GetBuildingButton (CardViewModel card)
		{
			return DeckViewList [viewIndex].GetBuildingButton (card);
		}

		public CardViewModel GetBuildingCardAtIndex (int index)
		{
			return DeckViewList [viewIndex].GetBuildingCardAtIndex (index);
		}

		int GetBuildingLocationIndex (CardViewModel card)
		{
			return DeckViewList [viewIndex].GetBuildingLocationIndex (card);
		}

		public int GetOpenCharacterSlot ()
		{
			return DeckViewList [viewIndex].GetOpenCharacterSlot ();
		}

		public int GetOpenSupportSlot ()
		{
			return DeckViewList [viewIndex].GetOpenSupportSlot ();
		}

		/// <summary>
		/// Both focus overlays are cleared before the rows are highlighted.
		/// </summary>
		public void HighLightCardRows (CardViewModel card)
		{
			HideBuildingFocus (false);
			HideOtherFocus ();

			DeckViewList [viewIndex].HighLightCardRows (card);
		}

		public void HighLightDiceRow (int diceIndex, bool keep)
		{
			HideBuildingFocus (keep);
			HideOtherFocus ();
			DeckViewList [viewIndex].HighLightDiceRow (diceIndex);
		}

		public void HighLightCards (List<DeckEditSpace> cards)
		{
			DeckViewList [viewIndex].HighLightCards (cards);
		}

		public void UnHighLightCards ()
		{
			DeckViewList [viewIndex].UnHighLightCards ();
		}

		public void ClearCards ()
		{
			DeckViewList [viewIndex].ClearCards ();
		}

		/// <summary>
		/// Stops any pending HideRoutine first, so a hide still in progress cannot deactivate Root
		/// after the menu reopens.
		/// </summary>
		public void ShowMenu ()
		{
			Root.SetActive (true);
			this.StopCoroutine ("HideRoutine");
			DeckAnimator.Play (AnimationNameHash_In);
		}

		public void SetDeckSelectView (bool forCopy)
		{
			isDeckEdit = false;
			DeckSelectBtnRoot.SetActive (!isDeckEdit);

			if (forCopy)
				DeckSelectBtnText.text = ResourceManager.CommonTextTable.GetFormatText ("DeckCopyBtn");
			else
				DeckSelectBtnText.text = ResourceManager.CommonTextTable.GetFormatText ("DeckSelectBtn");

			DeckEditBtnRoot.SetActive (isDeckEdit);

			DeckViewList [viewIndex].SetDeckSelectView ();
		}

		public void SetDeckEditView ()
		{
			isDeckEdit = true;
			DeckSelectBtnRoot.SetActive (!isDeckEdit);
			DeckEditBtnRoot.SetActive (isDeckEdit);

			DeckViewList [viewIndex].SetDeckEditView ();
		}

		/// <summary>
		/// Returns early when Root is already inactive, so it won't replay Out or start a second
		/// HideRoutine.
		/// </summary>
		public void HideMenu (bool instant)
		{
			if (!Root.activeInHierarchy)
				return;

			HideBuildingFocus (false);
			HideOtherFocus ();
			if (instant)
				Root.SetActive (false);
			else {
				DeckAnimator.Play (AnimationNameHash_Out);
				// Started by name so that ShowMenu can stop it by the same name.
				this.StartCoroutine ("HideRoutine");
			}
		}

		public void MoveDeckLeft ()
		{
			// Uses (viewIndex + 1) % 2 to get the other view: the current view leaves to the left,
			// the other enters from the right and becomes current.
			var sub = (viewIndex + 1) % 2;
			DeckViewList [viewIndex].MoveLeft ();
			DeckViewList [sub].MoveMidFromRight ();
			viewIndex = sub;
		}

		public void MoveDeckRight ()
		{
			var sub = (viewIndex + 1) % 2;
			DeckViewList [viewIndex].MoveRight ();
			DeckViewList [sub].MoveMidFromLeft ();
			viewIndex = sub;
		}

		/// <summary>
		/// The first wait gives the Out state time to start before normalizedTime is read. After
		/// that, it checks every 0.1 s until the clip reaches 1 and then deactivates Root.
		/// </summary>
		IEnumerator HideRoutine ()
		{
			yield return new WaitForSeconds (0.1f);

			var info = DeckAnimator.GetCurrentAnimatorStateInfo (0);
			while (DeckAnimator.GetCurrentAnimatorStateInfo (0).normalizedTime < 1f) {
				yield return new WaitForSeconds (0.1f);
			}
			Root.SetActive (false);
		}

		public void ShowRemoveAll (bool set)
		{
			ButtonRemoveAll.gameObject.SetActive (set);
		}
	}
}
