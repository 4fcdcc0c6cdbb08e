/*
 * Maps a scrolling quest list onto a small fixed pool of BattleMenuSingleQuestButton instances.
 * Awake creates enough buttons to span the viewport plus a margin. Setup builds one
 * ListButtonControl per quest at a fixed slot position and snaps to the initial quest. Each frame,
 * Update either reads drag input (Normal) or moves currentPosX toward targetPosX (MoveNext or
 * MovePrev). Both paths end in UpdateObject, which recomputes which controls lie in the viewport,
 * releases buttons from controls that left it and lends hidden pool buttons to controls that
 * entered it. Arrows, tile taps and drag release all call StartMove, which derives targetPosX from
 * currentIndex.
 */
using System;
using System.Collections.Generic;
using Machikoro;
using UnityEngine;


namespace UI
{
    public class BattleMenuSingleQuestList : EngineBehaviour
    {
        /// <summary>
        /// Per-quest record holding the quest's fixed slot position and, while the slot is on
        /// screen, the pooled button that currently shows it.
        /// </summary>
        class ListButtonControl
        {
            public QuestStatusViewModel questData;
            // 一つ一つのボタン情報

            // 良い感じに位置を回してくれる
            public BattleMenuSingleQuestButton button;

            /// <summary>
            /// Slot position relative to the scroll origin, set once in UpdateList to index times
            /// the button pitch.
            /// </summary>
            public Vector3 position;
            public bool IsVisible { get; set; }
            public bool IsSelect { get; set; }
            public int Index { get; set; }

            /// <summary>
            /// The latest scroll offset, added to position.x when placing the button.
            /// </summary>
            public float currentX;

            public void SetPosition(Vector3 pos)
            {
                position = pos;
            }

            /// <summary>
            /// Result of the last UpdateVisible call; a control keeps its button reference only
            /// while this is true.
            /// </summary>
            public bool isActive { get; private set; }

            /// <summary>
            /// Recomputes visibility, then re-runs AssignButton with the button already held, so
            /// one call refreshes, moves or releases it.
            /// </summary>
            public void UpdateLocation(RectTransform rect, float x, float offsetPosX)
            {
                currentX = x;
                UpdateVisible(rect.rect, x, offsetPosX);
                AssignButton(button);
            }

            public void UpdateVisible(Rect rect, float x, float offsetPosX)
            {
                // Rect is a struct, so widening it here does not change the RectTransform. The
                // test range becomes [x - offset - 150, xMax - offset]. For example, x -500, width
                // 1000 and offset 100 give -750 to 400. The point's y is taken from the rect
                // itself, so only x decides isActive.
                Vector3 targetPos = new Vector3(position.x + x,
                                              rect.position.y,
                                              position.z);
                rect.x -= offsetPosX + 150.0f;
                rect.width += 150.0f;
                if (!rect.Contains(targetPos))
                {
                    isActive = false;
                }
                else if (rect.Contains(targetPos))
                {
                    isActive = true;
                }
            }

            /// <summary>
            /// 座標を元に、くるくるまわってるボタンにジョブを振る
            /// </summary>
            /// <param name="btn"></param>
            public void AssignButton(BattleMenuSingleQuestButton btn)
            {
                // Stores btn even when it is null, which detaches the control; ResetAllButton
                // relies on this.
                button = btn;
                if (btn == null)
                {
                    return;
                }

                // Shown only when inside the range and flagged visible; UpdateList sets every
                // control's IsVisible to true.
                bool isVisible = isActive;
                if (!IsVisible)
                {
                    isVisible = false;
                }
                button.SetVisible(isVisible);

                {
                    var viewModel = questData;
                    var questId = viewModel.QuestId;
                    var isNew = viewModel.IsNew;
                    var isCleared = viewModel.IsCleared;
                    var isBoss = IsBoss();
                    // Passes the list index as ButtonIndex, so a tapped tile reports the quest's
                    // position in questList.
                    button.SetQuestId(Index, questId, questData.IsPlayable, isNew, isCleared, isBoss);
                }

                // The button also ignores SetSelectMode while it is not enabled, and enabled
                // equals IsPlayable here.
                if (questData.IsPlayable)
                {
                    button.SetSelectMode(IsSelect);
                }
                bool isClear1 = questData.IsChallengeCleared( 0 );
                bool isClear2 = questData.IsChallengeCleared( 1 );
                bool isClear3 = questData.IsChallengeCleared( 2 );
                button.SetChallengeInfo(isClear1,
                                        isClear2,
                                        isClear3);

                // Placed at slot plus scroll offset; for example, slot x 600 with scroll -300 puts
                // the button at 300.
                button.SetPosition(new Vector3(this.position.x + currentX,
                                        this.position.y,
                                        this.position.z));

                // A control outside the range drops its reference after hiding the button, so
                // UpdateObject's search treats that button as free.
                if (!isActive)
                {
                    button = null;
                }
            }

