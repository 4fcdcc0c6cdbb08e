/*
 * Shows a strip of quest buttons that slides sideways for one quest group, with the current quest
 * in the middle and its neighbours on either side. Setup fills QuestList with the group's playable
 * quests and picks the current index, and UpdateList maps that index onto the buttons. Each frame
 * Update does one of two things: it follows a touch drag and springs the strip back to rest
 * (ExecNone), or it runs a slide that speeds up (ExecChanging). A slide is started by the arrow
 * buttons or by dragging past a threshold. A slide has two phases: halfway it shifts currentIndex,
 * refills the buttons and moves the root, then it runs on to zero.
 */
using System.Collections.Generic;
using Machikoro;
using UnityEngine;

namespace UI
{
    public class BattleMenuQuestList : EngineBehaviour
    {
        /// <summary>
        /// Holds only the playable quests from the group, in the order the status collection lists
        /// them; currentIndex indexes into this list.
        /// </summary>
        private List<QuestStatusViewModel> QuestList = new List<QuestStatusViewModel>();
        /// <summary>
        /// Added to each button index so that button 0 shows the quest before the current one; with
        /// three buttons and currentIndex 4, the buttons show quests 3, 4 and 5.
        /// </summary>
        private const int FirstButtonIndexOffset = -1;
        /// <summary>
        /// Distance the root moves per frame while it springs back to its rest position after a
        /// drag; it is not scaled by frame time.
        /// </summary>
        private static float kPrevMoveSpeed = 25f;
        
        public ButtonBase PrevButton;
        public ButtonBase NextButton;

        public GameObject QuestButtonRoot;
        public RectTransform SlideRange;

        public GameObject QuestPrefab;
        public GameObject[] QuestRoot;
        /// <summary>
        /// Holds one button per QuestRoot entry, created once by ResetButton. The slide code reads
        /// entries 0, 1 and 2, so at least three roots are expected.
        /// </summary>
        private BattleMenuQuestButton[] buttons;

        /// <summary>
        /// When true, ExecNone returns before it reads touches or springs back, so the strip stays
        /// still; a slide already running is not affected.
        /// </summary>
        public bool InputiongIngibition { get; set; }
        // 入力中
        public bool IsInputing { get; private set; }

        private int lastIndex
        {
            get { return QuestList != null ? QuestList.Count - 1 : -1; }
        }

        private bool isPrevEnabled
        {
            get { return currentIndex > 0; }
        }

        /// <summary>
        /// Both arrow states come from currentIndex; with an empty list currentIndex and lastIndex
        /// are both -1, so both arrows are off.
        /// </summary>
        private bool isNextEnabled
        {
            get { return currentIndex < lastIndex; }
        }

        // 現在のインデックス
        private int currentIndex;

        /// <summary>
        /// The buttons are created in Awake so Setup can fill them before Start runs; the root's x
        /// at this moment is kept as the rest position that ExecNone returns to.
        /// </summary>
        void Awake()
        {
            ResetButton();

            if (QuestButtonRoot != null)
            {
                changingStartPosX = QuestButtonRoot.transform.position.x;
            }
        }

        void Start()
        {
            RegisterButtons(gameObject);
        }

        /// <summary>
        /// Does nothing once buttons exists, so UpdateList can call it every time. If QuestPrefab
        /// or QuestRoot is missing, buttons stays null.
        /// </summary>
        void ResetButton()
        {
            if (buttons != null)
            {
                return;
            }

            if (QuestPrefab != null && QuestRoot != null)
            {
                buttons = new BattleMenuQuestButton[QuestRoot.Length];

                for (int buttonIndex = 0; buttonIndex < QuestRoot.Length; ++buttonIndex)
                {
                    GameObject buttonObject = InstantiatePrefab(QuestPrefab, QuestRoot[buttonIndex], false);
                    buttons[buttonIndex] = buttonObject.GetComponent<BattleMenuQuestButton>();
                }
            }
        }

        /// <summary>
        /// None covers both idle and dragging; the other two values are the two phases of a slide,
        /// before and after the list is shifted.
        /// </summary>
        private ChangingState changingState = ChangingState.None;
        private enum ChangingState
        {
            None,
            TargetChangePoint,
            TargetTerminal,
        }

        private float changingStartPosX;

        void Update()
        {
            switch (changingState)
            {
                case ChangingState.None:
                    ExecNone();
                    break;

                default:
                    ExecChanging();
                    break;
            }
        }

