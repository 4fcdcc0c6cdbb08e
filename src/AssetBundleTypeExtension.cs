/// <summary>
/// Maps each AssetBundleType to two strings: a short code from GetUrlContext and a manifest name
/// from GetManifestName. The three Android variants share the manifest name "Android" but each gets
/// its own code. Any value not listed in a switch falls through to "none" in both methods.
/// </summary>
public static class AssetBundleTypeExtension
{
    public static string GetUrlContext(this AssetBundleType type)
    {
        switch (type)
        {
            case AssetBundleType.Windows: return "win";
            case AssetBundleType.OSX: return "osx";
            case AssetBundleType.iOS: return "ios";
            case AssetBundleType.AndroidAtc: return "aatc";
            case AssetBundleType.AndroidDxt: return "adxt";
            case AssetBundleType.AndroidPvr: return "apvr";
        }
        return "none";
    }

    public static string GetManifestName(this AssetBundleType type)
    {
        switch (type)
        {
            case AssetBundleType.Windows: return "Windows";
            case AssetBundleType.OSX: return "OSX";
            case AssetBundleType.iOS: return "iOS";
            case AssetBundleType.AndroidAtc: return "Android";
            case AssetBundleType.AndroidDxt: return "Android";
            case AssetBundleType.AndroidPvr: return "Android";
        }
        return "none";
    }
}
