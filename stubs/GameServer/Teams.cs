// Stand-in for the game server's teams: a team made by a player, its members and their roles, the
// players who asked to join and those it invited, its board threads and the points its members gave,
// answered as the client reads them (Machikoro.Model.TeamInfo, Team, TeamBbs).
using System.Text.Json.Nodes;

namespace GameServer;

/// <summary>
/// Keeps every team in GameState and answers the team routes through Dispatch, which throws
/// ApiError for a refused request and otherwise mostly replies with Info. Info returns the viewer's
/// own team (or the one named in the route) with its members, requesters and invitees, or the
/// suggested, requesting and inviting team lists when there is no team. Join is the one way a
/// player enters an existing team, and it clears that player's requests and invitations in every
/// team. Lead lets both leader and sub_leader through. Donations turn gold into team points at
/// PointGoldRate, and building a card moves points into that card's exp. Board and message ids come
/// from the same NewTeamId counter as team ids.
/// </summary>
public class TeamBoard
{
    public ulong Id { get; set; }
    public string Title { get; set; }
    public List<TeamMessage> Messages { get; set; } = new List<TeamMessage>();
}

public class TeamMessage
{
    public ulong Id { get; set; }
    public ulong PlayerId { get; set; }
    public string Text { get; set; }
    public DateTime SendAt { get; set; }
}

public class TeamData
{
    public ulong Id { get; set; }
    public string Name { get; set; }
    public string Comment { get; set; } = "";
    public bool Wanted { get; set; }
    public string Style { get; set; } = "easy";
    public string Emblem { get; set; } = "";
    public int Point { get; set; }
    // A member's role: leader, sub_leader or member.
    public Dictionary<ulong, string> Members { get; set; } = new Dictionary<ulong, string>();
    public Dictionary<ulong, int> Donated { get; set; } = new Dictionary<ulong, int>();
    public List<ulong> Requesting { get; set; } = new List<ulong>();
    public List<ulong> Invited { get; set; } = new List<ulong>();
    public List<TeamBoard> Boards { get; set; } = new List<TeamBoard>();
    public Dictionary<int, int> Cards { get; set; } = new Dictionary<int, int>();
}

public static class Teams
{
    public const int MemberMax = 30;
    // Gold a team point costs (the client's GameConfig.team_point_gold_rate).
    public const int PointGoldRate = 100;
    // Team points a team card costs to build (its first level's in the client's SOTeamCards).
    public const int CardCreatePoint = 10;

    public static TeamData Of(GameState state, PlayerData p) => state.Teams.FirstOrDefault(t => t.Members.ContainsKey(p.Id));

    static TeamData ById(GameState state, string id) =>
        state.Teams.FirstOrDefault(t => t.Id == ulong.Parse(id)) ?? throw new ApiError("TEAM_0001", "no such team");

    static TeamData Mine(GameState state, PlayerData p) => Of(state, p) ?? throw new ApiError("TEAM_0002", "not in a team");

    static void Lead(TeamData t, PlayerData p)
    {
        if (t.Members[p.Id] == "member") throw new ApiError("TEAM_0005", "not the team's leader");
    }

    static void Join(GameState state, TeamData t, ulong playerId)
    {
        if (state.Teams.Any(o => o.Members.ContainsKey(playerId))) throw new ApiError("TEAM_0003", "already in a team");
        if (t.Members.Count >= MemberMax) throw new ApiError("TEAM_0004", "the team is full");
        t.Members[playerId] = "member";
        foreach (var o in state.Teams) { o.Requesting.Remove(playerId); o.Invited.Remove(playerId); }
    }

    static string Text(Request req, string key, int max)
    {
        string s = (req.Str(key) ?? "").Trim();
        if (s.Length == 0 || s.Length > max) throw new ApiError("TEAM_0006", key + " must be 1 to " + max + " characters");
        return s;
    }

