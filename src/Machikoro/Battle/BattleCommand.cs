/*
 * Defines a fixed-size record of small integers that describes one battle action, plus typed
 * wrappers that give its generic option slots meaningful names. Each wrapper in the Command
 * namespace holds one BattleCommand and offers a Create factory. Most wrappers pass incoming
 * commands through CheckedCommand, so a command of the wrong type becomes an all-zero command.
 * CompressCommandArray flattens a list into twelve ints per command, and DecompressCommandArray
 * reads them back in the same order. VerifyCompressedData compares two flattened arrays to check
 * that both sides hold the same command sequence.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;

namespace Machikoro.Battle
{
	/// <summary>
	/// The public fields are the data that gets serialized; the JsonIgnore properties below are
	/// typed views over those fields and are left out of LitJson output.
	/// </summary>
	[System.Serializable]
	public struct BattleCommand
	{
		/// <summary>
		/// Held as sbyte, so BattleCommandType values must fit in -128..127 to survive the cast.
		/// </summary>
		public sbyte type;//BattleCommandType
		public sbyte clientIndex;//依存しない場合は-1で定義
		public sbyte playerIndex;//依存しない場合は-1で定義
		public sbyte continuousTurnCount;//同一プレイヤーの連続ターンカウント
		public short round;
		/// <summary>
		/// The meaning of each option slot depends on the command type; the wrapper structs below
		/// assign the names, and unused slots stay 0.
		/// </summary>
		public short option0;
		public short option1;
		public short option2;
		public short option3;
		public short option4;
		public short option5;
		public short option6;

		/// <summary>
		/// Every argument is narrowed to the field's width, and all options are zeroed because a
		/// struct constructor must assign every field.
		/// </summary>
		public BattleCommand(BattleCommandType type, int clientIndex, int playerIndex, int round, int continuousTurnCount)
		{
			this.type = (sbyte)type;
			this.clientIndex = (sbyte)clientIndex;
			this.playerIndex = (sbyte)playerIndex;
			this.round = (short)round;
			this.continuousTurnCount = (sbyte)continuousTurnCount;
			this.option0 = 0;
			this.option1 = 0;
			this.option2 = 0;
			this.option3 = 0;
			this.option4 = 0;
			this.option5 = 0;
			this.option6 = 0;
		}

		[JsonIgnore]public BattleCommandType Type { get { return (BattleCommandType)type; } }
		[JsonIgnore]public int ClientIndex { get { return clientIndex; } }
		[JsonIgnore]public int PlayerIndex { get { return playerIndex; } }
		[JsonIgnore]public int Round { get { return round; } }
		[JsonIgnore]public int ContinuousTurnCount { get { return continuousTurnCount; } }

		/// <summary>
		/// A client index of -1 marks a command that belongs to no client, so Broadcasts is false
		/// and IsInternal is true; the two properties are always opposites.
		/// </summary>
		[JsonIgnore]public bool Broadcasts { get { return ClientIndex >= 0; } }
		[JsonIgnore]public bool IsInternal { get { return ClientIndex < 0; } }

		/// <summary>
		/// The text lists continuousTurnCount after round, while the compressed form writes it
		/// before round, so the two orders should not be confused when reading logs against data.
		/// </summary>
		public override string ToString()
		{
			return Type.ToString() + "(" + (int)Type + "), "
				+ clientIndex + ", "
				+ playerIndex + ", "
				+ round + ", "
				+ continuousTurnCount + ", "
				+ option0 + ", "
				+ option1 + ", "
				+ option2 + ", "
				+ option3 + ", "
				+ option4 + ", "
				+ option5 + ", "
				+ option6;
		}

		/// <summary>
		/// Builds a command from values already at field width, then fills all seven option slots
		/// through an object initializer after the constructor has zeroed them.
		/// </summary>
		public static BattleCommand NetworkCommand(
			sbyte type,
			sbyte clientIndex,
			sbyte playerIndex,
			short round,
			sbyte continuousTurnCount,
			short option0,
			short option1,
			short option2,
			short option3,
			short option4,
			short option5,
			short option6)
		{
			BattleCommandType _type = (BattleCommandType)type;//ハイフンエラーのため一旦変数コピー
			return new BattleCommand(_type, clientIndex, playerIndex, round, continuousTurnCount)
			{
				option0 = option0,
				option1 = option1,
				option2 = option2,
				option3 = option3,
				option4 = option4,
				option5 = option5,
				option6 = option6
			};
		}

		/// <summary>
		/// Each command adds exactly twelve ints, so for example three commands give an array of
		/// 36; a null or empty list gives an empty array.
		/// </summary>
		public static int[] CompressCommandArray(List<BattleCommand> commands)
		{
			var queue = new Queue<int>();
			if (commands != null)
				for (int i = 0; i < commands.Count; i++)
					commands[i].WriteDataToQueue(ref queue);
			return queue.ToArray();
		}

		/// <summary>
		/// This order is the compressed format; ReadDataFromQueue must read the fields in exactly
		/// the same order, or every field after the change would shift.
		/// </summary>
		void WriteDataToQueue(ref Queue<int> queue)
		{
			queue.Enqueue(this.type);
			queue.Enqueue(this.clientIndex);
			queue.Enqueue(this.playerIndex);
			queue.Enqueue(this.continuousTurnCount);
			queue.Enqueue(this.round);
			queue.Enqueue(this.option0);
			queue.Enqueue(this.option1);
			queue.Enqueue(this.option2);
			queue.Enqueue(this.option3);
			queue.Enqueue(this.option4);
			queue.Enqueue(this.option5);
			queue.Enqueue(this.option6);
		}

		/// <summary>
		/// Reads twelve ints per command until the queue is empty; a null array gives no commands.
		/// If the length is not a multiple of twelve, the last Dequeue runs on an empty Queue and
		/// throws InvalidOperationException.
		/// </summary>
		public static BattleCommand[] DecompressCommandArray(int[] datas)
		{
			var commands = new List<BattleCommand>();
			if (datas != null)
			{
				var queue = new Queue<int>(datas);
				while (queue.Count > 0)
				{
					BattleCommand c = new BattleCommand();
					c.ReadDataFromQueue(ref queue);
					commands.Add(c);
				}
			}
			return commands.ToArray();
		}

		void ReadDataFromQueue(ref Queue<int> queue)
		{
			// Each cast narrows back to the field's width; values written by WriteDataToQueue came
			// from those same widths, so a round trip gives back identical fields.
			this.type = (sbyte)queue.Dequeue();
			this.clientIndex = (sbyte)queue.Dequeue();
			this.playerIndex = (sbyte)queue.Dequeue();
			this.continuousTurnCount = (sbyte)queue.Dequeue();
			this.round = (short)queue.Dequeue();
			this.option0 = (short)queue.Dequeue();
			this.option1 = (short)queue.Dequeue();
			this.option2 = (short)queue.Dequeue();
			this.option3 = (short)queue.Dequeue();
			this.option4 = (short)queue.Dequeue();
			this.option5 = (short)queue.Dequeue();
			this.option6 = (short)queue.Dequeue();
		}

		/// <summary>
		/// Returns a copy when the type matches and otherwise a default command with every field
		/// zero, so a wrapper built from the wrong command holds neutral data instead of misread
		/// options; the ref argument is not modified.
		/// </summary>
		public static BattleCommand CheckedCommand(ref BattleCommand command, BattleCommandType expectedType)
		{
			return command.Type == expectedType ? command : new BattleCommand();
		}

		/// <summary>
		/// True only when both arrays have the same length and every element matches; two empty
		/// arrays count as equal, and a null array throws on the Length access.
		/// </summary>
		public static bool VerifyCompressedData(int[] dataA, int[] dataB)
		{
			if (dataA.Length != dataB.Length) return false;
			for (int i = 0; i < dataA.Length; i++)
			{
				if (dataA[i] != dataB[i]) return false;
			}
			return true;
		}
	}

	namespace Command
	{
		/// <summary>
		/// 昔の名残で念の為残しているコマンド
		/// 念の為なので何かのエラーでこのコマンドが最優先で処理されることがあったら適切な処理に直してください。
		/// ゲームは通信で遅延処理がある関係上、時間経過で何かのエラーが発生する可能性はゼロではありません。
		/// </summary>
		public struct NoCommand
		{
			public const BattleCommandType Type = BattleCommandType.None;
			public BattleCommand Command;

			public NoCommand(int clientIndex)
			{
				// Player index is -1 and round and turn count are 0, so the command is tied to no
				// player or turn.
				this.Command = new BattleCommand(BattleCommandType.None, clientIndex, -1, 0, 0);
			}

			public static BattleCommand Create()
			{
				// A client index of -1 makes this an internal command.
				return new NoCommand(-1).Command;
			}
		}

		public struct ClientReady
		{
			public const BattleCommandType Type = BattleCommandType.ClientReady;
			public BattleCommand Command;

			public ClientReady(BattleCommand command)
			{
				this.Command = BattleCommand.CheckedCommand(ref command, BattleCommandType.ClientReady);
			}

			public static BattleCommand Create(int clientIndex, int playerIndex)
			{
				// Round and continuous turn count are set to -1 because this command comes before
				// any turn.
				return new ClientReady(new BattleCommand(BattleCommandType.ClientReady, clientIndex, playerIndex, -1, -1)).Command;
			}
		}

		public struct ClientDecideStartPlayer
		{
			public const BattleCommandType Type = BattleCommandType.ClientDecideStartPlayer;
			public BattleCommand Command;

			public ClientDecideStartPlayer(BattleCommand command)
			{
				this.Command = BattleCommand.CheckedCommand(ref command, BattleCommandType.ClientDecideStartPlayer);
			}

			public static BattleCommand Create(int clientIndex, int playerIndex)
			{
				// Like ClientReady, this command carries no turn position (-1 for both).
				return new ClientDecideStartPlayer(new BattleCommand(BattleCommandType.ClientDecideStartPlayer, clientIndex, playerIndex, -1, -1)).Command;
			}
		}

		/// <summary>
		/// A shared builder for the Auto* commands, which store the id of the acting AI in option0;
		/// unlike the other wrappers, its constructor does not check the type.
		/// </summary>
		public struct AutoPlay
		{
			public BattleCommand Command;

			public AutoPlay(BattleCommand command)
			{
				this.Command = command;
			}

			public static BattleCommand Create(BattleCommandType type, int clientIndex, int playerIndex, int round, int continuousTurnCount, int aiId)
			{
				var v = new AutoPlay(new BattleCommand(type, clientIndex, playerIndex, round, continuousTurnCount));
				v.AiId = aiId;
				return v.Command;
			}

			/// <summary>
			/// The AI id is narrowed to 16 bits when stored.
			/// </summary>
			public int AiId { get { return Command.option0; } private set { Command.option0 = (short)value; } }
		}

		/// <summary>
		/// ダイス振りを監視しているAIが振ったダイスの結果を同期しますので、特にクライアントでこのコマンドを使用するはずはありません。
		/// </summary>
		public struct AutoRollDice
		{
			public const BattleCommandType Type = BattleCommandType.AutoRollDice;
			public BattleCommand Command;
			public AutoRollDice(BattleCommand command)
			{
				this.Command = BattleCommand.CheckedCommand(ref command, BattleCommandType.AutoRollDice);
			}
			public static BattleCommand Create(int clientIndex, int playerIndex, int round, int continuousTurnCount, int aiId)
			{
				// Goes through AutoPlay, so the AI id ends up in option0 with the AutoRollDice
				// type.
				return AutoPlay.Create(Type, clientIndex, playerIndex, round, continuousTurnCount, aiId);
			}
		}
		
		public struct AutoCardEffectTarget
		{
			public const BattleCommandType Type = BattleCommandType.AutoCardEffectTarget;
			public BattleCommand Command;
			public AutoCardEffectTarget(BattleCommand command)
			{
				this.Command = BattleCommand.CheckedCommand(ref command, BattleCommandType.AutoCardEffectTarget);
			}
			public static BattleCommand Create(int clientIndex, int playerIndex, int round, int continuousTurnCount, int aiId)
			{
				// Same layout as AutoRollDice: the AI id sits in option0.
				return AutoPlay.Create(Type, clientIndex, playerIndex, round, continuousTurnCount, aiId);
			}
		}

		public struct AutoActivateTurnCard
		{
			public const BattleCommandType Type = BattleCommandType.AutoActivateTurnCard;
			public BattleCommand Command;
			public AutoActivateTurnCard(BattleCommand command)
			{
				this.Command = BattleCommand.CheckedCommand(ref command, BattleCommandType.AutoActivateTurnCard);
			}
			public static BattleCommand Create(int clientIndex, int playerIndex, int round, int continuousTurnCount, int aiId)
			{
				// Same layout as AutoRollDice: the AI id sits in option0.
				return AutoPlay.Create(Type, clientIndex, playerIndex, round, continuousTurnCount, aiId);
			}
		}

		public struct AutoDiscardCard
		{
			public const BattleCommandType Type = BattleCommandType.AutoDiscardCard;
			public BattleCommand Command;
			public AutoDiscardCard(BattleCommand command)
			{
				this.Command = BattleCommand.CheckedCommand(ref command, BattleCommandType.AutoDiscardCard);
			}
			public static BattleCommand Create(int clientIndex, int playerIndex, int round, int continuousTurnCount, int aiId)
			{
				// Same layout as AutoRollDice: the AI id sits in option0.
				return AutoPlay.Create(Type, clientIndex, playerIndex, round, continuousTurnCount, aiId);
			}
		}

		public struct RollDice
		{
			public const BattleCommandType Type = BattleCommandType.RollDice;
			public BattleCommand Command;
			public RollDice(BattleCommand command)
			{
				this.Command = BattleCommand.CheckedCommand(ref command, BattleCommandType.RollDice);
			}
			/// <summary>
			/// The number of dice goes in option0 and the rolled value in option1.
			/// </summary>
			public static BattleCommand Create(int clientIndex, int playerIndex, int round, int continuousTurnCount, int diceNum, int diceValue)
			{
				var v = new RollDice(new BattleCommand(BattleCommandType.RollDice, clientIndex, playerIndex, round, continuousTurnCount));
				v.DiceNum = diceNum;
				v.DiceValue = diceValue;
				return v.Command;
			}

			public int DiceNum { get { return Command.option0; } private set { Command.option0 = (short)value; } }
			public int DiceValue { get { return Command.option1; } private set { Command.option1 = (short)value; } }
		}

		public struct FixDiceValue
		{
			public const BattleCommandType Type = BattleCommandType.FixDiceValue;
			public BattleCommand Command;
			public FixDiceValue(BattleCommand command)
			{
				this.Command = BattleCommand.CheckedCommand(ref command, BattleCommandType.FixDiceValue);
			}
			public static BattleCommand Create(int clientIndex, int playerIndex, int round, int continuousTurnCount)
			{
				// Carries only the turn position; every option slot stays 0.
				return new FixDiceValue(new BattleCommand(BattleCommandType.FixDiceValue, clientIndex, playerIndex, round, continuousTurnCount)).Command;
			}
		}

		public struct CardEffectTarget
		{
			public const BattleCommandType Type = BattleCommandType.CardEffectTarget;
			public BattleCommand Command;
			public CardEffectTarget(BattleCommand command)
			{
				this.Command = BattleCommand.CheckedCommand(ref command, BattleCommandType.CardEffectTarget);
			}
			/// <summary>
			/// The single-target overload leaves Target2 at 0.
			/// </summary>
			public static BattleCommand Create(int clientIndex, int playerIndex, int round, int continuousTurnCount, int target)
			{
				var v = new CardEffectTarget(new BattleCommand(BattleCommandType.CardEffectTarget, clientIndex, playerIndex, round, continuousTurnCount));
				v.Target = target;
				return v.Command;
			}

			public static BattleCommand Create(int clientIndex, int playerIndex, int round, int continuousTurnCount, int target, int target2)
			{
				var v = new CardEffectTarget(new BattleCommand(BattleCommandType.CardEffectTarget, clientIndex, playerIndex, round, continuousTurnCount));
				v.Target = target;
				v.Target2 = target2;
				return v.Command;
			}

			public int Target { get { return Command.option0; } private set { Command.option0 = (short)value; } }
			public int Target2 { get { return Command.option1; } private set { Command.option1 = (short)value; } }
		}

		public struct ActivateLandmark
		{
			public const BattleCommandType Type = BattleCommandType.ActivateTurnLandmark;
			public BattleCommand Command;
			public ActivateLandmark(BattleCommand command)
			{
				this.Command = BattleCommand.CheckedCommand(ref command, BattleCommandType.ActivateTurnLandmark);
			}
			public static BattleCommand Create(int clientIndex, int playerIndex, int round, int continuousTurnCount, ulong battleCardId)
			{
				// The command type is ActivateTurnLandmark even though the wrapper is named
				// ActivateLandmark.
				var v = new ActivateLandmark(new BattleCommand(BattleCommandType.ActivateTurnLandmark, clientIndex, playerIndex, round, continuousTurnCount));
				v.BattleCardId = battleCardId;
				return v.Command;
			}

			/// <summary>
			/// The card id is held in the 16-bit option0 slot, so only ids from 0 to 32767 come
			/// back unchanged.
			/// </summary>
			public ulong BattleCardId { get { return (ulong)Command.option0; } private set { Command.option0 = (short)value; } }
		}

		public struct PlacePlayerCard
		{
			public const BattleCommandType Type = BattleCommandType.PlacePlayerCard;
			public BattleCommand Command;
			public PlacePlayerCard(BattleCommand command)
			{
				this.Command = BattleCommand.CheckedCommand(ref command, BattleCommandType.PlacePlayerCard);
			}
			public static BattleCommand Create(int clientIndex, int playerIndex, int round, int continuousTurnCount, ulong battleCardId, Location loc)
			{
				// The card id goes in option0 and the location is split across option1 and
				// option2.
				var v = new PlacePlayerCard(new BattleCommand(BattleCommandType.PlacePlayerCard, clientIndex, playerIndex, round, continuousTurnCount));
				v.BattleCardId = battleCardId;
				v.Location = loc;
				return v.Command;
			}

			public ulong BattleCardId { get { return (uint)Command.option0; } private set { Command.option0 = (short)value; } }
			public Location Location
			{
				get
				{
					// Rebuilds the location from option1 (stored from DiceValueIndex) and option2
					// (stored from RowIndex), in that order.
					return new Location(Command.option1, Command.option2);
				}
				private set
				{
					Command.option1 = (short)value.DiceValueIndex;
					Command.option2 = (short)value.RowIndex;
				}
			}
		}

		/// <summary>
		/// マジックカード使用
		/// 次回プレイヤーの手札を見る | プレイヤーID
		/// 自分のカード1つを選択 | カードID
		/// 自分のカード2つを選択 | カードID, カードID2
		/// ユニオンオン | ダイスの数
		/// </summary>
		public struct UseMagicCard
		{
			public const BattleCommandType Type = BattleCommandType.UseMagicCard;
			public BattleCommand Command;
			public UseMagicCard(BattleCommand command)
			{
				this.Command = BattleCommand.CheckedCommand(ref command, BattleCommandType.UseMagicCard);
			}
			/// <summary>
			/// The card id goes in option0 and the two extra values go in option1 and option2.
			/// </summary>
			public static BattleCommand Create(int clientIndex, int playerIndex, int round, int continuousTurnCount, ulong battleCardId, int option0, int option1)
			{
				var v = new UseMagicCard(new BattleCommand(BattleCommandType.UseMagicCard, clientIndex, playerIndex, round, continuousTurnCount));
				v.BattleCardId = battleCardId;
				v.Option = option0;
				v.Option2 = option1;
				return v.Command;
			}

			public ulong BattleCardId { get { return (uint)Command.option0; } private set { Command.option0 = (short)value; } }
			public int Option { get { return Command.option1; } private set { Command.option1 = (short)value; } }
			public int Option2 { get { return Command.option2; } private set { Command.option2 = (short)value; } }

			/// <summary>
			/// DiceValue, TargetPlayerIndex and TargetCardId all read the same Option slot; which
			/// reading applies depends on the magic card used, as the summary above lists.
			/// </summary>
			public int DiceValue { get { return Option; } }
			public int TargetPlayerIndex { get { return Option; } }
			public ulong TargetCardId { get { return (ulong)Option; } }
			public ulong TargetCardId2 { get { return (ulong)Option2; } }
		}

		public struct DiscardCard
		{
			public const BattleCommandType Type = BattleCommandType.DiscardCard;
			public BattleCommand Command;
			public DiscardCard(BattleCommand command)
			{
				this.Command = BattleCommand.CheckedCommand(ref command, BattleCommandType.DiscardCard);
			}
			/// <summary>
			/// Up to seven card ids fit, one per option slot; slots not given default to 0, which
			/// means empty.
			/// </summary>
			public static BattleCommand Create(int clientIndex, int playerIndex, int round, int continuousTurnCount, ulong card1, ulong card2 = 0, ulong card3 = 0, ulong card4 = 0, ulong card5 = 0, ulong card6 = 0, ulong card7 = 0)
			{
				var v = new DiscardCard(new BattleCommand(BattleCommandType.DiscardCard, clientIndex, playerIndex, round, continuousTurnCount));
				v.Card1 = card1;
				v.Card2 = card2;
				v.Card3 = card3;
				v.Card4 = card4;
				v.Card5 = card5;
				v.Card6 = card6;
				v.Card7 = card7;
				return v.Command;
			}

			public ulong Card1 { get { return (uint)Command.option0; } private set { Command.option0 = (short)value; } }
			public ulong Card2 { get { return (uint)Command.option1; } private set { Command.option1 = (short)value; } }
			public ulong Card3 { get { return (uint)Command.option2; } private set { Command.option2 = (short)value; } }
			public ulong Card4 { get { return (uint)Command.option3; } private set { Command.option3 = (short)value; } }
			public ulong Card5 { get { return (uint)Command.option4; } private set { Command.option4 = (short)value; } }
			public ulong Card6 { get { return (uint)Command.option5; } private set { Command.option5 = (short)value; } }
			public ulong Card7 { get { return (uint)Command.option6; } private set { Command.option6 = (short)value; } }

			/// <summary>
			/// Counts the non-zero slots wherever they are, so gaps are allowed; for example,
			/// Create with card1 = 5 and card3 = 9 gives a count of 2.
			/// </summary>
			public int GetDiscardedCardCount()
			{
				int num = 0;
				if (Card1 > 0) num++;
				if (Card2 > 0) num++;
				if (Card3 > 0) num++;
				if (Card4 > 0) num++;
				if (Card5 > 0) num++;
				if (Card6 > 0) num++;
				if (Card7 > 0) num++;
				return num;
			}
		}
	}
}
