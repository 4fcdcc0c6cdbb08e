/*
 * Turns server team data into view models for team screens. TeamLeader and TeamEmblemViewModel are
 * small value holders; the emblem is parsed from a comma-separated string. TeamCardViewModel
 * resolves a team card's level and its next threshold from team points. TeamViewModel holds a full
 * team: members, requesting players, invited players and team cards. TeamListItemViewModel holds
 * the lighter list entry. Both team classes run Clear before every Setup, so any value absent from
 * the model reverts to its default. MyMemberStatus starts from the server's membership_of and can
 * be recomputed from client state through UpdateMyMemberState.
 */
namespace Machikoro
{
	using Machikoro.Model;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>チームリーダー情報</summary>
	public struct TeamLeader
	{
		public TeamLeader(ulong playerId, string name, int avatarId)
		{
			PlayerId = playerId;
			Name = name;
			AvatarId = avatarId;
		}

		public ulong PlayerId { get; internal set; }
		public string Name { get; internal set; }
		public int AvatarId { get; internal set; }/// アバターはカード

		/// <summary>
		/// Converted through CardDatabase on each read.
		/// </summary>
		public int AvatarImageId { get { return ResourceManager.CardDatabase.GetAvatarId(AvatarId); } }/// カードテクスチャのIDを返す
	}

	/// <summary>チームエンブレム情報</summary>
	public class TeamEmblemViewModel
	{
		public int IconId;
		public int BgId;
		public int FrameId;

		public TeamEmblemViewModel()
		{
		}

		public TeamEmblemViewModel(string emblemCsv)
		{
			Setup(emblemCsv);
		}

		public void Setup(string emblemCsv)
		{
			// Reset first so missing parts stay 0.
			IconId = BgId = FrameId = 0;
			if (!string.IsNullOrEmpty(emblemCsv)) {
				// Up to three integers, in the order icon, background, frame, each mapped through
				// FlagIdToId. For example, "3,7" sets icon and background and leaves frame at 0. A
				// part that fails to parse is left at 0 by TryParse and is not mapped.
				string[] values = emblemCsv.Split(',');
				int num = Utils.SafeLength(values);
				int num2 = 0;
				if (num > num2 && int.TryParse(values[num2], out IconId)) {
					IconId = TeamFlagTypeUtils.FlagIdToId(TeamFlagType.TeamEmblemIcon, IconId);
				}
				num2 = 1;
				if (num > num2 && int.TryParse(values[num2], out BgId)) {
					BgId = TeamFlagTypeUtils.FlagIdToId(TeamFlagType.TeamEmblemBg, BgId);
				}
				num2 = 2;
				if (num > num2 && int.TryParse(values[num2], out FrameId)) {
					FrameId = TeamFlagTypeUtils.FlagIdToId(TeamFlagType.TeamEmblemFrame, FrameId);
				}
			}
		}
	}

    public class TeamCardViewModel
    {
        public TeamCardViewModel()
        {           
        }

		public TeamCardViewModel(TeamCard card)
        {
			
        }

		public int CardID { get; private set; }
		public int CurrentTeamPoint { get; private set; }
		public int NextTeamPoint { get; private set; }
		public int Level { get; private set; }
		public CardViewModel ReferenceCard { get; private set; }/// 建物のバトルで使用する情報
		public TeamCard TeamCardData { get; private set; }

		/// <summary>
		/// Needs a Setup that found team card data; ReferenceCard stays null otherwise, and this
		/// getter throws.
		/// </summary>
		public string ModelName
		{
			get
			{
				return ReferenceCard.Bid;
			}
		}