            /// <summary>
            /// A quest is a boss when its BgmType is QuestBoss; a null view model or an unknown
            /// quest counts as not a boss.
            /// </summary>
            private bool IsBoss()
            {
                QuestData questData = this.questData == null ? null : ResourceManager.QuestDatabase.GetQuest(this.questData.QuestId);
                if (questData == null)
                {
                    return false;
                }

                if (questData.BgmType == QuestBgmType.QuestBoss)
                {
                    return true;
                }

                return false;
            }
        }


        // スピード調整
        private const int kAddMargin = 2;
        /// <summary>
        /// Base scroll speed in units per second; ExecMove multiplies it by Engine.GameDeltaTime.
        /// </summary>
        private const float kMoveSpeed = 710.0f;
        public ButtonBase PrevButton;
        public ButtonBase NextButton;
        public GameObject ButtonPrefab;
        public GameObject ButtonTopRoot;
        /// <summary>
        /// The viewport: its width sizes the pool, and its rect bounds both the visibility test and
        /// the drag hit test.
        /// </summary>
        public RectTransform TransRect;
        [Tooltip("横の隙間")]
        public int HorizontalMargin;
        // クエストボタンは表示されているだけのと、使いまわす用と2種類ある
        /// <summary>くるくるまわる用のボタン管理</summary>
        private GameObject[] buttonRoots;
        /// <summary>
        /// The fixed pool; a button is free whenever its GameObject is inactive.
        /// </summary>
        private BattleMenuSingleQuestButton[] buttons;
        /// <summary>
        /// The prefab's RectTransform; its width plus HorizontalMargin is the slot pitch used for
        /// sizing, targets and drag limits.
        /// </summary>
        private RectTransform buttonRect;

        private List<QuestStatusViewModel> questList;

        /// <summary>
        ///　先頭から何番目を表示しているかのindex
        ///  基本的にはcurrentPosXからこの変数にいれているだけです
        /// </summary>
        private int currentIndex;
        /// <summary>
        /// Index before the last move; ChangeCurrentQuest uses the distance from it to scale the
        /// scroll speed.
        /// </summary>
        private int prevIndex;
        /// <summary>
        /// TransRect 幅込みのボタンのオフセットいれた座標
        /// </summary>
        private float offsetX;

        /// <summary>
        /// 状態更新
        /// </summary>
        private enum State
        {
            Normal,
            /// <summary>
            /// MoveNext moves toward higher indexes, so currentPosX decreases; MovePrev moves the
            /// other way.
            /// </summary>
            MoveNext,
            MovePrev
        }
        private State currentState;

        /// <summary>
        /// 良い感じにボタンを表示してくれるオブジェクト
        /// </summary>
        private List<ListButtonControl> buttonControlList = new List<ListButtonControl>();

        /// <summary>
        /// 現座標
        /// </summary>
        private float currentPosX;

        /// <summary>
        /// 目標座標
        /// </summary>
        private float targetPosX;

        /// <summary>
        /// 現在のスクロールのスピード
        /// </summary>
        private float currentMoveSpeed;

        /// <summary>
        /// タッチした座標
        /// </summary>
        private Vector2 oldInputPos;

