//
// Machikoro/ScreenManager.cs
//
using UnityEngine;

/// <summary>
/// Per-frame singleton that maps positions between real pixels, a virtual screen space and a
/// virtual game space, and derives a normalized viewport rect for the game area. One axis comes
/// from EngineConfig: height when IsFixedHeight, otherwise width. The other axis follows the screen
/// aspect within min/max limits.
/// </summary>
public class
ScreenManager
    :
        EngineSingleton<ScreenManager>
{
    float virtualGameWidth;
    float virtualGameHeight;
    float virtualScreenWidth;
    float virtualScreenHeight;
    /// <summary>
    /// Height in virtual units taken off the game area in portrait mode; it also sets
    /// virtualGameOffset.y to its negative, which shifts the viewport.
    /// </summary>
    public float ReduceVirtualGameHeightByStatusBar;
    Vector2 virtualGameOffset; // StatusBar分のズレ
    Rect viewportRect;
    int lastScreenWidth;
    int lastScreenHeight;

    /// <summary>
    /// Half the game height, which is the form Unity's orthographic camera size uses.
    /// </summary>
    public float
    OrthographicSize
    {
        get
        {
            return (virtualGameHeight * 0.5f);
        }
    }

    /// <summary>
    /// Normalized 0..1 rect recomputed every frame by calcScreenSize.
    /// </summary>
    public Rect ViewportRect { get { return viewportRect; } }
    
    /// <summary>
    /// True only on a frame where Update sees the pixel size differ from the last recorded one;
    /// this includes the first Update, since the recorded size starts at zero.
    /// </summary>
    public bool IsScreenSizeChanged { get; private set; }

    public float BaseGameWidth
    {
        get
        {
            return 1138.0f;
        }
    }

    public float BaseGameHeight
    {
        get
        {
            return 640.0f;
        }
    }

    /// <summary>
    /// In fixed-height mode this is 1. Otherwise the game height is mapped linearly from 960..1116
    /// onto 0..1 and clamped. For example, a height of 1038 gives (1038-960)/156 = 0.5.
    /// </summary>
    public
    float ScreenAdjusterRate
    {
        get
        {
            if (EngineConfig.IsFixedHeight)
            {
                return 1.0f;
            }
            else
            {
                // 960x640(約15:10=1.6)を基準として右にシフトさせる
                return Mathf.Clamp((virtualGameHeight - 960.0f) / (1116.0f - 960.0f), 0.0f, 1.0f);
            }
        }
    }



    // 画面比率
    public float VirtualScreenScale { get { return EngineConfig.IsFixedHeight ? ((float)Screen.height / (float)virtualScreenHeight) : ((float)Screen.width / (float)virtualScreenWidth); } }

    // ゲーム向けGUI座標系における画面サイズ
    public float VirtualGameWidth { get { return virtualGameWidth; } }
    public float VirtualGameHeight { get { return virtualGameHeight; } }

    // 実際の画面サイズに対応する、ゲーム座標系
    public float VirtualScreenWidth { get { return virtualScreenWidth; } }
    public float VirtualScreenHeight { get { return virtualScreenHeight; } }

    /// <summary>
    /// Scales a pixel position by the virtual-to-pixel ratio on each axis;
    /// VirtualScreenPosToScreenPos applies the inverse scaling.
    /// </summary>
    public Vector2
    ScreenPosToVirtualScreenPos(Vector2 pos)
    {
        Vector2 result;
        result.x = (pos.x / Screen.width) * VirtualScreenWidth;
        result.y = (pos.y / Screen.height) * VirtualScreenHeight;

        return result;
    }

    public Vector2
    VirtualScreenPosToScreenPos(Vector2 virtualScreenPos)
    {
        Vector2 result;
        result.x = (virtualScreenPos.x * Screen.width / VirtualScreenWidth);
        result.y = (virtualScreenPos.y * Screen.height / VirtualScreenHeight);

        return result;
    }

    // スクリーン(VirtualScreen)上の座標を、ゲーム(VirtualGame)の座標に変換する
    // NOTICE: VirtualGame = ゲーム内において、画面上2Dの座標系として使用しているシステム
    public Vector2
    VirtualScreenPosToVirtualGamePos(Vector2 pos)
    {
        // The offset centers the game area inside the screen area, then adds back half the
        // status-bar offset. In the portrait example at calcScreenSize, offset.y is -20 + 20 = 0,
        // so game y equals screen y and the removed band lies above the game area.
        Vector2 offset;
        offset.x = (VirtualGameWidth - VirtualScreenWidth) * 0.5f;
        offset.y = (VirtualGameHeight - VirtualScreenHeight) * 0.5f;
        offset -= (virtualGameOffset * 0.5f); // StatusBar分考慮

        return pos + offset;
    }

    // ゲーム(VirtualGame)の座標を、スクリーン(VirtualScreen)上の座標に変換する
    public Vector2
    VirtualGamePosToVirtualScreenPos(Vector2 pos)
    {
        // Same offset as VirtualScreenPosToVirtualGamePos but subtracted, so the two conversions
        // undo each other.
        Vector2 offset;
        offset.x = (VirtualGameWidth - VirtualScreenWidth) * 0.5f;
        offset.y = (VirtualGameHeight - VirtualScreenHeight) * 0.5f;
        offset -= (virtualGameOffset * 0.5f); // StatusBar分考慮

        return pos - offset;
    }

    public Vector2
    ScreenPosToVirtualGamePos(Vector2 pos)
    {
        return VirtualScreenPosToVirtualGamePos(ScreenPosToVirtualScreenPos(pos));
    }

    public Vector2
    VirtualGamePosToScreenPos(Vector2 pos)
    {
        return VirtualScreenPosToScreenPos(VirtualGamePosToVirtualScreenPos(pos));
    }

    /// <summary>
    /// Computes sizes at Awake so the properties are valid before the first Update.
    /// </summary>
    void Awake()
    {
        calcScreenSize();
    }

    // 毎フレーム確認する
    void
    Update()
    {
        // Recomputed every frame before change detection, so the virtual sizes always follow the
        // current Screen size.
        calcScreenSize();

        // Screen の変化があるかを判定
        IsScreenSizeChanged = (lastScreenWidth != Screen.width || lastScreenHeight != Screen.height) ? true : false;
        if (IsScreenSizeChanged)
        {
            lastScreenWidth = Screen.width;
            lastScreenHeight = Screen.height;
        }

        // 画面のサイズが変更されたら、Canvas のスケールを再計算し、設定し直す
        if (IsScreenSizeChanged)
        {
            // Every CanvasResizer in the scene is rescaled, but only on the frame the change is
            // seen.
            var canvases = FindObjectsOfType<CanvasResizer>();
            foreach (var canvase in canvases)
            {
                canvase.UpdateScaler();
            }
        }
    }

    void
    calcScreenSize()
    {
        if (EngineConfig.IsFixedHeight)
        {
            // Fixed height: width follows the pixel aspect, e.g. a configured height of 640 on a
            // 1920x1080 screen gives 640/1080*1920, about 1137.8.
            virtualGameHeight = EngineConfig.VirtualGameHeight;
            virtualGameWidth = (EngineConfig.VirtualGameHeight / Screen.height) * Screen.width;

            // 画面比率を計算
            virtualScreenWidth = virtualGameWidth;
            virtualScreenHeight = virtualGameHeight;
            // When the screen is too narrow, the width is raised to the minimum and the virtual
            // screen height grows to keep the pixel aspect, leaving bands above and below. When it
            // is too wide, only the game width is capped, so the screen stays wider and bands
            // appear at the sides.
            if (virtualScreenWidth < EngineConfig.VirtualGameMinWidth)
            {
                virtualGameWidth = EngineConfig.VirtualGameMinWidth;
                virtualScreenWidth = virtualGameWidth;
                virtualScreenHeight = (virtualScreenWidth / Screen.width) * Screen.height;
            }
            else
            if (virtualScreenWidth > EngineConfig.VirtualGameMaxWidth)
            {
                virtualGameWidth = EngineConfig.VirtualGameMaxWidth;
            }

            // Portrait shrinks the game height and records a negative y offset; outside portrait
            // the offset is not written here.
            if (EngineConfig.IsPortrait)
            {
                virtualGameOffset.x = 0.0f;
                virtualGameOffset.y = -ReduceVirtualGameHeightByStatusBar;

                virtualGameHeight -= ReduceVirtualGameHeightByStatusBar;
            }

            // virtual_game目線の画面比率
            var vg_rh = this.VirtualGameHeight / this.VirtualScreenHeight;
            var vg_oy = this.virtualGameOffset.y / this.VirtualScreenHeight;
            // The viewport size is the game-to-screen ratio, and its origin centers the area and
            // then applies the offset. For example, with a screen height of 1000 and a reduction
            // of 40, rh is 0.96 and oy is -0.04, so y = (1-0.96-0.04)*0.5 = 0 and the whole gap
            // sits at the top. A game width of 1200 on a screen of 1400 gives rw of about 0.857
            // and x of about 0.071, centered.
            viewportRect.y = (1.0f - vg_rh + vg_oy) * 0.5f;
            viewportRect.height = vg_rh;

            var vg_rw = this.VirtualGameWidth / this.VirtualScreenWidth;
            var vg_ox = this.virtualGameOffset.x / this.VirtualScreenWidth;
            viewportRect.x = (1.0f - vg_rw + vg_ox) * 0.5f;
            viewportRect.width = vg_rw;
        }
        else
        {
            // Fixed-width mirror of the branch above: height follows the aspect, with the min/max
            // handling applied on the swapped axes.
            virtualGameWidth = EngineConfig.VirtualGameWidth;
            virtualGameHeight = (EngineConfig.VirtualGameWidth / Screen.width) * Screen.height;

            // 画面比率を計算
            virtualScreenWidth = virtualGameWidth;
            virtualScreenHeight = virtualGameHeight;
            if (virtualGameHeight < EngineConfig.VirtualGameMinHeight)
            {
                virtualGameHeight = EngineConfig.VirtualGameMinHeight;
                virtualScreenHeight = virtualGameHeight;
                virtualScreenWidth = (virtualScreenHeight / Screen.height) * Screen.width;
            }
            else
            if (virtualGameHeight > EngineConfig.VirtualGameMaxHeight)
            {
                virtualGameHeight = EngineConfig.VirtualGameMaxHeight;
            }

            if (EngineConfig.IsPortrait)
            {
                virtualGameOffset.x = 0.0f;
                virtualGameOffset.y = -ReduceVirtualGameHeightByStatusBar;

                virtualGameHeight -= ReduceVirtualGameHeightByStatusBar;
            }

            // virtual_game目線の画面比率
            var vg_rh = this.VirtualGameHeight / this.VirtualScreenHeight;
            var vg_oy = this.virtualGameOffset.y / this.VirtualScreenHeight;
            viewportRect.y = (1.0f - vg_rh + vg_oy) * 0.5f;
            viewportRect.height = vg_rh;

            var vg_rw = this.VirtualGameWidth / this.VirtualScreenWidth;
            var vg_ox = this.virtualGameOffset.x / this.VirtualScreenWidth;
            viewportRect.x = (1.0f - vg_rw + vg_ox) * 0.5f;
            viewportRect.width = vg_rw;
        }
    }
}