		public void Setup(int buildingId, int teamPoint)
		{
			// CardID and CurrentTeamPoint are always set. Level, ReferenceCard and NextTeamPoint
			// change only when the team database has this card.
			CardID = buildingId;
			CurrentTeamPoint = teamPoint;

			TeamCardData = ResourceManager.TeamDatabase.GetCardData(buildingId);

			if (TeamCardData != null)
			{
				TeamCardLevelParam levelData = TeamCardData.GetLevel(teamPoint);

				Level = levelData.Level;

				CardData cardData = ResourceManager.CardDatabase.GetCardData(levelData.CardDataId);
				Machikoro.Model.CardModel model = new CardModel();
				model.card_id = cardData.Id;
				model.level = Level;

				ReferenceCard = new CardViewModel(model);

				// NextTeamPoint is the next level's Exp, or -1 at the top level. For example, at
				// level 3 with no level-4 entry it is -1.
				TeamCardLevelParam nextLevelData = TeamCardData.GetLevelIndex(Level + 1);
				if (nextLevelData == null)
				{
					NextTeamPoint = -1;
				}
				else
				{
					NextTeamPoint = nextLevelData.Exp;
				}
			}
		}
    }

	/// <summary>チーム情報</summary>
	public class TeamViewModel
	{
		public TeamViewModel()
		{
			Clear();
		}

		public TeamViewModel(Team model)
		{
			Setup(model);
		}

		public TeamViewModel(TeamInfo model)
		{
			Setup(model);
		}

		public ulong TeamId { get; private set; }
		public string Name { get; private set; }
		public string Comment { get; private set; }
		public int Level { get; private set; }
		public int MemberCount { get; private set; }
		public int MemberMax { get; private set; }
		public RankingInfoViewModel Ranking { get; private set; }
		public TeamLeader Leader { get; private set; }
		public bool IsRecruiting { get; private set; }
		public bool IsFullMember { get; private set; }
		public TeamStyle TeamStyle { get; private set; }
		public TeamFlagsViewModel Flags { get; private set; }
		public TeamEmblemViewModel Emblem { get; private set; }
		public double AvailableTeamPoint { get; private set; }
		public TeamMemberStatus MyMemberStatus { get; private set; }

		public List<PlayerListItemViewModel> Members { get; private set; }
		public List<PlayerListItemViewModel> RequestedPlayers { get; private set; }
		public List<PlayerListItemViewModel> InvitingPlayers { get; private set; }

		/// <summary>指定したプレイヤーがメンバーか</summary>
		public bool IsMember(ulong playerId)
		{
			// Looks only in Members. A view built from a bare Team has null Members, so every
			// player reports None.
			return GetMemberStatus(playerId).IsJoinedStatus();
		}

		/// <summary>指定したプレイヤーのメンバーステータスを取得</summary>
		public TeamMemberStatus GetMemberStatus(ulong playerId)
		{
			var member = GetMemberById(playerId);
			return member == null ? TeamMemberStatus.None : member.TeamMemberStatus;
		}

		/// <summary>指定したプレイヤーのメンバー情報を取得</summary>
		public PlayerListItemViewModel GetMemberById(ulong playerId)
		{
			var members = Members;
			if (members != null) {
				for (int i = 0; i < members.Count; i++) {
					if (members[i].Id == playerId) {
						return members[i];
					}
				}
			}
			return null;
		}

		/// <summary>指定したプレイヤーの申請情報を取得</summary>
		public PlayerListItemViewModel GetRequestedPlayerById(ulong playerId)
		{
			var requestedPlayers = RequestedPlayers;
			if (requestedPlayers != null) {
				for (int i = 0; i < requestedPlayers.Count; i++) {
					if (requestedPlayers[i].Id == playerId) {
						return requestedPlayers[i];
					}
				}
			}
			return null;
		}

		/// <summary>指定したプレイヤーからの招待情報を取得</summary>
		public PlayerListItemViewModel GetInvitingPlayerById(ulong playerId)
		{
			var invitingPlayers = InvitingPlayers;
			if (invitingPlayers != null) {
				for (int i = 0; i < invitingPlayers.Count; i++) {
					if (invitingPlayers[i].Id == playerId) {
						return invitingPlayers[i];
					}
				}
			}
			return null;
		}

