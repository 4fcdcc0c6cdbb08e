// The profile's replay tab's content that is not shipped: a replay row's buttons are named after the replay it
// shows, and the row prints what it shows; a battle's end is printed, a replay's beside its battle's.
using System.Linq;
using UnityEngine;

/// <summary>Names a replay row's play and protect buttons after the row's replay (ReplayPlayStart1, ReplayFavorite1 for
/// the first), so that a press can name them, and prints the row each time it shows another replay or its protection
/// changes: "replay N: title, date[, players by rank][, protected]".</summary>
class ReplayRowLog : MonoBehaviour
{
    string shown;

    void LateUpdate()
    {
        var row = GetComponent<UI.ReplayListButton>();
        // The replay delete window's row is no list's.
        if (GetComponentInParent<UI.ReplayList>() == null) return;
        // A row not yet given a replay shows nothing.
        if (string.IsNullOrEmpty(row.Title.text)) return;
        int number = row.GetDataIndex() + 1;
        row.PlayStartButton.name = "ReplayPlayStart" + number;
        row.FavoriteButton.name = "ReplayFavorite" + number;
        string players = string.Join(" ", new[] { row.PlayerName1, row.PlayerName2, row.PlayerName3, row.PlayerName4 }
            .Where(t => !string.IsNullOrEmpty(t.text)).Select(t => t.text));
        string text = "replay " + number + ": " + row.Title.text.Trim() + ", " + row.Date.text + (players.Length > 0 ? ", " + players : "") + (row.FavoritIcon.activeSelf ? ", protected" : "");
        if (text == shown) return;
        shown = text;
        System.Console.WriteLine(text);
    }
}

/// <summary>Prints the battle's end once: "battle end: round R, winner W, coins C0 C1 ..." ("replay end: ..." for a
/// replay), so that a replay's end can be set beside its battle's.</summary>
class BattleEndLog : MonoBehaviour
{
    bool shown;

    void Update()
    {
        Machikoro.Battle.BattleContext battle = GetComponent<BattleScene>().Battle;
        if (shown || battle == null || !battle.IsEnd) return;
        shown = true;
        System.Console.WriteLine((battle.IsReplayMode ? "replay" : "battle") + " end: round " + battle.Round + ", winner " + battle.WinnerPlayerIndex
            + ", coins " + string.Join(" ", battle.Players.Select(p => p.Coin)));
    }
}