    /// <summary>The team routes (team/...); null for a path that is not one.</summary>
    public static JsonNode Dispatch(GameState state, PlayerData me, Request req, string path)
    {
        string[] p = req.Path;
        switch (path)
        {
        case "team":
            return Info(state, me);
        case "team/#":
            return Info(state, me, ById(state, p[1]));
        case "team/create":
        {
            if (Of(state, me) != null) throw new ApiError("TEAM_0003", "already in a team");
            var t = new TeamData { Id = state.NewTeamId(), Name = Text(req, "name", 15), Comment = req.Str("comment") ?? "",
                Wanted = req.Str("wanted_flg") == "true", Style = req.Str("style") ?? "easy",
                Emblem = string.Join(",", req.Long("emblem_1"), req.Long("emblem_2"), req.Long("emblem_3")) };
            t.Members[me.Id] = "leader";
            foreach (var o in state.Teams) { o.Requesting.Remove(me.Id); o.Invited.Remove(me.Id); }
            state.Teams.Add(t);
            return new JsonObject { ["warning_banned_word_replaced"] = false };
        }
        case "team/edit":
        {
            var t = Mine(state, me);
            Lead(t, me);
            if (req.Has("name")) t.Name = Text(req, "name", 15);
            if (req.Has("comment")) t.Comment = req.Str("comment");
            if (req.Has("wanted_flg")) t.Wanted = req.Str("wanted_flg") == "true";
            if (req.Has("style")) t.Style = req.Str("style");
            return Info(state, me);
        }
        case "team/emblem/set":
        {
            var t = Mine(state, me);
            Lead(t, me);
            t.Emblem = string.Join(",", req.Long("emblem_1"), req.Long("emblem_2"), req.Long("emblem_3"));
            return Info(state, me);
        }
        case "team/team/flags/list":
            return new JsonObject { ["flags"] = Flags() };
        case "team/#/request":
        {
            var t = ById(state, p[1]);
            if (Of(state, me) != null) throw new ApiError("TEAM_0003", "already in a team");
            if (!t.Requesting.Contains(me.Id)) t.Requesting.Add(me.Id);
            return Info(state, me);
        }
        case "team/#/join":
        {
            var t = ById(state, p[1]);
            if (!t.Invited.Contains(me.Id) && !t.Wanted) throw new ApiError("TEAM_0007", "not invited");
            Join(state, t, me.Id);
            return Info(state, me);
        }
        case "team/#/reject":
        {
            var t = ById(state, p[1]);
            t.Requesting.Remove(me.Id);
            t.Invited.Remove(me.Id);
            return Info(state, me);
        }
        case "team/#/accept":
        case "team/#/invite":
        {
            var t = ById(state, p[1]);
            Lead(t, me);
            ulong other = (ulong)req.Long("player_id");
            state.PlayerById(other);
            if (p[2] == "invite") { if (!t.Invited.Contains(other)) t.Invited.Add(other); }
            else if (t.Requesting.Contains(other)) Join(state, t, other);
            else throw new ApiError("TEAM_0007", "no request of that player");
            return Info(state, me);
        }
        case "team/#/request/#/reject":
        {
            var t = ById(state, p[1]);
            Lead(t, me);
            t.Requesting.Remove(ulong.Parse(p[3]));
            return Info(state, me);
        }
        case "team/member/#/edit":
        {
            var t = Mine(state, me);
            ulong member = ulong.Parse(p[2]);
            string to = req.Str("to_status");
            if (!t.Members.ContainsKey(member)) throw new ApiError("TEAM_0008", "not a member");
            if (member != me.Id || to != "leaved") Lead(t, me);
            if (to == "leader") t.Members[me.Id] = "member";
            if (to == "leader" || to == "sub_leader" || to == "member") t.Members[member] = to;
            else
            {
                // Left or kicked: a leader leaving hands the team to the next member, the last one ends it.
                bool wasLeader = t.Members[member] == "leader";
                t.Members.Remove(member);
                if (t.Members.Count == 0) state.Teams.Remove(t);
                else if (wasLeader) t.Members[t.Members.Keys.First()] = "leader";
            }
            return Info(state, me);
        }
        case "team/break/up":
        {
            var t = Mine(state, me);
            if (t.Members[me.Id] != "leader") throw new ApiError("TEAM_0005", "not the team's leader");
            state.Teams.Remove(t);
            return Info(state, me);
        }
        case "team/donate":
        {
            var t = Mine(state, me);
            int point = (int)req.Long("team_point");
            if (point <= 0 || point * PointGoldRate > me.Gold) throw new ApiError("TEAM_0009", "not enough gold");
            me.Gold -= point * PointGoldRate;
            t.Point += point;
            t.Donated[me.Id] = t.Donated.GetValueOrDefault(me.Id) + point * PointGoldRate;
            var body = Info(state, me);
            body["player"] = state.Status(me);
            return body;
        }
        case "team/card/create/#":
        case "team/card/build/up/#":
        {
            var t = Mine(state, me);
            Lead(t, me);
            int card = int.Parse(p[^1]), point = p[2] == "create" ? CardCreatePoint : (int)req.Long("team_point");
            if (point < 0 || point > t.Point) throw new ApiError("TEAM_0010", "not enough team points");
            t.Point -= point;
            t.Cards[card] = t.Cards.GetValueOrDefault(card) + point;
            return Info(state, me);
        }
        case "team/board/list":
            return Boards(Mine(state, me));
        case "team/board/create":
        {
            var t = Mine(state, me);
            var board = new TeamBoard { Id = state.NewTeamId(), Title = Text(req, "title", 30) };
            board.Messages.Add(new TeamMessage { Id = state.NewTeamId(), PlayerId = me.Id, Text = req.Str("message") ?? "", SendAt = DateTime.UtcNow });
            t.Boards.Insert(0, board);
            return Boards(t);
        }
        case "team/board/#/edit":
        case "team/board/#/delete":
        {
            var t = Mine(state, me);
            var board = t.Boards.FirstOrDefault(b => b.Id == ulong.Parse(p[2])) ?? throw new ApiError("TEAM_0011", "no such board");
            if (p[3] == "edit") board.Title = Text(req, "title", 30);
            else t.Boards.Remove(board);
            return Boards(t);
        }
        case "team/board/#/messages":
        case "team/board/#/messages/post":
        {
            var t = Mine(state, me);
            var board = t.Boards.FirstOrDefault(b => b.Id == ulong.Parse(p[2])) ?? throw new ApiError("TEAM_0011", "no such board");
            if (p.Length > 4) board.Messages.Add(new TeamMessage { Id = state.NewTeamId(), PlayerId = me.Id, Text = Text(req, "message", 200), SendAt = DateTime.UtcNow });
            return Board(state, board);
        }
        }
        return null;
    }

