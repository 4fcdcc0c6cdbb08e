/*
 * Keeps static state for downloadable asset bundles: which bundles the server's info sheet lists,
 * which are stored under the persistent data folder, which requests are in flight, and which
 * bundles are loaded for asset lookups. SetupBundleManager must run first, since it fills
 * bundleInfos and infoList, and NeedDownload, the manifest step and the version file all read
 * infoList. StartDownloadAllBundles starts a WWW request for every missing file.
 * GetDownloadingCount, or the rate and completion checks that call it, must then be polled: each
 * call writes finished files and forgets their requests, and the version file is written once the
 * last one succeeds. SetupDownloadedBundles loads the files into memory only when nothing is
 * missing and the stored version matches the server's.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace AssetBundles
{
	/// <summary>
	/// アセットバンドルの管理. インフォシートで必要なバンドルを知り、未取得のものをダウンロードして保存する.
	/// 読み込めるバンドルが無い間は ResourceManager が Resources から読む.
	/// </summary>
	public static class AssetBundleManager
	{
		/// <summary>
		/// Bundle files sit directly in this subfolder of the persistent data path, named by their
		/// bundle names.
		/// </summary>
		private const string BundleFolder = "bundles";
		/// <summary>
		/// The version file holds the server's whole info list as JSON; only its version field is
		/// read back.
		/// </summary>
		private const string VersionFileName = "bundle_version.json";

		/// <summary>
		/// Null until SetupBundleManager runs. While it is null NeedDownload reports false,
		/// GetCurrentAssetBundleVersion throws and the manifest step fails.
		/// </summary>
		private static AdditionalInfoList infoList;
		/// <summary>
		/// Keyed by bundle name, which is also the file name under BundlePath.
		/// </summary>
		private static Dictionary<string, AssetBundleInfo> bundleInfos = new Dictionary<string, AssetBundleInfo>();
		/// <summary>
		/// Names of the bundles this client needs on disk; filled from bundleInfos' keys.
		/// </summary>
		private static List<string> bundleWorkers = new List<string>();
		/// <summary>
		/// In-flight requests by bundle name; an entry is removed by GetDownloadingCount once its
		/// request is done.
		/// </summary>
		private static Dictionary<string, WWW> downloading = new Dictionary<string, WWW>();
		/// <summary>
		/// StartDownloadAllBundles fills this and drains it in the same call.
		/// </summary>
		private static Queue<string> downloadQueue = new Queue<string>();
		/// <summary>
		/// InitializeManager leaves this alone; only ResetAssetBundles unloads and clears it.
		/// </summary>
		private static Dictionary<string, AssetBundle> loadedBundles = new Dictionary<string, AssetBundle>();
		/// <summary>
		/// Number of files missing when the download started; the divisor for GetDownloadingRate.
		/// </summary>
		private static int downloadTotal;
		private static bool manifestLoaded;
		private static bool manifestError;

		/// <summary>
		/// Text of the last failed download or manifest setup; cleared by InitializeManager and
		/// StartDownloadAllBundles.
		/// </summary>
		public static string WwwError { get; private set; }

		internal static string BundlePath { get { return Path.Combine(Application.persistentDataPath, BundleFolder); } }

		/// <summary>
		/// Resets everything except loadedBundles, which stay in memory until ResetAssetBundles.
		/// </summary>
		public static void InitializeManager()
		{
			WwwError = null;
			infoList = null;
			bundleInfos.Clear();
			bundleWorkers.Clear();
			downloading.Clear();
			downloadQueue.Clear();
			downloadTotal = 0;
			manifestLoaded = false;
			manifestError = false;
		}

		/// <summary>読み込んだバンドルがあるときだけバンドルから探す.</summary>
		public static bool IsEnableAssetBundleManager()
		{
			// Asset lookups use bundles only while at least one is loaded.
			return loadedBundles.Count > 0;
		}

		#region Info Sheet
		public static AdditionalInfoList GetAssetBundleDeveloperInfo(string json)
		{
			try
			{
				// Malformed JSON is logged as a warning and returns null instead of throwing.
				return JsonUtility.FromJson<AdditionalInfoList>(json);
			}
			catch (Exception e)
			{
				Debug.LogWarning("AssetBundle developer info: " + e.Message);
				return null;
			}
		}

		/// <summary>このアプリ向けのインフォか（バージョン文字列がアプリのアセットバージョンと一致）.</summary>
		public static bool CheckInfoListApplication(AdditionalInfoList list)
		{
			// An empty versionText accepts any build; otherwise it must equal
			// BuildConfig.AssetVersion exactly.
			return list != null && (string.IsNullOrEmpty(list.versionText) || list.versionText == BuildConfig.AssetVersion);
		}

		public static WWW LoadInfoData(string url)
		{
			return new WWW(url);
		}

		/// <summary>インフォシート（バンドル名→情報）を読み込む.</summary>
		public static bool SetupBundleManager(string infoJson, AdditionalInfoList list)
		{
			// The sheet text gives the per-bundle entries, while the separately passed list
			// becomes infoList and supplies the server version.
			AdditionalInfoList sheet = GetAssetBundleDeveloperInfo(infoJson);
			if (sheet == null || sheet.list == null)
			{
				return false;
			}
			infoList = list;
			bundleInfos.Clear();
			// A name listed twice keeps the later entry.
			foreach (AdditionalInfo info in sheet.list)
			{
				bundleInfos[info.name] = new AssetBundleInfo { version = info.version, crc = info.crc, size = info.size, hash = info.hash };
			}
			return true;
		}

		public static int GetCurrentAssetBundleVersion()
		{
			// Throws, whereas NeedDownload treats a missing list as nothing to download.
			if (infoList == null)
			{
				throw new InvalidOperationException("asset bundle info is not set up");
			}
			return infoList.version;
		}

		/// <summary>端末に保存済みのバンドルのバージョン.</summary>
		public static int GetClientAppBundleVersion()
		{
			string path = Path.Combine(BundlePath, VersionFileName);
			// ReadAllText throws when the file is missing, so NeedDownload checks File.Exists
			// first.
			AdditionalInfoList saved = JsonUtility.FromJson<AdditionalInfoList>(File.ReadAllText(path));
			return saved.version;
		}

		public static void ClearBillboardWork()
		{
			// Drops needed names that are no longer in the sheet.
			bundleWorkers.RemoveAll(name => !bundleInfos.ContainsKey(name));
		}

		public static void CreateBundleWorkers()
		{
			Directory.CreateDirectory(BundlePath);
			// Replaces the whole list, so every bundle in the sheet is needed.
			bundleWorkers = bundleInfos.Keys.ToList();
		}
		#endregion

		#region Download
		private static string BundleFile(string name)
		{
			return Path.Combine(BundlePath, name);
		}

		/// <summary>保存済みのバンドルを確かめ、最新なら読み込む.</summary>
		public static IEnumerator SetupDownloadedBundles()
		{
			Directory.CreateDirectory(BundlePath);
			if (bundleWorkers.Count == 0)
			{
				bundleWorkers = bundleInfos.Keys.ToList();
			}
			// Nothing is loaded while a download is due, so a stale or partial set is never
			// opened.
			if (!NeedDownload)
			{
				// Already loaded names are skipped, so a bundle is never loaded twice.
				foreach (string name in bundleWorkers.Where(name => !loadedBundles.ContainsKey(name)))
				{
					AssetBundle bundle = AssetBundle.LoadFromFile(BundleFile(name));
					// A file that fails to load is left out, and its assets are not found in
					// bundles.
					if (bundle != null)
					{
						loadedBundles[name] = bundle;
					}
				}
			}
			// All the work runs on the coroutine's first step.
			yield break;
		}

		/// <summary>保存済みのバンドルのバージョンがサーバーのものと違うか、足りないバンドルがある.</summary>
		public static bool NeedDownload
		{
			get
			{
				if (infoList == null)
				{
					return false;
				}
				string path = Path.Combine(BundlePath, VersionFileName);
				// The checks are ordered so the version is read only when the file exists; any
				// needed name without a file also requires a download.
				return !File.Exists(path) || GetClientAppBundleVersion() != infoList.version
					|| bundleWorkers.Any(name => !File.Exists(BundleFile(name)));
			}
		}

		public static void StartLoadBundleManifest()
		{
			// The manifest step only checks that an info list is set, and it finishes within this
			// call.
			manifestError = infoList == null;
			manifestLoaded = !manifestError;
			if (manifestError)
			{
				WwwError = "asset bundle manifest is not set up";
			}
		}

		public static bool IsBundleManifestLoaded() { return manifestLoaded; }
		public static bool IsBundleManifestError() { return manifestError; }

		public static void StartDownloadAllBundles()
		{
			WwwError = null;
			// Only files that are absent are fetched; a file already present is kept, whatever its
			// version.
			downloadQueue = new Queue<string>(bundleWorkers.Where(name => !File.Exists(BundleFile(name))));
			downloadTotal = downloadQueue.Count;
			while (downloadQueue.Count > 0)
			{
				string name = downloadQueue.Dequeue();
				// Every request starts at once, so nothing stays queued after this loop.
				downloading[name] = new WWW(Machikoro.MachikoroClient.ViewModel.GetAssetBundleUrl(name));
			}
			// With nothing missing, the server version is saved at once, which makes NeedDownload
			// false.
			if (downloadTotal == 0)
			{
				SaveCurrentVersion();
			}
		}

		/// <summary>すべてのバンドルが揃ったので、サーバーのバージョンを保存して最新とする.</summary>
		private static void SaveCurrentVersion()
		{
			if (infoList != null)
			{
				File.WriteAllText(Path.Combine(BundlePath, VersionFileName), JsonUtility.ToJson(infoList));
			}
		}

		/// <summary>ダウンロード中の数. 終わったものは保存して外す.</summary>
		public static int GetDownloadingCount()
		{
			// The count is taken before harvesting, so the save below happens only on the call
			// that finished the last request.
			int count = downloading.Count;
			// Iterates over a copy because finished entries are removed during the loop.
			foreach (KeyValuePair<string, WWW> pair in downloading.ToArray())
			{
				if (!pair.Value.isDone)
				{
					continue;
				}
				// A failed request writes no file, and its error stays in WwwError.
				if (!string.IsNullOrEmpty(pair.Value.error))
				{
					WwwError = pair.Value.error;
				}
				else
				{
					File.WriteAllBytes(BundleFile(pair.Key), pair.Value.bytes);
				}
				pair.Value.Dispose();
				downloading.Remove(pair.Key);
			}
			// A recorded error blocks the save, so NeedDownload stays true and the version file
			// keeps the old version.
			if (count > 0 && downloading.Count == 0 && string.IsNullOrEmpty(WwwError))
			{
				SaveCurrentVersion();
			}
			return downloading.Count + downloadQueue.Count;
		}

		public static int GetDownloadingWWWCount
		{
			// Counts unfinished requests without writing or removing any.
			get { return downloading.Values.Count(w => !w.isDone); }
		}

		public static float GetDownloadingRate()
		{
			// Nothing to download counts as fully done and avoids dividing by zero.
			if (downloadTotal == 0)
			{
				return 1.0f;
			}
			// Example: 4 files at the start with 1 still pending gives 1 - 1/4 = 0.75. The call
			// also writes any finished files.
			return 1.0f - (float)GetDownloadingCount() / downloadTotal;
		}

		public static bool IsDownloadCompleted()
		{
			// GetDownloadingCount runs first, so files finishing now are written before
			// NeedDownload checks for them.
			return GetDownloadingCount() == 0 && string.IsNullOrEmpty(WwwError) && infoList != null && !NeedDownload;
		}

		/// <summary>読み込んだバンドルを外す. deleteFiles なら保存したファイルも消す.</summary>
		public static void ResetAssetBundles(bool deleteFiles)
		{
			foreach (AssetBundle bundle in loadedBundles.Values)
			{
				// Unload(false) keeps assets already loaded from the bundle alive.
				bundle.Unload(false);
			}
			loadedBundles.Clear();
			if (deleteFiles)
			{
				// Deleting the folder also removes the version file, so the next check requires a
				// full download.
				CleanCache();
			}
		}

		public static void CleanCache()
		{
			if (Directory.Exists(BundlePath))
			{
				Directory.Delete(BundlePath, true);
			}
			// The empty list is refilled from the sheet by SetupDownloadedBundles or
			// CreateBundleWorkers.
			bundleWorkers.Clear();
		}
		#endregion

		#region Load
		private static AssetBundle FindBundle(string assetName)
		{
			// Returns the first loaded bundle that contains the name; when several do, which one
			// is found depends on dictionary order.
			return loadedBundles.Values.FirstOrDefault(b => b.Contains(assetName));
		}

		public static T LoadAssetFromBundle<T>(string assetName) where T : UnityEngine.Object
		{
			AssetBundle bundle = FindBundle(assetName);
			// Null when no loaded bundle has the asset.
			return bundle != null ? bundle.LoadAsset<T>(assetName) : null;
		}

		public static T[] LoadAllAssetsFromBundle<T>(string assetName) where T : UnityEngine.Object
		{
			AssetBundle bundle = FindBundle(assetName);
			// Returns every asset of type T in the bundle that holds assetName, not only that
			// asset.
			return bundle != null ? bundle.LoadAllAssets<T>() : null;
		}

		public static AssetBundleRequest LoadAssetFromBundleAsync<T>(string assetName) where T : UnityEngine.Object
		{
			AssetBundle bundle = FindBundle(assetName);
			// Null instead of a request when no loaded bundle has the asset.
			return bundle != null ? bundle.LoadAssetAsync<T>(assetName) : null;
		}
		#endregion
	}
}
