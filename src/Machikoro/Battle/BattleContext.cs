using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Machikoro.Battle.Command;
using MessagePack;
using UnityEngine.UI;
using ExitGames.Client.Photon;


namespace Machikoro.Battle
{
	public partial class BattleContext
	{
		public const ulong InvalidBattleCardId = 0;

		DiceSimulationUtil diceSimulationUtil;
		Queue<ChatMessage> chatMessageQueue;
		bool battleEndByCardEffect;
		bool isExistNotStartResumeUser;
		bool isBroadcastAllPlayerReadyCommand;
		bool isBroadcastAllPlayerBattleModelVerifyCommand;
		bool isBroadcastGameEndCommand;
		IncomeInfo[] workIncomeList = new IncomeInfo[4];
		public RollResultContext RollResult = new RollResultContext();
		public RollResultContext RollResultForSim = new RollResultContext();
		Machikoro.Battle.Command.GameEnd receivedGameEndCommand = new Machikoro.Battle.Command.GameEnd(Machikoro.Battle.Command.GameEnd.Create(-1, -1, -1, -1, -1));
		static Queue<PlayerStateCommand> playerStateCommandQueue = new Queue<PlayerStateCommand>();

		// players
		PhotonClient PhotonClient { get; set; }
		public bool IsConnected { get; private set; }
		/// <summary>
		/// With no Photon client the battle is local and this device acts as master.
		/// </summary>
		public bool IsMasterClient { get { return PhotonClient == null || PhotonClient.LocalPlayer.IsMasterClient; } }
		public bool LeftGame { get; private set; }
		public CardDatabase CardDatabase { get; private set; }
		public AIDatabase AIDatabase { get; private set; }
		public DiceDatabase DiceDatabase { get; private set; }
		public BattleItemDatabase ItemDatabase { get; private set; }
		public ChallengeDatabase ChallengeDatabase { get; private set; }
		public System.Action OnPlayerTurnStart;



		// settings
		public BattleSettings Settings { get; private set; }
		public BattlePlayerSettings[] PlayerSettings { get { return Settings.PlayerSettings; } }
		public BattleType BattleType { get { return Settings.BattleType; } }
		public BattleMode BattleMode { get { return Settings.BattleMode; } }

		public bool IsResumeMode { get { return Resume != null && Resume.Model != null; } }
		public bool IsReplayMode { get { return Replay != null; } }
		public BattleResume Resume { get; private set; }
		public BattleReplay Replay { get; private set; }
		/// <summary>
		/// Resume data is kept only for offline battles that are not replays, and resume commands
		/// only outside tutorials.
		/// </summary>
		public bool SavesResumeData { get { return !IsOnlineMode && !IsReplayMode; } }
		public bool SavesResumeCommands { get { return SavesResumeData && Settings.TutorialId == 0; } }


		// cards
		public List<BattleCardViewModel> Cards { get; private set; }
		public int LandmarkCount { get { return LandmarkBattleCardIdList.Count; } }
		public List<ulong> LandmarkBattleCardIdList { get; private set; }
		public List<ulong>[/*player*/] PlayerCardBattleCardIdList { get; private set; }
		public List<ulong>[/*player*/] PlayerCardSupportCardIdList { get; private set; }
		public ulong[/*player*/] PlayerCardAdditinalCardIdList { get; private set; }
		public ulong[/*player*/] PlayerCardHelperCardIdList { get; private set; }



		// players
		public int ClientIndex { get; private set; }
		public int ClientCount { get; private set; }
		public CardType[] TypeOrder { get; private set; }

		public int LocalPlayerIndex {
			get {
				for (int i = 0; i < this.PlayerCount; i++)
				{
					if (IsNpc(i))
					{
						continue;
					}
					// Only the client index decides whether a seat belongs to this device, because
					// a human player can occupy a slot configured as NPC. Falls back to 0 when no
					// seat matches.
					if (Players[i].ClientIndex == ClientIndex)	// NPC 欄に人プレイヤーが記入されている場合があるので true と決め打ちしない
					{
						return i;
					}
				}
				return 0;
			}
		}
		public BattleTimerSettings TimerSettings { get { return Settings.TimerSettings; } }

		public bool IsOnlineMode { get { return Settings.IsOnlineMode; } }
		public bool IsQuestBattle { get { return Settings.BattleType == BattleType.Com; } }
		public bool IsTeamBattle { get { return Settings.IsTeamMode; } }
		public bool IsRaidBattle { get { return Settings.IsRaidMode; } }
		public int TeamOnePlayerNum { get { return Settings.TeamOnePlayerNum; } }
		public int PlayerCount { get { return Settings.PlayerSettings.Length; } }

