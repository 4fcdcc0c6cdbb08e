// Stand-in for the Link server (the account side of the sign-in library, stubs/Plugins/Link): issues
// link auth tokens, connects a token to a takeover code (the stand-in's sign-in provider), gives the
// token back for its code on another device, answers whether a token is connected, deletes accounts;
// and the game's side of it (the aiming/link API): the game account saved for a token, restored from it.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using GameServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public static class LinkEndpoints
{
    const string CodeLetters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

    static readonly object sync = new object();
    static readonly HashSet<string> tokens = new HashSet<string>();
    static readonly Dictionary<string, string> tokenOfCode = new Dictionary<string, string>();
    static readonly Dictionary<string, string> codeOfToken = new Dictionary<string, string>();

    static readonly Dictionary<string, ulong> accountOfToken = new Dictionary<string, ulong>();

    /// <summary>Saves the player's account for the token (aiming/link/save); an unknown token is refused.</summary>
    public static JsonObject SaveAccount(PlayerData player, string token)
    {
        lock (sync) {
            if (token == null || !tokens.Contains(token)) throw new ApiError("LINK_0001", "unknown link auth token");
            accountOfToken[token] = player.Id;
        }
        return new JsonObject();
    }

    /// <summary>The ids of the account saved for the token (aiming/link/restore), with which a device logs in to it.</summary>
    public static JsonObject RestoreAccount(GameState state, string token)
    {
        ulong id;
        lock (sync) {
            if (token == null || !accountOfToken.TryGetValue(token, out id)) throw new ApiError("LINK_0002", "no account saved for this link auth token");
        }
        PlayerData p = state.PlayerById(id);
        return new JsonObject { ["d_id"] = p.DId, ["s_id"] = p.SId };
    }

    public static void Map(WebApplication app)
    {
        Post(app, "/link/auth/token", Issue);
        Post(app, "/link/auth/connect", Connect);
        Post(app, "/link/auth/restore", Restore);
        Post(app, "/link/auth/connected", Connected);
        Post(app, "/link/auth/delete", Delete);
    }

    static void Post(WebApplication app, string path, Func<JsonObject, JsonObject> handler)
    {
        app.MapPost(path, async (HttpRequest request) => {
            var body = (await JsonNode.ParseAsync(request.Body)) as JsonObject ?? new JsonObject();
            JsonObject answer;
            lock (sync) {
                answer = handler(body);
            }
            return answer == null ? Results.NotFound() : Results.Text(answer.ToJsonString(), "application/json");
        });
    }

    static JsonObject Issue(JsonObject body)
    {
        string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        tokens.Add(token);
        return new JsonObject { ["link_auth_token"] = token };
    }

    /// <summary>The token's takeover code: the one it has, else a new one. Unknown token: not found.</summary>
    static JsonObject Connect(JsonObject body)
    {
        string token = (string)body["link_auth_token"];
        if (token == null || !tokens.Contains(token)) return null;
        string code;
        if (!codeOfToken.TryGetValue(token, out code)) {
            do {
                code = RandomNumberGenerator.GetString(CodeLetters, 10);
            } while (tokenOfCode.ContainsKey(code));
            codeOfToken[token] = code;
            tokenOfCode[code] = token;
        }
        return new JsonObject { ["takeover_code"] = code };
    }

    static JsonObject Restore(JsonObject body)
    {
        string code = ((string)body["takeover_code"] ?? "").ToUpperInvariant();
        string token;
        return tokenOfCode.TryGetValue(code, out token) ? new JsonObject { ["link_auth_token"] = token } : null;
    }

    static JsonObject Connected(JsonObject body)
    {
        string token = (string)body["link_auth_token"];
        if (token == null || !tokens.Contains(token)) return null;
        return new JsonObject { ["connected"] = codeOfToken.ContainsKey(token) };
    }

    static JsonObject Delete(JsonObject body)
    {
        string token = (string)body["link_auth_token"];
        if (token == null || !tokens.Remove(token)) return null;
        string code;
        if (codeOfToken.Remove(token, out code)) tokenOfCode.Remove(code);
        return new JsonObject();
    }
}
