using UnityEngine;

/// <summary>
/// This is a struct, so assignment copies every field, and an unset instance holds false and 0 in
/// every field.
/// </summary>
public struct ScreenInfo
{
    public bool IsFixedHeight; //UiContainer のスケーリングモード
    public bool IsPortrait;//上下が切れる端末かどうか

    public float VirtualGameHeight;    //仮想画面の高さ
    public float VirtualGameMinHeight; //UIが切れないための最低保障高さ
    public float VirtualGameMaxHeight; //上下が余白になるなら、その最大高さ

    public float VirtualGameWidth;     //仮想画面の幅(表示領域基準となる)
    public float VirtualGameMinWidth;  //UIが切れないための最低保障幅
    public float VirtualGameMaxWidth;  //左右余白を持つ時の最大幅
}
