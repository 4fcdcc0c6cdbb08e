/*
 * Per-bundle version, crc, size and hash, plus the asset paths it contains. The update field
 * starts at zero.
 */
using System.Collections.Generic;

namespace AssetBundles
{
    public class AssetBundleInfo
    {
        public int version;
        public uint crc;
        public long size;
        public string hash;
        public int update = 0;
        public List<string> m_AssetList = new List<string>();     // Resourcesフォルダから見たパス
    }
}
