// Stand-in for the Link SDK's auth module (sign-in library): issues the device's link auth token
// through the Link server (the game server stand-in), keeps it in the device's preferences, connects
// it to a provider (here: a takeover code the server gives), restores it on another device from that
// code, checks the connection and deletes the account. The restore dialog's answer is the
// LINK_TAKEOVER_CODE setting; without it the dialog counts as closed. The token request signs the
// device in with its provider: with that setting, to the token connected to the code (as a restore);
// else to the kept or a new token, connected to a takeover code that the log shows.
using System;
using System.Text.Json.Nodes;
using UnityEngine;

public static class LinkAuth
{
    public delegate void OnGotLinkAuthToken(LinkErrorHandle.ResultCode resultCode, string linkAuthTokenOrErrorDetails);
    public delegate void OnRestoreEndEvent(LinkErrorHandle.ResultCode resultCode, string linkAuthToken);
    public delegate void OnCheckConnectedProvider(LinkErrorHandle.ResultCode resultCode, bool isConnected);

    public static void RequestLinkAuthToken(OnGotLinkAuthToken onGotLinkAuthToken)
    {
        LinkSystem.Auth.RequestLinkAuthToken(onGotLinkAuthToken);
    }

    public static void RestoreLinkAuthToken(OnRestoreEndEvent onRestoreEndEvent)
    {
        LinkSystem.Auth.RestoreLinkAuthToken(onRestoreEndEvent);
    }

    public static void CheckConnectedProvider(OnCheckConnectedProvider onCheckConnectedProvider)
    {
        LinkSystem.Auth.CheckConnectedProvider(onCheckConnectedProvider);
    }

    public static void ClearLinkAuthToken()
    {
        LinkSystem.Auth.ClearLinkAuthToken();
    }

    public static void ConnectLinkAuthTokenWithProvider()
    {
        LinkSystem.Auth.ConnectLinkAuthTokenWithProvider();
    }

    public static void DeleteLinkAccount()
    {
        LinkSystem.Auth.DeleteLinkAccount();
    }
}

/// <summary>The auth module of this machine: the Link server calls behind LinkAuthWrapperBase.</summary>
internal class LinkServerAuthWrapper : LinkAuthWrapperBase
{
    private const string TokenKey = "LinkAuthToken";
    private const string TakeoverCodeKey = "LinkTakeoverCode";

    public void AuthInitialize(string linkAccessToken, string linkBaseUrl, string itemDisplayName, string base64PublicKey, bool? deleteAuthToken)
    {
        if (deleteAuthToken == true)
        {
            ClearLinkAuthToken();
        }
    }

    public string GetLinkAuthToken()
    {
        string token = PlayerPrefs.GetString(TokenKey, string.Empty);
        return string.IsNullOrEmpty(token) ? null : token;
    }

    /// <summary>The token of the takeover code given, else the kept token, or a new one the server issues
    /// (this device keeps it), connected to a takeover code.</summary>
    public void RequestLinkAuthToken(LinkAuth.OnGotLinkAuthToken onGotLinkAuthToken)
    {
        if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("LINK_TAKEOVER_CODE")))
        {
            RestoreLinkAuthToken((result, restored) => onGotLinkAuthToken(result, restored ?? "link auth token not restored: " + result));
            return;
        }
        string token = GetLinkAuthToken();
        if (token != null)
        {
            ConnectLinkAuthTokenWithProvider();
            onGotLinkAuthToken(LinkErrorHandle.ResultCode.SUCCESS, token);
            return;
        }
        LinkSystem.Post("link/auth/token", new JsonObject(), (result, reply) =>
        {
            if (result != LinkErrorHandle.ResultCode.SUCCESS)
            {
                onGotLinkAuthToken(result, "link auth token not issued: " + result);
                return;
            }
            token = (string)reply["link_auth_token"];
            Keep(token);
            ConnectLinkAuthTokenWithProvider();
            onGotLinkAuthToken(LinkErrorHandle.ResultCode.SUCCESS, token);
        });
    }

    public void ClearLinkAuthToken()
    {
        Keep(string.Empty);
    }

    /// <summary>Connects the kept token to a takeover code the server gives; the code is logged for the player.</summary>
    public void ConnectLinkAuthTokenWithProvider()
    {
        string token = GetLinkAuthToken();
        if (token == null)
        {
            LinkSystem.Log("Connect: no link auth token");
            return;
        }
        LinkSystem.Post("link/auth/connect", new JsonObject { ["link_auth_token"] = token }, (result, reply) =>
        {
            if (result != LinkErrorHandle.ResultCode.SUCCESS)
            {
                LinkSystem.Log("Connect FAILED. Error = " + result);
                return;
            }
            string code = (string)reply["takeover_code"];
            PlayerPrefs.SetString(TakeoverCodeKey, code);
            PlayerPrefs.Save();
            UnityEngine.Debug.Log("Link takeover code: " + code);
        });
    }

    /// <summary>Restores the token connected to the takeover code given in the restore dialog; this device keeps it.</summary>
    public void RestoreLinkAuthToken(LinkAuth.OnRestoreEndEvent onRestoreEndEvent)
    {
        string code = Environment.GetEnvironmentVariable("LINK_TAKEOVER_CODE");
        if (string.IsNullOrEmpty(code))
        {
            onRestoreEndEvent(LinkErrorHandle.ResultCode.CANCELED, null);
            return;
        }
        LinkSystem.Post("link/auth/restore", new JsonObject { ["takeover_code"] = code.Trim() }, (result, reply) =>
        {
            if (result != LinkErrorHandle.ResultCode.SUCCESS)
            {
                onRestoreEndEvent(result, null);
                return;
            }
            string token = (string)reply["link_auth_token"];
            Keep(token);
            onRestoreEndEvent(LinkErrorHandle.ResultCode.SUCCESS, token);
        });
    }

    public void CheckConnectedProvider(LinkAuth.OnCheckConnectedProvider onCheckConnectedProvider)
    {
        string token = GetLinkAuthToken();
        if (token == null)
        {
            onCheckConnectedProvider(LinkErrorHandle.ResultCode.ERROR_NO_LINK_AUTH_TOKEN, false);
            return;
        }
        LinkSystem.Post("link/auth/connected", new JsonObject { ["link_auth_token"] = token }, (result, reply) =>
        {
            onCheckConnectedProvider(result, result == LinkErrorHandle.ResultCode.SUCCESS && (bool)reply["connected"]);
        });
    }

    /// <summary>Deletes the account on the server, then the token this device keeps.</summary>
    public void DeleteLinkAccount()
    {
        string token = GetLinkAuthToken();
        if (token == null)
        {
            return;
        }
        LinkSystem.Post("link/auth/delete", new JsonObject { ["link_auth_token"] = token }, (result, reply) =>
        {
            LinkSystem.Log("DeleteLinkAccount " + result);
            if (result == LinkErrorHandle.ResultCode.SUCCESS)
            {
                ClearLinkAuthToken();
            }
        });
    }

    private static void Keep(string token)
    {
        PlayerPrefs.SetString(TokenKey, token);
        PlayerPrefs.Save();
    }
}
