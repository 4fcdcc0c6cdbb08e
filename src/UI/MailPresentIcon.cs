/*
 * Picks which present visual a list row or detail view shows: an envelope for mail, the card icon
 * for card presents, or the base icon for everything else, plus a count label. A card is built
 * from just its id into a CardListItem, and its type also selects the frame sprite and the rarity
 * background. Nothing changes unless the mail, base and card children are all assigned.
 */
using UnityEngine;
using Machikoro;

namespace UI
{
	public class MailPresentIcon : MonoBehaviour
	{
		public MailPresentCardIcon PresentIconCard;
		public MailPresentBaseIcon PresentIconBase;
		public GameObject PresentIconMail;
		public UnityEngine.UI.Text PresentCount;
		public UnityEngine.UI.Image BGFrame;
		public Sprite[] BGFrameList;
		public DetailRarityBG BGImage;
		
		public void SetDispData( MailListButtonRoot.DispData data )
		{
			if( PresentIconMail != null &&
				PresentIconBase != null &&
			    PresentIconCard != null )
			{
				if( data.DataKind == MailListButtonRoot.DispData.Kind.Mail )
				{
					PresentIconMail.SetActive( true );
					PresentIconBase.SetVisible( false );
					PresentIconCard.gameObject.SetActive( false );
					if( PresentCount != null )
					{
						PresentCount.gameObject.SetActive( false );
					}
				}
				else
				{
					bool cardFlag = data.PresentType == ItemType.Card;
					
					PresentIconMail.SetActive( false );
					PresentIconBase.SetVisible( !cardFlag );
					PresentIconCard.gameObject.SetActive( cardFlag );
					
					if( cardFlag )
					{
						// カード
						if( PresentIconCard != null )
						{
							int cardId = data.PresentId;
							var model = new Machikoro.Model.CardModel{ card_id = cardId };
							var cardViewModel = new Machikoro.CardViewModel( model );
							var cardModel = new Machikoro.CardListItem( cardViewModel );
							PresentIconCard.SetCardListItem( cardModel );
							
							if( BGFrame != null )
							{
								// フレーム変更
								int index = (int)cardViewModel.Type;
								// If the card type's index is past the end of the sprite list, the
								// previous frame stays.
								if( index < BGFrameList.Length )
								{
									BGFrame.overrideSprite = BGFrameList[ index ];
								}
							}
							
							BGImage.SetCard( cardViewModel );
						}
					}
					else
					{
						PresentIconBase.SetPresentType( data.PresentType, data.PresentId, data.PresentCount );
					}
					
					// 数
					// デフォルトテキストは0なので、表示するときだけ数を反映しておく
					bool specialCase = data.PresentType == ItemType.Diamond || data.PresentType == ItemType.Gold || data.PresentType == ItemType.Ticket;
					// Gold, diamond and ticket always show their count, even when it is 1. Other
					// presents show it only above 1, so a single item gets an empty label.
					if( PresentCount != null && ( specialCase || data.PresentCount > 1 ) )
					{
						PresentCount.gameObject.SetActive( true );
						PresentCount.text = "" + data.PresentCount;
					}
					else if( PresentCount != null )
					{
						PresentCount.text = string.Empty;
					}
				}
			}
		}
	}
}
