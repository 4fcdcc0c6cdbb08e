/*
 * Exposes build and app metadata as lazily loaded static properties. Every getter except the three
 * fixed feature flags calls Cache, which fills all fields at once on first use. Package name,
 * version name and version code come from the Android package manager through JNI. The other
 * values come from TextAsset resources loaded by name, and each keeps its field initializer as the
 * fallback. After that first call the fields are only read, so the values do not change for the
 * rest of the run.
 */
using System;
using UnityEngine;
using UI;

public static class BuildConfig
{
	public const string UrlScheme = "com.example.machikoro";

	public const string VersionIdAssetName = "versionid";
	public const string HostApAssetName = "hostap";
	public const string UsesAssetBundleAssetName = "assetbundle";
	public const string BuildTagAssetName = "buildtag";
	public const string RevisionAssetName = "revision";
	public const string BuildIdAssetName = "buildid";
	public const string AssetVersionAssetName = "assetversion";

	private static bool usesAssetBundle = false;

	/// <summary>
	/// Set at the start of Cache, before any load runs, so a load that throws is not retried and
	/// the fields after it keep their initial values.
	/// </summary>
	private static bool hasCached = false;
	/// <summary>
	/// Separate guard for the JNI lookup, so the three package getters share a single query.
	/// </summary>
	private static bool hasAndroidPackageInfoCached = false;

	private static Platform platform = global::Platform.Unknown;
	private static string bundleId = "(Undefined)";
	private static string versionName = "0.0.0";
	private static int versionCode = -1;
	private static string bundleVersion = "(Undefined)";
	private static string versionId = "0.0.0";
	private static string hostAp = String.Empty;
	private static string buildTag = String.Empty;
	/// <summary>
	/// Keeps -1 when the asset is absent or its text is not an integer; the same holds for buildId
	/// below.
	/// </summary>
	private static int revision = -1;
	private static int buildId = -1;

	private static string assetVersion = String.Empty;

	/// <summary>
	/// Null until CachePackageInfo has run.
	/// </summary>
	private static string androidBundlId;
	private static string androidVersionName;
	private static int androidVersionCode;

	/// <summary>
	/// Fallback used when the "timeouttime" asset is missing or does not parse as an integer.
	/// </summary>
	private static int timeOutTime = 15;

	public static Platform Platform
	{
		get
		{
			Cache();
			return platform;
		}
	}

	public static string BundleId
	{
		get
		{
			Cache();
			return bundleId;
		}
	}

	public static string VersionName
	{
		get
		{
			Cache();
			return versionName;
		}
	}

	public static int VersionCode
	{
		get
		{
			Cache();
			return versionCode;
		}
	}

	public static string BundleVersion
	{
		get
		{
			Cache();
			return bundleVersion;
		}
	}

	public static string VersionId
	{
		get
		{
			Cache();
			return versionId;
		}
	}

	public static string HostAp
	{
		get
		{
			Cache();
			return hostAp;
		}
	}

	public static string AssetVersion
	{
        get {
            Cache();
            return assetVersion;
        }
	}

	public static bool UsesAssetBundle
	{
		get
		{
			Cache();
			return usesAssetBundle;
		}
	}

	public static string BuildTag
	{
		get
		{
			Cache();
			return buildTag;
		}
	}

	public static int Revision
	{
		get
		{
			Cache();
			return revision;
		}
	}

	public static int BuildId
	{
		get
		{
			Cache();
			return buildId;
		}
	}

    public static int TimeOutTime
    {
        get
        {
            Cache();
            return timeOutTime;
        }
    }

    /// <summary>
    /// These flags return constants and never call Cache.
    /// </summary>
    public static bool IsWebViewEnabled {
        get {
            return true;
        }
    }

    public static bool IsRankingBattleDummyNpcEnabled {
        get {
            return true;
        }
    }

    public static bool IsFreeBattleDummyNpcEnabled {
        get {
            return true;
        }
    }

	private static void Cache()
	{
		if (!hasCached) {
			hasCached = true;

			// Fixed to Android here, whatever the device reports.
			platform = global::Platform.Android;

			bundleId = getBundleId();
			versionName = getVersionName();
			versionCode = getVersionCode();
			bundleVersion = getBundleVersion();
			versionId = getVersionId();
            hostAp = getHostAp();

            // Each field is passed as its own default, so a missing asset leaves the initializer
            // value in place.
            assetVersion = getTextAsset(AssetVersionAssetName, assetVersion);

			// The bool default becomes 0 or 1, and any non-zero parsed integer means true. For
			// example "2" gives true, "0" gives false, and "yes" fails to parse and keeps false.
			usesAssetBundle = (getTextAssetInt(UsesAssetBundleAssetName, usesAssetBundle ? 1 : 0) != 0);
			buildTag = getTextAsset(BuildTagAssetName, buildTag);
			revision = getTextAssetInt(RevisionAssetName, revision);
			buildId = getTextAssetInt(BuildIdAssetName, buildId);
            timeOutTime = getTextAssetInt("timeouttime", timeOutTime);
		}
	}

	private static string getBundleId()
	{
		CachePackageInfo();
		return androidBundlId;
	}

	private static string getVersionName()
	{
		CachePackageInfo();
		return androidVersionName;
	}

	private static int getVersionCode()
	{
		CachePackageInfo();
		return androidVersionCode;
	}

	private static string getBundleVersion()
	{
		return bundleVersion;
	}

	/// <summary>
	/// Walks UnityPlayer.currentActivity, then the application context, the PackageManager and
	/// getPackageInfo(packageName, 0). The using blocks release each Java reference in turn. The
	/// flag is set only after all three reads succeed, so a thrown exception leaves it false and
	/// the next caller tries again.
	/// </summary>
	private static void CachePackageInfo()
	{
		if (!hasAndroidPackageInfoCached) {
			using (AndroidJavaClass clsUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject objContext = clsUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getApplicationContext")) {
					using (AndroidJavaObject objPackageManager = objContext.Call<AndroidJavaObject>("getPackageManager")) {
						using (AndroidJavaObject objPackageInfo = objPackageManager.Call<AndroidJavaObject>("getPackageInfo", objContext.Call<string>("getPackageName"), 0)) {
							androidBundlId = objPackageInfo.Get<string>("packageName");
							androidVersionName = objPackageInfo.Get<string>("versionName");
							androidVersionCode = objPackageInfo.Get<int>("versionCode");
						}
					}
				}
			}
			hasAndroidPackageInfoCached = true;
		}
	}

	private static string getVersionId()
	{
		return getTextAsset(VersionIdAssetName, versionId);
	}

	private static string getHostAp()
	{
		return getTextAsset(HostApAssetName, hostAp);
	}

	/// <summary>
	/// Returns the asset's text untrimmed, or defaultValue when no resource of that name loads.
	/// </summary>
	private static string getTextAsset(string path, string defaultValue)
	{
		TextAsset asset = ResourceManager.LoadResource<TextAsset>(path);
		if (asset != null) {
			return asset.text;
		}
		return defaultValue;
	}

	private static int getTextAssetInt(string path, int defaultValue)
	{
		TextAsset asset = ResourceManager.LoadResource<TextAsset>(path);
		if (asset != null) {
			string number = asset.text;
			int newNumber = -1;
			// Int32.TryParse with default styles allows leading and trailing whitespace, so a text
			// of "42\n" yields 42. On failure the -1 is discarded and defaultValue is returned.
			if (Int32.TryParse(number, out newNumber)) {
				return newNumber;
			}
		}
		return defaultValue;
	}
}