		public int LandmarksToWin {
			get {
				return Settings.LandmarksToWin;
			}
		}

		public int InitialCardCount {
			get {
				return Settings.MaxInitialCardNum;
			}
		}

		// rules
		public bool IsMagicCardEnabled { get { return !Settings.IsMagicCardDisabled; } }
		public bool IsStageCardBuyoutEnabled { get { return !Settings.IsCardBuyOutDisabled; } }
		public bool IsNpcChatEnabled { get { return !Settings.IsNpcChatDisabled; } }
		public bool IsAnyButtonDisabledForTutorial { get { return Settings.IsAnyButtonDisabledForTutorial; } }
		public bool IsBattleDebugEnabled { get { return false; } }



		// NPC
		int cachedNpcCount = -1;
		public int NpcCount {
			get {
				// Counted once from the settings and cached; -1 marks the count as not yet
				// computed.
				if (cachedNpcCount < 0) {
					cachedNpcCount = 0;
					for (int i = 0; i < this.PlayerCount; i++) {
						if (Settings.PlayerSettings[i].IsNpc) {
							++cachedNpcCount;
						}
					}
				}
				return cachedNpcCount;
			}
		}



		// turn states
		public PlayerTurnState PlayerTurnState { get; private set; }



		// for hud
		Queue<BattleCommand> CommandQueue { get; set; }
		Queue<BattleMessage> MessageQueue { get; set; }						// メインメッセージとイベント系メッセージを表示している間のメッセージキュー
		Queue<BattleMessage> CardResultMessageQueue { get; set; }			// 直近のコマンドで発動した効果を表示している間のメッセージキュー

		/// <summary>メインメッセージと、イベント系メッセージと、直近のコマンドで発動した効果の全部のメッセージキューが空になった場合のみセットされる</summary>
		Queue<BattleMessage> CardResultMessageQueue2 { get; set; }
		public BattleMessage PrevMessage { get; private set; }				// 直近に終了したメッセージ
		public BattleMessage CurrentMessage { get; private set; }			// 表示しているメッセージ
		public BattleMessage LastPushedMessage { get; private set; }		// 一番最後にキューに入ったメッセージ

		public List<BattleCommand> CommandHistory { get; private set; }
		public List<BattleCommand> TurnCommandHistory { get; private set; }
		public List<BattleMessage> MessageHistory { get; private set; }
		List<AllPlayerReady> AllPlayerReadyCommandList { get; set; }		// コマンド実行用キューに入れてはいけないコマンド
		List<AllPlayerBattleModelVerify> AllPlayerBattleModelVerifyCommandList { get; set; }
		public List<string> BattleLog { get; private set; }



		// tutorial
		public bool IsTutorial { get { return Settings.TutorialId != 0; } }
		public TutorialBattleBase TutorialController { get; private set; }
		


		// random
		Random random;
		public int RandomInt(int min, int max)
		{
			// Every draw is counted in the model so that AdjustRandomToRandCount can later bring a
			// reseeded generator back to this position.
			Model.RandCount++;
			return random.Next(min, max);
		}
		public Fixed RandomFixed()
		{
			// Produces 0 to 999 per mille, so the result is always below 1.0; a rate of 1.0 or
			// more always yields true and a rate of 0 never does.
			int permil = RandomInt(0, 1000);
			return Fixed.FromPermil(permil);
		}
		public bool RandomBool(Fixed trueRate)
		{
			Fixed r = RandomFixed();
			return r < trueRate;
		}
		public void AdjustRandomToRandCount()
		{
			// Replays the recorded number of draws so a fresh generator with the same seed
			// continues from the same point; each draw advances the sequence once whatever its
			// range.
			for (int i = 0; i < Model.RandCount; i++) {
				random.Next(0, 1);
			}
		}
		int RandomDiceValue()
		{
			// The upper bound is exclusive, so this gives 1 to 6.
			return RandomInt(1, 7);
		}
		public int CurrentRandomState { get { return random.CurrentState; } }



		public BattleModel Model { get; private set; }
		public StageViewModel Stage { get; private set; }
		public PlayerViewModel[] Players { get; private set; }
		public LandmarkEffectViewModel LandmarkEffect { get; private set; }



