
/*
 * Wraps a BattleMessage tagged MagicEffectTarget that records the player and card a magic card
 * acts on, plus a coin amount and a draw flag. Create writes every field, so omitted arguments
 * still store 0 in moveCoin and Option2.
 */
namespace Machikoro.Battle.Message
{
    public struct MagicEffectTarget
    {
        public const BattleMessageType Type = BattleMessageType.MagicEffectTarget;

        public BattleMessage Message;
        public MagicEffectTarget(BattleMessage message)
        {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.MagicEffectTarget);
        }

        public static BattleMessage Create(BattleContext battle, int playerIndex, ulong battleCardId, int targetPlayerIndex, ulong targetBattleCardId, int coin = 0, bool drawSuccess = false)
        {
            var msg = new MagicEffectTarget(new BattleMessage(battle, BattleMessageType.MagicEffectTarget, playerIndex, battleCardId));
            msg.TargetPlayerIndex = targetPlayerIndex;
            msg.TargetBattleCardId = targetBattleCardId;
            msg.Coin = coin;
            msg.DrawSuccess = drawSuccess;
            return msg.Message;
        }

        /// <summary>
        /// CardPlayerIndex and InvokedBattleCardId are read-only views of the player index and card
        /// id that Create passes to the BattleMessage constructor.
        /// </summary>
        public int CardPlayerIndex { get { return Message.PlayerIndex; } }
        public ulong InvokedBattleCardId { get { return Message.BattleCardId; } }
        public int TargetPlayerIndex { get { return Message.Option0; } set { Message.Option0 = value; } }
        public ulong TargetBattleCardId { get { return (ulong)Message.Option1; } set { Message.Option1 = (int)value; } }
        public int Coin { get { return Message.moveCoin; } set { Message.moveCoin = value; } }
        /// <summary>
        /// The flag is packed as 1 or 0 into Option2, and any nonzero value reads as true.
        /// </summary>
        public bool DrawSuccess { get { return Message.Option2 != 0; } set { Message.Option2 = value ? 1 : 0; } }
    }
}
