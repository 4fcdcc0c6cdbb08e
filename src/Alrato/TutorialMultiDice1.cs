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
    /// Tutorial for multi-dice rolling. The first roll gets a random fixed value, and the second
    /// roll is guided toward the two-dice gauge.
    /// </summary>
    public class TutorialMultiDice1 : TutorialBattleBase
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

        private List<int> removeList = new List<int>
        {
            1,  // サーカス
        };
            
        private State currentState;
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
                            "model_sushi"               ,   // 寿司屋
                            "model_wheat_field"         ,   // 兵糧畑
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
            // In Start and Dice_Roll1_End, reaching dice selection arms the next step without
            // steering. In every other state the player's roll is steered.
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
                    WinControlOpponent(removeList);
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

            // Opponent turns are never held by this hook.
            if (this.battleContext.CurrentPlayerIndex != 0)
            {
                return true;
            }

            // Hold while in Start, or in Dice_Roll2 after the second dialogue, until Tick arms the
            // matching step. Dice_Roll1 through Dice_Roll1_End and Dice_Roll2_Button and later
            // pass.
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

            // Stopping the meter finishes either roll step. The hook itself never blocks beyond
            // CanProceed.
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
            // Candidates are 2 through 6. Range(0, 5) on ints excludes 5, so r is 0 to 4 and
            // RequestedDice is one of 2 to 6.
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

            // Clearing the request to 0 leaves the second roll unfixed.
            RequestedDice = 0;

            talkMsg.ResetAssigmentText();
            talkMsg.ShowMenu();
            talkMsg.StartPlayTalkData("Tutorial_MultiDice1-1", true, false, false);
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
            // If two dice are already selected, the gauge is highlighted. Otherwise the
            // dice-change button is highlighted first, and oneDiceStart is set so the highlight
            // can be switched later.
            if ( battleScene.diceGauge.DiceNum == 2 )
            {
                UI.ButtonBase.ShowNavigationForButton(
                    true, UI.EButtonID.Battle_Dice_Gauge, UI.ButtonBase.ENavigationType.Top, false, false);
            }
            else
            {
                oneDiceStart = true;
                UI.ButtonBase.ShowNavigationForButton(
                    true, UI.EButtonID.Battle_Dice_Change, UI.ButtonBase.ENavigationType.Top, false, false);
            }

            currentState = State.Dice_Roll2_Button;
        }

        private void ExecDice_Roll2_Button()
        {
            BattleScene battleScene = Engine.SceneBase as BattleScene;
            // This runs before the IncrementState gate, so the highlight moves to the gauge on the
            // first tick after the player switches to two dice.
            if ( oneDiceStart && battleScene.diceGauge.DiceNum == 2 )
            {
                oneDiceStart = false;
                ClearNaviagtion();
                UI.ButtonBase.ShowNavigationForButton(
                    true, UI.EButtonID.Battle_Dice_Gauge, UI.ButtonBase.ENavigationType.Top, false, false);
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
