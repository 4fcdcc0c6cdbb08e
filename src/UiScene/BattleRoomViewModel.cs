using System.Collections.Generic;
using System.Linq;
using Machikoro;
using Machikoro.Battle;

namespace UiScene
{
	/// <summary>
	/// The battle room of a quest as the menus show it: the quest, the kind of room its category
	/// opens, and the players sitting in the seats of the Photon room the client is in.
	/// </summary>
	public class BattleRoomViewModel
	{
		/// <summary>
		/// One seat: a player (Id not 0) or an NPC (NpcId above 0), empty when neither.
		/// </summary>
		public class Player
		{
			public ulong Id;
			public int NpcId;
			public string Name = string.Empty;
			public int AvatarId;
		}

		public int QuestId { get; private set; }

		public QuestData QuestData { get; private set; }

		public RoomMode RoomMode { get; private set; }

		/// <summary>
		/// The screen the player goes back to when matching is left.
		/// </summary>
		public UiSceneId MatchingSceneId { get; private set; }

		public Player[] Players { get; private set; }

		/// <summary>
		/// The doubles partner the client is matched with; Id 0 when there is none.
		/// </summary>
		public Player PartnerSlave { get; private set; }

		/// <summary>
		/// A raid's seats are its players' and the boss's.
		/// </summary>
		public int PlayerCount
		{
			get
			{
				if (QuestData == null)
				{
					return 0;
				}
				switch (QuestData.BattleMode)
				{
				case BattleMode.TwoPlayersRaid:
					return 3;
				case BattleMode.ThreePlayersRaid:
					return 4;
				}
				return QuestData.PlayerCount;
			}
		}

		public bool IsInRoom
		{
			get
			{
				PhotonClient photon = EngineSingleton<PhotonManager>.Instance.Client;
				return photon != null && photon.CurrentRoom != null;
			}
		}

		/// <summary>
		/// NPCs that fill the seats no player takes, in the quest's order.
		/// </summary>
		public int[] DummyNpcIdList
		{
			get
			{
				if (QuestData == null || QuestData.NpcList == null)
				{
					return new int[0];
				}
				var ids = new int[QuestData.NpcList.Length];
				for (int i = 0; i < ids.Length; ++i)
				{
					ids[i] = QuestData.NpcList[i].Id;
				}
				return ids;
			}
		}

		public void Setup(int questId, UiSceneId matchingSceneId)
		{
			QuestId = questId;
			QuestData = ResourceManager.QuestDatabase.TryGetQuest(questId);
			MatchingSceneId = matchingSceneId;
			RoomMode = GetRoomMode(QuestData);
			Players = new Player[PlayerCount];
			for (int i = 0; i < Players.Length; ++i)
			{
				Players[i] = new Player();
			}
			PartnerSlave = new Player();
		}

		/// <summary>
		/// A ranking quest played as doubles matches as a pair.
		/// </summary>
		public void ChangeDoublesMatchingMode()
		{
			RoomMode = RoomMode.DoublesMatcing;
		}

		/// <summary>
		/// The room a quest category opens: ranking and raid quests match strangers (a two-on-two
		/// ranking quest as a pair from its partner room), friend quests open a friend room, the
		/// rest are played offline.
		/// </summary>
		public static RoomMode GetRoomMode(QuestData quest)
		{
			if (quest == null)
			{
				return RoomMode.Offline;
			}
			switch (quest.QuestCategory)
			{
			case QuestCategory.Ranking:
				return quest.BattleMode == BattleMode.TwoOnTwo ? RoomMode.PartnerMatching : RoomMode.RankingBattle;
			case QuestCategory.Friend:
				return RoomMode.Friend;
			case QuestCategory.Raid:
				return RoomMode.RaidMatching;
			}
			return RoomMode.Offline;
		}

		/// <summary>
		/// Friend or raid room, once ready: this player's settings (deck, dice, items, helper) go up as
		/// its player property, which tells the room it is ready. The master waits (null) until the
		/// room is full and every player in it ready, then seats them (a raid's boss in the last seat)
		/// and posts the battle's settings; the task syncs them (a guest waits for the master's) and
		/// starts the battle on the server (a raid's through BattleRaidStart, which spends its ticket).
		/// </summary>
		public WebApi.WebApiTask ApiTaskStartFriendBattle(int deckIndex, int diceId, List<int> items, PlayerListItemViewModel helper)
		{
			PhotonClient photon = EngineSingleton<PhotonManager>.Instance.Client;
			PhotonRoom room = EngineSingleton<PhotonRoom>.Instance;
			if (!photon.IsReady)
			{
				room.UpdatePlayerSettingProperty(photon, deckIndex, diceId, items, helper);
			}
			if (photon.LocalPlayer.IsMasterClient)
			{
				if (photon.CurrentRoom.PlayerCount < photon.CurrentRoom.MaxPlayers || !photon.CurrentRoom.Players.Values.All(photon.IsPlayerReady))
				{
					return null;
				}
				if (RoomMode == RoomMode.RaidMatching)
				{
					room.ChangePasscodeForRaidBattleStart(photon);
				}
				else
				{
					room.ChangePasscodeForFriendBattleStart(photon);
				}
				room.DetermineBattlePlayers(photon, DummyNpcIdList);
			}
			return new WebApi.BattleMultiStartTask(diceId, items, helper != null ? helper.Id : 0, RoomMode == RoomMode.RaidMatching);
		}

		/// <summary>
		/// Seats the players of the Photon room by their player index, with the NPCs the master
		/// chose for the empty seats, and finds the doubles partner.
		/// </summary>
		public void Update()
		{
			if (Players == null)
			{
				return;
			}
			for (int i = 0; i < Players.Length; ++i)
			{
				Players[i] = new Player();
			}
			PhotonClient photon = EngineSingleton<PhotonManager>.Instance.Client;
			if (photon == null || photon.CurrentRoom == null)
			{
				return;
			}
			ulong partnerId = photon.PartnerId;
			PartnerSlave = new Player();
			foreach (ExitGames.Client.Photon.LoadBalancing.Player player in photon.CurrentRoom.Players.Values)
			{
				var seat = new Player();
				seat.Id = photon.GetPlayerId(player);
				seat.AvatarId = photon.GetPlayerAvatarId(player);
				string settings = photon.GetPlayerSettings(player);
				if (!string.IsNullOrEmpty(settings))
				{
					seat.Name = LitJson.JsonMapper.ToObject<BattlePlayerSettings>(settings).DisplayName;
				}
				int index = photon.GetPlayerIndex(player);
				if (index >= 0 && index < Players.Length)
				{
					Players[index] = seat;
				}
				if (partnerId == 0 && RoomMode == RoomMode.PartnerMatching && player.IsMasterClient == false && photon.LocalPlayer.IsMasterClient)
				{
					// The partner room's host takes the other player as its partner.
					photon.PartnerId = partnerId = seat.Id;
				}
				if (partnerId != 0 && seat.Id == partnerId)
				{
					PartnerSlave = seat;
				}
			}
			int[] npcs = photon.RoomNpcList;
			if (npcs != null)
			{
				for (int i = 0; i < npcs.Length && i < Players.Length; ++i)
				{
					if (npcs[i] > 0 && Players[i].Id == 0)
					{
						Players[i].NpcId = npcs[i];
					}
				}
			}
		}
	}
}
