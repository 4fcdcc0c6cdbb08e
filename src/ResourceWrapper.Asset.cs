/*
 * Returns the loaded asset from whichever request exists, checking the bundle request first. The
 * as cast means an unfinished request or a wrong type yields null.
 */
using UnityEngine;

public partial class ResourceWrapper {

	/// <summary>
	/// 読み込んだアセットを T で返す（バンドル側を優先、未完了・型違いは null）
	/// </summary>
	public T GetAsset<T>()
		where T : Object {
		if (AssetBundleRequest != null)
			return AssetBundleRequest.asset as T;
		if (ResourceRequest != null)
			return ResourceRequest.asset as T;
		return null;
	}

}
