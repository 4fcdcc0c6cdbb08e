//! Assetbundleの種類
public enum AssetBundleType : int
{
    /// <summary>This type need to be parse</summary>
    Unknown = -1,
    /// <summary>This type refers none AssetBundle. Well, it is included as a type only for convenience in parsing. </summary>
    None = 0,
    /// <summary>Windows用AssetBundle</summary>
    Windows = 1,
    /// <summary>OSX用AssetBundle</summary>
    OSX = 2,
    /// <summary>iOS用AssetBundle</summary>
    iOS = 3,
    /// <summary>Android用AssetBundle（ATC圧縮）</summary>
    AndroidAtc = 4,
    /// <summary>Android用AssetBundle（DXT圧縮）</summary>
    AndroidDxt = 5,
    /// <summary>Android用AssetBundle（PVR圧縮）</summary>
    AndroidPvr = 6,
}