		// state
		BattleState state_;
		public BattleState State {
			get { return state_; }
			private set {
				// Once End is reached the state never changes again; from EndBattle only End or
				// Error are accepted, so later state changes cannot reopen a finished battle.
				switch (state_)
				{
					case BattleState.End:
						break;
					case BattleState.EndBattle:
					if (value == BattleState.End || value == BattleState.Error)
						{
							state_ = value;
						}
						break;
					default:
						state_ = value;
						break;
				}
			}
		}

		public bool IsReady { get; private set; }
		public bool IsEnd { get; private set; }
		public bool IsReplaying { get; private set; }
		public int ReplaySpeedIndex { get; set; }



		// battle model
		public int Round {
			get {
				return this.Model.Round;
			}
			private set {
				this.Model.Round = value;
			}
		}

		public int RemainingRound { get { return Settings.Round - Round; } }

		public int ContinuousTurnCount {
			get {
				return this.Model.ContinuousTurnCount;
			}
			private set {
				this.Model.ContinuousTurnCount = value;
			}
		}
		public int StartPlayerIndex {
			get {
				return Model.StartPlayerIndex;
			}
			private set {
				Model.StartPlayerIndex = value;
			}
		}
		public int PlayerOrderIndex {
			get {
				return Model.PlayerOrderIndex;
			}
			private set {
				Model.PlayerOrderIndex = value;
			}
		}
		/// <summary>
		/// Wraps to 0 after the last seat, e.g. with 4 players, index 3 is followed by 0.
		/// </summary>
		int NextPlayerOrderIndex { get { return (Model.PlayerOrderIndex + 1) % PlayerCount; } }
		public int CurrentPlayerIndex {
			get {
				// Order index is relative to the starting seat: with 4 players, start 2 and order
				// 3, the current player is seat 1.
				return (StartPlayerIndex + PlayerOrderIndex) % PlayerCount;
			}
		}
		public int WinnerPlayerIndex {
			get {
				return Model.WinnerPlayerIndex;
			}
			private set {
				Model.WinnerPlayerIndex = value;
			}
		}
		public bool HasWon {
			get {
				if (!IsEnd)
				{
					return false;
				}

				// In team and raid battles a win by any teammate counts for the local player;
				// otherwise the winner must be a seat on this client.
				if (IsTeamBattle || IsRaidBattle)
				{
					if (!IsSameTeam(WinnerPlayerIndex, LocalPlayerIndex))
					{
						return false;
					}
				}
				else
				{
					if (!IsClientPlayer(WinnerPlayerIndex))
					{
						return false;
					}
				}

				return true;		// 勝った
			}
		}
		public bool IsCleared { get { return IsEnd && HasWon; } }
		public bool IsNotCleared { get { return IsEnd && !HasWon; } }

		public int GetQuestPoint(QuestData quest) {
			if (!HasWon) {
				return 0;
			}

			int seasons = Utils.SafeLength(quest.QuestPointList);
			if (seasons <= 0) {
				return 0;
			}

			// The round is clamped into 1..number of entries, e.g. with 3 entries, round 0 uses
			// the first and round 5 uses the last.
			int round = System.Math.Min(System.Math.Max(Round, 1), seasons);
			int point = quest.QuestPointList[round - 1];

			return point;
		}

		public PlayerViewModel CurrentPlayer { get { return Players[CurrentPlayerIndex]; } }

		public int OperatingPlayerIndex {
			get {
				switch (State)
				{
					case BattleState.TurnCardWaiting:
					case BattleState.RollDiceWaiting:
					case BattleState.CardEffectTargetWaiting:
						// Returns the current player only while the battle waits on someone this
						// client does not control, and -1 otherwise.
						if (!ControlsPlayer(CurrentPlayerIndex))
						{
							return CurrentPlayerIndex;
						}
						break;
				}
				return -1;
			}
		}

