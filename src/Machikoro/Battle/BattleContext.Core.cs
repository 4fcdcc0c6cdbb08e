/*
 * Runs the battle as a state machine fed by commands. Setup builds the cards, the model and the
 * view models, then queues any resume or replay commands. HandleCommand applies the head of
 * CommandQueue only while no message awaits the scene, records applied commands, and calls
 * UpdateState. UpdateState moves State on until a seat must act, and issues Auto commands for
 * seats the AI plays. Every step leaves BattleMessages that the scene takes with GetMessage.
 * Online, SendCommand routes a seat's command through PhotonClient, and ready, resume and game-end
 * notices pass through a separate static queue that HandlePlayerStateCommand drains; a rejoining
 * player pauses the whole loop until it is ready.
 */
using System;
using System.Collections.Generic;
using Machikoro.Battle.Command;
using Machikoro.Battle.Message;

namespace Machikoro.Battle
{
	/// <summary>
	/// The turn loop: commands from this device, the network or a replay are queued, applied one by
	/// one in the same order on every client, and each step leaves messages for the scene.
	/// </summary>
	public partial class BattleContext
	{
		/// <summary>
		/// Must run before anything else, since it creates every queue and history. Cards are
		/// registered before the players and landmark placement that look them up, and resume and
		/// replay commands are queued last, once State is WaitingClientReady.
		/// </summary>
		public void Setup(BattleSettings settings, QuestStatusViewModel questStatus, AIDatabase aiDatabase, CardDatabase cardDatabase,
			DiceDatabase diceDatabase, BattleItemDatabase itemDatabase, ChallengeDatabase challengeDatabase, int clientIndex,
			TutorialBattleBase tutorialController, PhotonClient photonClient, BattleResume resume, BattleReplay replay)
		{
			Settings = settings;
			AIDatabase = aiDatabase;
			CardDatabase = cardDatabase;
			DiceDatabase = diceDatabase;
			ItemDatabase = itemDatabase;
			ChallengeDatabase = challengeDatabase;
			ClientIndex = clientIndex;
			TutorialController = tutorialController;
			PhotonClient = photonClient;
			Resume = resume;
			Replay = replay;
			IsReplaying = replay != null;
			IsConnected = true;

			// Seeded from the settings, so clients and replays that share the seed share the
			// sequence.
			random = new Random(settings.RandomSeed);
			diceSimulationUtil = new DiceSimulationUtil(this);
			chatMessageQueue = new Queue<ChatMessage>();
			CommandQueue = new Queue<BattleCommand>();
			MessageQueue = new Queue<BattleMessage>();
			CardResultMessageQueue = new Queue<BattleMessage>();
			CardResultMessageQueue2 = new Queue<BattleMessage>();
			CommandHistory = new List<BattleCommand>();
			TurnCommandHistory = new List<BattleCommand>();
			MessageHistory = new List<BattleMessage>();
			AllPlayerReadyCommandList = new List<AllPlayerReady>();
			AllPlayerBattleModelVerifyCommandList = new List<AllPlayerBattleModelVerify>();
			BattleLog = new List<string>();

			// Each name must spell a CardType member exactly, or Enum.Parse throws.
			TypeOrder = ParseTypeOrder(settings.EffectOrder);
			ClientCount = 0;
			// ClientCount is the highest human ClientIndex plus one: humans on clients 0 and 2
			// give 3.
			foreach (var ps in settings.PlayerSettings)
			{
				if (!ps.IsNpc) { ClientCount = Math.Max(ClientCount, ps.ClientIndex + 1); }
			}

			// A replay starts from a new model with the same seed and applies the saved commands again,
			// which brings every seat back to the same place. A resume takes the model saved at the
			// start of the interrupted turn, and the saved commands as its history.
			bool initializeModel = !IsResumeMode;
			// In resume mode the resume data must carry a model; it is used as is, and the
			// per-seat model fields below are left untouched.
			Model = initializeModel ? new BattleModel(PlayerCount, settings.MapWidth, Constant.MaxStageRowCount) { StartPlayerIndex = settings.StartPlayerIndex } : resume.Model;

			// Battle card ids index Cards; 0 stays the invalid id.
			Cards = new List<BattleCardViewModel> { null };
			LandmarkBattleCardIdList = new List<ulong>();
			foreach (var info in settings.Landmarks ?? new List<BattleCardInfo>())
			{
				// Landmarks are registered first, so with three landmarks they take ids 1 to 3 and
				// player cards follow.
				LandmarkBattleCardIdList.Add(AddBattleCard(info));
			}
			PlayerCardBattleCardIdList = new List<ulong>[PlayerCount];
			PlayerCardSupportCardIdList = new List<ulong>[PlayerCount];
			PlayerCardAdditinalCardIdList = new ulong[PlayerCount];
			PlayerCardHelperCardIdList = new ulong[PlayerCount];
			for (int i = 0; i < PlayerCount; i++)
			{
				var ps = settings.PlayerSettings[i];
				PlayerCardBattleCardIdList[i] = new List<ulong>();
				PlayerCardSupportCardIdList[i] = new List<ulong>();
				foreach (var info in ps.Cards ?? new List<BattleCardInfo>())
				{
					ulong id = AddBattleCard(info);
					// Boost cards become support cards and never enter the deck.
					if (GetBattleCard(id).Type == CardType.Boost) { PlayerCardSupportCardIdList[i].Add(id); }
					else { PlayerCardBattleCardIdList[i].Add(id); }
				}
				// Without a helper card the slot keeps 0, the invalid id.
				if (ps.HelperCard != null) { PlayerCardHelperCardIdList[i] = AddBattleCard(ps.HelperCard); }
				if (initializeModel)
				{
					PlayerModel pm = Model.Players[i];
					// Cards and CardsInTalon are separate lists, so taking a card from the talon
					// leaves the deck list whole.
					pm.Cards = new List<ulong>(PlayerCardBattleCardIdList[i]);
					pm.CardsInTalon = new List<ulong>(PlayerCardBattleCardIdList[i]);
					pm.DrawnCards = new List<ulong>();
					pm.CardsInCemetery = new List<ulong>();
					pm.HelperCard = PlayerCardHelperCardIdList[i];
					pm.AiId = ps.AiId;
					pm.Coin = 0;
					// -1 means no fixed rank yet; CheckBattleEnd sets one on bankruptcy.
					pm.FixedPlacement = -1;
					if (ps.BattleItemIds != null) { pm.BattleItems = new List<int>(ps.BattleItemIds); }
				}
			}

			Stage = new StageViewModel(this);
			LandmarkEffect = new LandmarkEffectViewModel(this);
			Players = new PlayerViewModel[PlayerCount];
			for (int i = 0; i < PlayerCount; i++)
			{
				Players[i] = new PlayerViewModel(this, i, PlayerCardSupportCardIdList[i], initializeModel);
				// NPC seats start ready, since no client sends ClientReady for them.
				Players[i].IsReady = IsNpc(i);
				// A battle rejoined online: the other clients' seats are already playing it.
				if (IsResumeMode && IsOnlineMode && !IsNpc(i) && settings.PlayerSettings[i].ClientIndex != clientIndex) { Players[i].IsReady = Players[i].HasDecidedFirstPlayer = true; }
				// Starting coins are the seat's initial income plus its support bonus.
				if (initializeModel) { Players[i].Coin = settings.PlayerSettings[i].InitialIncome + Players[i].SupportEffectForInitialIncome; }
			}
			if (initializeModel)
			{
				// Landmarks wait in their row at the right of the map until a player activates them.
				int column = 0;
				for (int i = 0; i < LandmarkCount; i++)
				{
					ulong id = LandmarkBattleCardIdList[i];
					// Each landmark goes on the last row; columns advance by its width, at least
					// 1, so widths 2 and 1 give columns 0 and 2.
					Stage.PlaceLandmark(new Location(column, Stage.TotalRowCount - 1), id, settings.Landmarks[i].Actv);
					column += Math.Max(1, GetBattleCard(id).Battle.Width);
				}
			}
			// A tutorial battle takes its scripted settings (placements, hand, dice) from the seats made.
			if (tutorialController != null) { tutorialController.SetBattleContext(this, settings); tutorialController.PostSetup(); }
			// Effects, combos and the dice simulation are computed only after placement and the
			// tutorial's setup, so they reflect the starting board.
			LandmarkEffect.Refresh();
			RefreshCombo();
			PlayerTurnState = new PlayerTurnState(this);
			RefreshDiceSimulation(false);

			// State is set before commands are queued, so a queued ClientReady can be applied.
			State = BattleState.WaitingClientReady;
			IsReady = true;
			if (IsResumeMode && resume.Commands != null)
			{
				// Online, the commands of the turn the room's model starts are applied again once that turn starts, before the room's.
				foreach (var command in resume.Commands)
				{
					// Offline every saved command only goes into the history, and none is applied
					// again.
					if (IsOnlineMode && IsCurrentTurnCommand(command)) { PushCommand(command); }
					else { CommandHistory.Add(command); }
				}
			}
			// Online, the client hands the room's commands (those come before this battle too) to it.
			if (photonClient != null) { photonClient.SetBattleContext(this); }
			if (IsReplayMode && replay.Commands != null)
			{
				// All replay commands are queued at once; HandleCommand holds each until its state
				// comes.
				foreach (var command in BattleCommand.DecompressCommandArray(replay.Commands)) { PushCommand(command); }
			}
		}

