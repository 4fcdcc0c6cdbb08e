using System.Collections.Generic;
using Alrato.Battle;
using UI;
using UnityEngine;

// 複数サイコロを取る(披露宴)
namespace Alrato
{
    /// <summary>
    /// Tutorial showing an opponent build. The only guided step waits for the turn of player index
    /// 2.
    /// </summary>
    public class TutorialMultiDice3 : TutorialBattleBase
    {
        public enum State
        {
            Start,
            Opponent_Construct1,
            Complete,
            End,
        }

        public State CurrentState
        {
            get { return currentState; }
        }

        private State currentState;
        private TextTable textTable;

        private List<int> removeList = new List<int>
        {
            2,  // ラーメンバー
            12, // 公民館
        };

        public override void SetBattleContext(BattleContext context, BattleSettings setting)
        {
            base.SetBattleContext(context, setting);

            this.ControlMiracle    = false;    // 奇跡操作なし
            this.NoChat            = false;
            // Preset buildings go to the third entry, index 2, which is the player this tutorial
            // watches in TurnCardTick_Done_Check.
            this.InitialCards      =
                new SInitialCards[]
                {
                    new SInitialCards(),
                    new SInitialCards(),
                    new SInitialCards()
                    {
                        cardBiDs        =   new string[]{
                            "model_membership_bar"  ,   // メンバーシップバー。
                            "model_bakery"          ,   // パン屋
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
            currentState = State.Start;
            return true;
        }

        #region 牌操作  
        public override bool TurnCardTick_Done_Check()
        {
            if (CanProceed() == false)
            {
                return false;
            }

            // Holds at the end of player index 2's turn card phase until Tick plays the dialogue
            // and steps through. Other players pass straight through.
            if (currentState < State.Complete && this.battleContext.CurrentPlayerIndex == 2)
            {
                IncrementState = true;
                return false;
            }

            HideWindow();
            return true;
        }

        public override bool RollDiceTick_SelectDice_Check()
        {
            // The same removeList steers both the player's and the opponent's rolls throughout.
            WinControlPlayer(removeList);
            return true;
        }

        public override bool RollDiceEnter_Check()
        {
            if (battleContext.CurrentPlayerIndex == 0)
            {
                WinControlPlayer(removeList);
            }
            else
            {
                WinControlOpponent(removeList);
            }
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

                case State.Opponent_Construct1:
                    ExecOpponent_Construct1();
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

            talkMsg.ResetAssigmentText();
            talkMsg.ShowMenu();
            talkMsg.StartPlayTalkData("Tutorial_MultiDice3-1", true, false, false);
            currentState = State.Opponent_Construct1;
        }

        private void ExecOpponent_Construct1()
        {
            if (IncrementState == false)
            {
                return;
            }
            IncrementState = false;
            HideWindow();

            currentState = State.Complete;
        }
    }
}