		public bool IsValidDiceValueIndex(int diceValueIndex) { return Stage.IsValidDiceValueIndex(diceValueIndex); }
		public int GetDiceValueOffset() { return LandmarkEffect.IncreasingDiceValue + Players[CurrentPlayerIndex].MagicEffectDiceValue; }
		public bool IsValidPlayerIndex(int playerIndex) { return 0 <= playerIndex && playerIndex < PlayerCount; }
		public bool IsValidLocation(Location loc) { return Stage.IsValidLocation(loc); }
		public bool IsSameTeam(int playerIndex, int otherIndex)
		{
			if (IsValidPlayerIndex(playerIndex) && IsValidPlayerIndex(otherIndex))
			{
				if (IsTeamBattle || IsRaidBattle)
				{
					return Players[playerIndex].TeamIndex == Players[otherIndex].TeamIndex;
				}
				// Outside team modes every player is their own team.
				return playerIndex == otherIndex;
			}
			return false;
		}
		/// <summary>
		/// Any one of these conditions hands the seat to the AI, including a human who has
		/// disconnected or switched to auto play.
		/// </summary>
		bool IsPlayerControlledByAi(int playerIndex)	// 低確率で回線が切れてしまったユーザも含む
		{
			bool player_is_ai = false;
			if (IsNpc(playerIndex))													{ player_is_ai = true; }
			if (!IsPlayerConnected(playerIndex))									{ player_is_ai = true; }
			if (!IsPlayerReady(playerIndex))										{ player_is_ai = true; }
			if (Players[playerIndex].IsAutoPlay)									{ player_is_ai = true; }

			return player_is_ai;
		}
		public bool IsPlayerAlive(int playerIndex)
		{
			return IsValidPlayerIndex(playerIndex) && Players[playerIndex] != null && Players[playerIndex].IsAlive;
		}
		public int GetAlivePlayerCount()	// 生存プレイヤー数
		{
			int count = 0;
			for (int i = 0; i < PlayerCount; i++)
			{
				if (IsPlayerAlive(i))
				{
					count++;
				}
			}
			return count;
		}
		public int GetAliveTeamCount()		// 生存チーム数
		{
			if (!IsTeamBattle && !IsRaidBattle)
			{
				return GetAlivePlayerCount();
			}

			int count = 0;
			int lastDetectedTeamIndex = -1;
			// Stops as soon as a second team is seen, so the result is 0, 1 or 2 and only tells
			// whether more than one team is still alive.
			for (int i = 0; i < PlayerCount; i++)
			{
				if (IsPlayerAlive(i))
				{
					PlayerViewModel player = Players[i];
					int teamIndex = player.TeamIndex;
					if (lastDetectedTeamIndex < 0)
					{
						count++;
						lastDetectedTeamIndex = teamIndex;
					}
					else if (lastDetectedTeamIndex != teamIndex)
					{
						count++;
						break;
					}
				}
			}
			return count;
		}
		public int GetPlayerCoin(int playerIndex)
		{
			return IsValidPlayerIndex(playerIndex) ? Players[playerIndex].Coin : 0;
		}
		public int GetPlayerRawCoin(int playerIndex)
		{
			return IsValidPlayerIndex(playerIndex) ? Players[playerIndex].RawCoin : 0;
		}
		public string GetPlayerName(int playerIndex)
		{
			return IsValidPlayerIndex(playerIndex) ? Players[playerIndex].Name : null;
		}

