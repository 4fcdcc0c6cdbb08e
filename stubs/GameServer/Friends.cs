// Stand-in for the game server's friends: a request made to a player (requesting on the asker's side,
// requested on the other's), a request made back turns both into friends, a rejection or a withdrawal
// ends either; the lists are answered as the client reads them (Machikoro.Model.PlayerDataModel). A player mutes
// and releases others (the mute list), cheers a friend once a day (its diamonds: see Catalog.CheerDiamond) and
// finds players by name.
using System.Text.Json.Nodes;

namespace GameServer;

public static class Friends
{
    /// <summary>The friends routes (friends/...); null for a path that is not one.</summary>
    public static JsonNode Dispatch(GameState state, PlayerData me, Request req, string path)
    {
        // The name is the path's last part (a number is a name too); an empty name finds nobody.
        if (path.StartsWith("player/search/name"))
        {
            string name = req.Path.Length > 3 ? req.Path[3] : null;
            var found = state.AllPlayers.Where(p => p != me && !string.IsNullOrEmpty(name) && p.Name.Contains(name, StringComparison.OrdinalIgnoreCase)).ToList();
            return new JsonObject
            {
                ["player_list"] = new JsonArray(found.Take(SearchMax).Select(p => (JsonNode)Player(state, me, p)).ToArray()),
                ["has_more_results"] = found.Count > SearchMax,
            };
        }
        switch (path)
        {
        case "mutes":
            return Mutes(state, me);
        case "mutes/#/add":
        case "mutes/#/remove":
        {
            var other = state.PlayerById(ulong.Parse(req.Path[1]));
            if (other == me) throw new ApiError("FRIEND_0001", "a player cannot mute themselves");
            if (req.Path[2] == "add") me.Mutes.Add(other.Id);
            else me.Mutes.Remove(other.Id);
            return Mutes(state, me);
        }
        case "mutes/remove/all":
            me.Mutes.Clear();
            return Mutes(state, me);
        case "friends/cheer":
            return Cheer(state, me, Other(state, me, req));
        case "friends":
            return List(state, me, "friends");
        case "friends/requesting":
            return List(state, me, "requesting");
        case "friends/requested":
            return List(state, me, "requested");
        case "friends/all":
            return List(state, me, null);
        case "friends/request":
        {
            var other = Other(state, me, req);
            if (me.Friendships.GetValueOrDefault(other.Id) == "requested") Set(me, other, "friends", "friends");
            else if (!me.Friendships.ContainsKey(other.Id)) Set(me, other, "requesting", "requested");
            return new JsonObject { ["target_player"] = Player(state, me, other) };
        }
        case "friends/reject":
        {
            var other = Other(state, me, req);
            me.Friendships.Remove(other.Id);
            other.Friendships.Remove(me.Id);
            return new JsonObject { ["target_player"] = Player(state, me, other) };
        }
        }
        return null;
    }

    const int SearchMax = 20;

    static JsonObject Mutes(GameState state, PlayerData me) => new JsonObject
    {
        ["players"] = new JsonArray(me.Mutes.Select(id => (JsonNode)Player(state, me, state.PlayerById(id))).ToArray()),
    };

    static string Today => DateTime.UtcNow.ToString("yyyy-MM-dd");

    /// <summary>The friends the player cheered today.</summary>
    public static int SentToday(PlayerData p) => p.CheerDays.Count(d => d.Value == Today);

    /// <summary>A friend's cheer, once a day a friend: within the day's limits the cheering player gets its diamonds
    /// at once, the friend its own at its next login (with the login's count of cheers).</summary>
    static JsonObject Cheer(GameState state, PlayerData me, PlayerData other)
    {
        if (me.Friendships.GetValueOrDefault(other.Id) != "friends") throw new ApiError("FRIEND_0002", "only a friend can be cheered");
        if (me.CheerDays.GetValueOrDefault(other.Id) == Today) throw new ApiError("FRIEND_0003", "the friend was cheered today");
        me.CheerDays[other.Id] = Today;
        var catalog = state.Catalog;
        bool sent = SentToday(me) <= catalog.CheerSentMax;
        int received = state.AllPlayers.Count(p => p.CheerDays.GetValueOrDefault(other.Id) == Today);
        bool got = received <= catalog.CheerReceivedMax;
        if (sent) me.Diamond += catalog.CheerDiamond;
        if (got)
        {
            other.CheerCount++;
            other.CheerDiamond += catalog.CheerDiamond;
        }
        return new JsonObject
        {
            ["player"] = state.Status(me),
            ["target_player"] = Player(state, me, other),
            ["cheer"] = new JsonObject
            {
                ["sender_status"] = sent ? "success" : "limit_over", ["receiver_status"] = got ? "success" : "limit_over",
                ["sent_count"] = SentToday(me), ["received_count"] = received,
            },
        };
    }

    static PlayerData Other(GameState state, PlayerData me, Request req)
    {
        var other = state.PlayerById((ulong)req.Long("target_id"));
        if (other.Id == me.Id) throw new ApiError("FRIEND_0001", "a player cannot be their own friend");
        return other;
    }

    static void Set(PlayerData me, PlayerData other, string mine, string theirs)
    {
        me.Friendships[other.Id] = mine;
        other.Friendships[me.Id] = theirs;
    }

    /// <summary>The other player's profile with the friendship's status as the player sees it.</summary>
    static JsonObject Player(GameState state, PlayerData me, PlayerData other)
    {
        var profile = state.Profile(other);
        profile["friendship"]["status"] = me.Friendships.GetValueOrDefault(other.Id, "nothing");
        profile["cheer"] = new JsonObject { ["cheered"] = me.CheerDays.GetValueOrDefault(other.Id) == Today, ["sent_count"] = SentToday(other) };
        return profile;
    }

    static JsonObject List(GameState state, PlayerData me, string status) => new JsonObject
    {
        ["friends"] = new JsonArray(me.Friendships.Where(f => status == null || f.Value == status)
            .Select(f => (JsonNode)Player(state, me, state.PlayerById(f.Key))).ToArray()),
    };
}
