
/*
 * Wraps a BattleMessage tagged CardEffectDeactivateIncome and maps its generic slots to the target
 * player (Option0), the target card (Option1) and that player's gain (Option2). Create builds the
 * base message from the acting player and card, fills the slots through the setters and returns
 * the underlying message.
 */
namespace Machikoro.Battle.Message
{
    public struct CardEffectDeactivateIncome
    {
        public const BattleMessageType Type = BattleMessageType.CardEffectDeactivateIncome;

        public BattleMessage Message;
        public CardEffectDeactivateIncome(BattleMessage message)
        {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.CardEffectDeactivateIncome);
        }

        public static BattleMessage Create(BattleContext battle, int playerIndex, ulong battleCardId, int targetPlayerIndex, ulong targetBattleCardId, int targetPlayerGain)
        {
            var msg = new CardEffectDeactivateIncome(new BattleMessage(battle, BattleMessageType.CardEffectDeactivateIncome, playerIndex, battleCardId));
            msg.TargetPlayerIndex = targetPlayerIndex;
            msg.TargetBattleCardId = targetBattleCardId;
            msg.TargetPlayerGain = targetPlayerGain;
            // The setters write into msg.Message, so it is returned only after all three
            // assignments.
            return msg.Message;
        }

        public int TargetPlayerIndex { get { return Message.Option0; } set { Message.Option0 = value; } }
        public ulong TargetBattleCardId { get { return (ulong)Message.Option1; } set { Message.Option1 = (int)value; } }
        public int TargetPlayerGain { get { return Message.Option2; } set { Message.Option2 = value; } }
    }
}