		public static bool IsValidBattleCardId(ulong battleCardId) { return battleCardId != InvalidBattleCardId; }
		/// <summary>
		/// Battle card ids are used directly as indices into Cards.
		/// </summary>
		public BattleCardViewModel GetBattleCard(ulong battleCardId) { return Cards[(int)battleCardId]; }
		public int GetBattleCardPrice(BattleCardViewModel card) {
			if (card == null) {
				return 0;
			}

			// A positive overwritten price replaces the card's base price; zero or less keeps the
			// base price.
			int originalPrice = card.OverwrittenBattlePrice > 0 ? card.OverwrittenBattlePrice : card.Battle.Price;
			CardType cardType = card.Type;
			CardCategory cardCategory = card.Category;

			// カードによる値段の変化を計算。
			Fixed priceBoostPercent = Fixed.FromPercent(0);

			// ランドマークスキルによる値段の変化。
			priceBoostPercent += LandmarkEffect.PriceBonus;
			priceBoostPercent += LandmarkEffect.PriceBonusOfCardCategory[(int)cardCategory];
			priceBoostPercent += LandmarkEffect.PriceBonusOfCardType[(int)cardType];

			// 魔法カード効果による値段の変化。
			if (CurrentPlayerIndex >= 0)
			{
				// The magic-effect price change belongs to whoever is taking the turn, not to the
				// buyer passed in.
				priceBoostPercent += Fixed.FromPercent(Players[CurrentPlayerIndex].MagicEffectBattleCardPrice);
			}

			// Bonuses are additive percentages: a base of 6 with +50% and -20% gives 6 * 1.30,
			// truncated to the integer part, 7.
			int price = (originalPrice * (Fixed.FromPercent(100) + priceBoostPercent)).Int;

			// 値段がマイナスになるのはおかしい気がするが一応ガード。
			if (price < 0) {
				price = 0;
			}

			return price;
		}
		public int GetBattleCardBuyoutPrice(BattleCardViewModel card) {
			PlacementInfo placementInfo = Stage.GetPlacementInfo(card.UniqueId);
			// A non-landmark card that the current player already has placed costs nothing to buy
			// out; otherwise the buyout is double the adjusted price, e.g. 7 becomes 14.
			if (placementInfo != null && !IsLandmarkCard(card.UniqueId) && placementInfo.PlayerIndex == CurrentPlayerIndex) {
				return 0;
			}

			return GetBattleCardPrice(card) * 2;
		}
		public CardViewModel GetLandmarkCard(int landmarkIndex)
		{
			checkAssert(0 <= landmarkIndex && landmarkIndex < LandmarkCount);
			if (0 <= landmarkIndex && landmarkIndex < LandmarkCount)
			{
				ulong battleCardId = LandmarkBattleCardIdList[landmarkIndex];
				return GetBattleCard(battleCardId);
			}
			return null;
		}
		public Fixed GetCardComboRate(int comboCount)
		{
			// Combo counts beyond the table reuse its last entry, so the table must have at least
			// one entry.
			comboCount = System.Math.Min(comboCount, Settings.ComboBonusPecentTable.Length - 1);
			int percent = Settings.ComboBonusPecentTable[comboCount];
			return Fixed.FromPercent(percent);
		}
		public void RefreshCombo()							// ゲームモデルに依存する変更を適用する
		{
			// The combo state must be refreshed before the peripheral effects, which are derived
			// from it.
			this.Stage.RefreshCombo();						// コンボ状態を刷新
			this.Stage.RefleshCardPeripheralEffect();		// コンボを元にカード付加情報を刷新
		}
		public void NoticeRefleshComboForPlayers()	// プレイヤービューモデルにビュー用の通知をする
		{
			for (int i = 0; i < this.Players.Length; i++)
			{
				Players[i].NoticeRefleshCombo();

				// ランキング対戦設定の場合は、端末ごとの記録として、リロールせずに到達した最大のコンボ数を記録しておく
				if(Players[i].IsLocalPlayer && Settings.IsRankingBattle && MachikoroClient.ViewModel.Stats.RankingBattleMaxComboCount < Players[i].MaxmumComboCount ) {
					MachikoroClient.ViewModel.Stats.RankingBattleMaxComboCount = Players[i].MaxmumComboCount;
				}
			}
		}

		public CardViewModel GetCheapestInactiveLandmark()
		{
			CardViewModel minCard = null;
			for (int i = 0; i < LandmarkCount; i++)
			{
				CardViewModel card = GetLandmarkCard(i);
				PlacementInfo placementInfo = Stage.GetPlacementInfo(card.UniqueId);
				if (placementInfo != null && !placementInfo.IsActivated)
				{
					// Ties keep the landmark found first.
					if (minCard == null || minCard.BattlePrice > card.BattlePrice)
					{
						minCard = card;
					}
				}
			}
			return minCard;
		}

		public int GetBattleCardOwnerIndex(ulong battleCardId) {
			for (int i = 0; i < Players.Length; i++) {
				if (Players[i].HasCard(battleCardId)) {
					return i;
				}
			}

			return -1;
		}

		// 初期カードを置いていない状態。
		public bool IsPlacingInitialCard() {
			for (int i = 0; i < PlayerCount; i++) {
				// A positive setup count for any player means initial placement is still going on.
				if (Players[i].MaxInitialSetupCount > 0) {
					return true;
				}
			}

			return false;
		}

		public DiceValueSimulation GetPlayerDiceSimulation(int playerIndex, int diceValue) { return GetPlayerDiceSimulation(playerIndex, playerIndex, diceValue); }
		public DiceValueSimulation GetPlayerDiceSimulation(int dicePlayerIndex, int playerIndex, int diceValue) { return Players[dicePlayerIndex].DiceSimulations[playerIndex].DiceValues[diceValue]; }
		public DiceValueSimulation GetSavedPlayerDiceSimulation(int playerIndex, int diceValue) { return GetSavedPlayerDiceSimulation(playerIndex, playerIndex, diceValue); }
		public DiceValueSimulation GetSavedPlayerDiceSimulation(int dicePlayerIndex, int playerIndex, int diceValue) { return Players[dicePlayerIndex].SavedDiceSimulations[playerIndex].DiceValues[diceValue]; }

