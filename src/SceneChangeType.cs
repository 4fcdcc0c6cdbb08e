/// <summary>
/// UiSceneView.ReserveNextScene に渡す特別な遷移先
/// </summary>
public static class SceneChangeType
{
	// 次のシーンを開かない（UiSceneManager は 0 以下の予約を無視する）
	public const int Ignore = (int)UiSceneId.None;
}
