// Stand-in for the game server's quest reward master: a quest's rewards for a win or a loss (its Reward.Rank ids in
// the quest rewards master) and its first clear's items, read from the master data the client ships (SOQuests.json and
// SOQuestRewards.json, through Cards.Master wherever the server is started from); and the check of a posted battle result against the hash
// the client sends with it.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer;

public static class QuestRewards
{
    /// <summary>The reward of a win (rank 1) or a loss of the quest: its gold and exp, and the items it gives (the
    /// reward's drops, and on a first clear the quest's first-time items).</summary>
    public static (int gold, int exp, List<ItemAmount> items) For(int questId, bool won, bool firstClear)
    {
        var items = new List<ItemAmount>();
        JsonNode quest = Cards.Master.Table("SOQuests").FirstOrDefault(q => (int)q["Id"] == questId);
        JsonArray rank = quest?["Reward"]?["Rank"]?.AsArray();
        int index = won ? 0 : 1;
        JsonNode reward = rank == null || rank.Count <= index ? null : Cards.Master.Table("SOQuestRewards").FirstOrDefault(r => (long)r["Id"] == (long)rank[index]);
        foreach (JsonNode drop in (reward?["DropList"]?.AsArray() ?? new JsonArray()).Concat(firstClear ? quest["Reward"]["FirstTime"].AsArray() : new JsonArray()))
            items.Add(new ItemAmount { Type = (string)drop["type"], Id = (int)drop["id"], Num = (int)drop["num"] });
        return (reward == null ? 0 : (int)reward["Gold"], reward == null ? 0 : (int)reward["Exp"], items);
    }

    /// <summary>The team of a seat of the quest's battle, as the client's teams are: a two-on-two's pairs alternate (its
    /// BattleMode 8: seats 0 and 2, 1 and 3), a raid's raiders are one and its boss, the last seat, the other (BattleMode 10,
    /// 11); the seat itself in a battle of no teams.</summary>
    public static int Team(int questId, int seat, int seats) => (int?)Cards.Master.Table("SOQuests").FirstOrDefault(q => (int)q["Id"] == questId)?["BattleMode"] switch
    {
        8 => seat % 2,
        10 or 11 => seat == seats - 1 ? 1 : 0,
        _ => seat,
    };

    /// <summary>Whether the result's check is the hash of its battle, rank and replay, as the client makes it.</summary>
    public static bool Checks(ulong battleId, int rank, string replay, string check)
    {
        byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(battleId + ":" + rank + ":" + replay));
        return check == Convert.ToHexString(hash).ToLowerInvariant();
    }
}
