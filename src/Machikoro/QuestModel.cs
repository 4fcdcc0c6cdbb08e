/*
 * Maps quest-related enums and ints to text-table strings and group predicates. QuestTextManager
 * keeps two key tables indexed by numeric value. It looks the keys up in
 * ResourceManager.CommonTextTable and returns String.Empty when the index is out of range or the
 * slot is null. QuestTypeUtil classifies QuestGroup values for online, ranking, event, status and
 * mode-selection screens. It also turns raw quest group ids into QuestGroup values by rounding
 * down to a multiple of 1000, which QuestData.QuestGroup relies on.
 */
using System;
using Machikoro.Model;

namespace Machikoro
{
    /// <summary>
    /// クエストのスクリプトなどで使う各種文字列
    /// </summary>
    public static class QuestTextManager
    {
        /// <summary>
        /// Indexed directly by the difficulty int, so position 0 is the first key;
        /// GetBattleDifficlutyText rejects indexes outside 0..5.
        /// </summary>
        public static readonly string[] TextKeyName_Difficluty = new string[]
        {
            "QuestChangeLevelButtonNormal",
            "QuestChangeLevelButtonHard",
            "QuestChangeLevelButtonSuper",
            "QuestChangeLevelButtonUltra",
            "QuestChangeLevelButtonUltimate",
            "QuestChangeLevelButtonChaos",
        };
        /// <summary>
        /// Indexed by the BattleMode value cast to int; a null slot means that mode has no title.
        /// Positions must line up with enum values, so inserting an entry shifts every mode after
        /// it.
        /// </summary>
        public static readonly string[] TextKeyName_BattleModeTitle = new string[]
        {
            null,
            null,
            "MissionPlayerCount1on1",
            "MissionPlayerCount3",
            "MissionPlayerCount4",
            null,
            null,
            null,
            "MissionPlayerCount2on2",
            null,
            "MissionPlayerRaid2Battle",
            "MissionPlayerRaid3Battle",
        };

        public static string GetBattleModeText(BattleMode match)
        {
            // A mode whose value is at or past the table length (12 or more) is replaced by
            // BattleMode.None before indexing, so None's value must fall inside the table.
            int index = (int)((int)match < TextKeyName_BattleModeTitle.Length ? match : BattleMode.None);
            var key = TextKeyName_BattleModeTitle[index];
            return key != null ? ResourceManager.CommonTextTable.GetText(key) : String.Empty;
        }

        public static string GetBattleDifficlutyText(int difficulty)
        {
            // For example, difficulty 6 or -1 returns String.Empty, while 0 through 5 pick a key.
            if (difficulty < 0 || TextKeyName_Difficluty.Length <= difficulty)
            {
                return String.Empty;
            }
            var key = TextKeyName_Difficluty[difficulty];
            return key != null ? ResourceManager.CommonTextTable.GetText(key) : String.Empty;
        }
    }

    /// <summary>
    /// Quest関連のタイプ用に拡張メソッドを提供するクラス
    /// QuestGroupを中心にExtentionを提供
    /// </summary>
    public static class QuestTypeUtil
    {
        /// <summary>
        /// フレンドバトルかどうか
        /// </summary>
        public static bool IsFriendBattle(this QuestGroup questGroup)
        {
            return questGroup == QuestGroup.Friend;
        }

        /// <summary>
        /// オンライン対戦モードかどうか
        /// </summary>
        public static bool IsOnlineMode(this QuestGroup questGroup)
        {
            // These four groups count as online; Ghost and all other groups return false.
            switch (questGroup)
            {
                case QuestGroup.Friend:
                case QuestGroup.Ranking:
                case QuestGroup.EventRanking:
                case QuestGroup.RaidQuest:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// ランキングバトルかどうか
        /// </summary>
        public static bool IsRankingBattle(this QuestGroup questGroup)
        {
            switch (questGroup)
            {
                case QuestGroup.Ranking:
                case QuestGroup.EventRanking:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// イベントクエストかどうか
        /// </summary>
        public static bool IsEventQuest(this QuestGroup questGroup)
        {
            switch (questGroup)
            {
                case QuestGroup.EventQuest:
                case QuestGroup.RaidQuest:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// クエストの達成状態が表示されるかどうか
        /// </summary>
        public static bool ShowsQuestStatus(this QuestGroup questGroup)
        {
            return questGroup == QuestGroup.Tutorial || questGroup == QuestGroup.Quest;
        }

        /// <summary>
        /// プレイヤー人数選択が表示されるモードかどうか
        /// </summary>
        public static bool IsSelectableBattleMode(this QuestGroup questGroup)
        {
            switch (questGroup)
            {
                case QuestGroup.Friend:
                case QuestGroup.Ghost:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// QuestGroupIdをQuestGroupに変換
        /// </summary>
        /// <remarks>
        /// None と Tutorial 以外は1000単位に丸めてグループとします
        /// </remarks>
        public static QuestGroup GroupIdToQuestGroup(int groupId)
        {
            // None and Tutorial keep their exact value. Every other id drops its last three digits
            // through integer division, for example 2015 → 2000. The cast does not check that the
            // result is a defined QuestGroup member.
            switch ((QuestGroup)groupId)
            {
                case QuestGroup.None:
                case QuestGroup.Tutorial:
                    return (QuestGroup)groupId;
                default:
                    return (QuestGroup)(groupId / 1000 * 1000);
            }
        }

        /// <summary>
        /// テスト用の数字かどうか
        /// </summary>
        public static bool IsTestQuestGroup(int groupId)
        {
            // Any id of zero or below counts as a test group.
            return (groupId <= 0);
        }
    }
}
