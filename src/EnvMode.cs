using UnityEngine;

/// <summary>
/// Default is 0, so an unset EnvMode field reads as Default.
/// </summary>
public enum EnvMode
{
    /// <summary>
    /// 通常起動
    /// </summary>
    Default,
    Town, // 施設モードが阿保になってしまったのでタウンモードとエディットモードを分けます。
    Editor, // 当初の施設モード
    Battle,
    Title,
}
