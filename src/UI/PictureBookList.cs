/*
 * Lays out a scrolling grid of picture-book entries using a fixed pool of cells. Reset groups the
 * chosen category's entries through CardStatsSorter, records where each group starts for its
 * separators, and fills dataList. Reposition then gives each enabled entry a grid position and
 * places active separators, and UpdateMaxScroll and CalcScrollBarWidthRate size the scroll. On
 * each scroll change every entry is shifted by the scroll and tested against the mask. Pooled
 * cells then move from entries that left the view to entries that entered it, so only entries in
 * view hold a cell.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;
using Machikoro;
using UI;

namespace UI {
public class PictureBookList : BasicList {

	//
	// Constants
	//
	private const int MAX_SEPERATORS = 32;

	//
	// Parameters
	//
	public GameObject		SeperatorPrefab;

	//
	// Variables
	//

	// Common
	private PictureBookListItem[]	buttonScriptList;		// Array of the buttons.
	/// <summary>
	/// Category table passed to Reset; its build, landmark or avatar list supplies the entries.
	/// </summary>
	private BookListTable				lineup;					// Card vector to display.
	private EEtcPictureBookItem	pictureBookType;		// Card vector to display.
	private Mask					MaskComponent;

	// Seperators
	private class SSeperator
	{
		public	ListSeperator		script;
		public	RectTransform		trans;
	}
	/// <summary>
	/// Instantiated separators, one per slot up to MAX_SEPERATORS when SeperatorPrefab is set; slot
	/// n belongs to the n-th group recorded by FilterCardList.
	/// </summary>
	private	List<SSeperator>		seperatorList = new List<SSeperator>();
	private	ListSeperator[]			seperatorScripts = new ListSeperator[MAX_SEPERATORS];
	/// <summary>
	/// Number of group slots recorded by the last FilterCardList; layout and scrolling only look at
	/// that many separators.
	/// </summary>
	private	int						seperatorCount;
	/// <summary>
	/// Index in dataList of each recorded group's first entry; an empty group gets the same index
	/// as the group after it, so several slots can share one index.
	/// </summary>
	private	int[]					seperatorIndex = new int[MAX_SEPERATORS];
	private	bool					showSeperators;

	// Scroll
	private	int					fixedOffset = 10;

	// Data
	private	int					buttonsInUse;
	/// <summary>
	/// Entry records, reused across Reset calls and only ever grown; the first buttonsInUse are
	/// enabled, the rest disabled.
	/// </summary>
	private	List<SCardData>		dataList = new List<SCardData>();
    public ESortSet SortSet { get; private set; }
    public EEtcPictureBookItem listType { get; private set; }

    //=================================================================================
    // Card List Data
    private class SCardData
	{
		/// <summary>
		/// Pooled cell currently showing this entry, or null while it is out of view or no cell was
		/// free.
		/// </summary>
		public	PictureBookListItem			assignedButton;
		public	EEtcPictureBookItem			itemType;
		public	BookListItem				itemData;
		/// <summary>
		/// Grid position at zero scroll; scrolledTrans is the same point shifted up by the current
		/// scroll.
		/// </summary>
		public	Vector3						baseTrans;
		public	Vector3						scrolledTrans;
		public	bool						isVisible;
		public	bool						isEnabled;
		public	int							locColumn;
		public	int							locRow;
		public	float						height;
		public	RectTransform				maskRect;
		public	Rect						selfRect;

		/// <summary>
		/// Wanted selection state; OnScrollValueChanged copies it onto the assigned cell.
		/// </summary>
		public bool						selected;
		public void Reset()
		{
			selected = false;
			AssignButton(null);
		}

		/// <summary>
		/// Rebuilds selfRect from the mask's current rect with its height grown by twice the row
		/// height minus 50, so a 600-high mask with 110-high rows gives a 770-high test rect.
		/// </summary>
		public void SetHeight(float h, int col, int row)
		{
			locColumn = col;
			locRow = row;
			height = h;
			selfRect = maskRect.rect;
			selfRect.height += height * 2 - 50;
		}

		/// <summary>
		/// A disabled entry hides its cell and skips the rect test; an enabled one is visible
		/// exactly when scrolledTrans lies inside selfRect.
		/// </summary>
		public void UpdateVisible()
		{
			// If it is disabled we hide it
			if (!isEnabled)
			{
				if (isVisible)
				{
					isVisible = false;
					if (assignedButton != null)
							assignedButton.SetButtonActive(isVisible);
				}

				return;
			}

			// Update range according to the button's height
			SetHeight(height, locColumn, locRow);

			// Check if the button is inside mask
			bool outsideMask = !selfRect.Contains(scrolledTrans);
			if (outsideMask)	isVisible = false;
			else if(!outsideMask) isVisible = true;

			// Update button
			if (assignedButton != null)
					assignedButton.SetButtonActive(isVisible);
		}

		/// <summary>
		/// Shifts the base position up by baseY, so a scroll of 300 moves an entry at y -900 to
		/// -600. It then refreshes visibility and re-pushes position and content to any assigned
		/// cell.
		/// </summary>
		public void UpdateLocation(float baseY)
		{
			scrolledTrans.Set(baseTrans.x, baseTrans.y + baseY, baseTrans.z);
			UpdateVisible();
			AssignButton(assignedButton);
		}

		/// <summary>
		/// Null only detaches. With a cell, the cell gets the scrolled position and visibility. An
		/// open item then shows its card built from the item id, while a closed or cardless item
		/// shows the mask image. This runs on every scroll update, so cell content is refreshed
		/// each time.
		/// </summary>
		public void AssignButton(PictureBookListItem btn)
		{
			bool needsReset = (assignedButton != btn);
			assignedButton = btn;

			if (btn == null)
				return;

			assignedButton.SetTransform(scrolledTrans);
			assignedButton.SetButtonActive(isVisible);

			// Update content
			if (itemData == null) { return; }
            if (itemData.open)
            {
                CardDatabase cardDatabase = ResourceManager.CardDatabase;
                Machikoro.CardData cardData = cardDatabase.GetCardData(itemData.id);
                Machikoro.CardListItem listItem = new Machikoro.CardListItem((ulong)itemData.id, itemData.id, 1);
                if ((listItem == null) || (listItem.Card == null))
                {
                    assignedButton.SetMaskedItem();
                    return;
                }
                assignedButton.SetCardItem(listItem);
                assignedButton.SetCardButtonActive(true);
                assignedButton.SetSelectLabel(false);
                UpdateUsingButton();
            }
            else
            {
                assignedButton.SetMaskedItem();
            }
		}

		private void UpdateUsingButton()
		{
			if (assignedButton == null) { return; }
			assignedButton.SetUsingLabel(false);
		}
	}

	//=================================================================================
	// CONFIGURATION METHODS
	//

	public void Reset(BookListTable list, EEtcPictureBookItem type, ESortSet sortSet)
	{
		// Order matters: entries are rebuilt, then laid out, then the scroll range and bar size
		// are derived from the new layout, and the scroll returns to the top. A type outside the
		// three cases keeps the previous entries.
		lineup = list;
		listType = type;
		SortSet = sortSet;
        switch (type) 
        {
            case EEtcPictureBookItem.Building:
                FilterCardList(lineup.buildList);
                break;
            case EEtcPictureBookItem.Landmark:
                FilterCardList(lineup.landmarkList);
                break;
            case EEtcPictureBookItem.Chara:
                FilterCardList(lineup.avatarList);
                break;
        }
		Reposition();
		UpdateMaxScroll();
		CalcScrollBarWidthRate();
		SetScrollRate(0.0f);

		ResetSelectButton();
	}

	public void SetVisible(bool visible)
	{
		gameObject.SetActive(visible);
	}

	//=================================================================================
	// LIST METHODS
	//

	protected override void Awake () 
	{
		base.Awake();

		MaskComponent = GetComponent<Mask>();
		// One PictureBookListItem per pooled object; the pool size caps how many entries can hold
		// a cell at once.
		buttonScriptList = new PictureBookListItem[objectList.Length];
		for (int i = 0; i < buttonScriptList.Length; ++i) {
			buttonScriptList[i] = objectList[i].GetComponentInChildren<PictureBookListItem>();
		}

		// Create seperator list
		CreateSeperatorList();
	}

	protected override void Reposition()
	{
		// With no entries, no pooled cells or no columns, the previous layout is kept.
		if (dataList == null || dataList.Count <= 0 || objectList == null || objectList.Length <= 0) { return; }

		// validate colum 
		if( ColumNum <= 0 ) {
			return;
		}
		// --------
		RectTransform maskRect = GetComponent<RectTransform>();
		RectTransform buttonRect = objectList[0].GetComponent<RectTransform>();
		float buttonWidth = buttonRect.rect.width + HorizontalMargin;
		float buttonHeight = buttonRect.rect.height + VerticalMargin;
		// Get seperators' height and width
		RectTransform seperatorTrans = null;
		float seperatorWidth = 0;
		float seperatorHeight = 0;
		if (showSeperators) {
			// Separator size comes from the first separator, so all are taken to share it.
			seperatorTrans = seperatorList[0].script.GetComponent<RectTransform>();
			seperatorWidth = seperatorTrans.rect.width;
			seperatorHeight = seperatorTrans.rect.height;
		}

		// Variables
		int seperatorLoc = 0;
		// Only separators get this extra downward shift; item rows move by the accumulated
		// separator height instead.
		float containerOffset = 20; // For BlackShadow & Seperator MASKER
		float offsetOfSeperators = 0;
		float containerHeight = maskRect.rect.height;
		int	buttonLocColumn = 0, buttonLocRow = 0;
		float xLocation = 0, yLocation = 0;

		maxScroll = 0;
		float itemOffset_x = 8;

		// When i reaches the next recorded group start, that group's separator is handled first
		// and i is stepped back, so the same entry is laid out on the next pass. Groups sharing
		// one start index are handled one after another this way.
		for (int i=0; i < dataList.Count; i++)
		{
			// Disabled entries all come after the enabled ones, so nothing further is placed.
			if( dataList[i].isEnabled == false )
			{
				continue;
			}

			// If it's time to print a seperator
			if (seperatorLoc < seperatorCount && i == seperatorIndex[seperatorLoc])
			{
				// If seperators aren't active
				if (!showSeperators)
				{
					// Without separators a group still starts on a fresh row: a half-filled row is
					// closed first.
					if (buttonLocColumn != 0)
					{
						++buttonLocRow;
					}

					buttonLocColumn = 0;
					++seperatorLoc;
					--i;
				}
				// If it's sorted as SortSet.None we have to check if there's cards in the vector
				// We can do this checking if the its seperator is active
				else if (seperatorList[seperatorLoc].script.IsActvie())
				{
					if (buttonLocColumn != 0)
					{
						++buttonLocRow;
					}

					// Centres the separator in the mask, with the same 8 offset items get, at the
					// top of the next row below the separators already placed.
					xLocation = maskRect.rect.width/2 - seperatorTrans.rect.width/2 + 8;
					yLocation = VerticalMargin + buttonLocRow * buttonHeight + offsetOfSeperators - fixedOffset + containerOffset;
					seperatorList[seperatorLoc].script.BasePosition = new Vector3(xLocation, -yLocation, -buttonLocRow);
					seperatorList[seperatorLoc].trans.localPosition = seperatorList[seperatorLoc].script.BasePosition;
					// Every later row moves down by this separator's height.
					offsetOfSeperators += seperatorHeight;
					++seperatorLoc;
					buttonLocColumn = 0;
					--i;
				}
				else
				{
					// An inactive separator takes no space and does not break the row.
					++seperatorLoc;
					--i;
				}
			}
			else
			{
				// With ColumNum 4, a 110 row pitch, VerticalMargin 10 and no separators, entry 5
				// lands in column 1, row 1: y is 10 + 110 - 10 = 110, stored as -110, and z is
				// -(1*4 + 3) = -7.
				xLocation = HorizontalMargin + buttonLocColumn * buttonWidth + itemOffset_x;
				yLocation = VerticalMargin + buttonLocRow * buttonHeight + offsetOfSeperators - fixedOffset;
				dataList[i].baseTrans.Set(xLocation, -yLocation, -(buttonLocRow*ColumNum + (ColumNum-buttonLocColumn)));
				dataList[i].SetHeight(buttonHeight, buttonLocColumn, buttonLocRow);
				buttonLocColumn = (buttonLocColumn + 1) % ColumNum;
				if (buttonLocColumn == 0)
				{
					++buttonLocRow;
				}
			}
			// Recomputed after each step, so it ends up based on the last thing placed;
			// UpdateMaxScroll replaces it afterwards.
			maxScroll = yLocation + fixedOffset * 2 - (containerHeight - buttonHeight);
		}

		if (maxScroll <= 0) {
			maxScroll = 0;
		}

		// Update list
		OnScrollValueChanged(scrollBarComponent.value);
		reposition = false;
	}

	public override void UpdateMaxScroll()
	{
		if ((dataList.Count <= 0) || (objectList.Length <= 0)) { return; }

		if (buttonsInUse <= 0)
		{
			maxScroll = 0.0f;
			return;
		}

		RectTransform maskRect = GetComponent<RectTransform>();
		RectTransform buttonRect = objectList[0].GetComponent<RectTransform>();
		Vector3 pos = dataList[buttonsInUse-1].baseTrans;
		float buttonHeight = buttonRect.rect.height + VerticalMargin;
		float containerHeight = maskRect.rect.height;


		// Init maxScroll
		maxScroll = Mathf.Abs(pos.y) + buttonHeight - containerHeight + fixedOffset*2;
		if (maxScroll < 0) {
			maxScroll = 0;
		}
	}

	/// <summary>
	/// Estimates content height from the pool size, not the entry count: pool length minus one
	/// cells over ColumNum columns, plus seperatorCount - 1 rows and every separator's height. With
	/// 24 cells in 4 columns, 3 separators 40 high and 110 rows, that is 8 rows, 880 + 120 = 1000,
	/// so a 600 mask gives 0.6. It reads the first separator even when separators are hidden.
	/// </summary>
	public override void CalcScrollBarWidthRate()
	{
		// This algorithm assumes the button the MINIMUM height, because of the description
		float containerHeight = transRect.rect.height;
		float buttonHeight = objectRect.rect.height + VerticalMargin;
		int buttonCount = buttonScriptList != null ? buttonScriptList.Length - 1 : 0;

		int rowCount = buttonCount/ColumNum + seperatorCount-1;
		if (buttonCount % ColumNum > 0)	rowCount++;
		RectTransform seperatorTrans = null;
		seperatorTrans = seperatorList[0].script.GetComponent<RectTransform>();
		float totalHeight = buttonHeight*rowCount + seperatorTrans.rect.height*seperatorCount;

		float scrollWidthRate = containerHeight / totalHeight;
		float minHeigh = 0.025f;

		// The rate is kept between 0.025 and 1; 1 fills the track when nothing would scroll.
		if (buttonCount <= 0 || scrollWidthRate <= 0)	{ scrollWidthRate = 1.0f; }	// There are no buttons so we gotta deactivate the scrollbar
		else if (scrollWidthRate >= 1) { scrollWidthRate = 1.0f; }    // We can't have a scrollbar popping up if there are no buttons to scroll through
		else if (scrollWidthRate <= minHeigh) { scrollWidthRate = minHeigh; }

		SetScrollWidthRate(scrollWidthRate);
	}

	/// <summary>
	/// scroll is the bar value; 0.5 with a range of 740 shifts every entry up by 370.
	/// </summary>
	public override void OnScrollValueChanged(float scroll)
	{
		if (objectRect == null)	return;

		PlayScrollSound();

		// Refresh scrolling
		currentScroll = maxScroll * scroll;
		if (currentScroll <= 0) { currentScroll = 0; }

		// Cells are released by entries that left the view and then handed to entries that entered
		// it, so a cell can move between entries in one pass.
		List<PictureBookListItem> buttonsToFree = new List<PictureBookListItem>();
		List<int> dataToAssign = new List<int>();

		// Check if the data needs update
		for (int i=0; i < dataList.Count; ++i)
		{
			dataList[i].UpdateLocation(currentScroll);
			if (!dataList[i].isVisible && dataList[i].assignedButton != null)
			{
				buttonsToFree.Add(dataList[i].assignedButton);
				dataList[i].AssignButton(null);
			}
			else if (dataList[i].isVisible && dataList[i].assignedButton == null)
			{
				dataToAssign.Add(i);
			}

			if( dataList[i].assignedButton != null )
			{
				// Both tests mean the wanted state differs from the cell's, so the cell is only
				// touched on a change.
				if( ( dataList[i].selected == !dataList[i].assignedButton.IsSelected() ) ||
				    ( !dataList[i].selected == dataList[i].assignedButton.IsSelected() ) )
				{
					bool isViewSelectLabel = listType == EEtcPictureBookItem.Chara;
					dataList[i].assignedButton.SetSelected( dataList[i].selected, isViewSelectLabel);
				}
			}
		}

		// Assign data to free buttons
		for (int i=0; i < dataToAssign.Count; ++i)
		{
			int dataIndex = dataToAssign[i];
			// Freed cells are reused first; otherwise the first inactive pooled cell is taken. If
			// none is left, the entry waits without a cell until a later scroll.
			if (buttonsToFree.Count <= 0)
			{
				for (int j=0; j < buttonScriptList.Length; ++j)
				{
					if (!buttonScriptList[j].IsButtonActive())
					{
						dataList[dataIndex].AssignButton(buttonScriptList[j]);
						break;
					}
				}
			}
			else
			{
				dataList[dataIndex].AssignButton(buttonsToFree[0]);
				buttonsToFree.RemoveAt(0);
			}
		}

		// Update location of seperators
		if (showSeperators)
		{
			// Separators keep their layout position and move by the scroll as one block.
			Vector3 basePosition = new Vector3(0, currentScroll, 0);
			for (int i=0; i < seperatorCount; ++i)
			{
				seperatorList[i].trans.localPosition = seperatorList[i].script.BasePosition + basePosition;
			}
		}
	}

	protected override void Update()
	{
		base.Update();
	}

	protected override void Initialize()
	{
		base.Initialize();
	}

	// SELECT
	public void SetSelectCard(int id)
	{
		// Matches by the card shown on each entry's cell, so only entries holding a cell can be
		// marked; -1 clears all marks. Cells pick up the change on the next OnScrollValueChanged.
		for (int i=0; i < dataList.Count; i++)
		{
			dataList[i].selected = false;
			if (dataList[i].assignedButton == null) { continue; }
			CardViewModel cardData = dataList[i].assignedButton.GetCardData();
			if (cardData != null && cardData.CardInfo.Id == id )
			{
				dataList[i].selected = true;
			}
		}
	}

	// ハイレアぶっかくのさいにup
	public void ResetAllButtonState()
	{
		// Re-pushes position and content to each assigned cell; entries without a cell are
		// unaffected.
		for (int i=0; i < dataList.Count; i++)
		{
			dataList[i].AssignButton(dataList[i].assignedButton);
		}
	}
	//=================================================================================
	// PRIVATE METHODS
	//
	private void CreateSeperatorList()
	{
		// Creates every separator once under ListContainer with a left-middle pivot, so their x
		// refers to the left edge; start indices are set to -1 even without a prefab.
		for (int i=0; i < MAX_SEPERATORS; ++i)
		{
			if (SeperatorPrefab != null)
			{
				SSeperator newSeperator = new SSeperator();
				GameObject seperator = InstantiatePrefab(SeperatorPrefab, ListContainer, true);
				seperator.GetComponent<RectTransform>().pivot = new Vector2(0, 0.5f);
				newSeperator.script = seperator.GetComponent<ListSeperator>();
				newSeperator.trans = seperator.GetComponent<RectTransform>();
				seperatorList.Add(newSeperator);
			}
			seperatorIndex[i] = -1;
		}
	}

	/// <summary>
	/// Turns every separator off, then lets CardStatsSorter prepare them for the sort set;
	/// FilterCardList then turns on those for non-empty groups.
	/// </summary>
	private void SetupSeperators(SortSet sortSet)
	{
		// Initialize seperators
		for (int i=0; i < seperatorList.Count; i++)
		{
			seperatorList[i].script.SetActive(false);
		}

		// レアリティのセパレーターの位置固定
		ListSeperator[] seperators = new ListSeperator[seperatorList.Count];
		for( int i = 0 ; i < seperators.Length ; ++i )
		{
			seperators[i] = seperatorList[i].script;
		}

		// 色本一覧セパレーター移動
		CardStatsSorter.SetupSeperators(seperators,sortSet);
	}

	// Card List for display and deck manipulation
	private void FilterCardList(List<BookListItem> itemList)
	{
        // Groups come back in sort order; landmarks form one unsorted group.
        List<List<BookListItem>> itemSortList = CreateItemList(itemList, listType, SortSet);

        // Setup seperators
        SortSet sortSet = CardStatsSorter.GetSortSet(SortSet);
        showSeperators = (sortSet.Seperations != ESeperations.None);

        SetupSeperators(CardStatsSorter.GetSortSet(SortSet));

		// Create the array of "buttons in use" according to the data obtained with OnScrollValueChanged
		buttonsInUse = 0;
		seperatorCount = 0;
		for (int i=0; i < itemSortList.Count; ++i)
		{
			// An empty group always advances the slot, a non-empty one only when separators are
			// shown, so without separators the next group overwrites this slot.
			seperatorIndex[seperatorCount] = buttonsInUse;
			if (itemSortList[i].Count <= 0)
			{
				++seperatorCount;
			}
			else
			{
				if (showSeperators)
				{
					seperatorList[seperatorCount].script.SetActive(true);
					++seperatorCount;
				}

				for (int j=0; j < itemSortList[i].Count; ++j)
				{
					if (dataList.Count <= buttonsInUse)
					{
						dataList.Add(new SCardData());
					}
					dataList[buttonsInUse].itemType = listType;
					dataList[buttonsInUse].maskRect = MaskComponent.rectTransform;
					dataList[buttonsInUse].isEnabled = true;
					// This is a speed improvement due to the fact the buttonDataList is actually
					// smaller than the actual card list available. So if what we want to show is
					// just showing buttons than don't show them then this would a waste.
					// Is about showing cards inside the normal buttonScriptList dimensions.
					dataList[buttonsInUse].isVisible = (buttonsInUse < 24);
					dataList[buttonsInUse].itemData = itemSortList[i][j];
					// Detaches any cell the reused record held before cells are paired below.
					dataList[buttonsInUse].Reset();
					++buttonsInUse;
				}
			}
		}

		// Assign databases to buttons
		for (int i=0; i < buttonScriptList.Length; ++i)
		{
			// Entries and cells are paired by index; surplus cells are hidden.
			if (i < buttonsInUse)
			{
				dataList[i].AssignButton(buttonScriptList[i]);
                buttonScriptList[i].SetVisibleInfomation(sortSet.ViewInfo);
			}
			else
			{
				buttonScriptList[i].SetButtonActive(false);
			}
		}

		// Deactivates list buttons
		for(int i=buttonsInUse; i < dataList.Count; ++i)
		{
			// Records left over from a longer earlier list are switched off so layout and
			// scrolling skip them.
			dataList[i].isVisible = false;
			dataList[i].isEnabled = false;
		}

		reposition = true;
	}

	/// <summary>
	/// Index of the first entry whose cell reports selected, or -1; entries without a cell are
	/// never found.
	/// </summary>
	protected int GetSelectPictureIndex()
	{
		if( dataList == null )
		{
			return -1;
		}

		for( int i = 0 ; i < dataList.Count ; i++ )
		{
			if( dataList[i].assignedButton != null && dataList[i].assignedButton.IsSelected() )
			{
				return i;
			}
		}


		return -1;
	}

    private List<List<BookListItem>> CreateItemList(List<BookListItem> list, EEtcPictureBookItem type, ESortSet sortSetType)
    {
        if (type == EEtcPictureBookItem.Landmark)
        {
            return CreateItemListToNone(list, type);
        }

        // Wraps each card id in a temporary CardListItem so CardStatsSorter can group and order
        // them.
        List<CardListItem> dummyList = new List<CardListItem>();
        for (int i = 0; i < list.Count; ++i)
        {
            CardListItem item = new CardListItem(0, list[i].cardData.Id, 1);
            dummyList.Add(item);
        }
        List<List<CardListItem>> dummyItemSortList = CardStatsSorter.SortWithSet(dummyList, sortSetType);
        if (dummyItemSortList == null) { return null; }
        
        List<List<BookListItem>> itemSortList = new List<List<BookListItem>>();
        for (int i = 0; i < dummyItemSortList.Count; ++i)
        {
            List<BookListItem> workList = new List<BookListItem>();
            for (int j = 0; j < dummyItemSortList[i].Count; ++j)
            {
                // Maps each sorted card back by id, so every book item with that id is added for
                // each sorted entry.
                for (int k = 0; k < list.Count; ++k)
                {
                    if (list[k].id == dummyItemSortList[i][j].Card.Id)
                    {
                        workList.Add(list[k]);
                    }
                }
            }
            itemSortList.Add(workList);
        }

        return itemSortList;
    }

    /// <summary> セパレーターなしのアイテムのリストを作成 </summary>
    private List<List<BookListItem>> CreateItemListToNone(List<BookListItem> list, EEtcPictureBookItem type)
    {
        // The given list itself becomes the single group, without copying.
        List<List<BookListItem>> itemSortList = new List<List<BookListItem>>();
        itemSortList.Clear();
        itemSortList.Add(list);
        return itemSortList;
    }
} // CLASS PictureBookList
} // NAMESPACE UI
