// Stand-in for the engine's AssetBundle: a bundle file here is a zip archive of data files, one entry an
// asset, made into assets the way Resources makes them from the files under Resources/.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            var bundle = new AssetBundle { name = Path.GetFileName(path) };
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(path))
                    foreach (ZipArchiveEntry e in zip.Entries.Where(e => e.Length > 0))
                        using (var ms = new MemoryStream())
                        {
                            e.Open().CopyTo(ms);
                            bundle.entries[Path.GetFileNameWithoutExtension(e.FullName)] = ms.ToArray();
                        }
            }
            catch (InvalidDataException) { return null; }
            return bundle;
        }

        public bool Contains(string assetName) { return entries.ContainsKey(Path.GetFileNameWithoutExtension(assetName)); }
        public T LoadAsset<T>(string assetName) where T : Object
        {
            return entries.TryGetValue(Path.GetFileNameWithoutExtension(assetName), out byte[] data) ? Resources.FromData(assetName, data, typeof(T)) as T : null;
        }
        public T[] LoadAllAssets<T>() where T : Object
        {
            return entries.Keys.Select(LoadAsset<T>).Where(a => a != null).ToArray();
        }
        public AssetBundleRequest LoadAssetAsync<T>(string assetName) where T : Object
        {
            var request = new AssetBundleRequest();
            // Loaded at once, so the request is done on return, where Unity loads over later
            // frames.
            request.asset = LoadAsset<T>(assetName);
            return request;
        }
        /// <summary>
        /// The argument is ignored; Unity destroys the loaded assets when it is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { entries.Clear(); destroyed = true; }
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }
}
