/*
 * Defines GameConfig, a serializable record of game settings. Its instance fields are tuned
 * values, many with field-initializer defaults. Its constants cover deck slots, map size and UI
 * display caps. It also defines PlayerLevelData and its battle income part, one record per player
 * level.
 */
using System;

namespace Machikoro
{
	[System.Serializable]
	public class GameConfig
	{
		// book:game_config

		public int UtcToLocalOffset;							// JST
		public int MatchingTimeOutSeconds;						// 対戦相手探索タイムアウト秒数
		public int PartnerTimeOutSeconds;						// 対戦相手入室待ちタイムアウト秒数
		public int DefaultTownMapType = 1;						// デフォルトで使用するタウンマップ

		public int AutoDeckFavoritePriorityPoint;				// 自動デッキ選出 お気に入り考慮ポイント
		public int AutoDeckFavoritePoint;						// 自動デッキ選出 お気に入りカード評価ポイント

		public int AutoDeckTrend1MatchPoint;					// 自動デッキ選出 単一特徴カード評価ポイント
		public int AutoDeckTrend2MatchPoint;					// 自動デッキ選出 複数特徴カード評価ポイント
		public int AutoDeckTrend3MatchPoint;					// 自動デッキ選出 特徴偏向カード評価ポイント

		public int AutoDeckTrendBonusPoint1;					// 自動デッキ選出 強特徴カード評価ポイント
		public int AutoDeckTrendBonusPoint2;					// 自動デッキ選出 強特徴カード評価ポイント
		public int AutoDeckTrendBonusPoint3;					// 自動デッキ選出 弱特徴カード評価ポイント
		public int AutoDeckTrendBonusPoint4;					// 自動デッキ選出 弱特徴カード評価ポイント

		public int AutoDeckTypeBonusPoint1;						// 自動デッキ 特別枠種類上限ポイント
		public int AutoDeckTypeBonusPoint2;						// 自動デッキ 通常枠有りポイント
		public int AutoDeckTypeBonusPoint3;						// 自動デッキ 最頻カード無し2
		public int AutoDeckTypeBonusPoint4;						// 自動デッキ 最頻カード無し1

		public int AutoDeckComboBasePoint;						// 自動デッキ選出 コンボ評価
		public int AutoDeckComboCategoryPoint;					// 自動デッキ選出 コンボカテゴリ総数評価ポイント
		public int AutoDeckComboCardPoint;						// 自動デッキ選出 コンボ目標依存カード評価ポイント

		public int AutoDeckPriorityDicePoint;					// 自動デッキ選出 サイ

		/// <summary>
		/// Both multipliers default to 1.0, which leaves rarity and level scores unchanged when
		/// multiplied.
		/// </summary>
		public float AutoDeckRarityMultiplier = 1.0f;			// 自動デッキ選出 レアリティを乗法で評価
		public float AutoDeckLevelMultiplier = 1.0f;			// 自動デッキ選出 レベルを乗法で評価

		public string contract_hash;
		/// <summary>
		/// Postfix text used in store-specific product ids; the dots at both ends are part of the
		/// text.
		/// </summary>
		public string GooglePlayProductPostfix = ".googleplay.";	// GooglePlayストア使用時の商品ID接尾
		public string AppStoreProductPostfix = ".appstore.";		// App Storeストア使用時の商品ID接尾

		public float TownShadowBias = 0.6f;
		public float TownShadowNormalBias = 0.4f;
		public float TownShadowNearPlane = 10f;

		public int date_in_game_adjusted_value;	// ゲーム内時間調整時間加算値
		public int heart_healing_interval;		// ハート回復時間
		public int stamina_healing_interval;	// スタミナ回復時間

		public int present_box_list_size_max;	// プレゼントボックスリスト最大数
		public int mail_list_size_max;			// メールリスト最大数
		public int cheer_present_sender_count_max;				// 贈り物を受け取る贈り主の最大数
		public int cheer_present_receiver_count_max;			// 応援を受ける受取人の最大数

		public int battle_replay_total_limit;	// 対戦リプレイ最大数
		public int battle_replay_protect_limit;	// 対戦リプレイ保護件数

		// 変更後一覧
		public int buildup_base_gold;			// カード強化の際の金の計算式の初期値
		public int buildup_same_card_type_additional_permyriad;		// 同属性カード強化ボーナス

