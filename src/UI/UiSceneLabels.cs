namespace UI
{
	/// <summary>
	/// Screen ids named for the role a screen plays where it is opened.
	/// </summary>
	public static class UiSceneLabels
	{
		// バトル中に開くプロフィール画面（AI設定を持つ）
		public const int BattleSetting = (int)UiSceneId.PlayerProfile;
	}
}
