/*
 * Holds compile-time constants for the names of locally stored files and their format version
 * numbers, two asset version names, and a Firebase switch. Nothing here is read from disk or
 * changed at run time.
 */
using MaxMiniJSON;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class AppConfig {

	/// <summary>
	/// Each version constant pairs with the file-name property that shares its prefix, e.g.
	/// AuthFileVersion with AuthFileName.
	/// </summary>
	public const int AuthFileVersion = 7;
	public const int SaveFileVersion = 1;
	public const int ChatFileVersion = 1;
	public const int TownIncomeFileVersion = 1;
	public const int ReviewFileVersion = 1;
	public const int MiscSaveFileVersion = 1;
	public const int KludgySaveFileVersion = 1;

	public static string AuthFileName { get { return "auth"; } }
	public static string SaveFileName { get { return "save"; } }
	public static string ChatFileName { get { return "chat"; } }
	public static string TownIncomeFileName { get { return "town_income"; } }
	public static string ReviewFileName { get { return "review"; } }
	public static string MiscSaveFileName { get { return "misc"; } }
	public static string KludgySaveFileName { get { return "kludgy_save"; } }
	public static string AssetVersionFileName { get { return "assetbundle"; } }
	public static string AssetBundleVersionResourceName { get { return "assetversion"; } }

	/// <summary>
	/// This is hard-coded to true, so every caller that checks it takes the Firebase path.
	/// </summary>
	public static bool IsFirebaseEnabled { get { return true; } }

}
