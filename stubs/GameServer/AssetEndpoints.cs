// Stand-in for the asset download host (the version check's host_dl): answers the developer config
// of the asset bundles and serves the info sheet and the bundles kept in <data>/assets. At first
// start that folder gets an info sheet (version 1) and one bundle, a zip of data files as the engine
// stand-in reads bundles. A new asset version: raise "version" in <data>/assets/info.json.
// One set of bundles serves every assets hash and platform folder of the URL.
using System.IO.Compression;
using System.Text;
using System.Text.Json.Nodes;

public static class AssetEndpoints
{
    const string InfoName = "info.json";

    public static void Map(WebApplication app, string dataDir)
    {
        string dir = Path.Combine(dataDir, "assets");
        if (!File.Exists(Path.Combine(dir, InfoName))) Generate(dir);
        app.MapGet("/assets/{hash}/{platform}/{file}", (HttpRequest request, string hash, string platform, string file) => {
            if (file == "developer_config.json")
            {
                var info = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, InfoName)));
                string url = $"{request.Scheme}://{request.Host}/assets/{hash}/{platform}/{InfoName}";
                var config = new JsonObject
                {
                    ["versionText"] = "",
                    ["version"] = (int)info["version"],
                    ["assetBundleInfo"] = new JsonObject { ["name"] = InfoName, ["url"] = url },
                };
                return Results.Text(config.ToJsonString(), "application/json");
            }
            string path = Path.Combine(dir, Path.GetFileName(file));
            return File.Exists(path) ? Results.File(path, "application/octet-stream") : Results.NotFound();
        });
    }

    static void Generate(string dir)
    {
        Directory.CreateDirectory(dir);
        const string bundle = "common";
        string bundlePath = Path.Combine(dir, bundle);
        using (var zip = ZipFile.Open(bundlePath, ZipArchiveMode.Create))
        using (var writer = new StreamWriter(zip.CreateEntry("version.txt").Open(), new UTF8Encoding(false)))
            writer.Write("1");
        var info = new JsonObject
        {
            ["version"] = 1,
            ["list"] = new JsonArray(new JsonObject
            {
                ["name"] = bundle,
                ["size"] = new FileInfo(bundlePath).Length,
                ["version"] = 1,
            }),
        };
        File.WriteAllText(Path.Combine(dir, InfoName), info.ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
    }
}
