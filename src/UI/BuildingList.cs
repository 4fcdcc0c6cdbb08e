/*
 * Shows a scrolling grid of card buttons and reuses a fixed pool of button objects across a longer
 * list of card entries. FilterCardList sorts the given cards into groups, builds one SCardData per
 * card in display order and records where each group starts. Reposition then lays those entries
 * out row by row, with optional separator headers, and computes maxScroll. On each scroll change,
 * and on a 0.1-second polling coroutine, OnScrollValueChanged shifts every entry, takes buttons
 * back from entries that left the visible area and gives them to entries that came into view.
 * Label, deck, mask, selection and tutorial states live on SCardData, so they are applied again
 * whenever a button is bound to a different entry.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using Machikoro;

namespace UI
{
    public class BuildingList : BasicList
    {
        /// <summary>
        /// Number of separator headers created up front, which is also the size of both separator
        /// arrays below.
        /// </summary>
        private const int MAX_SEPERATORS = 32;
        /// <summary>
        /// Button component of each pooled object, at the same index as objectList; its length is
        /// MaxIconsCreated.
        /// </summary>
        private BuildingListButtonRoot[] buttonList;
        public GameObject SeperatorPrefab;
        private bool showSeperators = false;

        private ListSeperator[] seperatorScript = new ListSeperator[MAX_SEPERATORS];
        /// <summary>
        /// Index in dataList where each sorted group starts, filled by FilterCardList and read by
        /// Reposition to know where a header goes; CreateList sets every slot to -1.
        /// </summary>
        private int[] seperatorIndex = new int[MAX_SEPERATORS];
        private int seperatorCount = 0;

        private bool zeroSeperators = false;
        private bool disableCantAwaken;
        /// <summary>
        /// Number of upcoming Update calls that will each force a layout pass.
        /// </summary>
        private int repositonReq = 0;

        /// <summary>
        /// Size of the button pool; only this many cards can have a button at the same time.
        /// </summary>
        public int MaxIconsCreated;
        /// <summary>
        /// Pixel amount subtracted from every computed y position; four times this value is added
        /// back as padding when maxScroll is computed.
        /// </summary>
        private int fixedOffset = 10;
    	private ESortSet sortSet = ESortSet.Dice;

        private SelectButtonGroup selectButtonGroup;

        private List<CardListItem> cardList;
        /// <summary>
        /// One entry per card slot, in display order. It grows when needed but never shrinks:
        /// entries past buttonsInUse are kept disabled so they can be used again.
        /// </summary>
        private List<SCardData> dataList = new List<SCardData>(200);

        /// <summary>
        /// Count of leading dataList entries that currently hold cards from the last filter.
        /// </summary>
        private int buttonsInUse = 0;

        /// <summary>
        /// Per-frame guard for OnScrollValueChanged; LateUpdate clears it, so visibility is worked
        /// out at most once per frame.
        /// </summary>
        private bool visibleChecked;
        private UnityEngine.UI.Mask maskComponent;

        /// <summary>
        /// Finds the select group through the first pooled button and subscribes
        /// SelectedButtonChanged to it once; later calls return early after the group is found.
        /// </summary>
        private void AttainSelectButtonGroup()
        {
            if (selectButtonGroup != null) return;
            if (buttonList != null && buttonList.Length > 0)
            {
                selectButtonGroup = buttonList[0].ButtonScript.GetButton().GetSelectButtonGroup();
                if (selectButtonGroup != null)
                    selectButtonGroup.onSelectChange.AddListener(SelectedButtonChanged);
            }
        }

        /// <summary>
        /// When the current sort set separates by awaken ability, the list is sorted again in place
        /// so the last group's invalid masks follow the new flag.
        /// </summary>
        public void SetDisableCantAwaken(bool set)
        {
            this.disableCantAwaken = set;
            var sortSet = CardStatsSorter.GetSortSet(this.sortSet);
            if (sortSet.Seperations == ESeperations.CanAwaken)
            {
                this.FilterCardList(true);
            }
        }

        /// <summary>
        /// Asks for a layout pass on each of the next count Update calls; for example 3 means the
        /// next three frames each set reposition.
        /// </summary>
        public void SetRepositoinReq(int count)
        {
            this.repositonReq = count;
        }

        /// <summary>
        /// Returns the cards of the in-use entries in their current display order, skipping entries
        /// that have no card.
        /// </summary>
        public List<CardViewModel> GetCardsInOrder()
        {
            var list = new List<CardViewModel>();
            for (int i = 0; i < buttonsInUse && i < dataList.Count; i++)
            {
                if (dataList[i].card != null)
                    list.Add(dataList[i].card);
            }
            return list;
        }

        // ---- Core functions
        protected override void Awake()  //Called when object is created in the scene, before initialization
        {
            
            // maskComponent also serves as the already-awake flag, so a second call through Setup
            // does nothing.
            if (maskComponent != null) return;
            base.Awake();
            maskComponent = GetComponent<UnityEngine.UI.Mask>();
            // Separators can only be shown when a prefab is assigned; ShowSeperator keeps the same
            // rule.
            showSeperators = SeperatorPrefab != null;
            CreateList();
        }

        /// <summary>
        /// Runs Awake on demand, so methods called before the engine has awakened this component
        /// still find the pool and mask in place.
        /// </summary>
        private void Setup()
        {
            if (maskComponent != null) return;
            Awake();
        }

        /// <summary>
        /// Only sizes the arrays; CreateList fills them with instantiated prefabs.
        /// </summary>
        protected override bool CreateObjectList()
        {
            objectList = new GameObject[MaxIconsCreated];
            buttonList = new BuildingListButtonRoot[objectList.Length];
            return true;
        }

        protected override void Update()  //Called once per frame - master code
        {
            // Spends one pending request per frame, so the base Update lays the list out again.
            if (repositonReq > 0)
            {
                repositonReq--;
                reposition = true;
            }
            base.Update();
        }

        /// <summary>
        /// Clears the per-frame guard so the next frame's scroll handling can run.
        /// </summary>
        public void LateUpdate()
        {
            visibleChecked = false;
        }
        
        protected override void Initialize()  //Called at start of scene, after Awake()
        {
            base.Initialize();
            reposition = true;
            // Starts with every entry disabled; entries take part in layout and visibility only
            // after EnableList(true).
            EnableList(false);
            isInitialized = true;
        }

        /// <summary>
        /// Replaces the cards and rebuilds the entries with the current sort set.
        /// </summary>
        public void SetCardList(List<CardListItem> list)
        {
            this.cardList = list;
            FilterCardList();
        }

        /// <summary>
        /// Replaces the cards and the sort set together, then rebuilds.
        /// </summary>
        public void SetCardList(List<CardListItem> list, ESortSet set)
        {
        	this.cardList = list;
    		this.sortSet = set;
            FilterCardList();
        }

        public List<CardListItem> GetCardList()
        {
            return cardList;
        }

    	/// <summary>
    	/// Without a separator prefab, separators stay off whatever is asked.
    	/// </summary>
    	public void ShowSeperator(bool set)
    	{
            Setup();
    		if (SeperatorPrefab == null)
    		{
    			showSeperators = false;
    			return;
    		}
    		showSeperators = set;
    	}

        /// <summary>
        /// Turning the state off clears every entry. Turning it on sets each entry from its own
        /// deck lookup for deckID.
        /// </summary>
        public void ShowInDeckState(bool set, int deckID)
        {
            for (int i = 0; i < dataList.Count; i++)
            {
                if (!set)
                    dataList[i].SetInDeckState(set);
                else
                    dataList[i].SetInDeckState(dataList[i].IsInDeck(deckID));
            }
        }

        /// <summary>
        /// Only the first entry whose card has a matching UniqueId is changed; the flag stays on
        /// the entry and reaches a button whenever one is bound.
        /// </summary>
        public void SetInDeckState(CardViewModel card, bool set)
        {
            for (int i = 0; i < dataList.Count; i++)
            {
                if (dataList[i].card == null) continue;
                if (dataList[i].card.UniqueId == card.UniqueId)
                {
                    dataList[i].SetInDeckState(set);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the stored in-deck flag of the first entry matching the card, or false when none
        /// matches.
        /// </summary>
        public bool IsInDeck(CardViewModel card)
        {
            for (int i = 0; i < dataList.Count; i++)
            {
                if (dataList[i].card == null) continue;
                if (dataList[i].card.UniqueId == card.UniqueId)
                {
                    return dataList[i].showInDeck;
                }
            }
            return false;
        }

        /// <summary>
        /// The same match-first-by-UniqueId pattern as SetInDeckState; a null card does nothing.
        /// </summary>
        public void ShowAddLabel(CardViewModel card, bool set)
        {
            if (card == null) return;
            for (int i = 0; i < dataList.Count; i++)
            {
                if (dataList[i].card == null) continue;
                if (dataList[i].card.UniqueId == card.UniqueId)
                {
                    dataList[i].ShowAddLabel(set);
                    break;
                }
            }
        }

        public void ShowRemoveLabel(CardViewModel card, bool set)
        {
            if (card == null) return;
            for (int i = 0; i < dataList.Count; i++)
            {
                if (dataList[i].card == null) continue;
                if (dataList[i].card.UniqueId == card.UniqueId)
                {
                    dataList[i].ShowRemoveLabel(set);
                    break;
                }
            }
        }

        /// <summary>
        /// Passes on to the entry, which suppresses the select label while its selected label is
        /// on.
        /// </summary>
        public void ShowSelectLabel(CardViewModel card, bool set)
        {
            if (card == null) return;
            for (int i = 0; i < dataList.Count; i++)
            {
                if (dataList[i].card == null) continue;
                if (dataList[i].card.UniqueId == card.UniqueId)
                {
                    dataList[i].ShowSelectLabel(set);
                    break;
                }
            }
        }

        public void ShowSelectedLabel(CardViewModel card, bool set)
        {
            if (card == null) return;
            for (int i = 0; i < dataList.Count; i++)
            {
                if (dataList[i].card == null) continue;
                if (dataList[i].card.UniqueId == card.UniqueId)
                {
                    dataList[i].ShowSelectedLabel(set);
                    break;
                }
            }
        }

        /// <summary>
        /// Acts directly on every pooled button, not on the entries, so the state is not kept when
        /// a button is rebound.
        /// </summary>
        public void ShowProtectLabel(bool set)
        {
            for (int i = 0; i < buttonList.Length; i++)
            {
                if (buttonList[i] == null) continue;
                buttonList[i].ShowProtectLabel(set);
            }
        }

        /// <summary>
        /// The mask state is stored on the first matching entry and reapplied whenever a button is
        /// bound to it.
        /// </summary>
        public void ShowInvalidMask(CardViewModel card, bool set)
        {
            for (int i = 0; i < dataList.Count; i++)
            {
                if (dataList[i] == null) continue;
                if (dataList[i].card.UniqueId == card.UniqueId)
                {
                    dataList[i].ShowInvalidMask(set);
                    break;
                }
            }
        }

        /// <summary>
        /// Highlights one card for a tutorial step. A null card only switches input off or on.
        /// Otherwise navigation is limited to the card's button, the entry shows its guide arrows,
        /// all other buttons get the opposite interactable state, and user input is blocked while
        /// set is true.
        /// </summary>
        public void ShowTutorialSelect(CardViewModel card, bool set)
        {
            if (card == null)
            {
                AllowInput = !set;
                return;
            }
            for (int i = 0; i < dataList.Count; i++)
            {
                if (dataList[i].card == null) continue;
                if (dataList[i].card.UniqueId == card.UniqueId)
                {
                    if (dataList[i].assignedButton != null)
                        ButtonBase.SetNavigationInteractablesOnly(set, dataList[i].assignedButton.ButtonScript.GetButton());
                    else
                        ButtonBase.SetNavigationInteractablesOnly(set, null);

                    // When the arrows have just been turned on, scrolls a quarter of the way
                    // toward the card. For example, baseTrans.y -900 and currentScroll 300 give
                    // change 900 and a scroll input of (0, 150).
                    if (dataList[i].SetTutorialSelect(set))
                    {
                        var change = (float)-dataList[i].baseTrans.y;
                        UpdateScrollInput(new Vector2(0, change - currentScroll) * 0.25f);
                    }

                    SetAllButtonsInteractable(!set);
                    if (dataList[i].assignedButton != null)
                    {
                        // The opposite value is assigned first, so the final assignment is always
                        // a change of value.
                        dataList[i].assignedButton.ButtonScript.GetButton().interactable = !set;
                        dataList[i].assignedButton.ButtonScript.GetButton().interactable = set;
                    }

                    AllowInput = !set;
                    break;
                }
            }
            AllowInput = !set;
        }

        /// <summary>
        /// Makes every pooled button interactable again once the tutorial ends.
        /// </summary>
        public void EndTutorial()
        {
            SetAllButtonsInteractable(true);
        }

        public void SetAllButtonsInteractable(bool set)
        {
            for (int i = 0; i < buttonList.Length; i++)
            {
                // Assigns the opposite value first, so the final assignment always changes the
                // value.
                buttonList[i].ButtonScript.GetButton().interactable = !set;
                buttonList[i].ButtonScript.GetButton().interactable = set;
            }
        }

        /// <summary>
        /// Binding an entry again to the button it already has pushes its card data and flags onto
        /// that button once more.
        /// </summary>
        public void UpdateCardInfo(ulong cardUniqueCardId)
        {
            for (int i = 0; i < dataList.Count; i++)
            {
                if (dataList[i].card == null) continue;
                if (dataList[i].card.UniqueId == cardUniqueCardId)
                {
                    dataList[i].AssignButton(dataList[i].assignedButton);
                    break;
                }
            }
        }

        /// <summary>
        /// Acts on the pooled buttons directly and skips slots that are empty.
        /// </summary>
        public void ShowNewIcon(bool set)
        {
            if (buttonList == null) return;
            for (int i = 0; i < buttonList.Length; i++)
            {
                if (buttonList[i] == null) continue;
                buttonList[i].ShowNewIcon(set);
            }
        }

        /// <summary>
        /// Sizes the scroll bar handle as the visible height divided by the content height, clamped
        /// between 0.025 and 1, and hides the bar when everything fits.
        /// </summary>
        public override void CalcScrollBarWidthRate()
        {
            Setup();
            var bounds = objectList[0].GetComponent<RectTransform>();
            var height = bounds.rect.height + VerticalMargin;

            // Counts active separator headers; their heights are added to the content height.
            int deputySeperator = 0;
            if (showSeperators)  //Count seperators 
            {
                for (int i = 0; i < seperatorScript.Length; i++)
                {
                    if (seperatorScript[i].IsActvie())
                        deputySeperator++;
                }
            }

            var visibleArea = this.transRect.rect.height;

            // Counts rows from Count - 1 entries plus one row per separator, minus one, and adds a
            // row for a partly filled last row. For example, 10 entries, 3 columns and 2
            // separators give listed 9, rows 3 + 2 - 1 = 4.
            int listed = this.dataList != null ? this.dataList.Count-1 : 0;
            int rows = listed / ColumNum + deputySeperator-1;

            if (listed % ColumNum > 0)
                rows++;

            float seperatorHeight = 0f;
            if (showSeperators)
            {
                RectTransform seperateRise = null;
                seperateRise = seperatorScript[0].GetComponent<RectTransform>();
                seperatorHeight = seperateRise.rect.height;
            }
            // For example, a visible area of 600 over content of 2400 gives a handle size of 0.25.
            var deputyHeight = height * rows + seperatorHeight * deputySeperator;

            var width = (float) visibleArea / deputyHeight;
            var min = 0.025f;
            

            // An empty list or a non-positive ratio is treated as fully visible, so the bar is
            // hidden.
            if (listed <= 0 || width <= 0)
            {
                width = 1;
            }
            else if (width >= 1f)
            {
                width = 1f;
            }
            else if (width <= min)
            {
                width = min;
            }

            if (scrollBarComponent == null) return;

            if (width >= 1f)
            {
                if (ListScrollBar != null)
                    ListScrollBar.gameObject.SetActive(false);
            }
            else
            {
                scrollBarComponent.size = width;
                if (ListScrollBar != null)
                    ListScrollBar.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Gives every enabled entry a base position and places the active separators, then
        /// computes maxScroll, applies the current scroll, restores the selected button in the
        /// select group and resizes the scroll bar.
        /// </summary>
        protected override void Reposition()
        {
            Setup();
            if (dataList == null || dataList.Count <= 0 || objectList == null || objectList.Length <= 0) return;
            var columns = ColumNum;

            // A column count of zero or less would make the row and column arithmetic below
            // meaningless, so the layout is skipped.
            if (columns <= 0) return;

            var listBounds = this.GetComponent<RectTransform>();
            var bounds = objectList[0].GetComponent<RectTransform>();

            var width = bounds.rect.width + HorizontalMargin;
            var height = bounds.rect.height + VerticalMargin;

            RectTransform seperateRise = null;
            float seperateWidth = 0f;
            float seperateHeight = 0f;
            if (showSeperators)
            {
                seperateRise = seperatorScript[0].GetComponent<RectTransform>();
                seperateWidth = seperateRise.rect.width;
                seperateHeight = seperateRise.rect.height;
            }

            var seperatorincement = 0;

            float seperatorBonus = 0;
            float visibleArea = listBounds.rect.height;
            var localColumn = 0;
            var rowNum = 0;
            float xPos = 0f;
            float yPos = 0f;
            maxScroll = 0f;
            for (int i = 0; i < dataList.Count; i++)
            {
                // Disabled entries take no slot, so they leave no gap in the grid.
                if (dataList[i].isEnabled == false) continue;

                // When the entry is the first of a group, the header is handled first. Then i--
                // makes the same entry be visited again with the next separator slot. Empty groups
                // that share a start index are used up one after another this way.
                if (seperatorincement < seperatorCount && i == seperatorIndex[seperatorincement])
                {
                    if (!showSeperators)
                    {
                        // With headers hidden, each group still starts on a new row, without any
                        // extra height.
                        if (localColumn != 0) rowNum++;
                        localColumn = 0;
                        seperatorincement++;
                        i--;
                    }
                    else if (seperatorScript[seperatorincement].IsActvie())
                    {

                        // A part-filled row is closed so the header sits on a fresh row. The
                        // header's height then pushes down every later row through seperatorBonus.
                        if (localColumn != 0) rowNum++;

                        seperateRise = seperatorScript[seperatorincement].GetComponent<RectTransform>();

                        xPos = HorizontalMargin / 2;
                        yPos = VerticalMargin + rowNum * height + seperatorBonus - fixedOffset;
                        seperatorScript[seperatorincement].BasePosition = new Vector3(xPos, -yPos, -rowNum);
                        seperateRise.localPosition = seperatorScript[seperatorincement].BasePosition;

                        seperatorBonus += seperateHeight;
                        seperatorincement++;
                        localColumn = 0;
                        i--;
                    }
                    else
                    {
                        // An inactive header, such as one for an empty group, takes no space.
                        seperatorincement++;
                        i--;
                    }
                }
                else
                {
                    xPos = HorizontalMargin + localColumn * width;
                    yPos = VerticalMargin + rowNum * height + seperatorBonus - fixedOffset;
                    // Cards are placed left to right, wrapping every ColumNum columns. z is -(row
                    // * ColumNum + ColumNum - column), so with 3 columns, row 1 gives -6 for
                    // column 0 and -4 for column 2.
                    dataList[i].baseTrans = new Vector3(xPos, (-yPos), -(rowNum * ColumNum + (ColumNum - localColumn)));
                    dataList[i].SetHeight(height, localColumn, rowNum);
                    

                    localColumn = (localColumn + 1) % (ColumNum);
                    if (localColumn == 0) rowNum++;
                }

                // Updated after every step, so the last entry or header sets the final value: its
                // y plus 40 padding, minus the visible height less one row.
                maxScroll = yPos + fixedOffset * 4 - (visibleArea - height);
            }

            if (maxScroll <= 0)
            {
                maxScroll = 0f;
            }

            // Puts the scroll handling at the start of the new layout, then clears the layout
            // request.
            OnScrollValueChanged(scrollBarComponent.value);
            reposition = false;

            AttainSelectButtonGroup();
            if (selectButtonGroup != null)
            {
                for (int i = 0; i < dataList.Count; i++)
                {
                    if (dataList[i].assignedButton == null) continue;
                    // Only the first entry marked selected that has a button is pushed to the
                    // group, and only when the group is not already on that button.
                    if (dataList[i].btnIsSelected)
                    {
                        if (selectButtonGroup.GetSelectedButton() != dataList[i].assignedButton.ButtonScript)
                            selectButtonGroup.UpdateSelected(dataList[i].assignedButton.ButtonScript.Button, false);
                        break;
                    }
                }
            }

            CalcScrollBarWidthRate();
        }

        /// <summary>
        /// Clears the group's selection. The btnIsSelected flags on the entries are left unchanged.
        /// </summary>
        public void UnselectButton()
        {
            AttainSelectButtonGroup();
            if (selectButtonGroup != null)
                selectButtonGroup.UpdateSelected(null, false);
        }

        /// <summary>
        /// First tries an entry that has a button and selects it through the group. If none matches
        /// and all is true, only the flags are set: matching entries are marked, all others are
        /// cleared, and the group's selection is dropped when an entry that was selected loses the
        /// mark. Returns whether a match was found.
        /// </summary>
        public bool SetSelectedButton(CardViewModel card, bool all)
        {
            AttainSelectButtonGroup();

            bool found = false;

            for (int i = 0; i < dataList.Count; i++)
            {
                if (dataList[i].assignedButton != null && dataList[i].card.UniqueId == card.UniqueId)
                {
                    selectButtonGroup.UpdateSelected(dataList[i].assignedButton.ButtonScript.GetButton(), false);
                    dataList[i].btnIsSelected = true;
                    return true;
                }
            }
            if (all)
            {
                for (int i = 0; i < dataList.Count; i++)
                {
                    if (dataList[i].card.UniqueId == card.UniqueId)
                    {
                        dataList[i].btnIsSelected = true;
                        found = true;
                        continue;
                    }
                    else
                    {
                        if (dataList[i].btnIsSelected)
                            selectButtonGroup.UpdateSelected(null, false);       
                        dataList[i].btnIsSelected = false; 
                    }
                }
            }
            return found;
        }
        
    	/// <summary>
    	/// Matches by reference, not by UniqueId, and only searches the in-use entries; it returns
    	/// null when the card has no bound button.
    	/// </summary>
    	public BuildingListButtonRoot GetBuildingButton(CardViewModel data)
    	{
    		if (data == null) return null;
    		for (int i = 0; i < buttonsInUse; i++)
            {
                if (dataList[i].card == data) 
                    return dataList[i].assignedButton;
            }
            return null;
    	}

        /// <summary>
        /// Polls the scroll position every 0.1 seconds, so visibility and button binding catch up
        /// even without a scroll event; the per-frame guard still limits real work.
        /// </summary>
        public IEnumerator VisibleCheckRoutine()
        {
            while (true)
            {
                if (scrollBarComponent != null)
                    OnScrollValueChanged(scrollBarComponent.value);

                yield return new WaitForSeconds(0.1f);
            }
        }

        public void OnEnable()
        {
            // Started by name, which lets it be stopped by the same name.
            StartCoroutine("VisibleCheckRoutine");
        }

        /// <summary>
        /// Moves each entry by the scroll offset, then binds buttons again. Buttons from entries
        /// that left view go first to entries that came into view. Only after those run out is the
        /// pool searched for an inactive button. An entry stays without a button when none is free.
        /// </summary>
        public override void OnScrollValueChanged(float scroll)
        {
            Setup();
            if (visibleChecked || dataList.Count <= 0 || float.IsNaN(scroll)) return;

            visibleChecked = true;


            //Active
            currentScroll = maxScroll * scroll;

            if (currentScroll <= 0)
                currentScroll = 0;

            // Buttons released in this pass, reused before the pool is searched.
            var unusedButtons = new List<BuildingListButtonRoot>();
            var unassgnedList = new List<int>();

            for (int i = 0; i < dataList.Count; i++)
            {
                dataList[i].UpdateLocation(currentScroll);
                if (!dataList[i].isVisible && dataList[i].assignedButton != null)
                {
                    unusedButtons.Add(dataList[i].assignedButton);
                    dataList[i].AssignButton(null);
                }
                else if (dataList[i].isEnabled && dataList[i].isVisible && dataList[i].assignedButton == null)
                {
                    unassgnedList.Add(i);
                }
            }

            for (int i = 0; i < unassgnedList.Count; i++)
            {
                int itemIndex = unassgnedList[i];
                // No released buttons are left, so the first inactive pooled button is taken.
                if (unusedButtons.Count <= 0)
                {
                    for (int j = 0; j < buttonList.Length; j++)
                    {
                        if (buttonList[j].IsButtonActive() == false)
                        {
                            dataList[itemIndex].AssignButton(buttonList[j]);
                            break;
                        }
                    }
                }
                else
                {
                    dataList[itemIndex].AssignButton(unusedButtons[0]);
                    unusedButtons.RemoveAt(0);
                }
            }

            if (showSeperators)
            {
                // Headers are not pooled; each is placed at its base position plus the scroll
                // offset.
                Vector3 seperatorChange = new Vector3(0, currentScroll, 0);
                for (int i = 0; i < seperatorCount; i++)
                {
                    RectTransform seperateRise = seperatorScript[i].GetComponent<RectTransform>();
                    seperateRise.localPosition = seperatorScript[i].BasePosition + seperatorChange;
                }
            }
        }

        /// <summary>
        /// Computes maxScroll from the last in-use entry's base position: its depth plus one row
        /// plus 40 padding, minus the visible height, and never below 0.
        /// </summary>
        public override void UpdateMaxScroll()
        {
            if (dataList.Count <= 0 || objectList.Length <= 0) return;
            if (buttonsInUse <= 0)
            {
                maxScroll = 0;
                return;
            }

            var listBounds = GetComponent<RectTransform>();
            var bounds = objectList[0].GetComponent<RectTransform>();

            Vector3 locRow = dataList[buttonsInUse - 1].baseTrans;
            var height = bounds.rect.height + VerticalMargin;
            
            var visibleArea = listBounds.rect.height;

            maxScroll = Mathf.Abs(locRow.y);
            maxScroll += height;
            maxScroll -= visibleArea;
            maxScroll += fixedOffset*4;
            

            if (maxScroll < 0) maxScroll = 0;
        }

        /// <summary>
        /// A set equal to the current one does nothing. Otherwise the existing entries are
        /// reordered in place rather than rebuilt.
        /// </summary>
        public void SetBuildingVisibleInfo(ESortSet set)
        {
            if (this.sortSet == set) return;
    		this.sortSet = set;
            FilterCardList(true);
        }

        /// <summary>
        /// Builds the display order from cardList. With sortOnly, existing entries are moved to
        /// their new positions and keep their flags. Otherwise each slot is refilled and reset.
        /// Also sets which headers are active and where each group starts, marks the last group's
        /// invalid masks for the evolve and awaken separations, binds pooled buttons in order and
        /// requests a new layout.
        /// </summary>
        private void FilterCardList(bool sortOnly = false)
        {
            Setup();
            var sortedList = CardStatsSorter.SortWithSet(this.cardList, this.sortSet);
            
            var sortSet = CardStatsSorter.GetSortSet(this.sortSet);
            zeroSeperators = sortSet.Seperations == ESeperations.None;

            if (showSeperators) //So far, if There are no seperation, there doesn't need to be a subheader.
                CardStatsSorter.SetupSeperators(seperatorScript, sortSet);
            else
            {
                // i never changes, so group 1 is appended to group 0 and removed again and again
                // until only one group remains; without headers the list is one run.
                for (int i = 1; i < sortedList.Count; i--, i++)
                {
                    sortedList[0].AddRange(sortedList[i]);
                    sortedList.RemoveAt(i);
                }
            }

            buttonsInUse = 0;

            seperatorCount = 0;
            for (int evolution = 0; evolution < sortedList.Count; evolution++)
            {
                // A header is active only when headers are shown, the sort set has separations,
                // and its group has cards.
                if (SeperatorPrefab != null)
                    seperatorScript[seperatorCount].SetActive(showSeperators && !zeroSeperators && sortedList[evolution].Count > 0);

                seperatorIndex[seperatorCount++] = buttonsInUse;

                for (int cardIndex = 0; cardIndex < sortedList[evolution].Count; cardIndex++)
                {
                    if (sortOnly)
                    {
                        for (int j = 0; j < dataList.Count; j++)
                        {
                            if (dataList[j].card == null) continue;
                            if (dataList[j].card.UniqueId == sortedList[evolution][cardIndex].Card.UniqueId)
                            {
                                var storage = dataList[j];
                                dataList.RemoveAt(j);
                                // Only the first 24 positions start out visible; UpdateVisible
                                // corrects this after layout.
                                storage.isVisible = (buttonsInUse < 24);
                                dataList.Insert(buttonsInUse, storage);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // dataList only grows. Its existing entries are reused, and a new one is
                        // added only when the card count is larger than any count so far.
                        if (dataList.Count <= buttonsInUse)
                            dataList.Add(new SCardData());

                        dataList[buttonsInUse].parent = this;
                        dataList[buttonsInUse].maskRect = maskComponent.rectTransform;
                        dataList[buttonsInUse].isEnabled = true;
                        dataList[buttonsInUse].isVisible = (buttonsInUse < 24);
                        dataList[buttonsInUse].cardListItem = sortedList[evolution][cardIndex];
                        dataList[buttonsInUse].Reset();
                    }
                    switch (sortSet.Seperations)
                    {
                        case ESeperations.CanEvolve:
                            // The last group holds the cards that fail the separation test. For
                            // evolve it is always masked; for awaken it follows disableCantAwaken.
                            if (evolution == sortedList.Count - 1)
                                dataList[buttonsInUse].ShowInvalidMask(true);
                            break;
                        case ESeperations.CanAwaken:
                            if (evolution == sortedList.Count - 1)
                                dataList[buttonsInUse].ShowInvalidMask(disableCantAwaken);
                            break;
                    }
                    buttonsInUse++;
                }
            }

            // The first buttonsInUse buttons are bound in order. Any remaining pool buttons are
            // deactivated. Entries beyond the pool size get a button later through scrolling.
            for (int j = 0; j < buttonList.Length; j++)
            {
                if (j < buttonsInUse)
                {
                    buttonList[j].SetVisibleInfomation(sortSet.ViewInfo);
                    dataList[j].AssignButton(buttonList[j]);
                }
                else
                    buttonList[j].SetButtonActive(false);
            }

            // Headers past the groups used are switched off.
            if (SeperatorPrefab != null)
            {
                for (int i = seperatorCount; i < MAX_SEPERATORS; i++)
                    seperatorScript[i].SetActive(false);
            }

            // Leftover entries from an earlier, longer list are cleared and excluded from layout.
            for (int i = buttonsInUse; i < dataList.Count; i++)
            {
                dataList[i].Reset();
                dataList[i].isEnabled = false;
                dataList[i].isVisible = false;
            }

            reposition = true;

        }

        /// <summary>
        /// Puts the scroll at the top.
        /// </summary>
        public void ResetScroll()
        {
            SetScrollRate(0f);
        }

        /// <summary>
        /// Only the entries that hold cards can be enabled; the rest always stay disabled.
        /// </summary>
        public void EnableList(bool set)
        {
            for (int i = 0; i < dataList.Count; i++)
            {
                if (set && i < buttonsInUse)
                    dataList[i].isEnabled = set;
                else
                    dataList[i].isEnabled = false;
            }
        }

        /// <summary>
        /// Creates all separator headers, if a prefab exists, and one pooled object per slot, all
        /// under the list container; every separator index starts at -1.
        /// </summary>
        private void CreateList()
        {
            for (int i = 0; i < seperatorScript.Length; i++)
            {
                if (SeperatorPrefab != null)
                {
                    var go = InstantiatePrefab(SeperatorPrefab, ListContainer);
                    seperatorScript[i] = go.GetComponent<ListSeperator>();
                }
                seperatorIndex[i] = -1;
            }

            for (int i = 0; i < objectList.Length; i++)
            {
                objectList[i] = InstantiatePrefab(ObjectPrefab, ListContainer);
                buttonList[i] = objectList[i].GetComponentInChildren<BuildingListButtonRoot>();
            }
            
        }

        /// <summary>
        /// Called when the select group changes. A selected card that is new has its new flag
        /// cleared. Then every entry's selected flag is worked out again: landmarks match by Id, so
        /// every copy is marked, while other types match by UniqueId. A null button leaves all
        /// flags cleared.
        /// </summary>
        public void SelectedButtonChanged(ButtonBase button, ButtonBase prevButton)
        {
            BuildingListButton bBtn = null;
            if (button != null)
                bBtn = button.GetComponent<BuildingListButton>();

            CardViewModel cvm = null;
            if (bBtn != null)
            {
                cvm = bBtn.GetCard();

                if (bBtn.GetParent().ShowsNewIcon)
                {
                    if (cvm.IsNew)
                    {
                        cvm.IsNew = false;
                        cvm.NewRemoved = true;
                    }
                    bBtn.GetParent().ShowNewIcon(true);
                }
            }
            
            for (int i = 0; i < dataList.Count; i++)
            {        
                dataList[i].btnIsSelected = false;
                if (bBtn == null) continue;
                if (cvm != null && dataList[i].card != null)
                {
                    switch (cvm.Type)
                    {
                        case CardType.Landmark:
                            if (cvm.Id == dataList[i].card.Id)
                                dataList[i].btnIsSelected = true;
                            continue;
                        default:
                            if (dataList[i].card.UniqueId == cvm.UniqueId)
                                dataList[i].btnIsSelected = true;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Acts on every pooled button; empty slots are skipped.
        /// </summary>
        public void ChangeButtonType(EButtonType buttonType)
        {
            if (buttonList == null) return;
            for (int i = 0; i < buttonList.Length; i++)
            {
                if (buttonList[i] == null) continue;
                buttonList[i].SetButtonType(buttonType);
            }
        }

        /// <summary>
        /// A card slot in the list. It holds the layout position, the flags to show, and the pooled
        /// button bound to it, if any, so any button bound later shows the same state.
        /// </summary>
        private class SCardData
        {
            /// <summary>
            /// Position from layout without scroll; scrolledTrans adds the current scroll offset.
            /// </summary>
            public Vector3 baseTrans;
            public Vector3 scrolledTrans;

            public int locColumn;
            public int locRow;
            public float height;

            public CardListItem cardListItem;

            public bool isVisible;
            public bool isEnabled;
            public bool showInDeck;
            public bool showAddLabel;
            public bool showRemoveLabel;
            public bool showSelectLabel;
            public bool showSelectedLabel;
            public bool showInvalidMask;
            public bool btnIsSelected;

            public BuildingList parent;
            public RectTransform maskRect;
            public Rect selfRect;

            public BuildingListButtonRoot assignedButton;

            public bool showTutorialSelect;
            /// <summary>
            /// Shared by every entry: only one set of tutorial arrows exists, created on first use.
            /// </summary>
            private static GameObject NavObjectLeft;
            private static GameObject NavObjectRight;

            /// <summary>
            /// Clears all display flags and selection, releases the button and turns tutorial
            /// arrows off; the card item itself is kept.
            /// </summary>
            public void Reset()
            {
                SetInDeckState(false);
                ShowAddLabel(false);
                ShowRemoveLabel(false);
                ShowSelectLabel(false);
                ShowSelectedLabel(false);
                ShowInvalidMask(false);
                btnIsSelected = false;

                AssignButton(null);
                SetTutorialSelect(false);
            }

            public CardViewModel card
            {
                get
                {
                    return cardListItem != null ? cardListItem.Card : null;
                }
            }

            /// <summary>
            /// Stores the grid cell and row height, and makes the visibility test rect the mask
            /// rect with its height enlarged by two row heights.
            /// </summary>
            public void SetHeight(float h, int col, int row)
            {
                locColumn = col;
                locRow = row;
                this.height = h;
                this.selfRect = maskRect.rect;
                this.selfRect.height += (height * 2);
            }

            /// <summary>
            /// Applies the scroll, checks visibility again, and pushes the new position to the
            /// bound button, if any.
            /// </summary>
            public void UpdateLocation(float baseY)
            {
                this.scrolledTrans.Set(baseTrans.x, baseTrans.y + baseY, baseTrans.z);
                UpdateVisible();
                AssignButton(this.assignedButton);
            }

            /// <summary>
            /// Disabled entries keep their last state. The test rect is taken again each time, and
            /// the button is only switched when visibility actually changes.
            /// </summary>
            public void UpdateVisible()
            {
                if (!isEnabled) return;
                this.SetHeight(this.height, locColumn, locRow);
                
                var changedVisible = !selfRect.Contains(scrolledTrans);

                if (isVisible && changedVisible)
                {
                    isVisible = false;
                    if (assignedButton != null)
                        assignedButton.SetButtonActive(isVisible);
                }
                else if (!isVisible && !changedVisible)
                {
                    isVisible = true;
                    if (assignedButton != null)
                        assignedButton.SetButtonActive(isVisible);
                }
            }

            /// <summary>
            /// Binds btn, or releases the binding when btn is null, then pushes position,
            /// visibility, card item, every stored flag and the selection to the button. change and
            /// hasInteractable are read before anything is modified, so they reflect the earlier
            /// binding and the button's earlier active state.
            /// </summary>
            public void AssignButton(BuildingListButtonRoot btn)
            {
                var change = assignedButton != btn;
                this.assignedButton = btn;
                if (btn == null) return;

                this.assignedButton.SetTransform(scrolledTrans);

                bool hasInteractable = this.assignedButton.IsActive();

                this.assignedButton.SetButtonActive(isVisible);
                if (cardListItem != null)
                    assignedButton.SetCardListItem(cardListItem);

                // The tutorial interactable state is set again only while a guide arrow is showing
                // and this entry is visible.
                if (NavObjectRight != null && isVisible)
                {
                    if (NavObjectRight.activeSelf || NavObjectLeft.activeSelf)
                    {
                        var changeInteractable = assignedButton.ButtonScript.GetButton();
                        if (change || changeInteractable.interactable != showTutorialSelect)
                        {
                            assignedButton.ButtonScript.GetButton().interactable = !showTutorialSelect;
                            assignedButton.ButtonScript.GetButton().interactable = showTutorialSelect;
                        }
                    }
                }

                this.SetInDeckState(showInDeck);
                this.ShowAddLabel(showAddLabel);
                this.ShowRemoveLabel(showRemoveLabel);
                this.ShowSelectedLabel(showSelectedLabel);
                this.ShowSelectLabel(this.showSelectLabel);
                this.ShowInvalidMask(showInvalidMask);
                this.SetTutorialSelect(showTutorialSelect);
                // Selection is pushed when it differs, or when the button was inactive before this
                // call.
                if (this.assignedButton.IsSelected() != this.btnIsSelected || !hasInteractable)
                {
                    this.assignedButton.SetSelected(this.btnIsSelected, false);

                }
            }

            public void SetInDeckState(bool set)
            {
                showInDeck = set;
                if (assignedButton != null)
                    assignedButton.SetInDeckState(set);
            }

            public void ShowAddLabel(bool set)
            {
                showAddLabel = set;
                if (assignedButton != null)
                    assignedButton.ShowAddLabel(this.showAddLabel);
            }

            public void ShowRemoveLabel(bool set)
            {
                showRemoveLabel = set;
                if (assignedButton != null)
                    assignedButton.ShowRemoveLabel(this.showRemoveLabel);
            }

            /// <summary>
            /// The select label is forced off while the selected label is on.
            /// </summary>
            public void ShowSelectLabel(bool set)
            {
                if (showSelectedLabel) set = false;
                showSelectLabel = set;
                if (assignedButton != null)
                    assignedButton.ShowSelectLabel(this.showSelectLabel);
            }

            /// <summary>
            /// Updates the select label again after the change. Because showSelectLabel was forced
            /// false while selected, clearing selected does not bring the select label back until
            /// it is set again.
            /// </summary>
            public void ShowSelectedLabel(bool set)
            {
                showSelectedLabel = set;
                ShowSelectLabel(showSelectLabel);
                if (assignedButton != null)
                    assignedButton.ShowSelectedLabel(this.showSelectedLabel);
            }

            public void ShowInvalidMask(bool set)
            {
                showInvalidMask = set;
                if (assignedButton != null)
                    assignedButton.ShowInvalidMask(this.showInvalidMask);
            }

            /// <summary>
            /// Returns true only when the arrows go from hidden to shown. Creating them is done
            /// lazily, when set is true, under the parent list. Turning the state off hides both
            /// arrows. While it is on, they are placed beside the card again on each call, so they
            /// follow scrolling through AssignButton.
            /// </summary>
            public bool SetTutorialSelect(bool set)
            {
                bool val = false;
                if (set)
                {
                    if (NavObjectRight == null)
                    {
                        var navRight = ResourceManager.GetNavigationPrefab(ButtonBase.NavigationPrefabNames[0]);
                        NavObjectRight = InstantiatePrefab(navRight, parent.gameObject, false);
                        NavObjectRight.gameObject.SetActive(false);
                    }
                    if (NavObjectLeft == null)
                    {
                        var navLeft = ResourceManager.GetNavigationPrefab(ButtonBase.NavigationPrefabNames[1]);
                        NavObjectLeft = InstantiatePrefab(navLeft, parent.gameObject, false);
                        NavObjectLeft.gameObject.SetActive(false);
                    }
                }
                // Without arrows, as when set has never been true, nothing more can be done.
                if (NavObjectLeft == null || NavObjectRight == null) return val;

                if (!showTutorialSelect && set)
                {
                    // Cards in the left half point with the right arrow. Four columns give the
                    // right arrow for columns 0 and 1, and three columns give it only for column
                    // 0.
                    bool right = locColumn < (parent.ColumNum / 2);
                    NavObjectRight.SetActive(right);
                    NavObjectLeft.SetActive(!right);
                    val = true;
                }
                else if (showTutorialSelect && !set)
                {
                    NavObjectRight.SetActive(false);
                    NavObjectLeft.SetActive(false);
                    showTutorialSelect = set;
                    return val;
                }
                showTutorialSelect = set;
                if (showTutorialSelect)
                {
                    // Each canvas's overrideSorting is switched on and then off again.
                    var canvas = NavObjectRight.GetComponent<Canvas>();
                    canvas.overrideSorting = true;
                    canvas.overrideSorting = false;

                    canvas = NavObjectLeft.GetComponent<Canvas>();
                    canvas.overrideSorting = true;
                    canvas.overrideSorting = false;

                    NavObjectRight.transform.localPosition = scrolledTrans + new Vector3(175f, -60f, 0f);
                    NavObjectLeft.transform.localPosition = scrolledTrans + new Vector3(-35f, -60f, 0f);
                }

                return val;
            }

            /// <summary>
            /// An entry without a card item counts as purchasable.
            /// </summary>
            public bool IsUnPurchasable()
            {
                if (cardListItem == null) return false;
                return cardListItem.UnPurchasable;
            }

            /// <summary>
            /// An entry without a card is never in a deck; otherwise the client view model is asked
            /// using the card's UniqueId.
            /// </summary>
            public bool IsInDeck(int deckIndex)
            {
                if (card != null)
                {
                    return MachikoroClient.ViewModel.IsCardInDeck(deckIndex, card.UniqueId);
                }

                return false;
            }

        }
    }
}
