namespace Machikoro.Battle
{
	/// <summary>
	/// Values are explicit and shared with the server exchange, so a number must not be reused for
	/// another command.
	/// </summary>
	public enum BattleCommandType
	{
		None = 0,						// なし
		ClientReady = 1,				// クライアント準備完了
		ClientDecideStartPlayer = 2,	// 先攻後攻決定完了
		AutoRollDice = 3,				// クライアント側でのサイコロを振る
		AutoCardEffectTarget = 4,		// クライアント側でのカードによる戦闘の選択肢
		AutoActivateTurnCard = 5,		// 各カードの効果を実行（体力が有る間）
		AutoDiscardCard = 6,			// カードを破棄
		RollDice = 7,					// サイコロを振る（ダイスコミット）
		FixDiceValue = 8,				// サイコロを任意に力で確定する
		CardEffectTarget = 9,			// カードによる戦闘の選択肢
		ActivateTurnLandmark = 10,		// ランドマーク効果を実行する
		PlacePlayerCard = 11,			// 置く場所
		UseMagicCard = 12,				// 魔法カード使用
		DiscardCard = 13,				// 不用なカード
	}

	/// <summary>
	/// Values are explicit; 41 to 125 are unused, and the two end-of-game messages sit at 126 and
	/// 127.
	/// </summary>
	public enum BattleMessageType
	{
		None = 0,					// なし
		DecideStartPlayer = 1,		// 教会でどちらが先攻後攻を決める
		DecideStartPlayerEnd = 2,
		PlaceInitialCard = 3,		// 基本カード設置指示
		StartGame = 4, 				// ゲーム開始
		StartTurn = 5,				// ターン開始

		StartPlayerTurn = 6,		// プレイヤーばんだよー！
		RestPlayerTurn = 7,			// プレイヤーのはんだよー！
		RollDice = 8,				// サイコロをふってみよー！
		RolledDiceValue = 9,		// サイコロのくけーだよー！
		FixDiceValue = 10,			// サイコロの目をちょいと動かすよー！
		DiceResultDone = 11,		// サイコロの結果をなんかしたよー

		DrawCard = 12,				// カード引いたよー！
		DrawHelperCard = 13,		// オマケカードもあるよー
		DrawAdditionalCard = 14,	// ついで効果の追加札
		TurnCard = 15,				// 主要カード開示
		TurnLandmarkBlocked = 16,	//ランドマークカード開示妨害
		TurnCardBlocked = 17,		//建物カード開示妨害
		ActivateTurnCard = 18,		// ターン建物の効果を発動したよー！
		DiscardCard = 19,			// カードを捨てたよ
		DiscardedCard = 20,			// カードすていました

		CardEffectTarget = 21,		// カードの効果先選択
		SelectPlayer = 22,			// プレイヤーを選択
		SelectLocation = 23,		// 地点を選択

		StartPlayerResumeWaiting = 24,	// 再開完了待ち中の処理開始
		EndPlayerResumeWaiting = 25,	// 再開完了待ち中の処理終了

		CardEffectNotImplmented = 26,	// カードが未実装なので無効化する

		CardEffect = 27,				// エフェクト実行
		CardEffectSuspendCard = 28,
		CardEffectResumeCard = 29,
		CardEffectDeactivateCard = 30,
		CardEffectDeactivateLandmark = 31,
		CardEffectSwapCard = 32,
		CardEffectGiveCard = 33,
		CardEffectDeactivateIncome = 34,
		CardEffectTakeCoin = 35,
		CardEffectGetCoin = 36,
		GetTurnIncome = 37,

		MagicEffect = 38,					// 魔法使用
		MagicEffectTarget = 39,				// 魔法使用（効果先指定）
		MagicEffectEnd = 40,				// 魔法使用後処理

		/// <summary>
		/// 126 and 127 are the top of a signed byte, well apart from the ordinary message range.
		/// </summary>
		PlayerBankrupted = 126,		// プレイヤーが体力切れ
		PlayerWin = 127, 			// プレイヤーの勝ち
	}