        /// <summary>
        /// 移動量保持用
        /// </summary>
        private float totalMoveLength;

        /// <summary>
        /// 入力情報の取得
        /// </summary>
        private bool isInputBegin;
        /// <summary>
        /// Set on every touched frame in Normal state; on release it triggers a snap to the index
        /// the drag reached.
        /// </summary>
        public bool isInputed;

        /// <summary>
        /// While true, arrows are hidden and arrow clicks, tile taps and drags are ignored;
        /// releasing a touch still resets and may snap.
        /// </summary>
        public bool InputiongIngibition { get; private set; }

        public void SetEnableInput(bool isEnable)
        {
            InputiongIngibition = !isEnable;
            UpdateArrow();
        }

        /// <summary>
        /// Accumulated drag distance of 0.5 or more makes OnButtonClicked ignore clicks, so a drag
        /// ending over a tile does not count as a tap.
        /// </summary>
        public bool IsInputing
        {
            get { return totalMoveLength >= 0.5f; }
        }

        /// <summary>
        /// Set when the already-centered tile is tapped; the caller reads it and clears it with
        /// CancelReqDecide.
        /// </summary>
        public bool IsReqDecide { get; private set; }

        public void CancelReqDecide()
        {
            IsReqDecide = false;
        }

        /// <summary>
        /// Index of the last playable quest, or -1 when there is none or no list. For example,
        /// playable flags T,T,F,T,F give 3. Quests after it cannot be reached by arrows or drag.
        /// </summary>
        private int lastIndex
        {
            get
            {
                if (questList == null)
                {
                    return -1;
                }

                int lastQuestIndex = -1;
                for (int i = 0; i < questList.Count; ++i)
                {
                    if (questList[i].IsPlayable)
                    {
                        lastQuestIndex = i;
                    }
                }

                return lastQuestIndex;
            }
        }

        private bool isPrevEnabled
        {
            get { return currentIndex > 0; }
        }
        private bool isNextEnabled
        {
            get { return currentIndex < lastIndex; }
        }

        /// <summary>
        /// Returns -1 when currentIndex is out of range, for example -1 from GetCurrentIndexToPos;
        /// questList must already be set.
        /// </summary>
        public int CurrentQuestId
        {
            get
            {
                if (0 <= currentIndex && currentIndex < questList.Count)
                {
                    return questList[currentIndex].QuestId;
                }

                return -1;
            }
        }

        public int SelectIndex { get { return currentIndex; } }

        private ChatRoot chatRoot;

        // Use this for initialization
        private void Awake()
        {
            // Without a prefab the pool arrays stay null, and UpdateList and UpdateObject return
            // early.
            if (ButtonPrefab == null)
            {
                return;
            }

            buttonRect = ButtonPrefab.GetComponent<RectTransform>();

            // ボタンサイズから必要なボタン個数を計算する
            float transWidth = TransRect.rect.width;
            float buttonWidth = buttonRect.rect.width + HorizontalMargin;
            // Pool size is floor(viewport width / pitch) + kAddMargin; for example, 1000 / 320
            // gives 3, plus 2 makes 5 buttons.
            int nButtonByTrans = ((int)(transWidth / buttonWidth)) + kAddMargin;
            int numButtons = nButtonByTrans;

            buttonRoots = new GameObject[numButtons];
            buttons = new BattleMenuSingleQuestButton[numButtons];
            for (int i = 0; i < buttonRoots.Length; i++)
            {
                buttonRoots[i] = InstantiatePrefab(ButtonPrefab, ButtonTopRoot, true);
                buttons[i] = buttonRoots[i].GetComponent<BattleMenuSingleQuestButton>();
            }

            // The button root's local x, passed to UpdateVisible as offsetPosX to shift the
            // visibility range.
            offsetX = ButtonTopRoot.transform.localPosition.x;

            RegisterButtons(gameObject);
        }

        private void Update()
        {
            switch (currentState)
            {
                case State.Normal:
                    UpdateInput();
                    break;
                case State.MoveNext:
                case State.MovePrev:
                    ExecMove();
                    break;
            }

        }


