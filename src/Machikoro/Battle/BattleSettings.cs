/*
 * Serializable data objects describing a battle: its settings, players, cards, timers and rewards,
 * plus the bundles used for replay and resume. Fields are plain data read from or written to JSON
 * through LitJson. Properties marked JsonIgnore are computed on read from other fields and are
 * kept out of the serialized output. BattleSettings ties the pieces together through
 * PlayerSettings, TimerSettings and Landmarks. Its derived player counts depend on BattleMode
 * through BattleUtils.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using LitJson;

namespace Machikoro.Battle
{
    [System.Serializable]
    public class BattleReplay
    {
        public ulong PlayerId;
        public BattleSettings Settings;
        /// <summary>
        /// A replay keeps its commands as plain ints, whereas BattleResume keeps BattleCommand
        /// objects alongside a full BattleModel.
        /// </summary>
        public int[] Commands;	
        public BattleMessage LastMessage;
    }

    [System.Serializable]
    public class BattleResume
    {
        public BattleSettings Settings;
        public BattleCommand[] Commands;
        public BattleModel Model;
    }

    [System.Serializable]
    public class BattleReward
    {
        public int FirstTimeCardId;
        public int Exp;
        public int Gold;
        public int RankingPoint;
        public int[] Cards;
    }

    [System.Serializable]
    public class BattleTimerSettings
    {
        /// <summary>
        /// Field initializers give these defaults whenever the object is created without other
        /// values.
        /// </summary>
        public bool IsTimeLimitEnabled = true;
        public float ActionTimeLimit = 8f;
        public float RollDiceLimit = 20f;
        public float BuyCardTimeLimit = 20f;
    }

    [System.Serializable]
    public class BattlePlayerSettings
    {
        public ulong PlayerId; // ユーザー識別ID.
        public int NpcId;
        public ulong DeckId; // デッキ識別ID.
        public int PhotonId;

        public int ClientIndex; // 通信接続番号.
        public int PlayerIndex; // 表示時の順番.

        public int AiId;        // 遊び方ガイド用のので使用する.

        public string DisplayName;
        public int AvatarImageId;
        public int PlayerTitleId;
        public int DiceId;

        public int RankingPoint;

        public int Level;

        public int InitialIncome;
        public int TurnIncome;

        public int DiceControlRateScalePermil;

        /// <summary>
        /// Defaults to -1 when the data does not supply a value.
        /// </summary>
        public int OverwrittenInitialCardCount = -1;

        public List<BattleCardInfo> Cards;

        public List<int> BattleItemIds;

        public BattleHelperPlayerInfo HelperPlayerInfo;
        public BattleCardInfo HelperCard;

        public List<BattleCardInfo> TeamCards;
        

        /// <summary>
        /// Any positive NpcId marks an NPC; zero or a negative value does not.
        /// </summary>
        [JsonIgnore]
        public bool IsNpc { get { return this.NpcId>0; } }
    }

    [System.Serializable]
    public class BattleCardInfo
    {
        public bool Actv;

        public ulong UId;
        public int Id;
        /// <summary>
        /// Level defaults to 1 rather than 0 when it is not supplied.
        /// </summary>
        public int Lv = 1;
        public int OwPrc;
        public int OwMCTrgId;

        /// <summary>
        /// Falls back to an empty name when the card database or the card entry is missing, so the
        /// result can be just ", Lv=1".
        /// </summary>
        public override string ToString()
        {
            CardDatabase cardDB = ResourceManager.CardDatabase;
            CardData data = (cardDB != null)? cardDB.GetCardData(this.Id) : null;
            string name = (data != null)? data.Name : string.Empty;
            return name + ", Lv=" + this.Lv;
        }
    }

    [System.Serializable]
    public class BattleHelperPlayerInfo
    {
        public ulong Id;
        public string Name;
        public int AvatarId;
        public int FriendState;
        public int FriendPoint;
    }

    [System.Serializable]
    public class BattleSettings
    {
        public ulong RandomSeed;

        public string RoomName;
        public string AppId;
        public string Region;

        public int Version;
        public string[] EffectOrder;

        public int MaxInitialCardNum;
        public int InitialDrawCount;
        public int MaxHandCardNum; 
        public int MaxHandCardNumInTurn;

        // レートコントローラ
        public int DiceControlFailRatePermil;
        public int DiceControlRatePermil;

        public int[] TwoDiceControlRatePermilList;

        //カード牧場のカードID
        public int[] RentalCards;

        // 援軍係数
        public int HelperCardDrawRoundCoeffPermil;
        public int HelperCardDrawFriendPointCoeffPermil;
        public int HelperCardDrawFriendEffectPermil;

        public int[] ComboBonusPecentTable;

        public bool IsOnlineMode;
        public bool IsRankingBattle;

        public int QuestId;

        public BattleTimerSettings TimerSettings;

        public int MapWidth;
        public int MapRow;
        public int Round;
        public int LandmarksToWin;

        public List<BattleCardInfo> Landmarks;

        public MapTime MapTime;

        public int TutorialId;

        public BattleType BattleType;

        public BattleMode BattleMode;

        public int StartPlayerIndex;
        
        public BattlePlayerSettings[] PlayerSettings;

        public bool ControlsWin;

        public bool IsMagicCardDisabled;
        public bool IsCardBuyOutDisabled;
        public bool IsNpcChatDisabled;
        public bool IsAnyButtonDisabledForTutorial;
        public bool IsCardSwapDisabled;

        public bool ShowDiceHelp;

        [JsonIgnore]
        public bool IsTeamMode { get { return BattleUtils.IsTeamBattle(this.BattleMode); } }

        [JsonIgnore]
        public bool IsRaidMode { get { return BattleUtils.IsRaidBattle(this.BattleMode); } }

        [JsonIgnore]
        public int PlayerNum
        {
            get 
            {
                // A null PlayerSettings array counts as zero players.
                return (PlayerSettings != null) ? PlayerSettings.Length : 0;
            }
        }

        [JsonIgnore]
        public int TeamOnePlayerNum
        {
            get
            {
                // Raid mode is checked first, so a mode that is both raid and team uses the raid
                // rule; with 4 players, team one has 3.
                if (this.IsRaidMode)
                {
                    return this.PlayerSettings.Length - 1;
                }
                else if (this.IsTeamMode)
                {
                    // Team one gets every player not on team two, e.g. 4 players with 2 on team
                    // two leaves 2.
                    return this.PlayerNum - BattleUtils.GetTeamTwoPlayerNum(this.BattleMode);
                }
                
                // Modes that are neither raid nor team have no team one.
                return 0;
            }
        }
    }
}
