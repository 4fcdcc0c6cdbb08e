/*
 * Defines a smaller command record for syncing player and connection state: a type, a client, a
 * player and three option slots. Wrappers in the Command namespace check the type through
 * CheckedCommand and give the slots names. AllPlayerReady, AllPlayerBattleModelVerify and GameEnd
 * store a turn position (round, player order index, continuous turn count) in option0..option2.
 * They compare that position with the caller's own position, either for an exact match or to
 * decide whether a given turn comes earlier or later.
 */
using UnityEngine;

namespace Machikoro.Battle
{
	public struct PlayerStateCommand
	{
		/// <summary>
		/// Must fit in sbyte, like BattleCommand.type.
		/// </summary>
		public sbyte type;//PlayerStateCommandType
		public sbyte clientIndex;//依存しない場合は-1で定義
		public sbyte playerIndex;
		public short option0;
		public short option1;
		public short option2;

		/// <summary>
		/// All three options are zeroed because a struct constructor must assign every field.
		/// </summary>
		public PlayerStateCommand(PlayerStateCommandType type, int clientIndex, int playerIndex)
		{
			this.type = (sbyte)type;
			this.clientIndex = (sbyte)clientIndex;
			this.playerIndex = (sbyte)playerIndex;
			this.option0 = 0;
			this.option1 = 0;
			this.option2 = 0;
		}
		
		public PlayerStateCommandType Type { get { return (PlayerStateCommandType)type; } }
		public int ClientIndex { get { return clientIndex; } }
		public int PlayerIndex { get { return playerIndex; } }
		
		public override string ToString()
		{
			return Type.ToString() + ", "
				+ clientIndex + ", "
				+ playerIndex + ", "
				+ option0 + ", "
				+ option1 + ", "
				+ option2;
		}

		/// <summary>
		/// Takes values already at field width and sets all three option slots after the
		/// constructor has zeroed them.
		/// </summary>
		public static PlayerStateCommand NetworkCommand(
			sbyte type,
			sbyte clientIndex,
			sbyte playerIndex,
			short option0,
			short option1,
			short option2)
		{
			PlayerStateCommandType _type = (PlayerStateCommandType)type;//ハイフンエラーのため一旦変数コピー
            return new PlayerStateCommand(_type, clientIndex, playerIndex)
			{
				option0 = option0,
				option1 = option1,
				option2 = option2,
			};
		}

		/// <summary>
		/// A type mismatch gives a default command with every field zero instead of misread
		/// options.
		/// </summary>
		public static PlayerStateCommand CheckedCommand(ref PlayerStateCommand command, PlayerStateCommandType expectedType)
		{
			return command.Type == expectedType ? command : new PlayerStateCommand();
		}
	}

	namespace Command
	{
		public struct NoPlayerStateCommand
		{
			public const PlayerStateCommandType Type = PlayerStateCommandType.None;
			public PlayerStateCommand Command;

			public NoPlayerStateCommand(int clientIndex)
			{
				this.Command = new PlayerStateCommand(PlayerStateCommandType.None, clientIndex, -1);
			}

			public static PlayerStateCommand Create()
			{
				// A client index of -1 marks it as tied to no client; the player index is -1 as
				// well.
				return new NoPlayerStateCommand(-1).Command;
			}
		}

		public struct StartResume
		{
			public const PlayerStateCommandType Type = PlayerStateCommandType.StartResume;
			public PlayerStateCommand Command;

			public StartResume(PlayerStateCommand command)
			{
				this.Command = PlayerStateCommand.CheckedCommand(ref command, PlayerStateCommandType.StartResume);
			}
			
			public static PlayerStateCommand Create(int clientIndex, int playerIndex)
			{
				// Carries no options; only the type, client and player matter.
				return new StartResume(new PlayerStateCommand(PlayerStateCommandType.StartResume, clientIndex, playerIndex)).Command;
			}
		}

