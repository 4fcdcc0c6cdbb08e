/*
 * Scripts a magic card tutorial as a state machine in which battle hooks request advances through
 * IncrementState and Tick's Exec methods perform them one step at a time. The player is led
 * through opening the magic card with ID kSelectCardId, choosing a location for it and confirming;
 * the confirmed location is kept in doubleLocation. When a later roll equals that location's dice
 * value during turn income, the effect hook pauses the battle for an explanation. From Complete
 * onward the dice hooks call WinControlPlayer or WinControlOpponent.
 */
using UnityEngine;
using UI;
using Machikoro.Battle;
using System;

namespace Machikoro 
{
	public class TutorialMagicCard1 : TutorialBattleBase
	{
		#region State
		/// <summary>
		/// Hooks compare states with &lt; and &gt;=, so the order matters; Complete has no case in
		/// Tick, which keeps returning true there.
		/// </summary>
		public enum State
		{
			Start,
			Select_Card,
			Select_Card_Button,
			Select_Card_Select,
			Select_Card_Complete,
			Select_Double_Location,
			Select_Double_Confirm,
			Select_Double_Complete,
			CardEffect,
			Complete,
			End,
		}
		private State currentState;
		public State CurrentState { get { return currentState; } }
		#endregion

		/// <summary>
		/// Also placed as a literal in the initial hand; if the hand held another ID,
		/// ExecSelect_Card would find no battle card and skip to Complete.
		/// </summary>
		public const int kSelectCardId = 90003;

		#region Data
		private TextTable textTable;
		/// <summary>
		/// Set in ExecSelect_Double_Confirm and read only once the state reaches
		/// Select_Double_Complete.
		/// </summary>
		private Location doubleLocation;
		/// <summary>
		/// Last rolled value, written by RollDiceTick_CheckRolledValue and compared in
		/// CardEffectTick_Proc_Check.
		/// </summary>
		private int rolledDice;
		/// <summary>
		/// True when the chosen location belongs to player 0; decides whether an explanation
		/// message starts after confirming.
		/// </summary>
		private bool selfUsed = false;
		#endregion


		#region BattleTutorialBase
		
		/// <summary>
		/// The middle InitialCards entry is empty, so that index starts with no cards; magic cards
		/// are withheld at start until ExecStart clears NoInitialMagicCards.
		/// </summary>
		public override void SetBattleContext(BattleContext context, BattleSettings setting)
		{
			base.SetBattleContext(context, setting);
			ControlMiracle = false;
			NoInitialMagicCards = true;
			NoChat = false;
			InitialCards = new SInitialCards[] {
				new SInitialCards() {
					cardBiDs = new string[] {"model_flower_shop", "model_flowerbed"},
					locations = new int[] {2, 4},
				},
				new SInitialCards()
				{
				},
				new SInitialCards() {
					cardBiDs = new string[] {"model_arcade"},
					locations = new int[] {3},
				},
			};
			InitialHand = new SInitialHand[] {
				new SInitialHand() {
					cardIDs = new int[] { 90003 }, // 常に選択する想定のカード
				},
			};
			LandMarkDice = new int[] { 6, 0, 0, 0, 0 }; //←1つ目の城
			LandMarkLocation = new int[] { 4, -1, -1, -1, -1 };
		}
		protected override bool Init()
		{
			talkMsg = UIManager.Instance.GetGlobalMenuUi().TalkMessageWindowRoot;
			IncrementState = false;
			currentState = State.Start;
			return true;
		}
		/// <summary>
		/// In Start the first dice selection advances to the opening message.
		/// </summary>
		public override bool RollDiceTick_SelectDice_Check()
		{
			if( currentState >= State.Complete )
				WinControlPlayer();
			if (currentState == State.Start)
			{
				IncrementState = true;
			}
			return true;
		}
		public override bool RollDiceEnter_Check()
		{
			if( currentState >= State.Complete )
			{
				if( battleContext.CurrentPlayerIndex == 0 )
					WinControlPlayer();
				else
					WinControlOpponent();
			}
			return true;
		}
		/// <summary>
		/// States before Select_Card_Button advance here, so the dice wait is where ExecSelect_Card
		/// checks the hand and points at the character button.
		/// </summary>
		public override bool RollDiceTick_WaitSelectDice_Check(int lastDiceNum)
		{
			if (!CanProceed()) return false;
			if (CurrentState < State.Select_Card_Button)
			{
				IncrementState = true;
				return false;
			}
			HideWindow();
			return true;
		}
		public override void RollDiceTick_CheckRolledValue(int lastDiceNum)
		{
			rolledDice = lastDiceNum;
		}

