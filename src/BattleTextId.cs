//バトル時メッセージ
public enum BattleTextId
{
	// dummy
	None,	// 0
	
	//// システムメッセージ

	WaitingOtherPlayerReady,	//!< 「他のプレイヤーの準備が完了するまでお待ちください」

	/// <summary>
	/// None is 0, so this entry is 2 and each later entry is one more than the one before.
	/// </summary>
	ErrorDisconnected,	//!< サーバーとの接続が切断されました

	//// ターン開始時のメッセージ

	DecideTurn,	//!< ターンを決定した

	/// <summary>
	/// Texts noted with {0} fit string.Format; $1-style markers are not replaced by string.Format.
	/// </summary>
	FirstTurnLog,	//!< 先攻は「{0}」になりました
	FirstTurnLogNoInitialCard,	//!< 配置を行っていないので配置前の先攻は「{0}」になりました

	HelpInitialCards,	//!< 配置済みから1枚と配置されていないカードから1枚を任意で選択し、配置してください
	HelpInitialCards2,	//!< 配置を行っていないカードがないため、配置済みから2枚を任意で選択し、配置してください
	HelpTurnCard,	//!< ターンカードのカテゴリに対応する属性のカードが配置された建物が3軒以下の場合収益アップ/犯罪後配置は除く
	HelpTableCard,	//!< 3つのカテゴリのプレイヤーカードのうち、建物が建てられているカテゴリのランドマーク数x収益
	HelpPlayerCard,	//!< 建物のランク数x（プレイヤーカードのレベル値xプレイヤーカードの収益）
	InitialCardRejected,	//!< 努力賞：始めの配置を他のプレイヤーから強奪した状態で勝利
	PlayerWin,	//!< $1が$2に勝利しました
	TeamWin,	//!< $1が$2に勝利しました
	TeamWinThree,	//!< $1が$2,$3に勝利しました
	PlayerBankrupted,	//!< $1が破産しました
	NotCleared,	//!< ランクゲキ発生してクリアならず…
	RewardGold,	//!< 勝利報酬：JJコイン
	RewardExp,	//!< 勝利報酬：経験値
	RewardLevelUp,	//!< 勝利報酬：レベルアップ
	RewardRecovery,	//!< 勝利報酬：回復
	RewardFirstTimeCard,	//!< 勝利報酬：はじめて配置にチャレンジしたカードのレベル回復
	RewardCards,	//!< 配置済みのカード
	DrawCard,	//!< カードストックからカードを1枚選んで表向きにして配置台に配置してください

	//// ターンハイライト中のメッセージ

	PlayerTurnStart,	//!< $1の『ターン』
	AnotherTurnEffect,	//{0}回繰り返します
	RollAgain,		//!< もう一回振ってください
	PlayerTurnRest,	//!< この建物は休業中です

	//// カード効果発動中のメッセージ

	ActivateTurnTableCard,	//!< 『ターンカード効果』
	ActivateTurnTableCard2,	//!< 『ターンカード効果』
	ActivateTurnPlayerCard,	//!< 『プレイヤーカード効果』
	ActivateOverwriteTurnPlayerCard,	//!< 『プレイヤーカード効果発動可能』
	NotActivationBonus,	//!< 効果は発動しない（ボーナス無）
	NotActivateTurnCard,	//!< 効果は発動しない

	TurnLandmarkBlocked,	//!< ランドマークが休眠状態のため収益の入手ができません
	TurnCardBlocked,	//!< ターンカードが休眠状態のため効果を発動できません

	//// 配置済みのプレイヤー・建物と建物収益についてのメッセージ

	TableCardEffect,	//!< {0}

	//// バトルゲーム待機中のメッセージ

	WaitingOthersInitialCardsSetup,	//!< プレイヤーの配置を待っています
	WaitingOthersOperation,	//!< プレイヤーの操作を待っています

	//// カード効果による選択中のメッセージ

	SelectCardEffectTarget,	//!<{0}

	//// 追加効果中のメッセージ

	CardEffectNotImplemented,	//!< ※演出中（ここに表示するメッセージは、演出の途中で挿入します）

	CardEffectResumeCard,	//!< 休業状態が解除された（ランク$1）

	CardEffectDeactivateIncome,	//!< 建物の休業状態を増加（ランク$1）

	CardEffectTurnIncome,	//!< 毎ターン開始時に$1コインを回収した（ランク$2）

	CardEffectNoEffect,	//!< 効果がない（ランク$1）

	CardEffectGetCoin,	//!< コインを$1獲得（ランク$2）
	CardEffectGetCoinByDice,	//!< ダイスの出目x$1獲得（ランク$2）
	CardEffectGetCoinAndSuspendCard,	//!< $1コイン獲得（ランク$2）
	CardEffectGetCoinIfHaveCard,	//!< $2に建物が建っていれば$1コイン獲得（ランク$3）必殺
	CardEffectGetCoinIfLeqLandmark,	//!< $1のランドマークレベルが$2以下なら$3コイン獲得（ランク$4）
	CardEffectGetCoinIfGeqLandmark,	//!< $1のランドマークレベルが$2以上なら$3コイン獲得（ランク$4）
	CardEffectGetCoinByMyCategory,	//!< $1属性のランドマーク数x$2コイン獲得（ランク$3）
	CardEffectGetCoinByMyCategoryAndSuspendCard,	//!< $1属性のランドマーク数x$2コイン獲得（ランク$3）

