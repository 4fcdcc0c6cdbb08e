using System;
using System.Collections.Generic;
using System.Linq;
using Alrato.Battle;
using UI;
using UnityEngine;

// 複数ダイスを振る（ダイスランダム）
namespace Alrato
{
    /// <summary>
    /// Same flow as TutorialMultiDice1, but the second roll watches for a change to one die, and
    /// the opponent's rolls are steered with a null list.
    /// </summary>
    public class TutorialMultiDice2 : TutorialBattleBase
    {
        public enum State
        {
            Start,
            Dice_Roll1,
            Dice_Roll1_End,
            Dice_Roll2,
            Dice_Roll2_Button,
            Complete,
            End,
        }

        public State CurrentState
        {
            get { return currentState; }
        }

        private State currentState;
        private TextTable textTable;
        private bool oneDiceStart;

        public override void SetBattleContext(BattleContext context, BattleSettings setting)
        {
            base.SetBattleContext(context, setting);

            this.ControlMiracle    = false;    // 奇跡操作なし
            this.NoChat            = false;
            this.InitialCards      =
                new SInitialCards[]
                {
                    new SInitialCards(),
                    new SInitialCards()
                    {
                        cardBiDs        =   new string[]{
                            "model_hotel"               ,   // ホテル
                            "model_family_restaurant"   ,   // ファミリー向けレストラン
                        },
                        locations       =   new int[]{
                            3   ,
                            4   ,
                        },
                    },
                };
            this.LandMarkDice =
                new int[]
                {
                    3   , 
                    6   ,
                    0   ,
                    0   ,
                    0   ,
                };
            this.LandMarkLocation =
                new int[]
                {
                    4   ,
                    2   ,
                    -1  ,
                    -1  ,
                    -1  ,
                };
        }

        protected override bool Init()
        {
            this.talkMsg = Alrato.EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().TalkMessageWindowRoot;

            IncrementState = false;
            currentState   = State.Start;
            return true;
        }

        #region 牌操作  
        public override bool RollDiceTick_SelectDice_Check()
        {
            if (currentState == State.Start || currentState == State.Dice_Roll1_End)
            {
                IncrementState = true;
            }
            else
            {
                WinControlPlayer(null);
            }
            return true;
        }

        public override bool RollDiceEnter_Check()
        {
            if (currentState >= State.Dice_Roll2_Button)
            {
                if (battleContext.CurrentPlayerIndex == 0)
                {
                    WinControlPlayer(null);
                }
                else
                {
                    // The opponent gets a null list here, unlike TutorialMultiDice1.
                    WinControlOpponent(null);
                }
            }
            return true;
        }

        public override bool RollDiceTick_WaitSelectDice_Check( int lastDiceNum )
        {
            if (CanProceed() == false)
            {
                return false;
            }

            if (this.battleContext.CurrentPlayerIndex != 0)
            {
                return true;
            }

            if (currentState < State.Dice_Roll1 ||
                (State.Dice_Roll1_End < currentState&& currentState < State.Dice_Roll2_Button))
            {
                IncrementState = true;
                return false;
            }

            HideWindow();
            return true;
        }

        public override bool RollDiceTick_WaitSelectDice_MeterStoped_Check(int playerDiceValue)
        {
            if (CanProceed() == false)
            {
                return false;
            }

            if (currentState == State.Dice_Roll1 ||
                currentState == State.Dice_Roll2_Button)
            {
                IncrementState = true;
            }

            HideWindow();
            return true;
        }
        #endregion

        protected override bool Tick()
        {
            switch (currentState)
            {
                case State.Start:
                    ExecStart();
                    break;

                case State.Dice_Roll1:
                    ExecDice_Roll1();
                    break;

                case State.Dice_Roll1_End:
                    ExecDice_Roll1_End();
                    break;

                case State.Dice_Roll2:
                    ExecDice_Roll2();
                    break;

                case State.Dice_Roll2_Button:
                    ExecDice_Roll2_Button();
                    break;

                case State.End:
                    return false;
            }
            return true;
        }

        private void ExecStart()
        {
            if (IncrementState == false)
            {
                return;
            }
            IncrementState = false;
            HideWindow();
            
            List<int> candidates = new List<int>();
            for (int i = 2; i <= 6; i++)
            {
                candidates.Add( i );
            }
            int r = UnityEngine.Random.Range(0, candidates.Count);
            RequestedDice = candidates[ r ];

            currentState = State.Dice_Roll1;
        }

        private void ExecDice_Roll1()
        {
            if (IncrementState == false)
            {
                return;
            }
            IncrementState = false;
            HideWindow();

            currentState = State.Dice_Roll1_End;
        }

        private void ExecDice_Roll1_End()
        {
            if (IncrementState == false)
            {
                return;
            }
            IncrementState = false;
            HideWindow();

            RequestedDice = 0;

            talkMsg.ResetAssigmentText();
            talkMsg.ShowMenu();
            talkMsg.StartPlayTalkData("Tutorial_MultiDice2-1", true, false, false);
            currentState = State.Dice_Roll2;
        }

        private void ExecDice_Roll2()
        {
            if (IncrementState == false)
            {
                return;
            }
            IncrementState = false;
            HideWindow();

            BattleScene battleScene = Engine.SceneBase as BattleScene;
            // Nothing is shown when one die is already chosen. Otherwise oneDiceStart records that
            // the player began with a different count.
            if ( battleScene.diceGauge.DiceNum == 1 )
            {
            }
            else
            {
                oneDiceStart = true;
            }

            currentState = State.Dice_Roll2_Button;
        }

        private void ExecDice_Roll2_Button()
        {
            BattleScene battleScene = Engine.SceneBase as BattleScene;
            // Switching to one die clears any navigation, checked before the IncrementState gate.
            if ( oneDiceStart && battleScene.diceGauge.DiceNum == 1 )
            {
                oneDiceStart = false;
                ClearNaviagtion();
            }

            if (IncrementState == false)
            {
                return;
            }
            IncrementState = false;
            HideWindow();
            ClearNaviagtion();

            currentState = State.Complete;
        }
    }
}
