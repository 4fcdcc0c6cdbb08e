/*
 * Starts a battle against computer players in two steps. The first step builds battle settings
 * from the quest database, the battle config and the player's own seat, then sends them with the
 * player's dice, items and helper. The second step copies the received battle id and the sent
 * settings into the shared battle params that the battle scene starts from. The static builders
 * fill seats in order: the player at index 0, then one seat for each quest NPC. The combo table is
 * chosen last, from the finished settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Machikoro;
using Machikoro.Battle;

namespace WebApi
{
    /// <summary>
    /// コンピューター戦の開始: クエストとプレイヤーのデッキからバトル設定を作って送り、
    /// 受け取ったバトルを次に始めるバトルにする
    /// </summary>
    public class BattleComStartTask : AppWebApiTask
    {
        /// <summary>
        /// Helper may be null, meaning no helper; the values are only stored here and read when the
        /// steps run.
        /// </summary>
        public BattleComStartTask(int questId, int expectedTeamLevel, int battleResultId, PlayerListItemViewModel helper)
        {
            this.QuestId = questId;
            this.ExpectedTeamLevel = expectedTeamLevel;
            this.BattleResultId = battleResultId;
            this.Helper = helper;
        }

        public int QuestId { get; private set; }
        public int ExpectedTeamLevel { get; private set; }
        public int BattleResultId { get; private set; }
        public PlayerListItemViewModel Helper { get; private set; }
        /// <summary>
        /// Stays null until the first step runs and builds the settings.
        /// </summary>
        public BattleSettings Settings { get; private set; }

        public override bool UsesInputBlockPlane { get { return true; } }

        public override IEnumerator TaskCoroutine()
        {
            // Declared outside the steps so the second step can read the request object that the
            // first step created.
            BattleComStart api = null;
            return RunSteps(new Func<WebApiBase>[] {
                () => {
                    // Built when the step runs rather than in the constructor, so it uses the
                    // config and player settings current at send time.
                    Settings = CreateBattleSettings(QuestId, Helper);
                    // Seat 0 is always the player's, as CreateBattleSettings puts it there.
                    BattlePlayerSettings player = Settings.PlayerSettings[0];
                    // A missing helper is sent as id 0.
                    ulong helperId = (Helper != null) ? Helper.Id : 0;
                    api = new BattleComStart(QuestId, Settings, player.DiceId, player.BattleItemIds, helperId);
                    return api;
                },
                () => {
                    // The battle scene starts from these params.
                    BattleParams battleParams = MachikoroClient.BattleParams;
                    // Read after the BattleComStart step, from the view model's current computer
                    // battle.
                    battleParams.BattleId = MachikoroClient.ViewModel.CurrentComBattle.id;
                    // Takes the settings as the request holds them, not the Settings property.
                    battleParams.BattleSettings = api.Settings;
                    // Clearing both keeps a resume or replay left in the shared params from being
                    // picked up by this new battle.
                    battleParams.BattleResume = null;
                    battleParams.BattleReplay = null;
                    return null;
                },
            });
        }

        /// <summary>
        /// The player sits at index 0 with the deck chosen in the quest room; the quest's NPCs
        /// take the other seats with their decks at the quest's difficulty.
        /// </summary>
        public static BattleSettings CreateBattleSettings(int questId, PlayerListItemViewModel helper)
        {
            QuestDatabase questDB = ResourceManager.QuestDatabase;
            QuestData quest = questDB.GetQuest(questId);
            BattleConfig config = ResourceManager.BattleConfig;

            var settings = new BattleSettings();
            // Random.Next() gives a value from 0 up to int.MaxValue - 1, so the cast to uint never
            // wraps.
            settings.RandomSeed = (uint)new System.Random().Next();
            settings.Version = config.Version;
            settings.EffectOrder = config.EffectOrder;
            settings.MaxInitialCardNum = config.MaxInitialCardNum;
            settings.InitialDrawCount = config.InitialDrawCount;
            settings.MaxHandCardNum = config.MaxHandCardNum;
            settings.MaxHandCardNumInTurn = config.MaxHandCardNumInTurn;
            settings.DiceControlFailRatePermil = config.DiceControlFailRatePermil;
            settings.DiceControlRatePermil = config.DiceControlRatePermil;
            settings.TwoDiceControlRatePermilList = config.TwoDiceControlRatePermilList;
            settings.RentalCards = config.RentalCards;
            settings.HelperCardDrawRoundCoeffPermil = config.HelperCardDrawRoundCoeffPermil;
            settings.HelperCardDrawFriendPointCoeffPermil = config.HelperCardDrawFriendPointCoeffPermil;
            settings.HelperCardDrawFriendEffectPermil = config.HelperCardDrawFriendEffectPermil;
            settings.IsOnlineMode = false;
            settings.IsRankingBattle = false;
            settings.QuestId = quest.Id;
            // TimerType is clamped into the table: -1 gives entry 0, and 5 with three entries
            // gives entry 2; a null or empty table gives default timer settings.
            settings.TimerSettings = (config.TimerSettings != null && config.TimerSettings.Length > 0)
                ? config.TimerSettings[Math.Min(Math.Max(quest.TimerType, 0), config.TimerSettings.Length - 1)]
                : new BattleTimerSettings();
            settings.MapWidth = quest.MapWidth;
            settings.MapRow = quest.MapRow;
            settings.Round = quest.Round;
            settings.LandmarksToWin = quest.LandmarksToWin;
            settings.MapTime = quest.MapTime;
            settings.TutorialId = quest.TutorialId;
            settings.BattleType = quest.BattleType;
            settings.BattleMode = quest.BattleMode;
            settings.StartPlayerIndex = quest.FirstPlayerIndex;

            settings.Landmarks = new List<BattleCardInfo>();
            // NumLandmarks sets the count, so quest.Landmarks must hold at least that many
            // entries.
            for (int i = 0; i < quest.NumLandmarks; ++i)
            {
                QuestLandMarkData landmark = quest.Landmarks[i];
                settings.Landmarks.Add(new BattleCardInfo() { Id = landmark.Id, Actv = landmark.IsConstructed, OwPrc = landmark.OverwrittenPrice });
            }

            // NPCs: the quest's own list, else the shared list it names
            QuestNpcData[] npcs = quest.NpcList;
            // The shared list is used only when the quest's own list is empty and names a positive
            // list id.
            if ((npcs == null || npcs.Length == 0) && quest.NpcListId > 0)
            {
                QuestNpcIdList list = questDB.GetNpcIdList(quest.NpcListId);
                npcs = (list != null) ? list.NpcData : null;
            }
            // From here on npcs is never null, so an empty quest yields a one-seat battle.
            npcs = npcs ?? new QuestNpcData[0];

            // A raid has no fixed count (-1): its player and its boss.
            int playerNum = quest.PlayerCount < 0 ? npcs.Length + 1 : Math.Min(quest.PlayerCount, npcs.Length + 1);
            // For example, PlayerCount 4 with 2 NPCs gives 3 seats, and PlayerCount -1 with 1 NPC
            // gives 2; NPCs beyond the seat count are left out.
            var players = new BattlePlayerSettings[playerNum];
            players[0] = CreatePlayerSeat(quest, questDB);
            for (int i = 1; i < playerNum; ++i)
            {
                // NPC i-1 takes seat i, because seat 0 belongs to the player.
                players[i] = CreateNpcSeat(quest, questDB, npcs[i - 1], i);
            }
            settings.PlayerSettings = players;

            // Done after every other field, because the table choice reads the settings' team and
            // raid flags and player count.
            settings.ComboBonusPecentTable = GetComboBonusTable(config, settings);
            return settings;
        }

        /// <summary>
        /// Starts from the view model's PlayerSettings, sets seat 0 on it, and applies the quest's
        /// initial card count override.
        /// </summary>
        static BattlePlayerSettings CreatePlayerSeat(QuestData quest, QuestDatabase questDB)
        {
            BattlePlayerSettings player = MachikoroClient.ViewModel.PlayerSettings;
            player.ClientIndex = 0;
            player.PlayerIndex = 0;
            player.OverwrittenInitialCardCount = quest.OverwrittenInitialCardCount;

            // A quest that plays the player with an NPC's deck (tutorials) gives the cards here.
            QuestNpc playerNpc = (quest.PlayerNpcId > 0) ? questDB.GetQuestNpc(quest.PlayerNpcId) : null;
            // When PlayerNpcId is 0 or names no NPC, the player's own cards and incomes stay as
            // they are.
            if (playerNpc != null)
            {
                player.Cards = GetNpcDeck(quest, questDB, playerNpc);
                player.InitialIncome = playerNpc.InitialIncome;
                player.TurnIncome = playerNpc.TurnIncome;
            }
            return player;
        }

        /// <summary>
        /// Builds a computer seat from the quest NPC record; the entry's
        /// OverwrittenInitialCardCount comes from the quest's list, not from the NPC.
        /// </summary>
        public static BattlePlayerSettings CreateNpcSeat(QuestData quest, QuestDatabase questDB, QuestNpcData npcData, int index)
        {
            // The lookup result is used without a null check, so every listed NPC id must exist in
            // the database.
            QuestNpc npc = questDB.GetQuestNpc(npcData.Id);
            var seat = new BattlePlayerSettings();
            // Falls back to the quest NPC's own Id when NpcId is not positive.
            seat.NpcId = npc.NpcId > 0 ? npc.NpcId : npc.Id;
            // -1 where the player's seat has 0.
            seat.ClientIndex = -1;
            seat.PlayerIndex = index;
            seat.AiId = npc.AiId;
            seat.DisplayName = npc.Name;
            seat.AvatarImageId = npc.AvatarId;
            seat.DiceId = npc.DiceId;
            seat.Level = npc.Level;
            seat.InitialIncome = npc.InitialIncome;
            seat.TurnIncome = npc.TurnIncome;
            seat.DiceControlRateScalePermil = npc.DiceControlRateScalePermil;
            seat.OverwrittenInitialCardCount = npcData.OverwrittenInitialCardCount;
            seat.Cards = GetNpcDeck(quest, questDB, npc);
            // Computer seats always start with an empty item list.
            seat.BattleItemIds = new List<int>();
            return seat;
        }

        /// <summary>
        /// Returns a new list, never null: it is empty when the deck id is unknown, the deck has no
        /// difficulty modes, or the chosen mode has no cards.
        /// </summary>
        static List<BattleCardInfo> GetNpcDeck(QuestData quest, QuestDatabase questDB, QuestNpc npc)
        {
            var cards = new List<BattleCardInfo>();
            DeckData deck;
            if (!questDB.QuestDeckMap.TryGetValue(npc.DeckId, out deck) || deck.Difficulty == null || deck.Difficulty.Length == 0)
            {
                return cards;
            }
            // Quest difficulty is clamped to the modes the deck has: difficulty 3 on a deck with 2
            // modes uses mode 1, and -1 uses mode 0.
            DeckModeData mode = deck.Difficulty[Math.Min(Math.Max(quest.Difficulty, 0), deck.Difficulty.Length - 1)];
            if (mode.Cards != null)
            {
                cards.AddRange(mode.Cards);
            }
            return cards;
        }

        /// <summary>
        /// Team and raid battles share one table; otherwise the player count picks it, and any
        /// count other than 1, 2 or 3 uses the 4-player table.
        /// </summary>
        static int[] GetComboBonusTable(BattleConfig config, BattleSettings settings)
        {
            int[] table;
            if (settings.IsTeamMode || settings.IsRaidMode)
            {
                table = config.ComboBonusPecentTableTeam;
            }
            else
            {
                switch (settings.PlayerNum)
                {
                    case 1: table = config.ComboBonusPecentTable1p; break;
                    case 2: table = config.ComboBonusPecentTable2p; break;
                    case 3: table = config.ComboBonusPecentTable3p; break;
                    default: table = config.ComboBonusPecentTable4p; break;
                }
            }
            // A null or empty table becomes { 0 }, so the settings always carry at least one
            // entry.
            return (table != null && table.Length > 0) ? table : new int[] { 0 };
        }
    }
}