		public List<TeamCardViewModel> TeamCardList { get; private set; }

		public void Clear()
		{
			TeamId = 0;
			Name = string.Empty;
			Comment = string.Empty;
			Level = 0;
			MemberCount = 0;
			MemberMax = 0;
			Ranking = new RankingInfoViewModel();
			IsRecruiting = false;
			MyMemberStatus = TeamMemberStatus.None;
			Leader = new TeamLeader();
			TeamStyle = TeamStyle.hard;
			Flags = new TeamFlagsViewModel();
			Emblem = new TeamEmblemViewModel();
			AvailableTeamPoint = 0;

			Members = null;
			RequestedPlayers = null;
			InvitingPlayers = null;
			TeamCardList = null;
		}

		public void Setup(Team model)
		{
			Clear();
			SetupTeam(model);
		}

		public void Setup(TeamInfo model)
		{
			Clear();
			// The lists are built before SetupTeam because IsFullMember reads Members.Count. The
			// accepted_members list fills InvitingPlayers.
			Members = CreateMemberList(model.members);
			RequestedPlayers = CreateMemberList(model.requesting_members);
			InvitingPlayers = CreateMemberList(model.accepted_members);
			// Clear has just nulled TeamCardList, so the card list is always rebuilt here.
			UpdateTeamCardList(model.team_cards);
			SetupTeam(model.team);
		}

		private void SetupTeam(Team model)
		{
			if (model == null) {
				return;
			}
			TeamId = model.id;
			Name = model.name;
			Comment = model.comment;
			Level = model.level;
			MemberCount = model.member_count;
			MemberMax = model.member_max;
			Ranking = new RankingInfoViewModel(model.ranking);
			IsRecruiting = model.wanted_flg;
			// Uses the real list size rather than member_count. After Setup(Team), Members is
			// null, so this is false.
			IsFullMember = Members != null && Members.Count >= MemberMax;
			MyMemberStatus = TeamMemberStatusExtension.FromApiStatus(model.membership_of);
			TeamStyle = Utils.ToEnum<TeamStyle>(model.style);
			Flags = new TeamFlagsViewModel(model.flags);
			Emblem = new TeamEmblemViewModel(model.emblem);
			AvailableTeamPoint = model.team_point;
			// Without a leader, the default TeamLeader from Clear stays, with PlayerId 0 and a
			// null Name.
			if (model.leader != null) {
				Leader = new TeamLeader(model.leader.id, model.leader.name, model.leader.avatar_id);
			}

		}

		/// <summary>MyTeamViewModel の MyMemberStatus を更新します</summary>
		public void UpdateMyMemberState()
		{
			// Precedence: a joined player copies MyTeam's status for their own team and gets None
			// for any other team. A player not in a team gets Accepted if invited by this team,
			// then Requesting if they have requested to join it, otherwise None.
			var client = MachikoroClient.ViewModel;
			var myTeamId = client.MyTeamId;
			var isJoinedTeam = myTeamId != 0;
			if (isJoinedTeam) {
				if (myTeamId == TeamId) {
					MyMemberStatus = client.MyTeam.MyMemberStatus;
				} else {
					MyMemberStatus = TeamMemberStatus.None;
				}
			} else {
				ulong myPlayerId = client.PlayerInfo.PlayerId;
				if (client.InvitedTeams != null && client.InvitedTeams.Any(x => x.TeamId == TeamId)) {
					MyMemberStatus = TeamMemberStatus.Accepted;
				} else if (client.RequestingTeams != null && client.RequestingTeams.Any(x => x.TeamId == TeamId)) {
					MyMemberStatus = TeamMemberStatus.Requesting;
				} else {
					MyMemberStatus = TeamMemberStatus.None;
				}
			}
		}