        /// <summary>
        /// Returns true when the button belongs to this list, even when a tile tap is ignored
        /// because a move is in progress.
        /// </summary>
        public bool OnButtonClicked(ButtonBase buttonPressed)
        {
            if (InputiongIngibition)
            {
                return false;
            }

            if (IsInputing)
            {
                return false;
            }

            switch (buttonPressed.ButtonID)
            {
                case EButtonID.BattleMenuNextQuest:
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1.0f, false);
                    OnNext();
                    return true;
                case EButtonID.BattleMenuPrevQuest:
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1.0f, false);
                    OnPrev();
                    return true;
                case EButtonID.BattleMenuQuestModeSelectIcon:
                    if (currentState == State.Normal)
                    {
                        var buttonScript = buttonPressed.GetComponent<BattleMenuSingleQuestButton>();
                        if (buttonScript != null)
                        {
                            int buttonIndex = buttonScript.ButtonIndex;
                            // Tapping the centered tile requests a decision; tapping any other
                            // tile scrolls to it.
                            if (buttonIndex == currentIndex)
                            {
                                IsReqDecide = true;
                                return true;
                            }

                            IsReqDecide = false;
                            AudioManager.PlaySystemSound((int)Sound.SeId.SE_01, 1.0f, false);
                            prevIndex = currentIndex;
                            ChangeCurrentQuest(buttonIndex, prevIndex);
                        }
                    }
                    return true;
            }