        /// <summary>
        /// Returns -1 when currentIndex is outside QuestList, which is the case after Setup finds
        /// no playable quest.
        /// </summary>
        public int CurrentQuestId
        {
            get
            {
                if (0 <= currentIndex && currentIndex < QuestList.Count)
                {
                    return QuestList[currentIndex].QuestId;
                }

                return -1;
            }
        }

        // 初期化
        public void Setup(int questGroupId, int initialQuestId)
        {
            // Rebuilds the list from scratch on each call. Example: playable ids 10, 20 and 30
            // with initialQuestId 20 give currentIndex 1; with an id that is not in the list, the
            // fallback below picks index 2, the last quest.
            QuestList.Clear();
            currentIndex = -1;

            var statusList = MachikoroClient.ViewModel.GetQuestGroupStatus(questGroupId);
            if (statusList != null)
            {
                foreach (var pair in statusList)
                {
                    var status = pair.Value;
                    // Null entries and quests that are not playable are skipped, so they never
                    // take a slot.
                    if (status != null && status.IsPlayable)
                    {
                        QuestList.Add(status);

                        if (status.QuestId == initialQuestId)
                        {
                            currentIndex = QuestList.Count - 1;
                        }
                    }
                }
            }

            // Falls back to the last playable quest when the requested id was not found; with no
            // playable quests currentIndex stays -1.
            if (currentIndex < 0 && QuestList.Count > 0)
            {
                currentIndex = QuestList.Count - 1;
            }

            UpdateList();
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public int GetQuestButtonQuestId(int buttonIndex)
        {
            var questButton = buttons[buttonIndex];
            return questButton.QuestId;
        }

        /// <summary>
        /// Redraws every button from currentIndex and sets the arrow visibility again;
        /// StartChangeList hides the arrows during a slide, and ChangeList calls this method to
        /// bring them back.
        /// </summary>
        private void UpdateList()
        {
            ResetButton();

            // 表示更新
            for (int buttonIndex = 0; buttonIndex < buttons.Length; ++buttonIndex)
            {
                // For currentIndex 0, button 0 gets questIndex -1 and is hidden.
                int questIndex = buttonIndex + currentIndex + FirstButtonIndexOffset;
                SetQuestButtonData(buttonIndex, questIndex);
            }

            // ボタンの有効・無効
            PrevButton.gameObject.SetActive(isPrevEnabled);
            NextButton.gameObject.SetActive(isNextEnabled);
        }

        private void SetQuestButtonData(int buttonIndex, int questIndex)
        {
            var questButton = buttons[buttonIndex];

            // Buttons whose index falls outside QuestList are turned off instead of filled, which
            // leaves empty slots at the ends of the list.
            bool isValidData = (QuestList != null && 0 <= questIndex && questIndex < QuestList.Count);
            questButton.transform.gameObject.SetActive(isValidData);

            if (isValidData)
            {
                var questId = QuestList[questIndex].QuestId;
                // The second value passed to SetQuestId is always 0 here.
                var redNum = 0;

                questButton.SetQuestId(questId, redNum);
            }
        }

        /// <summary>
        /// Returns true only for the two quest arrow IDs, so the caller knows the press was
        /// handled; the sound plays before onPrev or onNext checks whether the move is allowed.
        /// </summary>
        public bool OnButtonClicked(ButtonBase buttonPressed)
        {
            switch (buttonPressed.ButtonID)
            {
                case EButtonID.BattleMenuNextQuest:
                    AudioManager.PlaySystemSound(3);
                    onNext();
                    return true;

                case EButtonID.BattleMenuPrevQuest:
                    AudioManager.PlaySystemSound(3);
                    onPrev();
                    return true;
            }

            return false;
        }

        // 前へのボタンが押されたときに呼ばれます
        void onPrev()
        {
            // The guard ignores the press at the first quest.
            if (!isPrevEnabled)
            {
                return;
            }

            StartChangeList(isTargetMovePrev: true);
        }

        // 次へのボタンが押されたときに呼ばれます
        void onNext()
        {
            if (!isNextEnabled)
            {
                return;
            }

            StartChangeList(isTargetMovePrev: false);
        }

        private bool isMovePrev = false;
        private float targetPosX;
        private float targetDistance;

        private float changingMaxSpeed = 1F;
        private float changingSpeed = 1F;

        /// <summary>
        /// Sets up phase one of a slide. A prev slide moves the root right with positive speeds
        /// until it passes half the middle button's width; a next slide moves it left, to minus
        /// half. targetDistance starts at the x of button 0 (prev) or button 2 (next). ExecChanging
        /// later adds targetPosX to it, and ChangeList moves the root there. The arrows stay hidden
        /// until UpdateList runs again.
        /// </summary>
        void StartChangeList(bool isTargetMovePrev, float startSpeed = 4500F)
        {
            isMovePrev = isTargetMovePrev;

            // Clearing the drag state keeps ExecNone from resuming an old drag or coasting on old
            // momentum after the slide ends.
            isInputBegin = false;
            currentMovementX = 0F;

            changingState = ChangingState.TargetChangePoint;

            if (isMovePrev)
            {
                targetPosX = buttons[1].GetWidth() * 0.5F;

                changingMaxSpeed = 4920F;
                changingSpeed = startSpeed;
                targetDistance = buttons[0].GetPosition().x;
            }
            else
            {
                targetPosX = buttons[1].GetWidth() * -0.5F;

                changingMaxSpeed = -4920F;
                changingSpeed = startSpeed * -1F;
                targetDistance = buttons[2].GetPosition().x;
            }

            AudioManager.PlaySystemSound(6);
            PrevButton.gameObject.SetActive(false);
            NextButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Switches to phase two: it shifts currentIndex by one and refills the buttons so the new
        /// current quest is in the middle. It then moves the root straight to targetDistance and
        /// sets the target to 0, so ExecChanging keeps going the same way and stops at rest.
        /// </summary>
        private void ChangeList(bool isTargetMovePrev)
        {
            if (isTargetMovePrev)
            {
                currentIndex--;
            }
            else
            {
                currentIndex++;
            }

            UpdateList();

            var pos = QuestButtonRoot.transform.position;
            QuestButtonRoot.transform.position = new Vector3(targetDistance, pos.y, pos.z);

            targetPosX = 0F;

            changingState = ChangingState.TargetTerminal;
        }

        private bool isInputBegin;
        private Vector2 oldInputPos;
        private float currentMovementX;

        /// <summary>
        /// Touches outside SlideRange or over the chat window are ignored without resetting the
        /// drag. The first accepted frame only records the position; later frames pass the x
        /// change, times 1.15, to UpdateMove. Example: a move of 20 pixels gives movementX 23.
        /// </summary>
        void UpdateInput()
        {
            Vector2 inputPos = InputManager.GetPosition(0);

            if (SlideRange != null)
            {
                var worldPoint = Engine.UiCamera.ScreenToWorldPoint(inputPos);
                // The point is taken relative to SlideRange's world position before it is tested
                // against the rect.
                var localPoint = worldPoint - SlideRange.position;

                if (!SlideRange.rect.Contains(localPoint))
                {
                    return;
                }
            }

            if (IsContainsChatWindow(inputPos))
            {
                return;
            }

            if (!isInputBegin)
            {
                oldInputPos = inputPos;

                isInputBegin = true;
                currentMovementX = 0F;

                return;
            }

            float movementX = (inputPos - oldInputPos).x * 1.15F;
            oldInputPos = inputPos;

            UpdateMove(movementX);
        }

        private ChatRoot chatRoot = null;
        /// <summary>
        /// Finds the chat root on first use and keeps it; while the lookup returns null it tries
        /// again on every call and reports no overlap.
        /// </summary>
        private bool IsContainsChatWindow(Vector2 inputPos)
        {
            if (chatRoot == null)
            {
                var ui = UIManager.Instance.GetGlobalMenuUi();
                chatRoot = (ui == null) ? null : ui.Chat;
            }

            if (chatRoot == null)
            {
                return false;
            }

            return chatRoot.IsContainChatWindow(inputPos);
        }

        /// <summary>
        /// Either moves the root by movementX or, once the new x is at least 30% of the middle
        /// button's width away from zero, starts a slide instead. Example: width 200 gives a change
        /// point of 60, so a drag to x = 65 starts a prev slide with start speed |movementX × 35|;
        /// a movementX of 23 gives 805. A drag past that point toward an end of the list returns
        /// without moving the root.
        /// </summary>
        private void UpdateMove(float movementX)
        {
            currentMovementX = movementX;

            var position = QuestButtonRoot.transform.position;
            float nextPosX = position.x + movementX;
            // IsInputing becomes true once the new x is 0.1 or more away from zero.
            if (0.1F <= Mathf.Abs(nextPosX))
            {
                IsInputing = true;
            }

            float changePointX = buttons[1].GetWidth() * 0.3F;
            if (changePointX <= Mathf.Abs(nextPosX))
            {
                bool isTargetMovePrev = (nextPosX >= 0F);

                if (isTargetMovePrev && !isPrevEnabled        // 前へ
                    || !isTargetMovePrev && !isNextEnabled    // 次へ
                    )
                {
                    // 移動可能ではない
                    return;
                }

                float startSpeed = Mathf.Abs(movementX * 35F);
                StartChangeList(isTargetMovePrev, startSpeed);

                // Blocks further drag input until every touch is released, so one swipe starts
                // only one slide.
                isLocalInptingInhibition = true;
            }
            else
            {
                QuestButtonRoot.transform.position = new Vector3(nextPosX, position.y, position.z);
            }
        }

        private bool isLocalInptingInhibition;

        /// <summary>
        /// Runs while idle. While a touch is down, it passes the drag on unless this same touch
        /// already started a slide. After release, it first coasts on any positive leftover
        /// movement, cutting it by 2.5 per frame (for example 10, 7.5, 5, 2.5); coasting can itself
        /// start a slide. After that it moves the root 25 per frame toward changingStartPosX and
        /// clamps so it does not pass it.
        /// </summary>
        void ExecNone()
        {
            IsInputing = false;

            if (InputiongIngibition)
            {
                return;
            }

            const bool isTouchAll = true;
            if (!InputManager.IsInputNone(0, isTouchAll))
            {
                if (!isLocalInptingInhibition)
                {
                    UpdateInput();
                }

                return;
            }

            isLocalInptingInhibition = false;
            isInputBegin = false;
            
            if (currentMovementX > 0F)
            {
                UpdateMove(currentMovementX);
                currentMovementX -= 2.5F;
                return;
            }

            var position = QuestButtonRoot.transform.position;

            // The direction is chosen by the sign of x against zero, while the clamp compares
            // against changingStartPosX.
            bool isPrevMove = (position.x >= 0F);
            float moveSpeed = kPrevMoveSpeed * (isPrevMove ? -1F : 1F);

            float nextPosX = position.x + moveSpeed;
            if (isPrevMove && nextPosX <= changingStartPosX ||
                !isPrevMove && nextPosX >= changingStartPosX)
            {
                nextPosX = changingStartPosX;
            }

            QuestButtonRoot.transform.position = new Vector3(nextPosX, position.y, position.z);
        }

        /// <summary>
        /// Each frame moves the root by changingSpeed × GameDeltaTime, then raises the speed by
        /// half, capped at changingMaxSpeed. Example: 4500 would become 6750, which is over the
        /// cap, so the speed is 4920 from the second frame on; a drag start of 805 grows to 1207.5,
        /// then 1811.25, and so on until capped. The slide continues until the root passes
        /// targetPosX in its direction of travel.
        /// </summary>
        void ExecChanging()
        {
            IsInputing = true;

            float addMove = changingSpeed * Engine.GameDeltaTime;
            Vector3 position = QuestButtonRoot.transform.position;
            float posX = position.x + addMove;

            QuestButtonRoot.transform.position = new Vector3(posX, position.y, position.z);

            float addSpeed = (changingSpeed * 0.5F);
            changingSpeed += addSpeed;

            if (Mathf.Abs(changingSpeed) >= Mathf.Abs(changingMaxSpeed))
            {
                changingSpeed = changingMaxSpeed;
            }

            if (isMovePrev)
            {
                if (posX < targetPosX)
                {
                    return;
                }
            }
            else
            {
                if (posX > targetPosX)
                {
                    return;
                }
            }

            // At the end of phase one, the target offset is added to targetDistance and ChangeList
            // starts phase two. At the end of phase two, the root is set exactly to targetPosX (0)
            // and the state goes back to None, which hands control back to ExecNone.
            if (changingState == ChangingState.TargetChangePoint)
            {
                targetDistance += targetPosX;
                ChangeList(isMovePrev);
            }
            else
            {
                QuestButtonRoot.transform.position = new Vector3(targetPosX, position.y, position.z);
                changingState = ChangingState.None;
            }
        }
        
    }
}