		/// <summary>Model.PlayerDataModel[] から、ViewModel.PlayerInfo[] を作る</summary>
		private List<PlayerListItemViewModel> CreateMemberList(PlayerDataModel[] src)
		{
			// A null source gives an empty list, so Setup(TeamInfo) always leaves all three lists
			// non-null.
			if (src == null) {
				return new List<PlayerListItemViewModel>();
			}
			int row = src.Length;
			var members = new List<PlayerListItemViewModel>(row);
			for (int i = 0; i < row; i++) {
				var item = new PlayerListItemViewModel(src[i]);
				members.Add(item);
			}
			return members;
		}

		/// <summary>チームカードリストの更新</summary>
		private void UpdateTeamCardList(TeamCardStatusModel[] cardList)
		{
			// Builds one entry per card id from 1 to GetCardCount, each at 0 points, then applies
			// server statuses. With a count of 3 and a status of id 2 with exp 50, card 2 is set
			// up with 50 points and the others stay at 0.
			if (TeamCardList == null || TeamCardList.Count == 0) {
                TeamCardList = new List<TeamCardViewModel>();
                var teamDb = ResourceManager.TeamDatabase;
                var cardCount = teamDb.GetCardCount();
                for (int i = 1; i <= cardCount; ++i) {
                    var teamCard = new TeamCardViewModel();
                    teamCard.Setup(i, 0);
                    TeamCardList.Add(teamCard);
                }
			}
			if (cardList != null) {
                int count = cardList.Length;
                for (int i = 0; i < count; ++i) {
				    UpdateTeamCard(cardList[i]);
                }
			}
		}

		/// <summary>チームカードの更新</summary>
		private void UpdateTeamCard(TeamCardStatusModel card)
		{
			if (card == null || TeamCardList == null) {
				return;
			}
			for (int i = 0; i < TeamCardList.Count; i++) {
				// A status whose id is not in the list is ignored.
				if (card.team_card_id == TeamCardList[i].CardID) {
					TeamCardList[i].Setup(card.team_card_id, card.exp);
					break;
				}
			}
		}

