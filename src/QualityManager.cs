//
// Machikoro/QualityManager.cs
//
//
using UnityEngine;
using System.Linq;
using System.Text;
using Machikoro;
using Machikoro.Model;

/// <summary>
/// Static holder for the active render quality. SetupQuality must run after the server model's
/// quality and device lists are loaded. It fills baseQualityInfo, then the stored quality id, then
/// currentQualityInfo, in that order.
/// </summary>
public class QualityManager
{
    /// <summary>
    /// Set to true only as the last step of SetupQuality.
    /// </summary>
    public static
    bool HasSetup { get; set; }
    /// <summary>
    /// Name of the device-list entry picked in SetupQuality; it is left unset when the device list
    /// is missing.
    /// </summary>
    public static string DeviceConfigName { get; set; }
    /// <summary>
    /// While no current quality info is set, every Can* flag reports true and LimitParticles
    /// reports false, so all effects stay on.
    /// </summary>
    public static bool CanUseTiltShiftEffect { get { return (currentQualityInfo != null ? currentQualityInfo.tiltshift : true); } }
    public static bool CanUseScreenOverlay { get { return (currentQualityInfo != null ? currentQualityInfo.overlay : true); } }
    public static bool CanUseBattleSpotLight { get { return (currentQualityInfo != null ? currentQualityInfo.battleSpotlight : true); } }
    public static bool CanUseShadow { get { return (currentQualityInfo != null ? currentQualityInfo.shadows : true); } }
    /// <summary>
    /// Inverted: a quality entry whose particles flag is false makes this true.
    /// </summary>
    public static bool LimitParticles { get { return (currentQualityInfo != null ? !currentQualityInfo.particles : false); } }
    /// <summary>
    /// Casts the enum straight to a Unity quality-settings index, so the enum order must match the
    /// project's quality list; passing false skips the expensive changes Unity can apply on a level
    /// switch.
    /// </summary>
    public static void SetQualityLevel(EQualityLevels level)
    {
        QualitySettings.SetQualityLevel((int)level, false);
    }

    public static EQualityLevels QualityLevel
    {
        get
        {
            return (EQualityLevels)QualitySettings.GetQualityLevel();
        }
    }

    /// <summary>
    /// Written only through SetCurrentQuality; null means no entry is active and the Can* defaults
    /// apply.
    /// </summary>
    static QualityInfo currentQualityInfo; // 現在のクオリティ情報(変更可能)
    public static QualityInfo CurrentQualityInfo { get { return currentQualityInfo; } }
    /// <summary>
    /// Stores info, then picks the engine level. Null falls back to Medium_Shadow with no shadow
    /// check. For each *_Shadow level the NoShadow twin is used when the environment controller
    /// reports no shadows, e.g. Low_Shadow becomes Low_NoShadow. Other levels pass through
    /// unchanged, and SetQualityLevel runs only when the picked level differs from the running one.
    /// </summary>
    public static void
    SetCurrentQuality(QualityInfo info)
    {
        currentQualityInfo = info;

        if (info == null)
        {
            SetQualityLevel(EQualityLevels.Medium_Shadow);
        }
        else
        {
            EQualityLevels cqi = (EQualityLevels)QualitySettings.GetQualityLevel();
            EQualityLevels ql = currentQualityInfo.qualityLevel;

            if (ql == EQualityLevels.Low_Shadow)
            {
                ql = Engine.EnvController.UsesShadow ? EQualityLevels.Low_Shadow : EQualityLevels.Low_NoShadow;
            }
            else
            if (ql == EQualityLevels.Medium_Shadow)
            {
                ql = Engine.EnvController.UsesShadow ? EQualityLevels.Medium_Shadow : EQualityLevels.Medium_NoShadow;
            }
            else
            if (ql == EQualityLevels.High_Shadow)
            {
                ql = Engine.EnvController.UsesShadow ? EQualityLevels.High_Shadow : EQualityLevels.High_NoShadow;
            }

            if (cqi != ql)
            {
                SetQualityLevel(ql);
            }
        }
    }


    /// <summary>
    /// Assigned only in SetupQuality when a device entry is found; it caps which entries
    /// CanAssignQuality accepts.
    /// </summary>
    static QualityInfo baseQualityInfo; // 現在の端末の性能に見合ったベースのクオリティ情報(変更不可)
    public static QualityInfo BaseQualityInfo { get { return baseQualityInfo; } }

