using System;
using System.Collections.Generic;
using Alrato.Battle;
using UI;
using UnityEngine;

// カードを消去する魔法
namespace Alrato
{
    /// <summary>
    /// Tutorial for a magic card that removes a card. Steps advance only when a battle hook sets
    /// IncrementState and Tick then runs the handler for the current state.
    /// </summary>
    public class TutorialMagicCard2 : TutorialBattleBase
    {
        /// <summary>
        /// The order of these values matters: the hooks compare states with &lt; and &gt;=, so
        /// inserting a value shifts which hooks hold or release.
        /// </summary>
        public enum State
        {
            Start,
            Select_Card,
            Select_Card_Button,
            Select_Card_Select,
            Dice_Reroll_Button,
            Dice_Reroll_Wait,
            Dice_Reroll,
            Complete,
            End,
        }

        public const int kSelectCardId = 90055;

        public State CurrentState
        {
            get { return currentState; }
        }

        private State currentState;
        private TextTable textTable;
        /// <summary>
        /// Numbers handed to WinControlPlayer and WinControlOpponent once the reroll part starts.
        /// </summary>
        private List<int> removeList = new List<int>
        {
            5,  // テーマパーク
        };

        public override void SetBattleContext(BattleContext context, BattleSettings setting)
        {
            base.SetBattleContext(context, setting);

            this.ControlMiracle    = false;    // 奇跡操作なし
            this.NoInitialMagicCards  = true;
            this.NoChat            = false;
            // The first entry is left default, so only the second entry gets preset buildings.
            // Each name in cardBiDs pairs with the location at the same index.
            this.InitialCards      =
                new SInitialCards[]
                {
                    new SInitialCards(),
                    new SInitialCards()
                    {
                        cardBiDs        =   new string[]{
                            "model_travel_inn"  ,   // 旅人の宿
                            "model_travel_inn"  ,   // 旅人の宿
                        },
                        locations       =   new int[]{
                            3   ,
                            4   ,
                        },
                    },
                };
            this.InitialHand =
                new SInitialHand[]
                {
                    new SInitialHand()
                    {
                        cardIDs = new int[]{
                            kSelectCardId   ,   // <カード変更>
                        },
                    },
                };
            // LandMarkDice and LandMarkLocation are read index by index. The first two slots are
            // set, and the rest use 0 and -1.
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

            IncrementState   = false;
            currentState     = State.Start;
            return true;
        }

