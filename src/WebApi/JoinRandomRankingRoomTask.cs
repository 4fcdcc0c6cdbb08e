using System;
using System.Collections;
using System.Collections.Generic;
using Machikoro;

namespace WebApi {
	/// <summary>
	/// ランキング戦のルームにランダムで参加する(見つからなければ作ってマッチングを待つ)。
	/// レベルによる絞り込みはしない。ダブルス(パートナーあり)のルームはSQLロビーにあるので、全員同じキーで探す
	/// </summary>
	public class JoinRandomRankingRoomTask : PhotonRoomTask {
		private const int NoFilterLevel = 0;
		private const int NoFilterMargin = -1;
		private const int DoublesFilterLevel = 1;
		private const int DoublesFilterMargin = 0;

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

		/// <summary>
		/// Once the room's seats are filled (by players, or NPCs when the matching times out), its battle is
		/// started on the server as a friend room's is: the matching screen reads it.
		/// </summary>
		public override IEnumerator TaskCoroutine() {
			return RunAndStartBattle(() => new BattleMultiStart(EngineSingleton<PhotonManager>.Instance.Client, DiceId, Items, Helper != null ? Helper.Id : 0));
		}

		// ------------------------------ protected methods
		protected override AppWebApi CreateApi(string appId, string region) {
			if (PartnerId != 0) {
				return new CoJoinRandomRankingRoom(appId, region, QuestId, DeckIndex, DiceId, Items, Helper, NpcIdList, DoublesFilterLevel, DoublesFilterMargin);
			}
			return new CoJoinRandomRankingRoom(appId, region, QuestId, DeckIndex, DiceId, Items, Helper, NpcIdList, NoFilterLevel, NoFilterMargin);
		}
	}
}
