
/*
 * Wraps a BattleMessage tagged CardEffectGiveCard that records a card id and a target player, on
 * top of the acting player and card held by the base message.
 */
namespace Machikoro.Battle.Message
{
    public struct CardEffectGiveCard
    {
        public const BattleMessageType Type = BattleMessageType.CardEffectGiveCard;

        public BattleMessage Message;
        public CardEffectGiveCard(BattleMessage message)
        {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.CardEffectGiveCard);
        }

        public static BattleMessage Create(BattleContext battle, int playerIndex, ulong battleCardId, ulong giveBattleCardId, int targetPlayerIndex)
        {
            var msg = new CardEffectGiveCard(new BattleMessage(battle, BattleMessageType.CardEffectGiveCard, playerIndex, battleCardId));
            msg.GiveBattleCardId = giveBattleCardId;
            msg.TargetPlayerIndex = targetPlayerIndex;
            return msg.Message;
        }

        /// <summary>
        /// Unlike the other card-effect messages here, the card id sits in Option0 and the target
        /// player in Option1, so readers cannot assume Option0 holds a player.
        /// </summary>
        public ulong GiveBattleCardId { get { return (ulong)Message.Option0; } set { Message.Option0 = (int)value; } }
        public int TargetPlayerIndex { get { return Message.Option1; } set { Message.Option1 = value; } }
    }
}
