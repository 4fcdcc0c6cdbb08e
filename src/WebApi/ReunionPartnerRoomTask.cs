/*
 * Holds everything needed to rejoin a partner's room and start the battle. CreateApi forwards all
 * of it to CoReunionPartnerRoom. TaskCoroutine hands RunAndStartBattle a factory for the
 * BattleMultiStart call. The same dice, items and helper reach both the room API and the battle
 * start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Machikoro;

namespace WebApi {
	/// <summary>
	/// 再会ラリー: パートナーのルームキーでパートナーと同じルームに入る。
	/// 席が決まったらランキング戦と同じくバトルの設定を同期してサーバーでバトルを始める
	/// </summary>
	public class ReunionPartnerRoomTask : PhotonRoomTask {
		// ------------------------------ construction
		public ReunionPartnerRoomTask(int questId, int deckIndex, int diceId, List<int> items, PlayerListItemViewModel helper, ulong partnerId, ulong roomKey) {
			QuestId = questId;
			DeckIndex = deckIndex;
			DiceId = diceId;
			Items = items;
			Helper = helper;
			PartnerId = partnerId;
			RoomKey = roomKey;
		}

		// ------------------------------ user members
		public int QuestId { get; private set; }
		public int DeckIndex { get; private set; }
		public int DiceId { get; private set; }
		public List<int> Items { get; private set; }
		public PlayerListItemViewModel Helper { get; private set; }
		public ulong PartnerId { get; private set; }
		public ulong RoomKey { get; private set; }

		public override IEnumerator TaskCoroutine() {
			// The factory reads the PhotonManager client when it is invoked. Without a helper it
			// sends a helper id of 0, for example Helper null gives BattleMultiStart(client,
			// DiceId, Items, 0).
			return RunAndStartBattle(() => new BattleMultiStart(EngineSingleton<PhotonManager>.Instance.Client, DiceId, Items, Helper != null ? Helper.Id : 0));
		}

		// ------------------------------ protected methods
		protected override AppWebApi CreateApi(string appId, string region) {
			// Helper is passed as the view model itself, null included, not as its id as in
			// BattleMultiStart.
			return new CoReunionPartnerRoom(appId, region, QuestId, DeckIndex, DiceId, Items, Helper, PartnerId, RoomKey);
		}
	}
}
