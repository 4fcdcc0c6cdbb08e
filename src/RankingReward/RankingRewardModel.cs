namespace RankingReward
{
	/// <summary>
	/// 集計タイプ.
	/// </summary>
	public enum EType
	{
		/// <summary>
		/// RankingIndividual is 0, so an unset rank kind counts as individual.
		/// </summary>
		RankingIndividual = 0,		// 個人
		RankingFriend,				// フレンド
		RankingTeam,				// チーム
	}

	/// <summary>
	/// ランクタイプ.
	/// </summary>
	public enum ERankType
	{
		Number = 0,		// 数値ランク
		Class,			// クラスランク
	}
}
