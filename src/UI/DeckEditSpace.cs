/*
 * Represents one slot in the deck-edit grid and the card button inside it. Setup must run before
 * any other method: it creates the button from the prefab, caches the background image and frame
 * transform, and takes the frame's resting x from the scene. SetCard and RemoveCard then fill or
 * clear the slot, and both rewrite the frame's width and x.
 */
using UnityEngine;
using UI;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Machikoro;

namespace UI
{
	public class DeckEditSpace : EngineBehaviour
	{
		public enum EType {
			Building,
			Character,
			Support,
		}

		public GameObject	Frame;
		public int			Index;
		public EType		CardType;
		/// <summary>
		/// Only building slots derive the dice from Index, for example Index 12 gives dice 2.
		/// Character slots always report 0 and support slots always report 1.
		/// </summary>
		public int			Dice {  get {
				if (CardType == EType.Character)
					return 0;
				else if (CardType == EType.Support)
					return 1;
				return Index / 5;
			}
		}
		/// <summary>
		/// The column within a row of five, for example Index 12 gives location 2.
		/// </summary>
		public int			Location { get { return Index % 5; } }
		public bool			IsActive { get { return CardButton != null ? CardButton.GetCard () != null : false; } }
		public CardViewModel Card { get { return IsActive ? CardButton.GetCard () : null; } }
		public BuildingListButtonRoot
							CardButton { get; private set; }
		private Image			bgImage;
		private RectTransform	frameTrans;

		public int			WidthIndex { get; private set; }
		private float		doubleFrame = 230f;
		private float		singleFrame = 128f;
		private float		baseX = -13f;
		private float		adjustX = 100f;

		/// <summary>
		/// The new button is moved to first sibling so it draws behind the slot's other children,
		/// such as Frame.
		/// </summary>
		public void Setup (int index, EType cardType, GameObject cardPrefab)
		{
			Index = index;
			CardType = cardType;

			var obj = InstantiatePrefab (cardPrefab, this.gameObject, false);
			obj.transform.SetAsFirstSibling ();
			CardButton = obj.GetComponent<BuildingListButtonRoot> ();
			CardButton.AdjustIconWidthToBuilding (true);
			bgImage = this.GetComponent<Image> ();

			frameTrans = Frame.transform as RectTransform;
			// This overwrites the -13 default, so baseX follows the frame's position as laid out
			// in the scene.
			baseX = frameTrans.localPosition.x;
		}

		public void SetInteractive (bool set)
		{
			bgImage.raycastTarget = set;
		}

		/// <summary>
		/// A card wider than one slot is set on each slot it covers with increasing widthIndex.
		/// Only widthIndex 0 keeps an active button and a visible background.
		/// </summary>
		public void SetCard (CardViewModel card, int widthIndex)
		{
			WidthIndex = widthIndex;

			var vm = new CardListItem (card);
			CardButton.SetCardListItem (vm);
			CardButton.SetButtonActive (WidthIndex == 0);

			if (widthIndex != 0)
				bgImage.color = new Color (255f, 255f, 255f, 0f);

			var sizeDelta = frameTrans.sizeDelta;
			var pos = frameTrans.localPosition;
			if (card.Battle.Width > 1)
			{
				sizeDelta.x = doubleFrame;

				// The covering slot (widthIndex 0) keeps the frame at baseX, and later slots move
				// it left by adjustX.
				if (widthIndex == 0)
					pos.x = baseX;
				else
					pos.x = baseX - adjustX;
			}
			else {
				sizeDelta.x = singleFrame;
				pos.x = baseX;
			}
			frameTrans.sizeDelta = sizeDelta;
			frameTrans.localPosition = pos;
		}

		/// <summary>
		/// Brings back the background alpha and the single-width frame that SetCard may have
		/// changed.
		/// </summary>
		public void RemoveCard ()
		{
			CardButton.SetCardListItem (null);
			CardButton.SetButtonActive (false);
			bgImage.color = new Color (255f, 255f, 255f, 255f);

			var sizeDelta = frameTrans.sizeDelta;
			var pos = frameTrans.localPosition;
			sizeDelta.x = singleFrame;
			pos.x = baseX;
			frameTrans.sizeDelta = sizeDelta;
			frameTrans.localPosition = pos;
		}

		public void ShowRemoveLabel (bool set)
		{
			CardButton.ShowRemoveLabel (set);
		}

		public void ShowFrame (bool set)
		{
			Frame.SetActive (set);
		}
	}
}
