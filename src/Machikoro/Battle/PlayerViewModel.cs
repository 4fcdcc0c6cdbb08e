/*
 * Wraps one battle player's state for the battle logic. Most gameplay properties read and write
 * straight through to the model and settings entries that the battle context holds at this
 * player's index, so this object keeps few values of its own. What it does keep are derived
 * caches: support-card, magic and item effects are rebuilt from the model's lists into
 * dictionaries and fields by the Reflesh and Update methods, which must run again after those
 * lists change. Card methods move battle card ids between owned cards, the talon, the drawn hand
 * and the cemetery, refreshing the battle's dice simulation whenever the drawn hand grows. The
 * battle drives the rest through Notice calls, which age and prune magic effects, re-apply items
 * and collect per-player statistics.
 */
using Machikoro;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Machikoro.Battle
{
	/// <summary>
	/// One instance exists per player index of a BattleContext. Its constructor reads
	/// Battle.Model.Players and Battle.PlayerSettings at that index, so both must be filled before
	/// construction.
	/// </summary>
	public class PlayerViewModel
	{
		/// <summary>
		/// プレイヤー固有データ.
		/// </summary>
		BattleContext Battle { get; set; }
		/// <summary>
		/// Used as the index into Battle.PlayerSettings, Battle.Model.Players, Battle.Players and
		/// the per-player dice simulation arrays, and cast directly to the default player colour.
		/// </summary>
		public int PlayerIndex { get; private set; }	// Battleから見たプレイヤーの固有ID
		/// <summary>
		/// Set once in the constructor from BattleTeamInfo. A TeamIndex of 0 or more switches
		/// colour selection to the team rules below.
		/// </summary>
		public int TeamIndex { get; private set; }
		public int TeamColorIndex { get; private set; }
		public int TeamPlayerIndex { get; private set; }
		public EPlayerColor PlayerColorIndex { get; private set; }
		public Ai Ai { get; private set; }

		CardDatabase CardDb { get { return Battle.CardDatabase; } }
		AIDatabase aiDb { get { return Battle.AIDatabase; } }

		/// <summary>
		/// Resolved on every access rather than cached, so this view always follows whatever
		/// settings object the battle currently stores at PlayerIndex.
		/// </summary>
		BattlePlayerSettings Settings { get { return Battle.PlayerSettings[PlayerIndex]; } }
		/// <summary>
		/// Also resolved on every access; every read-through property below goes through this
		/// lookup.
		/// </summary>
		PlayerModel Model { get { return Battle.Model.Players[PlayerIndex]; } }

		public int ClientIndex { get { return Settings.ClientIndex; } }
		public bool IsNpc { get { return Settings.IsNpc; } }
		/// <summary>
		/// True when the client owning this player is the client running this battle instance.
		/// </summary>
		public bool IsLocalPlayer { get { return (Battle.ClientIndex == ClientIndex); } }

		/// <summary>
		/// The battle's random seed truncated to int. It is passed to Model.CheckCoin and
		/// Model.UpdateCoin around every coin read and write in RawCoin.
		/// </summary>
		private int CoinKey { get { return ( int )( Battle.Settings.RandomSeed ); } }

		public ulong PlayerId { get { return Settings.PlayerId; } }
		public string Name { get { return Settings.DisplayName; } }

		public int AvatarImageId { get { return Settings.AvatarImageId; } }
		public int DiceId { get { return Settings.DiceId; } }
		/// <summary>
		/// Base turn income from settings plus the support-card bonus, e.g. 3 + 2 = 5. The magic
		/// turn-income adjustment is kept separately in MagicEffectTurnIncome and is not added
		/// here.
		/// </summary>
		public int TurnIncome { get { return Settings.TurnIncome + SupportEffectForTurnIncome; } }
		public int PlayerTitleId { get { return Settings.PlayerTitleId; } }
		public int RankingPoint { get { return Settings.RankingPoint; } }

		/// <summary>
		/// An override of -1 or lower means the battle-wide default applies; any override of 0 or
		/// more wins, so an override of 0 allows no initial setups even if the battle default is 3.
		/// </summary>
		public int MaxInitialSetupCount { get { return ( Settings.OverwrittenInitialCardCount > -1 ) ? Settings.OverwrittenInitialCardCount : Battle.InitialCardCount; } }

		public bool IsConnected { get; set; }
		public bool IsReady { get; set; }
		public bool IsBattleModelVerify { get; set; }

		public bool HasDecidedFirstPlayer { get; set; }

		public int InitialSetupCount { get; set; }

		/// <summary>
		/// Alive simply means not bankrupt, i.e. the raw coin value is not negative.
		/// </summary>
		public bool IsAlive { get { return !IsBankrupt; } }
		/// <summary>
		/// A card block is in force while the model holds a valid battle card id in the blocking
		/// slot; writing an invalid id clears it.
		/// </summary>
		public bool IsTurnCardBlocked { get { return BattleContext.IsValidBattleCardId(BlockingTurnCardBattleCardId); } }
		public bool IsTurnLandmarkBlocked { get { return BattleContext.IsValidBattleCardId(BlockingTurnLandmarkBattleCardId); } }

		/// <summary>
		/// One simulation per player in the battle, indexed by player index, allocated in the
		/// constructor and never resized.
		/// </summary>
		public PlayerDiceSimulation[] DiceSimulations;

		/// <summary>
		/// Snapshot of DiceSimulations, filled value by value by SaveDiceSimulations into these
		/// preallocated objects.
		/// </summary>
		public PlayerDiceSimulation[] SavedDiceSimulations;

		/// <summary>
		/// Recomputed from SupportCards by RefleshSupportCardEffect and read by TurnIncome.
		/// </summary>
		public int SupportEffectForTurnIncome { get; private set; }
		public int SupportEffectForInitialIncome { get; private set; }

		/// <summary>
		/// Aggregated income rate, barrier and overwrite flags from magic effects whose target
		/// battle card id is 0, i.e. effects on every card.
		/// </summary>
		public MagicEffectModelForCard MagicEffectForAllCard { get; private set; }
		public int MagicEffectForAddDiceRollableCount { get; private set; }
		/// <summary>
		/// -1 means no override; otherwise it is set from a magic card's percentage value in
		/// UpdateMagicEffects.
		/// </summary>
		public Fixed MagicEffectForMiracleRate { get; private set; }
		public MagicEffectForceDiceNumState MagicEffectForceDiceNumState { get; private set; }
		public MagicEffectForceDiceValueState MagicEffectForceDiceValueState { get; private set; }
		public bool MagicEffectSealingMagicCard { get; private set; }
		public int MagicEffectBattleCardPrice { get; private set; }
		public int MagicEffectTurnIncome { get; private set; }
		public int MagicEffectDiceValue { get; private set; }

		/// <summary>
		/// -1 means no item override; otherwise set from a MiracleRateUp item's percentage in
		/// RefleshItemEffect.
		/// </summary>
		public Fixed ItemEffectForMiracleRate { get; private set; }

		/// <summary>
		/// The initialisation order matters: the effect dictionaries must exist before the refresh
		/// calls that clear and fill them, and RefleshInvokedItem must run before RefleshItemEffect
		/// because the latter reads InvokedBattleItems.
		/// </summary>
		public PlayerViewModel( BattleContext battle, int playerIndex, List<ulong> supportCards, bool initializeModel )
		{
			Battle = battle;
			PlayerIndex = playerIndex;
			// Default colour follows the player index; team battles overwrite it below.
			PlayerColorIndex = ( EPlayerColor )PlayerIndex;

			BattleTeamInfo teamInfo;
			// Raid battles build team info from the battle mode and player count, while other
			// battles split players by the size of team one.
			if( battle.Settings.IsRaidMode )
			{
				teamInfo = BattleTeamInfo.CreateForRaid( battle.Settings.BattleMode, battle.PlayerCount, playerIndex );
			}
			else
			{
				teamInfo = BattleTeamInfo.Create( battle.TeamOnePlayerNum, playerIndex );
			}
			TeamIndex = teamInfo.TeamIndex;
			TeamColorIndex = teamInfo.TeamColorIndex;
			TeamPlayerIndex = teamInfo.TeamPlayerIndex;

			// チーム戦の場合はチーム内の位置で色を決める.
			if( TeamIndex >= 0 )
			{
				// Colour is chosen from the team side, the position inside the team and the size
				// of team one. For example, TeamOnePlayerNum 2 on side 0 at position 1 gives
				// Team2v2_P2, and TeamOnePlayerNum 1 on side 1 at position 2 gives Team1v3_P4. A
				// position outside 0 to 2 keeps the index-based colour.
				if( TeamColorIndex == 0 )
				{
					switch( TeamPlayerIndex )
					{
						case 0:
							if( battle.TeamOnePlayerNum == 2 )
							{
								PlayerColorIndex = EPlayerColor.P1;
							}
							else if( battle.TeamOnePlayerNum == 1 )
							{
								PlayerColorIndex = EPlayerColor.Team1v3_P1;
							}
							else
							{
								PlayerColorIndex = EPlayerColor.Team3v1_P1;
							}
							break;

						case 1:
							if( battle.TeamOnePlayerNum == 2 )
							{
								PlayerColorIndex = EPlayerColor.Team2v2_P2;
							}
							else
							{
								PlayerColorIndex = EPlayerColor.Team3v1_P2;
							}
							break;

						case 2:
							PlayerColorIndex = EPlayerColor.Team3v1_P3;
							break;
					}
				}
				else
				{
					// Second side: the same three cases, mirrored onto the remaining team colour
					// slots.
					switch( TeamPlayerIndex )
					{
						case 0:
							if( battle.TeamOnePlayerNum == 2 )
							{
								PlayerColorIndex = EPlayerColor.P2;
							}
							else if( battle.TeamOnePlayerNum == 1 )
							{
								PlayerColorIndex = EPlayerColor.Team1v3_P2;
							}
							else
							{
								PlayerColorIndex = EPlayerColor.Team3v1_P4;
							}
							break;

						case 1:
							if( battle.TeamOnePlayerNum == 2 )
							{
								PlayerColorIndex = EPlayerColor.Team2v2_P4;
							}
							else
							{
								PlayerColorIndex = EPlayerColor.Team1v3_P3;
							}
							break;

						case 2:
							PlayerColorIndex = EPlayerColor.Team1v3_P4;
							break;
					}
				}
			}

			Ai = new Ai( battle, playerIndex );
			// AiIdLocal and IsAutoPlayLocal are local copies of the model values as they stand at
			// construction; later model changes do not update them.
			AiIdLocal = AiId;
			IsConnected = true;
			IsAutoPlayLocal = IsAutoPlay;
			TryAutoPlayCount = 0;
			IsReady = false;
			IsBattleModelVerify = false;
			HasDecidedFirstPlayer = false;

			// Both arrays are sized by the player count and filled with fresh objects, so
			// SaveDiceSimulations can copy into them without allocating.
			DiceSimulations = new PlayerDiceSimulation[ battle.PlayerCount ];
			SavedDiceSimulations = new PlayerDiceSimulation[ battle.PlayerCount ];
			for( int i = 0; i < DiceSimulations.Length; ++i )
			{
				DiceSimulations[ i ] = new PlayerDiceSimulation();
				SavedDiceSimulations[ i ] = new PlayerDiceSimulation();
			}

			// The caller's list is copied, so later changes to it do not alter this player's
			// support cards.
			SupportCards = new List<ulong>( supportCards );
			SupportEffectsForType = new Dictionary<int, int>();
			// With initializeModel true, the initial coin bonus from support cards is added to
			// Coin here.
			RefleshSupportCardEffect( initializeModel );

			MagicEffectForAllCard = new MagicEffectModelForCard();
			MagicEffectsForType = new Dictionary<int, MagicEffectModelForCard>();
			MagicEffectsForCategory = new Dictionary<int, MagicEffectModelForCard>();
			MagicEffectsForBattleCardId = new Dictionary<ulong, MagicEffectModelForCard>();
			MagicEffectForAddDiceRollableCount = 0;
			// Same reset values as UpdateMagicEffects, which then recomputes them from any effects
			// already stored in the model.
			MagicEffectForMiracleRate = Fixed.FromInt( -1 );
			MagicEffectForceDiceNumState = MagicEffectForceDiceNumState.None;
			MagicEffectForceDiceValueState = MagicEffectForceDiceValueState.None;
			MagicEffectSealingMagicCard = false;
			MagicEffectBattleCardPrice = 0;
			MagicEffectTurnIncome = 0;
			MagicEffectDiceValue = 0;
			UpdateMagicEffects();

			ItemEffectsForType = new Dictionary<int, int>();
			ItemEffectForMiracleRate = Fixed.FromInt( -1 );
			// Consumes and auto-invokes items first, then derives the item effects from the
			// resulting invoked list.
			RefleshInvokedItem();
			RefleshItemEffect();
		}

		/// <summary>
		/// Scans owned items, invoked or not, and returns true at the first one whose database
		/// effect is RentalCard.
		/// </summary>
		public bool HasRentalCard()
		{
			BattleItemDatabase db = Battle.ItemDatabase;
			for( int i = 0; i < Utils.SafeCount( BattleItems ); ++i )
			{
				int itemId = BattleItems[ i ];
				BattleItemData itemData = db.GetData( itemId );
				if( itemData.Effect == BattleItemEffectType.RentalCard )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Bankruptcy is encoded only as a negative raw coin value; there is no separate flag.
		/// </summary>
		public bool IsBankrupt { get { return ( RawCoin < 0 ); } }	// 破産している場合はtrue

		/// <summary>
		/// Coin clamps to 0 for reading, but its setter writes the raw value, so assigning a
		/// negative amount marks the player bankrupt. For example, RawCoin -3 reads as Coin 0 with
		/// IsBankrupt true.
		/// </summary>
		public int Coin { get { return Math.Max( RawCoin, 0 ); } set { RawCoin = value; } }

		/**
		@brief 所持金を取得・設定する.
				破産している場合は負の値になる.
		 */
		public int RawCoin
		{
			// Every read is preceded by Model.CheckCoin with CoinKey.
			get
			{
				Model.CheckCoin( CoinKey );
				return Model.Coin;
			}
			// The write is bracketed by CheckCoin before and UpdateCoin after, both keyed with
			// CoinKey, so the coin must be written through this property and not through
			// Model.Coin directly.
			set
			{
				Model.CheckCoin( CoinKey );
				Model.Coin = value;
				Model.UpdateCoin( CoinKey );
			}
		}

		/// <summary>
		/// A value of 0 or more overrides the computed placement in GetWinningPlacement.
		/// </summary>
		public int FixedPlacement
		{
			get { return Model.FixedPlacement; }
			set { Model.FixedPlacement = value; }
		}

		public int RestTurns
		{
			get { return Model.RestTurns; }
			set { Model.RestTurns = value; }
		}

		public ulong BlockingTurnCardBattleCardId
		{
			get { return Model.BlockingTurnCardBattleCardId; }
			set { Model.BlockingTurnCardBattleCardId = value; }
		}

		public ulong BlockingTurnLandmarkBattleCardId
		{
			get { return Model.BlockingTurnLandmarkBattleCardId; }
			set { Model.BlockingTurnLandmarkBattleCardId = value; }
		}

		public ulong AdditionalTurnBattleCardId
		{
			get { return Model.AdditionalTurnBattleCardId; }
			set { Model.AdditionalTurnBattleCardId = value; }
		}

		/// <summary>
		/// The full set of battle card ids this player owns. The talon, drawn and cemetery methods
		/// assert membership here before touching their own lists.
		/// </summary>
		public List<ulong> Cards
		{
			get { return Model.Cards; }
			set { Model.Cards = value; }
		}
		public List<ulong> CardsInTalon
		{
			get { return Model.CardsInTalon; }
			set { Model.CardsInTalon = value; }
		}
		public List<ulong> DrawnCards
		{
			get { return Model.DrawnCards; }
			set { Model.DrawnCards = value; }
		}
		public List<ulong> CardsInCemetery
		{
			get { return Model.CardsInCemetery; }
			set { Model.CardsInCemetery = value; }
		}
		public ulong HelperCard
		{
			get { return Model.HelperCard; }
			set { Model.HelperCard = value; }
		}
		public ulong AdditionalCard
		{
			get { return Model.AdditonalCard; }
			set { Model.AdditonalCard = value; }
		}

		public bool IsDrawAdditionalCard
		{
			get { return Model.IsDrawAdditionalCard; }
			set { Model.IsDrawAdditionalCard = value; }
		}

		public bool IsAutoPlay
		{
			get { return Model.IsAutoPlay; }
			set { Model.IsAutoPlay = value; }
		}

		public AIData AiData { get { return aiDb.GetAIData( Model.AiId ); } }
		public int AiId { get { return Model.AiId; } set { Model.AiId = value; } }

		public bool IsMagicCardUsed
		{
			get { return Model.IsMagicCardUsed; }
			set { Model.IsMagicCardUsed = value; }
		}

		public MagicEffectInfoModel[] MagicEffects
		{
			get { return Model.MagicEffects; }
			set { Model.MagicEffects = value; }
		}
		/// <summary>
		/// Reusable buffer for GetNextInitialRandomCard; it is cleared on each call, and the chosen
		/// id is returned by value.
		/// </summary>
		private List<ulong> availableCardIdList = new List<ulong>( 64 );
		/// <summary>
		/// -1 means no income measurement is in progress; StartCountIncomeCoinForMaximum sets it.
		/// </summary>
		private int cachedCoin = -1;

		public System.Collections.Generic.List<int> BattleItems
		{
			get { return Model.BattleItems; }
			set { Model.BattleItems = value; }
		}
		public System.Collections.Generic.List<int> InvokedBattleItems
		{
			get { return Model.InvokedBattleItems; }
			set { Model.InvokedBattleItems = value; }
		}

		public int TotalIncomeCoin
		{
			get { return Model.TotalIncomeCoin; }
			private set { Model.TotalIncomeCoin = value; }
		}

		public int MaxmumComboCount
		{
			get { return Model.MaximumComboCount; }
			private set { Model.MaximumComboCount = value; }
		}

		public int CharacterCardUseCount
		{
			get { return Model.UsedCharacterCardIds.Count; }
		}
		public List<int> UsedCharacterCardIds
		{
			get { return Model.UsedCharacterCardIds; }
		}

		public int FacilityOverwriteCount
		{
			get { return Model.FacilityOverwriteCount; }
			private set { Model.FacilityOverwriteCount = value; }
		}

		public int MaximumIncomeCoin
		{
			get { return Model.MaximumIncomeCoin; }
			private set { Model.MaximumIncomeCoin = value; }
		}

		public int MaximumOwnCoin
		{
			get { return Model.MaximumOwnCoin; }
			private set { Model.MaximumOwnCoin = value; }
		}

		public int MinimumOwnCoin
		{
			get { return Model.MinimumOwnCoin; }
			private set { Model.MinimumOwnCoin = value; }
		}

		public int[] DiceValueCount
		{
			get { return Model.DiceValueCount; }
		}

		/// <summary>
		/// These three values live only on this view and are not stored in the player model.
		/// </summary>
		public bool IsAutoPlayLocal { get; set; }
		public int TryAutoPlayCount { get; set; }
		public int AiIdLocal { get; set; }

		/// <summary>
		/// 順位（小さいほど順位が良い）.
		/// </summary>
		public int GetRawWinningPlacement()
		{
			int placement = 0;
			int myLandmarkCount = Battle.Stage.GetTeamLandmarkCount( PlayerIndex );
			int myCoin = Coin;
			for( int playerIndex = 0; playerIndex < Battle.PlayerCount; ++playerIndex )
			{
				if( playerIndex == PlayerIndex )
				{
					continue;
				}
				PlayerViewModel op = Battle.Players[ playerIndex ];
				// A bankrupt opponent is never counted as ahead, whatever its landmark count.
				if( op.IsBankrupt ) // 破産済みのものは自分より大きいことはない.
				{
					continue;
				}
				int opLandmarkCount = Battle.Stage.GetTeamLandmarkCount( playerIndex );
				if( myLandmarkCount > opLandmarkCount )
				{
					continue;
				}
				else if( myLandmarkCount < opLandmarkCount )
				{
					++placement;
				}
				else
				{
					int opCoin = Battle.Players[ playerIndex ].Coin;
					if( myCoin > opCoin )
					{
						continue;
					}
					else if( myCoin < opCoin )
					{
						++placement;
					}
					else
					{
						// 同点の場合は順位を下げない.
					}
				}
			}
			return placement;
		}

		/// <summary>
		/// 順位（小さいほど順位が良い）.
		/// </summary>
		public int GetRawTeamWinningPlacement()
		{
			//	味方の合計　vs 敵の合計 で見る.
			int myTeamLandmarkCount = 0;	// 自分自身のチームの
			// Sums landmarks, coins and alive members per side across all players, including this
			// one.
			int myTeamCoin = 0;
			int myTeamAliveCount = 0;
			int otherTeamLandmarkCount = 0;
			int otherTeamCoin = 0;
			int otherTeamAliveCount = 0;
			for( int playerIndex = 0; playerIndex < Battle.PlayerCount; ++playerIndex )
			{
				PlayerViewModel op = Battle.Players[ playerIndex ];
				bool bankrupt = op.IsBankrupt;
				int landmarkCount = Battle.Stage.GetTeamLandmarkCount( playerIndex );
				// A bankrupt player's coins count as 0.
				int coin = ( !bankrupt ) ? op.Coin : 0;
				if( Battle.IsSameTeam( PlayerIndex, playerIndex ) )
				{
					myTeamLandmarkCount += landmarkCount;
					myTeamCoin += coin;
					myTeamAliveCount += op.IsAlive ? 1 : 0;
				}
				else
				{
					otherTeamLandmarkCount += landmarkCount;
					otherTeamCoin += coin;
					otherTeamAliveCount += op.IsAlive ? 1 : 0;
				}
			}

			// This placement only ever returns 0 or 1.
			int winner = 0;		// 勝ち組
			int loser = 1;		// 負け組.

			// Survival is checked before landmarks, so a side with no alive member loses even with
			// more landmarks.
			if( myTeamAliveCount <= 0 )
			{
				return loser;
			}
			else if( otherTeamAliveCount <= 0 )
			{
				return winner;
			}
			else if( myTeamLandmarkCount > otherTeamLandmarkCount )	// ランドマーク数（ダブルスコアルールで想定）
			{
				return winner;
			}
			else if( myTeamLandmarkCount < otherTeamLandmarkCount )
			{
				return loser;
			}
			else if( myTeamCoin > otherTeamCoin )				// 所持金
			{
				return winner;
			}
			else if( myTeamCoin < otherTeamCoin )
			{
				return loser;
			}
			else
			{
				// タイケース（味方の順位を採用する）
				return winner;
			}
		}

		/// <summary>
		/// Precedence: a fixed placement first, then the two-valued team result for team and raid
		/// battles, otherwise the individual count of players ahead.
		/// </summary>
		public int GetWinningPlacement()
		{
			if( FixedPlacement >= 0 )
			{
				return FixedPlacement;
			}
			if( Battle.IsTeamBattle || Battle.IsRaidBattle )
			{
				return GetRawTeamWinningPlacement();
			}
			return GetRawWinningPlacement();
		}

		/// <summary>
		/// Asserts the index but still returns null when it is out of range, so callers can receive
		/// null.
		/// </summary>
		public CardViewModel GetCard( int index )
		{
			Battle.checkAssert( ( 0 <= index ) && ( index < Cards.Count ) );
			if( ( 0 <= index ) && ( index < Cards.Count ) )
			{
				ulong battleCardId = Cards[ index ];
				return Battle.GetBattleCard( battleCardId );
			}
			return null;
		}

		/// <summary>
		/// Appends the card, then the magic effects that came with it. A null or empty list leaves
		/// the effects and their caches untouched.
		/// </summary>
		public void AddPlayerCard( ulong battleCardId, List<MagicEffectInfoModel> magicEffectList = null )
		{
			Battle.checkAssert( !HasCard( battleCardId ) );
			Cards.Add( battleCardId );

			AddMagicEffect( magicEffectList );
		}

		/// <summary>
		/// Removes only from Cards, not from the talon, drawn or cemetery lists. It returns the
		/// magic effects that targeted the card, which can be handed to AddPlayerCard of another
		/// player. The result is null when the card was not owned, or an empty list when it was
		/// owned but had no targeted effects.
		/// </summary>
		public List<MagicEffectInfoModel> RemovePlayerCard( ulong battleCardId )
		{
			Battle.checkAssert( HasCard( battleCardId ) );
			for( int i = 0; i < Cards.Count; ++i )
			{
				if( Cards[ i ] == battleCardId )
				{
					Cards.RemoveAt( i );

					return RemoveMagicEffectForBattleCardId( battleCardId );
				}
			}
			return null;
		}

		public CardViewModel GetDrawnCard( int index )
		{
			Battle.checkAssert( ( 0 <= index ) && ( index < DrawnCards.Count ) );
			if( ( 0 <= index ) && ( index < DrawnCards.Count ) )
			{
				ulong battleCardId = DrawnCards[ index ];
				return Battle.GetBattleCard( battleCardId );
			}
			return null;
		}

		/// <summary>
		/// 山にあるカードをドローする.
		/// </summary>
		/// <param name="battleCardId"></param>
		public void DrawCard( ulong battleCardId )
		{
			bool overHandCardNum;
			DrawCard( battleCardId, out overHandCardNum );
		}

		/// <summary>
		/// At the per-turn hand limit nothing changes and overHandCardNum is set. Drawing a card
		/// that is already in the hand is ignored, and no dice refresh happens then.
		/// </summary>
		public void DrawCard( ulong battleCardId, out bool overHandCardNum )
		{
			overHandCardNum = false;
			if( DrawnCards.Count >= Battle.Settings.MaxHandCardNumInTurn )
			{
				overHandCardNum = true;
				return;
			}

			Battle.checkAssert( HasCard( battleCardId ) );
			if( !DrawnCards.Contains( battleCardId ) )
			{
				// Removes the card from the talon if present; a card that was not in the talon is
				// still added to the hand.
				CardsInTalon.Remove( battleCardId );
				DrawnCards.Add( battleCardId );
				Battle.RefreshDiceSimulation();
			}
		}

		/// <summary>
		/// Takes the talon's next card rather than a random index; any randomness comes from
		/// ShuffleCardsInTalon. The id is returned even when DrawCard declines because the hand is
		/// full, and 0 means the talon offered no card.
		/// </summary>
		public ulong DrawRandomCard()
		{
			ulong battleCardId = GetNextRandomDrawCard();
			if( battleCardId > 0 )
			{
				DrawCard( battleCardId );
			}
			return battleCardId;
		}

		/// <summary>
		/// Returns 0 when there is no helper card left or the hand is full; no random draw is spent
		/// in either case.
		/// </summary>
		public ulong DrawHelperCard()
		{
			if( ( HelperCard == 0 ) || ( DrawnCards.Count >= Battle.Settings.MaxHandCardNumInTurn ) )
			{
				return 0;
			}

			ulong battleCardId = 0;

			Fixed roundFactor = Fixed.FromPermil( Battle.Settings.HelperCardDrawRoundCoeffPermil );
			Fixed pointFactor = Fixed.FromPermil( Battle.Settings.HelperCardDrawFriendPointCoeffPermil );
			Fixed supportFactor = Fixed.FromPermil( Battle.Settings.HelperCardDrawFriendEffectPermil );
			BattleHelperPlayerInfo helper = Settings.HelperPlayerInfo;
			// Chance = round × round coefficient + friend points × point coefficient, plus a flat
			// bonus when FriendState is 1. For example, permil 50 at round 4 gives 0.2, and 10
			// points at permil 10 gives 0.1; with a permil 100 bonus the total is 0.4.
			Fixed probability = ( Battle.Round * roundFactor ) + ( helper.FriendPoint * pointFactor );
			if( helper.FriendState == 1 )
			{
				probability += supportFactor;
			}

			// 抽選.
			if( Battle.RandomBool( probability ) )
			{
				// The helper card goes straight into the hand without passing through the talon,
				// and clearing HelperCard makes it drawable only once; a failed roll keeps it for
				// later tries.
				battleCardId = HelperCard;
				DrawnCards.Add( battleCardId );
				HelperCard = 0;
				Battle.RefreshDiceSimulation();
			}
			return battleCardId;
		}

		public ulong DrawAdditionalCard()
		{
			// Only one draw is allowed per flag reset. AdditionalCard itself is not cleared, so
			// the deck checks below still see it.
			if( IsDrawAdditionalCard || ( AdditionalCard == 0 ) || ( DrawnCards.Count >= Battle.Settings.MaxHandCardNumInTurn ) )
			{
				return 0;
			}

			ulong battleCardId = 0;
			battleCardId = AdditionalCard;
			DrawnCards.Add( battleCardId );
			IsDrawAdditionalCard = true;
			Battle.RefreshDiceSimulation();

			return battleCardId;
		}

		/// <summary>
		/// 特定のカードを引いたカードから削除.
		/// </summary>
		public bool RemoveDrawnCard( ulong battleCardId, bool sendCemetery )
		{
			if( battleCardId == 0 )
			{
				return false;
			}
			Battle.checkAssert( HasCard( battleCardId ) );
			for( int i = 0; i < DrawnCards.Count; ++i )
			{
				if( DrawnCards[ i ] == battleCardId )
				{
					DrawnCards.RemoveAt( i );
					if( sendCemetery )
					{
						DiscardCard( battleCardId );
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// ランダムにカードを引いたカードから削除.
		/// </summary>
		/// <param name="sendCemetery"></param>
		/// <returns></returns>
		public ulong RemoveRandomDrawnCard( bool sendCemetery )
		{
			if( DrawnCards.Count <= 0 )
			{
				return 0;
			}

			int index = Battle.RandomInt( 0, DrawnCards.Count );	// DrawnCards.Count == MaxHandCardNumInTurn なら 0 〜 MaxHandCardNumInTurn-1.

			// 指定 Index の値を取る.
			ulong battleCardId = DrawnCards[ index ];
			RemoveDrawnCard( battleCardId, sendCemetery );
			return battleCardId;
		}

		/// <summary>
		/// Appends without a duplicate check and always returns true.
		/// </summary>
		public bool DiscardCard( ulong battleCardId )
		{
			Battle.checkAssert( HasCard( battleCardId ) );
			CardsInCemetery.Add( battleCardId );
			return true;
		}

		// 墓地内の建物カードからランダムで選んで、そのBattleCardId を返す.
		public ulong GetRandomFacilityCardIdInCemetery()
		{
			if( CardsInCemetery.Count <= 0 )
			{
				return 0;
			}

			List<ulong> cementeryCardIdList = CardsInCemetery.Where( a =>
			{
				CardViewModel card = Battle.GetBattleCard( a );
				return card.IsFacilityCard; // 建物カード.
			} ).ToList();
			if( cementeryCardIdList.Count <= 0 )
			{
				return 0;
			}

			int index = Battle.RandomInt( 0, cementeryCardIdList.Count );

			// 指定 Index の値を取る.
			ulong battleCardId = cementeryCardIdList[ index ];
			return battleCardId;
		}

		// 墓地内の【生き返す呪文】以外のカードをランダムで選んで、そのBattleCardId を返す.
		public ulong GetRandomCardIdInCemeteryWithoutResurrectionMagicCard()
		{
			if( CardsInCemetery.Count <= 0 )
			{
				return 0;
			}

			List<ulong> cementeryCardIdList = CardsInCemetery.Where( a =>
			{
				CardViewModel card = Battle.GetBattleCard( a );
				return !card.IsMagicCard || !( card.Battle.Effect.MagicEffect == CardMagicEffect.ReturnCardInCemetery ); // 生き返す「呪文カード」以外.
			} ).ToList();
			if( cementeryCardIdList.Count <= 0 )
			{
				return 0;
			}

			int index = Battle.RandomInt( 0, cementeryCardIdList.Count );

			// 指定 Index の値を取る.
			ulong battleCardId = cementeryCardIdList[ index ];
			return battleCardId;
		}

		/// <summary>
		/// 墓地中のカードを削除.
		/// </summary>
		public bool RemoveCardInCemetary( ulong battleCardId )
		{
			Battle.checkAssert( HasCard( battleCardId ) );
			return CardsInCemetery.Remove( battleCardId );
		}

		public bool HasCard( ulong battleCardId )
		{
			return Cards.Contains( battleCardId );
		}

		public bool HasDrawnCard( ulong battleCardId )
		{
			return DrawnCards.Contains( battleCardId );
		}

		public void AddCardToTalon( ulong battleCardId )
		{
			Battle.checkAssert( HasCard( battleCardId ) );
			CardsInTalon.Add( battleCardId );
		}

		public void RemoveCardInTalon( ulong battleCardId )
		{
			Battle.checkAssert( HasCard( battleCardId ) );
			CardsInTalon.Remove( battleCardId );
		}

		/// <summary>
		/// 山のカードをかくはんする.
		/// </summary>
		public void ShuffleCardsInTalon()
		{
			// Walks the talon once, swapping each position with a target drawn from the battle's
			// RNG, so each talon card costs one random draw.
			for( int currentIndex = 0; currentIndex < CardsInTalon.Count; ++currentIndex )
			{
				int targetIndex = Battle.RandomInt( 0, CardsInTalon.Count - 1 );

				// 現在位置と交換位置が同じ場合でも、普通の交換移動処理を実行する.
				ulong temp = CardsInTalon[ targetIndex ];
				CardsInTalon[ targetIndex ] = CardsInTalon[ currentIndex ];
				CardsInTalon[ currentIndex ] = temp;
			}
		}

		/// <summary>
		/// 手札を山札に戻す.
		/// </summary>
		public void ReturnAllDrawnCardsToTalon()
		{
			// Drawn cards go to the end of the talon in their current order without shuffling,
			// including helper or additional cards that never came from the talon.
			CardsInTalon.AddRange( DrawnCards );
			DrawnCards.Clear();
		}

		/// <summary>
		/// Only peeks and does not remove. In a tutorial with NoInitialMagicCards, leading magic
		/// cards are skipped, and 0 is returned when every talon card is magic.
		/// </summary>
		public ulong GetNextRandomDrawCard()
		{
			if( CardsInTalon.Count > 0 )
			{
				int nextIndex = 0;
				if( Battle.TutorialController != null && Battle.TutorialController.NoInitialMagicCards )
				{
					for( ; nextIndex < CardsInTalon.Count && Battle.GetBattleCard( CardsInTalon[ nextIndex ] ).IsMagicCard; ++nextIndex )
					{
					}
					if( nextIndex >= CardsInTalon.Count )
					{
						return 0;
					}
				}
				return CardsInTalon[ nextIndex ];
			}
			return 0;
		}

		public bool HasMagicCard()
		{
			for( int i = 0; i < DrawnCards.Count; ++i )
			{
				CardViewModel card = GetDrawnCard( i );
				if( card != null && card.IsMagicCard )
				{
					return true;
				}
			}
			return false;
		}

		public bool HasUsableMagicCard()
		{
			for( int i = 0; i < DrawnCards.Count; ++i )
			{
				CardViewModel card = GetDrawnCard( i );
				// Compares the price with the clamped Coin, so a bankrupt player can afford only
				// cards priced 0 or lower.
				if( card != null && card.IsMagicCard && card.BattlePrice <= Coin )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 初期ターンの購入候補のカードを返す
		/// </summary>
		/// <returns></returns>
		public ulong GetNextInitialRandomCard()
		{
			// Number of initial setups still open; nothing is offered once the player has reached
			// MaxInitialSetupCount.
			int restCount = MaxInitialSetupCount - InitialSetupCount;
			if( restCount <= 0 )
			{
				return 0;
			}

			int diceMin = 1;
			int diceMax = 6;
			bool hasOneDiceMagic = ( Battle.CanPlayerRollDices( PlayerIndex, 1 ) );
			bool hasTwoDiceMagic = ( Battle.CanPlayerRollDices( PlayerIndex, 2 ) );
			// The reachable dice range comes from which dice counts the player may roll: both
			// gives 1 to 12, one die only gives 1 to 6, two dice only gives 2 to 12, and neither
			// keeps the default 1 to 6.
			if( hasOneDiceMagic && hasTwoDiceMagic )
			{
				diceMin = 1;
				diceMax = 12;
			}
			else if( hasOneDiceMagic )
			{
				diceMin = 1;
				diceMax = 6;
			}
			else if( hasTwoDiceMagic )
			{
				diceMin = 2;
				diceMax = 12;
			}

			// 予算.
			int budget = Coin / restCount;

			// 使用可能リストの作成.
			availableCardIdList.Clear();
			for( int i = 0; i < CardsInTalon.Count; ++i )
			{
				ulong battleCardId = CardsInTalon[ i ];
				BattleCardViewModel card = Battle.GetBattleCard( battleCardId );

				if( card.BattlePrice > budget )
				{
					continue;
				}
				// diceMin - diceMax の間でおけないカードはパス.
				if( ( diceMax < card.Battle.DiceValueMin ) || ( diceMin > ( card.Battle.DiceValueMax + card.Battle.Width - 1 ) ) )
				{
					continue;
				}

				// 使いたい位置に同じカードが置けるか（【空港】系）
				if( Battle.LandmarkEffect.DisablePlaceSameCard && Battle.Stage.GetPlacedCardCount( card.Id, null ) > 0 )
				{
					continue;
				}

				// diceMin - diceMax にクリップする.
				int cardDiceMin = card.Battle.DiceValueMin;
				int cardDiceMax = card.Battle.DiceValueMax;
				int cardWidth = card.Battle.Width;
				// Pulls the start up so that the card's span still touches diceMin. With diceMin
				// 2, width 1 and min 1, the start becomes 2; with width 2 the span 1 to 2 already
				// touches, so it is unchanged.
				if( ( cardDiceMin + ( cardWidth - 1 ) ) < diceMin )
				{
					// diceMin に近づける.
					cardDiceMin = diceMin - ( cardWidth - 1 );
				}
				if( cardDiceMax > diceMax )
				{
					// diceMax に近づける.
					cardDiceMax = diceMax;
				}

				// The stage is queried with zero-based dice values, hence the -1 on both bounds.
				if( Battle.Stage.GetPlaceableLocation( cardDiceMin - 1, cardDiceMax - 1, cardWidth ).IsValid ) // 置けるか.
				{
					availableCardIdList.Add( battleCardId );
				}
			}

			// The fallback pass drops the dice-range check but still applies the budget and
			// same-card rules.
			if( availableCardIdList.Count <= 0 )	// 上記制約がなにもないものがあればそれを返す.
			{
				for( int i = 0; i < CardsInTalon.Count; ++i )
				{
					ulong battleCardId = CardsInTalon[ i ];
					BattleCardViewModel card = Battle.GetBattleCard( battleCardId );

					if( card.BattlePrice > budget )
					{
						continue;
					}
					// 使いたい位置に同じカードが置けるか（【空港】系）
					if( Battle.LandmarkEffect.DisablePlaceSameCard && Battle.Stage.GetPlacedCardCount( card.Id, null ) > 0 )
					{
						continue;
					}

					if( Battle.Stage.GetPlaceableLocation( battleCardId ).IsValid ) // 置けるか.
					{
						availableCardIdList.Add( battleCardId );
					}
				}
			}

			if( availableCardIdList.Count > 0 )
			{
				// The buffer is already filtered, so a uniform pick from it is always placeable.
				int index = Battle.RandomInt( 0, availableCardIdList.Count );
				// AIの初期カードは使用できるカードからランダムにする
				return availableCardIdList[ index ];
			}

			return 0;    /// 使用できるカードがなければ終了
		}

		/// <summary>
		/// ランダム選択したカードの配置場所
		/// </summary>
		/// <param name="battleCardId"></param>
		/// <returns></returns>
		public Location GetInitialRandomPlaceableLocation( ulong battleCardId )
		{
			// Uses the same dice-range rules as GetNextInitialRandomCard and falls back to an
			// unrestricted search when the restricted one finds no spot.
			int diceMin = 1;
			int diceMax = 6;
			bool hasOneDiceMagic = ( Battle.CanPlayerRollDices( PlayerIndex, 1 ) );
			bool hasTwoDiceMagic = ( Battle.CanPlayerRollDices( PlayerIndex, 2 ) );
			if( hasOneDiceMagic && hasTwoDiceMagic )
			{
				diceMin = 1;
				diceMax = 12;
			}
			else if( hasOneDiceMagic )
			{
				diceMin = 1;
				diceMax = 6;
			}
			else if( hasTwoDiceMagic )
			{
				diceMin = 2;
				diceMax = 12;
			}

			// diceMin - diceMax の間で置けなかったら, すべての diceValue について探索して置ける場所を探す.
			Location location = Battle.Stage.GetRandomPlaceableLocation( battleCardId, diceMin - 1, diceMax - 1 );
			if( !location.IsValid ) // 見つからなかった.
			{
				location = Battle.Stage.GetRandomPlaceableLocation( battleCardId, -1, -1 );
			}

			return location;
		}

		/// <summary>
		/// Maps a card master id to the battle-unique id of the first owned card with it; 0 when
		/// none is owned.
		/// </summary>
		public ulong GetBattleCardId( int cardId )
		{
			for( int i = 0; i < Cards.Count; ++i )
			{
				CardViewModel card = GetCard( i );
				if( card.Id == cardId )
				{
					return card.UniqueId;
				}
			}
			return 0;
		}

		// 山札から指定のカードを探して、BattleCardIdを返す（見つからない場合は0）.
		public ulong GetBattleCardIdInTalon( string cardBid )
		{
			for( int i = 0; i < CardsInTalon.Count; ++i )
			{
				CardViewModel card = Battle.GetBattleCard( CardsInTalon[ i ] );
				if( card.Bid == cardBid )
				{
					return card.UniqueId;
				}
			}
			return 0;
		}

		/// <summary>
		/// ランドマークを建造できるか.
		/// </summary>
		public bool CanBuildLandmark()
		{
			// Only the cheapest inactive landmark is checked: if even that one is unaffordable,
			// none is.
			if( IsTurnLandmarkBlocked )
			{
				return false;
			}
			CardViewModel cheapestInactiveLandmarkCard = Battle.GetCheapestInactiveLandmark();
			if( cheapestInactiveLandmarkCard == null )
			{
				return false;
			}
			if( cheapestInactiveLandmarkCard.BattlePrice > Coin )
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Copies value by value into the preallocated snapshot, so both arrays must have matching
		/// DiceValues lengths.
		/// </summary>
		public void SaveDiceSimulations()
		{
			for( int diceIndex = 0; diceIndex < DiceSimulations.Length; ++diceIndex )
			{
				for( int valueIndex = 0; valueIndex < DiceSimulations[ diceIndex ].DiceValues.Length; ++valueIndex )
				{
					SavedDiceSimulations[ diceIndex ].DiceValues[ valueIndex ].Copy( DiceSimulations[ diceIndex ].DiceValues[ valueIndex ] );
				}
			}
		}

		/// <summary>
		/// playerIndex is the player whose turn starts. Their expired effects are dropped, the
		/// magic-used flag is reset on this view, and items are re-applied, which consumes the
		/// MiracleRateUp items invoked earlier.
		/// </summary>
		public void NoticeTurnStart( int playerIndex )
		{
			RemoveInvalidMagicEffect( playerIndex );
			IsMagicCardUsed = false;
			RefleshInvokedItem();
			RefleshItemEffect();
		}

		/// <summary>
		/// Effects expire on their invoker's turns. Pruning runs before the countdown, so an effect
		/// decremented to 0 here is removed at that player's next turn start. Extra turns skip the
		/// countdown.
		/// </summary>
		public void NoticeTurnEnd( int playerIndex, bool turnAgain )
		{
			RemoveInvalidMagicEffect( playerIndex );

			if( turnAgain )
			{
				return;
			}

			MagicEffectInfoModel[] models = Model.MagicEffects;
			for( int i = 0; i < models.Length; ++i )
			{
				if( models[ i ].InvokedPlayerIndex == playerIndex )
				{
					models[ i ].RestTurnCount--;
				}
			}
		}

		public void NoticeIncomeCoin( int value )
		{
			// The total adds the value passed in, while the owned maximum compares the current
			// Coin, so call this after the coin has been credited.
			TotalIncomeCoin += value;
			if( MaximumOwnCoin < Coin )
			{
				MaximumOwnCoin = Coin;
			}
		}

		public void NoticeTakeCoin()
		{
			// The minimum tracks the clamped Coin, so it never drops below 0.
			if( MinimumOwnCoin > Coin )
			{
				MinimumOwnCoin = Coin;
			}
		}

		public void NoticeOverwriteFacility()
		{
			FacilityOverwriteCount++;
		}

		public void NotiseUseCharacterCard( int cardId )
		{
			Model.UsedCharacterCardIds.Add( cardId );
			// Using a character card also counts as using the turn's magic card.
			IsMagicCardUsed = true;
		}

		public void NoticeRefleshCombo()
		{
			int comboCount = Battle.Stage.GetMaximumComboCount( PlayerIndex );
			if( comboCount > MaxmumComboCount )
			{
				MaxmumComboCount = comboCount;
			}
		}

		public void NoticeDiceValue( int diceValue )
		{
			// The dice offset is removed, then the 1-based value becomes an array index. With
			// offset 0, a roll of 7 counts at index 6; the adjusted value must lie within 1 to
			// DiceValueCount.Length.
			diceValue -= Battle.GetDiceValueOffset();
			Model.DiceValueCount[ diceValue - 1 ]++;
		}

		public void StartCountIncomeCoinForMaximum()
		{
			// Must be paired with EndCountIncomeCoinForMaximum, which measures the coin gain since
			// this call.
			cachedCoin = Coin;
		}

		public void EndCountIncomeCoinForMaximum()
		{
			// Ends without effect when no start has been recorded.
			if( cachedCoin < 0 )
			{
				return;
			}
			// Example: 5 coins at start and 12 at end give a gain of 7, which replaces a stored
			// maximum of 4.
			int coinDiff = Coin - cachedCoin;
			if( coinDiff > MaximumIncomeCoin )
			{
				MaximumIncomeCoin = coinDiff;
				cachedCoin = -1;
			}
		}

		/// <summary>
		/// サポートカードで影響を受けているステータスの更新
		/// </summary>
		public void RefleshSupportCardEffect( bool initialize = false )
		{
			SupportEffectsForType.Clear();
			SupportEffectForInitialIncome = 0;
			SupportEffectForTurnIncome = 0;

			for( int i = 0; i < SupportCards.Count; i++ )
			{
				CardViewModel card = Battle.GetBattleCard( SupportCards[ i ] );
				CardEffectParam param = card.Battle.EffectParam;
				CardEffectData effect = card.Battle.Effect;

				switch( effect.SupportEffect )
				{
					case CardSupportEffect.None:
						break;

					case CardSupportEffect.InitialCoinBonus:
						SupportEffectForInitialIncome += param.Income;
						break;

					case CardSupportEffect.TurnIncomeBonus:
						SupportEffectForTurnIncome += param.Income;
						break;

					case CardSupportEffect.GreenIncomeBonus:
						// The per-colour bonus is the first effect value, summed over all support
						// cards of that colour.
						AddSupportEffectForType( CardType.Green, param.Values[ 0 ] );
						break;

					case CardSupportEffect.BlueIncomeBonus:
						AddSupportEffectForType( CardType.Blue, param.Values[ 0 ] );
						break;

					case CardSupportEffect.RedIncomeBonus:
						AddSupportEffectForType( CardType.Red, param.Values[ 0 ] );
						break;

					case CardSupportEffect.PurpleIncomeBonus:
						AddSupportEffectForType( CardType.Purple, param.Values[ 0 ] );
						break;

					default:
						break;
				}
			}

			if( initialize )
			{
				Coin += SupportEffectForInitialIncome;
			}
		}

		/// <summary>
		/// Creates the entry on first use and adds to it afterwards, so two +1 cards of one type
		/// give +2.
		/// </summary>
		void AddSupportEffectForType( CardType type, int value )
		{
			if( !SupportEffectsForType.ContainsKey( ( int )type ) )
			{
				SupportEffectsForType.Add( ( int )type, value );
			}
			else
			{
				SupportEffectsForType[ ( int )type ] += value;
			}
		}

		/// <summary>
		/// Types without a support bonus yield 0.
		/// </summary>
		public int GetSupportEffectForType( CardType type )
		{
			if( SupportEffectsForType.ContainsKey( ( int )type ) )
			{
				return SupportEffectsForType[ ( int )type ];
			}
			return 0;
		}

		/// <summary>
		/// Battle card ids of the support cards, resolved through Battle.GetBattleCard in
		/// RefleshSupportCardEffect.
		/// </summary>
		public List<ulong> SupportCards;
		public Dictionary<int, int> SupportEffectsForType;

		/// <summary>
		/// 呪文効果の操作
		/// </summary>
		/// <param name="magicEffect">追加する呪文効果</param>
		public void AddMagicEffect( MagicEffectInfoModel magicEffect )
		{
			List<MagicEffectInfoModel> list = new List<MagicEffectInfoModel>( MagicEffects );
			list.Add( magicEffect );
			MagicEffects = list.ToArray();
			UpdateMagicEffects();
		}

		/// <summary>
		/// 呪文効果の操作
		/// </summary>
		/// <param name="magicEffectList">追加する呪文効果のリスト</param>
		public void AddMagicEffect( List<MagicEffectInfoModel> magicEffectList )
		{
			// A null or empty list returns before any copying or recompute.
			if( ( magicEffectList == null ) || ( magicEffectList.Count <= 0 ) )
			{
				return;
			}
			List<MagicEffectInfoModel> list = new List<MagicEffectInfoModel>( MagicEffects );
			list.AddRange( magicEffectList );
			MagicEffects = list.ToArray();
			UpdateMagicEffects();
		}

		/// <summary>
		/// 有効でなくなったカードの呪文を削除
		/// </summary>
		void RemoveInvalidMagicEffect( int playerIndex )
		{
			MagicEffectInfoModel[] elems = MagicEffects;
			List<MagicEffectInfoModel> list = new List<MagicEffectInfoModel>();
			for( int i = 0; i < elems.Length; i++ )
			{
				if( !( ( elems[ i ].RestTurnCount <= 0 ) && ( elems[ i ].InvokedPlayerIndex == playerIndex ) ) )
				{
					list.Add( elems[ i ] );
				}
			}
			bool isEffectActive = !( list.Count == MagicEffects.Length );
			MagicEffects = list.ToArray();
			if( isEffectActive )
			{
				UpdateMagicEffects();
			}
		}

		/// <summary>
		/// 破産したプレイヤーが配置した呪文カードを排除
		/// </summary>
		/// <param name="playerIndex">破産したプレイヤーのID</param>
		public void RemoveBankruptedPlayerMagicEffect( int playerIndex )
		{
			//全てのカードの呪文を取得
			MagicEffectInfoModel[] elems = MagicEffects;
			List<MagicEffectInfoModel> list = new List<MagicEffectInfoModel>();
			for( int i = 0; i < elems.Length; i++ )
			{
				if( elems[ i ].InvokedPlayerIndex != playerIndex )
				{
					list.Add( elems[ i ] );
				}
			}
			bool isEffectActive = !( list.Count == MagicEffects.Length );
			MagicEffects = list.ToArray();
			if( isEffectActive )
			{
				UpdateMagicEffects();
			}
		}

		/// <summary>
		/// Matches on the target card, so effects with target 0 (all cards, or a type or category)
		/// are kept unless 0 is passed. Returns the removed entries in their original order.
		/// </summary>
		public List<MagicEffectInfoModel> RemoveMagicEffectForBattleCardId( ulong battleCardId )
		{
			MagicEffectInfoModel[] elems = MagicEffects;
			List<MagicEffectInfoModel> list = new List<MagicEffectInfoModel>();
			List<MagicEffectInfoModel> removeList = new List<MagicEffectInfoModel>();
			for( int i = 0; i < elems.Length; i++ )
			{
				if( elems[ i ].TargetBattleCardId != battleCardId )
				{
					list.Add( elems[ i ] );
				}
				else
				{
					removeList.Add( elems[ i ] );
				}
			}
			bool isEffectActive = !( list.Count == MagicEffects.Length );
			MagicEffects = list.ToArray();
			if( isEffectActive )
			{
				UpdateMagicEffects();
			}

			return removeList;
		}

		/// <summary>
		/// Returns null when no effect applies, so callers must check before reading fields.
		/// </summary>
		public MagicEffectModelForCard GetMagicEffectForType( CardType type )
		{
			if( MagicEffectsForType.ContainsKey( ( int )type ) )
			{
				return MagicEffectsForType[ ( int )type ];
			}
			return null;
		}

		public MagicEffectModelForCard GetMagicEffectForCategory( CardCategory category )
		{
			if( MagicEffectsForCategory.ContainsKey( ( int )category ) )
			{
				return MagicEffectsForCategory[ ( int )category ];
			}
			return null;
		}

		public MagicEffectModelForCard GetMagicEffectForBattleCardId( ulong id )
		{
			if( MagicEffectsForBattleCardId.ContainsKey( id ) )
			{
				return MagicEffectsForBattleCardId[ id ];
			}
			return null;
		}

		/// <summary>
		/// All three maps are cleared and refilled by UpdateMagicEffects; entries exist only for
		/// keys that have an effect.
		/// </summary>
		public Dictionary<int, MagicEffectModelForCard> MagicEffectsForType;
		public Dictionary<int, MagicEffectModelForCard> MagicEffectsForCategory;
		public Dictionary<ulong, MagicEffectModelForCard> MagicEffectsForBattleCardId;

		// 誰が、誰を、どのような効果を、受けるか。 カード単位で見る時.
		/// <summary>
		/// カードが呪文「あの手この手」の効果を受けるか返す
		/// </summary>
		/// <param name="battleCardId">バトルカードID</param>
		public bool IsBarrieredCardByMagicEffect( ulong battleCardId )
		{
			// 全て
			if( MagicEffectForAllCard.Barrier )
			{
				return true;
			}

			// バトルカードIDのものに限定
			MagicEffectModelForCard effect = GetMagicEffectForBattleCardId( battleCardId );
			if( effect != null )
			{
				if( effect.Barrier )
				{
					return true;
				}
			}

			// カードタイプから判定
			CardViewModel card = Battle.GetBattleCard( battleCardId );
			effect = GetMagicEffectForType( card.Type );
			if( effect != null )
			{
				if( effect.Barrier )
				{
					return true;
				}
			}

			// カテゴリから判定
			effect = GetMagicEffectForCategory( card.Category );
			if( effect != null )
			{
				if( effect.Barrier )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// カードが呪文「抗呪の力」の効果を受けるか返す
		/// </summary>
		/// <param name="battleCardId">バトルカードID</param>
		public bool IsBlockOverwriteCardByMagicEffect( ulong battleCardId )
		{
			// 全て
			if( MagicEffectForAllCard.CantOverwrite )
			{
				return true;
			}

			// バトルカードIDのものに限定
			MagicEffectModelForCard effect = GetMagicEffectForBattleCardId( battleCardId );
			if( effect != null )
			{
				if( effect.CantOverwrite )
				{
					return true;
				}
			}

			// カードタイプから判定
			CardViewModel card = Battle.GetBattleCard( battleCardId );
			effect = GetMagicEffectForType( card.Type );
			if( effect != null )
			{
				if( effect.CantOverwrite )
				{
					return true;
				}
			}

			// カテゴリから判定
			effect = GetMagicEffectForCategory( card.Category );
			if( effect != null )
			{
				if( effect.CantOverwrite )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Resets every derived magic value, then folds each stored effect in using its card's
		/// first parameter value. Bonus cases add and onus cases subtract, so a +50 bonus and a -20
		/// onus on one card give an IncomeRate of 30. Target 0 applies to all cards, or to the
		/// card's type or category; a nonzero target applies only to that battle card.
		/// </summary>
		void UpdateMagicEffects()
		{
			MagicEffectForAllCard = new MagicEffectModelForCard();
			MagicEffectsForType.Clear();
			MagicEffectsForCategory.Clear();
			MagicEffectsForBattleCardId.Clear();
			MagicEffectForAddDiceRollableCount = 0;
			MagicEffectForMiracleRate = Fixed.FromInt( -1 );
			MagicEffectForceDiceNumState = MagicEffectForceDiceNumState.None;
			MagicEffectForceDiceValueState = MagicEffectForceDiceValueState.None;
			MagicEffectSealingMagicCard = false;
			MagicEffectBattleCardPrice = 0;
			MagicEffectTurnIncome = 0;
			MagicEffectDiceValue = 0;

			for( int i = 0; i < MagicEffects.Length; i++ )
			{
				MagicEffectInfoModel magicEffect = MagicEffects[ i ];
				CardViewModel card = Battle.GetBattleCard( MagicEffects[ i ].BattleCardId );
				CardEffectParam param = card.Battle.EffectParam;
				CardEffectData effect = card.Battle.Effect;
				int valueIndex = 0;
				int value = param.Values[ valueIndex ];
				switch( effect.MagicEffect )
				{
					case CardMagicEffect.CardIncomeRateBonus:
						if( magicEffect.TargetBattleCardId == 0 )
						{
							AddMagicEffectForAllCard( value );
						}
						else
						{
							AddMagicEffectForBattleCardId( magicEffect.TargetBattleCardId, value );
						}
						break;

					case CardMagicEffect.CardIncomeRateOnus:
						if( magicEffect.TargetBattleCardId == 0 )
						{
							AddMagicEffectForAllCard( -value );
						}
						else
						{
							AddMagicEffectForBattleCardId( magicEffect.TargetBattleCardId, -value );
						}
						break;

					case CardMagicEffect.CategoryIncomeRateBonus:
						if( magicEffect.TargetBattleCardId == 0 )
						{
							AddMagicEffectForCategory( param.Categories[ 0 ], value );
						}
						else
						{
							AddMagicEffectForBattleCardId( magicEffect.TargetBattleCardId, value );
						}
						break;

					case CardMagicEffect.CategoryIncomeRateOnus:
						if( magicEffect.TargetBattleCardId == 0 )
						{
							AddMagicEffectForCategory( param.Categories[ 0 ], -value );
						}
						else
						{
							AddMagicEffectForBattleCardId( magicEffect.TargetBattleCardId, -value );
						}
						break;

					case CardMagicEffect.TypeIncomeRateBonus:
						if( magicEffect.TargetBattleCardId == 0 )
						{
							AddMagicEffectForType( param.Types[ 0 ], value );
						}
						else
						{
							AddMagicEffectForBattleCardId( magicEffect.TargetBattleCardId, value );
						}
						break;

					case CardMagicEffect.TypeIncomeRateOnus:
						if( magicEffect.TargetBattleCardId == 0 )
						{
							AddMagicEffectForType( param.Types[ 0 ], -value );
						}
						else
						{
							AddMagicEffectForBattleCardId( magicEffect.TargetBattleCardId, -value );
						}
						break;

					// Also pushes the new reroll count into the current turn state when it is this
					// player's turn, so a reroll bonus takes effect mid-turn.
					case CardMagicEffect.EnableDiceReroll:
						MagicEffectForAddDiceRollableCount += value;
						PlayerTurnState turnState = Battle.PlayerTurnState;
						if( turnState.PlayerIndex == PlayerIndex )
						{
							turnState.SetRollableTimes( Battle.GetPlayerRollableTimes( PlayerIndex ) );
						}
						break;

					// When several effects set the same override, the one latest in the list wins;
					// the same holds for the odd and even dice states below.
					case CardMagicEffect.OverwriteMiracleProbability:
						MagicEffectForMiracleRate = Fixed.FromPercent( value );
						break;

					case CardMagicEffect.ForceDiceValueOdd:
						MagicEffectForceDiceValueState = MagicEffectForceDiceValueState.Odd;
						break;

					case CardMagicEffect.ForceDiceValueEven:
						MagicEffectForceDiceValueState = MagicEffectForceDiceValueState.Even;
						break;

					case CardMagicEffect.IncleaseDiceValue:
						MagicEffectDiceValue += value;
						break;

					case CardMagicEffect.DecleaseDiceValue:
						MagicEffectDiceValue -= value;
						break;

					// Only the values 1 and 2 change the forced dice count; any other value is
					// ignored.
					case CardMagicEffect.ControlDiceNum:
						if( value == 1 )
						{
							MagicEffectForceDiceNumState = MagicEffectForceDiceNumState.One;
						}
						else if( value == 2 )
						{
							MagicEffectForceDiceNumState = MagicEffectForceDiceNumState.Two;
						}
						break;

					case CardMagicEffect.CardPriceBonus:
						MagicEffectBattleCardPrice += value;
						break;

					case CardMagicEffect.CardPriceOnus:
						MagicEffectBattleCardPrice -= value;
						break;

					case CardMagicEffect.TurnIncomeBonus:
						MagicEffectTurnIncome += value;
						break;

					case CardMagicEffect.TurnIncomeOnus:
						MagicEffectTurnIncome -= value;
						break;

					case CardMagicEffect.SealMagicCard:
						MagicEffectSealingMagicCard = true;
						break;

					case CardMagicEffect.BlockSelectingMagicTarget:
						if( magicEffect.TargetBattleCardId == 0 )
						{
							EnableBlockMagicTargetMagicEffectForAllCard();
						}
						else
						{
							EnableBlockMagicTargetMagicEffectForBattleCardId( magicEffect.TargetBattleCardId );
						}
						break;

					case CardMagicEffect.BlockOverwriteCard:
						if( magicEffect.TargetBattleCardId == 0 )
						{
							EnableBlockOverwriteMagicEffectForAllCard();
						}
						else
						{
							EnableBlockOverwriteMagicEffectForBattleCardId( magicEffect.TargetBattleCardId );
						}
						break;

					default:
						break;
				}
			}
		}

		/// <summary>
		/// Per-target helpers: income rates accumulate across effects, while barrier and overwrite
		/// are flags that stay set once any effect sets them.
		/// </summary>
		void AddMagicEffectForAllCard( int value )
		{
			MagicEffectForAllCard.IncomeRate += value;
		}

		void EnableBlockMagicTargetMagicEffectForAllCard()
		{
			MagicEffectForAllCard.Barrier = true;
		}

		void EnableBlockOverwriteMagicEffectForAllCard()
		{
			MagicEffectForAllCard.CantOverwrite = true;
		}

		void AddMagicEffectForType( CardType type, int value )
		{
			if( !MagicEffectsForType.ContainsKey( ( int )type ) )
			{
				MagicEffectsForType.Add( ( int )type, new MagicEffectModelForCard() );
			}
			MagicEffectsForType[ ( int )type ].IncomeRate += value;
		}

		void AddMagicEffectForCategory( CardCategory category, int value )
		{
			if( !MagicEffectsForCategory.ContainsKey( ( int )category ) )
			{
				MagicEffectsForCategory.Add( ( int )category, new MagicEffectModelForCard() );
			}
			MagicEffectsForCategory[ ( int )category ].IncomeRate += value;
		}

		void AddMagicEffectForBattleCardId( ulong targetId, int value )
		{
			if( !MagicEffectsForBattleCardId.ContainsKey( targetId ) )
			{
				MagicEffectsForBattleCardId.Add( targetId, new MagicEffectModelForCard() );
			}
			MagicEffectsForBattleCardId[ targetId ].IncomeRate += value;
		}

		void EnableBlockMagicTargetMagicEffectForBattleCardId( ulong targetId )
		{
			if( !MagicEffectsForBattleCardId.ContainsKey( targetId ) )
			{
				MagicEffectsForBattleCardId.Add( targetId, new MagicEffectModelForCard() );
			}
			MagicEffectsForBattleCardId[ targetId ].Barrier = true;
		}

		void EnableBlockOverwriteMagicEffectForBattleCardId( ulong targetId )
		{
			if( !MagicEffectsForBattleCardId.ContainsKey( targetId ) )
			{
				MagicEffectsForBattleCardId.Add( targetId, new MagicEffectModelForCard() );
			}
			MagicEffectsForBattleCardId[ targetId ].CantOverwrite = true;
		}

		//全ての呪文効果を無効にします
		public void ResetMagicEffect()
		{
			// Empties the model's effect list and resets every derived value to its default.
			MagicEffects = new MagicEffectInfoModel[ 0 ];
			UpdateMagicEffects();
		}

		/// <summary>
		/// サイコロの出目による賞金効果を返す
		/// </summary>
		/// <param name="valueIndex">出目のインデックス</param>
		public int GetDiceEffectForValueIndex( int valueIndex )
		{
			// Returns a bonus of 0 when the dice data is unknown or the index is out of range.
			DiceData diceData = Battle.DiceDatabase.GetDiceData( DiceId );
			if( diceData == null || valueIndex < 0 || valueIndex >= diceData.DiceIndexBonus.Length )
			{
				return 0;
			}

			return diceData.DiceIndexBonus[ valueIndex ];
		}

		/// <summary>
		/// 持ち込みアイテムの発動状態を更新する. 奇跡率アップは1回だけ.
		/// </summary>
		public void RefleshInvokedItem()
		{
			// MiracleRateUp is single-use: those invoked in the last period are removed from the
			// owned items. Every other owned item is then re-invoked automatically, so only
			// MiracleRateUp needs InvokeItem.
			BattleItemDatabase db = Battle.ItemDatabase;

			for( int i = 0; i < InvokedBattleItems.Count; ++i )
			{
				BattleItemData data = db.GetData( InvokedBattleItems[ i ] );
				if( data.Effect == BattleItemEffectType.MiracleRateUp )
				{
					// Remove drops the first matching item, so of two identical items only one is
					// consumed.
					BattleItems.Remove( InvokedBattleItems[ i ] );
				}
			}

			InvokedBattleItems.Clear();
			for( int i = 0; i < BattleItems.Count; ++i )
			{
				BattleItemData data = db.GetData( BattleItems[ i ] );
				if( data.Effect != BattleItemEffectType.MiracleRateUp )
				{
					InvokedBattleItems.Add( BattleItems[ i ] );
				}
			}
		}

		/// <summary>
		/// Items whose database entry is null are skipped. Colour bonuses add up per type, while
		/// the miracle rate keeps the value of the last matching item.
		/// </summary>
		public void RefleshItemEffect()
		{
			ItemEffectsForType.Clear();
			ItemEffectForMiracleRate = Fixed.FromInt( -1 );
			BattleItemDatabase db = Battle.ItemDatabase;

			for( int i = 0; i < InvokedBattleItems.Count; i++ )
			{
				BattleItemData elem = db.GetData( InvokedBattleItems[ i ] );
				if( elem != null )
				{
					switch( elem.Effect )
					{
						case BattleItemEffectType.BlueIncomeBonus:
							AddItemEffectForType( CardType.Blue, elem.EffecParam );
							break;

						case BattleItemEffectType.GreenIncomeBonus:
							AddItemEffectForType( CardType.Green, elem.EffecParam );
							break;

						case BattleItemEffectType.RedIncomeBonus:
							AddItemEffectForType( CardType.Red, elem.EffecParam );
							break;

						case BattleItemEffectType.PurpleIncomeBonus:
							AddItemEffectForType( CardType.Purple, elem.EffecParam );
							break;

						case BattleItemEffectType.RentalCard:	// 反映対象外.
							break;

						case BattleItemEffectType.MiracleRateUp:
							ItemEffectForMiracleRate = Fixed.FromPercent( elem.EffecParam );
							break;
					}
				}
			}
		}

		void AddItemEffectForType( CardType type, int value )
		{
			if( !ItemEffectsForType.ContainsKey( ( int )type ) )
			{
				ItemEffectsForType.Add( ( int )type, value );
			}
			else
			{
				ItemEffectsForType[ ( int )type ] += value;
			}
		}

		public int GetItemEffectForType( CardType type )
		{
			if( ItemEffectsForType.ContainsKey( ( int )type ) )
			{
				return ItemEffectsForType[ ( int )type ];
			}
			return 0;
		}

		/// <summary>
		/// 持ち込みアイテムを発動する.
		/// </summary>
		/// <param name="itemId"></param>
		public void InvokeItem( int itemId )
		{
			if( BattleItems.Contains( itemId ) && !InvokedBattleItems.Contains( itemId ) )
			{
				InvokedBattleItems.Add( itemId );
			}
		}

		public Dictionary<int, int> ItemEffectsForType;

		/// <summary>
		/// 指定プレイヤーがそのカードをデッキに持っているかどうか？
		/// </summary>
		public bool CheckCardIdInDeck( int cardId )
		{
			for( int i = 0; i < Settings.Cards.Count; i++ )
			{
				if( Settings.Cards[ i ].Id == cardId )
				{
					return true;
				}
			}

			if( Settings.HelperCard != null )
			{
				if( Settings.HelperCard.Id == cardId )
				{
					return true;
				}
			}

			if( AdditionalCard != 0 )
			{
				CardViewModel card = Battle.GetBattleCard( AdditionalCard );
				if( card.Id == cardId )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// 指定プレイヤーがそのタイプのカードをデッキに持っているかどうか？
		/// </summary>
		public bool CheckCardTypeInDeck( CardType cardType )
		{
			// Same sources as CheckCardIdInDeck; the deck and helper are checked through the card
			// database, the additional card through its battle card.
			CardDatabase cardDb = Battle.CardDatabase;

			CardData card;
			for( int i = 0; i < Settings.Cards.Count; i++ )
			{
				card = cardDb.GetCardData( Settings.Cards[ i ].Id );
				if( card.Type == cardType )
				{
					return true;
				}
			}

			if( Settings.HelperCard != null )
			{
				card = cardDb.GetCardData( Settings.HelperCard.Id );
				if( card.Type == cardType )
				{
					return true;
				}
			}

			if( AdditionalCard != 0 )
			{
				CardViewModel card2 = Battle.GetBattleCard( AdditionalCard );
				if( card2.Type == cardType )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// True when every source card matches, including the case where the deck is empty and
		/// there is no helper or additional card.
		/// </summary>
		public bool CheckAllCardTypeInDeck( CardType cardType )
		{
			CardDatabase cardDb = Battle.CardDatabase;

			CardData card;
			for( int i = 0; i < Settings.Cards.Count; i++ )
			{
				card = cardDb.GetCardData( Settings.Cards[ i ].Id );
				if( card.Type != cardType )
				{
					return false;
				}
			}

			if( Settings.HelperCard != null )
			{
				card = cardDb.GetCardData( Settings.HelperCard.Id );
				if( card.Type != cardType )
				{
					return false;
				}
			}

			if( AdditionalCard != 0 )
			{
				CardViewModel card2 = Battle.GetBattleCard( AdditionalCard );
				if( card2.Type != cardType )
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// 指定プレイヤーのデッキにあるそのカテゴリのカードの枚数を返す.
		/// </summary>
		public int CountCardCategoryInDeck( CardCategory cardCategory )
		{
			// Each source counts once per card, so duplicates in the deck are counted separately.
			CardDatabase cardDb = Battle.CardDatabase;
			CardData card;
			int count = 0;
			for( int i = 0; i < Settings.Cards.Count; i++ )
			{
				card = cardDb.GetCardData( Settings.Cards[ i ].Id );
				if( card.Category == cardCategory )
				{
					count++;
				}
			}

			if( Settings.HelperCard != null )
			{
				card = cardDb.GetCardData( Settings.HelperCard.Id );
				if( card.Category == cardCategory )
				{
					count++;
				}
			}

			if( AdditionalCard != 0 )
			{
				CardViewModel card2 = Battle.GetBattleCard( AdditionalCard );
				if( card2.Category == cardCategory )
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// デッキにあるカードの枚数を返す(助っ人カードと追加カードを除く).
		/// </summary>
		public int GetDeckCardCount()
		{
			return Settings.Cards.Count;
		}

		/// <summary>
		/// デッキのカード(助っ人カードと追加カードを除く)のうち、建物カードの最高レアリティを返す．
		/// 該当がない場合はDを返す．
		/// </summary>
		public CardRarity GetMaxCardRarityInDeck()
		{
			// Uses the enum's ordering, starting from D, so only facility cards ranked above D can
			// raise the result.
			CardRarity rarity = CardRarity.D;
			CardDatabase cardDb = Battle.CardDatabase;
			CardData card;
			for( int i = 0; i < Settings.Cards.Count; i++ )
			{
				card = cardDb.GetCardData( Settings.Cards[ i ].Id );
				if( ( ( card.Type.IsFacilityType() ) && ( card.Rarity > rarity ) ) )
				{
					rarity = card.Rarity;
				}

			}
			return rarity;
		}

		public bool UseHelperCard()
		{
			// True whenever the settings define a helper card, whether or not it has been drawn.
			return ( Settings.HelperCard != null );
		}
	}
}
