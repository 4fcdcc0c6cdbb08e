/*
 * Holds two auto deck windows: AutoDeckSetting picks one option for a single criterion, and
 * AutoDeckWindow summarises all six chosen criteria. Both open with ShowMenu, which activates Root
 * and plays the open animation. Both close with HideMenu, which plays the close animation and
 * starts HideRoutine to deactivate Root once that clip ends. AutoDeckText turns an enum value into
 * display text by looking up a key built from a fixed prefix and the value's name. IsShowing
 * guards both calls, so a second open or close in a row does nothing.
 */
using UnityEngine;
using System.Collections;
using Machikoro;
using UnityEngine.UI;

namespace UI
{
	public class AutoDeckSetting : EngineBehaviour
	{
		public GameObject Root;
		public Animator WindowAnim;

		public Text Title;

		/// <summary>
		/// Each group's button and text arrays are read in parallel by index, and each index is
		/// cast to that criterion's enum, so element order must follow the enum values.
		/// </summary>
		public SelectButtonGroup Btn2Root;
		public ButtonBase[] Btn2List;
		public AutoDeckText[] Text2List;

		public SelectButtonGroup Btn3Root;
		public ButtonBase[] Btn3List;
		public AutoDeckText[] Text3List;

		public SelectButtonGroup Btn4Root;
		public ButtonBase[] Btn4List;
		public AutoDeckText[] Text4List;

		public SelectButtonGroup Btn5Root;
		public ButtonBase[] Btn5List;
		public AutoDeckText[] Text5List;

		/// <summary>
		/// Set by HideMenu and stopped by ShowMenu, so reopening during a close keeps the old
		/// routine from deactivating Root.
		/// </summary>
		private Coroutine hideCoroutine;

		public bool IsShowing{ get; private set;}
		
		/// <summary>
		/// Set by Setup and read by GetSelectedIndex to choose which button list to search.
		/// </summary>
		public AutoDeckWindow.EAutoType CurrentType{get; private set;}
		/// <summary>
		/// Dice, Rarity, Count and Level share the three-button list, Trend uses five and Favorite
		/// two. A button missing from the list yields 0, the same result as the first entry.
		/// </summary>
		public int GetSelectedIndex(ButtonBase btn)
		{
			ButtonBase[] targetList = null;
			switch( CurrentType )
			{
			case AutoDeckWindow.EAutoType.Dice:		targetList = Btn3List;	break;
			case AutoDeckWindow.EAutoType.Rarity:	targetList = Btn3List;	break;
			case AutoDeckWindow.EAutoType.Count:	targetList = Btn3List;	break;
			case AutoDeckWindow.EAutoType.Level:	targetList = Btn3List;	break;
			case AutoDeckWindow.EAutoType.Trend:	targetList = Btn5List;	break;
			case AutoDeckWindow.EAutoType.Favorite:	targetList = Btn2List;	break;
			}
			
			for( int i = 0; i < targetList.Length; ++i )
			{
				if( targetList[i] == btn )
				{
					return i;
				}
			}
			return 0;
		}
		
