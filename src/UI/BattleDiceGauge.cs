/*
 * Runs the battle dice gauge: while the gauge button is held, a marker (EffectRoot) sweeps back
 * and forth, and its x position becomes a dice total of 1 to 6 or 2 to 12. SetInfo has to run
 * first, because it stores the battle context and player and picks the active DiceGauges entry
 * from the map width. A press starts the sweep, a click stops it and locks the result
 * (MeterStoped), and leaving the button resets it. The ForDrag methods give the linked
 * BattleDragDice the same steps. ShowMenu, ShowMenuForPurchase and HideMenu slide the panel in and
 * out and choose which parts show.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;
using Machikoro.Battle;

namespace UI
{
    public class BattleDiceGauge : EngineInitializeBehaviour
    {
        //モデルのアニメーション
        public Animator Animator;
        /// <summary>
        /// One gauge layout per map size. gaugeIndex picks the one that is shown and driven: 1 when
        /// MapWidth is above 6, otherwise 0.
        /// </summary>
        public DiceGaugeComponent[] DiceGauges;
        private int gaugeIndex;

        //相手のインカム表示用
        public DiceGaugeComponent[] OtherGauges;
        /// <summary>
        /// Last value passed to SetOtherGaugesVisible; the view-all button toggles from it.
        /// </summary>
        private bool othersVisible;

        //ゲージのスピード
        private float currentSpeed;

        //解説ウィンドウ
        public GameObject TextWindowRoot;
        public Text TextWindow;

        //ダブル振るかのボタン
        public GameObject RollButtonRoot;

        //サイコロの数表示
        public GameObject SingleDiceBG;
        public GameObject SingleDiceButton;
        public ParticleSystem SingleDiceButtonParticle;
        public GameObject DoubleDiceBG;
        public GameObject DoubleDiceButton;
        public ParticleSystem DoubleDiceButtonParticle;
        public GameObject ChangeDiceButton;

        /// <summary>
        /// State hashes are computed once, so Animator.Play can jump straight to each in or out
        /// animation by its full layer path.
        /// </summary>
        private static readonly int AnimationNameHash_BattleDiceGaugeIn = Animator.StringToHash("Base Layer.BattleDiceGaugeIn");
        private static readonly int AnimationNameHash_BattleDiceGaugeBuyListIn = Animator.StringToHash("Base Layer.BattleDiceGaugeBuyListIn");
        private static readonly int AnimationNameHash_BattleDiceGaugeBuyListOut = Animator.StringToHash("Base Layer.BattleDiceGaugeBuyListOut");
        private static readonly int AnimationNameHash_BattleDiceGaugeOut = Animator.StringToHash("Base Layer.BattleDiceGaugeOut");

        //機能thumbnail
        public GameObject[] ToggleObjects;

        //プレイヤーカラーでのマテリアル変更用
        public Image[] PlayerColorBG;

        public RectTransform EffectRoot;

        private BattleDragDice DragDice;
        public BattleDiceRoll DiceRoll;

        /// <summary>
        /// Gives the shared DiceRoll to the drag handler before storing it. ShowMenu, SetDiceNum,
        /// IsDraggingDice and EnableDiceInput all go through DragDice, so this must be called
        /// before them.
        /// </summary>
        public void SetDragDice(BattleDragDice drag)
        {
            drag.DiceRoll = DiceRoll;
            DragDice = drag;
        }

        public bool IsDraggingDice()
        {
            return DragDice.IsDraggingDice();
        }

        /// <summary>
        /// Set only by SetInfo; HideMenu reads it to choose the buy-list out animation over the
        /// normal one.
        /// </summary>
        private bool isPurchaseMode;

        public bool IsPurchaseMode
        {
            get
            {
                return isPurchaseMode;
            }
        }


        public Sprite[] SpriteList;

        public Material[] MaterialList;

        /// <summary>
        /// The dice count, 1 or 2, sets the gauge speed, both sweep ends, the clamp range in
        /// GetMeterValue and the incomes the gauges show.
        /// </summary>
        private int diceNum;

        public int DiceNum
        {
            get
            {
                return diceNum;
            }
        }

        /// <summary>
        /// The meter has three states: idle (both flags false), sweeping (meterMoving) and stopped
        /// with a result (meterStoped). movingUp gives the sweep direction and is true while the
        /// marker heads toward GetEndPos.
        /// </summary>
        private bool meterMoving;
        private bool meterStoped;
        private bool movingUp;

        public bool MeterStoped
        {
            get
            {
                return meterStoped;
            }
        }

        private bool isVisible;

        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
        }

        /// <summary>
        /// True from a gauge button press until the next click or exit on that button.
        /// </summary>
        private bool isTouched;

        public bool IsTouched
        {
            get
            {
                return isTouched;
            }
        }

        private bool forPlayer;

        /// <summary>
        /// Set by ShowMenu; when true, the player gets no dice-change button.
        /// </summary>
        private bool isDiceNumFixed;

        private int diceValueOffset;

        private enum GaugeStatus
        {
            Normal,
            Danger,
            Disable,
            Reach,
            Recommend,
        }

        public enum IconStatus
        {
            Normal,
            Danger,
            Reach,
            Recommend,
            Warning,
            Hatena,
        }

        public enum Sprites
        {
            Normal_l,
            Normal_l_on,
            Normal_m,
            Normal_m_on,
            Normal_r,
            Normal_r_on,
            Normal_tab,
            Normal_tab_under,
            Danger_l,
            Danger_l_on,
            Danger_m,
            Danger_m_on,
            Danger_r,
            Danger_r_on,
            Danger_tab,
            Danger_tab_under,
            Reach_l,
            Reach_l_on,
            Reach_m,
            Reach_m_on,
            Reach_r,
            Reach_r_on,
            Reach_tab,
            Reach_tab_under,
            Recommend_l,
            Recommend_l_on,
            Recommend_m,
            Recommend_m_on,
            Recommend_r,
            Recommend_r_on,
            Recommend_tab,
            Recommend_tab_under,
            Disable_l,
            Disable_m,
            Disable_r,
            Icon_Warning,
            Icon_Danger,
            Icon_Reach,
            Icon_Recommend,
            Icon_Hatena,
        }

        private BattleContext battleContext;
        private int playerIndex;

        /// <summary>
        /// When set, the marker stays hidden, a press starts no sweep, and a click stops the meter
        /// at once.
        /// </summary>
        private bool noGaugeEffect;
        /// <summary>
        /// When true, Update drives DragDice each frame. ShowMenu sets it to forPlayer;
        /// ShowMenuForPurchase, HideMenu(true) and StopDragUpdate clear it.
        /// </summary>
        private bool updateDrag;

        public bool IsHiding
        {
            get;
            private set;
        }

        public FlickGesture HidingFlick
        {
            get;
            private set;
        }

        /// <summary>
        /// Resets the hiding state and creates the flick gesture before registering the buttons
        /// under this object.
        /// </summary>
        private void Awake()
        {
            IsHiding = false;
            HidingFlick = new FlickGesture();
            RegisterButtons(gameObject);
        }

        /// <summary>
        /// Plays one system sound for an upward sweep and another for a downward one; it runs when
        /// a sweep starts and at each bounce.
        /// </summary>
        protected void PlayMovingSound()
        {
            if (movingUp)
            {
                AudioManager.PlaySystemSound(509, 1.0f, false);
            }
            else
            {
                AudioManager.PlaySystemSound(508, 1.0f, false);
            }
        }

        protected override void Update()
        {
            base.Update();

            if (updateDrag)
            {
                DragDice.Update();
            }

            // Moves the marker by speed times game delta time and bounces it off the ends. The
            // overshoot is mirrored back: if endPos.x is 100 and the step lands at 104, the marker
            // is set to 96 and turns down, so a long frame loses no distance.
            if (meterMoving)
            {
                Vector3 pos = EffectRoot.position;

                if (movingUp)
                {
                    pos.x += currentSpeed * Engine.GameDeltaTime;
                    Vector3 endPos = GetEndPos();
                    if (pos.x >= endPos.x)
                    {
                        pos.x = endPos.x - (pos.x - endPos.x);
                        movingUp = false;
                        PlayMovingSound();
                    }
                }
                else
                {
                    pos.x -= currentSpeed * Engine.GameDeltaTime;
                    Vector3 startPos = GetStartPos();
                    if (pos.x <= startPos.x)
                    {
                        pos.x = startPos.x + (startPos.x - pos.x);
                        movingUp = true;
                        PlayMovingSound();
                    }
                }
                EffectRoot.position = pos;

                int meterValue = GetMeterValue();
                if (prevFrameMeterValue != meterValue)
                {
                    // Tabs are indexed by value minus one, so a total of 7 lights tab 6.
                    // prevFrameMeterValue starts at 0, meaning no tab is lit, so the first change
                    // stops nothing.
                    int stopIndex = prevFrameMeterValue - 1;
                    if (prevFrameMeterValue > 0)
                    {
                        DiceGauges[gaugeIndex].StopTabAnimation(stopIndex);
                    }

                    int index = meterValue - 1;
                    DiceGauges[gaugeIndex].PlayTabAnimation(index);

                    prevFrameMeterValue = meterValue;
                }
            }
        }

        /// <summary>
        /// Stores the context, player and mode, then rebuilds the panel: the gauge for the map
        /// width, the player-colour material on every background, the hint text and both income
        /// rows. A null context returns at once and keeps the earlier state. SetDiceNum calls this
        /// again so the incomes follow the new dice count.
        /// </summary>
        public void SetInfo(BattleContext context, int player, bool isPurchase = false)
        {
            if (context == null)
            {
                return;
            }
            battleContext = context;
            playerIndex = player;
            isPurchaseMode = isPurchase;

            if (battleContext.Settings.MapWidth > 6)
            {
                gaugeIndex = 1;
            }
            else
            {
                gaugeIndex = 0;
            }
            for (int i = 0; i < DiceGauges.Length; ++i)
            {
                DiceGauges[i].SetGaugeVisible(gaugeIndex == i, isPurchaseMode);
            }

            int playerColor = (int)context.Players[playerIndex].PlayerColorIndex;
            Material[] mats = MaterialList;
            for (int i = 0; i < PlayerColorBG.Length; ++i)
            {
                PlayerColorBG[i].material = mats[playerColor];
            }

            // pointTo is the number of coins still missing for the cheapest unbuilt landmark: a
            // price of 22 with 16 coins gives 6 and the points-to text. With no such landmark the
            // price is 0, so pointTo is 0 or less.
            CardViewModel landmark = battleContext.GetCheapestInactiveLandmark();
            int price = (landmark != null) ? landmark.BattlePrice : 0;
            int pointTo = price - battleContext.Players[player].Coin;
            if (pointTo > 0)
            {
                TextWindow.text = ResourceManager.BattleTextTable.GetFormatText("PointToLandmark", pointTo, landmark.Name);
            }
            else
            {
                if (battleContext.Players[player].CanBuildLandmark())
                {
                    TextWindow.text = ResourceManager.BattleTextTable.GetFormatText("CanBuildLandmark", landmark.Name);
                }
                else
                {
                    TextWindow.text = ResourceManager.BattleTextTable.GetFormatText("CantBuildLandmark");
                }
            }

            // The opponent is the first player index that differs from the given player, or 0 if
            // none is found; its income row is drawn with the last argument true.
            int other = 0;
            for (int i = 0; i < battleContext.PlayerCount; ++i)
            {
                if (i != player)
                {
                    other = i;
                    break;
                }
            }

            DiceGauges[gaugeIndex].UpdateIncomes(battleContext, player, player, diceNum, false);
            DiceGauges[gaugeIndex].UpdateIncomes(battleContext, other, player, diceNum, true);
        }

        /// <summary>
        /// Redraws the same two income rows as the end of SetInfo, for the rolling player seen by
        /// viewPlayer, using the stored context and active gauge.
        /// </summary>
        public void ShowIncomeValues(BattleContext context, int dicePlayer, int viewPlayer)
        {
            int other = 0;
            for (int i = 0; i < battleContext.PlayerCount; ++i)
            {
                if (i != dicePlayer)
                {
                    other = i;
                    break;
                }
            }

            DiceGauges[gaugeIndex].UpdateIncomes(battleContext, dicePlayer, viewPlayer, diceNum, false);
            DiceGauges[gaugeIndex].UpdateIncomes(battleContext, other, viewPlayer, diceNum, true);
        }

        /// <summary>
        /// Switches the dice count and resets the gauge for it: both dice buttons are hidden, the
        /// matching background shows, the speed for that count is taken, the marker returns to its
        /// start and the incomes refresh. A value other than 1 or 2 keeps the old speed. The dice
        /// model is only swapped while the object is active in the hierarchy.
        /// </summary>
        public void SetDiceNum(int dice)
        {
            diceNum = dice;

            SingleDiceButton.SetActive(false);
            DoubleDiceButton.SetActive(false);
            SingleDiceBG.SetActive(diceNum == 1);
            DoubleDiceBG.SetActive(diceNum == 2);

            if (diceNum == 1)
            {
                currentSpeed = DiceGauges[gaugeIndex].GaugeSpeed;
            }
            else if (diceNum == 2)
            {
                currentSpeed = DiceGauges[gaugeIndex].GaugeSpeedTwo;
            }

            EffectRoot.position = GetStartPos();
            SetInfo(battleContext, playerIndex, isPurchaseMode);

            //ダブル判定　変更ボタンによる、ダイスを切り替える
            if (gameObject.activeInHierarchy)
            {
                DragDice.ShowDice(diceNum);
            }
        }

        /// <summary>
        /// Begins an upward sweep from wherever the marker is and clears any stopped result; any
        /// count other than 1 takes GaugeSpeedTwo. ButtonPressed also calls this during a sweep,
        /// which turns the marker back upward.
        /// </summary>
        public void StartMeter()
        {
            meterMoving = true;
            movingUp = true;
            meterStoped = false;

            if (diceNum == 1)
            {
                currentSpeed = DiceGauges[gaugeIndex].GaugeSpeed;
            }
            else
            {
                currentSpeed = DiceGauges[gaugeIndex].GaugeSpeedTwo;
            }

            PlayMovingSound();
        }

        //ゲージの停止のキャンセル
        public void CancelMeter()
        {
            meterStoped = false;
        }

        /// <summary>
        /// Freezes the marker where it is. MeterStoped then blocks new sweeps and dice changes
        /// until CancelMeter or a show call clears it.
        /// </summary>
        public void StopMeter()
        {
            meterMoving = false;
            meterStoped = true;
        }

        /// <summary>
        /// Maps the marker's x to a dice total. x runs from -GaugeSize to +GaugeSize, is shifted to
        /// 0..2*GaugeSize and is split into one band per tab. For example, GaugeSize 300 with 12
        /// tabs gives bands of 50: x = -250 yields 50/50 + 1 = 2, and x = 0 yields 7. The result is
        /// clamped to 1..6 for one die and 2..12 for two; other counts are not clamped.
        /// </summary>
        public int GetMeterValue()
        {
            float movePos = EffectRoot.position.x;
            float gaugeSize = DiceGauges[gaugeIndex].GaugeSize;
            movePos += gaugeSize;
            float per = gaugeSize * 2.0f / DiceGauges[gaugeIndex].TabList.Length;
            int returnValue = Mathf.FloorToInt(movePos / per) + 1;

            if (diceNum == 1)
            {
                returnValue = Mathf.Clamp(returnValue, 1, 6);
            }
            else if (diceNum == 2)
            {
                returnValue = Mathf.Clamp(returnValue, 2, 12);
            }

            return returnValue;
        }

        /// <summary>
        /// Left end of the sweep, keeping the current y and z. With two dice the start moves in by
        /// one sixth of GaugeSize; with 12 tabs that is the start of the band for 2, since two dice
        /// can't total 1.
        /// </summary>
        private Vector3 GetStartPos()
        {
            Vector3 movePos = EffectRoot.position;
            float gaugeSize = DiceGauges[gaugeIndex].GaugeSize;
            movePos.x = -(gaugeSize);

            if (diceNum == 2)
            {
                movePos.x += gaugeSize / 6.0f;
            }

            return movePos;
        }

        /// <summary>
        /// Right end of the sweep, read from battleContext. On a 6-wide map it is +GaugeSize. On
        /// other maps one die stops at the middle (x = 0) and two dice go to +GaugeSize.
        /// </summary>
        private Vector3 GetEndPos()
        {
            Vector3 movePos = EffectRoot.position;
            float gaugeSize = DiceGauges[gaugeIndex].GaugeSize;
            if (battleContext.Settings.MapWidth == 6)
            {
                movePos.x = gaugeSize;
            }
            else if (diceNum == 1)
            {
                movePos.x = 0.0f;
            }
            else
            {
                movePos.x = gaugeSize;
            }

            return movePos;
        }

        /// <summary>
        /// Slides the roll panel in. A repeat call for the same side while visible does nothing,
        /// but a different forPlayer redoes the setup. The tool toggles and drag updates follow
        /// forPlayer. The change-dice button is only set for the player, and it shows unless the
        /// count is fixed. The marker returns to its start and is hidden in no-gauge mode, and any
        /// stopped result is cleared.
        /// </summary>
        public void ShowMenu(bool diceNumFixed, int offsetValue, bool forPlayer, bool noGauge)
        {
            if (isVisible && this.forPlayer == forPlayer)
            {
                return;
            }

            isDiceNumFixed = diceNumFixed;
            diceValueOffset = offsetValue;
            noGaugeEffect = noGauge;
            gameObject.SetActive(true);
            Animator.Play(AnimationNameHash_BattleDiceGaugeIn);
            //ShowMenu, HideMenu, StartMeter統一のため.
            {
                for (int i = 0; i < ToggleObjects.Length; ++i)
                {
                    ToggleObjects[i].SetActive(forPlayer);
                }
                DiceGauges[gaugeIndex].SetGaugeVisible(true, false);
                DiceGauges[gaugeIndex].SetShowButtonVisible(true);
                RollButtonRoot.SetActive(false);
            }
            DragDice.ShowDice(diceNum);
            updateDrag = forPlayer;

            if (forPlayer)
            {
                //ダブル判定　変更ボタンによる、ダイスを切り替える
                ChangeDiceButton.SetActive(!isDiceNumFixed);
            }

            // The other players' gauges follow the saved option, which the view-all button
            // updates.
            SetOtherGaugesVisible(MachikoroClient.GameOption.ShowBattleIncomeDetail, playerIndex);

            EffectRoot.position = GetStartPos();
            EffectRoot.gameObject.SetActive(!noGaugeEffect);

            isVisible = true;
            this.forPlayer = forPlayer;
            meterStoped = false;
            IsHiding = false;
        }

        /// <summary>
        /// Slides the panel in with the buy-list animation, showing only the income gauge; the
        /// toggles, show button, roll button, dice and marker are hidden. HideMenu picks its out
        /// animation from isPurchaseMode, which only SetInfo sets.
        /// </summary>
        public void ShowMenuForPurchase()
        {
            if (isVisible)
            {
                return;
            }

            gameObject.SetActive(true);
            Animator.Play(AnimationNameHash_BattleDiceGaugeBuyListIn);

            for (int i = 0; i < ToggleObjects.Length; ++i)
            {
                ToggleObjects[i].SetActive(false);
            }
            DiceGauges[gaugeIndex].SetGaugeVisible(true, true);
            DiceGauges[gaugeIndex].SetShowButtonVisible(false);
            RollButtonRoot.SetActive(false);

            DragDice.ShowDice(0);
            updateDrag = false;

            EffectRoot.gameObject.SetActive(false);

            isVisible = true;
            meterStoped = false;

            IsHiding = false;
        }

        /// <summary>
        /// Shows or hides the opponents' income gauges. Slot i stands for player i on a 6-wide map
        /// and player i - 3 otherwise; indices at or above mainPlayer then move up one to skip the
        /// main player. With mainPlayer 1 on a 6-wide map, slots 0, 1 and 2 show players 0, 2 and
        /// 3. A slot whose index is negative or not below the player count is hidden. This reads
        /// battleContext, so SetInfo must have run.
        /// </summary>
        public void SetOtherGaugesVisible(bool set, int mainPlayer)
        {
            othersVisible = set;
            int playerNum = battleContext.PlayerCount;

            for (int i = 0; i < OtherGauges.Length; i++)
            {
                if (!set)
                {
                    OtherGauges[i].gameObject.SetActive(false);
                    continue;
                }
                //相手プレイヤーの識別index
                int gaugePlayerIndex = i;
                if (battleContext.Settings.MapWidth != 6)
                {
                    gaugePlayerIndex = i - 3;
                }

                //自分のplayerIndexに対応するインカムゲージは必要ないので
                if (gaugePlayerIndex >= mainPlayer)
                {
                    gaugePlayerIndex++;
                }

                if (gaugePlayerIndex < 0 || gaugePlayerIndex >= playerNum)
                {
                    //参加プレイヤーの数は限られているので、要素が存在しなければ描画しない
                    OtherGauges[i].gameObject.SetActive(false);
                }
                else
                {
                    OtherGauges[i].gameObject.SetActive(true);
                    OtherGauges[i].SetGaugeVisible(true, false);
                    OtherGauges[i].UpdateIncomes(battleContext, mainPlayer, gaugePlayerIndex, diceNum, false);
                }
            }
        }

        /// <summary>
        /// Plays the out animation for the current mode, hides the marker, and clears the lit tabs
        /// and the other gauges. The dice model and its drag updates stay unless hideDice is true.
        /// A call while hidden does nothing.
        /// </summary>
        public void HideMenu(bool hideDice = false)
        {
            if (!isVisible)
            {
                return;
            }

            if (isPurchaseMode)
            {
                Animator.Play(AnimationNameHash_BattleDiceGaugeBuyListOut);
            }
            else
            {
                Animator.Play(AnimationNameHash_BattleDiceGaugeOut);
            }
            EffectRoot.gameObject.SetActive(false);

            if (hideDice)
            {
                DragDice.ShowDice(0);
                updateDrag = false;
            }

            isVisible = false;
            DiceGauges[gaugeIndex].ResetTabAnimation();
            SetOtherGaugesVisible(false, playerIndex);
        }

        /// <summary>
        /// A click on the gauge button stops a running sweep (or stops at once in no-gauge mode)
        /// and plays the matching dice button particle. The change button flips between one and two
        /// dice unless a result is already stopped. The view-all button toggles the other gauges
        /// and saves the choice.
        /// </summary>
        public override bool ButtonClicked(ButtonBase buttonPressed)
        {
            if (base.ButtonClicked(buttonPressed))
            {
                return true;
            }

            switch (buttonPressed.ButtonID)
            {
                case EButtonID.Battle_Dice_Gauge:
                    if (meterMoving || noGaugeEffect)
                    {
                        StopMeter();
                        if (diceNum == 1)
                        {
                            SingleDiceButtonParticle.Play();
                        }
                        else if (diceNum == 2)
                        {
                            DoubleDiceButtonParticle.Play();
                        }
                    }
                    if (isTouched)
                    {
                        isTouched = false;
                    }
                    return true;

                case EButtonID.Battle_Dice_Change:
                    if (meterStoped)
                    {
                        return true;
                    }
                    AudioManager.PlaySystemSound(3, 1.0f, false);
                    // Any count other than 1 switches to 1.
                    if (diceNum == 1)
                    {
                        SetDiceNum(2);
                    }
                    else
                    {
                        SetDiceNum(1);
                    }
                    return true;

                case EButtonID.Battle_View_AllDice:
                    SetOtherGaugesVisible(!othersVisible, playerIndex);
                    MachikoroClient.GameOption.ShowBattleIncomeDetail = othersVisible;
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Pressing the gauge button starts the sweep unless a result is already stopped or there
        /// is no gauge, and it marks the gauge touched.
        /// </summary>
        public override bool ButtonPressed(ButtonBase buttonPressed)
        {
            if (base.ButtonPressed(buttonPressed))
            {
                return true;
            }

            switch (buttonPressed.ButtonID)
            {
                case EButtonID.Battle_Dice_Gauge:
                    if (!meterStoped && !noGaugeEffect)
                    {
                        StartMeter();
                    }
                    if (!isTouched)
                    {
                        isTouched = true;
                    }
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Leaving the button ends a sweep without a result: the marker returns to its start and
        /// the lit tabs are cleared, while meterStoped is left as it was.
        /// </summary>
        public override bool ButtonExited(ButtonBase buttonPressed)
        {
            if (base.ButtonExited(buttonPressed))
            {
                return true;
            }

            switch (buttonPressed.ButtonID)
            {
                case EButtonID.Battle_Dice_Gauge:
                    //ボタン押して、離したら止まる
                    if (meterMoving)
                    {
                        meterMoving = false;
                        EffectRoot.position = GetStartPos();
                        DiceGauges[gaugeIndex].ResetTabAnimation();
                    }
                    if (isTouched)
                    {
                        isTouched = false;
                    }
                    return true;
            }

            return false;
        }

        public void EnableDiceInput(bool set)
        {
            DragDice.EnableInput = set;
        }

        /// <summary>
        /// Drag version of the press. Unlike ButtonPressed, it won't restart a sweep that is
        /// already running, so repeated drag events don't reset the direction.
        /// </summary>
        public void StartMeterForDrag()
        {
            if (!meterStoped && !noGaugeEffect && !meterMoving)
            {
                StartMeter();
            }
        }

        /// <summary>
        /// Drag version of the click stop, without the particle.
        /// </summary>
        public void StopMeterForDrag()
        {
            if (meterMoving || noGaugeEffect)
            {
                StopMeter();
            }
        }

        public void StopDragUpdate()
        {
            updateDrag = false;
        }

        //待機状態に戻す
        public void CancelMeterForDrag()
        {
            // Same reset as ButtonExited, but isTouched is left unchanged.
            if (meterMoving)
            {
                meterMoving = false;
                EffectRoot.position = GetStartPos();
                DiceGauges[gaugeIndex].ResetTabAnimation();
            }
        }

        /// <summary>
        /// Meter value from the last frame on which it changed, so Update can stop the previous
        /// tab's animation; 0 means no tab has been lit.
        /// </summary>
        private int prevFrameMeterValue;
    }
}
