namespace Machikoro
{
	/// <summary>
	/// システム効果音のID（AudioManager.PlaySystemSound に渡す）
	/// </summary>
	public static class ESystemSound
	{
		public const int Tap_Button = (int)Sound.SeId.SE_01;	// 選択SE
	}
}