		ulong AddBattleCard(BattleCardInfo info)
		{
			// The id is the list's length before the add, so ids run consecutively from 1 behind
			// the null at index 0.
			ulong id = (ulong)Cards.Count;
			var model = new Machikoro.Model.CardModel();
			model.id = id;
			model.card_id = info.Id;
			model.level = info.Lv;
			Cards.Add(new BattleCardViewModel(this, model, info.OwPrc, info.OwMCTrgId));
			return id;
		}

		static CardType[] ParseTypeOrder(string[] order)
		{
			// Red takes from the roller before anyone is paid, then blue and green, then purple.
			if (order == null || order.Length == 0)
			{
				// The default when the settings give no order.
				return new CardType[] { CardType.Red, CardType.Blue, CardType.Green, CardType.Purple };
			}
			var list = new List<CardType>();
			foreach (string name in order) { list.Add((CardType)Enum.Parse(typeof(CardType), name)); }
			return list.ToArray();
		}

		// ---------------------------------------------------------------- messages

		void PushMessage(BattleMessage message)
		{
			// Each message goes to the scene's queue, the full history, LastPushedMessage and the
			// text log by type name.
			MessageQueue.Enqueue(message);
			MessageHistory.Add(message);
			LastPushedMessage = message;
			BattleLog.Add(message.Type.ToString());
		}

		public BattleMessage PeekMessage()
		{
			// Returns default(BattleMessage) when the queue is empty, and never removes the
			// message.
			return MessageQueue.Count > 0 ? MessageQueue.Peek() : default(BattleMessage);
		}

		public BattleMessage GetMessage()
		{
			if (MessageQueue.Count == 0)
			{
				return default(BattleMessage);
			}
			// The message before the current one is kept in PrevMessage.
			PrevMessage = CurrentMessage;
			CurrentMessage = MessageQueue.Dequeue();
			return CurrentMessage;
		}

		// ---------------------------------------------------------------- chat

		public void PushChatMessage(int playerIndex, int stampId) { chatMessageQueue.Enqueue(new ChatMessage(playerIndex, stampId)); }
		public int GetChatMessageNum() { return chatMessageQueue.Count; }
		/// <summary>
		/// Dequeue throws on an empty queue; check GetChatMessageNum first.
		/// </summary>
		public ChatMessage GetChatMessage() { return chatMessageQueue.Dequeue(); }
		public void SendChatCommand(int playerIndex, int stampId)
		{
			// Online a stamp goes through the room; offline it is queued locally at once.
			if (IsOnlineMode && PhotonClient != null) { PhotonClient.SendChatMessage(playerIndex, stampId); }
			else { PushChatMessage(playerIndex, stampId); }
		}
		public void CheckAIChatMessage(StateMachine.State state)
		{
			// NPC seats only react with emoticons when NPC chat is enabled.
			if (!IsNpcChatEnabled) { return; }
			for (int i = 0; i < PlayerCount; i++)
			{
				if (IsNpc(i)) { Players[i].Ai.CheckDispEmoticon(state); }
			}
		}

		// ---------------------------------------------------------------- commands in

		public void PushCommand(BattleCommand command) { CommandQueue.Enqueue(command); }
		/// <summary>
		/// The queue is static, so it is shared by every BattleContext and keeps entries until
		/// ClearPlayerStateCommandQueue.
		/// </summary>
		public static void PushPlayerStateCommand(PlayerStateCommand command) { playerStateCommandQueue.Enqueue(command); }
		public static void ClearPlayerStateCommandQueue() { playerStateCommandQueue.Clear(); }

		void SendCommand(BattleCommand command)
		{
			// A replay only re-applies its recorded commands and never issues new ones.
			if (IsReplaying) { return; }
			// While another player rejoins, the commands wait until it is back in the battle.
			if (resumeWaitingPlayer >= 0) { heldCommands.Add(command); return; }
			// An NPC's or an absent (or not yet resumed) player's seat's commands are made by each client for itself: the room takes a client's commands only for its own seat.
			if (IsOnlineMode && PhotonClient != null && !IsNpc(command.PlayerIndex) && IsPlayerConnected(command.PlayerIndex) && (IsPlayerReady(command.PlayerIndex) || State == BattleState.WaitingClientReady)) { PhotonClient.EventBattleCommand(command); }
			else { PushCommand(command); }
		}

		/// <summary>
		/// The round is stamped on every command, and IsCurrentTurnCommand compares it with Round.
		/// </summary>
		int Turn { get { return Round; } }
		public void CommandClientReady() { SendCommand(ClientReady.Create(ClientIndex, LocalPlayerIndex)); }
		public void CommandClientDecideStartPlayer() { SendCommand(ClientDecideStartPlayer.Create(ClientIndex, LocalPlayerIndex)); }
		public void CommandPlayerStateReady(bool send, int playerIndex)
		{
			var command = PlayerStateReady.Create(ClientIndex, playerIndex);
			// Unsent ready notices go into the static queue, which HandlePlayerStateCommand
			// drains.
			if (send && IsOnlineMode && PhotonClient != null) { PhotonClient.EventPlayerStateCommand(command); }
			else { PushPlayerStateCommand(command); }
		}
		/// <summary>
		/// Auto commands carry only the seat's AI id; the AI decides when the command is applied,
		/// on every client.
		/// </summary>
		public void CommandAutoRollDice(int playerIndex) { SendCommand(AutoRollDice.Create(ClientIndex, playerIndex, Turn, ContinuousTurnCount, Players[playerIndex].AiId)); }
		public void CommandAutoCardEffectTarget(int playerIndex) { SendCommand(AutoCardEffectTarget.Create(ClientIndex, playerIndex, Turn, ContinuousTurnCount, Players[playerIndex].AiId)); }
		public void CommandAutoActivateTurnCard(int playerIndex) { SendCommand(AutoActivateTurnCard.Create(ClientIndex, playerIndex, Turn, ContinuousTurnCount, Players[playerIndex].AiId)); }
		public void CommandAutoDiscardCard(int playerIndex) { SendCommand(AutoDiscardCard.Create(ClientIndex, playerIndex, Turn, ContinuousTurnCount, Players[playerIndex].AiId)); }
		public void CommandRollDice(bool send, int playerIndex, int diceNum, int meterValue) { SendCommand(Command.RollDice.Create(ClientIndex, playerIndex, Turn, ContinuousTurnCount, diceNum, meterValue)); }
		public void CommandFixDiceValue(bool send, int playerIndex) { SendCommand(Command.FixDiceValue.Create(ClientIndex, playerIndex, Turn, ContinuousTurnCount)); }
		public void CommandCardEffectTarget(bool send, int playerIndex, int target, int target2) { SendCommand(Command.CardEffectTarget.Create(ClientIndex, playerIndex, Turn, ContinuousTurnCount, target, target2)); }
		public void CommandActivateLandmark(bool send, int playerIndex, ulong battleCardId) { SendCommand(ActivateLandmark.Create(ClientIndex, playerIndex, Turn, ContinuousTurnCount, battleCardId)); }
		public void CommandPlacePlayerCard(bool send, int playerIndex, ulong battleCardId, Location loc) { SendCommand(PlacePlayerCard.Create(ClientIndex, playerIndex, Turn, ContinuousTurnCount, battleCardId, loc)); }
		public void CommandUseMagicCard(bool send, int playerIndex, ulong battleCardId, int option0, int option1) { SendCommand(UseMagicCard.Create(ClientIndex, playerIndex, Turn, ContinuousTurnCount, battleCardId, option0, option1)); }
		public void CommandDiscardCards(int playerIndex, List<ulong> ids)
		{
			// Up to seven ids fit; empty slots stay 0, the invalid id that ProcDiscard skips, and
			// ids past the seventh are dropped.
			ulong[] c = new ulong[7];
			for (int i = 0; i < ids.Count && i < c.Length; i++) { c[i] = ids[i]; }
			SendCommand(Command.DiscardCard.Create(ClientIndex, playerIndex, Turn, ContinuousTurnCount, c[0], c[1], c[2], c[3], c[4], c[5], c[6]));
		}

		public void DirectPlacePlayerCardForTutorial(int playerIndex, ulong id, Location location)
		{
			// Tutorial placement bypasses the queue, the history and the messages; an invalid id
			// or a negative placement result does nothing.
			if (!IsValidBattleCardId(id) || Stage.PlacePlayerCard(playerIndex, id, location) < 0) { return; }
			Players[playerIndex].CardsInTalon.Remove(id);
			Players[playerIndex].DrawnCards.Remove(id);
			RefreshDiceSimulation(false);
		}

