
/*
 * Wraps a BattleMessage tagged MagicEffect that carries only the acting player and card. Create
 * sets no option slots and returns the checked message directly.
 */
namespace Machikoro.Battle.Message
{
    public struct MagicEffect
    {
        public const BattleMessageType Type = BattleMessageType.MagicEffect;

        public BattleMessage Message;
        public MagicEffect(BattleMessage message)
        {
            Message = BattleMessage.CheckedMessage(ref message, BattleMessageType.MagicEffect);
        }

        public static BattleMessage Create(BattleContext battle, int playerIndex, ulong battleCardId)
        {
            return new MagicEffect(new BattleMessage(battle, BattleMessageType.MagicEffect, playerIndex, battleCardId)).Message;
        }
    }
}