		public void RefreshDiceSimulation(
			bool fullIncomeValues,
			int currentPlayerIndex = -1,
			ulong battleCardId = 0,
			List<ulong> overwritingBattleCardIds = null
			)
		{
			diceSimulationUtil.Clear();

			for (int ply = 0; ply < PlayerCount; ply++)	// Player Index whom calculate income of
			{
				// Dice values 1 to 12 cover one or two dice; each value is simulated for each
				// player using the shared RollResultForSim, so the real roll state in RollResult
				// is left alone.
				for (int dice = 1; dice <= 12; dice++)
				{
					diceSimulationUtil.SetCurrent(ply, dice, fullIncomeValues, currentPlayerIndex, battleCardId, overwritingBattleCardIds);

					RollResultForSim.DicePlayerIndex = ply;
					RollResultForSim.DiceValue = dice;
					// These fields are reset on every pass because the same context object is
					// reused for all simulations.
					RollResultForSim.CardTypeOrderIndex = 0;
					RollResultForSim.PlayerOrderIndex = 0;
					RollResultForSim.StageRowIndex = 0;
					RollResultForSim.ProcCount = 0;
					RollResultForSim.CardEffectTarget = -1;
					RollResultForSim.DiceSimulation = diceSimulationUtil;
					ProcRollResult(RollResultForSim);

					// Must follow ProcRollResult so the simulation records the income of this pass
					// before the next value is set.
					diceSimulationUtil.FinalizeSimulation();
				}
			}
		}
		public void SaveDiceSimulations()
		{
			for (int i = 0; i < PlayerCount; i++)
			{
				Players[i].SaveDiceSimulations();
			}
		}
		public bool IsPlayerReach(int player)
		{
			for (int dice = 1; dice <= 12; dice++)
			{
				if (IsPlayerTargetDiceValueReach(player, dice))
				{
					return true;
				}
			}
			return false;
		}

		public bool IsValidDiceValueForPlayer(int player, int diceValue) {
			// ダイスの目そのものが無効。
			if (!LandmarkEffect.IsDiceValueValid(diceValue)) {
				return false;
			}

			PlayerViewModel playerViewModel = Players[player];
			int totalIncreasingDiceValue = LandmarkEffect.IncreasingDiceValue + playerViewModel.MagicEffectDiceValue;

			// totalIncreasingDiceValue を加味した表記
			if (diceValue < (2 + totalIncreasingDiceValue) && !CanPlayerRollDices(player, 1)) {
				return false;
			}
			if (diceValue > (6 + totalIncreasingDiceValue) && !CanPlayerRollDices(player, 2)) {
				return false;
			}

			if (playerViewModel.MagicEffectForceDiceValueState != MagicEffectForceDiceValueState.None) {

				// 偶数か奇数の目が出るかを調べる(totalIncreasingDiceValueも考慮したダイスの出目からとして値を求めなおす
				int fixedDice = diceValue - totalIncreasingDiceValue;

				int mod = fixedDice % 2;

				if (playerViewModel.MagicEffectForceDiceValueState == MagicEffectForceDiceValueState.Even
					&& mod == 0) {					// 偶数は2で割り切れる
					return true;
				}
				else if (playerViewModel.MagicEffectForceDiceValueState == MagicEffectForceDiceValueState.Odd
					&& mod == 1) {					// 奇数は2で割り切れない
					return true;
				}
				else {
					return false;					
				}
			}

			return true;		// それ以外は全部有効。
		}

		public bool IsPlayerTargetDiceValueReach(int player, int diceValue)
		{
			if (!IsValidDiceValueForPlayer(player, diceValue)) {
				return false;
			}
			DiceValueSimulation sim = GetPlayerDiceSimulation(player, player, diceValue);
			// A reach that is blocked from activating a landmark does not count.
			return sim.IsReach && !sim.IsBlockedAtivatingLandmark;
		}
		public bool IsPlayerConnected(int playerIndex) { return Players[playerIndex].IsConnected; }
		public bool IsPlayerReady(int playerIndex) { return Players[playerIndex].IsReady; }
		public bool IsNpc(int playerIndex) { return Players[playerIndex].IsNpc; }
		public bool IsClientPlayer(int playerIndex)
		{
			if (!IsValidPlayerIndex(playerIndex))
			{
				return false;
			}
			if (IsNpc(playerIndex))
			{
				return false;
			}
			if (Players[playerIndex].ClientIndex != ClientIndex)
			{
				return false;
			}
			return true;
		}
		public bool ControlsPlayer(int playerIndex)
		{
			// During replay the screen still has a client player, but it is not operated from this
			// device.
			if (IsReplaying)			// リプレイ時は画面構成上、クライアントプレイヤーが存在するが、クライアントプレイヤーを操作するわけではないので、この API は例外処理が必要
			{
				return false;
			}
			if (!IsClientPlayer(playerIndex))
			{
				return false;
			}
			return true;
		}

