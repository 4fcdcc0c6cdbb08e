using UnityEngine;

/// <summary>
/// Values are implicit: Default is 0, UiFx is 1 and PopUp is 2. Reordering the members changes
/// these values.
/// </summary>
public enum SortingLayer
{
    /// <summary>
    /// 通常レイヤー
    /// </summary>
    Default,

    /// <summary>
    /// MaskかUIFxはUI中央になるように微調整されている
    /// </summary>
    UiFx,

    /// <summary>
    /// ポップアップ レベルガチャのような最前面演出に使用
    /// </summary>
    PopUp
}