		/// <summary>
		/// The message type and state are tested before doubleLocation.DiceValue, so the location
		/// is read only after ExecSelect_Double_Confirm stored it. On a match, e.g. a roll of 3 on
		/// a location whose DiceValue is 3, the card there pauses the battle on another player's
		/// turn only if red, and on player 0's turn only if not red.
		/// </summary>
		public override bool CardEffectTick_Proc_Check(BattleMessage message, BattleMessage preMessage)
		{
			if (!CanProceed())
			{
				return false;
			}
			if( message.Type == BattleMessageType.GetTurnIncome
			   && currentState >= State.Select_Double_Complete && currentState < State.CardEffect
			   && rolledDice == doubleLocation.DiceValue ) // ロールした値がスキルカードで指定した目であればトリガー
			{
				PlacementInfo info = battleContext.Stage.GetPlacementInfo( doubleLocation );
				CardViewModel card = battleContext.GetBattleCard(info.BattleCardId);
				if( card.Type == CardType.Red && battleContext.CurrentPlayerIndex != 0 ) // 相手の赤カードに対してはStopPreview
				{
					IncrementState = true;
					return false;
				}
				else if( card.Type != CardType.Red && battleContext.CurrentPlayerIndex == 0 ) // 自分の場合は青、緑カードに対してのみ対象とする
				{
					IncrementState = true;
					return false;
				}
			}
			HideWindow();
			return true;
		}

		public override bool RollDiceTick_SelectMagicCard_Check()
		{
			if(!CanProceed())
			{
				return false;
			}
			if( CurrentState < State.Select_Card_Select )
			{
				IncrementState = true;
				return false;
			}
			HideWindow();
			return true;
		}
		/// <summary>
		/// Each call below Select_Double_Location requests one more step, covering both
		/// Select_Card_Select and Select_Card_Complete.
		/// </summary>
		public override bool RollDiceTick_SelectMagicLocation_Check()
		{
			if( !CanProceed() ) return false;
			if( CurrentState < State.Select_Double_Location )
			{
				IncrementState = true;
				return false;
			}
			HideWindow();
			return true;
		}
		public override bool RollDiceTick_ConfirmMagicLocation_Check()
		{
			if( !CanProceed() ) return false;
			if( CurrentState < State.Select_Double_Confirm )
			{
				IncrementState = true;
				return false;
			}
			HideWindow();
			return true;
		}
		public override bool RollDiceTick_PostMagicEffect_Check()
		{
			if( !CanProceed() ) return false;
			if( CurrentState < State.Select_Double_Complete )
			{
				IncrementState = true;
				return false;
			}
			HideWindow();
			return true;
		}

		protected override bool Tick()
		{
			switch( currentState )
			{
				case State.Start: ExecStart(); break;
				case State.Select_Card: ExecSelect_Card(); break;
				case State.Select_Card_Button: ExecSelect_Card_Button(); break;
				case State.Select_Card_Select: ExecSelect_Card_Select(); break;
				case State.Select_Card_Complete: ExecSelect_Card_Complete(); break;
				case State.Select_Double_Location: ExecSelect_Double_Location(); break;
				case State.Select_Double_Confirm: ExecSelect_Double_Confirm(); break;
				case State.Select_Double_Complete: ExecSelect_Double_Complete(); break;
				case State.CardEffect: ExecCardEffect(); break;
				case State.End: return false;
			}
			return true;
		}