	CardEffectTakeCoin,	//!< $1から$2コイン強奪（ランク$3）
	CardEffectTakeCoinByDice,	//!< $1から建物数x$2コイン強奪（ランク$4）
	CardEffectTakeCoinIfLeqLandmark,	//!< ランドマークレベルが$1以下のプレイヤーから$2コイン強奪（ランク$3）
	CardEffectTakeCoinIfGeqLandmark,	//!< ランドマークレベルが$1以上のプレイヤーから$2コイン強奪（ランク$3）
	CardEffectTakeCoinAndRestTurn,	//!< $1から$2コイン強奪＆残り$3ターン休み（ランク$4）
	CardEffectRedistributeAllPlayersCoin,	//!< 合計$1コインを全員に均等分配（ランク$2）必殺
	CardEffectTakeTargetPlayersCoin,	//!< 指定した最もコインの少ないプレイヤーから$1コイン強奪し、全員に均等分配（ランク$3）
	CardEffectTakeAllOthersCoin,	//!< 自分以外のランドマーク数x2コインを強奪（ランク$2）
	CardEffectTakeAllOthersCoinByTheirCategory,	//!< 自分以外から$1属性のランドマーク数x$2コイン強奪（ランク$3）
	CardEffectMakeSuspendAllOthersCardByMyDiceAndGetCoin,  //!<「あるプレイヤーのダイスの出目」×$1休業＆ダイスの出目×$2小計（必殺）

	CardEffectSuspendTargetCard,	//!< $1の建物	$2ターン休業（ランク$3）

	//// マジックカードによる効果発動中のメッセージ

	MagicEffectNone,	//!< 特に効果なし（ランク$1）＆効果もなし

	MagicEffectAnotherDraw,	//!< $1ターン休業（ランク$2）＆「もう一回振れ！」を追加取得

	MagicEffectDestroyCard,	//!< $1を破壊（ランク$2）

	MagicEffectTakeCard,	//!< $1を強奪（ランク$2）

	MagicEffectTakeCoin,	//!< $1から$2コイン強奪（ランク$2）
	MagicEffectGetCoin,	//!< 転用された$1の収益$2コインを獲得（ランク$3）

	MagicEffectRevertTargetCard,	//!< $1を転用（ランク$3）

	MagicEffectRevertTargetLandmark,	//!< $1を転用（ランク$4）＆$1以下の収益$2コインを獲得

	MagicEffectRevertAllLowPriceCards,	//!< $1以下のカードを転用（ランク$4）＆その収益$2コインを獲得

	MagicEffectResumeAllCards,	//!< 自分の建物の休業を解除（ランク$1）

	MagicEffectSuspencTargetCard,	//!< $1を休業（ランク$2）

	/// <summary>
	/// The Bonus and Onus groups list colors in the same order: Blue, Green, Red, Purple, then
	/// TargetCard.
	/// </summary>
	MagicEffectBlueIncomeRateBonus,	//!< $1ターンの間、青属性の収益が増加する発動中は「もう一回振る」を１回多く取得。
	MagicEffectGreenIncomeRateBonus,	//!< $1ターンの間、緑属性の収益が増加する発動中は「もう一回振る」を１回多く取得。
	MagicEffectRedIncomeRateBonus,	//!< $1ターンの間、赤属性の収益が増加する発動中は「もう一回振る」を１回多く取得。
	MagicEffectPurpleIncomeRateBonus,	//!< $1ターンの間、紫属性の収益が増加する発動中は「もう一回振る」を１回多く取得。
	MagicEffectTargetCardIncomeRateBonus,	//!< $1ターンの間、指定建物の収益が増加する発動中は「もう一回振る」を１回多く取得。

	MagicEffectOverwriteMiracleProbability,//!< ダイスの出目が必ず６になる

	MagicEffectEnableDiceReroll,	//!< 振りなおしできる
	MagicEffectResumeAllCardOnTargetDiseValue,	//!< ダイスとびんご勝負

	MagicEffectBlueIncomeRateOnus,	//!< $1ターンの間、青属性の収益が減少する発動中は「もう一回振る」を１回多く取得。
	MagicEffectGreenIncomeRateOnus,	//!< $1ターンの間、緑属性の収益が減少する発動中は「もう一回振る」を１回多く取得。
	MagicEffectRedIncomeRateOnus,	//!< $1ターンの間、赤属性の収益が減少する発動中は「もう一回振る」を１回多く取得。
	MagicEffectPurpleIncomeRateOnus,	//!< $1ターンの間、紫属性の収益が減少する発動中は「もう一回振る」を１回多く取得。
	MagicEffectTargetCardIncomeRateOnus,	//!< $1ターンの間、指定建物の収益が減少する発動中は「もう一回振る」を１回多く取得。
	CardMagicType,	//!< $1：$2（マジックカードの名前と説明）
}
