
/*
 * Wraps a BattleMessage tagged CardEffectSwapCard that carries two card ids in Option0 and
 * Option1, alongside the acting player and card held by the base message.
 */
namespace Machikoro.Battle.Message
{
    public struct CardEffectSwapCard
    {
        public const BattleMessageType Type = BattleMessageType.CardEffectSwapCard;

        public BattleMessage Message;
        public CardEffectSwapCard(BattleMessage message)
        {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.CardEffectSwapCard);
        }

        public static BattleMessage Create(BattleContext battle, int playerIndex, ulong battleCardId, ulong battleCardId1, ulong battleCardId2)
        {
            var msg = new CardEffectSwapCard(new BattleMessage(battle, BattleMessageType.CardEffectSwapCard, playerIndex, battleCardId));
            msg.SwapBattleCardId1 = battleCardId1;
            msg.SwapBattleCardId2 = battleCardId2;
            return msg.Message;
        }

        /// <summary>
        /// Each id is written into an int option slot and cast back to ulong when read.
        /// </summary>
        public ulong SwapBattleCardId1 { get { return (ulong)Message.Option0; } set { Message.Option0 = (int)value; } }
        public ulong SwapBattleCardId2 { get { return (ulong)Message.Option1; } set { Message.Option1 = (int)value; } }
    }
}