		// Online, the room keeps the model of the current turn's start and the commands so far, for a player who rejoins.
		void KeepRoomBattle(bool model)
		{
			// Only online, outside replays; callers also limit it to the master client.
			if (!IsOnlineMode || PhotonClient == null || IsReplaying) { return; }
			// The model is stored only at a turn's start, so the room's model and its command list
			// together rebuild the current turn.
			if (model) { PhotonClient.RoomBattleModel = Model; }
			// The whole history is compressed again on each call.
			PhotonClient.RoomBattleCommandHistry = BattleCommand.CompressCommandArray(CommandHistory);
		}
		/// <summary>
		/// -1 means nobody is rejoining. While it holds a seat, HandleCommand and UpdateState stop
		/// and SendCommand holds commands back.
		/// </summary>
		int resumeWaitingPlayer = -1;
		// The room resumes the battle for a player who left and came back (connected, not ready): the battle waits for it
		// from the room's model and commands, complete, until it is ready again.
		void WaitForResume()
		{
			// Only one rejoining player is waited for at a time.
			if (resumeWaitingPlayer >= 0) { return; }
			for (int i = 0; i < PlayerCount; i++)
			{
				// Skips NPC seats, this client's own seats, disconnected seats and seats already
				// ready.
				if (IsNpc(i) || Players[i].ClientIndex == ClientIndex || !Players[i].IsConnected || Players[i].IsReady) { continue; }
				resumeWaitingPlayer = i;
				// Only the command list is refreshed; the stored model stays the one from the
				// turn's start.
				KeepRoomBattle(false);
				PushMessage(StartPlayerResumeWaiting.Create(this));
				return;
			}
		}
		/// <summary>
		/// Held in order and sent again once the rejoined player is ready.
		/// </summary>
		List<BattleCommand> heldCommands = new List<BattleCommand>();

		public void CheckCommandSaveData()
		{
			if (SavesResumeCommands) { BattleResumeDataManager.Instance.SaveBattleCommands(this); }
		}

		public void LeaveGame()
		{
			// IsEnd stops HandleCommand and UpdateState at once, without waiting for queued
			// messages.
			LeftGame = true;
			if (PhotonClient != null) { PhotonClient.LeaveRoom(); }
			IsEnd = true;
			State = BattleState.End;
		}

		public void UpdateConnection()
		{
			if (PhotonClient == null) { return; }
			// Tracks whether this client is still in its room.
			IsConnected = PhotonClient.IsJoinedRoom;
			for (int i = 0; i < PlayerCount; i++)
			{
				if (IsNpc(i) || Players[i].ClientIndex == ClientIndex) { continue; }
				// A seat counts as present while its PhotonId is among the room's players.
				bool connected = PhotonClient.CurrentRoom != null && PhotonClient.CurrentRoom.Players.ContainsKey(PlayerSettings[i].PhotonId);
				// One who leaves mid-battle is played as absent until it is back and has resumed; its coming back is noted for the master.
				if (!connected && State != BattleState.WaitingClientReady) { Players[i].IsReady = false; }
				if (connected && !Players[i].IsConnected) { isExistNotStartResumeUser = true; }
				// Compared above with the previous value, so only a transition from absent to
				// present sets the flag.
				Players[i].IsConnected = connected;
			}
		}

		public void HandlePlayerStateCommand()
		{
			// Every queued notice is handled in one call.
			while (playerStateCommandQueue.Count > 0)
			{
				PlayerStateCommand command = playerStateCommandQueue.Dequeue();
				// A ready notice for a seat index out of range is ignored.
				if (command.Type == PlayerStateCommandType.Ready && IsValidPlayerIndex(command.PlayerIndex))
				{
					Players[command.PlayerIndex].IsReady = true;
					if (command.PlayerIndex == resumeWaitingPlayer)
					{
						// The player who rejoined is back: the battle goes on, with the commands held meanwhile.
						resumeWaitingPlayer = -1;
						PushMessage(EndPlayerResumeWaiting.Create(this));
						foreach (var held in heldCommands) { SendCommand(held); }
						heldCommands.Clear();
					}
				}
				else if (command.Type == PlayerStateCommandType.StartResume && IsOnlineMode)
				{
					// Each client starts waiting when the master's StartResume notice arrives.
					WaitForResume();
				}
				else if (command.Type == PlayerStateCommandType.GameEnd)
				{
					// Only stored here; a later game-end notice replaces an earlier one.
					receivedGameEndCommand = new GameEnd(command);
				}
			}
		}

		// ---------------------------------------------------------------- state

		public void HandleCommand()
		{
			// A command is applied only once the scene has shown what the last one caused.
			while (CommandQueue.Count > 0 && MessageQueue.Count == 0 && !IsEnd && resumeWaitingPlayer < 0)
			{
				// Peeked rather than dequeued, so a command that cannot apply yet can stay at the
				// head.
				BattleCommand command = CommandQueue.Peek();
				bool applied = ApplyCommand(command);
				// A replay's commands are all queued at its start: each waits for the state it was applied in.
				// Online, a command that came with the one before it waits while the clients get ready or the turn passes on.
				if (!applied && (IsReplaying || State == BattleState.WaitingClientReady || State == BattleState.EndPlayerTurn || State == BattleState.StartTurn || State == BattleState.StartPlayerTurn)) { break; }
				// A command that fails outside the waiting states listed above is dropped and
				// never retried.
				CommandQueue.Dequeue();
				if (applied)
				{
					CommandHistory.Add(command);
					TurnCommandHistory.Add(command);
					// The master keeps the room's command list current after every applied
					// command.
					if (IsMasterClient) { KeepRoomBattle(false); }
				}
				// The state moves on after every command, applied or dropped.
				UpdateState();
			}
		}

		bool IsCurrentTurnCommand(BattleCommand command)
		{
			// A turn is identified by seat, round and continuous-turn count, so a command from an
			// earlier turn or a bonus turn is refused.
			return command.PlayerIndex == CurrentPlayerIndex && command.Round == Round && command.ContinuousTurnCount == ContinuousTurnCount;
		}

		/// <summary>
		/// Returns whether the command changed the battle. Ready and start-player commands are
		/// checked only against the state; all others must also belong to the current turn.
		/// </summary>
		bool ApplyCommand(BattleCommand command)
		{
			switch (command.Type)
			{
				case BattleCommandType.ClientReady:
					if (!checkState(BattleState.WaitingClientReady)) { return false; }
					for (int i = 0; i < PlayerCount; i++)
					{
						// Every human seat of the sending client becomes ready, as one client may
						// hold several seats.
						if (!IsNpc(i) && Players[i].ClientIndex == command.ClientIndex) { Players[i].IsReady = true; }
					}
					return true;
				case BattleCommandType.ClientDecideStartPlayer:
					if (!checkState(BattleState.DecideStartPlayer)) { return false; }
					for (int i = 0; i < PlayerCount; i++)
					{
						// NPC seats are marked as decided along with the sender's seats.
						if (IsNpc(i) || Players[i].ClientIndex == command.ClientIndex) { Players[i].HasDecidedFirstPlayer = true; }
					}
					return true;
			}
			if (!IsCurrentTurnCommand(command)) { return false; }
			int player = command.PlayerIndex;
			AIData aiData = Players[player].AiData;
			switch (command.Type)
			{
				case BattleCommandType.RollDice:
				case BattleCommandType.AutoRollDice:
					// Both the state and the dice check must allow a roll, or the command is
					// refused.
					if (!checkState(BattleState.RollDiceWaiting) || !checkDiceCanRoll()) { return false; }
					// The AI may use a magic card only before its first roll of the turn.
					if (command.Type == BattleCommandType.AutoRollDice && IsMagicCardEnabled && PlayerTurnState.RolledTimes == 0 && Players[player].Ai.ThinkIsUseMagicCard(aiData))
					{
						// A seat played by the AI may use a magic card before its roll.
						int option0, option1;
						ulong magicCard = Players[player].Ai.ThinkUseMagicCard(aiData, out option0, out option1);
						if (IsValidBattleCardId(magicCard)) { ProcUseMagicCard(player, magicCard, option0, option1); }
					}
					// A player's roll uses the number it sent; an Auto roll asks the AI.
					int diceNum = command.Type == BattleCommandType.RollDice ? new Command.RollDice(command).DiceNum : Players[player].Ai.ThinkDiceNum(aiData, player);
					// An invalid count falls back to one die when one is allowed, otherwise two.
					if (!checkDiceNum(player, diceNum)) { diceNum = CanPlayerRollDices(player, 1) ? 1 : 2; }
					ProcRollDice(player, diceNum);
					// Seats played by the AI decide at once whether to use a reroll.
					if (command.Type == BattleCommandType.AutoRollDice && !(PlayerTurnState.CanRoll && Players[player].Ai.ThinkRerollsDice(aiData)))
					{
						// An Auto roll fixes the value unless a reroll is left and the AI wants
						// it; in that case the state stays RollDiceWaiting and UpdateState issues
						// another Auto roll.
						ProcFixDiceValue(player);
					}
					else if (!PlayerTurnState.CanRoll && command.Type == BattleCommandType.AutoRollDice)
					{
						ProcFixDiceValue(player);
					}
					return true;
				case BattleCommandType.FixDiceValue:
					// A value can be fixed only after at least one roll.
					if (!checkState(BattleState.RollDiceWaiting) || !checkDiceRolled()) { return false; }
					ProcFixDiceValue(player);
					return true;
				case BattleCommandType.PlacePlayerCard:
					if (!checkState(BattleState.TurnCardWaiting)) { return false; }
					var place = new PlacePlayerCard(command);
					ProcPlacePlayerCard(player, place.BattleCardId, place.Location);
					return true;
				case BattleCommandType.ActivateTurnLandmark:
					if (!checkState(BattleState.TurnCardWaiting)) { return false; }
					ProcActivateLandmark(player, new ActivateLandmark(command).BattleCardId);
					return true;
				case BattleCommandType.AutoActivateTurnCard:
					if (!checkState(BattleState.TurnCardWaiting)) { return false; }
					// The AI prefers a landmark; failing that, a card from the hand.
					ulong landmark = Players[player].Ai.ThinkActivatingLandmark(aiData);
					if (IsValidBattleCardId(landmark)) { ProcActivateLandmark(player, landmark); return true; }
					ulong card = Players[player].Ai.ThinkActivatingPlayerCard(aiData);
					// With no card chosen the location is invalid, and ProcPlacePlayerCard then
					// only ends the turn-card step.
					Location loc = IsValidBattleCardId(card) ? Players[player].Ai.ThinkActivatingPlayerCardLocation(aiData, card) : Location.InvalidLocation;
					ProcPlacePlayerCard(player, card, loc);
					return true;
				case BattleCommandType.UseMagicCard:
					if (!checkState(BattleState.RollDiceWaiting) && !checkState(BattleState.TurnCardWaiting)) { return false; }
					var magic = new UseMagicCard(command);
					// A refused magic card returns false, so it is not recorded in the history.
					return ProcUseMagicCard(player, magic.BattleCardId, magic.Option, magic.Option2);
				case BattleCommandType.DiscardCard:
				case BattleCommandType.AutoDiscardCard:
					if (!checkState(BattleState.DiscardWaiting)) { return false; }
					ProcDiscard(player, command);
					return true;
				case BattleCommandType.CardEffectTarget:
				case BattleCommandType.AutoCardEffectTarget:
					// Target commands are only checked against the state; nothing is applied here.
					return checkState(BattleState.CardEffectTargetWaiting);
			}
			// Any other command type is refused.
			return false;
		}

