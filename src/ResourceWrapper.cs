/*
 * Wraps a pending asynchronous load from Resources or an asset bundle and reports whether a
 * request is held and whether it has finished.
 */
using UnityEngine;

public partial class ResourceWrapper {
	public ResourceRequest ResourceRequest;
	public AssetBundleRequest AssetBundleRequest;

	public ResourceWrapper() {
		ResourceRequest = null;
		AssetBundleRequest = null;
	}

	public ResourceWrapper(ResourceRequest req) {
		ResourceRequest = req;
	}

	public ResourceWrapper(AssetBundleRequest req) {
		AssetBundleRequest = req;
	}

	public bool IsValid {
		get {
			return ResourceRequest != null || AssetBundleRequest != null;
		}
	}

	public bool IsDone {
		get {
			// The bundle request wins when both are set; with neither, this stays false.
			if (AssetBundleRequest != null)
				return AssetBundleRequest.isDone;
			if (ResourceRequest != null)
				return ResourceRequest.isDone;
			return false;
		}
	}

	public T GetScriptableObject<T>()
		where T : class {
		// Yields null when GetAsset returns no SOBase.
		var src = this.GetAsset<SOBase>();
		if (src != null)
			return src.GetData<T>();
		return null;
	}

}
