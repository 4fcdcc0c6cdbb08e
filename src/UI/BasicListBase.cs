/*
 * Scrollable grid list that shows a long data list through a small pool of prefab instances. It
 * runs vertically by default and horizontally when IsModeSide is set. Awake builds a pool sized to
 * the viewport. ResetList sets the item count and recomputes the scrollbar handle size and the
 * scroll range. Each Update re-lays out the pool when flagged, then turns touch drags and inertia
 * into scrollbar value changes. OnScrollValueChanged splits the scrollbar value into a first data
 * index for the pool and a sub-row offset for the container, moves the selection and calls
 * UpdateObjects so subclasses can refill the pool.
 */
using Machikoro.Battle;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace UI
{
    public class BasicListBase : EngineInitializeBehaviour
    {
        /// <summary>最後のオブジェクトと、見切れ防止の予備オブジェクトとの隙間</summary>
        protected const int AddMargin = 2;

        /// <summary>
        /// Where GetScrollRateFromIndex places the target row: at the top edge, centred, or against
        /// the bottom edge of the viewport.
        /// </summary>
        public enum SCROLL_TARGET_POSITION { TOP, CENTER, BUTTOM }

        public GameObject ObjectPrefab;
        public GameObject ListScrollBar;
        public GameObject ListContainer;

        /// <summary>スクロールバー</summary>
        protected Scrollbar scrollBarComponent;
        /// <summary>
        /// In vertical mode Reposition places this many objects side by side in one row (the x slot
        /// is i % ColumNum), and each scroll step moves by one such row.
        /// </summary>
        [Tooltip("一列に入るオブジェクトの数（縦リスト用）")]
        public int ColumNum; //一行に入るオブジェクトの数。縦リスト
		/// <summary>
		/// In horizontal mode Reposition stacks this many objects in one column (the y slot is i %
		/// RowNum), and each scroll step moves by one such column.
		/// </summary>
		[Tooltip("一行に入るオブジェクトの数（横リスト用）")]
		public int RowNum; //一列に入るオブジェクトの数。横リスト
        /// <summary>
        /// HorizontalMargin and VerticalMargin are each used as the gap between neighbours, as the
        /// offset of the first item from the container origin, and as part of the per-item step in
        /// every scroll calculation.
        /// </summary>
        [Tooltip("横の隙間")]
        public int HorizontalMargin; //横の隙間
		[Tooltip("縦の隙間")]
		public int VerticalMargin; //縦の隙間
        /// <summary>禁止するCanvas</summary>
        public Canvas Canvas; //禁止するCanvas
        /// <summary>リスト要素オブジェクト</summary>
        protected GameObject[] objectList;
        /// <summary>リスト要素のボタンコンポーネント</summary>
        protected ButtonBase[] objectButtonList;
        /// <summary>
        /// Scroll range in pixels: content length minus the viewport (less ScrollMarginLength),
        /// floored at 0; a scrollbar value of 1 maps to this distance.
        /// </summary>
        protected float maxScroll;
        /// <summary>
        /// Offset of the container within the current top row, i.e. the scroll position minus the
        /// whole rows already absorbed by topObjectIndex.
        /// </summary>
        protected float currentScroll;
        /// <summary>
        /// Speed in scrollbar-value units per frame; set from the drag distance and decayed by
        /// ScrollTick for inertia.
        /// </summary>
        protected float currentScrollSpeed;
        /// <summary>
        /// Direction of the last drag, replayed by ScrollTick so inertia keeps going the same way.
        /// </summary>
        protected bool scrollUp;
        /// <summary>
        /// True only while a drag that began on this list is in progress.
        /// </summary>
        protected bool updateTouchScroll;
        /// <summary>
        /// Highest pool index whose object was active in the hierarchy at the last Reposition;
        /// OnScrollValueChanged keeps a selection only within 0 to this index.
        /// </summary>
        protected int lastVisibleIndex;
        /// <summary>
        /// When true, the next Update recomputes maxScroll and re-lays out the pool.
        /// </summary>
        protected bool reposition;
        /// <summary>
        /// Viewport rect: the first RectTransform found from this object down, used for the visible
        /// size and the touch hit test.
        /// </summary>
        protected RectTransform transRect;    //全体のTransform
        /// <summary>
        /// Size template for one item; taken from the prefab unless SetObjectRect supplies another.
        /// </summary>
        protected RectTransform objectRect;    //１文のUI系オブジェクトのTransform
        /// <summary>
        /// Data index shown by pool slot 0; after OnScrollValueChanged it is always a multiple of
        /// the row size.
        /// </summary>
        protected int topObjectIndex; //臨時設置したオブジェクトの一番最初にあるオブジェクトのインデックス
        /// <summary>
        /// Optional group that tracks which pool button is selected; when null, all selection
        /// handling is skipped.
        /// </summary>
        protected SelectButtonGroup buttonGroup;
        /// <summary>リスト要素数</summary>
        private int listNum;
        /// <summary>入力処理が有効な秒数</summary>
        protected int inputCount;
        /// <summary>スクロール処理が有効な秒数</summary>
        protected int scrollCount;
        /// <summary>
        /// Data index (not pool index) of the selected item, -1 when none; it survives scrolling so
        /// the selection can be re-applied to whichever pool slot now shows that item.
        /// </summary>
        protected int selectedItemIndex = -1;
        /// <summary>
        /// Seconds left before another scroll sound may play; counts down in Update.
        /// </summary>
        private float scrollSoundWait;
        #region コンフィグ
        /// <summary>
        /// Subtracted from the viewport size in UpdateMaxScroll, so the range reaches this many
        /// pixels past the last row.
        /// </summary>
        protected float ScrollMarginLength = 5;
        #endregion コンフィグ
        #region プロパティ
        /// <summary>
        /// Set by subclasses before base Awake; chooses width, RowNum and x over height, ColumNum
        /// and y in every calculation.
        /// </summary>
        public bool IsModeSide { get; protected set; }
        protected int ObjectListNum { get { return listNum; } }
        public bool AllowInput { get; set; }
        /// <summary>
        /// inputCount and scrollCount are set to 2 on activity and lose one for each Update frame
        /// with no input, so these stay true for two idle frames afterwards.
        /// </summary>
        public bool IsInputing { get { return inputCount > 0; } }
        public bool IsScrolling { get { return scrollCount > 0; } }
        #endregion プロパティ

        protected virtual void Awake()
        {
            // Built while transRect and objectRect are still null; GetListLength fetches both
            // itself to size the pool.
            CreateObjectList();
            reposition = true;
            // GetComponentsInChildren includes this object's own components, so element 0 is this
            // object's RectTransform when it has one.
            transRect = GetComponentsInChildren<RectTransform>(true)[0];
            buttonGroup = GetComponentInChildren<SelectButtonGroup>();
            if (buttonGroup != null) {
                // The group's list is refreshed before CreateButtonList runs; the base
                // CreateButtonList does nothing.
                buttonGroup.UpdateButtonList();
                CreateButtonList();
            }
            if (ListScrollBar != null) {
                scrollBarComponent = ListScrollBar.GetComponent<Scrollbar>();
            }
            AllowInput = true;
            // A Selectable without transition lets the list itself become the EventSystem's
            // selected object, which the drag check in UpdateScroll compares against.
            Selectable baseButton = transRect.gameObject.AddComponent<Selectable>();
            if (baseButton != null) {
                baseButton.transition = Selectable.Transition.None;
            }
        }

        protected override void Update()
        {
            base.Update();

            // Nothing runs until the engine base reports this object initialised.
            if (IsInitialized() == false) { return; }

            // 何も処理がされていない時間をカウント
            if (InputManager.IsInputNone(0)) {
                // The countdowns only advance on frames with no input, so IsInputing and
                // IsScrolling stay true throughout a held touch.
                if (inputCount > 0) inputCount--;
                if (scrollCount > 0) scrollCount--;
            }
            // オブジェクトリストの更新があった時の再配置
            if (reposition) {
                // Reposition clears the flag unless it returns early (no pool or a row size of 0
                // or less); in that case this retries every frame.
                UpdateMaxScroll();
                Reposition();
            }
            UpdateScroll();
            // 効果音ウェイトの更新
            if (scrollSoundWait > 0f) { scrollSoundWait -= Time.deltaTime; }
        }

        /// <summary>
        /// オブジェクトリストスクロール位置の取得
        /// </summary>
        /// <returns>スクロール位置</returns>
        public float GetCurrentScrollLoc()
        {
            return currentScroll;
        }

        /// <summary>
        /// スクロールレートの取得
        /// </summary>
        /// <returns>スクロールレート</returns>
        public float GetScrollRate()
        {
            // Reports 0 when there is no scrollbar, so callers see the list as at its start.
            if (scrollBarComponent == null) { return 0f; }
            return scrollBarComponent.value;
        }

        /// <summary>
        /// Returns the scrollbar value that puts the row holding index at the requested viewport
        /// position: (rowOffset - viewPos) / maxScroll. With ColumNum 2, 100 px rows, a 250 px view
        /// and maxScroll 755, index 6 is row 3 at 300 px, giving 300/755 ≈ 0.40 for TOP and 50/755
        /// ≈ 0.07 for BUTTOM. The result is not clamped; SetScrollRate clamps it.
        /// </summary>
        public virtual float GetScrollRateFromIndex(int index, SCROLL_TARGET_POSITION position)
        {
            float viewSize = IsModeSide ? transRect.rect.width : transRect.rect.height;
            float objectSize = IsModeSide ? (objectRect.rect.width + HorizontalMargin) : (objectRect.rect.height + VerticalMargin);
            int maxObj = IsModeSide ? RowNum : ColumNum;
            // Integer division gives the row (or column) that contains index.
            int objNum = index / maxObj;
            float addPosition = objectSize * objNum;
            float viewPos = viewSize;
            switch (position) {
            case SCROLL_TARGET_POSITION.TOP: viewPos = 0f; break;
            case SCROLL_TARGET_POSITION.CENTER:
                if (IsModeSide) {
                    viewPos = viewSize / 2f - objectSize / 2f;
                } else {
                    // Scroll distance grows the same way on both axes, so the half-object offset
                    // keeps its sign.
                    viewPos = viewSize / 2f - objectSize / 2f;
                }
                break;
            case SCROLL_TARGET_POSITION.BUTTOM: viewPos = viewSize; break;
            default: break;
            }
            float rate = (addPosition - viewPos) / maxScroll;
            return rate;
        }

        /// <summary>
        /// スクロールレートの設定
        /// </summary>
        /// <param name="rate">スクロールレート</param>
        public void SetScrollRate(float rate)
        {
            if (scrollBarComponent == null) { return; }
            // Clamped to 0..1 because rates from GetScrollRateFromIndex can fall outside that
            // range.
            scrollBarComponent.value = Mathf.Clamp(rate, 0f, 1f);
        }

        /// <summary>
        /// Sets the handle size as a fraction of the track and hides the whole scrollbar once the
        /// content fits (a rate of 1 or more).
        /// </summary>
        public void SetScrollWidthRate(float rate)
        {
            if (scrollBarComponent == null) { return; }
            scrollBarComponent.size = rate;
            if (rate >= 1) {
                if (ListScrollBar != null) {
                    ListScrollBar.gameObject.SetActive(false);
                }
            } else {
                if (ListScrollBar != null) {
                    ListScrollBar.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// オブジェクトリストのリセット
        /// </summary>
        /// <param name="listMaxNum">リストの表示数</param>
        public void ResetList(int listMaxNum)
        {
            // Zeroes all scroll and selection state for a list of listMaxNum data items; the pool
            // itself is not rebuilt.
            listNum = listMaxNum;
            topObjectIndex = 0;
            currentScrollSpeed = 0;
            scrollUp = false;
            updateTouchScroll = false;
            lastVisibleIndex = 0;
            scrollCount = 0;

            // The rects may still be unset if this runs before Awake, and the calculations below
            // read both.
            if (transRect == null) {
                transRect = GetComponentsInChildren<RectTransform>(true)[0];
            }
            if (objectRect == null && ObjectPrefab != null) {
                objectRect = ObjectPrefab.GetComponent<RectTransform>();
            }
            // Handle size, scroll position and range are all recomputed from the new count; these
            // methods are virtual, so a subclass's measurements apply.
            CalcScrollBarWidthRate();
            currentScroll = 0;
            SetScrollRate(0);
            UpdateMaxScroll();
            ResetSelectButton();
        }

        /// <summary>
        /// Handle size is viewport / content length, with rows rounded up. Example: 7 items,
        /// ColumNum 3, 100 px rows, 250 px view gives 3 rows, 300 px, rate ≈ 0.83. Empty lists and
        /// content that fits give 1 (bar hidden), and very long lists are floored at 0.025 so the
        /// handle stays visible.
        /// </summary>
        public virtual void CalcScrollBarWidthRate()
        {
            float viewSize = IsModeSide ? transRect.rect.width : transRect.rect.height;
            float objectSize = IsModeSide ? (objectRect.rect.width + HorizontalMargin) : (objectRect.rect.height + VerticalMargin);
            int maxObj = IsModeSide ? RowNum : ColumNum;
            int objNum = listNum / maxObj;
            // Rounds up so a partial last row still counts.
            if ((listNum % maxObj) > 0){
                objNum++;
            }
            float addPosition = objectSize * objNum;
            float rate = viewSize / addPosition;
            float rateMin = 0.025f;
            if (listNum <= 0 || rate <= 0) {
                rate = 1;
            } else if (rate >= 1) {
                rate = 1;
            } else if (rate <= rateMin) {
                rate = rateMin;
            }
            SetScrollWidthRate(rate);
        }

        /// <summary>
        /// Hook for subclasses to fill the pool with data starting at topIndex; the base does
        /// nothing.
        /// </summary>
        protected virtual void UpdateObjects(int topIndex)
        { }

        /// <summary>
        /// Lays the pool out as a grid relative to ListContainer. In vertical mode slot i goes to
        /// column i % ColumNum and row i / ColumNum; in side mode the axes swap. With ColumNum 2,
        /// slot 5 lands at x = HorizontalMargin + 1 step and y = -(VerticalMargin + 2 steps).
        /// </summary>
        protected virtual void Reposition()
        {
            if (objectList==null || objectList.Length <= 0 || objectList[0]==null )
            {
                return;
            }
            int maxObj = IsModeSide ? RowNum : ColumNum;
            if (maxObj <= 0) {
                return;
            }
            RectTransform rt = GetComponent<RectTransform>();
            RectTransform objrt = objectList[0].GetComponent<RectTransform>();
            float posX = objrt.rect.width + HorizontalMargin;
            float posY = objrt.rect.height + VerticalMargin;
            float viewHeight = rt.rect.height;
            
            lastVisibleIndex = 0;

            for (int i = 0; i < objectList.Length; i++)
            {
                float coordX = HorizontalMargin + (IsModeSide ? (i / maxObj) * posX : (i % maxObj) * posX);
                float coordY = VerticalMargin + (IsModeSide ? (i % maxObj) * posY : (i / maxObj) * posY);
                // y is negated so rows grow downward from the container origin.
                objectList[i].transform.localPosition = new Vector3(coordX, -coordY, 0);
                // Only slots active in the hierarchy raise lastVisibleIndex.
                if (objectList[i].activeInHierarchy) { lastVisibleIndex = i; }
            }
            reposition = false;
        }

        /// <summary>
        /// Per-frame input handler. It pins the scrollbar at 0 when there is nothing to scroll and
        /// applies only inertia while input is refused. It starts a drag when a touch begins inside
        /// the viewport on this list, follows the drag while it moves, and coasts once the touch
        /// ends.
        /// </summary>
        private void UpdateScroll()
        {
            // The scrollbar may be assigned after Awake, so it is looked up lazily.
            if (scrollBarComponent == null && ListScrollBar != null)
            {
                scrollBarComponent = ListScrollBar.GetComponent<Scrollbar>();
            }

            if (maxScroll <= 0)
            {
                maxScroll = 0;
                if (scrollBarComponent != null && scrollBarComponent.value > 0)
                {
                    scrollBarComponent.value = 0;
                }
                return;
            }

            // 入力禁止フラグが有効な場合、スクロールバーの慣性だけ扱って終了
            if (!CheckAllowInput())
            {
                // Inertia keeps running even while input is refused.
                ScrollTick();
                return;
            }

            if (InputManager.IsInputBegan(0))
            {
                updateTouchScroll = false;
                Vector3 vecPos = Engine.UiCamera.ScreenToWorldPoint(InputManager.GetPosition(0));
                GameObject activeObj = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
                // The touch must fall inside the viewport rect, measured from transRect's
                // position. The EventSystem's selected object must be this list, or a descendant
                // whose nearest parent list is this one, so a nested list doesn't scroll its
                // parent.
                if (transRect.rect.Contains(vecPos - transRect.position) && activeObj!=null)
                {
                    if( activeObj==this.gameObject || activeObj.GetComponentInParent<BasicListBase>() == this )
                    {
                        updateTouchScroll = true;
                        inputCount = 2;
                    }
                }

            }
            if (InputManager.IsInputMoved(0) && updateTouchScroll)
            {
                Vector2 delta = InputManager.GetDeltaPosition(0);
                UpdateScrollInput(delta);
            }
            else if (InputManager.IsInputNone(0))
            {
                // Once the touch ends, motion hands over to inertia.
                ScrollTick();
            }
        }

        /// <summary>
        /// Inertia step. The speed eases 25% toward zero each frame (0.04, 0.03, 0.0225…) and is
        /// applied in the last drag direction until it drops to 0.0001 or below. It also ends any
        /// drag.
        /// </summary>
        private void ScrollTick()
        {
            updateTouchScroll = false;
            if (scrollBarComponent != null && currentScrollSpeed > 0.0001f)
            {
                currentScrollSpeed = Mathf.Lerp(currentScrollSpeed, 0, 0.25f);
                // Same direction mapping as UpdateScrollInput: scrollUp lowers the value in side
                // mode and raises it in vertical mode.
                if (IsModeSide)
                {
                    if (scrollUp)
                    {
                        scrollBarComponent.value = Mathf.Clamp(scrollBarComponent.value - currentScrollSpeed, 0f, 1f);
                    }
                    else
                    {
                        scrollBarComponent.value = Mathf.Clamp(scrollBarComponent.value + currentScrollSpeed, 0f, 1f);
                    }
                }
                else
                {
                    if (scrollUp)
                    {
                        scrollBarComponent.value = Mathf.Clamp(scrollBarComponent.value + currentScrollSpeed, 0f, 1f);
                    }
                    else
                    {
                        scrollBarComponent.value = Mathf.Clamp(scrollBarComponent.value - currentScrollSpeed, 0f, 1f);
                    }
                }
            }
        }

        /// <summary>
        /// Input is refused when a Canvas is assigned but is not a root canvas or not active and
        /// enabled, or when AllowInput is false.
        /// </summary>
        protected virtual bool CheckAllowInput()
        {
            if (Canvas != null)
            {
                if (Canvas.isRootCanvas == false || Canvas.isActiveAndEnabled == false)
                {
                    return false;
                }
            }
            if (AllowInput == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Converts one frame's drag delta into a scrollbar change. Only the list's own axis
        /// counts, and dividing by maxScroll makes an N-pixel drag move the scroll position N
        /// pixels. Example: maxScroll 755 and a 15.1 px drag give a speed of 0.02.
        /// </summary>
        protected virtual void UpdateScrollInput(Vector2 delta)
        {
            if (IsModeSide) delta.y = 0;
            else delta.x = 0;

            currentScrollSpeed = delta.magnitude / maxScroll;
            if (scrollBarComponent != null)
            {
                if (IsModeSide)
                {   //割り切りで横スクロールは進行方向が左右逆になるようにしている。
                    if (delta.x > 0)
                    {
                        scrollUp = true;
                        scrollBarComponent.value = Mathf.Clamp(scrollBarComponent.value - currentScrollSpeed, 0f, 1f);
                    }
                    else
                    {
                        scrollUp = false;
                        scrollBarComponent.value = Mathf.Clamp(scrollBarComponent.value + currentScrollSpeed, 0f, 1f);
                    }
                }
                else
                {
                    if (delta.y > 0)
                    {
                        scrollUp = true;
                        scrollBarComponent.value = Mathf.Clamp(scrollBarComponent.value + currentScrollSpeed, 0f, 1f);
                    }
                    else
                    {
                        scrollUp = false;
                        scrollBarComponent.value = Mathf.Clamp(scrollBarComponent.value - currentScrollSpeed, 0f, 1f);
                    }
                }

            }
        }

        /// <summary>
        /// Maps a scrollbar value to list state. pos = maxScroll × scroll is split into whole rows,
        /// which set topObjectIndex, and a leftover, which becomes the container offset. Example:
        /// maxScroll 755, scroll 0.5, 100 px rows and ColumNum 2 give pos 377.5, 3 rows,
        /// topObjectIndex 6 and offset 77.5. It also plays the throttled scroll sound and marks
        /// input and scroll activity.
        /// </summary>
        public virtual void OnScrollValueChanged(float scroll)
        {
            if (objectRect == null || CheckAllowInput() == false) { return; }
            PlayScrollSound();
            inputCount = 2;
            scrollCount = 2;
            float pos = maxScroll * scroll;
            float posX = IsModeSide ? objectRect.rect.width + HorizontalMargin : objectRect.rect.height + VerticalMargin;
            int lastIndex = topObjectIndex;
            int objNum = (int)(pos / posX);
            int maxObj = IsModeSide ? RowNum : ColumNum;
            topObjectIndex = objNum * maxObj;
            if (topObjectIndex != lastIndex) {
                // A top index past the data returns before the selection, UpdateObjects and the
                // container offset are touched; topObjectIndex keeps the new value.
                if (topObjectIndex >= ObjectListNum) { return; }

                // The selection is turned into a data index using the old top, then back into a
                // pool slot using the new top, so it follows its item.
                int selectButtonIndex = GetSelectButtonIndex();
                if (selectButtonIndex >= 0) {
                    selectedItemIndex = selectButtonIndex + lastIndex;
                }
                // Example: selected data item 9 with a new top of 6 gives slot 3; a slot outside
                // 0..lastVisibleIndex clears the group's selection instead.
                int updateIndex = selectedItemIndex - topObjectIndex;
                //更新対象を超えている場合は選択状態を解除
                if ((updateIndex < 0) || (updateIndex > lastVisibleIndex)) {
                    if (buttonGroup != null) { buttonGroup.UpdateSelected(null); }
                } else {
                    objectButtonList[updateIndex].SetSelected(true, false, false);
                }
                UpdateObjects(topObjectIndex);
            }
            currentScroll = pos - posX * objNum;
            SetListPosition(currentScroll);
        }

        /// <summary>
        /// Moves ListContainer by the offset: left (negative x) in side mode, up (positive y) in
        /// vertical mode.
        /// </summary>
        public virtual void SetListPosition(float scrollPos)
        {
            currentScroll = scrollPos;
            Vector3 pos = ListContainer.transform.localPosition;
            if (IsModeSide) {
                pos.x = -currentScroll;
            } else {
                pos.y = currentScroll;
            }
            ListContainer.transform.localPosition = pos;
        }

        /// <summary>
        /// Clears the group selection and the remembered data index; without a group nothing
        /// changes, including selectedItemIndex.
        /// </summary>
        protected void ResetSelectButton()
        {
            if (buttonGroup == null) { return; }
            buttonGroup.UpdateSelected(null);
            selectedItemIndex = -1;
        }

        /// <summary>
        /// Pool index of the group's selected button, matched by reference. Returns -1 when there
        /// is no group, no button array or no selection, or when the selection is not one of these
        /// buttons.
        /// </summary>
        protected int GetSelectButtonIndex()
        {
            if (buttonGroup == null || objectButtonList == null) { return -1; }
            ButtonBase selectButton = buttonGroup.GetSelectedButton();
            if (selectButton == null) { return -1; }
            for (int i = 0; i < objectButtonList.Length; i++) {
                if (objectButtonList[i] == selectButton) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Range = rows (rounded up) × step - (viewport - ScrollMarginLength), floored at 0.
        /// Example: 20 items, ColumNum 2, 100 px rows and a 250 px view give 1000 - 245 = 755. Does
        /// nothing until objectRect is known.
        /// </summary>
        public virtual void UpdateMaxScroll()
        {
            if (objectRect == null) { return; }
            float viewSize = IsModeSide ? transRect.rect.width : transRect.rect.height;
            float objectSize = IsModeSide ? (objectRect.rect.width + HorizontalMargin) : (objectRect.rect.height + VerticalMargin);
            int maxObj = IsModeSide ? RowNum : ColumNum;
            int objNum = ObjectListNum / maxObj;
            if ((ObjectListNum % maxObj) > 0) {
                objNum++;
            }
            float addPosition = objectSize * objNum;
            float viewPos = viewSize - ScrollMarginLength;
            maxScroll = addPosition - viewPos;
            if (maxScroll <= 0) {
                maxScroll = 0;
            }
        }

        /// <summary>
        /// リストオブジェクトのサイズを指定する
        /// </summary>
        protected void SetObjectRect(RectTransform rect)
        {
            // Later size calculations read this rect instead of the prefab's.
            objectRect = rect;
        }

        /// <summary>
        /// Builds the pool once: GetListLength rows (or columns) times the row size, instantiated
        /// under ListContainer. Returns false without change when there is no prefab or a pool
        /// already exists.
        /// </summary>
        protected virtual bool CreateObjectList()
        {
            if (ObjectPrefab == null || objectList != null)
            {
                return false;
            }
            //auto list length of max show objects
            int listlength = GetListLength();

            int len = IsModeSide ? RowNum * listlength : ColumNum * listlength;
            objectList = new GameObject[len];

            for (int i = 0; i < objectList.Length; i++)
            {
                objectList[i] = EngineBehaviour.InstantiatePrefab(ObjectPrefab, ListContainer, true);
            }

            return true;
        }

        /// <summary>
        /// Hook for subclasses to build objectButtonList; the base builds nothing.
        /// </summary>
        protected virtual bool CreateButtonList()
        {
            return false;
        }

        /// <summary>
        /// Number of rows needed to cover the viewport while scrolling: every row that fits wholly
        /// or partly, plus AddMargin spares. Example: a 250 px view with a 100 px step gives 1 + 2
        /// = 3, plus 2 = 5.
        /// </summary>
        protected int GetListLength()
        {
            if (ObjectPrefab == null) return 0;

            // Awake calls this before its own lookups, so the rects are fetched here if still
            // null.
            if (transRect == null)
                transRect = GetComponentsInChildren<RectTransform>(true)[0];
			if (objectRect == null)
				objectRect = ObjectPrefab.GetComponent<RectTransform>();

			float viewSize = IsModeSide ? transRect.rect.width : transRect.rect.height;
            float objSize = IsModeSide ? (objectRect.rect.width + HorizontalMargin) : (objectRect.rect.height + VerticalMargin);

			int visObjNum = 1 + (int)(viewSize / objSize);
			int listlength = visObjNum + AddMargin;
			return listlength;
		}

        /// <summary>
        /// Plays at most once per 0.08 s, and not at all when the list cannot scroll.
        /// </summary>
        protected void PlayScrollSound()
        {
            if (maxScroll <= 0 || scrollSoundWait > 0) { return; }
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_01); //音を鳴らす
            scrollSoundWait = 0.08f; //ウェイトを入れる
        }
    }
}