		/// <summary>
		/// Moves the battle on until it has to wait for a seat's command. Seats played by the AI are
		/// given their Auto command here, an NPC's or an absent player's by each client, another's by the master client.
		/// </summary>
		public void UpdateState()
		{
			// Does nothing before Setup, after the end, or while a rejoining player is awaited.
			if (!IsReady || IsEnd || resumeWaitingPlayer >= 0) { return; }
			switch (State)
			{
				case BattleState.WaitingClientReady:
					// Waits until every human seat is ready.
					for (int i = 0; i < PlayerCount; i++) { if (!IsNpc(i) && !Players[i].IsReady) { return; } }
					// A battle rejoined online goes on with its turn once all are ready: its scene shows no choice of the first player.
					if (IsResumeMode && IsOnlineMode) { State = BattleState.StartPlayerTurn; break; }
					// A start seat out of range is drawn with RandomInt(0, PlayerCount).
					if (StartPlayerIndex < 0 || StartPlayerIndex >= PlayerCount) { StartPlayerIndex = RandomInt(0, PlayerCount); }
					PushMessage(DecideStartPlayer.Create(this));
					State = BattleState.DecideStartPlayer;
					break;
				case BattleState.DecideStartPlayer:
					for (int i = 0; i < PlayerCount; i++) { if (!IsNpc(i) && !Players[i].HasDecidedFirstPlayer) { return; } }
					// A resumed battle goes on with the turn its model was saved at.
					if (IsResumeMode) { State = BattleState.StartPlayerTurn; break; }
					// The order matters to the scene: end of the decision, the initial placements,
					// then the game start.
					PushMessage(DecideStartPlayerEnd.Create(this));
					PlaceInitialCards();
					PushMessage(StartGame.Create(this));
					PlayerOrderIndex = 0;
					Round = 1;
					State = BattleState.StartTurn;
					break;
				case BattleState.StartTurn:
					PushMessage(StartTurn.Create(this, Round, RemainingRound));
					State = BattleState.StartPlayerTurn;
					break;
				case BattleState.StartPlayerTurn:
					// The master has a player who came back resume at a turn's start, once its scene has shown what came before:
					// each scene takes the notice there.
					if (isExistNotStartResumeUser && IsMasterClient)
					{
						// Waits here until the scene has shown every message so far.
						if (MessageQueue.Count > 0) { break; }
						isExistNotStartResumeUser = false;
						WaitForResume();
						// The master broadcasts StartResume, so every client also waits for the
						// rejoining player.
						if (resumeWaitingPlayer >= 0) { PhotonClient.EventPlayerStateCommand(StartResume.Create(ClientIndex, LocalPlayerIndex)); break; }
					}
					// A continuous-turn count above zero means this is a bonus turn for the same
					// seat.
					StartCurrentPlayerTurn(ContinuousTurnCount > 0);
					break;
				case BattleState.RollDiceWaiting:
				case BattleState.TurnCardWaiting:
				case BattleState.DiscardWaiting:
					// An Auto command is issued only when nothing is queued, the seat is
					// AI-controlled, no replay runs, and this client is responsible: the master
					// for any seat, every client for NPC, absent or unready seats. SendCommand
					// routes the latter locally on each client, so all clients produce the same
					// command.
					if (CommandQueue.Count == 0 && (IsMasterClient || IsNpc(CurrentPlayerIndex) || !IsPlayerConnected(CurrentPlayerIndex) || !IsPlayerReady(CurrentPlayerIndex)) && IsPlayerControlledByAi(CurrentPlayerIndex) && !IsReplaying)
					{
						if (State == BattleState.RollDiceWaiting) { CommandAutoRollDice(CurrentPlayerIndex); }
						else if (State == BattleState.TurnCardWaiting) { CommandAutoActivateTurnCard(CurrentPlayerIndex); }
						else { CommandAutoDiscardCard(CurrentPlayerIndex); }
					}
					break;
				case BattleState.EndPlayerTurn:
					EndCurrentPlayerTurn();
					break;
				case BattleState.EndBattle:
					// The battle ends only after the scene has taken every message.
					if (MessageQueue.Count == 0) { IsEnd = true; State = BattleState.End; }
					break;
			}
		}

		void PlaceInitialCards()
		{
			for (int i = 0; i < PlayerCount; i++)
			{
				PlayerViewModel player = Players[i];
				// A tutorial that plays its intro places the cards its script names, each on its row in the column of
				// its lowest dice value (one that skips the intro has its scene place them; a seat it names none for, its own).
				TutorialBattleBase tutorial = TutorialController;
				if (tutorial != null && !tutorial.SkipIntro && tutorial.InitialCards != null && i < tutorial.InitialCards.Length && tutorial.InitialCards[i].cardBiDs != null)
				{
					for (int c = 0; c < tutorial.InitialCards[i].cardBiDs.Length; c++)
					{
						ulong cardId = player.GetBattleCardIdInTalon(tutorial.InitialCards[i].cardBiDs[c]);
						if (!IsValidBattleCardId(cardId)) { continue; }
						// The column is the card's lowest dice value minus one, so a card
						// activated from 3 goes in column 2, on the row the script gives.
						Location cardLoc = new Location(GetBattleCard(cardId).Battle.DiceValueMin - 1, tutorial.InitialCards[i].locations[c]);
						// A card that cannot be placed is skipped without counting as placed.
						if (Stage.PlacePlayerCard(i, cardId, cardLoc) < 0) { continue; }
						player.InitialSetupCount++;
						player.CardsInTalon.Remove(cardId);
						PushMessage(PlaceInitialCard.Create(this, i, cardId, cardLoc));
					}
					// A seat the tutorial scripts never takes random cards.
					continue;
				}
				while (player.InitialSetupCount < player.MaxInitialSetupCount)
				{
					ulong id = player.GetNextInitialRandomCard();
					if (!IsValidBattleCardId(id)) { break; }
					Location loc = player.GetInitialRandomPlaceableLocation(id);
					// Every attempt counts, even one that cannot be placed, so the loop ends even
					// when no card fits.
					player.InitialSetupCount++;
					if (!loc.IsValid || Stage.PlacePlayerCard(i, id, loc) < 0) { continue; }
					player.CardsInTalon.Remove(id);
					PushMessage(PlaceInitialCard.Create(this, i, id, loc));
				}
			}
			RefreshDiceSimulation(false);
		}

