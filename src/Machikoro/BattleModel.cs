/*
 * Quest master data and the helpers around it. Extension methods turn QuestCategory,
 * QuestUnlockScript and QuestBgmType values into flags, text-table strings and Sound.BgmId values.
 * The serializable classes hold quests, groups, landmarks, NPCs, rewards and NPC decks. QuestData
 * ties them together through its Landmarks, NpcList and Reward fields. It also derives two values
 * on every read instead of storing them: PlayerCount from BattleMode via BattleUtils, and
 * QuestGroup from QuestGroupId via QuestTypeUtil.GroupIdToQuestGroup. Lookups that find nothing
 * return a neutral value (String.Empty, BgmId.None or card id 0) rather than throwing.
 */
using System;
using UnityEngine;
using Machikoro.Battle;
using Machikoro.Model;

namespace Machikoro
{
    //---------------------------- バトル --------------------------

    /// <summary>
    /// クエストカテゴリ拡張メソッド
    /// </summary>
    /// <remarks>
    /// グループ情報はQuestTypeUtilを見ること．
    /// </remarks>
    public static class QuestCategoryExtension
    {
        /// <summary>
        /// フレンドバトルのグループのみ
        /// </summary>
        public static bool IsFriendBattle(this QuestCategory type)
        {
            // True for Friend alone; the QuestGroup overload in QuestTypeUtil tests the rounded
            // group instead of the category.
            return type == QuestCategory.Friend;
        }

        /// <summary>
        /// レイドバトルのグループのみ
        /// </summary>
        public static bool IsRaidBattle(this QuestCategory type)
        {
            // True for Raid alone; every other category returns false.
            return type == QuestCategory.Raid; 
        }

