
/*
 * Wraps a BattleMessage tagged CardEffectDeactivateLandmark that stores the target player in
 * Option0 and the target card in Option1, on top of the acting player and card held by the base
 * message.
 */
namespace Machikoro.Battle.Message
{
    public struct CardEffectDeactivateLandmark
    {
        /// <summary>
        /// Type repeats the tag used by the constructor check and by Create, so a change to one
        /// must be made to all three.
        /// </summary>
        public const BattleMessageType Type = BattleMessageType.CardEffectDeactivateLandmark;

        public BattleMessage Message;
        public CardEffectDeactivateLandmark(BattleMessage message)
        {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.CardEffectDeactivateLandmark);
        }

        public static BattleMessage Create(BattleContext battle, int playerIndex, ulong battleCardId, int targetPlayerIndex, ulong targetBattleCardId)
        {
            var msg = new CardEffectDeactivateLandmark(new BattleMessage(battle, BattleMessageType.CardEffectDeactivateLandmark, playerIndex, battleCardId));
            msg.TargetPlayerIndex = targetPlayerIndex;
            msg.TargetBattleCardId = targetBattleCardId;
            return msg.Message;
        }

        public int TargetPlayerIndex { get { return Message.Option0; } set { Message.Option0 = value; } }
        public ulong TargetBattleCardId { get { return (ulong)Message.Option1; } set { Message.Option1 = (int)value; } }
    }
}