		private void ExecStart()
		{
			if( IncrementState )
			{
				IncrementState = false;
				HideWindow();
				NoInitialMagicCards = false;
				talkMsg.ResetAssigmentText();
				talkMsg.ShowMenu();
				talkMsg.StartPlayTalkData("Tutorial_MagicCard1-1", true, false, false);
				currentState = State.Select_Card;
			}
		}
		private void ExecSelect_Card()
		{
			if( IncrementState )
			{
				IncrementState = false;
				HideWindow();

				// A battle card ID of 0 means player 0 does not hold the card, and the tutorial
				// skips to Complete.
				if( battleContext.Players[ 0 ].GetBattleCardId( kSelectCardId ) == 0 )
				{
					currentState = State.Complete;
					return;
				}

				ButtonBase.ShowNavigationForButton( true, EButtonID.Battle_Character, ButtonBase.ENavigationType.Left, true, true );
				BattleScene scene = Engine.SceneBase as BattleScene;
				scene.diceGauge.StopDragUpdate();
				battleContext.Settings.ShowDiceHelp = false;
				currentState = State.Select_Card_Button;
			}
		}
		/// <summary>
		/// The dice-roll navigation is hidden on every tick while waiting, not just on advance;
		/// ShowDiceHelp, turned off in ExecSelect_Card, is restored on advance.
		/// </summary>
		private void ExecSelect_Card_Button()
		{
			BattleScene scene = Engine.SceneBase as BattleScene;
			if( scene != null )
				scene.diceRollNavigate.HideMenu();

			if (IncrementState)
			{
				battleContext.Settings.ShowDiceHelp = true;
				IncrementState = false;
				HideWindow();
				ClearNaviagtion();
				currentState = State.Select_Card_Select;
			}
		}
		private void ExecSelect_Card_Select()
		{
			if (IncrementState)
			{
				IncrementState = false;
				HideWindow();
				ClearNaviagtion();
				currentState = State.Select_Card_Complete;
			}
		}
		private void ExecSelect_Card_Complete()
		{
			if( IncrementState )
			{
				IncrementState = false;
				HideWindow();
				BattleScene scene = Engine.SceneBase as BattleScene;
				// Earlier placeable effects are stopped before marking player 0's non-landmark
				// cards, leaving its landmarks unmarked.
				scene.battleStage.StopAllPlaceableEffect( false );
				int playerIndex = 0;
				battleContext.Stage.ForEachPlacedCard( playerIndex, ( PlacementInfo info ) =>
				{
					if( !battleContext.IsLandmarkCard( info.BattleCardId ) )
					{
						scene.battleStage.PlayPlaceableEffect( 0, info.Location, 1 ); // 置けないエフェクトを再生
					}
				} );
				currentState = State.Select_Double_Location;
			}
		}
		private void ExecSelect_Double_Location()
		{
			if( IncrementState )
			{
				IncrementState = false;
				HideWindow();
				ClearNaviagtion();
				currentState = State.Select_Double_Confirm;
			}
		}
		private void ExecSelect_Double_Confirm()
		{
			if (IncrementState)
			{
				IncrementState = false;
				HideWindow();
				ClearNaviagtion();
				BattleScene scene = Engine.SceneBase as BattleScene;
				scene.enemyInfo.AllowHandCardChangeState(true);
				// SelectedLocation is kept because CardEffectTick_Proc_Check compares later rolls
				// with its dice value; on player 0's own location that value also becomes the roll
				// target.
				doubleLocation = this.SelectedLocation;
				PlacementInfo info = battleContext.Stage.GetPlacementInfo( this.SelectedLocation );
				if( info.PlayerIndex == 0 ) // 自分なら置けるルーレットを表示
				{
					selfUsed = true;
					RequestedDice = doubleLocation.DiceValue;
				}
				currentState = State.Select_Double_Complete;
			}
		}
		private void ExecSelect_Double_Complete()
		{
			if( IncrementState )
			{
				IncrementState = false;
				HideWindow();
				ClearNaviagtion();
				// The target set for an own location is cleared here. The explanation is 1-2 on
				// player 0's turn, 1-3 otherwise, and none when the location belonged to another
				// player.
				RequestedDice = 0;
				if( selfUsed )
				{
					if( battleContext.CurrentPlayerIndex == 0 )
					{
						talkMsg.ResetAssigmentText();
						talkMsg.ShowMenu();
						talkMsg.StartPlayTalkData("Tutorial_MagicCard1-2", true, false, false);
					}
					else
					{
						talkMsg.ResetAssigmentText();
						talkMsg.ShowMenu();
						talkMsg.StartPlayTalkData("Tutorial_MagicCard1-3", true, false, false);
					}
				}
				currentState = State.CardEffect;
			}
		}

		/// <summary>
		/// Complete switches the dice hooks to WinControlPlayer or WinControlOpponent.
		/// </summary>
		private void ExecCardEffect()
		{
			if( IncrementState )
			{
				IncrementState = false;
				HideWindow();
				ClearNaviagtion();
				currentState = State.Complete;
			}
		}
		#endregion
	}
}