            return false;
        }

        /// <summary>
        /// currentIndex stays 0 when no quest matches initialQuestId.
        /// </summary>
        public void Setup(List<QuestStatusViewModel> questList, int initialQuestId)
        {
            this.questList = questList;

            currentIndex = 0;
            prevIndex = 0;
            for (int i = 0; i < questList.Count; ++i)
            {
                var item = questList[i];
                if (item.QuestId == initialQuestId)
                {
                    currentIndex = i;
                    break;
                }
            }
            if (currentIndex < 0)
            {
                currentIndex = questList.Count - 1;
            }

            // UpdateList snaps to currentIndex without animating, so the list starts already in
            // place.
            UpdateList();
            CancelReqDecide();
            currentState = State.Normal;
        }


        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 引数で渡されたボタンのクエストID
        /// </summary>
        /// <param name="buttonIndex"></param>
        /// <returns></returns>
        public int GetQuestButtonQuestId(int buttonIndex)
        {
            // buttonIndex indexes the button pool, not questList, and the result is the quest that
            // button last showed.
            var button = buttons[buttonIndex];
            return button.QuestId;
        }

        private void UpdateList()
        {
            if (buttons == null || buttons.Length <= 0)
            {
                return;
            }

            buttonControlList.Clear();
            float menuButtonSize = buttonRect.rect.width + HorizontalMargin;
            for (int i = 0; i < questList.Count; ++i)
            {
                ListButtonControl ctrl = new ListButtonControl();

                ctrl.questData = questList[i];

                // 座標は絶対的に決めまくる
                Vector3 vec = new Vector3(i * menuButtonSize, 0.0f, 0.0f);
                ctrl.SetPosition(vec);

                ctrl.IsVisible = true;
                ctrl.Index = i;

                buttonControlList.Add(ctrl);
            }

            // The order matters: hiding every pool button first makes all of them free, the forced
            // StartMove snaps currentPosX, and only then does UpdateObject hand buttons to the
            // visible slots.
            ResetAllButton();
            StartMove(kMoveSpeed, isForce: true);
            UpdateObject();
            UpdateArrow();
        }

        public void OnPrev()
        {
            if (InputiongIngibition)
            {
                return;
            }

            // UpdateObject runs while the state is still Normal, so the highlight moves to the new
            // index before StartMove switches to a moving state.
            if (isPrevEnabled)
            {
                prevIndex = currentIndex;
                currentIndex--;
                UpdateObject();
                UpdateArrow();
                StartMove(kMoveSpeed);
            }
        }

        public void OnNext()
        {
            if (InputiongIngibition)
            {
                return;
            }

            if (isNextEnabled)
            {
                prevIndex = currentIndex;
                currentIndex++;
                UpdateObject();
                UpdateArrow();
                StartMove(kMoveSpeed);
            }
        }

        public void ChangeCurrentQuest(int index, int oldIndex)
        {
            currentIndex = index;
            UpdateObject();
            UpdateArrow();
            // Each extra step adds 70% of the base speed; for example, jumping 3 slots gives 710 +
            // 710 × 2 × 0.7 = 1704.
            int moveNum = Mathf.Abs(currentIndex - oldIndex);
            if (moveNum <= 0)
            {
                moveNum = 1;
            }
            float moveSpeed = kMoveSpeed + (kMoveSpeed * (moveNum - 1) * 0.7f);
            StartMove(moveSpeed);
        }

        public void UpdateArrow()
        {
            // Arrows are shown only when input is allowed and a neighbor exists in that direction.
            PrevButton.gameObject.SetActive(!InputiongIngibition && isPrevEnabled);
            NextButton.gameObject.SetActive(!InputiongIngibition && isNextEnabled);
        }

        private void UpdateObject()
        {
            if (buttons == null)
            {
                return;
            }

            for (var i = 0; i < buttonControlList.Count; ++i)
            {
                // The highlight is shown only in Normal state; during a move every control is
                // deselected.
                if (currentState == State.Normal)
                {
                    buttonControlList[i].IsSelect = (currentIndex == i);
                }
                else
                {
                    buttonControlList[i].IsSelect = false;
                }

                buttonControlList[i].UpdateLocation(TransRect, currentPosX, offsetX);

                // A control that entered the range without a button takes a hidden pool button;
                // the last hidden one in array order wins. If none is free, it receives null.
                if (buttonControlList[i].isActive &&
                    buttonControlList[i].button == null)
                {
                    BattleMenuSingleQuestButton activeButton = null;
                    for (var j = 0; j < buttons.Length; ++j)
                    {
                        if (!buttons[j].IsVisible())
                        {
                            activeButton = buttons[j];
                        }
                    }
                    buttonControlList[i].AssignButton(activeButton);
                }
            }
        }

        /// <summary>
        /// スムーズに移動
        /// </summary>
        /// <param name="speed"></param>
        private void StartMove(float speed, bool isForce = false)
        {
            float menuButtonSize = buttonRect.rect.width + HorizontalMargin;
            // Target offset is -index × pitch; for example, index 2 with pitch 300 gives -600.
            targetPosX = currentIndex * -menuButtonSize;

            if (isForce)
            {
                currentPosX = targetPosX;
                currentState = State.Normal;
                return;
            }

            currentMoveSpeed = speed;
            // A target to the right of the current position means positive movement, which is
            // MovePrev.
            if (targetPosX > currentPosX)
            {
                currentState = State.MovePrev;
            }
            else
            {
                currentState = State.MoveNext;
            }
        }

        private void ResetAllButton()
        {
            if (buttons == null)
            {
                return;
            }

            for (int i = 0; i < buttons.Length; ++i)
            {
                buttons[i].SetVisible(false);
            }

            for (int i = 0; i < buttonControlList.Count; ++i)
            {
                buttonControlList[i].AssignButton(null);
            }
        }

        private void ExecMove()
        {
            {
                // Step size is speed × GameDeltaTime, negated for MoveNext.
                float movement = currentMoveSpeed * Engine.GameDeltaTime;
                if (currentState == State.MoveNext)
                {
                    movement = movement * -1;
                }

                currentPosX += movement;
            }

            bool isEnded = false;
            if (currentState == State.MovePrev)
            {
                // Arrival is detected once the position reaches or passes the target. The
                // overshoot is then clamped to the target, and the drag state is reset.
                isEnded = (targetPosX <= currentPosX);
            }
            else
            {
                isEnded = (targetPosX >= currentPosX);
            }

            if (isEnded)
            {
                isInputed = false;
                isInputBegin = false;
                totalMoveLength = 0f;
                currentPosX = targetPosX;
                currentState = State.Normal;
            }

            UpdateObject();
        }

        /// <summary>
        /// 入力判定
        /// </summary>
        private void UpdateInput()
        {
            // On release after a drag, the list snaps to the index that UpdateMove derived from
            // the drag position.
            if (InputManager.IsInputNone(0, true))
            {
                if (isInputed)
                {
                    ChangeCurrentQuest(currentIndex, prevIndex);
                    prevIndex = currentIndex;
                }
                totalMoveLength = 0f;
                isInputed = false;
                isInputBegin = false;
                return;
            }

            if (InputiongIngibition)
            {
                // 入力禁止中はドラッグ入力も受付け無し。
                return;
            }

            isInputed = true;

            Vector2 checkInputPos = InputManager.GetPosition(0);

            // Touches outside the viewport move nothing, but isInputed is already set, so
            // releasing still snaps.
            if (TransRect != null)
            {
                Vector3 inputWorld = Engine.UiCamera.ScreenToWorldPoint(checkInputPos);
                if (!TransRect.rect.Contains(inputWorld - TransRect.position))
                {
                    return;
                }
            }
            if (IsContainsChatWindow(checkInputPos))
            {
                return;
            }

            // The first touched frame only records the start point; movement begins on the next
            // frame.
            if (!isInputBegin)
            {
                oldInputPos = checkInputPos;
                isInputBegin = true;
                return;
            }

            // The horizontal screen-pixel delta is applied to currentPosX unchanged.
            float moveX = (checkInputPos - oldInputPos).x;
            oldInputPos = checkInputPos;
            UpdateMove(moveX);
        }

        private bool IsContainsChatWindow(Vector2 inputPos)
        {
            // The chat root is looked up lazily and cached once found; with no chat, touches are
            // never excluded.
            if (chatRoot == null)
            {
                var globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
                chatRoot = globalMenuUi == null ? null : globalMenuUi.Chat;
            }
            if (chatRoot == null)
            {
                return false;
            }
            return chatRoot.IsContainChatWindow(inputPos);
        }

        private void UpdateMove(float movementX)
        {
            {
                float newPosX = currentPosX + movementX;

                // 端点時の位置はImageWidth/2
                float menuButtonSize = buttonRect.rect.width + HorizontalMargin;
                // The drag range runs from half a pitch past the first slot to half a pitch past
                // the last playable one. For example, pitch 300 and lastIndex 4 allow 150 down to
                // -1350. A step that would leave this range is dropped entirely.
                float prevEdge = (menuButtonSize) * 0.5f;
                float nextEdge = lastIndex * -menuButtonSize + -menuButtonSize * 0.5f;
                if (newPosX > prevEdge || newPosX < nextEdge)
                {
                    return;
                }
            }

            totalMoveLength += Mathf.Abs(movementX);
            currentPosX += movementX;
            UpdateObject();

            // After moving, currentIndex becomes the quest whose tile is nearest the origin.
            currentIndex = GetCurrentIndexToPos(currentPosX);
        }

        /// <summary>
        /// ドラッグ中にindex切り替わる現象に対処
        /// </summary>
        /// <param name="posX"></param>
        /// <returns></returns>
        private int GetCurrentIndexToPos(float posX)
        {
            // Scans only controls that hold a button and picks the one whose button local x is
            // closest to 0. Ties keep the earlier index, and the result is -1 when no control
            // holds a button.
            float position = 0.0f;
            int nearestIndex = -1;
            float distance = 0.0f;
            for (int i = 0; i < buttonControlList.Count; ++i)
            {
                if (buttonControlList[i].button == null)
                {
                    continue;
                }

                Vector3 bPos = buttonControlList[i].button.GetPosition();
                float v = Mathf.Abs(position - bPos.x);
                if (nearestIndex < 0 ||
                    (v < distance))
                {
                    distance = v;
                    nearestIndex = i;
                }
            }

            return nearestIndex;
        }
    }
}