		void StartCurrentPlayerTurn(bool isRollingAgain)
		{
			int cur = CurrentPlayerIndex;
			PlayerViewModel player = Players[cur];
			// A bankrupt seat's turn ends at once.
			if (!player.IsAlive) { State = BattleState.EndPlayerTurn; return; }
			if (player.RestTurns > 0)
			{
				// A resting seat uses up one rest turn and does nothing else.
				player.RestTurns--;
				PushMessage(RestPlayerTurn.Create(this, cur, player.RestTurns));
				State = BattleState.EndPlayerTurn;
				return;
			}
			// The per-turn history restarts here, including on bonus turns.
			TurnCommandHistory.Clear();
			player.IsMagicCardUsed = false;
			LandmarkEffect.Refresh();
			PlayerTurnState.Reset(cur, GetPlayerRollableTimes(cur), isRollingAgain);
			Stage.SetTurnPlayer(cur);
			for (int i = 0; i < PlayerCount; i++) { Players[i].NoticeTurnStart(cur); }
			PushMessage(StartPlayerTurn.Create(this, cur, isRollingAgain, player.AdditionalTurnBattleCardId));
			if (OnPlayerTurnStart != null) { OnPlayerTurnStart(); }
			// The master stores the model as it stands at each turn's start.
			if (IsMasterClient) { KeepRoomBattle(true); }

			// A bonus turn draws no card.
			if (!isRollingAgain)
			{
				// A card is drawn from the deck each turn, up to the hand limit.
				bool over;
				ulong drawn = player.GetNextRandomDrawCard();
				// The draw message tells the scene whether the card was added without going over
				// the limit.
				if (IsValidBattleCardId(drawn)) { player.DrawCard(drawn, out over); PushMessage(DrawCard.Create(this, cur, drawn, !over)); }
				ulong helper = player.DrawHelperCard();
				if (IsValidBattleCardId(helper)) { PushMessage(DrawHelperCard.Create(this, cur, helper)); }
			}
			RefreshDiceSimulation(false);
			// Tells the scene whether one die and whether two dice may be rolled.
			PushMessage(Message.RollDice.Create(this, cur, CanPlayerRollDices(cur, 1), CanPlayerRollDices(cur, 2), GetDiceValueOffset()));
			State = BattleState.RollDiceWaiting;
		}

		void ProcRollDice(int playerIndex, int diceNum)
		{
			int dice0 = RandomDiceValue();
			// A single-die roll leaves the second die at 0, so totals can always add both.
			int dice1 = diceNum >= 2 ? RandomDiceValue() : 0;
			// A tutorial's scripted roll: the total it asks for.
			int requested = TutorialController != null ? TutorialController.RequestedDice : 0;
			// Example: a request of 9 with two dice gives 6 and 3; a request of 4 with one die
			// gives 4.
			if (requested > 0) { dice0 = diceNum >= 2 ? Math.Min(6, requested - 1) : requested; dice1 = diceNum >= 2 ? requested - dice0 : 0; }
			// A forced even or odd total is met by turning the last die to its neighbour face.
			var force = Players[playerIndex].MagicEffectForceDiceValueState;
			if (force != MagicEffectForceDiceValueState.None && ((dice0 + dice1) % 2 == 0) != (force == MagicEffectForceDiceValueState.Even))
			{
				// Example: Even is forced and 3 + 4 = 7 is rolled, so the second die becomes 5 for
				// a total of 8. A 6 becomes 5, which also flips the parity.
				if (diceNum >= 2) { dice1 = dice1 == 6 ? 5 : dice1 + 1; } else { dice0 = dice0 == 6 ? 5 : dice0 + 1; }
			}
			PlayerTurnState.SetRollDiceInfo(diceNum, dice0, dice1, GetDiceValueOffset());
			Players[playerIndex].NoticeDiceValue(dice0 + dice1);
			PushMessage(RolledDiceValue.Create(this, playerIndex, dice0, dice1, GetDiceValueOffset(), PlayerTurnState.CanRoll, false, false));
		}

		void ProcFixDiceValue(int playerIndex)
		{
			int total = PlayerTurnState.RolledTotalDiceValue;
			PushMessage(Message.FixDiceValue.Create(this, playerIndex, total));

			// RollResult is shared state. It is reset for each fixed roll, and a null
			// DiceSimulation means real coins are paid.
			RollResult.DicePlayerIndex = playerIndex;
			RollResult.DiceValue = total;
			RollResult.CardTypeOrderIndex = 0;
			RollResult.PlayerOrderIndex = 0;
			RollResult.StageRowIndex = 0;
			RollResult.ProcCount = 0;
			RollResult.CardEffectTarget = -1;
			RollResult.DiceSimulation = null;
			// A total the landmark effects make invalid activates no card.
			if (LandmarkEffect.IsDiceValueValid(total)) { ProcRollResult(RollResult); }

			// The turn income is paid whether or not a card paid out.
			PlayerViewModel player = Players[playerIndex];
			// Paid when the config always pays turn income; otherwise only when no card activated.
			if (player.IsAlive && (Config.ObtainsTurnIncomeAlways || RollResult.ProcCount == 0))
			{
				// Example: turn income 2 with a landmark bonus of 0.5 gives the Fixed value 3; the
				// magic effect's income is then added.
				int turnIncome = (player.TurnIncome * (Fixed.One + LandmarkEffect.TurnIncomeBonus)).Int + player.MagicEffectTurnIncome;
				if (turnIncome != 0) { player.Coin = player.Coin + turnIncome; player.NoticeIncomeCoin(turnIncome); PushMessage(GetTurnIncome.Create(this, playerIndex, turnIncome)); }
			}
			PushMessage(DiceResultDone.Create(this, playerIndex));
			// Payouts can end the battle through bankruptcy, in which case no turn-card step
			// follows.
			if (CheckBattleEnd()) { return; }
			RefreshDiceSimulation(false);
			PushMessage(TurnCard.Create(this, playerIndex));
			State = BattleState.TurnCardWaiting;
		}

		/// <summary>
		/// Pays every card the dice value activates, card type by card type in TypeOrder, each type
		/// from the seats after the roller. With a DiceSimulation only the simulation is credited.
		/// </summary>
		void ProcRollResult(RollResultContext rr)
		{
			// The roll context's fields double as the loop counters, so ProcCardIncome sees which
			// type, seat and row is being paid.
			DiceSimulationUtil sim = rr.DiceSimulation;
			// A total of 7 reads column 6, and totals off the stage pay nothing.
			int column = rr.DiceValue - 1;
			if (!Stage.IsValidDiceValueIndex(column)) { return; }
			for (rr.CardTypeOrderIndex = 0; rr.CardTypeOrderIndex < TypeOrder.Length; rr.CardTypeOrderIndex++)
			{
				CardType type = TypeOrder[rr.CardTypeOrderIndex];
				// The order starts at 1, so the roller's own seat is paid last: with 4 seats and
				// roller 2 the order is 3, 0, 1, 2.
				for (rr.PlayerOrderIndex = 1; rr.PlayerOrderIndex <= PlayerCount; rr.PlayerOrderIndex++)
				{
					int owner = (rr.DicePlayerIndex + rr.PlayerOrderIndex) % PlayerCount;
					if (!IsPlayerAlive(owner)) { continue; }
					for (rr.StageRowIndex = 0; rr.StageRowIndex < Stage.TotalRowCount; rr.StageRowIndex++)
					{
						Location loc = new Location(column, rr.StageRowIndex);
						PlacementInfo info = Stage.GetPlacementInfo(loc);
						// Skips empty cells, other owners' cells, invalid ids and landmarks.
						if (info == null || info.PlayerIndex != owner || !IsValidBattleCardId(info.BattleCardId) || IsLandmarkCard(info.BattleCardId)) { continue; }
						BattleCardViewModel card = GetBattleCard(info.BattleCardId);
						// The card must match the current type, must not be suspended, and its
						// turn condition must hold for this roller.
						if (card.Type != type || info.IsSuspended || !IsActiveCard(rr.DicePlayerIndex, owner, info.BattleCardId)) { continue; }
						if (Stage.IsBlockActivatingCardByPeripheralEffect(loc)) { continue; }
						ProcCardIncome(rr, owner, card, info, sim);
						rr.ProcCount++;
					}
				}
			}
		}

		IncomeInfo CalcIncomeInfo(int owner, BattleCardViewModel card, PlacementInfo info, int payer)
		{
			CardEffectData effect = card.Battle.Effect;
			IncomeInfo income = new IncomeInfo();
			// A positive card income wins; otherwise the effect parameter's income is used.
			income.BaseIncome = card.Income > 0 ? card.Income : card.Battle.EffectParam.Income;
			income.IncomeBonus = Fixed.FromInt(CalcIncomeBonusCount(owner, card, payer));
			income.IgnoreBonus = effect.IgnoreBonus;
			income.ComboBonus = GetCardComboRate(info.ComboCount);
			income.LandmarkBonus = LandmarkEffect.IncomeBonus + LandmarkEffect.IncomeBonusOfCardType[(int)card.Type];
			income.SupportEffect = Fixed.FromPercent(Players[owner].GetSupportEffectForType(card.Type));
			income.ItemEffect = Fixed.FromPercent(Players[owner].GetItemEffectForType(card.Type));
			income.Suspended = info.IsSuspended;
			return income;
		}

