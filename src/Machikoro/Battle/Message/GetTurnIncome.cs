
/*
 * Wraps a BattleMessage tagged GetTurnIncome that carries a coin amount for one player.
 */
namespace Machikoro.Battle.Message
{
    public struct GetTurnIncome
    {
        public const BattleMessageType Type = BattleMessageType.GetTurnIncome;

        public BattleMessage Message;
        public GetTurnIncome(BattleMessage message)
        {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.GetTurnIncome);
        }

        public static BattleMessage Create(BattleContext battle, int playerIndex, int coinAmount)
        {
            // No card is involved, so the card id is passed as 0, and the amount goes into
            // moveCoin rather than an option slot.
            var msg = new GetTurnIncome(new BattleMessage(battle, BattleMessageType.GetTurnIncome, playerIndex, 0));
            msg.Coin = coinAmount;
            return msg.Message;
        }

        public int Coin { get { return Message.moveCoin; } set { Message.moveCoin = value; } }
    }
}
