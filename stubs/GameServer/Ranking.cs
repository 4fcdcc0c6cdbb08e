// Stand-in for the game server's rankings: a period's list of players by the points they earned in it (each with
// the league it played that period in) and of teams by their members' points (each with the league its points of
// the period before reached), for the current period and the last one the player played in, as the client reads
// them (Machikoro.Model.Ranking).
using System.Text.Json.Nodes;

namespace GameServer;

public partial class GameState
{
    public const int RankersMax = 100;

    /// <summary>The rankings: the current period's and the last one the player played in, with the league it moved to.</summary>
    public JsonObject Rankings(PlayerData p)
    {
        var body = new JsonObject { ["current_ranking"] = RankingOf(p, p.RankingId) };
        if (p.ResultRankingId == 0) return body;
        body["last_ranking"] = RankingOf(p, p.ResultRankingId);
        int moved = Array.IndexOf(Leagues, p.League) - Array.IndexOf(Leagues, p.ResultLeague);
        body["league_motion"] = new JsonObject { ["solo"] = new JsonObject { ["last"] = p.ResultLeague, ["next"] = p.League,
            ["motion"] = moved > 0 ? "promotion" : moved < 0 ? "demotion" : "" } };
        return body;
    }

    JsonObject RankingOf(PlayerData p, ulong id)
    {
        var players = saved.Players.Where(q => PointsIn(q, id) > 0).OrderByDescending(q => PointsIn(q, id)).ToList();
        var teams = saved.Teams.Where(t => TeamPointsIn(t, id) > 0).OrderByDescending(t => TeamPointsIn(t, id)).ToList();
        JsonObject Info(string league, int rank, int point) => new JsonObject { ["league"] = league, ["group"] = 0, ["rank"] = rank, ["point"] = point };
        JsonObject PlayerEntry(PlayerData q) => new JsonObject
        {
            ["id"] = q.Id, ["name"] = q.Name, ["avatar_id"] = q.AvatarId, ["level"] = q.Level,
            ["ranking"] = Info(LeagueIn(q, id), players.IndexOf(q) + 1, PointsIn(q, id)),
            ["cheer"] = new JsonObject { ["cheered"] = false, ["sent_count"] = 0 },
        };
        JsonObject TeamEntry(TeamData t)
        {
            var team = GameServer.Teams.Team(this, t, p);
            team["ranking"] = Info(TeamLeagueIn(t, id), teams.IndexOf(t) + 1, TeamPointsIn(t, id));
            return team;
        }
        var ranking = RankingPeriod(id);
        ranking["my_player"] = PlayerEntry(p);
        TeamData mine = GameServer.Teams.Of(this, p);
        if (mine != null) ranking["my_team"] = TeamEntry(mine);
        ranking["rankers"] = new JsonObject
        {
            ["solo"] = new JsonArray(players.Take(RankersMax).Select(q => (JsonNode)PlayerEntry(q)).ToArray()),
            ["team"] = new JsonArray(teams.Take(RankersMax).Select(t => (JsonNode)TeamEntry(t)).ToArray()),
        };
        return ranking;
    }

    /// <summary>The league a player plays a period in: the one it is in now, or the one it played the closed period in.</summary>
    string LeagueIn(PlayerData q, ulong id) =>
        q.RankingId == id ? q.League : q.ResultRankingId == id ? q.ResultLeague : "None";

    int TeamPointsIn(TeamData t, ulong id) =>
        t.Members.Keys.Select(PlayerById).Sum(q => PointsIn(q, id));

    /// <summary>A team plays a period in the league its points of the period before reached.</summary>
    string TeamLeagueIn(TeamData t, ulong id)
    {
        int points = id > 1 ? TeamPointsIn(t, id - 1) : 0;
        return points > 0 ? Leagues[Math.Max(1, catalog.LeaguePoints.Count(min => points >= min))] : "None";
    }
}