		/// <summary>
		/// The multiplier an income bonus type gives: how many matching cards, landmarks or hand cards
		/// there are, or 1 when the card has no bonus.
		/// </summary>
		int CalcIncomeBonusCount(int owner, BattleCardViewModel card, int target)
		{
			CardEffectData effect = card.Battle.Effect;
			CardEffectParam param = card.Battle.EffectParam;
			CardEffectParamInfo pi = effect.IncomeBonusParamInfo_;
			switch (effect.IncomeBonus)
			{
				case CardEffectIncomeBonusType.MySpecifiedCardNum: return Stage.GetPlayerCardCount(owner, new int[] { param.Cards[pi.CardIndex] });
				case CardEffectIncomeBonusType.MySpecifiedCategoryNum: return Stage.GetPlacedCardCount(owner, param.Categories[pi.CategoryIndex]);
				case CardEffectIncomeBonusType.TargetSpecifiedCardNum: return Stage.GetPlayerCardCount(target, new int[] { param.Cards[pi.CardIndex] });
				case CardEffectIncomeBonusType.TargetSpecifiedCategoryNum: return Stage.GetPlacedCardCount(target, param.Categories[pi.CategoryIndex]);
				case CardEffectIncomeBonusType.AllSpecifiedCardNum: return Stage.GetPlacedCardCount(param.Cards[pi.CardIndex]);
				case CardEffectIncomeBonusType.AllSpecifiedCategoryNum: return Stage.GetPlacedCardCount(param.Categories[pi.CategoryIndex]);
				// The landmark comparisons double the income: needing 2 and having 3 gives 2,
				// otherwise 1.
				case CardEffectIncomeBonusType.GeqActivatedLandmarkNum: return Stage.GetPlayerLandmarkCount(owner) >= param.Values[pi.ParamIndex] ? 2 : 1;
				case CardEffectIncomeBonusType.LeqActivatedLandmarkNum: return Stage.GetPlayerLandmarkCount(owner) <= param.Values[pi.ParamIndex] ? 2 : 1;
				// Counts the cards in the owner's hand.
				case CardEffectIncomeBonusType.MyHandCardNum: return Players[owner].DrawnCards.Count;
				case CardEffectIncomeBonusType.TargetHandCardNum: return Players[target].DrawnCards.Count;
			}
			// A card with no bonus type multiplies by 1.
			return 1;
		}

		void ProcCardIncome(RollResultContext rr, int owner, BattleCardViewModel card, PlacementInfo info, DiceSimulationUtil sim)
		{
			CardEffectData effect = card.Battle.Effect;
			int payer = rr.DicePlayerIndex;
			// Special income, and red cards, are taken from the roller; the rest comes from the bank.
			bool takes = (effect.IncomeType == CardEffectIncomeType.Special || card.Type == CardType.Red) && payer != owner;
			IncomeInfo income = CalcIncomeInfo(owner, card, info, payer);
			int amount = income.CalcEffectedIncome();
			// In a simulation nothing real changes and no message is sent; TakeCoin reports how
			// much the payer could give.
			if (sim != null)
			{
				if (effect.IncomeType == CardEffectIncomeType.Undetermined) { sim.SetUndetermined(owner, true); }
				int got = takes ? sim.TakeCoin(payer, amount) : amount;
				sim.IncCoin(owner, got);
				// Per-row income is kept only for rows below MaxStageRowCount.
				if (rr.StageRowIndex < Constant.MaxStageRowCount) { sim.SetIncomeInfo(owner, rr.StageRowIndex, income); }
				return;
			}

			PushMessage(CardEffect.Create(this, owner, card.UniqueId));
			if (takes)
			{
				PlayerViewModel from = Players[payer];
				// Without the bankruptcy rule nobody pays more than they have.
				int taken = LandmarkEffect.IsBunkruptRuleEnabled ? amount : Math.Min(from.Coin, amount);
				from.RawCoin = from.RawCoin - taken;
				Players[owner].Coin = Players[owner].Coin + taken;
				Players[owner].NoticeIncomeCoin(taken);
				from.NoticeTakeCoin();
				// The payer is sent as a bit mask, so payer 2 becomes 4.
				PushMessage(CardEffectTakeCoin.Create(this, owner, card.UniqueId, taken, 1 << payer));
			}
			else
			{
				Players[owner].Coin = Players[owner].Coin + amount;
				Players[owner].NoticeIncomeCoin(amount);
				PushMessage(CardEffectGetCoin.Create(this, owner, card.UniqueId, amount, 1 << owner, 0));
			}
		}

		public bool IsActiveCard(int turnPlayerIndex, int ownerIndex, ulong battleCardId)
		{
			if (!IsValidBattleCardId(battleCardId) || !IsValidPlayerIndex(ownerIndex)) { return false; }
			switch (GetBattleCard(battleCardId).Battle.Effect.Turn)
			{
				case CardEffectTurn.MyTurn: return turnPlayerIndex == ownerIndex;
				// With friendly fire any other seat's turn counts; otherwise only turns of another
				// team.
				case CardEffectTurn.OthersTurn: return Config.IsFriendlyFireRule ? turnPlayerIndex != ownerIndex : !IsSameTeam(turnPlayerIndex, ownerIndex);
				case CardEffectTurn.AnyonesTurn: return true;
			}
			return false;
		}

		void ProcPlacePlayerCard(int playerIndex, ulong battleCardId, Location loc)
		{
			PlayerViewModel player = Players[playerIndex];
			// A card not in the hand places nothing, but the turn-card step still ends.
			if (IsValidBattleCardId(battleCardId) && player.HasDrawnCard(battleCardId))
			{
				// Without a valid location the first placeable location is looked up.
				if (!loc.IsValid) { loc = Stage.GetPlaceableLocation(playerIndex, battleCardId); }
				int price;
				// The price covers the card and any card bought out beneath it.
				if (loc.IsValid && Stage.CanPlaceOnLocation(playerIndex, battleCardId, loc, out price) && price <= player.Coin)
				{
					var overlaps = Stage.GetOverlapPlacementInfoList(battleCardId, loc) ?? new List<PlacementInfo>();
					int paid1 = -1, price1 = 0, paid2 = -1, price2 = 0;
					foreach (var over in overlaps)
					{
						// The player's own covered cards pay nothing back. Each other owner gets
						// the buyout price, and the message names at most two: with three, the
						// third replaces the second.
						if (over.PlayerIndex == playerIndex || !IsValidPlayerIndex(over.PlayerIndex)) { continue; }
						int buyout = GetBattleCardBuyoutPrice(GetBattleCard(over.BattleCardId));
						Players[over.PlayerIndex].Coin = Players[over.PlayerIndex].Coin + buyout;
						if (paid1 < 0) { paid1 = over.PlayerIndex; price1 = buyout; } else { paid2 = over.PlayerIndex; price2 = buyout; }
					}
					// Every covered card is removed, the player's own included.
					foreach (var over in overlaps) { Stage.RemovePlayerCard(over.BattleCardId); }
					player.Coin = player.Coin - price;
					Stage.PlacePlayerCard(playerIndex, battleCardId, loc);
					player.RemoveDrawnCard(battleCardId, false);
					PushMessage(ActivateTurnCard.Create(this, playerIndex, battleCardId, 0, loc, paid1, price1, paid2, price2));
				}
			}
			// The count rises even when nothing was placed.
			PlayerTurnState.TurnCardTimes++;
			FinishTurnCard(playerIndex);
		}

		void ProcActivateLandmark(int playerIndex, ulong battleCardId)
		{
			PlayerViewModel player = Players[playerIndex];
			PlacementInfo info = Stage.GetPlacementInfo(battleCardId);
			int price = GetBattleCardPrice(GetBattleCard(battleCardId));
			// The landmark must be on the stage, not yet activated and affordable; otherwise the
			// step ends without effect.
			if (IsLandmarkCard(battleCardId) && info != null && !info.IsActivated && price <= player.Coin)
			{
				player.Coin = player.Coin - price;
				Stage.ActivateLandmark(playerIndex, battleCardId);
				LandmarkEffect.Refresh();
				PushMessage(ActivateTurnCard.Create(this, playerIndex, battleCardId, LandmarkEffect.NotActivationBonus, Stage.GetLocation(battleCardId)));
				// The rest turn is skipped at the start of the player's next turn.
				if (LandmarkEffect.RestsTurnAfterActivatingLandmark) { player.RestTurns++; }
			}
			PlayerTurnState.TurnCardTimes++;
			FinishTurnCard(playerIndex);
		}

