// Stand-in for the game server's friends: a request made to a player (requesting on the asker's side,
// requested on the other's), a request made back turns both into friends, a rejection or a withdrawal
// ends either; the lists are answered as the client reads them (Machikoro.Model.PlayerDataModel).
using System.Text.Json.Nodes;

namespace GameServer;

public static class Friends
{
    /// <summary>The friends routes (friends/...); null for a path that is not one.</summary>
    public static JsonNode Dispatch(GameState state, PlayerData me, Request req, string path)
    {
        switch (path)
        {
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
        return profile;
    }

    static JsonObject List(GameState state, PlayerData me, string status) => new JsonObject
    {
        ["friends"] = new JsonArray(me.Friendships.Where(f => status == null || f.Value == status)
            .Select(f => (JsonNode)Player(state, me, state.PlayerById(f.Key))).ToArray()),
    };
}