		/// <summary>メンバーリストを検索して、招待したプレイヤーか調べる</summary>
		public bool IsInvitingPlayer(ulong playerId)
		{
			if (InvitingPlayers != null) {
				for (int i = 0; i < InvitingPlayers.Count; i++) {
					if (InvitingPlayers[i].Id == playerId) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>メンバーリストを検索して、リクエストしてきたプレイヤーか調べる</summary>
		public bool IsRequestedPlayer(ulong playerId)
		{
			if (RequestedPlayers != null) {
				for (int i = 0; i < RequestedPlayers.Count; i++) {
					if (RequestedPlayers[i].Id == playerId) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>プレイヤー情報を全て更新</summary>
		public void RefreshMyPlayerStatues()
		{
			var client = MachikoroClient.ViewModel;
			ulong playerId = client.PlayerInfo.PlayerId;
			string playerName = client.PlayerInfo.Name;
			int playerAvatarId = client.PlayerInfo.AvatarCardId;
			// The leader is rebuilt with the local name and avatar only when the current player is
			// the leader.
			if (Leader.PlayerId == playerId) {
				Leader = new TeamLeader(playerId, playerName, playerAvatarId);
			}
			if (Members != null) {
				var members = Members;
				for (int i = 0; i < members.Count; i++) {
					members[i].RefreshMyPlayerStatus();
				}
			}
			if (RequestedPlayers != null) {
				var requestedPlayers = RequestedPlayers;
				for (int i = 0; i < requestedPlayers.Count; i++) {
					requestedPlayers[i].RefreshMyPlayerStatus();
				}
			}
			if (InvitingPlayers != null) {
				var invitingPlayers = InvitingPlayers;
				for (int i = 0; i < invitingPlayers.Count; i++) {
					invitingPlayers[i].RefreshMyPlayerStatus();
				}
			}
		}

		public void RefreshMyPlayerStatus()
		{
			var client = MachikoroClient.ViewModel;
			if (TeamId == client.MyTeamId && client.MyTeam != null) {
				// Keeps the leader's PlayerId but takes the name and avatar from MyTeam, and only
				// for the player's own team.
				Leader = new TeamLeader(Leader.PlayerId, client.MyTeam.Leader.Name, client.MyTeam.Leader.AvatarId);
			}
		}
	}

	/// <summary>チーム情報</summary>
	public class TeamListItemViewModel
	{
		/// <summary>
		/// Has no member lists, so IsFullMember comes from the counts: member_count 20 with
		/// member_max 20 gives true.
		/// </summary>
		public TeamListItemViewModel()
		{
			Clear();
		}

		public TeamListItemViewModel(Team model)
		{
			Setup(model);
		}

		public ulong TeamId { get; private set; }
		public string Name { get; private set; }
		public string Comment { get; private set; }
		public int Level { get; private set; }
		public int MemberCount { get; private set; }
		public int MemberMax { get; private set; }
		public RankingInfoViewModel Ranking { get; private set; }
		public bool IsRecruiting { get; private set; }
		public bool IsFullMember { get; private set; }
		public TeamStyle TeamStyle { get; private set; }
		public TeamFlagsViewModel Flags { get; private set; }
		public TeamEmblemViewModel Emblem { get; private set; }
		public double AvailableTeamPoint { get; private set; }
		public TeamMemberStatus MyMemberStatus { get; private set; }

		public void Clear()
		{
			TeamId = 0;
			Name = string.Empty;
			Comment = string.Empty;
			Level = 0;
			MemberCount = 0;
			MemberMax = 0;
			Ranking = new RankingInfoViewModel();
			IsRecruiting = false;
			MyMemberStatus = TeamMemberStatus.None;
			TeamStyle = TeamStyle.hard;
			Flags = new TeamFlagsViewModel();
			Emblem = new TeamEmblemViewModel();
			AvailableTeamPoint = 0;
		}

		public void Setup(Team model)
		{
			Clear();
			SetupTeam(model);
		}

		private void SetupTeam(Team model)
		{
			if (model == null) {
				return;
			}

			TeamId = model.id;
			Name = model.name;
			Comment = model.comment;
			Level = model.level;
			MemberCount = model.member_count;
			MemberMax = model.member_max;
			Ranking = new RankingInfoViewModel(model.ranking);
			IsRecruiting = model.wanted_flg;
			// This also gives true when both counts are 0, as after a Setup with a model where
			// both are unset.
			IsFullMember = MemberCount >= MemberMax;
			MyMemberStatus = TeamMemberStatusExtension.FromApiStatus(model.membership_of);
			TeamStyle = Utils.ToEnum<TeamStyle>(model.style);
			Flags = new TeamFlagsViewModel(model.flags);
			Emblem = new TeamEmblemViewModel(model.emblem);
			AvailableTeamPoint = model.team_point;
		}

		/// <summary>MyTeamViewModel の MyMemberStatus を更新します</summary>
		public void UpdateMyMemberState()
		{
			// The same precedence as TeamViewModel.UpdateMyMemberState: own-team status, then
			// invited, then requesting, then None.
			var client = MachikoroClient.ViewModel;
			var myTeamId = client.MyTeamId;
			var isJoinedTeam = myTeamId != 0;
			if (isJoinedTeam) {
				if (myTeamId == TeamId) {
					MyMemberStatus = client.MyTeam.MyMemberStatus;
				} else {
					MyMemberStatus = TeamMemberStatus.None;
				}
			} else {
				ulong myPlayerId = client.PlayerInfo.PlayerId;
				if (client.InvitedTeams != null && client.InvitedTeams.Any(x => x.TeamId == TeamId)) {
					MyMemberStatus = TeamMemberStatus.Accepted;
				} else if (client.RequestingTeams != null && client.RequestingTeams.Any(x => x.TeamId == TeamId)) {
					MyMemberStatus = TeamMemberStatus.Requesting;
				} else {
					MyMemberStatus = TeamMemberStatus.None;
				}
			}
		}
	}
}