    static string Time(DateTime t) => t.ToString("yyyy-MM-dd HH:mm:ss");

    static JsonObject Boards(TeamData t) => new JsonObject
    {
        ["boards"] = new JsonArray(t.Boards.Select(b => (JsonNode)new JsonObject { ["id"] = b.Id, ["title"] = b.Title,
            ["counts"] = b.Messages.Count, ["updated_at"] = Time(b.Messages.Max(m => m.SendAt)) }).ToArray()),
        ["warning_banned_word_replaced"] = false,
    };

    static JsonObject Board(GameState state, TeamBoard b) => new JsonObject
    {
        ["id"] = b.Id, ["title"] = b.Title, ["updated_at"] = Time(b.Messages.Max(m => m.SendAt)),
        ["messages"] = new JsonArray(b.Messages.Select(m => (JsonNode)new JsonObject { ["id"] = m.Id, ["message"] = m.Text, ["send_at"] = Time(m.SendAt),
            ["player"] = new JsonObject { ["id"] = m.PlayerId, ["name"] = state.PlayerById(m.PlayerId).Name, ["avatar_id"] = state.PlayerById(m.PlayerId).AvatarId } }).ToArray()),
    };

    static JsonObject Flags() => new JsonObject { ["team_emblem_1"] = new JsonArray(), ["team_emblem_2"] = new JsonArray(), ["team_emblem_3"] = new JsonArray() };

