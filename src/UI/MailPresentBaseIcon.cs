/*
 * Shows a non-card present icon. SetPresentType stores the type, id and count, turns on the one
 * child that matches gold, diamond, ticket, player title or item, and downgrades the type to None
 * when nothing displayable matches. A flag present counts as a title only when the flag is a
 * player title that has title data; in that case ItemDataId holds the title id instead of the flag
 * id. MailPresentIcon calls this for every present that is not a card.
 */
using UnityEngine;
using Machikoro;
using DG.Tweening;

namespace UI
{
	public class MailPresentBaseIcon : EngineBehaviour
	{
		// Gold
		public GameObject Gold;
		// Diamond
		public GameObject Diamond;
		// Ticket
		public GameObject Ticket;
		
		// Title
		public GameObject TitleRoot;
		public GameObject[] TitleTypeList;
		
		// Item
		public GameObject ItemRoot;
		public UnityEngine.UI.Image Item;
		
		
		public ItemType ItemType { get; private set; }
		public int ItemDataId { get; private set; }
		public int ItemNum { get; private set; }
		
		
		private void Update()
		{
		}
		
		
		public void SetPresentType( ItemType type, int id, int num )
		{
			ItemDataId = id;
			ItemType = type;
			ItemNum = num;
			
			// Set when a flag is not a player title, or later when the type is none of the known
			// kinds; in both cases the fallback item icon is shown.
			bool noItemFlag = false;
			
			
			if( Gold !=  null )
			{
				Gold.SetActive( type == ItemType.Gold );
			}
			if( Diamond !=  null )
			{
				Diamond.SetActive( type == ItemType.Diamond );
			}
			if( Ticket !=  null )
			{
				Ticket.SetActive( type == ItemType.Ticket );
			}
			
			// 称号判断
			bool titleFlag = false;
			if( type == ItemType.Flag )
			{
				int flagId = id;
				var model = ResourceManager.FlagDatabase.GetData( flagId );
				
				if( model != null && model.Type == FlagType.PlayerTitle )
				{
					// If the converted title id has no title data, titleFlag and noItemFlag both
					// stay false, so no child is shown for the present.
					int pTitleId = FlagTypeUtils.FlagIdToId( model.Type, flagId ) ;
					var titleModel = ResourceManager.PlayerTitleDatabase.GetPlayerTitleData( pTitleId );
					if( titleModel != null )
					{
						titleFlag = true;
						
						// IDを変更しておく
						ItemDataId = pTitleId;
					}
				}
				else
				{
					noItemFlag = true;
				}
			}
			
			if( TitleRoot != null )
			{
				TitleRoot.SetActive( titleFlag );
			}
			
			if( titleFlag && TitleTypeList != null )
			{
				var data = ResourceManager.PlayerTitleDatabase.GetPlayerTitleData( ItemDataId );
				PlayerTitleRarityType titleType = data.RarityType;
				
				for( int i = 0; i < TitleTypeList.Length; ++i )
				{
					// The first list entry corresponds to rarity 1. For example, a rarity of 2
					// activates TitleTypeList[1] only.
					TitleTypeList[ i ].SetActive( titleFlag && i + 1 == (int)titleType );
				}
			}
			
			// Item
			bool itemFlag = type == ItemType.Item;
			if( ItemRoot != null )
			{
				ItemRoot.SetActive( itemFlag );
			}
			if( itemFlag && Item != null )
			{
				Item.sprite = ResourceManager.GetMiscItemIcon( ItemDataId );
				
				// When the image counts as the default icon, ItemType becomes None while ItemRoot
				// stays shown.
				if( ResourceManager.IsDefaultIcon( Item.overrideSprite ) )
				{
					ItemType = ItemType.None;
				}
			}
			
			// Other
			if( ItemRoot != null && itemFlag == false )
			{
				// Gold, diamond, ticket and flag types keep their own children; any other type
				// that is not an item falls back to icon -1 and type None.
				noItemFlag |= !(type == ItemType.Gold || 
							type == ItemType.Diamond || 
							type == ItemType.Ticket || 
							type == ItemType.Flag );
				
				ItemRoot.SetActive( noItemFlag );
				if( noItemFlag )
				{
					ItemType = ItemType.None;
					Item.sprite = ResourceManager.GetMiscItemIcon( -1 );
				}
			}
		}
		
		public void SetVisible( bool visible )
		{
			this.gameObject.SetActive( visible );
		}
	}
}
