/*
 * Static wrappers over three native functions linked into the app itself ("__Internal"). They
 * return the iOS bundle identifier, the short version string and the bundle version. Each wrapper
 * calls its native function and returns the string unchanged.
 */
using System.Runtime.InteropServices;


public class iOSBundleVersionManager
{
    /// <summary>
    /// "__Internal" binds to symbols in the app binary, so these calls resolve only in builds that
    /// link that native code.
    /// </summary>
    [DllImport ("__Internal")]
    private static extern string GetBundleIdentifier_();

    public static string GetBundleIdentifier()
    {
        string identifier = GetBundleIdentifier_();
        return identifier;
    }


    [DllImport ("__Internal")]
    private static extern string GetBundleShortVersionString_();

    public static string GetBundleShortVersionString()
    {
        string version = GetBundleShortVersionString_();
        return version;
    }


    [DllImport ("__Internal")]
    private static extern string GetBundleVersion_();

    public static string GetBundleVersion()
    {
        string version = GetBundleVersion_();
        return version;
    }
}
