namespace Machikoro
{
	/// <summary>
	/// Members rely on implicit numbering from zero, so inserting or reordering entries shifts
	/// every later value.
	/// </summary>
	public enum SingleQuestType
	{
		Normal,
		Event,
		Coop,
	}

	/// <summary>
	/// The trailing comments give each command's number; the values are implicit, so a new command
	/// must go at the end or every stored number after it shifts.
	/// </summary>
	public enum TalkCommand
	{
		NONE,					// 0：何もしない
		END,					// 1：会話を終了する
		VIEW_CHARA1,			// 2：キャラ１を表示する
		VIEW_CHARA2,			// 3：キャラ２を表示する
		VIEW_CHARA3,			// 4：キャラ３を表示する
		VIEW_CHARA4,			// 5：キャラ４を表示する
		SLIP_CHARA1,			// 6：キャラ１を表示・非表示する
		SLIP_CHARA2,			// 7：キャラ２を表示・非表示する
		SLIP_CHARA3,			// 8：キャラ３を表示・非表示する
		SLIP_CHARA4,			// 9：キャラ４を表示・非表示する
		TALK,					// 10：一言を表示する
		/// <summary>
		/// CARD_DETAIL is 11 and WAIT is 12; the comment numbers match the implicit positions and
		/// must stay in step with them.
		/// </summary>
		CARD_DETAIL,			// 11：カード詳細を表示
		WAIT,					// 12：次のキーを押した時に次の行に進むまで
		CHANGE_FACE_CHARA1,		// 13：キャラの表情を変える
		CHANGE_FACE_CHARA2,		// 14：キャラの表情を変える
		CHANGE_FACE_CHARA3,		// 15：キャラの表情を変える
		CHANGE_FACE_CHARA4,		// 16：キャラの表情を変える
		BALOON_CHARA1,			// 17：吹き出し
		BALOON_CHARA2,			// 18：吹き出し
		BALOON_CHARA3,			// 19：吹き出し
		BALOON_CHARA4,			// 20：吹き出し
		BALOON_CLOSE_CHARA1,	// 21：吹き出し
		BALOON_CLOSE_CHARA2,	// 22：吹き出し
		BALOON_CLOSE_CHARA3,	// 23：吹き出し
		BALOON_CLOSE_CHARA4,	// 24：吹き出し
		/// <summary>
		/// PLAY_VOICE through RESET_BGM are 25 to 27; appending after RESET_BGM keeps existing talk
		/// data valid.
		/// </summary>
		PLAY_VOICE,				// 25: SE再生
		CHANGE_BGM,				// 26: BGM変更
		RESET_BGM,				// 27: データ指定復元
	}

	/// <summary>
	/// PosX is 0, PosY 1, Scale 2, by position.
	/// </summary>
	public enum TalkDataOptionFloatType
	{
		PosX,
		PosY,
		Scale,
	}

	/// <summary>
	/// none is 0, so a default-initialised face value means no face.
	/// </summary>
	public enum TalkFaceType
	{
		none,
		normal,
		smile,
		angry,
		teary,
		surprise,
		special,
	}

	/// <summary>
	/// チーム用フラグ画像の部品ID
	/// </summary>
	public enum TeamFlagType
	{
		None,
		TeamEmblemIcon,
		TeamEmblemBg,
		TeamEmblemFrame,
	}

	/// <summary>
	/// メンバーステータス
	/// </summary>
	public enum TeamMemberStatus
	{
		/// <summary>
		/// Values are explicit, so the numbers stay fixed if members are reordered; the roles rise
		/// from Member 5 to SubLeader 6 to Leader 7.
		/// </summary>
		None = 0,
		Kicked = 1,
		Leaved = 2,
		Requesting = 3,
		Accepted = 4,
		Member = 5,
		SubLeader = 6,
		Leader = 7,
		// Names the local save of MachikoroViewModel uses for the same states.
		NotMember = None,
		RequestedForJoin = Requesting,
		Representative = Member,
	}

	/// <summary>
	/// チームスタイル
	/// </summary>
	public enum TeamStyle
	{
		/// <summary>
		/// none is -1, so a default-initialised field reads as easy (0), not none.
		/// </summary>
		none = -1,

		easy = 0,
		normal = 1,
		hard = 2,
		super_hard = 3
	}

	/// <summary>
	/// 建物カテゴリ（大区分）
	/// </summary>
	public enum TownBuildingBaseCategory
	{
		/// <summary>
		/// 不明
		/// </summary>
		None,

		/// <summary>
		/// 農村地
		/// </summary>
		Ruralist,

		/// <summary>
		/// 工業地帯
		/// </summary>
		Industrials,

		/// <summary>
		/// 鉱山地帯
		/// </summary>
		Mines,

		/// <summary>
		/// 商業地帯
		/// </summary>
		Commerce,

		/// <summary>
		/// 飲食街
		/// </summary>
		Foods,

		/// <summary>
		/// 酒場街
		/// </summary>
		Bar,

		/// <summary>
		/// 娯楽街
		/// </summary>
		Leisure,

		/// <summary>
		/// 観光地
		/// </summary>
		Sightseeing,

		/// <summary>
		/// 行政区域
		/// </summary>
		Government,

		/// <summary>
		/// 学術地区
		/// </summary>
		Scholarship,

		/// <summary>
		/// オフィス街
		/// </summary>
		Business,

		/// <summary>
		/// 住宅街
		/// </summary>
		Home,
	}

