/// <summary>
/// 画面共通の効果音ID（AudioManager.PlaySystemSound に渡す）
/// </summary>
public static class AudioCommonSe
{
	public const int Next = (int)Sound.SeId.SE_01;			// 選択SE（メッセージ送り）
	public const int ProfilePopup = (int)Sound.SeId.SE_100;	// ワンポイントSE（ポップアップ表示）
}
