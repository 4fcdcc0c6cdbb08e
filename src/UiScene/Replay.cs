/*
 * Converts one replay info model into display fields for the profile's replay list. The title is
 * formatted from the quest category, a battle mode text that is filled only for multiplayer
 * battles, and the quest title. The start time is turned into a date string. Members are sorted by
 * rank and the first four go into fixed name and rank slots; any slot without a member keeps null
 * and 0.
 */
using System;
using System.Collections.Generic;

namespace UiScene
{
	public class Replay
	{
		// 固有ID
		public ulong uniqueId;

		// 戦闘ID
		public ulong battleId;

		// 挑戦日時
		public string date;

		// モード名
		public string titleName;

		// ファボ済み
		public bool isFavorite;

		// プレイヤー名1
		public string playerName1;
		// プレイヤー名2
		public string playerName2;
		// プレイヤー名3
		public string playerName3;
		// プレイヤー名4
		public string playerName4;

		// 順位1
		public int rank1;
		// 順位2
		public int rank2;
		// 順位3
		public int rank3;
		// 順位4
		public int rank4;

		public Replay(Machikoro.BattleReplayInfoViewModel model)
		{
			uniqueId = model.Id;
			battleId = model.BattleId;

			var data = ResourceManager.QuestDatabase.GetQuest(model.QuestId);
			var questCategory = Machikoro.QuestCategoryExtension.GetText(data.QuestCategory);
			var battleMode = string.Empty;
			// Non-multiplayer replays pass an empty mode string into the title format.
			if (model.BattleType == Machikoro.BattleType.Multi)
			{
			    battleMode = Machikoro.QuestTextManager.GetBattleModeText(data.BattleMode);
            }
			var quest = data.Title;
			titleName = ResourceManager.CommonTextTable.GetFormatText("ProfileReplayTitle", questCategory, battleMode,quest);

			long unixStartAt = Machikoro.MachikoroClient.IsoTimeToUnixTime(model.StartAt);
			date = Machikoro.MachikoroClient.GetTimeLongString(unixStartAt);

			isFavorite = model.IsProtected;

			var list = new List<rankData>();
			for (int i = 0; i < model.MemberNames.Length; i++)
            {
				var rankdata = new rankData();
				rankdata.name = model.MemberNames[i];
				rankdata.rank = model.MemberRanks[i];
				list.Add(rankdata);
			}
			// Sorts in ascending order of rank, so members with ranks 3, 1, 2 fill slots 1 to 3 in
			// the order of ranks 1, 2, 3.
			list.Sort((a, b) => { return a.rank - b.rank; });

			if (list.Count > 0)
			{
				playerName1 = list[0].name;
			    rank1 = list[0].rank;
			}
			if (list.Count > 1)
			{
				playerName2 = list[1].name;
				rank2 = list[1].rank;
			}
			if (list.Count > 2)
			{
				playerName3 = list[2].name;
				rank3 = list[2].rank;
			}
			if (list.Count > 3)
			{
				playerName4 = list[3].name;
				rank4 = list[3].rank;
			}
		}
		struct rankData
         {
			public int rank;
			public string name;
         }
	}
}