		public void Setup( AutoDeckWindow.EAutoType type, int selectionIndex )
		{
			// All four groups are hidden first so that only the one matching type ends up active.
			Btn2Root.gameObject.SetActive( false );
			Btn3Root.gameObject.SetActive( false );
			Btn4Root.gameObject.SetActive( false );
			Btn5Root.gameObject.SetActive( false );
			
			CurrentType = type;
			
			TextTable commonText = ResourceManager.CommonTextTable;
			switch( type )
			{
			case AutoDeckWindow.EAutoType.Dice:
				Title.text = commonText.GetFormatText("DeckDiceTitle");
				Btn3Root.gameObject.SetActive(true);
				// Clearing the group's selection first leaves only selectionIndex marked; an index
				// outside the list leaves nothing selected.
				Btn3Root.UpdateSelected(null);
				for( int i = 0; i < Text3List.Length; ++i )
				{
					// Index i becomes the enum value, so Text3List[1] is set up with
					// EDice.OneDice.
					Text3List[i].Setup( (AutoDeckWindow.EDice)i ); 
					if( i == selectionIndex )
					{
						Btn3List[i].SetSelected(true, false);
					}
				}
				break;
			case AutoDeckWindow.EAutoType.Rarity:
				Title.text = commonText.GetFormatText("DeckRarityTitle");
				Btn3Root.gameObject.SetActive(true);
				Btn3Root.UpdateSelected(null);
				for( int i = 0; i < Text3List.Length; ++i )
				{
					Text3List[i].Setup( (AutoDeckWindow.ERarity)i ); 
					if( i == selectionIndex )
					{
						Btn3List[i].SetSelected(true, false);
					}
				}
				break;
			case AutoDeckWindow.EAutoType.Count:
				Title.text = commonText.GetFormatText("DeckCountTitle");
				Btn3Root.gameObject.SetActive(true);
				Btn3Root.UpdateSelected(null);
				for( int i = 0; i < Text3List.Length; ++i )
				{
					Text3List[i].Setup( (AutoDeckWindow.ECount)i ); 
					if( i == selectionIndex )
					{
						Btn3List[i].SetSelected(true, false);
					}
				}
				break;
			case AutoDeckWindow.EAutoType.Trend:
				Title.text = commonText.GetFormatText("DeckTrendTitle");
				Btn5Root.gameObject.SetActive(true);
				Btn5Root.UpdateSelected(null);
				for( int i = 0; i < Text5List.Length; ++i )
				{
					Text5List[i].Setup( (AutoDeckWindow.ETrend)i ); 
					if( i == selectionIndex )
					{
						Btn5List[i].SetSelected(true, false);
					}
				}
				break;
			case AutoDeckWindow.EAutoType.Level:
				Title.text = commonText.GetFormatText("DeckLevelTitle");
				Btn3Root.gameObject.SetActive(true);
				Btn3Root.UpdateSelected(null);
				for( int i = 0; i < Text3List.Length; ++i )
				{
					Text3List[i].Setup( (AutoDeckWindow.ELevel)i ); 
					if( i == selectionIndex )
					{
						Btn3List[i].SetSelected(true, false);
					}
				}
				break;
			case AutoDeckWindow.EAutoType.Favorite:
				Title.text = commonText.GetFormatText("DeckFavoriteTitle");
				Btn2Root.gameObject.SetActive(true);
				Btn2Root.UpdateSelected(null);
				for( int i = 0; i < Text2List.Length; ++i )
				{
					Text2List[i].Setup( (AutoDeckWindow.EFavorite)i ); 
					if( i == selectionIndex )
					{
						Btn2List[i].SetSelected(true, false);
					}
				}
				break;
			}
		}
		
		public void ShowMenu()
		{
			if( IsShowing ) return;
			
			IsShowing = true;
			Root.SetActive(true);
			// Stops a HideRoutine left over from the last close so it cannot deactivate Root after
			// this reopen.
			if( hideCoroutine != null ) this.StopCoroutine( hideCoroutine );
			// The state name must match the Animator's state exactly as spelled here.
			WindowAnim.Play("SortWiindowOpen");
		}
		
		public void HideMenu()
		{
			if( !IsShowing ) return;
			
			IsShowing = false;
			WindowAnim.Play("SortWiindowClose");
			hideCoroutine = this.StartCoroutine( HideRoutine() );
		}
		
		public IEnumerator HideRoutine()
		{
			// The first yield gives the Animator a frame to enter the close state; reading at once
			// could see the finished open clip at 1 and hide Root immediately.
			yield return null;
			while( WindowAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1 )
			{
				yield return null;
			}
			Root.SetActive(false);
		}
	}

