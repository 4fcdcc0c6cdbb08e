/*
 * Stores quest groups, quests, rewards, enemy NPCs, enemy decks and NPC id lists in sorted maps
 * keyed by id, and keeps a map from quest label to id. The Register methods load each table and
 * resolve string fields into enums. RegisterNpcs copies names and avatars from
 * ResourceManager.NpcDatabase, so that database must be loaded first. UpdateText then fills group
 * titles, quest titles and quest content, putting landmark card names and the win count into the
 * content. Lookups return null, or 0 for a label, on a miss.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Machikoro
{
/// <summary>
/// クエストデータベース.
/// </summary>
public class QuestDatabase
{
	/// <summary>
	/// インスタンス生成.
	/// </summary>
	public QuestDatabase()
	{
		// SortedList keeps keys in ascending order, so UpdateText walks groups and quests by id.
		this.QuestGroupMap = new SortedList<int, QuestGroupData>();
		this.QuestMap = new SortedList<int, QuestData>();
		this.QuestRewardMap = new SortedList<long, QuestRewardData>();
		this.QuestNpcMap = new SortedList<int, QuestNpc>();
		this.QuestDeckMap = new SortedList<int, DeckData>();
		this.QuestNpcIdListMap = new SortedList<int, QuestNpcIdList>();

		// Only non-obsolete quests get a label entry, matching what QuestMap holds.
		this.QuestLabelMap = new Dictionary<string, int>();
	}

    /// <summary>
    /// クエストグループのデータメンバ。
    /// </summary>
    public SortedList<int, QuestGroupData> QuestGroupMap { get; private set; }
        
    /// <summary>
    /// クエストプレイデータのデータメンバ。
    /// </summary>
    public SortedList<int, QuestData> QuestMap { get; private set; }

    /// <summary>
    /// クエスト報酬のデータメンバ。
    /// </summary>
    public SortedList<long, QuestRewardData> QuestRewardMap { get; private set; }

    /// <summary>
    /// 敵キャラデータ。
    /// </summary>
    public SortedList<int, QuestNpc> QuestNpcMap { get; private set; }
    
    /// <summary>
    /// 敵デッキテーブル。
    /// </summary>
    public SortedList<int, DeckData> QuestDeckMap { get; private set; }

    /// <summary>
    /// 登場するNPCのIDリストテーブル。
    /// </summary>
    public SortedList<int, QuestNpcIdList> QuestNpcIdListMap { get; private set; }

	/// <summary>
	/// クエストラベル － IDのマップ。
	/// </summary>
	public Dictionary<string, int> QuestLabelMap { get; private set; }

	/// <summary>
	/// クエストグループ情報の取得.
	/// </summary>
	public QuestGroupData TryGetQuestGroup(int questGroupId)
    {
		QuestGroupData data = null;
		// On a miss TryGetValue leaves data null, so null is the miss signal.
		if (this.QuestGroupMap.TryGetValue(questGroupId, out data) == false)
		{
			// 取得に失敗...
		}
		return data;
	}

	/// <summary>
	/// クエストラベルからクエストIDを得ます.
	/// </summary>
	public int TryGetQuestId(string questLabel)
    {
		// A missing label returns 0, so a quest whose id is 0 cannot be told apart from a miss.
		int questId = 0;
		if (this.QuestLabelMap.TryGetValue(questLabel, out questId) == false)
		{
			// 取得に失敗...
		}
		return questId;
	}

	/// <summary>
	/// クエスト情報の取得.
	/// </summary>
	public QuestData TryGetQuest(int questId)
    {
        QuestData data = null;
        if (this.QuestMap.TryGetValue(questId, out data) == false)
		{
			// 取得に失敗...
		}
        return data;
    }

	/// <summary>
	/// クエストグループ情報の取得.
	/// </summary>
	public QuestGroupData GetQuestGroup(int questGroupId)
	{
		// The Get forms return exactly what the Try forms return, including null or 0.
		QuestGroupData data = this.TryGetQuestGroup(questGroupId);
		if (data == null)
		{
			// 取得に失敗...
		}
		return data;
	}
	/// <summary>
	/// クエストラベルからクエストIDの取得.
	/// </summary>
	public int GetQuestId(string questLabel)
	{
		int questId = this.TryGetQuestId(questLabel);
		if (questId == 0)
		{
			// 取得に失敗...
		}
		return questId;
	}

	/// <summary>
	/// クエスト情報の取得.
	/// </summary>
	public QuestData GetQuest(int questId)
    {
        QuestData data = this.TryGetQuest(questId);
        if (data == null)
		{
			// 取得に失敗...
		}
        return data;
    }

    /// <summary>
    /// クエストドロップデータを取得.
    /// </summary>
    public QuestRewardData GetQuestReward(long rewardId)
    {
        // Reward ids are long keys, unlike the int keys of the other tables.
        QuestRewardData data = null;
        if (this.QuestRewardMap.TryGetValue(rewardId, out data) == false)
        {
        }
        return data;
    }

    /// <summary>
    /// クエスト敵パラメータデータを取得.
    /// </summary>
    public QuestNpc GetQuestNpc(int npcId)
    {
        QuestNpc data = null;
        if (this.QuestNpcMap.TryGetValue(npcId, out data) == false)
        {
        }
        return data;
    }

    /// <summary>
    /// 登場敵IDリストを取得.
    /// </summary>
    public QuestNpcIdList GetNpcIdList(int listId)
    {
        QuestNpcIdList data = null;
        if (this.QuestNpcIdListMap.TryGetValue(listId, out data) == false)
        {
        }
        return data;
    }

    /// <summary>
    /// クエストグループのセットアップ。
    /// </summary>
    public bool RegisterQuestGroups(QuestGroupData[] list)
	{
		for (var i = 0; i < list.Length; i++)
		{
			var data = list[i];
			{
				// Repeated group ids are skipped, so the first row wins and nothing throws, unlike
				// the other Register methods.
				if (this.QuestGroupMap.ContainsKey(data.Id) == false)
				{
					this.QuestGroupMap.Add(data.Id, data);
				}
				else
				{
					// データが重複しています。
				}
			}
		}
		return true;
    }

    /// <summary>
    /// クエストプレイデータのセットアップ。
    /// </summary>
    public bool RegisterQuests(QuestData[] list)
    {
        for (var i = 0; i < list.Length; i++)
        {
            var data = list[i];
			{
				// An empty unlock label leaves UnlockCheckScript at its default value.
				if (string.IsNullOrEmpty(data.UnlockCheckScriptLabel) == false)
				{
					data.UnlockCheckScript = data.UnlockCheckScriptLabel.ToEnum<QuestUnlockScript>();
				}
				if (string.IsNullOrEmpty(data.Cost.type) == false)
				{
					data.CostType = data.Cost.type.ToEnum<ItemType>();
				}
				// LeaderCost may be absent and is then skipped. Cost is read directly.
				if (data.LeaderCost != null && string.IsNullOrEmpty(data.LeaderCost.type) == false)
				{
					data.LeaderCostType = data.LeaderCost.type.ToEnum<ItemType>();
				}
				// Obsolete quests still get their enums resolved but are never stored. A repeated
				// Id or Label throws, and a repeated label throws after QuestMap has already taken
				// that quest.
				if (data.IsObsolete == false)
				{
					this.QuestMap.Add(data.Id, data);
					this.QuestLabelMap.Add(data.Label, data.Id);
				}
			}
        }

        return true;
    }

    /// <summary>
    /// クエストドロップデータのセットアップ。
    /// </summary>
    public bool RegisterQuestRewards(QuestRewardData[] list)
    {
        for (var i = 0; i < list.Length; i++)
        {
            var data = list[i];
			{
				// Rewards, enemies, decks and id lists all throw on a repeated id.
				this.QuestRewardMap.Add(data.Id, data);
			}
        }

        return true;
    }

    /// <summary>
    /// クエスト敵パラメータデータのセットアップ。
    /// </summary>
    public bool RegisterNpcs(QuestNpc[] list)
    {
        for (var i = 0; i < list.Length; i++)
        {
            var data = list[i];
			{
				// When NpcDatabase has no entry, AvatarId and Name keep their loaded values.
				NpcData npc_data = ResourceManager.NpcDatabase.GetData(data.NpcId);
				if (npc_data != null)
				{
					data.AvatarId = npc_data.AvatarId;
					data.Name = npc_data.Name;
				}

				this.QuestNpcMap.Add(data.Id, data);
			}
        }

        return true;
    }

    /// <summary>
    /// 敵側のデッキテーブル登録。
    /// </summary>
    public bool RegisterDecks(DeckData[] list)
    {
        for (var i = 0; i < list.Length; i++)
        {
            var data = list[i];
            // Only the deck table tolerates null entries, which are skipped.
            if (data == null)
            {
                continue;
            }
			{
				this.QuestDeckMap.Add(data.Id, data);
			}
		}

        return true;
    }

    /// <summary>
    /// 登場するNPCのIDリストテーブル登録。
    /// </summary>
    public bool RegisterNpcIdLists(QuestNpcIdList[] list)
    {
        for (var i = 0; i < list.Length; i++)
        {
            var data = list[i];
			{
				this.QuestNpcIdListMap.Add(data.Id, data);
			}
        }

        return true;
    }

	/// <summary>
	/// クエスト情報のテキストを反映させます
	/// </summary>
	public void UpdateText()
	{
		// クエストグループテキストの取得
		var quest_groupp_ttd = ResourceManager.GetTextTable(ResourceManager.ETextTable.QuestGroupTitle);
		
		// タイトルテキストの取得
		var title_ttd = ResourceManager.GetTextTable(ResourceManager.ETextTable.QuestTitle);
		
		// コンテンツテキストの取得
		var content_ttd = ResourceManager.GetTextTable(ResourceManager.ETextTable.QuestContent);
		
		// カード名テキストの取得
		var card_ttd = ResourceManager.GetTextTable(ResourceManager.ETextTable.CardName);
		
		#region クエストグループ
		//クエストグループ
		{
			// SortedList.Values is an IList in key order, so it can be indexed directly.
			IList<QuestGroupData> dataList = this.QuestGroupMap.Values;
			TextTable ttd = quest_groupp_ttd;
			
			for(int i = 0; i < dataList.Count; i++)
			{
				QuestGroupData data = dataList[i];
		
				string title = ttd.GetText(data.Id.ToString());
				data.Title = title;
			}
		}
		#endregion
		#region クエスト
		// クエスト
		{
			IList<QuestData> dataList = this.QuestMap.Values;
			TextTable ttd = title_ttd;
			
			for(int i = 0; i < dataList.Count; i++)
			{
				QuestData data = dataList[i];
		
				string title = ttd.GetText(data.Id.ToString());
				data.Title = title;
			}
		}
		#endregion
		#region クエストコンテンツ
		//クエストコンテンツ
		{
			IList<QuestData> dataList = this.QuestMap.Values;
			TextTable ttd = content_ttd;
			
			for(int i = 0; i < dataList.Count; i++)
			{
				QuestData data = dataList[i];
		
				string content = ttd.GetText(data.Id.ToString());
				
				// Slots 0 to 4 give five landmark card ids, whose names fill the placeholders
				// <b_name_1> to <b_name_5>.
				int landmark_card_id1 = data.GetLandmarkCardId(0);
				int landmark_card_id2 = data.GetLandmarkCardId(1);
				int landmark_card_id3 = data.GetLandmarkCardId(2);
				int landmark_card_id4 = data.GetLandmarkCardId(3);
				int landmark_card_id5 = data.GetLandmarkCardId(4);
				
				string card_name1 = card_ttd.GetText(landmark_card_id1.ToString());
				string card_name2 = card_ttd.GetText(landmark_card_id2.ToString());
				string card_name3 = card_ttd.GetText(landmark_card_id3.ToString());
				string card_name4 = card_ttd.GetText(landmark_card_id4.ToString());
				string card_name5 = card_ttd.GetText(landmark_card_id5.ToString());
				
				string landmarks_to_win = data.LandmarksToWin.ToString();
				
				content = content.Replace("<b_name_1>", card_name1);
				content = content.Replace("<b_name_2>", card_name2);
				content = content.Replace("<b_name_3>", card_name3);
				content = content.Replace("<b_name_4>", card_name4);
				content = content.Replace("<b_name_5>", card_name5);
				// For example, if LandmarksToWin is 4, "Build <victory_num>" becomes "Build 4".
				// Placeholders absent from the text are left alone.
				content = content.Replace("<victory_num>", landmarks_to_win);
				data.Content = content;
			}
		}
		#endregion
	}

}
}
