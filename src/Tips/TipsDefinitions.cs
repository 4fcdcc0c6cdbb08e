namespace Tips
{
	/// <summary>
	/// Tips カテゴリ ID
	/// </summary>
	public enum TipsCategory
	{
		/// <summary>
		/// Values are explicit, so categories keep their numbers if the list is reordered.
		/// </summary>
		None = 0,

		Normal = 1,			//通常
		BattleLose = 2,		//戦闘負け
		BattleStart = 3,	//のんびり編成中
		BattleMatching = 4, //戦闘待機中
		BattleWin = 5,		//戦闘勝利、引分
		Tutorial = 6,		//選べないね

	}

	/// <summary>
	/// Tips レベル制限 ID
	/// </summary>
	public enum TipsLevelLimit
	{
		/// <summary>
		/// Only None is given, so no level limit is set.
		/// </summary>
		None = 0,	// なし
	}

	/// <summary>
	/// Tips 画面表示タイプ
	/// </summary>
	public enum TipsViewType
	{
		None = 0,

		Text = 1,
        //	テキストのみ

		Picture = 2,	//文字と背景は等倍画像
		CharaPicture = 3	//文字と背景は解像度低め（でも拡大しているので解像度は変わらぬ　容量少ない）
    }

	/// <summary>
	/// StartBattle is 0, by position.
	/// </summary>
	public enum TutorialTipsMode
	{
        StartBattle,            //戦闘前VS
        EndBattle,              //戦闘後
        EndBattleNoProcession,  //戦闘後プロセッション演出無
    }
}
