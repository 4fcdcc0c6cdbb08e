using UnityEngine;

/// <summary>
/// 画面方向モード
/// </summary>
public enum ScreenMode
{
    /// <summary>
    /// 縦向き ホーム画面のように下部にUIが存在するようなもの
    /// </summary>
    Portrait,
    /// <summary>
    /// 横向き コマンド画面右に見えるエネミーみたいなもの
    /// </summary>
    LandScape,
    /// <summary>
    /// 横向き　コマンド画面右に見えるHP・バーストみたいなかんじ
    /// </summary>
    LandScape2,
}