		public bool CanPlayerRollDices(int playerIndex, int diceNum) {
			PlayerViewModel playerViewModel = Players[playerIndex];

			// A forced dice count overrides the landmark rule completely.
			if (playerViewModel.MagicEffectForceDiceNumState != MagicEffectForceDiceNumState.None) {
				if (playerViewModel.MagicEffectForceDiceNumState == MagicEffectForceDiceNumState.One
					  && diceNum == 1) {
					return true;
				}
				else if (playerViewModel.MagicEffectForceDiceNumState == MagicEffectForceDiceNumState.Two
					  && diceNum == 2) {
					return true;
				}
				else {
					return false;
				}
			}

			// Bit n of the mask allows rolling n dice, e.g. 0b110 allows one or two.
			if ((LandmarkEffect.RollableDiceNumBits & (1 << diceNum)) == 0) {
				return false;
			}

			return true;
		}

		// プレイヤーがダイスを振れる回数
		public int GetPlayerRollableTimes(int playerIndex) {
			int rerollableTime = LandmarkEffect.RerollableCount + Players[playerIndex].MagicEffectForAddDiceRollableCount;

			// However many rerolls are granted, at most one extra roll is allowed, so the result
			// is 1 or 2.
			rerollableTime = Math.Min(rerollableTime, 1);

			// リロールできる数+1回
			return rerollableTime + 1;
		}

		// local player index
		public int GetMyPlayerIndex() {
			for (int i = 0; i < Players.Length; i++) {
				if (Players[i].IsLocalPlayer) {
					return i;
				}
			}

			return -1;
		}

		public bool IsLandmarkCard(ulong battleCardId)
		{
			// Assumes landmark ids are contiguous and listed in ascending order, so a range check
			// on the first and last suffices.
			if (LandmarkCount > 0)
			{
				ulong firstLandmarkId = LandmarkBattleCardIdList[0];
				ulong lastLandmarkId = LandmarkBattleCardIdList[LandmarkCount - 1];
				return
					firstLandmarkId <= battleCardId &&
					battleCardId <= lastLandmarkId
				;
			}
			return false;
		}	

