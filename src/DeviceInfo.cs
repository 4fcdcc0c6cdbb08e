
public class iOSInfo
{
    /// <summary>
    /// iPhoneの機種情報
    /// </summary>
    public string model;

    /// <summary>
    /// 最高画質の時の時の最大の解像度の横幅
    /// </summary>
    public float resMaxWidth;

    /// <summary>
    /// device情報：時分機種毎に保持するQuality情報
    /// </summary>
    public int qualityInfoIndex;
}

public class AndroidInfo
{
    /// <summary>
    /// Device情報: デバイスで取得した名称
    /// </summary>
    public string deviceModelOrGraphicsDeviceName;

    /// <summary>
    /// 最高画質の時の時の最大の解像度の横幅
    /// </summary>
    public float resMaxWidth;

    /// <summary>
    /// device情報：時分機種毎に保持するQuality情報
    /// </summary>
    public int qualityInfoIndex;
}


/// <summary>
/// 各機種ごとの最高~最低画質の情報
/// </summary>
public class QualityInfo
{
    /// <summary>
    /// Index: 対応する画質をArrayのIndex情報で格納
    /// </summary>
    public int index;

    // Level情報
    public EQualityLevels qualityLevel;

    // 各品質設定ON/OFF情報
    public bool tiltshift;
    public bool overlay;
    public bool battleSpotlight;
    public bool shadows;
    public bool particles;
}
