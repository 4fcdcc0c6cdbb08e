using Machikoro.Model;

namespace Machikoro.Battle
{
	public class BattleCardViewModel : CardViewModel
	{
		/// <summary>
		/// overwrittenBattlePrice is kept as given, 0 included; this class does not read it, and
		/// how it is used is up to the battle's price methods.
		/// </summary>
		public BattleCardViewModel(BattleContext battle, CardModel model, int overwrittenBattlePrice = 0, int overwrittenMagicCardTriggerId = 0)
			: base(model)
		{
			this.BattleContext = battle;
			OverwrittenBattlePrice = overwrittenBattlePrice;
			// A trigger id of 0 means none was given, so the battle-wide trigger id is stored
			// instead; the MagicCardTrigger lookup then never runs with 0.
			OverwrittenMagicCardTriggerId = overwrittenMagicCardTriggerId == 0 ? Battle.MagicCardTriggerId : overwrittenMagicCardTriggerId;
		}

		public BattleContext BattleContext { get; private set; }
		public int OverwrittenBattlePrice { get; private set; }
		public int OverwrittenMagicCardTriggerId { get; private set; }

		public MasterData.MagicCardTriggerData MagicCardTrigger
		{
			get
			{
				return BattleContext.AIDatabase.GetMagicCardTriggerData(this.OverwrittenMagicCardTriggerId);
			}
		}

		//マジックカードを含むバトル全体のパラメータの影響を受けた値を返却
		public override int BattlePrice { get { return BattleContext.GetBattleCardPrice(this); } }
		/// <summary>
		/// Like BattlePrice, this is asked of the battle each time it is read rather than stored,
		/// so it follows effects that change during the battle.
		/// </summary>
		public override int BattleBuyoutPrice { get { return BattleContext.GetBattleCardBuyoutPrice(this); } }
	}
}