		public struct AllPlayerReady
		{
			public const PlayerStateCommandType Type = PlayerStateCommandType.AllPlayerReady;
			public PlayerStateCommand Command;
			public AllPlayerReady(PlayerStateCommand command)
			{
				this.Command = PlayerStateCommand.CheckedCommand(ref command, PlayerStateCommandType.AllPlayerReady);
			}
			/// <summary>
			/// The turn position is stored in option0..option2 in the order round, player order
			/// index, continuous turn count.
			/// </summary>
			public static PlayerStateCommand Create(int clientIndex, int playerIndex, int round, int currentPlayerOrderIndex, int continuousTurnCount)
			{
				var v = new AllPlayerReady(new PlayerStateCommand(PlayerStateCommandType.AllPlayerReady, clientIndex, playerIndex));
				v.Round = round;
				v.CurrentPlayerOrderIndex = currentPlayerOrderIndex;
				v.ContinuousTurnCount = continuousTurnCount;
				return v.Command;
			}

			public int Round { get { return Command.option0; } private set { Command.option0 = (short)value; } }
			public int CurrentPlayerOrderIndex { get { return Command.option1; } private set { Command.option1 = (short)value; } }
			public int ContinuousTurnCount { get { return Command.option2; } private set { Command.option2 = (short)value; } }

			/// <summary>
			/// Compares only the turn position and ignores the client and player indexes.
			/// </summary>
			public static bool Compare(AllPlayerReady a, AllPlayerReady b)
			{
				return a.Round == b.Round && a.CurrentPlayerOrderIndex == b.CurrentPlayerOrderIndex && a.ContinuousTurnCount == b.ContinuousTurnCount;
			}

			public bool CheckTurnInfo(int round, int playerOrderIndex, int continuousTurnCount)
			{
				return Round == round && CurrentPlayerOrderIndex == playerOrderIndex && ContinuousTurnCount == continuousTurnCount;
			}

			/// <summary>
			/// Compares turn positions in order: round first, then player order, then continuous
			/// turn count. It returns true when the given position is strictly earlier than the
			/// stored one; for example, with stored (3,1,0), the position (3,0,5) gives true and
			/// (3,1,0) gives false.
			/// </summary>
			public bool IsThereafterTurnCommand(int round, int playerOrderIndex, int continuousTurnCount)
			{
				//ターン情報がない場合はfalse
				if (Round < 0 || CurrentPlayerOrderIndex < 0 || ContinuousTurnCount < 0) return false;

				//Readyコマンドより後に処理されるコマンドの場合はtrue
				if (round < Round) return true;
				if (round == Round && playerOrderIndex < CurrentPlayerOrderIndex) return true;
				if (round == Round && (playerOrderIndex == CurrentPlayerOrderIndex) && continuousTurnCount < ContinuousTurnCount) return true;

				//Readyコマンドより前に処理されるコマンドの場合はfalse
				return false;
			}
		}

		public struct PlayerStateReady
		{
			public const PlayerStateCommandType Type = PlayerStateCommandType.Ready;
			public PlayerStateCommand Command;
			public PlayerStateReady(PlayerStateCommand command)
			{
				this.Command = PlayerStateCommand.CheckedCommand(ref command, PlayerStateCommandType.Ready);
			}
			public static PlayerStateCommand Create(int clientIndex, int playerIndex)
			{
				return new PlayerStateReady(new PlayerStateCommand(PlayerStateCommandType.Ready, clientIndex, playerIndex)).Command;
			}
		}

		/// <summary>
		/// Same turn-position layout and comparisons as AllPlayerReady, without the ordering check.
		/// </summary>
		public struct AllPlayerBattleModelVerify
		{
			public const PlayerStateCommandType Type = PlayerStateCommandType.AllPlayerBattleModelVerify;
			public PlayerStateCommand Command;
			public AllPlayerBattleModelVerify(PlayerStateCommand command)
			{
				this.Command = PlayerStateCommand.CheckedCommand(ref command, PlayerStateCommandType.AllPlayerBattleModelVerify);
			}
			public static PlayerStateCommand Create(int clientIndex, int playerIndex, int round, int currentPlayerOrderIndex, int continuousTurnCount)
			{
				var v = new AllPlayerBattleModelVerify(new PlayerStateCommand(PlayerStateCommandType.AllPlayerBattleModelVerify, clientIndex, playerIndex));
				v.Round = round;
				v.CurrentPlayerOrderIndex = currentPlayerOrderIndex;
				v.ContinuousTurnCount = continuousTurnCount;
				return v.Command;
			}