        /// <summary>
        /// クエストカテゴリをテキスト化するメソッド
        /// </summary>
        public static string GetText(this QuestCategory category)
        {
            // Only four categories have a text key; Raid and any other value fall to the default
            // and yield String.Empty, so the caller gets a blank label rather than an exception.
            switch (category)
            {
                case QuestCategory.Ranking:
                    return ResourceManager.CommonTextTable.GetText(@"QuestCategoryRanking");
                case QuestCategory.Quest:
                    return ResourceManager.CommonTextTable.GetText(@"QuestCategoryQuest");
                case QuestCategory.Event:
                    return ResourceManager.CommonTextTable.GetText(@"QuestCategoryEvent");
                case QuestCategory.Friend:
                    return ResourceManager.CommonTextTable.GetText(@"QuestCategoryFriend");
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// 曜日指定イベントかどうか
        /// </summary>
        public static bool IsDayOfTheWeekEvent(this QuestUnlockScript script)
        {
            // The five weekday values and Weekend return true; every other unlock script returns
            // false.
            switch (script)
            {
                case QuestUnlockScript.Monday:
                case QuestUnlockScript.Tuesday:
                case QuestUnlockScript.Wednesday:
                case QuestUnlockScript.Thursday:
                case QuestUnlockScript.Friday:
                case QuestUnlockScript.Weekend:
                    return true;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// QuestBgmTypeを使ったヘルパークラス
    /// 
    /// </summary>
    /// <remarks>
    /// enumには直接Sound.BgmId.BGM_xxのように
    /// ソースコード上に埋め込まないで，enumのextensionで，QuestBgmType->BgmIdを変換
    /// させるようにしています． なので，QuestBgmTypeが増えた場合は， 
    /// この本extensionを修正する必要がでてきます
    /// </remarks>
    /// 
    public static class QuestBgmUtils
    {
        // enumのextension
        public static Sound.BgmId GetBgmId(this QuestBgmType bgmType)
        {
            // There is no default branch, so any QuestBgmType without a case here leaves the
            // switch and reaches the None return below; a new QuestBgmType needs its own case or
            // it plays no mapped BGM.
            switch (bgmType)
            {
                case QuestBgmType.Normal:
                    return Sound.BgmId.BGM_03;

                case QuestBgmType.Quest:
                    return Sound.BgmId.BGM_07;

                case QuestBgmType.QuestBoss:
                    return Sound.BgmId.BGM_08;
            }

            // Reached by every QuestBgmType not listed above.
            return Sound.BgmId.None;
        }
    }

    /// <summary>
    /// クエストグループデータ
    /// </summary>
    [Serializable]
    public class QuestGroupData
    {
        public int Id;
        public string Label;
        public int CategoryId;
        public string AssetName;
        public string Title;
    }

    /// <summary>
    /// クエストデータ
    /// </summary>
    [Serializable]
    public class QuestData
    {
        public int Id;
        public QuestCategory QuestCategory;
        public int QuestGroupId;
        public int LocalId;
        public string Label;
        public string Title;
        public string Content;
        public int[] UnlockCheckQuestId;
        public QuestUnlockScript UnlockCheckScript;
        public string UnlockCheckScriptLabel;
        public bool IsObsolete;
        public string MapType;
        public string MapBlockType;
        public MapTime MapTime;
        public QuestBgmType BgmType;
        public ItemModel Cost;
        public ItemType CostType;
        public int Difficulty;
        public ItemModel LeaderCost;
        public ItemType LeaderCostType;

        public int TimerType;

        public int MapRow; //マップの高さ
        public int MapWidth; //マップの横幅
        public int Round;

        /// <summary>
        /// Stored apart from the Landmarks array, so it need not equal NumLandmarks.
        /// </summary>
        public int LandmarksToWin;
        public QuestLandMarkData[] Landmarks;
        /// <summary>
        /// Starts as an empty array, so code that loops over it sees zero entries instead of null
        /// when no NPC data is assigned.
        /// </summary>
        public QuestNpcData[] NpcList = new QuestNpcData[0];

        public BattleType BattleType;
        public BattleMode BattleMode;

        public int FirstPlayerIndex;

        public int PlayerNpcId; // player用のNPC
        public int NpcListId; // NPCデータのリスト

        /// <summary>
        /// プレイヤー枚数上書き
        /// </summary>
        public int OverwrittenInitialCardCount = -1;

        /// <summary>
        /// チャレンジ
        /// </summary>
        public int[] Challenge = new int[] { };

        public QuestRewardInfo Reward;

        public HelperCardUseType HelperUseType;

        /// <summary>
        /// チュートリアルの時に指定するID
        /// </summary>
        public int TutorialId;

        public string StartTalkLabel;
        public string WinTalkLabel;
        public string WinResultTalkLabel;
        public string LoseTalkLabel;

        public int[] QuestPointList;


        /// <summary>
        /// Recomputed from BattleMode on each read, so changing BattleMode changes the count at
        /// once.
        /// </summary>
        public int PlayerCount { get { return BattleUtils.GetPlayerCount(BattleMode); } }

        /// <summary>
        /// クエストグループ
        /// </summary>
        public QuestGroup QuestGroup { get { return QuestTypeUtil.GroupIdToQuestGroup(this.QuestGroupId); } }

        /// <summary>
        /// ランドマークの数
        /// </summary>
        public int NumLandmarks { get { return Landmarks != null ? Landmarks.Length : 0; } }

        /// <summary>
        /// ランドマークIndex取得
        /// </summary>
        public int GetLandmarkCardId(int index)
        {
            // A null array or an index outside 0..Length-1 yields 0 rather than throwing. With
            // three landmarks, index 3 or -1 returns 0, which callers cannot tell apart from a
            // real card id of 0.
            return (Landmarks != null && 0 <= index && index < Landmarks.Length) ? Landmarks[index].Id : 0;
        }

        public long[] GetRewardList()
        {
            // Returns the Reward.Rank array reference itself, so writes to the result change this
            // quest's reward data.
            return this.Reward.Rank;
        }
    }

    /// <summary>
    /// クエストランドマークデータ
    /// </summary>
    [Serializable]
    public class QuestLandMarkData
    {
        public int Id;
        public bool IsConstructed;

        /// <summary>
        /// 建て替え値
        /// </summary>
        public int OverwrittenPrice;
    }

    /// <summary>
    /// クエストNPCリスト
    /// </summary>
    [Serializable]
    public class QuestNpcIdList
    {
        public QuestNpcData[] NpcData;
        public int Id;
    }

    /// <summary>
    /// クエストNPCデータ
    /// </summary>
    [Serializable]
    public class QuestNpcData
    {
        public int Id;

        /// <summary>
        /// プレイヤー枚数上書き
        /// </summary>
        public int OverwrittenInitialCardCount = -1;
    } 

    /// <summary>
    /// クエスト報酬
    /// </summary>
    [Serializable]
    public class QuestRewardInfo
    {
        /// <summary>
        /// 初回報酬アイテム
        /// </summary>
        public ItemModelEx[] FirstTime;
        /// <summary>
        /// 初回報酬しかない場合true
        /// </summary>
        public bool IsFirstTimeOnly;
        /// <summary>
        /// 順位報酬
        /// </summary>
        public long[] Rank;
    }

    /// <summary>
    /// Rewardデータ
    /// </summary>
    [Serializable]
    public class RewardData
    {
        public int CardId;
        public int Gold;
        public int Diamond;
        public int Ticket;
        public int Title;
    }

    /// <summary>
    /// クエストリワードデータ
    /// </summary>
    [Serializable]
    public class QuestRewardData
    {
        public long Id;
        public string Label;
        public int Exp;
        public int Gold;
        public int RankingPoint;
        public ItemModelEx[] DropList;
    }


    /// <summary>
    /// クエストNPCデータ
    /// </summary>
    [Serializable]
    public class QuestNpc
    {
        public int Id;
        public string Label;
        public int NpcId;
        public int AvatarId;
        public string Name;
        public int DiceId;
        public int Level;
        public int InitialIncome;
        public int TurnIncome;
        public int DiceControlRateScalePermil;
        public int DeckId;
        public int AiId;
    }

    /// <summary>
    /// NPCのデッキデータ
    /// </summary>
    [Serializable]
    public class DeckData
    {
        public int Id;
        public string Label;
        public DeckModeData[] Difficulty;
    }

    /// <summary>
    /// NPCのデッキの難易度ごとのデータ
    /// </summary>
    [Serializable]
    public class DeckModeData
    {
        /// <summary>
        /// The card list for one DeckModeData entry; DeckData holds these in its array named
        /// Difficulty.
        /// </summary>
        public BattleCardInfo[] Cards;
    }
}