		/// <summary>
		/// Applies a magic card from the hand: coins, draws and the suspension or removal of a card
		/// happen at once; the other effects are handed to the receiving players, who keep them for
		/// the turn.
		/// </summary>
		bool ProcUseMagicCard(int playerIndex, ulong battleCardId, int option0, int option1)
		{
			// A refused card changes nothing and returns false.
			if (CanUseMagicCard(playerIndex, battleCardId) != ECardUnusuableType.None) { return false; }
			PlayerViewModel player = Players[playerIndex];
			BattleCardViewModel card = GetBattleCard(battleCardId);
			CardEffectData effect = card.Battle.Effect;
			CardEffectParam param = card.Battle.EffectParam;
			int pi = effect.MagicEffectParamInfo_.ParamIndex;
			// A parameter index outside the values gives 0.
			int value = (param.Values != null && pi < param.Values.Length) ? param.Values[pi] : 0;
			// option0 serves as a seat index for coin effects and as a card id for card effects; a
			// negative value becomes 0, the invalid id.
			ulong target = (ulong)Math.Max(option0, 0);
			// -1 means option0 names no card on record.
			int targetOwner = IsValidBattleCardId(target) && target < (ulong)Cards.Count ? GetBattleCardOwnerIndex(target) : -1;

			// The card leaves the hand before its effect, so a draw effect cannot take it back.
			player.RemoveDrawnCard(battleCardId, true);
			player.IsMagicCardUsed = true;
			PushMessage(Message.MagicEffect.Create(this, playerIndex, battleCardId));
			switch (effect.MagicEffect)
			{
				case CardMagicEffect.GetCoin:
					player.Coin = player.Coin + param.Income;
					PushMessage(MagicEffectTarget.Create(this, playerIndex, battleCardId, playerIndex, 0, param.Income));
					break;
				case CardMagicEffect.TakeCoin:
					if (IsPlayerAlive(option0) && option0 != playerIndex)
					{
						// Takes at most what the target holds.
						int taken = Math.Min(Players[option0].Coin, param.Income);
						Players[option0].Coin = Players[option0].Coin - taken;
						player.Coin = player.Coin + taken;
						PushMessage(MagicEffectTarget.Create(this, playerIndex, battleCardId, option0, 0, taken));
					}
					break;
				case CardMagicEffect.AnotherDraw:
					for (int i = 0; i < value; i++)
					{
						ulong drawn = player.DrawRandomCard();
						// Drawing stops early when no card is left.
						if (!IsValidBattleCardId(drawn)) { break; }
						PushMessage(DrawCard.Create(this, playerIndex, drawn, true));
					}
					break;
				case CardMagicEffect.SuspendCard:
					if (targetOwner >= 0 && Stage.SuspendPlayerCard(target)) { PushMessage(MagicEffectTarget.Create(this, playerIndex, battleCardId, targetOwner, target)); }
					break;
				case CardMagicEffect.ResumeCard:
					if (targetOwner >= 0 && Stage.ResumePlayerCard(target)) { PushMessage(MagicEffectTarget.Create(this, playerIndex, battleCardId, targetOwner, target)); }
					break;
				case CardMagicEffect.DestroyCard:
					if (targetOwner >= 0 && !IsLandmarkCard(target) && Stage.RemovePlayerCard(target))
					{
						Players[targetOwner].RemovePlayerCard(target);
						PushMessage(MagicEffectTarget.Create(this, playerIndex, battleCardId, targetOwner, target));
					}
					break;
				default:
					// With no receiver set, the effect goes to the card's player.
					CardEffectTarget receiver = effect.Receiver == CardEffectTarget.None ? CardEffectTarget.CardPlayer : effect.Receiver;
					int bits = GetCardEffectTargetPlayerBits(receiver, playerIndex, CurrentPlayerIndex, option0, targetOwner, effect.ReceiverCondition, value);
					for (int i = 0; i < PlayerCount; i++)
					{
						if ((bits & (1 << i)) == 0) { continue; }
						// Each receiver keeps the effect, with the target card only when option0
						// named a card.
						Players[i].AddMagicEffect(new MagicEffectInfoModel { InvokedPlayerIndex = playerIndex, RestTurnCount = 0, BattleCardId = battleCardId, TargetBattleCardId = targetOwner >= 0 ? target : InvalidBattleCardId });
						PushMessage(MagicEffectTarget.Create(this, playerIndex, battleCardId, i, target));
					}
					break;
			}
			// The end flag rides on MagicEffectEnd, so the scene learns of it with the card's last
			// message.
			bool end = CheckBattleEnd();
			PushMessage(MagicEffectEnd.Create(this, playerIndex, battleCardId, end));
			// The board or coins may have changed, so combos and the dice simulation are
			// recomputed.
			RefreshCombo();
			RefreshDiceSimulation(false);
			return true;
		}

		void FinishTurnCard(int playerIndex)
		{
			if (CheckBattleEnd()) { return; }
			// Example: 9 cards in hand with a limit of 7 asks for 2 discards.
			int discard = Players[playerIndex].DrawnCards.Count - Settings.MaxHandCardNum;
			if (discard > 0)
			{
				PushMessage(Message.DiscardCard.Create(this, playerIndex, discard));
				State = BattleState.DiscardWaiting;
				return;
			}
			State = BattleState.EndPlayerTurn;
		}

		void ProcDiscard(int playerIndex, BattleCommand command)
		{
			PlayerViewModel player = Players[playerIndex];
			var ids = new List<ulong>();
			if (command.Type == BattleCommandType.DiscardCard)
			{
				var dc = new Command.DiscardCard(command);
				foreach (ulong id in new ulong[] { dc.Card1, dc.Card2, dc.Card3, dc.Card4, dc.Card5, dc.Card6, dc.Card7 })
				{
					if (IsValidBattleCardId(id) && player.HasDrawnCard(id)) { ids.Add(id); }
				}
			}
			// Anything still over the limit goes, oldest first.
			for (int i = 0; player.DrawnCards.Count - ids.Count > Settings.MaxHandCardNum && i < player.DrawnCards.Count; i++)
			{
				// Example: 9 in hand, a limit of 7 and one card chosen, so the loop adds the
				// oldest card not already chosen.
				if (!ids.Contains(player.DrawnCards[i])) { ids.Add(player.DrawnCards[i]); }
			}
			ulong[] c = new ulong[7];
			// Every chosen card is discarded, though the message carries at most seven.
			for (int i = 0; i < ids.Count; i++) { player.DiscardCard(ids[i]); if (i < c.Length) { c[i] = ids[i]; } }
			PushMessage(DiscardedCard.Create(this, playerIndex, c[0], c[1], c[2], c[3], c[4], c[5], c[6]));
			State = BattleState.EndPlayerTurn;
		}

		void EndCurrentPlayerTurn()
		{
			int cur = CurrentPlayerIndex;
			// Matching dice give the same seat another turn when the landmark rule allows it.
			bool again = Players[cur].IsAlive && PlayerTurnState.RollsAgain;
			for (int i = 0; i < PlayerCount; i++) { Players[i].NoticeTurnEnd(cur, again); }
			if (again)
			{
				// Commands of the bonus turn carry the raised count, so earlier commands no longer
				// match.
				ContinuousTurnCount++;
				StartCurrentPlayerTurn(true);
				return;
			}
			ContinuousTurnCount = 0;
			PlayerOrderIndex = NextPlayerOrderIndex;
			// Order index 0 means every seat has played, so a new round starts.
			if (PlayerOrderIndex == 0)
			{
				Round++;
				// A round limit of 0 means no limit; with a limit of 10 the battle ends once Round
				// reaches 11, and the leader wins.
				if (Settings.Round > 0 && Round > Settings.Round)
				{
					EndBattle(GetLeadingPlayerIndex());
					return;
				}
				State = BattleState.StartTurn;
				return;
			}
			State = BattleState.StartPlayerTurn;
		}

		/// <summary>
		/// Bankrupts players below zero coins and ends the battle when a team has enough landmarks or
		/// only one team is left.
		/// </summary>
		bool CheckBattleEnd()
		{
			for (int i = 0; i < PlayerCount; i++)
			{
				// Each bankruptcy is announced once, tracked by seat in bankruptNotified.
				if (Players[i].IsBankrupt && !bankruptNotified.Contains(i))
				{
					bankruptNotified.Add(i);
					// A bankrupt player's rank is fixed behind those still in the game.
					Players[i].FixedPlacement = GetAlivePlayerCount();
					PushMessage(PlayerBankrupt.Create(this, i));
					// Removes from every player the magic effects tied to the bankrupt seat.
					for (int j = 0; j < PlayerCount; j++) { Players[j].RemoveBankruptedPlayerMagicEffect(i); }
				}
			}
			for (int i = 0; i < PlayerCount; i++)
			{
				// A LandmarksToWin of 0 turns the landmark win off; counts are per team.
				if (IsPlayerAlive(i) && LandmarksToWin > 0 && Stage.GetTeamLandmarkCount(i) >= LandmarksToWin)
				{
					EndBattle(i);
					return true;
				}
			}
			// The last team standing wins; a one-player battle (a tutorial's) ends only by its landmarks.
			if (PlayerCount > 1 && GetAliveTeamCount() <= 1)
			{
				EndBattle(GetLeadingPlayerIndex());
				return true;
			}
			return false;
		}
		List<int> bankruptNotified = new List<int>();

		int GetLeadingPlayerIndex()
		{
			int best = -1;
			for (int i = 0; i < PlayerCount; i++)
			{
				if (!IsPlayerAlive(i)) { continue; }
				// Most team landmarks wins, then most coins; exact ties keep the lower seat. -1 is
				// returned when no seat is alive.
				if (best < 0 || Stage.GetTeamLandmarkCount(i) > Stage.GetTeamLandmarkCount(best)
					|| (Stage.GetTeamLandmarkCount(i) == Stage.GetTeamLandmarkCount(best) && Players[i].Coin > Players[best].Coin))
				{
					best = i;
				}
			}
			return best;
		}