    /// <summary>
    /// Linear search on the entry's index field, not its array position; the first match wins, and
    /// a missing list or no match gives null, with null entries skipped.
    /// </summary>
    public static
    QualityInfo GetQualityInfo(int qualityId)
    {
        var quality_info = MachikoroClient.ViewModel.ServerModel.quality_info; // クオリティ情報一覧
        if (quality_info == null)
        {
            return null;
        }

        for (int i = 0; i < quality_info.Length; ++i)
        {
            if (quality_info[i] != null && quality_info[i].index == qualityId)
            {
                return quality_info[i];
            }
        }

        return null;
    }

    /// <summary>
    /// An entry passes when its index is at most the base entry's index, e.g. with base index 2
    /// entries 1 and 2 pass and 3 fails; with no base every entry passes. Expects a non-null
    /// quality.
    /// </summary>
    public static
    bool CanAssignQuality(QualityInfo quality)
    {
        if (baseQualityInfo == null)
        {
            return true;
        }

        return quality.index <= baseQualityInfo.index;
    }
    /// <summary>
    /// Looks the id up by index field like GetQualityInfo, but a missing list or unknown id gives
    /// false, whereas CanAssignQuality alone gives true when there is no base.
    /// </summary>
    public static
    bool CanAssignQualityFromQualityId(int qualityId)
    {
        var quality_info = MachikoroClient.ViewModel.ServerModel.quality_info; // クオリティ情報一覧
        if (quality_info == null)
        {
            return false;
        }

        for (int i = 0; i < quality_info.Length; ++i)
        {
            if (quality_info[i].index == qualityId)
            {
                return CanAssignQuality(quality_info[i]);
            }
        }

        return false;
    }

    // クオリティ設定を適用
    public static
    void SetupQuality()
    {
        var quality_info = MachikoroClient.ViewModel.ServerModel.quality_info; // クオリティ情報一覧
        // The rendering width cap starts from the engine config and may be replaced by the device
        // entry below.
        var renderingScreenMaxWidth = EngineConfig.RenderingScreenMaxWidth;

        var android_list = MachikoroClient.ViewModel.ServerModel.android_list;
        AndroidInfo currentAndroidInfo = null;
        // Device lookup tries the device model name, then the graphics device name, and otherwise
        // falls back to the first entry; an empty list leaves it null and skips the device block.
        if (android_list != null)
        {
            currentAndroidInfo = android_list.FirstOrDefault(it => it.deviceModelOrGraphicsDeviceName == SystemInfo.deviceModel);
            if (currentAndroidInfo == null)
            {
                currentAndroidInfo = android_list.FirstOrDefault(it => it.deviceModelOrGraphicsDeviceName == SystemInfo.graphicsDeviceName);
            }
            if (currentAndroidInfo == null && android_list.Length > 0)
            {
                currentAndroidInfo = android_list[0];
            }
        }

        if (currentAndroidInfo != null)
        {
            DeviceConfigName = currentAndroidInfo.deviceModelOrGraphicsDeviceName;

            // Only a positive resMaxWidth overrides the config cap.
            if (currentAndroidInfo.resMaxWidth > 0)
            {
                renderingScreenMaxWidth = currentAndroidInfo.resMaxWidth;
            }

            if (quality_info.SafeLength() > 0)
            {
                // Here qualityInfoIndex is an array position, not the index field; a position past
                // the end takes the last entry, e.g. position 7 with 4 entries picks entry 3.
                if (currentAndroidInfo.qualityInfoIndex < quality_info.Length)
                {
                    baseQualityInfo = quality_info[currentAndroidInfo.qualityInfoIndex];
                }
                else
                {
                    baseQualityInfo = quality_info[quality_info.Length - 1];
                }
            }
            else
            {
                // With no quality entries the base is cleared, so CanAssignQuality accepts
                // everything.
                baseQualityInfo = null;
            }
        }

        // 画面サイズの変更
        float aspect = (float)Screen.height / (float)Screen.width;
        // Aspect is height over width. Portrait caps the height and landscape caps the width,
        // keeping the aspect in both cases. For example, a portrait 1440x2560 screen with a cap of
        // 1280 gives height 1280 and width 1280/1.778 = 720. A landscape 2560x1440 screen gives
        // 1280x720. Screens at or below the cap are left as they are.
        if (EngineConfig.IsPortrait)
        {
            if (Screen.height > renderingScreenMaxWidth)
            {
                float height = renderingScreenMaxWidth;
                Screen.SetResolution((int)(height / aspect), (int)height, true);
            }
        }
        else if (Screen.width > renderingScreenMaxWidth)
        {
            float width = renderingScreenMaxWidth;
            Screen.SetResolution((int)width, (int)(width * aspect), true);
        }

        // A stored quality id of zero or less means none is chosen yet, so a default comes from
        // the base entry: base index 3 is stored as 2, any other index as itself. Without a base
        // nothing is stored.
        if (baseQualityInfo != null && MachikoroClient.GameOption.QualityId <= 0)
        {
            if (baseQualityInfo.index == 3)
            {
                MachikoroClient.GameOption.SetQualityId(2);
            }
            else
            {
                MachikoroClient.GameOption.SetQualityId(baseQualityInfo.index);
            }
        }

        // A stored id is resolved by index field; if nothing matches, SetCurrentQuality gets null
        // and falls back to Medium_Shadow. Without a stored id the base entry, possibly null,
        // becomes current.
        if (MachikoroClient.GameOption.QualityId > 0)
        {
            SetCurrentQuality(GetQualityInfo(MachikoroClient.GameOption.QualityId));
        }
        else
        {
            SetCurrentQuality(baseQualityInfo);
        }

        HasSetup = true;
    }

