// Stand-in for the game server's announcements to all players: while the data folder holds announcement.txt,
// its text is posted once (again each time the text changes) to the promotion chat channel as an
// "announcement", which the clients show in their emergency window.
using System.Text.Json.Nodes;

namespace GameServer;

public static class Announcements
{
    public static void Start(string dataDir)
    {
        string file = Path.Combine(dataDir, "announcement.txt");
        string posted = null;
        new Thread(() =>
        {
            while (true)
            {
                Thread.Sleep(1000);
                string text = File.Exists(file) ? File.ReadAllText(file).Trim() : null;
                if (string.IsNullOrEmpty(text) || text == posted) continue;
                posted = text;
                ChatEndpoints.Enqueue(new JsonObject
                {
                    ["channel_type"] = "Promotion",
                    ["channel_id"] = "0",
                    ["type"] = "announcement",
                    ["is_admin"] = "True",
                    ["player_id"] = 0,
                    ["player_name"] = "",
                    ["team_id"] = 0,
                    ["avatar_id"] = 0,
                    ["body"] = text,
                    ["stamp_id"] = 0,
                });
            }
        }) { IsBackground = true }.Start();
    }
}