			public int Round { get { return Command.option0; } private set { Command.option0 = (short)value; } }
			public int CurrentPlayerOrderIndex { get { return Command.option1; } private set { Command.option1 = (short)value; } }
			public int ContinuousTurnCount { get { return Command.option2; } private set { Command.option2 = (short)value; } }

			public static bool Compare(AllPlayerBattleModelVerify a, AllPlayerBattleModelVerify b)
			{
				return a.Round == b.Round && a.CurrentPlayerOrderIndex == b.CurrentPlayerOrderIndex && a.ContinuousTurnCount == b.ContinuousTurnCount;
			}

			public bool CheckTurnInfo(int round, int playerOrderIndex, int continuousTurnCount)
			{
				return Round == round && CurrentPlayerOrderIndex == playerOrderIndex && ContinuousTurnCount == continuousTurnCount;
			}
		}

		public struct PlayerStateBattleModelVerify
		{
			public const PlayerStateCommandType Type = PlayerStateCommandType.BattleModelVerify;
			public PlayerStateCommand Command;
			public PlayerStateBattleModelVerify(PlayerStateCommand command)
			{
				this.Command = PlayerStateCommand.CheckedCommand(ref command, PlayerStateCommandType.BattleModelVerify);
			}
			public static PlayerStateCommand Create(int clientIndex, int playerIndex)
			{
				// Carries no options; this is the per-player counterpart of
				// AllPlayerBattleModelVerify.
				return new PlayerStateBattleModelVerify(new PlayerStateCommand(PlayerStateCommandType.BattleModelVerify, clientIndex, playerIndex)).Command;
			}
		}

		public struct GameEnd
		{
			public const PlayerStateCommandType Type = PlayerStateCommandType.GameEnd;
			public PlayerStateCommand Command;
			public GameEnd(PlayerStateCommand command)
			{
				this.Command = PlayerStateCommand.CheckedCommand(ref command, PlayerStateCommandType.GameEnd);
			}
			/// <summary>
			/// The turn position is stored in option0..option2 in the same order as AllPlayerReady.
			/// </summary>
			public static PlayerStateCommand Create(int clientIndex, int playerIndex, int round, int currentPlayerOrderIndex, int continuousTurnCount)
			{
				var v = new GameEnd(new PlayerStateCommand(PlayerStateCommandType.GameEnd, clientIndex, playerIndex));
				v.Round = round;
				v.CurrentPlayerOrderIndex = currentPlayerOrderIndex;
				v.ContinuousTurnCount = continuousTurnCount;
				return v.Command;
			}

			public int Round { get { return Command.option0; } private set { Command.option0 = (short)value; } }
			public int CurrentPlayerOrderIndex { get { return Command.option1; } private set { Command.option1 = (short)value; } }
			public int ContinuousTurnCount { get { return Command.option2; } private set { Command.option2 = (short)value; } }

			/// <summary>
			/// The mirror of AllPlayerReady.IsThereafterTurnCommand: it returns true when the given
			/// position is strictly later than the stored one. For example, with stored (5,2,0),
			/// the position (6,0,0) gives true and (5,2,0) gives false; a negative stored field
			/// always gives false.
			/// </summary>
			public bool IsPreviousTurnCommand(int round, int playerOrderIndex, int continuousTurnCount)
			{
				//ターン情報がない場合はfalse
				if (Round < 0 || CurrentPlayerOrderIndex < 0 || ContinuousTurnCount < 0) return false;

				//Readyコマンドより後に処理されるコマンドの場合はtrue
				if (round > Round) return true;
				if (round == Round && playerOrderIndex > CurrentPlayerOrderIndex) return true;
				if (round == Round && (playerOrderIndex == CurrentPlayerOrderIndex) && continuousTurnCount > ContinuousTurnCount) return true;

				//Readyコマンドより前に処理されるコマンドの場合はfalse
				return false;
			}

			/// <summary>
			/// True only when all three turn fields match exactly.
			/// </summary>
			public bool CheckTurnInfo(int round, int playerOrderIndex, int continuousTurnCount)
			{
				return Round == round && CurrentPlayerOrderIndex == playerOrderIndex && ContinuousTurnCount == continuousTurnCount;
			}
		}
	}
}
