// Stand-in for the Link SDK's entry point (sign-in and billing library): its settings, the wrappers
// the auth and purchase calls go through, the library's log, and its requests to the Link server,
// which on this machine is the game server stand-in at the hostap address.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Nodes;
using UnityEngine;

public static class LinkSystem
{
    private static bool debugEnabled;
    private static LinkAuthWrapperBase authWrapper;
    private static LinkPurchaseWrapperBase purchaseWrapper;

    internal static LinkAuthWrapperBase Auth
    {
        get { return authWrapper ?? (authWrapper = new LinkServerAuthWrapper()); }
    }

    internal static LinkPurchaseWrapperBase Purchase
    {
        get { return purchaseWrapper ?? (purchaseWrapper = new LinkStorePurchaseWrapper()); }
    }

    public static void Initialize()
    {
        Initialize(null, null, null, null, null);
    }

    /// <summary>Starts the library: its scene object and the auth module (deleteAuthToken drops the kept token).</summary>
    public static void Initialize(string linkAccessToken, string linkBaseUrl, string itemDisplayName, string base64PublicKey, bool? deleteAuthToken)
    {
        LinkSystemObject.Instance();
        Auth.AuthInitialize(linkAccessToken, linkBaseUrl, itemDisplayName, base64PublicKey, deleteAuthToken);
        if (itemDisplayName != null)
        {
            Purchase.Initialize(itemDisplayName);
        }
        Log("Initialize");
    }

    public static void SetDebugEnabled(bool enabled)
    {
        debugEnabled = enabled;
    }

    public static void Log(string message)
    {
        if (debugEnabled)
        {
            UnityEngine.Debug.Log("[Link] " + message);
        }
    }

    /// <summary>The Link server: the address of the hostap text asset.</summary>
    internal static string ServerUrl
    {
        get
        {
            TextAsset hostap = Resources.Load<TextAsset>("hostap");
            string url = hostap != null ? hostap.text.Trim() : string.Empty;
            return url.EndsWith("/") ? url : url + "/";
        }
    }

    /// <summary>
    /// Posts a JSON object to the Link server and hands the answer to onDone on the frame loop:
    /// SUCCESS with the reply, ERROR_NOT_FOUND for 404, ERROR_NETWORK when the server is not
    /// reached, ERROR_SERVER for another failure, ERROR_INVALID_RESPONSE for a reply that is not JSON.
    /// </summary>
    internal static void Post(string path, JsonObject body, Action<LinkErrorHandle.ResultCode, JsonNode> onDone)
    {
        LinkSystemObject.Run(PostRoutine(path, body, onDone));
    }

    private static IEnumerator PostRoutine(string path, JsonObject body, Action<LinkErrorHandle.ResultCode, JsonNode> onDone)
    {
        var headers = new Dictionary<string, string> { { "Content-Type", "application/json; charset=utf-8" } };
        WWW www = new WWW(ServerUrl + path, Encoding.UTF8.GetBytes(body.ToJsonString()), headers);
        yield return www;
        Log(path + " -> " + (www.error ?? www.text));
        if (!string.IsNullOrEmpty(www.error))
        {
            LinkErrorHandle.ResultCode code = !www.responseHeaders.ContainsKey("STATUS") ? LinkErrorHandle.ResultCode.ERROR_NETWORK
                : www.error.StartsWith("404") ? LinkErrorHandle.ResultCode.ERROR_NOT_FOUND : LinkErrorHandle.ResultCode.ERROR_SERVER;
            onDone(code, null);
            yield break;
        }
        JsonNode reply;
        try
        {
            reply = JsonNode.Parse(www.text);
        }
        catch (Exception)
        {
            reply = null;
        }
        onDone(reply != null ? LinkErrorHandle.ResultCode.SUCCESS : LinkErrorHandle.ResultCode.ERROR_INVALID_RESPONSE, reply);
    }
}