    /// <summary>A team as the viewer sees it (membership_of: the viewer's relation to it).</summary>
    public static JsonObject Team(GameState state, TeamData t, PlayerData viewer)
    {
        string status = t.Members.TryGetValue(viewer.Id, out string role) ? role
            : t.Requesting.Contains(viewer.Id) ? "requesting" : t.Invited.Contains(viewer.Id) ? "accepted" : "nothing";
        ulong leader = t.Members.First(m => m.Value == "leader").Key;
        return new JsonObject
        {
            ["id"] = t.Id, ["name"] = t.Name, ["comment"] = t.Comment, ["level"] = 1,
            ["member_count"] = t.Members.Count, ["member_max"] = MemberMax, ["ranking"] = new JsonObject(),
            ["wanted_flg"] = t.Wanted, ["membership_of"] = status, ["style"] = t.Style, ["flags"] = Flags(),
            ["emblem"] = t.Emblem, ["team_point"] = t.Point, ["leader"] = state.Profile(state.PlayerById(leader)),
        };
    }

    /// <summary>A player as a team's list shows them: their profile with their team and role.</summary>
    public static JsonObject Member(GameState state, PlayerData p, TeamData t, string status)
    {
        var m = state.Profile(p);
        TeamData own = Of(state, p);
        m["team"] = own == null ? new JsonObject { ["id"] = 0, ["ranking"] = new JsonObject() }
            : new JsonObject { ["id"] = own.Id, ["name"] = own.Name, ["status"] = own.Members[p.Id], ["donation_gold"] = own.Donated.GetValueOrDefault(p.Id), ["ranking"] = new JsonObject() };
        m["team_member"] = status;
        return m;
    }

    static JsonArray Players(GameState state, TeamData t, IEnumerable<ulong> ids, Func<ulong, string> status) =>
        new JsonArray(ids.Select(id => (JsonNode)Member(state, state.PlayerById(id), t, status(id))).ToArray());

    /// <summary>The viewer's team (or, given, another team) with its members; with no team, the teams
    /// suggested to the viewer, those it asked to join and those inviting it.</summary>
    public static JsonObject Info(GameState state, PlayerData me, TeamData t = null)
    {
        t ??= Of(state, me);
        if (t == null)
        {
            Func<Func<TeamData, bool>, JsonArray> teams = which => new JsonArray(state.Teams.Where(which).Select(o => (JsonNode)Team(state, o, me)).ToArray());
            return new JsonObject
            {
                ["team"] = null, ["members"] = new JsonArray(), ["requesting_members"] = new JsonArray(), ["accepted_members"] = new JsonArray(),
                ["suggested_teams"] = teams(o => o.Members.Count < MemberMax && !o.Requesting.Contains(me.Id) && !o.Invited.Contains(me.Id)),
                ["requesting_teams"] = teams(o => o.Requesting.Contains(me.Id)),
                ["accepted_teams"] = teams(o => o.Invited.Contains(me.Id)),
                ["team_cards"] = new JsonArray(),
            };
        }
        return new JsonObject
        {
            ["team"] = Team(state, t, me),
            ["members"] = Players(state, t, t.Members.Keys, id => t.Members[id]),
            ["requesting_members"] = Players(state, t, t.Requesting, id => "requesting"),
            ["accepted_members"] = Players(state, t, t.Invited, id => "accepted"),
            ["suggested_teams"] = new JsonArray(), ["requesting_teams"] = new JsonArray(), ["accepted_teams"] = new JsonArray(),
            ["team_cards"] = new JsonArray(t.Cards.Select(c => (JsonNode)new JsonObject { ["team_card_id"] = c.Key, ["exp"] = c.Value }).ToArray()),
        };
    }
}
