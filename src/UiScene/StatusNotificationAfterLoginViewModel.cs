/*
 * Carries the data for the after-login status message: a text key, a count and an optional reward
 * item. Setup turns the reward item into RewardText, so SetRewardItem has to run before Setup for
 * the text to include that item.
 */
using Machikoro;

namespace UiScene
{

	public class StatusNotificationAfterLoginViewModel : UiSceneViewModel
	{
		public int Count
		{
			get;
			private set;
		}
		public void SetCount(int count)
		{
			this.Count = count;
		}

		public Machikoro.ItemViewModel RewardItem
		{
			get;set;
		}
		public void SetRewardItem(Machikoro.ItemType itemType, int itemId, int itemNum)
		{
			// The reward item is created on first use, and later calls set up the same instance
			// again.
			if (RewardItem == null)
			{
				RewardItem = new Machikoro.ItemViewModel();
			}
			RewardItem.Setup(itemType, itemId, 1 * itemNum);
		}

		public string RewardText
		{
			get;
			private set;
		}
		public string MessageKey
		{
			get;
			private set;
		}
		public void SetMessageKey(string key)
		{
			this.MessageKey = key;
		}

		public virtual void Setup()
		{
			RewardText = GetRewardText(RewardItem);
		}

		/// <summary>
		/// Diamond and charged-diamond rewards share one text key and gold has its own; a null item
		/// or any other type gives an empty string. For example, a Gold item with ItemNum 500
		/// formats PrizeGold with 500.
		/// </summary>
		private string GetRewardText(Machikoro.ItemViewModel rewardItem)
		{
			if (rewardItem == null)
			{
				return string.Empty;
			}
			string message = null;
			switch (rewardItem.ItemType)
			{
			case ItemType.DiamondCharge:
			case ItemType.Diamond:
				message = "PrizeDiamond";
				break;
			case ItemType.Gold:
				message = "PrizeGold";
				break;
			}
			if (message == null)
			{
				return string.Empty;
			}
			return ResourceManager.RewardTextTable.GetFormatText(message, rewardItem.ItemNum);
		}
	}
}
