using Debug = UnityEngine.Debug;

//! バトル時にPreloadしておくPrefab
public enum BattlePrefabs
{
	/// バトル開始時に表示する画面用のUI
	BattleStartCanvas,
	/// バトルメッセージ
	KludgyBattleLogCanvas,
	/// ダイスの出目
	BattleRollDiceValue,
	/// バトル勝利
	BattleWinCanvas,
	/// バトル敗北
	BattleLoseCanvas,
	/// サイコロモデル
	BattleDiceRoller,
	/// NULLモデル
	ModelNull,
	/// ステージ上に表示するUI
	BattleStageOverlayCanvas,

	//---ここからエフェクト---

	/// 建物購入時
	EffBuildingOpenS,
	/// 適用金額増加
	EffMoneyIncrease1,
	/// <summary>
	/// Members take values in declaration order, so inserting or moving one renumbers every member
	/// after it.
	/// </summary>
	EffMoneyIncrease2,
	/// 金額適用
	EffMoneyAll1,
	EffMoneyAll2,
	/// 金額せびり適応
	EffMoneyStolenIn1,
	EffMoneyStolenIn2,
	/// 金額せびり損害
	EffMoneyStolenOut1,
	EffMoneyStolenOut2,
	/// 全プレイヤーにかけられた毒効果
	EffPurpleActIn1,
	EffPurpleActIn2,
	/// 全プレイヤー每とく破棄
	EffPurpleActOut1,
	EffPurpleActOut2,
	/// 建物移動購入時
	EffTakeBuilding1,
	EffTakeBuilding2,
	/// 破壊対象建物を抜き出す粒子
	EffAreaSelectRed,
	EffAreaSelectRed2,
	/// (特殊効果)10個目以降の建物購入時
	EffFireworks,
	/// (特殊効果)10個目の建物購入時
	EffMedal,
	EffMedal2,
	/// (特殊効果)なかま勢力内10個目以降の建物購入時
	EffSubMedal,
	EffSubMedal2,
	/// （特殊効果）1件建物購入された時
	EffOneBuilding,
	/// （特殊効果）2件以上同時に建物購入された時
	EffTwoBuilding,

	//---バトル状態異常系---

	/// ターン増収時
	EffTurnIncome,
	/// 収益増加状態：青
	EffBattleStatusUp1,
	/// <summary>
	/// Each status effect is followed directly by its UI counterpart.
	/// </summary>
	EffBattleStatusUpUI1,
	/// 収益増加状態：緑
	EffBattleStatusUp2,
	EffBattleStatusUpUI2,
	/// 収益減少状態：青
	EffBattleStatusDown1,
	EffBattleStatusDownUI1,
	/// 収益減少状態：緑
	EffBattleStatusDown2,
	EffBattleStatusDownUI2,
	/// 収益量増減状態：青
	EffBattlePlus1,
	EffBattlePlusUI1,
	/// 収益量増減状態：緑
	EffBattlePlus2,
	EffBattlePlusUI2,
	/// その他状態異常（ワープ、ジャマー、移動禁止）対応
	EffBattleOther1,
	EffBattleOtherUI1,
	EffBattleOther2,
	EffBattleOtherUI2,
	/// カード効果無効化
	EffBattleCancellation1,
	EffBattleCancellationUI1,
	EffBattleCancellation2,
	EffBattleCancellationUI2,
	/// ランドマーク効果発現阻止
	EffBattleLandMark1,
	EffBattleLandMarkUI1,
	EffBattleLandMark2,
	EffBattleLandMarkUI2,
	/// プレイヤー状態異常系：青
	EffBattleBlueUp1,
	EffBattleBlueUp2,
	/// プレイヤー状態異常系：緑
	EffBattleGreenUp1,
	EffBattleGreenUp2,
	/// プレイヤー状態異常系：赤
	EffBattleRedUp1,
	EffBattleRedUp2,
	/// プレイヤー状態異常系：紫
	EffBattlePurpleUp1,
	EffBattlePurpleUp2,
	/// 建物が落ちる際の衝撃エフェクト
	EffFallImpactRed,
	EffFallImpactBlue,
	EffFallImpactGreen,
	EffFallImpactPurple,
	/// ランドマーク効果発現時
	EffBuildLandMark1,
	EffBuildLandMark2,
	/// 保護効果発現時
	EffBattleProtect1,
	EffBattleProtect2,
	/// 振ったサイコロ
	Dice,
	/// 建物モデルがない時
	BuildingModelNull,
	/// 破産効果発現時
	EffectBankrupt,
	EffectBankrupt_2,
}