		public int awake_base_gold;				// 覚醒の際の金の計算式の初期値
		public int awake_success_probability_4_4;		// 覚醒成功確率：赤→赤(1～3段階目)
		public int awake_success_probability_4_5;		// 覚醒成功確率：赤→赤(4段階目)
		public int awake_success_probability_4_6;		// 覚醒成功確率：赤→赤(5段階目)
		public int awake_success_probability_4_7;		// 覚醒成功確率：赤→赤(6段階目)
		public int awake_success_probability_5_4;		// 覚醒成功確率：赤→緑(1～3段階目)
		public int awake_success_probability_5_5;		// 覚醒成功確率：赤→緑(4段階目)
		public int awake_success_probability_5_6;		// 覚醒成功確率：赤→緑(5段階目)
		public int awake_success_probability_5_7;		// 覚醒成功確率：赤→緑(6段階目)
		public int awake_success_probability_6_4;		// 覚醒成功確率：赤→青(1～3段階目)
		public int awake_success_probability_6_5;		// 覚醒成功確率：赤→青(4段階目)
		public int awake_success_probability_6_6;		// 覚醒成功確率：赤→青(5段階目)
		public int awake_success_probability_6_7;		// 覚醒成功確率：赤→青(6段階目)

		public int team_point_gold_rate;        // チーム貢献ポイント 変換レート
		public int player_level_max;            // プレイヤーレベル 最大値

		public int present_box_keep_days;		// プレゼントボックスの保持期限（日数）
		public int novice_ranking_battle_limit_level;	// 初心者ニト戦の制限レベル

		/// <summary>
		/// Deck slot indexes: slot 0 holds the town deck and slot 1 the tutorial battle deck.
		/// </summary>
		public const int TownDeckIndex = 0;
		public const int TutorialBattleDeckIndex = 1;

		public const int MaxMapWidth = 15;
		public const int MaxMapDepth = 12;
		public const int DeckCardPerRow = 5;

		/// <summary>
		/// Permyriad values are parts per ten thousand, so the default 5000 is a 50% discount and
		/// the 500 below is 5%.
		/// </summary>
		public int passport_2_battle_shop_item_discount_permyriad = 5000;   // 2周年記念パスポート 購入済み バトルショップ, ゲリラセール割引率万分比
		public int passport_3_buildup_additional_permyriad = 500;           // 3周年記念パスポート 購入済みカード強化金額増加量万分比

		public int DailyMissionUnlockLevel;				// デイリーミッションを解禁するためのプレイヤーレベル
		public int DailyMissionUnlockMission;			// デイリーミッションを解禁するためのメインミッションの条件を達成しているミッションID

		/// <summary>
		/// Section offsets within a deck: facility cards start at 0, magic at 10 and support at 20,
		/// leaving ten positions per section before the next one begins.
		/// </summary>
		public const int DeckFacilityIndex = 0;
		public const int DeckMagicIndex = 10;
		public const int DeckSupportIndex = 20;

		public int DayStartOffsetSeconds
		{
			// Day boundary offset from UTC: the local offset plus the in-game adjustment, e.g.
			// 3600 and 600 give 4200.
			get { return this.UtcToLocalOffset + this.date_in_game_adjusted_value; }
		}

		/// <summary>
		/// Display caps for numbers drawn in the UI; this class does not clamp the stored amounts
		/// to them.
		/// </summary>
		public const int MaxDiamondViewNum = 99999;
		public const int MaxGoldViewNum = 99999999;
		public const int MaxStaminaViewNum = 9999;
		public const int MaxHeartIconViewNum = 5;
		public const int MaxHeartTextViewNum = 99;
		public const int MaxHeartViewNum = MaxHeartIconViewNum + MaxHeartTextViewNum; // 5+99=104
		public const int MaxKoroTicketViewNum = 99999;
		public const int MaxBadgeViewNum = 99;
		public const int MaxRankingViewPoint = 99999999;
		public const int MaxTeamViewPoint = 2000000000;
		public const int MaxBattleHaveCoinViewNum = 999999;
		public const int MaxBattleGainCoinViewNum = 999999;

		public int MachikoAvatarId = 10;

		public int TutorialQuestGroupId = 1;
		public int FirstQuestQuestGroupId = 1001;
		public int BasicFriendQuestGroupId = 5001;
		public int RankingBattleBeginnerGroupId = 7001;
		public int RankingBattleSinglesGroupId = 7002;
		public int RankingBattleDoublesGroupId = 7003;
		public int RankingBattleFourPlayersGroupId = 7004;