		void EndBattle(int winner)
		{
			WinnerPlayerIndex = winner;
			// With no valid winner no win message is sent, but the battle still ends.
			if (IsValidPlayerIndex(winner)) { PushMessage(PlayerWin.Create(this, winner)); }
			State = BattleState.EndBattle;
			// Only the master announces the end, and only once.
			if (IsOnlineMode && PhotonClient != null && IsMasterClient && !isBroadcastGameEndCommand)
			{
				isBroadcastGameEndCommand = true;
				PhotonClient.EventPlayerStateCommand(GameEnd.Create(ClientIndex, winner, Round, PlayerOrderIndex, ContinuousTurnCount));
			}
		}

		// ---------------------------------------------------------------- targets

		bool IsTargetConditionMet(int playerIndex, CardEffectTargetCondition condition, int value)
		{
			switch (condition)
			{
				case CardEffectTargetCondition.GeqCoin: return Players[playerIndex].Coin >= value;
				case CardEffectTargetCondition.LeqCoin: return Players[playerIndex].Coin <= value;
				case CardEffectTargetCondition.Reach: return IsPlayerReach(playerIndex);
			}
			// Any other condition always holds.
			return true;
		}

		/// <summary>
		/// Returns one bit per selectable seat, so seats 0 and 2 give 5.
		/// </summary>
		public int GetCardSelectingTargetSelectablePlayerBits(int playerIndex, CardEffectSelectingTarget target, CardEffectTargetCondition condition = CardEffectTargetCondition.None, int value = 0)
		{
			int bits = 0;
			for (int i = 0; i < PlayerCount; i++)
			{
				if (!IsPlayerAlive(i) || !IsTargetConditionMet(i, condition, value)) { continue; }
				bool self = i == playerIndex;
				switch (target)
				{
					// A target of None selects no seat.
					case CardEffectSelectingTarget.None: continue;
					case CardEffectSelectingTarget.OtherPlayerForAttack:
					case CardEffectSelectingTarget.OthersCardForAttack:
					case CardEffectSelectingTarget.OthersLandmarkForAttack:
					case CardEffectSelectingTarget.OthersDiceValueForAttack:
					case CardEffectSelectingTarget.GiveFacility:
						if (self) { continue; }
						break;
					case CardEffectSelectingTarget.MyPlayerForSave:
					case CardEffectSelectingTarget.MyCardForSave:
					case CardEffectSelectingTarget.MyLandmarkForAttack:
					case CardEffectSelectingTarget.MyLandmarkForSave:
					case CardEffectSelectingTarget.MyDiceValueForSave:
					case CardEffectSelectingTarget.MySuspendedCard:
						if (!self) { continue; }
						break;
				}
				// Card and landmark targets need that player to have one on the map.
				if (target.SelectsCardType() && Stage.GetPlayerCardCount(i) == 0) { continue; }
				if (target.SelectsLandmarkType() && Stage.GetPlayerLandmarkCount(i) == 0) { continue; }
				if (target.SelectsSuspendedCardType() && Stage.GetSuspendedCardCount(i) == 0) { continue; }
				bits |= 1 << i;
			}
			return bits;
		}

		int GetCardEffectTargetPlayerBits(CardEffectTarget target, int cardPlayerIndex, int turnPlayerIndex, int selectedPlayerIndex, int selectedCardPlayerIndex, CardEffectTargetCondition condition, int value)
		{
			int bits = 0;
			for (int i = 0; i < PlayerCount; i++)
			{
				// Bankrupt seats and seats failing the condition never receive the effect.
				if (!IsPlayerAlive(i) || !IsTargetConditionMet(i, condition, value)) { continue; }
				bool hit = false;
				switch (target)
				{
					case CardEffectTarget.CardPlayer: hit = i == cardPlayerIndex; break;
					case CardEffectTarget.TurnPlayer: hit = i == turnPlayerIndex; break;
					case CardEffectTarget.AllButCardPlayer: hit = i != cardPlayerIndex; break;
					case CardEffectTarget.AllButTurnPlayer: hit = i != turnPlayerIndex; break;
					case CardEffectTarget.All: hit = true; break;
					case CardEffectTarget.SelectedPlayer: hit = i == selectedPlayerIndex; break;
					case CardEffectTarget.SelectedCardPlayer: hit = i == selectedCardPlayerIndex; break;
				}
				if (hit) { bits |= 1 << i; }
			}
			return bits;
		}

		bool IsCardSelectingTargetAvailable(int playerIndex, ulong battleCardId)
		{
			// The seat must hold the card in its hand.
			return IsValidPlayerIndex(playerIndex) && IsValidBattleCardId(battleCardId) && Players[playerIndex].HasDrawnCard(battleCardId);
		}

		// ---------------------------------------------------------------- challenges

		/// <summary>
		/// One flag a challenge of the quest, 1 when it is met by this battle or was met before, in
		/// the order of QuestData.Challenge.
		/// </summary>
		public int[] CheckChallengesCleared(QuestData quest, QuestStatusViewModel status)
		{
			// A null quest gives an empty array.
			int count = quest == null ? 0 : Utils.SafeLength(quest.Challenge);
			int[] cleared = new int[count];
			int me = LocalPlayerIndex;
			for (int i = 0; i < count; i++)
			{
				bool before = status != null && status.IsChallengeCleared(i);
				ChallengeData challenge = ChallengeDatabase.GetChallengeData(quest.Challenge[i]);
				// A challenge met earlier stays cleared; a new clear needs the battle to be won
				// and the challenge to be met.
				cleared[i] = (before || (IsCleared && challenge != null && IsChallengeMet(challenge, me))) ? 1 : 0;
			}
			return cleared;
		}

		bool IsChallengeMet(ChallengeData challenge, int me)
		{
			PlayerViewModel player = Players[me];
			// Challenges without parameters compare against 0.
			int p0 = Utils.SafeLength(challenge.Param) > 0 ? challenge.Param[0] : 0;
			switch (challenge.ChallengeType)
			{
				case ChallengeType.None: return true;
				case ChallengeType.TotalIncome: return player.TotalIncomeCoin >= p0;
				case ChallengeType.RemainingCoin: return player.Coin >= p0;
				// The landmark must exist and stand in this seat's cell.
				case ChallengeType.ActivateLandmark: return IsValidBattleCardId(FindLandmark(challenge.CardId)) && Stage.GetPlacementInfo(FindLandmark(challenge.CardId)).PlayerIndex == me;
				case ChallengeType.OverActivateLandmarkCount: return Stage.GetPlayerLandmarkCount(me) >= p0;
				case ChallengeType.AchieveCombo: return player.MaxmumComboCount >= p0;
				case ChallengeType.NotAchieveCombo: return player.MaxmumComboCount < p0;
				case ChallengeType.ClearInGivenTurns: return Round <= p0;
				case ChallengeType.AllBanklupted: return GetAlivePlayerCount() == 1;
				case ChallengeType.NoOneBanklpted: return GetAlivePlayerCount() == PlayerCount;
				case ChallengeType.GivenCardInDeck: return player.CheckCardIdInDeck(challenge.CardId);
				case ChallengeType.GivenTypeInDeck: return player.CheckCardTypeInDeck(challenge.CardType);
				case ChallengeType.NotGivenTypeInDeck: return !player.CheckCardTypeInDeck(challenge.CardType);
				case ChallengeType.AllGivenTypeInDeck: return player.CheckAllCardTypeInDeck(challenge.CardType);
				case ChallengeType.OverGivenCategoryCountInDeck: return player.CountCardCategoryInDeck(challenge.CardCategory) >= p0;
				case ChallengeType.NotOverwriteFacility: return player.FacilityOverwriteCount == 0;
				// At least one overwrite is needed even when the parameter is 0.
				case ChallengeType.OverwriteFacility: return player.FacilityOverwriteCount >= Math.Max(p0, 1);
				case ChallengeType.UnderCardCountInDeck: return player.GetDeckCardCount() <= p0;
				case ChallengeType.OverCardCountInDeck: return player.GetDeckCardCount() >= p0;
				case ChallengeType.OverBuiltCount: return Stage.GetPlayerCardCount(me) >= p0;
				case ChallengeType.UnderBuiltCount: return Stage.GetPlayerCardCount(me) <= p0;
				case ChallengeType.OverOwnCoin: return player.MaximumOwnCoin >= p0;
				case ChallengeType.EmptyOwnCoin: return player.Coin == 0;
				// Any multiple of ten passes, including 0 coins.
				case ChallengeType.GivenZeroDigitOfOwnCoin: return player.Coin % 10 == 0;
				case ChallengeType.UseDice: return player.DiceId == challenge.Dice;
				case ChallengeType.UseBattleItem: return player.InvokedBattleItems.Contains(challenge.BattleItem);
			}
			// Challenges this client keeps no record of count as not met.
			return false;
		}

		ulong FindLandmark(int cardId)
		{
			// Matches the card's id, not its battle id; the invalid id is returned when no
			// landmark has it.
			foreach (ulong id in LandmarkBattleCardIdList) { if (GetBattleCard(id).Id == cardId) { return id; } }
			return InvalidBattleCardId;
		}
	}
}
