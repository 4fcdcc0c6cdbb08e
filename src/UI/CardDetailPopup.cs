/*
 * Wraps a CardDetailBase, created from CardDetailPrefab under CardDetailRoot in Awake, in a popup
 * with a dark backdrop and close buttons. SetCard and the Show and Hide methods forward to that
 * detail, while this class toggles the backdrop and close buttons: the normal menu shows them and
 * the presentation variants hide them. Awake must run before any other member is used, since every
 * one of them reaches CardDetail.
 */
using UnityEngine;

namespace UI
{
	public class CardDetailPopup : EngineBehaviour 
	{
		public GameObject BGBlack;
		public ButtonBase CloseButtonBG;
		public GameObject CardDetailPrefab;
		public GameObject CardDetailRoot;

		public CardDetailBase CardDetail{get;private set;}

		public bool ShowingForPresentation 
		{
			get 
			{
				return CardDetail.ShowingForPresentation;
			}
		}

		public bool IsMenuComplete
		{
			get 
			{ 
				return CardDetail.IsMenuComplete;
			}
		}

		void Awake()
		{
			GameObject go = EngineBehaviour.InstantiatePrefab( CardDetailPrefab, CardDetailRoot, false );

			CardDetail = go.GetComponent<CardDetailBase>();
			CardDetail.ShowIcon = true;
			CardDetail.DisableOtherUI = true;

			// ボタンがあったら登録
			if(CardDetail.CloseButton != null)
			{
				CardDetail.CloseButton.gameObject.SetActive(true);
				RegisterButton(CardDetail.CloseButton);
			}

			if(CloseButtonBG != null)
			{
				RegisterButton(CloseButtonBG);
			}
		}

		public void SetCard(Machikoro.CardViewModel card, bool isNew )
		{
			CardDetail.SetCard( card, isNew );
		}

		public void SetCard(Machikoro.CardViewModel card, bool isNew, int price )
		{
			CardDetail.SetCard( card, isNew );
			CardDetail.SetCost( price );
		}

		public void ShowMenu(CardDetailBase.SoundMode mode = CardDetailBase.SoundMode.Normal)
		{
			CardDetail.ShowMenu(mode);
			BGBlack.SetActive(true);
			CloseButtonBG.gameObject.SetActive(true);
			if(CardDetail.CloseButton != null)
			{
				CardDetail.CloseButton.gameObject.SetActive(true);
			}
			// Re-enables the backdrop close button each time the menu opens.
			CloseButtonBG.interactable = true;
		}

		public void ShowMenuForPresentation()
		{
			CardDetail.ShowMenuForPresentation();
			BGBlack.SetActive(false);
			CloseButtonBG.gameObject.SetActive(false);
			if(CardDetail.CloseButton != null)
			{
				CardDetail.CloseButton.gameObject.SetActive(false);
			}
		}

		public void HideMenu()
		{
			BGBlack.SetActive(false);
			CloseButtonBG.gameObject.SetActive(false);
			if(CardDetail.CloseButton != null)
			{
				CardDetail.CloseButton.gameObject.SetActive(false);
			}
			CardDetail.HideMenu(false);
		}

		public void HideMenuForPresentation()
		{
			BGBlack.SetActive(false);
			CloseButtonBG.gameObject.SetActive(false);
			if(CardDetail.CloseButton != null)
			{
				CardDetail.CloseButton.gameObject.SetActive(false);
			}
			CardDetail.HideMenuForPresentation();
		}

		public override bool ButtonClicked(ButtonBase buttonPressed)
		{
			// Clicks are ignored once the detail's menu is complete; a Common_Back click is
			// consumed even while NewWait is positive, but the popup closes only when NewWait is
			// zero or less.
			if(CardDetail.IsMenuComplete) return false;

			if( buttonPressed.ButtonID == EButtonID.Common_Back ) 
			{
				if( CardDetail.NewWait <= 0 )
				{
					HideMenu();
				}
				return true;
			}
			return false;
		}
	}
}