        #region 牌操作  
        /// <summary>
        /// Before the reroll button step this returns true with no win control, so early rolls run
        /// unsteered.
        /// </summary>
        public override bool RollDiceTick_SelectDice_Check()
        {
            if( currentState >= State.Dice_Reroll_Button )
            {
                WinControlPlayer( removeList );
                return true;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// The first roll entry while in Start arms the opening dialogue, which ExecStart then
        /// shows.
        /// </summary>
        public override bool RollDiceEnter_Check()
        {
            if( currentState == State.Start )
            {
                IncrementState = true;
            }

            if( currentState >= State.Dice_Reroll_Button )
            {
                if (battleContext.CurrentPlayerIndex == 0)
                {
                    WinControlPlayer( removeList );
                }
                else
                {
                    WinControlOpponent( removeList );
                }
            }
            return true;
        }

        /// <summary>
        /// Returning false holds the battle at this hook. Each early state sets IncrementState once
        /// so Tick moves one step, and the hook is asked again later.
        /// </summary>
        public override bool RollDiceTick_WaitSelectDice_Check( int lastDiceNum )
        {
            if (CanProceed() == false)
            {
                return false;
            }

            if (currentState < State.Select_Card_Button)
            {
                IncrementState = true;
                return false;
            }

            // Navigation is cleared only once the card has been chosen, so the earlier
            // character-button highlight stays while the player opens the hand.
            if (currentState >= State.Select_Card_Select)
            {
                ClearNaviagtion();
            }
            HideWindow();
            return true;
        }

        public override bool RollDiceTick_SelectMagicCard_Check()
        {
            if (CanProceed() == false)
            {
                return false;
            }

            if (currentState < State.Select_Card_Select)
            {
                IncrementState = true;
                return false;
            }

            HideWindow();
            return true;
        }

        public override bool RollDiceTick_ShowDiceValue_Check()
        {
            if (CanProceed() == false)
            {
                return false;
            }

            if (currentState < State.Dice_Reroll_Button)
            {
                IncrementState = true;
                return false;
            }

            HideWindow();
            return true;
        }

        public override bool RollDiceTick_Reroll_Check()
        {
            if (CanProceed() == false)
            {
                return false;
            }

            if (currentState < State.Dice_Reroll_Wait)
            {
                IncrementState = true;
                return false;
            }

            HideWindow();
            return true;
        }

        /// <summary>
        /// Only a GetTurnIncome message can advance the tutorial here. Every other message passes
        /// straight through.
        /// </summary>
        public override bool CardEffectTick_Proc_Check( BattleMessage message, BattleMessage processedMessage )
        {
            if (CanProceed() == false)
            {
                return false;
            }

            if (message.Type == BattleMessageType.GetTurnIncome &&
                currentState < State.Complete)
            {
                IncrementState = true;
                return false;
            }

            HideWindow();
            return true;
        }
        #endregion

        /// <summary>
        /// Complete has no case, so Tick keeps returning true and the tutorial stays idle until
        /// some other code sets End.
        /// </summary>
        protected override bool Tick()
        {
            switch (currentState)
            {
                case State.Start:
                    ExecStart();
                    break;

                case State.Select_Card:
                    ExecSelect_Card();
                    break;

                case State.Select_Card_Button:
                    ExecSelect_Card_Button();
                    break;

                case State.Select_Card_Select:
                    ExecSelect_Card_Select();
                    break;

                case State.Dice_Reroll_Button:
                    ExecDice_Reroll_Button();
                    break;

                case State.Dice_Reroll_Wait:
                    ExecDice_Reroll_Wait();
                    break;

                case State.Dice_Reroll:
                    ExecDice_Reroll();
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
            // Magic cards are held back until the first roll starts the tutorial, then re-enabled
            // here.
            NoInitialMagicCards = false;

            talkMsg.ResetAssigmentText();
            talkMsg.ShowMenu();
            talkMsg.StartPlayTalkData("Tutorial_MagicCard2-1", true, false, false);
            currentState = State.Select_Card;
        }

        private void ExecSelect_Card()
        {
            if (IncrementState == false)
            {
                return;
            }
            IncrementState = false;
            HideWindow();

            // A zero id means the player no longer holds the card, so the guidance is skipped and
            // the tutorial goes straight to Complete.
            if( battleContext.Players[0].GetBattleCardId( kSelectCardId ) == 0ul )
            {
                currentState = State.Complete;
                return;
            }

            UI.ButtonBase.ShowNavigationForButton(
                true, UI.EButtonID.Battle_Character, UI.ButtonBase.ENavigationType.Left, true, true );

            currentState = State.Select_Card_Button;
        }

        private void ExecSelect_Card_Button()
        {
            if (IncrementState == false)
            {
                return;
            }
            IncrementState = false;
            HideWindow();
            ClearNaviagtion();

            // The next roll result is fixed to 5.
            RequestedDice = 5;

            BattleScene scene = Engine.SceneBase as BattleScene;
            CardViewModel card = GetPlayerCard( 0, kSelectCardId );
            scene.enemyInfo.ShowNavigationCardSelect( card );
            // Hand card switching is locked while only the target card is highlighted.
            // ExecSelect_Card_Select unlocks it again.
            scene.enemyInfo.AllowHandCardChangeState( false );

            currentState = State.Select_Card_Select;
        }

        private void ExecSelect_Card_Select()
        {
            if (IncrementState == false)
            {
                return;
            }
            IncrementState = false;
            HideWindow();
            ClearNaviagtion();

            BattleScene scene = Engine.SceneBase as BattleScene;
            scene.enemyInfo.AllowHandCardChangeState( true );

            WinControlPlayer(removeList);

            UI.ButtonBase.ShowNavigationForButton(
                true, UI.EButtonID.Battle_Dice_Reroll, UI.ButtonBase.ENavigationType.Left, true, true );
            // This stops the player from backing out of the reroll, so the tutorial cannot stall
            // waiting for it.
            scene.battleRerollDice.NoCancel();

            talkMsg.ResetAssigmentText();
            talkMsg.ShowMenu();
            talkMsg.StartPlayTalkData("Tutorial_MagicCard2-2", true, false, false);

            currentState = State.Dice_Reroll_Button;
        }

        /// <summary>
        /// The dice value timer is set to 1 second on every tick in this state, before the
        /// IncrementState gate, so it keeps being reapplied until the step advances.
        /// </summary>
        private void ExecDice_Reroll_Button()
        {
            BattleScene scene = Engine.SceneBase as BattleScene;
            scene.SetDiceValueTimer( 1.0f );

            if (IncrementState == false)
            {
                return;
            }
            IncrementState = false;
            HideWindow();
            ClearNaviagtion();

            currentState = State.Dice_Reroll_Wait;
        }

        private void ExecDice_Reroll_Wait()
        {
            if (IncrementState == false)
            {
                return;
            }
            IncrementState = false;
            HideWindow();
            ClearNaviagtion();

            talkMsg.ResetAssigmentText();
            talkMsg.ShowMenu();
            talkMsg.StartPlayTalkData("Tutorial_MagicCard2-3", true, false, false);

            currentState = State.Dice_Reroll;
        }

        private void ExecDice_Reroll()
        {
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
