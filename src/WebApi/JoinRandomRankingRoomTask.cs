using System.Collections.Generic;
using Machikoro;

namespace WebApi {
	/// <summary>
	/// ランキング戦のルームにランダムで参加する(見つからなければ作ってマッチングを待つ)。
	/// レベルによる絞り込みはしない
	/// </summary>
	public class JoinRandomRankingRoomTask : PhotonRoomTask {
		private const int NoFilterLevel = 0;
		private const int NoFilterMargin = -1;

		// ------------------------------ construction
		public JoinRandomRankingRoomTask(int questId, int deckIndex, int diceId, List<int> items, PlayerListItemViewModel helper, ulong partnerId, int[] npcIdList) {
			QuestId = questId;
			DeckIndex = deckIndex;
			DiceId = diceId;
			Items = items;
			Helper = helper;
			PartnerId = partnerId;
			NpcIdList = npcIdList;
		}

		// ------------------------------ user members
		public int QuestId { get; private set; }
		public int DeckIndex { get; private set; }
		public int DiceId { get; private set; }
		public List<int> Items { get; private set; }
		public PlayerListItemViewModel Helper { get; private set; }
		public ulong PartnerId { get; private set; }
		public int[] NpcIdList { get; private set; }

		// ------------------------------ protected methods
		protected override AppWebApi CreateApi(string appId, string region) {
			return new CoJoinRandomRankingRoom(appId, region, QuestId, DeckIndex, DiceId, Items, Helper, NpcIdList, NoFilterLevel, NoFilterMargin);
		}
	}
}
