/*
 * Holds fixed engine settings: parent object names, the UI camera offset, screen-adjust height
 * limits, and three virtual screen presets of which only one is read. Every static screen property
 * reads through ScreenInfo, so changing which preset it returns changes all virtual sizes at once.
 * GetSingletonPrefab is the hook EngineSingleton uses to build a missing singleton from an asset.
 */
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// エンジン環境定義
/// ※シーン側に置くための参照定義以外はリリース時は変更しないこと
/// </summary>
public class EngineConfig
{
    /// <summary>
    /// マネージャや共通オブジェの親オブジェクト
    /// </summary>
    public const string ManagerParentName = "Managers";
    /// <summary>
    /// ゲームプレイシーンで使用するオブジェクトの親オブジェクト
    /// </summary>
    public const string SceneParentName = "Scene";
    /// <summary>
    /// デバッグ専用オブジェクトの親オブジェクト
    /// </summary>
    public const string DebugParentName = "Debug";

    /// <summary>
    /// UI用Cameraに設定するZ差分値
    /// </summary>
    public const float UiCameraZ = -2000f;

    /// <summary>
    /// タイトル画面の表示モード
    /// </summary>
    public const ScreenMode TitleScreenMode = ScreenMode.LandScape2;

    /// <summary>
    /// 画面サイズ調整の最低Height
    /// </summary>
    public const float ScreenAdjusterMinHeight = 960;
    /// <summary>
    /// 画面サイズ調整の最大Height
    /// </summary>
    public const float ScreenAdjusterMaxHeight = 1116;

    /// <summary>
    /// The first preset is portrait, with width fixed at 640 and height from 854 to 1138. The
    /// second is landscape, with height fixed at 640 and width from 854 to 1138. The third is
    /// landscape, with width fixed at 1138 and height from 640 to 1138.
    /// </summary>
    private static ScreenInfo[] ScreenInfoList =
    {
        new ScreenInfo() {
            IsPortrait = true, IsFixedHeight = false,
            VirtualGameHeight = 1138, VirtualGameMinHeight = 854, VirtualGameMaxHeight = 1138,
            VirtualGameWidth = 640,   VirtualGameMinWidth = 640,  VirtualGameMaxWidth = 640
        },

        new ScreenInfo() {
            IsPortrait = false, IsFixedHeight = true,
            VirtualGameHeight = 640,  VirtualGameMinHeight = 640, VirtualGameMaxHeight = 640,
            VirtualGameWidth = 1138,  VirtualGameMinWidth = 854,  VirtualGameMaxWidth = 1138
        },

        new ScreenInfo() {
            IsPortrait = false, IsFixedHeight = false,
            VirtualGameHeight = 640,  VirtualGameMinHeight = 640, VirtualGameMaxHeight = 1138,
            VirtualGameWidth = 1138,  VirtualGameMinWidth = 1138, VirtualGameMaxWidth = 1138
        },

    };

    public static ScreenInfo ScreenInfo
    {
        get
        {
            // Always the third preset, so IsPortrait and IsFixedHeight are false, VirtualGameWidth
            // is 1138, and VirtualGameHeight is 640 within a range of 640 to 1138; the other two
            // entries are not read here.
            return ScreenInfoList[2];
        }
    }
    /// <summary>
    /// 画面方向がPortraitか
    /// </summary>
    public static bool IsPortrait
    {
        get
        {
            return ScreenInfo.IsPortrait;
        }
    }
    /// <summary>
    /// 現在の解像度比率で固定の高さか
    /// </summary>
    public static bool IsFixedHeight
    {
        get
        {
            return ScreenInfo.IsFixedHeight;
        }
    }
    /// <summary>
    /// ゲーム画面のバーチャル画面サイズ（高さ）
    /// </summary>
    public static float VirtualGameHeight
    {
        get
        {
            return ScreenInfo.VirtualGameHeight;
        }
    }

    /// <summary>
    /// ゲーム画面のバーチャル画面サイズ（PortraitならWidth、LandscapeならHeightの長辺の最低限のサイズ）
    /// </summary>
    public static float VirtualGameMinHeight
    {
        get
        {
            return ScreenInfo.VirtualGameMinHeight;
        }
    }

    /// <summary>
    /// ゲーム画面のバーチャル画面サイズ（PortraitならWidth、LandscapeならHeightの長辺の最高限のサイズ）
    /// </summary>
    public static float VirtualGameMaxHeight
    {
        get
        {
            return ScreenInfo.VirtualGameMaxHeight;
        }
    }

    /// <summary>
    /// ゲーム画面のバーチャル画面サイズ（幅）
    /// </summary>
    public static float VirtualGameWidth
    {
        get
        {
            return ScreenInfo.VirtualGameWidth;
        }
    }

    /// <summary>
    /// ゲーム画面のバーチャル画面サイズ（PortraitならHeight、Landscapeなら短辺のWidthの最低限のサイズ）
    /// </summary>
    public static float VirtualGameMinWidth
    {
        get
        {
            return ScreenInfo.VirtualGameMinWidth;
        }
    }

    /// <summary>
    /// ゲーム画面のバーチャル画面サイズ（PortraitならHeight、Landscapeなら短辺のWidthの最高限のサイズ）
    /// </summary>
    public static float VirtualGameMaxWidth
    {
        get
        {
            return ScreenInfo.VirtualGameMaxWidth;
        }
    }

    /// <summary>
    /// 実際のレンダリングスクリーンサイズの上限
    /// ※この値が最低辺となるように縮小される
    /// </summary>
    public static float RenderingScreenMaxWidth
    {
        get
        {
            // A constant bound that does not depend on the chosen preset.
            return 1280;
        }
    }

    /// <summary>
    /// シングルトンのためのPrefabを取得。
    /// </summary>
    /// 定義していないシングルトンのためのPrefabが必要になった場合はここに追加する
    /// <param name="type"></param>
    /// <returns></returns>
    public static GameObject GetSingletonPrefab(System.Type type)
    {
		// Only three singleton types have a prefab: Engine is loaded as a general asset, and the
		// two image font types as common scene UI assets. The lookup compares exact types, so a
		// subclass of Engine gets null.
		if (type == typeof(Engine))
		{
						return ResourceManager.LoadAsset<GameObject>("Engine", true);
				} else if (type == typeof(UI.ImageFontValueMaterials)) {
			return ResourceManager.LoadCommonSceneUIAsset("ImageFontValueMaterials");
		} else if (type == typeof(UI.ImageFontValueTextures)) {
			return ResourceManager.LoadCommonSceneUIAsset("ImageFontValueTextures");
        }

        // Null makes EngineSingleton fall back to an empty GameObject with the component added.
        return null;

    }

}
