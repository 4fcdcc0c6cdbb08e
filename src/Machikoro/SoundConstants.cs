namespace Machikoro
{
	/// <summary>
	/// ガシャシーン（シーン52）のサウンドID
	/// </summary>
	public static class SoundConstants
	{
		/// <summary>
		/// Gacha scene sound effects. They follow Start 800, after the talk sounds at 700.
		/// </summary>
		public enum SoundScene52ID : int
		{
			None = 0,

			Start = 800,

			SE_PON = 801,
			SE_HAPPY01,
			SE_GACHA_STAR01,
			SE_GACHA_STAR02,
			SE_GACHA_STAR03,
			SE_TELOP,
			SE_GACHAANASENSE,
			SE_CHUKA,
			SE_ROLL192BOX,
			SE_ROULETTE,
			SE_OPENSTAR,
			SE_M_BOXIN,
		}

		/// <summary>
		/// ガシャシーンのBGM
		/// </summary>
		public enum BGMID : int
		{
			GACHA = (int)Sound.BgmId.BGM_08,	// ガシャのBGM
		}
	}
}