    public static
    void PrintSystemInfo()
    {
    }

    /// <summary>
    /// Builds a newline-separated report of build config values, the chosen device entry, the
    /// active quality-level name and Unity SystemInfo fields; the level name comes from indexing
    /// QualitySettings.names with the current level.
    /// </summary>
    public static
    string GetSystemInfo()
    {
        string text = string.Empty
            + "UnityVersion" + Application.unityVersion + "\n"
            + "BundleId: " + BuildConfig.BundleId + "\n"
            + "VersionName: " + BuildConfig.VersionName + "\n"
            + "VersionCode: " + BuildConfig.VersionCode + "\n"
            + "BundleVersion: " + BuildConfig.BundleVersion + "\n"
            + "\n"
            + "BuildTag: " + BuildConfig.BuildTag + "\n"
            + "Revision: " + BuildConfig.Revision + "\n"
            + "BuildId: " + BuildConfig.BuildId + "\n"
            + "VersionId: " + BuildConfig.VersionId + "\n"
            + "HostAp: " + BuildConfig.HostAp + "\n"
            + "AssetBundleType: " + Engine.AssetBundleType + "\n"
            + "DeviceConfigName: " + DeviceConfigName + "\n"
            + "QualitySettings: " + QualitySettings.names[QualitySettings.GetQualityLevel()] + "\n"
            + "deviceModel: " + SystemInfo.deviceModel + "\n"
            + "deviceName: " + SystemInfo.deviceName + "\n"
            + "deviceType: " + SystemInfo.deviceType + "\n"
            + "graphicsDeviceID: " + SystemInfo.graphicsDeviceID + "\n"
            + "graphicsDeviceName: " + SystemInfo.graphicsDeviceName + "\n"
            + "graphicsDeviceVendor: " + SystemInfo.graphicsDeviceVendor + "\n"
            + "graphicsDeviceVendorID: " + SystemInfo.graphicsDeviceVendorID + "\n"
            + "graphicsDeviceVersion: " + SystemInfo.graphicsDeviceVersion + "\n"
            + "graphicsMemorySize: " + SystemInfo.graphicsMemorySize + "\n"
            + "graphicsShaderLevel: " + SystemInfo.graphicsShaderLevel + "\n"
            + "maxTextureSize: " + SystemInfo.maxTextureSize + "\n"
            + "npotSupport: " + SystemInfo.npotSupport + "\n"
            + "operatingSystem: " + SystemInfo.operatingSystem + "\n"
            + "processorCount: " + SystemInfo.processorCount + "\n"
            + "processorType: " + SystemInfo.processorType + "\n"
            + "systemMemorySize: " + SystemInfo.systemMemorySize + "\n";
        return text;
    }

