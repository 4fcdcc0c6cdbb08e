/*
 * Data holders for battle rewards: ranking points with gold, dropped items by type, id and count,
 * and a bundle of a mode with rank rewards, first drops and other drops.
 */
using System.Collections.Generic;
using Machikoro;

namespace UiScene
{
	public class BattleMenuRankReward
	{
		public int rankingPoint;
		public int goldNum;
	}

	public class BattleMenuDropItemViewModel
	{
		public ItemType ItemType;
		public int ItemId;
		public int ItemNum;
	}

	public class LocalBattleMenuRewardData
	{
		public BattleMenuRewardViewMode mode;
		public List<BattleMenuRankReward> rankReward = new List<BattleMenuRankReward>();
		public List<BattleMenuDropItemViewModel> firstDropItem = new List<BattleMenuDropItemViewModel>();
		public List<BattleMenuDropItemViewModel> dropItemList = new List<BattleMenuDropItemViewModel>();
	}
}
