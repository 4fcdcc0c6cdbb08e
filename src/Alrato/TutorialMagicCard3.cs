using System.Collections.Generic;
using Alrato.Battle;
using UI;
using UnityEngine;

// ターン間、訪れると修理する魔法
namespace Alrato
{
    /// <summary>
    /// Tutorial for a magic card used between turns. It walks through picking the card, pointing at
    /// a forced location, then confirming.
    /// </summary>
    public class TutorialMagicCard3 : TutorialBattleBase
    {
        public enum State
        {
            Start,
            Select_Card,
            Select_Card_Button,
            Select_Card_Select,
            Select_Card_Complete,
            Select_Rest_Location,
            Select_Rest_Confirm,
            Select_Rest_Complete,
            Complete,
            End,
        }

        /// <summary>
        /// Card id placed in the hand and looked up with GetBattleCardId and GetPlayerCard.
        /// ExecSelect_Card skips to Complete when the lookup returns 0.
        /// </summary>
        public const int kSelectCardId = 90031;

        public State CurrentState
        {
            get { return currentState; }
        }

        private State currentState;
        private TextTable textTable;
        private List<int> removeList = new List<int>
        {
            11, // 遊園地
        };
        
        public override void SetBattleContext(BattleContext context, BattleSettings setting)
        {
            base.SetBattleContext(context, setting);

            this.ControlMiracle    = false;    // 奇跡操作なし
            this.NoInitialMagicCards  = true;
            this.NoChat            = false;
            // Only the second of the three entries gets preset buildings. The pet shop at location
            // 3 is the target that ExecSelect_Card_Complete locates later.
            this.InitialCards      =
                new SInitialCards[]
                {
                    new SInitialCards(),
                    new SInitialCards()
                    {
                        cardBiDs        =   new string[]{
                            "model_pet_shop"  ,   // ペットショップ
                            "model_pet_cafe"  ,   // ペットカフェ
                        },
                        locations       =   new int[]{
                            3   ,
                            4   ,
                        },
                    },
                    new SInitialCards(),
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
        /// <summary>
        /// The player's rolls are always steered with a null list. Only the opponent branch in
        /// RollDiceEnter_Check uses removeList.
        /// </summary>
        public override bool RollDiceTick_SelectDice_Check()
        {
            WinControlPlayer(null);
            return true;
        }

        public override bool RollDiceEnter_Check()
        {
            if (currentState == State.Start)
            {
                IncrementState = true;
            }

            if (battleContext.CurrentPlayerIndex == 0)
            {
                WinControlPlayer(null);
            }
            else
            {
                WinControlOpponent(removeList);
            }
            return true;
        }

        public override bool RollDiceTick_WaitSelectDice_Check(int lastDiceNum)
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

        public override bool RollDiceTick_SelectMagicLocation_Check()
        {
            if (CanProceed() == false)
            {
                return false;
            }
            
            // These hooks release in order: location selection at Select_Rest_Location,
            // confirmation at Select_Rest_Confirm, and the post-effect hook only at Complete.
            if (currentState < State.Select_Rest_Location)
            {
                IncrementState = true;
                return false;
            }

            HideWindow();
            return true;
        }

        public override bool RollDiceTick_ConfirmMagicLocation_Check()
        {
            if (CanProceed() == false)
            {
                return false;
            }

            if (currentState < State.Select_Rest_Confirm)
            {
                IncrementState = true;
                return false;
            }

            HideWindow();
            return true;
        }

        public override bool RollDiceTick_PostMagicEffect_Check()
        {
            if (CanProceed() == false)
            {
                return false;
            }

            if (currentState < State.Complete)
            {
                IncrementState = true;
                return false;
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

                case State.Select_Card:
                    ExecSelect_Card();
                    break;

                case State.Select_Card_Button:
                    ExecSelect_Card_Button();
                    break;

                case State.Select_Card_Select:
                    ExecSelect_Card_Select();
                    break;

                case State.Select_Card_Complete:
                    ExecSelect_Card_Complete();
                    break;

                case State.Select_Rest_Location:
                    ExecSelect_Rest_Location();
                    break;

                case State.Select_Rest_Confirm:
                    ExecSelect_Rest_Confirm();
                    break;

                case State.Select_Rest_Complete:
                    ExecSelect_Rest_Complete();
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
            NoInitialMagicCards = false;

            talkMsg.ResetAssigmentText();
            talkMsg.ShowMenu();
            talkMsg.StartPlayTalkData("Tutorial_MagicCard3-1", true, false, false);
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

            if (battleContext.Players[0].GetBattleCardId(kSelectCardId) == 0)
            {
                currentState = State.Complete;
                return;
            }

            UI.ButtonBase.ShowNavigationForButton(
                true, UI.EButtonID.Battle_Character, UI.ButtonBase.ENavigationType.Left, true, true);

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

            BattleScene scene = Engine.SceneBase as BattleScene;
            CardViewModel card = GetPlayerCard(0, kSelectCardId);
            scene.enemyInfo.ShowNavigationCardSelect(card);
            scene.enemyInfo.AllowHandCardChangeState(false);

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

            currentState = State.Select_Card_Complete;
        }

        private void ExecSelect_Card_Complete()
        {
            if (IncrementState == false)
            {
                return;
            }
            IncrementState = false;
            HideWindow();
            ClearNaviagtion();

            BattleScene scene = Engine.SceneBase as BattleScene;
            // The pet shop is looked up by its model name on stage index 1, so this depends on
            // InitialCards still placing it there.
            CardViewModel card = GetStageCard(1, "model_pet_shop");
            PlacementInfo info = battleContext.Stage.GetPlacementInfo(card.UniqueId);
            // ForceLocation pins the magic target, and the placeable effect is then played only on
            // that spot.
            this.ForceLocation = info.Location;
            scene.battleStage.StopAllPlaceableEffect( false );
            scene.battleStage.PlayPlaceableEffect( 0, this.ForceLocation, 1 );
            currentState = State.Select_Rest_Location;
        }

        private void ExecSelect_Rest_Location()
        {
            if (IncrementState == false)
            {
                return;
            }
            IncrementState = false;
            HideWindow();
            ClearNaviagtion();
            // The pin is released once the location step passes, so later placements are not
            // restricted.
            this.ForceLocation = Location.InvalidLocation;

            UI.ButtonBase.ShowNavigationForButton(
                true, UI.EButtonID.Battle_Confirm, UI.ButtonBase.ENavigationType.Top, true, true);
            currentState = State.Select_Rest_Confirm;
        }

        private void ExecSelect_Rest_Confirm()
        {
            if (IncrementState == false)
            {
                return;
            }
            IncrementState = false;
            HideWindow();
            ClearNaviagtion();

            BattleScene scene = Engine.SceneBase as BattleScene;
            // Hand switching is re-enabled here after being locked in ExecSelect_Card_Button.
            scene.enemyInfo.AllowHandCardChangeState(true);

            talkMsg.ResetAssigmentText();
            talkMsg.ShowMenu();
            talkMsg.StartPlayTalkData("Tutorial_MagicCard3-2", true, false, false);
            currentState = State.Select_Rest_Complete;
        }

        private void ExecSelect_Rest_Complete()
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