		// メインミッションの最大IDにてクリア判定を行う
		public int MaxMainMissionId = 9999;

		/// <summary>
		/// Diamond price that GachaDatabase.SetupGachaProducts writes onto every tutorial gacha
		/// product.
		/// </summary>
		public int TutorialGachaDiamondPrice = 80;

		public int WarningDeckCardCount = 5;			// ダメージ表記開始警告になるデッキ上のカードの枚数

		public int SingleMapWidthSize = 6;				// マップ横サイズ

		public int DiceNumMax = 6; 						// サイコロの個数

		public static class CardId
		{
			/// <summary>
			/// static readonly rather than const because C# does not allow const arrays; its
			/// elements can still be changed at run time.
			/// </summary>
			public static readonly int[] FirstSelectAvatarList = { 90001, 90002 };		// 主人公初期選択リスト

			public const int TutorialMagicCard1 = 90003; //リートン
			public const int TutorialMagicCard2 = 90055; //人命
			public const int TutorialMagicCard3 = 90031; //狼男
		}

		public int FirstSelectGachaId = 20001;			// 初期ガチャID

		public int MinNameLength = 1;                   // プレイヤー名の最小文字数
		public int MaxNameLength = 8;                   // プレイヤー名の最大文字数
		public int MaxPlayerComment = 16;               // プレイヤーコメントの文字数上限

		public int MaxViolenceReportTextLength = 500;   // 暴力的な贈り物報告時の文字数上限

		public int PhotonMatchingFilterMargin = 100;    // Photon対戦時の対戦相手レーティングマッチング幅

		public int QuestDifficultyNum = 3;              // クエスト難易度

		public int UnlockTeamLevel = 5;					// チーム解禁レベル
		public int TeamSubLeaderNumMax = 3;				// チーム副リーダー最大数
		public int TeamBbsNum = 3;						// 最大掲示板数
		public int TeamBbsMessageMax = 100;				// 掲示板の最大文字列
		public int TeamBbsTitleNameMax = 15;			// 掲示板の名前の最大文字列
		public int TeamNameLengthMin = 1;				// チーム名の最小文字数
		public int TeamNameLengthMax = 15;				// チーム名の最大文字数
		public int TeamCommentLengthMax = 200;			// チーム紹介文の最大文字数
		public int TeamCommentNewLineMax = 6;			// 改行最大数
		public int TeamMemberNumMax = 20;				// チームメンバー最大数

		public int DeckBanedMagicCardCharaID = 4;		// デッキに魔法カードを入れる場合のカードが禁止されているキャラクターID

		public int MaxFriendPointNum = 100;				// フレンドポイント最大値

		/// <summary>
		/// Offset between battle item ids and shop product ids; with the default, the ids differ by
		/// 20000.
		/// </summary>
		public int BattleItemIdToShopProductIdOffset = 20000;// バトルアイテムIDとショップ商品IDのオフセット値
		public int DiceIdToItemIdOffset = 200;		// サイコロIDと商品IDのオフセット値

		public int TicketShopTicketNumToTypeGold = 10000;    // チケットショップ 商品のゴールドタイプ判定 チケット数
		public int TicketShopTicketNumToTypeSilver = 3000;   // チケットショップ 商品のシルバータイプ判定 チケット数
		public int TicketShopTicketNumToTypeCopper = 1000;   // チケットショップ 商品のカッパータイプ判定 チケット数

		public int ShopParkingGachaGroupRangeNum = 1000;   // ショップ駐車場ガチャ グループ内エントリ位置飛びの範囲

		public int GlobalChatIconAvatarId = 10;			// グローバルチャットに表示されるチケットショップ担当のアイコン

		public float EmergencyChatViewTime = 7.5f;		// 緊急メッセージの表示時間。

		public int[] ReviewPoint_PlayerLvList = new int[] {
			10,
			20,
		};
	}

	[System.Serializable]
	public class PlayerLevelData {
		public int Level;					// ID
		public int Exp;						// 次のレベル上昇に必要な経験値

		public int Stamina;			// スタミナ総量
		public int Heart;			// ハート総量
		public int MaxFriends;			// フレンド総数
		public int MaxDeckCost;			// デッキ総コスト

		public PlayerLevelBattleData Battle;
	}

	[System.Serializable]
	public class PlayerLevelBattleData
	{
		public int InitialIncome;	// 初期収入
		public int TurnIncome;		// ターン収入
	}
}