	public class AutoDeckText : EngineBehaviour
	{
		public Text text;
		/// <summary>
		/// The key is the prefix plus the enum name, e.g. ERarity.AboveS gives "AutoRarityAboveS",
		/// so the table needs a key for every value.
		/// </summary>
		public void Setup( AutoDeckWindow.EDice type ) {
			text.text = ResourceManager.CommonTextTable.GetFormatText("AutoDice" + type.ToString()); 
		}
		public void Setup( AutoDeckWindow.ERarity type ) {
			text.text = ResourceManager.CommonTextTable.GetFormatText("AutoRarity" + type.ToString()); 
		}
		public void Setup( AutoDeckWindow.ECount type ) {
			text.text = ResourceManager.CommonTextTable.GetFormatText("AutoCount" + type.ToString()); 
		}
		public void Setup( AutoDeckWindow.ETrend type ) {
			text.text = ResourceManager.CommonTextTable.GetFormatText("AutoTrend" + type.ToString()); 
		}
		public void Setup( AutoDeckWindow.ELevel type ) {
			text.text = ResourceManager.CommonTextTable.GetFormatText("AutoLevel" + type.ToString()); 
		}
		public void Setup( AutoDeckWindow.EFavorite type ) {
			text.text = ResourceManager.CommonTextTable.GetFormatText("AutoFavorite" + type.ToString()); 
		}
	}
	
	public class AutoDeckWindow : EngineBehaviour
	{
		public enum EAutoFillType
		{
			All = 0,
			Fill = 1,
		}
		
		public enum EAutoType
		{
			Dice = 0,
			Rarity = 1,
			Count = 2,
			Trend = 3,
			Level = 4,
			Favorite = 5,
		}
		
		public enum EDice
		{
			All = 0,
			OneDice = 1,
			TwoDice = 2,
		}
		
		public enum ERarity
		{
			All = 0,
			AboveS = 1,
			BelowA = 2,
		}
		
		public enum ECount
		{
			Few = 0,
			Normal = 1,
			Lots = 2,
		}
		
		public enum ETrend
		{
			Safe = 0,
			Steal = 1,
			Block = 2,
			Combo = 3,
			Complete = 4,
		}
		
		public enum ELevel
		{
			All = 0,
			Above2 = 1,
			MaxOnly = 2,
		}
		
		public enum EFavorite
		{
			Normal = 0,
			Prioritize = 1,
		}

		
		public GameObject Root;
		public Animator WindowAnim;

		public Text SubText;

		public AutoDeckText[] AutoTypeText;

		private Coroutine hideCoroutine;

		public bool IsShowing{ get; private set;}
		
		/// <summary>
		/// AutoTypeText needs at least six entries in EAutoType order (Dice 0 through Favorite 5).
		/// A fill mode other than All or Fill leaves SubText unchanged.
		/// </summary>
		public void Setup( EAutoFillType autoType, EDice dice, ERarity rarity, ECount count, ETrend trend, ELevel level, EFavorite favorite )
		{
			TextTable commonText = ResourceManager.CommonTextTable;

			switch( autoType )
			{
			case EAutoFillType.All:		SubText.text = commonText.GetFormatText("AutoDeckAll_select");	break;
			case EAutoFillType.Fill:	SubText.text = commonText.GetFormatText("AutoDeckFill_select");	break;
			}

			AutoTypeText[0].Setup( dice );
			AutoTypeText[1].Setup( rarity );
			AutoTypeText[2].Setup( count );
			AutoTypeText[3].Setup( trend );
			AutoTypeText[4].Setup( level );
			AutoTypeText[5].Setup( favorite );
		}
		
		/// <summary>
		/// Same open and close sequence as AutoDeckSetting, with its own IsShowing flag and hide
		/// coroutine.
		/// </summary>
		public void ShowMenu()
		{
			if( IsShowing ) return;
			
			IsShowing = true;
			Root.SetActive(true);
			if( hideCoroutine != null ) this.StopCoroutine( hideCoroutine );
			WindowAnim.Play("SortWiindowOpen");
		}
		
		public void HideMenu()
		{
			if( !IsShowing ) return;
			
			IsShowing = false;
			WindowAnim.Play("SortWiindowClose");
			hideCoroutine = this.StartCoroutine( HideRoutine() );
		}
		
		public IEnumerator HideRoutine()
		{
			yield return null;
			while( WindowAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1 )
			{
				yield return null;
			}
			Root.SetActive(false);
		}
	}
}