	/// <summary>
	/// 定数一式
	/// </summary>
	public static class Constant
	{
		/// <summary>
		/// MaxPlayers 4 matches the four normal colours P1 to P4 in EPlayerColor.
		/// </summary>
		public const int 	MaxPlayers			= 4;
		public const int 	MaxLandmarks		= 5;
		public const int	MaxDices			= 2; 
		public const int	MinDiceValue		= 1; 
		public const int	MaxDiceValue		= 6; 
		/// <summary>
		/// MaxTotalDiceValue is MaxDices times MaxDiceValue: 2 × 6 = 12.
		/// </summary>
		public const int	MaxTotalDiceValue	= 12; 
		public const int	MaxStageRowCount	= 5;
		/// <summary>
		/// 127 lies outside the player index range 0 to 3 set by MaxPlayers.
		/// </summary>
		public const int	SystemPlayerIndex	= 127;
		public const int	MaxIncome = 99999;
		public const int	MaxBonusPercent = 9999;
		/// <summary>
		/// -100 percent as a lower bound, added to 100 percent, brings a value to zero at most.
		/// </summary>
		public const int	MinBonusPercent = -100;
		public const float	MinDecideTurnNpcWaitTime = 0.125f; //!< 仮
		public const float	MaxDecideTurnNpcWaitTime = 0.375f; //!< 仮
		public const int	DummyCardId = 1001;
		public const int	RentalCardBattleItemId = 5;	// レンタルカードバトルアイテムＩＤ
	}


	/// <summary>
	/// プレイヤーカラー
	/// </summary>
	public enum EPlayerColor
	{
		/// <summary>
		/// None is -1 so that 0 stays the first real colour.
		/// </summary>
		None = -1,

		// 0-3 通常
		P1 = 0,	// 紫
		P2 = 1,	// 赤
		P3 = 2,   // 青
		P4 = 3,   // オレンジ

		// 4-13 特殊
		Team2v2_P2 = 4,       // 赤
		Team2v2_P4 = 5,       // オレンジ
		Team3v1_P1 = 6,       // 紫
		Team3v1_P2 = 7,       // 赤
		Team3v1_P3 = 8,       // 青
		Team3v1_P4 = 9,       // オレンジ
		Team1v3_P1 = 10,       // 紫
		Team1v3_P2 = 11,       // 赤
		Team1v3_P3 = 12,       // 青
		Team1v3_P4 = 13,       // オレンジ
	}

	/// <summary>
	/// プレイヤー選択オプション
	/// </summary>
	public enum ESelectLocationOption
	{
		/// <summary>
		/// The values come from order, so OptionSuspendedOnly is 9, after OptionLocationIndexOnly
		/// at 8.
		/// </summary>
		OptionAll = 0,		// 制限無し						※ OpetionGroup と同時指定不可
		OptionFreeOnly,		// ランドマーク、カードの中で ((ESelectLocationOption)value が建造中以外 or 建造されていない) のもの
		OptionBuiltOnly,	// ランドマーク、カードの中で 建造されているもの
		OptionDice,			// サイコロ							※ OpetionGroup と同時指定不可
		OptionPlayer,		// プレイヤー						※ OpetionGroup と同時指定不可
		OptionCardType,		// 指定した戦闘型の場所				※ OpetionGroup と同時可能
		OptionCardCategory,	// 指定したカテゴリのカード			※ OpetionGroup と同時可能
		OptionCardID,		// 指定したIDのカード				※ OpetionGroup と同時可能
		OptionLocationIndexOnly,	// LocationIndexで指定した指定した地点	※ OpetionGroup と同時可能
		
		// LocationIndex 指定の場合
		// 詳細は ESelectLocationType

		OptionSuspendedOnly, // 指定した戦闘型の停止カードのみ

	};

	public enum ESelectLocationType
	{
		LocationAll = 0,
		LocationCard,
		LocationLandmark,
		/// <summary>
		/// With the dice location, index 0 means one die and index 1 means two dice.
		/// </summary>
		LocationDice,	// LocationIndex == 100、 0 = 1ダイス、 1 = 2ダイス
		LocationPlayer,	// LocationIndex == 「プレイヤー」
	}

	/// <summary>
	/// None is 0, so an unset state forces nothing.
	/// </summary>
	public enum MagicEffectForceDiceNumState
	{
		None = 0,
		One,
		Two,
	}
	public enum MagicEffectForceDiceValueState
	{
		None = 0,
		Odd, //!< 奇数です
		Even, //!<偶数です 
	}


	/// <summary>
	/// Values come from order; AllPlayerReady is 2 and Ready is 3.
	/// </summary>
	public enum PlayerStateCommandType
	{
		None,
		StartResume,
		AllPlayerReady,//準備完了
		Ready,
		AllPlayerBattleModelVerify,
		BattleModelVerify,
		GameEnd,
	}
}
