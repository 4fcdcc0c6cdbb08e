/*
 * Creates the bundle folder under the persistent data path; CreateDirectory does nothing when it
 * already exists.
 */
using System.IO;

namespace AssetBundles
{
	/// <summary>
	/// アセットバンドルの保存先.
	/// </summary>
	public static class AssetBundlePaths
	{
		/// <summary>保存先のディレクトリを作る（あればそのまま）.</summary>
		public static void SetupBasePath()
		{
			Directory.CreateDirectory(AssetBundleManager.BundlePath);
		}
	}
}
