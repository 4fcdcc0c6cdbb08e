/*
 * Shows a card present. SetCardListItem ignores a repeat of the same item and sets the rarity
 * label. When an image is assigned, it also starts preloading the card's bundle and a coroutine
 * that waits for that bundle before choosing either a magic-card bust image or a card icon.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Machikoro;
using DG.Tweening;

namespace UI
{
	public class MailPresentCardIcon : EngineBehaviour
	{
		public UnityEngine.UI.Image BuildingImage;
		public RarityLabel RarityImage;
		
		private Machikoro.CardListItem cardListItem = null;
		
		private void Update()
		{
		}
		
		public Machikoro.CardListItem GetCardListItem()
		{
			return cardListItem;
		}
		public void SetCardListItem( Machikoro.CardListItem item )
		{
			if( cardListItem == item )
			{
				return;
			}
			
			cardListItem = item;
			
			if( BuildingImage != null )
			{
				// The preload has to start before the coroutine, which polls once per frame until
				// the bundle reports as loaded.
				ResourceManager.PreLoadBundleWithAsset( cardListItem.Card.Bid, false, true );
				StartCoroutine( "LoadCoroutine" );
			}
			
			if( RarityImage != null )
			{
				var card = cardListItem.Card;
				RarityImage.SetRarity( card.Rarity );
			}
		}
		
		public IEnumerator LoadCoroutine()
		{
			while( ResourceManager.IsBundleWithAssetLoaded( cardListItem.Card.Bid ) == false)
			{
				yield return null;
			}
			
			if (cardListItem.Card.IsMagicCard) {
				BuildingImage.overrideSprite = ResourceManager.GetMagicCardBustImage (cardListItem.Card.Bid);
			} else {
				BuildingImage.overrideSprite = ResourceManager.GetCardIcon( cardListItem.Card.Bid );
			}
		}
	}
}
