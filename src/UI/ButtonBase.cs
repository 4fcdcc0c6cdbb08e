/*
 * Implements a touch button on top of Unity's Selectable that turns pointer callbacks into press,
 * enter, exit, release, cancel and hold events, tells taps apart from list scrolling, and handles
 * select-style buttons that share a SelectButtonGroup. The pointer handlers set clickReserve,
 * fingerOn and the hold flags. BatchUpdate waits for Initialize, advances the hold timer by
 * Engine.GameDeltaTime on each call and polls the Escape key for back-style buttons. The static
 * navigation helpers snapshot every ButtonBase in the scene into a shared weak list, show a guide
 * prefab on a target and switch the other buttons' interactable state. A later call with set false
 * restores those buttons from that same list.
 */
using Machikoro;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    public class ButtonBase : Selectable
    {
        /// <summary>
        /// Parameterless UnityEvent subclasses marked Serializable so that each event field below
        /// can be wired up in the Inspector.
        /// </summary>
        [Serializable]
        public class ButtonPressedEvent : UnityEvent { }

        [Serializable]
        public class ButtonEnteredEvent : UnityEvent { }

        [Serializable]
        public class ButtonExitEvent : UnityEvent { }

        [Serializable]
        public class ButtonReleasedEvent : UnityEvent { }

        [Serializable]
        public class ButtonCanceledEvent : UnityEvent { }

        [Serializable]
        public class ButtonHoldEvent : UnityEvent { }


        /// <summary>
        /// SetNavigation casts this value to an index into navigationPrefabNames, so the two orders
        /// must match: Right 0, Left 1, Top 2, Bottom 3.
        /// </summary>
        public enum ENavigationType
        {
            Right,
            Left,
            Top,
            Bottom
        }

        /// <summary>
        /// Compared against holdTimer, which BatchUpdate grows by Engine.GameDeltaTime on each
        /// call; onHeld is considered once holdTimer reaches this value.
        /// </summary>
        public static readonly float HOLD_THREASHOLD = 1.0f;


        // ボタンコード
        public EButtonID ButtonID;

        // ボタン種類
        public EButtonType ButtonType;

        // アニメーションコントローラ
        protected Animator animatorController;

        // 選択ボタングループ
        private SelectButtonGroup btnGroup;
        private RectTransform rectTransform;

        // 選択中かどうか
        private bool selected = false;
        /// <summary>
        /// Set only by SetSelected when an already selected toggle-type button is pressed again,
        /// and cleared by every other SetSelected call that gets past its early returns.
        /// </summary>
        private bool doubleSelected = false;
        /// <summary>
        /// When true, the next BatchUpdate after initialization replays SetSelected with the
        /// current selected value as a refresh, and IsEnableChangeSelectedAnim holds back the
        /// Selected parameter while initWaitFrame is still positive.
        /// </summary>
        private bool reSelect = false;

        /// <summary>
        /// Helper instance that SetNavigation creates under this button; IsShowingNav reports
        /// whether it exists.
        /// </summary>
        private GameObject navigationObj;
        private static string[] navigationPrefabNames = {
            "NavigationHelpRight",
            "NavigationHelpLeft",
            "NavigationHelpTop",
            "NavigationHelpBottom",
        };

        /// <summary>
        /// Interactable value saved by SetInteractableForNavigation when navigation starts and
        /// restored when it ends; Awake seeds it with the starting value.
        /// </summary>
        private bool interactablePrev;

        // バックが押下されたときの有効状態
        public bool IsSpecialltyEnableOnBack;
        
        // ボタンを押されたときのイベント
        public ButtonPressedEvent onPressed = new ButtonPressedEvent();

        // ボタンに触れた時のイベント
        public ButtonEnteredEvent onEntered = new ButtonEnteredEvent();

        // ボタンから指を放した時のイベント
        public ButtonExitEvent onExit = new ButtonExitEvent();

        // ボタンを離した時のイベント
        public ButtonReleasedEvent onReleased = new ButtonReleasedEvent();

        // ボタンから離れてリリースした（キャンセル）時のイベント
        public ButtonCanceledEvent onCanceled = new ButtonCanceledEvent();

        // ボタンを押している間のイベント
        public ButtonHoldEvent onHeld = new ButtonHoldEvent();

        // ボタンをイベント発行許可状態にする
        private bool clickReserve = false;

        // パネルの上に指があるかどうか
        private bool fingerOn = false;

        // 親リストの参照
        private BasicList parentList;
        private BasicListSide parentListSide;
        /// <summary>
        /// Scroll location of the enclosing BasicList or BasicListSide at pointer down; release and
        /// hold compare against it to tell a tap from a drag.
        /// </summary>
        private float startScrollLoc;

        // 誰かに触られているかどうか（ホールドイベント用）
        private float holdTimer = 0.0f;
        /// <summary>
        /// True from pointer down (or pointer enter with AllowMoveOverHold) until exit, up, or the
        /// hold check in BatchUpdate runs.
        /// </summary>
        private bool isHolding = false;

        public bool IsSelected { get { return this.selected; } }
        public bool IsDoubleSelected { get { return this.doubleSelected; } }
        public bool BatchRegistered { get; set; }   

        // 状態変化のアニメーション名ハッシュ
        private static readonly int AnimationNameHash_Disabled = Animator.StringToHash("Base Layer.Disabled");
        private static readonly int AnimationNameHash_Normal = Animator.StringToHash("Base Layer.Normal");

        // 参照情報
        private static readonly int AnimationStateNameHash_Selected = Animator.StringToHash("Selected");
        /// <summary>
        /// These two hash animator parameter names that SetSelected sets with SetBool, unlike the
        /// full-path state hashes above.
        /// </summary>
        private static readonly int AnimationStateNameHash_Normal = Animator.StringToHash("Normal");

        private bool isInitialized = false;
        /// <summary>
        /// isInitialized latches true once Initialize succeeds; until then BatchUpdate calls
        /// Initialize, which uses up one initWaitFrame per call.
        /// </summary>
        private int initWaitFrame;



        /// <summary>
        /// Returns the same array instance, so a caller that changes it changes the names every
        /// button uses.
        /// </summary>
        public static string[] NavigationPrefabNames { get { return navigationPrefabNames; } }

        /// <summary>
        /// Shared by all buttons. A navigation call with set true fills it with weak references to
        /// every ButtonBase found, and the set false call reuses it to undo on those same buttons,
        /// so buttons created in between are not touched.
        /// </summary>
        private static List<WeakReference> navButtonList = new List<WeakReference>();
        

        public bool IsShowingNav
        {
            get
            {
                return navigationObj != null;
            }
        }
        /// <summary>
        /// Drops a pending press, so the next pointer up or exit fires neither onReleased nor
        /// onCanceled.
        /// </summary>
        public void ClearClickReserve()
        {
            clickReserve = false;
        }

        /// <summary>
        /// When true, sliding the pointer onto the button restarts the hold timer, so a hold can
        /// begin without a press on this button.
        /// </summary>
        public bool AllowMoveOverHold
        {
            get; set;
        }

        private GameObject cachedGameObject;
        public GameObject CachedGameObject
        {
            get
            {
                // Fetches gameObject once and returns the cached reference afterwards.
                if (cachedGameObject == null)
                {
                    this.cachedGameObject = this.gameObject;
                }
                return this.cachedGameObject;
            }
        }

        /// <summary>
        /// Starts (set true) or ends (set false) the guide for buttons whose ButtonID equals id,
        /// hiding the chat when it starts and showing it again when it ends. Every captured button
        /// with that id gets a helper, and the last helper found is returned. With
        /// disableOtherButtons, the matching buttons stay interactable and the rest are switched
        /// off until the set false call restores them.
        /// </summary>
        public static GameObject ShowNavigationForButton(bool set, EButtonID id, ENavigationType navType, bool overrideSorting = true, bool disableOtherButtons = true)
        {
            if (set)
            {
                UIManager.Instance.GetGlobalMenuUi().Chat.HideForTutorial();

                var objects = FindObjectsOfType<ButtonBase>();
                if (objects == null)
                {
                    return null;
                }
                
                // button set
                navButtonList.Clear();
                for (int i = 0; i < objects.Length; ++i)
                {
                    var weakRef = new WeakReference(objects[i]);
                    navButtonList.Add(weakRef);
                }
            }
            else
            {
                UIManager.Instance.GetGlobalMenuUi().Chat.ShowPostTutorial();
            }
            GameObject navObj = null;
            
            // nav visualize
            for (int i = 0; i < navButtonList.Count; ++i)
            {
                // Entries whose button was collected or destroyed since the snapshot are skipped.
                if (navButtonList[i].IsAlive)
                {
                    if (navButtonList[i].Target != null)
                    {
                        var btn = (navButtonList[i].Target as ButtonBase);
                        if (!btn.IsDestroyed())
                        {
                            // n is non-null only for a button that holds a helper after the call,
                            // so navObj ends as the last such helper; after an unset, every result
                            // is null.
                            var n = btn.SetNavigation(set, btn.ButtonID == id, navType, overrideSorting, disableOtherButtons);
                            if (n != null)
                            {
                                navObj = n;
                            }
                        }
                    }
                }
            }

            
            return navObj;
        }

        /// <summary>
        /// Same flow as the id overload, but the target is matched by reference, so only that one
        /// instance is treated as the navigate button.
        /// </summary>
        public static GameObject ShowNavigationForButton(bool set, ButtonBase btn, ENavigationType navType, bool overrideSorting = true, bool disableOtherButtons = true)
        {
            if (set)
            {
                UIManager.Instance.GetGlobalMenuUi().Chat.HideForTutorial();

                var objects = FindObjectsOfType<ButtonBase>();
                if (objects == null)
                {
                    return null;
                }

                // button set
                navButtonList.Clear();
                for (int i = 0; i < objects.Length; ++i)
                {
                    var weakRef = new WeakReference(objects[i]);
                    navButtonList.Add(weakRef);
                }
            }
            else
            {
                UIManager.Instance.GetGlobalMenuUi().Chat.ShowPostTutorial();
            }
            GameObject navObj = null;

            // nav visualize
            for (int i = 0; i < navButtonList.Count; ++i)
            {
                if (navButtonList[i].IsAlive)
                {
                    if (navButtonList[i].Target != null)
                    {
                        var button = (navButtonList[i].Target as ButtonBase);
                        if (!button.IsDestroyed())
                        {
                            var n = button.SetNavigation(set, button == btn, navType, overrideSorting, disableOtherButtons);
                            if (n != null)
                            {
                                navObj = n;
                            }
                        }
                    }
                }
            }

            return navObj;
        }

        /// <summary>
        /// Runs the same snapshot and restore steps as ShowNavigationForButton but only switches
        /// interactable states and creates no helper; btn stays enabled while navigation is on.
        /// </summary>
        public static void SetNavigationInteractablesOnly(bool set, ButtonBase btn)
        {
            if (set)
            {
                UIManager.Instance.GetGlobalMenuUi().Chat.HideForTutorial();

                var objects = FindObjectsOfType<ButtonBase>();
                if (objects == null)
                {
                    return;
                }

                // button set
                navButtonList.Clear();
                for (int i = 0; i < objects.Length; ++i)
                {
                    var weakRef = new WeakReference(objects[i]);
                    navButtonList.Add(weakRef);
                }
            }
            else
            {
                UIManager.Instance.GetGlobalMenuUi().Chat.ShowPostTutorial();
            }
            
            // interactable set
            for (int i = 0; i < navButtonList.Count; ++i)
            {
                if (navButtonList[i].IsAlive)
                {
                    if (navButtonList[i].Target != null)
                    {
                        var button = (navButtonList[i].Target as ButtonBase);
                        if (button != null && !button.IsDestroyed())
                        {
                            button.SetInteractableForNavigation(set, button == btn);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With set true, only the navigate button instantiates the prefab for navType under itself
        /// and applies overrideSorting to its Canvas; with set false, any existing helper is
        /// destroyed. It returns this button's current helper, which is null after an unset.
        /// </summary>
        public GameObject SetNavigation(bool set, bool isNavigateButton, ENavigationType navType, bool overrideSorting, bool disableOtherButtons)
        {
            if (set)
            {
                if (isNavigateButton)
                {
                    // navType is cast directly to an index into navigationPrefabNames, so the enum
                    // order and the array order must stay aligned.
                    var prefab = ResourceManager.GetNavigationPrefab(navigationPrefabNames[(int)navType]);
                    navigationObj = EngineBehaviour.InstantiatePrefab(prefab, gameObject, false);

                    var canvas = navigationObj.GetComponent<Canvas>();
                    canvas.overrideSorting = !overrideSorting;
                    canvas.overrideSorting = overrideSorting;
                }
            }
            else
            {
                if (navigationObj != null)
                {
                    Destroy(navigationObj);
                    navigationObj = null;
                }
            }

            // With disableOtherButtons false, interactable states are left untouched in both
            // directions.
            if (disableOtherButtons)
            {
                SetInteractableForNavigation(set, isNavigateButton);
            }

            return navigationObj;
        }

        /// <summary>
        /// On set, it saves the current interactable value, then leaves the navigate button enabled
        /// and every other button disabled; on unset, it restores the saved value. Only one value
        /// is saved, so a second set call before an unset overwrites it with the already switched
        /// state.
        /// </summary>
        public void SetInteractableForNavigation(bool set, bool isNavigateButton)
        {
            // Unity's overloaded equality makes this true for a destroyed component, which then
            // does nothing.
            if (this == null)
            {
                return;
            }

            if (set)
            {
                interactablePrev = interactable;

                if (isNavigateButton)
                {
                    interactable = false;
                    interactable = true;
                }
                else
                {
                    interactable = true;
                    interactable = false;
                }
            }
            else
            {
                interactable = !interactablePrev;
                interactable = interactablePrev;
            }
            
        }

        /// <summary>
        /// Saves the starting interactable value for the navigation restore and enables the
        /// Animator if one is present.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            interactablePrev = interactable;

            animatorController = GetComponent<Animator>();
            if (animatorController != null)
            {
                animatorController.enabled = true;
            }

            OnEnable();
        }

        /// <summary>
        /// The parent list lookups run only here, so a button moved under another list later keeps
        /// its old references.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            this.parentList = this.GetComponentInParent<BasicList>();
            this.parentListSide = this.GetComponentInParent<BasicListSide>();
            this.animatorController = GetComponent<Animator>();
            this.rectTransform = GetComponent<RectTransform>();
        }

        /// <summary>
        /// Returns early while Initialize still waits, then replays a pending reSelect, advances
        /// the hold timer and checks the back key. Hold example with a parent BasicList: pressed at
        /// scroll 100, the list is at 115 when holdTimer reaches HOLD_THREASHOLD, the drag of 15 is
        /// within 20 and onHeld fires; at 125 it would not. isHolding is cleared first, so each
        /// press leads to at most one hold check.
        /// </summary>
        public void BatchUpdate()
        {
            if (!isInitialized)
            {
                if (!Initialize())
                {
                    return;
                }
            }

            if (reSelect)
            {
                reSelect = false;
                // isRefresh true stops a toggle button from deselecting itself on this replay, and
                // soundOn false is passed on to the group.
                SetSelected(selected, false, true);
            }

            if (this.isHolding)
            {
                this.holdTimer += Engine.GameDeltaTime;
                if (holdTimer >= HOLD_THREASHOLD)
                {
                    this.isHolding = false;

                    if (this.parentList != null)
                    {
                        float dragValue = Math.Abs(this.startScrollLoc - this.parentList.GetCurrentScrollLoc());
                        if (dragValue <= 20f)
                        {
                            this.onHeld.Invoke();
                        }
                    }
                    else if (this.parentListSide != null)
                    {
                        float dragValue = Math.Abs(this.startScrollLoc - this.parentListSide.GetCurrentScrollLoc());
                        if (dragValue <= 20f)
                        {
                            this.onHeld.Invoke();
                        }
                    }
                    else
                    {
                        this.onHeld.Invoke();
                    }
                }
            }

            // Runs on every call after initialization, whatever the hold state.
            CheckBack();
        }

        /// <summary>
        /// Records the parent list's scroll location for the tap and drag checks, starts the hold
        /// timer, fires onPressed and reserves the click that OnPointerUp or OnPointerExit later
        /// consumes. A button that is not interactable still gets the base Selectable handling but
        /// none of these steps.
        /// </summary>
        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);

            if (!IsInteractable())
                return;

            if (this.parentList != null)
            {
                this.startScrollLoc = this.parentList.GetCurrentScrollLoc();
            }
            else if (this.parentListSide != null)
            {
                this.startScrollLoc = this.parentListSide.GetCurrentScrollLoc();
            }

            // 状態判別用
            this.fingerOn = true;
            this.isHolding = true;
            this.holdTimer = 0;

            onPressed.Invoke();
            clickReserve = true;

        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);

            if (!IsInteractable())
                return;

            if (AllowMoveOverHold)
            {
                this.isHolding = true;
                holdTimer = 0;
            }
            this.fingerOn = true;
            onEntered.Invoke();
        }

        /// <summary>
        /// isHolding is cleared before the interactable check, so even a disabled button stops a
        /// running hold. An interactable button fires onExit, then onCanceled if a press was still
        /// reserved, and returns to the Normal visual with a non-instant transition.
        /// </summary>
        public override void OnPointerExit(PointerEventData eventData)
        {
            // ホールド判定を切る
            this.isHolding = false;

            base.OnPointerExit(eventData);

            if (!IsInteractable())
                return;

            onExit.Invoke();
            if (clickReserve)
            {
                onCanceled.Invoke();
            }

            DoStateTransition(SelectionState.Normal, false);

            this.fingerOn = false;
            clickReserve = false;
        }

        /// <summary>
        /// The click counts only if a press is reserved and the parent list barely moved since
        /// pointer down. scrolling starts true and turns false when a BasicList moved more than 10
        /// or a BasicListSide more than 5. For example, a BasicList at 100 on press and 112 on
        /// release gives 12, so there is no selection and no onReleased.
        /// </summary>
        public override void OnPointerUp(PointerEventData eventData)
        {
            // ホールド判定を切る
            this.isHolding = false;

            base.OnPointerUp(eventData);

            if (!IsInteractable())
                return;

            // スクロールされているかどうか
            bool scrolling = true;

            if (this.parentList != null)
            {
                float moveValue = Math.Abs(this.startScrollLoc - this.parentList.GetCurrentScrollLoc());
                if (moveValue > 10f)
                {
                    // ある程度動いている場合は適用しない
                    scrolling = false;
                }
            }
            else if (this.parentListSide != null)
            {
                float moveValue = Math.Abs(this.startScrollLoc - this.parentListSide.GetCurrentScrollLoc());
                if (moveValue > 5f)
                {
                    // ある程度動いている場合は適用しない
                    scrolling = false;
                }
            }

            // When GestureManager.IsMoveMin is true, the method returns here, before the Normal
            // transition and before fingerOn and clickReserve are reset.
            if (GestureManager.IsMoveMin)
            {
                scrolling = false;
                return;
            }

            // 押下状態になっていればイベント処理
            if (clickReserve && scrolling)
            {
                // Selection is applied before onReleased, so listeners already see the updated
                // IsSelected.
                SetSelected(true);
                onReleased.Invoke();
            }

            DoStateTransition(SelectionState.Normal, true);

            this.fingerOn = false;
            clickReserve = false;
        }

        /// <summary>
        /// Acts only on select-type buttons that have a SelectButtonGroup among their parents and
        /// an Animator on themselves or a child; otherwise it returns without changing state.
        /// Pressing an already selected toggle button clears it, sets doubleSelected and clears the
        /// group, while a keep button stays selected without notifying the group again. Selecting a
        /// button that was not selected notifies the group with soundOn. The Selected parameter and
        /// the layer 1 weight then follow the final selected value.
        /// </summary>
        public virtual void SetSelected(bool set, bool soundOn = false, bool isRefresh = false)
        {
            if (!IsSelectButton())
            {
                return;
            }
            
            if (btnGroup == null)
            {
                // The first entry found is cached for later calls; inactive parents are included
                // in the search.
                var btnGroups = GetComponentsInParent<SelectButtonGroup>(true);
                if (btnGroups != null && btnGroups.Length > 0)
                {
                    btnGroup = btnGroups[0];
                }
                else
                {
                    return;
                }
            }

            if (animatorController == null)
            {
                animatorController = GetComponentInChildren<Animator>(true);
                if (animatorController == null)
                {
                    return;
                }
            }

            var prevSelected = selected;

            // 選択状態設定
            selected = set;

            doubleSelected = false;

            if (set)
            {
                if (prevSelected)
                {
                    // 押されたボタンが現在選択状態の場合は選択解除
                    if (!isRefresh && ButtonType == EButtonType.Button_Type_Select_Toggle)
                    {
                        doubleSelected = true;
                        selected = false;

                        btnGroup.UpdateSelected(null, false);
                    }
                }
                else
                {
                    // ボタングループに反映
                    btnGroup.UpdateSelected(this, soundOn);
                }
            }
            else
            {
                // Deselecting sets the Normal parameter, while selecting leaves it as it is.
                animatorController.SetBool(AnimationStateNameHash_Normal, true);
            }

            // 選択状態の場合は選択状態アニメーションに変更
            if (IsEnableChangeSelectedAnim())
            {
                animatorController.SetBool(AnimationStateNameHash_Selected, selected);
            }
            // Layer 1 has full weight while the button is selected and zero weight otherwise; for
            // example, it drops to 0 after a second press on a selected toggle button.
            animatorController.SetLayerWeight(1, selected ? 1f : 0f);
        }

        /// <summary>
        /// Finds and caches the group the same way SetSelected does; returns null for buttons that
        /// are not select types or when no parent group exists.
        /// </summary>
        public SelectButtonGroup GetSelectButtonGroup()
        {
            if (!IsSelectButton())
            {
                return null;
            }

            if (btnGroup == null)
            {
                var btnGroups = GetComponentsInParent<SelectButtonGroup>(true);
                if (btnGroups != null && btnGroups.Length > 0)
                {
                    btnGroup = btnGroups[0];
                }
            }

            return btnGroup;
        }

        /// <summary>
        /// Clears the group's selection through UpdateSelected(null, false) and does not change
        /// this button's own selected flag here.
        /// </summary>
        public void UnselectButton()
        {
            if (!IsSelectButton())
            {
                return;
            }

            if (btnGroup == null)
            {
                var btnGroups = GetComponentsInParent<SelectButtonGroup>(true);
                if (btnGroups != null && btnGroups.Length > 0)
                {
                    btnGroup = btnGroups[0];
                }
            }

            if (btnGroup != null)
            {
                btnGroup.UpdateSelected(null, false);
            }
        }

        /// <summary>
        /// Handles the back key for the listed back and close IDs, or for any button with
        /// IsSpecialltyEnableOnBack set. The button must be active, interactable and not in the
        /// Disabled state on animator layer 0; a back key-up then fires onReleased. Each eligible
        /// button that sees the same key-up fires its own onReleased.
        /// </summary>
        private void CheckBack()
        {
            if (ButtonID != EButtonID.Common_Back &&
                ButtonID != EButtonID.Common_Window_No &&
                ButtonID != EButtonID.Common_Window_Cancel &&
                ButtonID != EButtonID.Common_Window_Close &&
                ButtonID != EButtonID.New_Chat_Close &&
                ButtonID != EButtonID.Chat_Back &&
                ButtonID != EButtonID.Login_Bonus_Close &&
                ButtonID != EButtonID.RankingResult_Close &&
                ButtonID != EButtonID.RankingPromotion_Close &&
                ButtonID != EButtonID.Title_Start)
            {
                if (!IsSpecialltyEnableOnBack)
                {
                   return;
                }
            }

            if (animatorController == null)
            {
                animatorController = GetComponentInChildren<Animator>(true);
            }

            if (!gameObject.activeSelf ||
                !interactable ||
                (animatorController != null && animatorController.GetCurrentAnimatorStateInfo(0).fullPathHash == AnimationNameHash_Disabled)
                )
            {
                return;
            }

            if (IsBack())
            {
                onReleased.Invoke();
            }
        }

        /// <summary>
        /// Reports an Escape key-up, which Unity also reports for the Android back key, unless
        /// UiSceneManager.IsSceneStacked(1) is true, in which case the key is ignored.
        /// </summary>
        public bool IsBack()
        {
            if (UiSceneManager.Instance.IsSceneStacked(1))
            {
                return false;
            }

            // Android バックキー対応
            bool isBackKey = InputManager.GetKeyUp(KeyCode.Escape);
            return isBackKey;
        }

        /// <summary>
        /// Only these two types take part in groups; all other types return early from SetSelected,
        /// GetSelectButtonGroup and UnselectButton.
        /// </summary>
        public bool IsSelectButton()
        {
            return ButtonType == EButtonType.Button_Type_Select_Toggle || ButtonType == EButtonType.Button_Type_Select_Keep;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        /// <summary>
        /// Counts initWaitFrame down by one per call and returns false while it is positive, then
        /// latches isInitialized and returns true. For example, with initWaitFrame 2 the first two
        /// calls fail and the third succeeds.
        /// </summary>
        public bool Initialize()
        {
            if (initWaitFrame > 0)
            {
                this.initWaitFrame--;
                return false;
            }

            this.isInitialized = true;
            return true;
        }

        /// <summary>
        /// Holds back the Selected parameter only while a reSelect is pending and initWaitFrame is
        /// still positive.
        /// </summary>
        private bool IsEnableChangeSelectedAnim()
        {
            if (this.reSelect)
            {
                if (initWaitFrame > 0)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