    /// <summary>
    /// Report of SystemInfo support flags, followed by the engine's supported texture formats laid
    /// out eight per line.
    /// </summary>
    public static
    string GetSupportInfo()
    {
        string supportedTextureFormats = string.Empty;
        {
            var builder = new StringBuilder();

            // i advances only inside the inner loop, eight steps per pass, so each pass emits one
            // row. For example, 10 formats give a row of 8 and then a row of 2, each ending in a
            // newline. Zero formats leave the list empty.
            for (int i = 0; i < Engine.SupportedTextureFormats.SafeLength(); )
            {
                for (int j = 0; j < 8; ++j)
                {
                    if (i < Engine.SupportedTextureFormats.SafeLength())
                    {
                        // The separator goes before every item except the first of its row.
                        if (j > 0)
                        {
                            builder.Append(", ");
                        }
                        builder.Append(Engine.SupportedTextureFormats[i]);
                    }
                    ++i;
                }
                // 改行
                builder.Append("\n");
            }

            supportedTextureFormats = builder.ToString();
        }

        return "supportedRenderTargetCount: " + SystemInfo.supportedRenderTargetCount + "\n"
            + "supports3DTextures: " + SystemInfo.supports3DTextures + "\n"
            + "supportsAccelerometer: " + SystemInfo.supportsAccelerometer + "\n"
            + "supportsComputeShaders: " + SystemInfo.supportsComputeShaders + "\n"
            + "supportsGyroscope: " + SystemInfo.supportsGyroscope + "\n"
            + "supportsImageEffects: " + SystemInfo.supportsImageEffects + "\n"
            + "supportsInstancing: " + SystemInfo.supportsInstancing + "\n"
            + "supportsLocationService: " + SystemInfo.supportsLocationService + "\n"
            + "supportsRenderTextures: " + SystemInfo.supportsRenderTextures + "\n"
            + "supportsRenderToCubemap: " + SystemInfo.supportsRenderToCubemap + "\n"
            + "supportsShadows: " + SystemInfo.supportsShadows + "\n"
            + "supportsSparseTextures: " + SystemInfo.supportsSparseTextures + "\n"
            + "supportsStencil: " + SystemInfo.supportsStencil + "\n"
            + "supportsVibration: " + SystemInfo.supportsVibration + "\n"
            + "SupportedTextureFormat: " + "\n" + supportedTextureFormats;
    }

    /// <summary>
    /// Each field defaults to "???" and is overwritten only when the client view model exists; once
    /// it does, its VersionModel is expected to be present as well.
    /// </summary>
    public static
    string GetVersionInfo()
    {
        string savedDId = "???";
        string savedSId = "???";
        bool hasLinkLinked = false;
        if (MachikoroClient.ViewModel != null)
        {
            var client = MachikoroClient.ViewModel;
            savedDId = client.d_id;
            savedSId = client.s_id;
            hasLinkLinked = client.HasLinkLinked;
        }

        string ver = "???";
        string host_dl = "???";
        string host_api = "???";
        string assets = "???";
        string host_site = "???";
        string host_news = "???";
        string host_photon = "???";
        string host_firebase = "???";
        string host_link = "???";
        string photon_app_id = "???";
        string photon_region = "???";
        string link_access_token = "???";
        string link_base64_public_key = "???";
        if (MachikoroClient.ViewModel != null)
        {
            var client = MachikoroClient.ViewModel;
            var ver_model = client.VersionModel;
            ver = ver_model.ver;
            host_dl = ver_model.host_dl;
            host_api = ver_model.host_api;
            assets = ver_model.assets;
            host_site = ver_model.host_site;
            host_news = ver_model.host_news;
            host_photon = ver_model.host_photon;
            host_firebase = ver_model.host_firebase;
            host_link = ver_model.host_link;
            photon_app_id = ver_model.photon_app_id;
            photon_region = ver_model.photon_region;
            link_access_token = ver_model.link_access_token;
            link_base64_public_key = ver_model.link_base64_public_key;
        }

        string text = "persistentDataPath: " + Engine.persistentDataPath + "\n"
            + "SavedDId : " + savedDId + "\n"
            + "SavedSId : " + savedSId + "\n"
            + "HasLinkLinked: " + hasLinkLinked + "\n"
            + "\n"
            + "ver : " + ver + "\n"
            + "host_dl : " + host_dl + "\n"
            + "host_api : " + host_api + "\n"
            + "assets : " + assets + "\n"
            + "host_site : " + host_site + "\n"
            + "host_news : " + host_news + "\n"
            + "host_photon : " + host_photon + "\n"
            + "host_firebase : " + host_firebase + "\n"
            + "host_link : " + host_link + "\n"
            + "photon_app_id : " + photon_app_id + "\n"
            + "photon_region : " + photon_region + "\n"
            + "link_access_token : " + link_access_token + "\n"
            + "link_base64_public_key : " + link_base64_public_key + "\n";
        return text;
    }
}
