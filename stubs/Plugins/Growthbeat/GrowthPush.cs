// Stand-in for the GrowthPush SDK (push notifications and tags): this machine has no push service,
// so no device token comes; the token request, events and tags it would send are written to the log.
using System.Collections.Generic;
using UnityEngine;

public class GrowthPush
{
    public enum Environment
    {
        Unknown,
        Development,
        Production,
    }

    private static readonly GrowthPush instance = new GrowthPush();

    private readonly Dictionary<string, string> tags = new Dictionary<string, string>();

    public static GrowthPush GetInstance()
    {
        return instance;
    }

    public void RequestDeviceToken(string senderId, Environment environment)
    {
        UnityEngine.Debug.Log("[GrowthPush] device token requested (" + senderId + ", " + environment + "): no push service");
    }

    public void TrackEvent(string name)
    {
        UnityEngine.Debug.Log("[GrowthPush] event " + name);
    }

    /// <summary>Sets a tag; a tag already set to the same value is not sent again.</summary>
    public void SetTag(string name, string value)
    {
        string old;
        if (tags.TryGetValue(name, out old) && old == value)
        {
            return;
        }
        tags[name] = value;
        UnityEngine.Debug.Log("[GrowthPush] tag " + name + "=" + value);
    }

    /// <summary>The device's own tags.</summary>
    public void SetDeviceTags()
    {
        SetTag("Device", SystemInfo.deviceModel);
        SetTag("OS", SystemInfo.operatingSystem);
        SetTag("Language", Application.systemLanguage.ToString());
        SetTag("AppVersion", Application.version);
    }
}
