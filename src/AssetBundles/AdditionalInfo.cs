/*
 * Serializable bundle records: each AdditionalInfo holds one bundle's name, hash, crc, size,
 * version and url, and AdditionalInfoList groups them under one version.
 */
using System;
using UnityEngine;

namespace AssetBundles
{
	[Serializable]
	public class AdditionalInfo
	{
		public string name;
		public string hash;
		public uint crc;
		public long size;
		public int version;
		public string url;
	}

	public class AdditionalInfoList
	{
		public string versionText;
		public int version;
		public AdditionalInfo[] list;
		public AdditionalInfo assetBundleInfo;

		public string ToString()
		{
			return JsonUtility.ToJson(this, true);
		}

		/// <summary>
		/// Scans in order and returns the first entry whose name matches, or null if none does. The
		/// list must not be null.
		/// </summary>
		public AdditionalInfo Find(string name)
		{
			for (int i = 0; i < list.Length; i++)
			{
				if (list[i].name == name)
				{
					return list[i];
				}
			}
			return null;
		}
	}
}