	/// <summary>
	/// 建物のライトモード
	/// </summary>
	public enum TownBuildingLightMode
	{
		/// <summary>
		/// None is the first member, so an unset light mode means the building has no light.
		/// </summary>
		None,	// 建物にライトは点かない
		On,		// ライトは必ず点く
		Off,	// ライトは必ず消える
	}

	/// <summary>
	/// 建物カテゴリ（小区分）
	/// </summary>
	public enum TownBuildingSubCategory
	{
		/// <summary>
		/// 不明
		/// </summary>
		None,

		/// <summary>
		/// 大自然
		/// </summary>
		Nature,

		/// <summary>
		/// スポーツ
		/// </summary>
		Sport,

		/// <summary>
		/// 昭和
		/// </summary>
		Showa,

		/// <summary>
		/// オタク
		/// </summary>
		Fanboy,

		/// <summary>
		/// ファミリー
		/// </summary>
		Family,

		/// <summary>
		/// カーキング
		/// </summary>
		Car,

		/// <summary>
		/// 世界遺産
		/// </summary>
		WorldHeritage,

		/// <summary>
		/// 宇宙
		/// </summary>
		Space,

		/// <summary>
		/// セレブ
		/// </summary>
		Celeb,

		/// <summary>
		/// 交通
		/// </summary>
		Traffic,

		/// <summary>
		/// 南国
		/// </summary>
		Tropical,

		/// <summary>
		/// Fancy
		/// </summary>
		Fancy,
	}

	/// <summary>
	/// 建物 TypeId 定義
	/// </summary>
	public enum TownBuildingTypeId
	{
		/// <summary>
		/// 道路（街全体を統括する src）
		/// </summary>
		TownOutSide = -1,
	}

	/// <summary>
	/// None is 0, Over 1, Under 2, by position.
	/// </summary>
	public enum TownNameSystemFuncType
	{
		None,
		Over,
		Under,
	}

	/// <summary>
	/// 街上のNPCの行動パターン
	/// </summary>
	public enum TownNpcActionType
	{
		/// <summary>
		/// Values come from order; new actions belong at the end so that existing numbers keep
		/// their meaning.
		/// </summary>
		None,
		Walk,					// 道中
		GoHome,					// 家に帰る
		Attendance,				// 家でログボを取る
		DesingnatedWalk,		// 指定した通路
		GroundWalk,				// 指定した地域の中だけを歩き回る
		DesingnatedWalkNear,	// 指定した近辺にいる
		OfficeWalk,				// 会話で使う（オフィスを闊歩する）
		DesignatedWalkAndTurnOffice, // 会話で使う 指定した地域を歩いて、ターンしたらオフィスに帰る
		DesignatedWalkAndTurnHome, // 会話で使う 指定した地域を歩いて、ターンしたら家に帰る
		OfficeWalkBit,			// 会話で使う（オフィスを闊歩する）今いる場所のみ行動
		GroundWalkAndTurnHome,   // 会話で使う 指定した地域を歩いて、ターンしたら家に帰る
		GroundWalkAndTurnOffice, // 会話で使う 指定した地域を歩いて、ターンしたらオフィスに帰る
	}

	/// <summary>
	/// 電車の種別
	/// </summary>
	public enum TrainType
	{
		None,		//不明
		Normal,		// 普通電車
		Shinkansen,	// 新幹線
		SL,			// SL
		Linear,		// リニア
	}

	/// <summary>
	/// End is the last member; new tutorials placed before it move End's value.
	/// </summary>
	public enum TutorialId
	{
		None,
		SingleLaneBattle,
		SingleLaneBattle2,
		FullBattle,
		FullBattle2,
		ControlWin,
		Quest1Battle3,
		MultiDiceBattle1,
		MultiDiceBattle2,
		MultiDiceBattle3,
		MagicCardBattle1,
		MagicCardBattle2,
		MagicCardBattle3,
		QuestConnet,
		FirstCombiner,
		Town,
		Gacha,
		GetTownQuestConnect,
		PresentDiamond,
		PresentCard,
		PresentCharaCard,
		CharaGacha,
		End,
	}

	/// <summary>
	/// Stages follow tutorial order, so a later member has a higher value; new stages inserted
	/// mid-list renumber every stage after them.
	/// </summary>
	public enum TutorialProgress
	{
		None,
		NewCards,				// カード新規入手
		NewPlayer,				// アイコン、背景獲得
		PlayerMaking,			// プレイヤー作成完了
		Tutorial001,			// カード確認
		Tutorial002,			// カードブック
		Tutorial003,			// アイテム説明
		Tutorial004,			// アイコン・背景入手
		Gacha1,					// カードガシャ開始
		GachaResultAndQuest1_1, // カードガシャ結果表示
		Quest1_2,				// クエスト押すよう指示
		Combiner1,				// マーケット開始
		PostCombiner1,			// マーケット結果表示
		CharaCardPresent1,		// キャラクターカードプレゼント受け取り開始
		PostCharaCardPresent1,	// キャラクターカードプレゼント受け取り結果表示
		Quest1_3,				// クエスト開始
		DiamondPresent1,		// 地図へ歩くことを指示
		CardPresent1,			// カードプレゼント受け取り開始
		HomeMenu1Unlock,		// ホームメニュー１解放
		Quest2_1,				// 鉱山都市案内
		Quest2_2,				// 依頼人と会話
		Quest2_3,				// クエスト開始
		CharaGacha1,			// ガシャ開始
		TutorialLastMessage,	// チュートリアル終了
		/// <summary>
		/// TutorialCompleted is the highest value, 24 by position.
		/// </summary>
		TutorialCompleted,		// クリア済み
	}
}