		public Machikoro.ECardUnusuableType CanUseMagicCard(int playerIndex, ulong battleCardId) {
			if (!IsCardSelectingTargetAvailable(playerIndex, battleCardId)) {
				return ECardUnusuableType.Standard;
			}

			CardViewModel card = GetBattleCard(battleCardId);
			if (card == null || !card.IsMagicCard) {
				return ECardUnusuableType.Standard;
			}
			CardEffectData effect = card.Battle.Effect;
			CardEffectParam effectParam = card.Battle.EffectParam;

			// 対象が存在しないと使えない
			int availableTargets = 0;
			// Cards that pick a target are unusable when no player currently meets the target
			// condition.
			if (effect.SelectingTarget != CardEffectTargetSelectingTarget.None) {
				switch (effect.TargetCondition) {
					case CardEffectTargetCondition.None:
					availableTargets = GetCardSelectingTargetSelectablePlayerBits(CurrentPlayerIndex, effect.SelectingTarget, CardEffectTargetCondition.None, 0);
					break;

					case CardEffectTargetCondition.GeqCoin:
					case CardEffectTargetCondition.LeqCoin:
					availableTargets = GetCardSelectingTargetSelectablePlayerBits(CurrentPlayerIndex, effect.SelectingTarget, effect.TargetCondition, effectParam.Values[0]);
					break;

					case CardEffectTargetCondition.Reach:
					availableTargets = GetCardSelectingTargetSelectablePlayerBits(CurrentPlayerIndex, effect.SelectingTarget, effect.TargetCondition, 0);
					break;
				}

				if (availableTargets == 0)	// 効果を受けるプレイヤーが不足していない限り、常に不発になることが確定している枚数指定のカードは使用不可
				{
					return ECardUnusuableType.Standard;
				}
			}

			// 必ずしもselect targetだけが対象ではなかった…。
			availableTargets = 0;
			
			switch (effect.ReceiverCondition) {
				case CardEffectTargetCondition.None:
					availableTargets = GetCardEffectTargetPlayerBits(CardEffectTarget.CardPlayer, CurrentPlayerIndex, CurrentPlayerIndex, 0, 0, CardEffectTargetCondition.None, 0);
				break;

				case CardEffectTargetCondition.GeqCoin:
				case CardEffectTargetCondition.LeqCoin:
				availableTargets = GetCardEffectTargetPlayerBits(CardEffectTarget.CardPlayer, CurrentPlayerIndex, CurrentPlayerIndex, 0, 0, effect.ReceiverCondition, effectParam.Values[0]);
				break;

				case CardEffectTargetCondition.Reach:
				availableTargets = GetCardEffectTargetPlayerBits(CardEffectTarget.CardPlayer, CurrentPlayerIndex, CurrentPlayerIndex, 0, 0, effect.ReceiverCondition, 0);
				break;
			}

			if (availableTargets == 0) {
				return ECardUnusuableType.Standard;
			}			

			// 発動条件を満たさないで、効果が不発になってしまうと分かるなら使えないようにする
			CardMagicEffect effectType = effect.MagicEffect;

			// 制約事項
			// ランドマーク効果でサスペンドが無効
			if (LandmarkEffect.DisableSuspend && effectType == CardMagicEffect.SuspendCard) 	{
				return ECardUnusuableType.SuspendDisabled;
			}

			// 奇跡無し制約
			if (LandmarkEffect.DisableMiracle && effectType == CardMagicEffect.OverwriteMiracleProbability) {
				return ECardUnusuableType.MiracleDisabled;
			}

			// 魔法カード複数使用OFFが有効で、すでに1回使用済みの場合は使えない。
			if (!LandmarkEffect.EnableUsingMultiMagicCard && Players[playerIndex].IsMagicCardUsed) {
				return ECardUnusuableType.Standard;
			}

			// Playerが使用できる状態になければ使えないようにする
			PlayerViewModel player = Players[playerIndex];
			if (player.MagicEffectSealingMagicCard) {
				return ECardUnusuableType.MagicCardDisabled;
			}

			// Forcing two dice is refused on maps narrower than 12.
			if (effectType == CardMagicEffect.ControlDiceNum && effectParam.Values[0] == 2 && Settings.MapWidth < 12) {
				return ECardUnusuableType.MapSizeOff;
			}

			// Counts as full when the extra draws plus the hand, minus this card itself, reach the
			// per-turn limit, e.g. 2 + 5 - 1 = 6 is refused with a limit of 6.
			if (effectType == CardMagicEffect.AnotherDraw && effectParam.Values[0] + Players[CurrentPlayerIndex].DrawnCards.Count - 1 >= Settings.MaxHandCardNumInTurn) {
				return ECardUnusuableType.MaxCards;
			}

			return ECardUnusuableType.None;
		}

		public bool checkAssert(bool exp)
		{
			return exp;
		}

		bool checkState( BattleState expectedState)
		{
			var ret = State == expectedState;

			return ret;
		}
		
		bool checkCommand( ref BattleCommand command, BattleCommandType type)
		{
			var ret = command.Type == type;

			return ret;
		}

		bool checkCommand( ref BattleCommand command, BattleCommandType type, int playerIndex)
		{
			checkCommand( ref command, type);
			var ret = command.PlayerIndex == playerIndex;

			return ret;
		}

		bool checkPlayerIndex( int playerIndex)
		{
			var ret = playerIndex == CurrentPlayerIndex;

			return ret;
		}

		bool checkDiceNum( int playerIndex, int diceNum)
		{
			var ret = CanPlayerRollDices( playerIndex, diceNum);

			return ret;
		}

		bool checkDiceCanRoll()
		{
			var ret = PlayerTurnState.CanRoll;

			return ret;
		}

		public bool checkDiceRolledWithNoError()
		{
			// Valid only when at least one roll has been made and no more than allowed, e.g. 1 or
			// 2 rolls when 2 are allowed.
			return PlayerTurnState.RolledTimes > 0 && PlayerTurnState.RolledTimes <= PlayerTurnState.RollableTimes;
		}

		bool checkDiceRolled()
		{
			var ret = checkDiceRolledWithNoError();

			return ret;
		}

		bool checkDiscardedCardCount( int playerIndex, int discardedCardCount)
		{
			// The hand is valid when the cards left after discarding are no more than the maximum
			// hand size.
			var ret = Players[playerIndex].DrawnCards.Count - discardedCardCount <= Settings.MaxHandCardNum;

			return ret;
		}
	}

}
