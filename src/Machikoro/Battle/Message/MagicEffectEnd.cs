
/*
 * Wraps a BattleMessage tagged MagicEffectEnd, adding one flag packed into Option0 to the acting
 * player and card.
 */
namespace Machikoro.Battle.Message
{
    public struct MagicEffectEnd
    {
        public const BattleMessageType Type = BattleMessageType.MagicEffectEnd;

        public BattleMessage Message;
        public MagicEffectEnd(BattleMessage message)
        {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.MagicEffectEnd);
        }

        public static BattleMessage Create(BattleContext battle, int playerIndex, ulong battleCardId, bool battleEnd)
        {
            var msg = new MagicEffectEnd(new BattleMessage(battle, BattleMessageType.MagicEffectEnd, playerIndex, battleCardId));
            msg.BattleEnd = battleEnd;
            return msg.Message;
        }

        /// <summary>
        /// The flag is stored as 1 or 0, and on read any nonzero value counts as true.
        /// </summary>
        public bool BattleEnd { get { return Message.Option0 != 0; } set { Message.Option0 = value ? 1 : 0; } }
    }
}
