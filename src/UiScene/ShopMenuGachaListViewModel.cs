/*
 * Builds the flat list of rows the gacha lineup window shows. Each row is a
 * GachaMenuLinenupList.ViewModel tagged with a view type: Title, Total, Card, Text or Indent. The
 * single-gacha Setup adds a total title with per-rarity rates, an indent, the card list under its
 * own title, an indent, and the info texts. The list Setup adds, for each gacha, a title row and
 * its cards without the card-list title, with indents between gachas. Both forms clear the list
 * first. The helpers read GachaViewModel, so it must be assigned before they run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UiScene
{
	public class ShopMenuGachaListViewModel : UiSceneViewModel
	{
		/// <summary>
		/// One list instance is kept and cleared by Setup, so LinenupList always returns the same
		/// object.
		/// </summary>
		private List<UI.GachaMenuLinenupList.ViewModel> linenupList = new List<UI.GachaMenuLinenupList.ViewModel>(); 
	

		public string GachaTitleText { get; private set; }
		public List<UI.GachaMenuLinenupList.ViewModel> LinenupList { get { return linenupList; } }

	
		private int GachaId{ get; set; }
		private Machikoro.GachaProductViewModel GachaViewModel{ get; set; }

		public void Setup( int gachaId, string gachaTitle )
		{
			GachaId = gachaId;
			GachaViewModel = Machikoro.MachikoroClient.ViewModel.GetGachaProduct( gachaId );
			linenupList.Clear(); 

			SetupTotal();
			SetIndent();
			SetupCardList();
			SetIndent();
			SetupInfoText();

			GachaTitleText = ResourceManager.CommonTextTable.GetFormatText("GachaDetaileTitle",gachaTitle);
		}

		public void Setup( string gachaTitle, List<int> gachaList )
		{
			GachaTitleText = ResourceManager.CommonTextTable.GetFormatText("GachaDetaileTitle",gachaTitle);

			linenupList.Clear(); 
			// A null id list still sets the title but leaves no rows.
			if( gachaList == null )
			{
				return;
			}
		
			for (int i=0; i<gachaList.Count; i++)
			{
				// Indents go only between gachas; three ids give title, cards, indent, title,
				// cards, indent, title, cards.
				if( 0 < i )
				{
					SetIndent();
				}
				GachaId = gachaList[i];
				GachaViewModel = Machikoro.MachikoroClient.ViewModel.GetGachaProduct( gachaList[i] );
				var vm = new UI.GachaMenuLinenupList.ViewModel();
				vm.ViewType =UI.GachaMenuLinenupList.IconViewType.Title;
				// When no product is found, the title is formatted with an empty name.
				vm.Title = ResourceManager.CommonTextTable.GetFormatText("GachaLineupBaseTitle",GachaViewModel != null ? GachaViewModel.Title : string.Empty);
				linenupList.Add( vm );
				SetupCardList(false);
			}
		}


		private void SetupInfoText()
		{
			var vm = new UI.GachaMenuLinenupList.ViewModel();
			vm.ViewType = UI.GachaMenuLinenupList.IconViewType.Text;
			vm.Title = ResourceManager.CommonTextTable.GetText("GachaDetaileInfo1");
			linenupList.Add( vm );

			// Adds rows from the keys GachaDetaileInfo2 and GachaDetaileInfo3, skipping any whose
			// text is null or empty; the Info1 row is always added.
			var num = 2;
			for (int i=0; i<num; i++)
			{
				var str = ResourceManager.CommonTextTable.GetText("GachaDetaileInfo"+(i+2) );
				if (string.IsNullOrEmpty(str))
				{
					continue;
				}
				var vm2 = new UI.GachaMenuLinenupList.ViewModel();
				vm2.ViewType = UI.GachaMenuLinenupList.IconViewType.Text;
				vm2.Title = str;
				linenupList.Add( vm2 );
			}
		}

		private void SetupTotal()
		{
			var vm = new UI.GachaMenuLinenupList.ViewModel();
			vm.ViewType =UI.GachaMenuLinenupList.IconViewType.Title;
			vm.Title = ResourceManager.CommonTextTable.GetText("GachaLineupTotalTitle");
			linenupList.Add( vm );

			// The total title row stays in the list even when the product is missing.
			if( GachaViewModel == null )
			{
				return;
			}
			var num = Utils.EnumLength<Machikoro.CardRarity>();
			// Walks rarities from the highest enum value down; with four values that is 3, 2, 1,
			// 0. Rarities with a null rate get no row.
			for (int i=num-1; 0<=i; i--)
			{
				var rarerity = (Machikoro.CardRarity)i;
				var parcent = GachaViewModel.GachaLineup.GetRarityRate( rarerity );
				if (parcent == null)
				{
					continue;
				}
				var vm2 = new UI.GachaMenuLinenupList.ViewModel();
				vm2.ViewType = UI.GachaMenuLinenupList.IconViewType.Total;
				vm2.Rarity = rarerity;
				vm2.ParcentText = parcent;
				linenupList.Add( vm2 );

			}
		}

		private void SetIndent()
		{
			var vm = new UI.GachaMenuLinenupList.ViewModel();
			vm.ViewType = UI.GachaMenuLinenupList.IconViewType.Indent;
			linenupList.Add( vm );
		}
		
		private void SetupCardList( bool hasTitle = true )
		{
			// With no product or no cards, neither the card-list title nor any card row is added.
			if( GachaViewModel == null || 
			   GachaViewModel.GachaLineup.CardList == null || GachaViewModel.GachaLineup.CardList.Length <= 0 )
			{
				return;
			}
			if (hasTitle)
			{
				var vm = new UI.GachaMenuLinenupList.ViewModel();
				vm.ViewType =UI.GachaMenuLinenupList.IconViewType.Title;
				vm.Title = ResourceManager.CommonTextTable.GetText("GachaLineupCardListTitle");
				linenupList.Add( vm );
			}

			for (int i=0; i<GachaViewModel.GachaLineup.CardList.Length; i++)
			{
				var cardData = ResourceManager.CardDatabase.GetCardData( GachaViewModel.GachaLineup.CardList[i].CardDataId );
				// Card ids missing from the card database are skipped without a row.
				if (cardData == null)
				{
					continue;
				}
				var vm = new UI.GachaMenuLinenupList.ViewModel();
				vm.ViewType = UI.GachaMenuLinenupList.IconViewType.Card;
				vm.Title = cardData.FullName;
				vm.Rarity = cardData.Rarity;
				vm.ParcentText = GachaViewModel.GachaLineup.CardList[i].RateText;
				vm.CardType = cardData.Type;
				vm.CardCategory = cardData.Category;
				linenupList.Add( vm );
			}
		}
	}
}
