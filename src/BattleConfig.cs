/*
 * Serializable battle rule settings: card and hand limits, dice control rates in per mille, helper
 * draw coefficients, effect order, allowed rental cards, combo bonus percent tables for one to
 * four players and teams, and timer settings. It holds data only and has no logic.
 */
using System;
using Machikoro.Battle;

[Serializable]
public class BattleConfig
{
    public int Version;

	public int MaxInitialCardNum;						///< 開始時にランダムに割り振る建物数.
    public int InitialDrawCount;						///< 序盤のドロー枚数.
    public int MaxHandCardNum;                      	///< 最大手札枚数（通常）.
    public int MaxHandCardNumInTurn;                    ///< 最大手札枚数（制圧効果）.
    /// <summary>
    /// Per mille means 1000 is 100 percent, so 250 is 25 percent.
    /// </summary>
    public int DiceControlRatePermil;					///< サイコロの出目調整確率（‰）. 
    public int[] TwoDiceControlRatePermilList;
    public int DiceControlFailRatePermil;				///< サイコロの出目調整失敗確率（‰）.
	public int HelperCardDrawRoundCoeffPermil;			///< 漁師が建物を獲得する確率：ターン数割合補正（‰）.
    public int HelperCardDrawFriendPointCoeffPermil;	///< 漁師が建物を獲得する確率：フレンドポイント補正（‰）.
    public int HelperCardDrawFriendEffectPermil;		///< 漁師が建物を獲得する確率：フレンドとの効果.

    public string[] EffectOrder;
    public int[] RentalCards;                           ///< 貸しタイルから引いた時に許可される建物.

    public int[] ComboBonusPecentTable1p;                    ///< 戦車隊1人
    public int[] ComboBonusPecentTable2p;                    ///< 戦車隊2人
    public int[] ComboBonusPecentTable3p;                    ///< 戦車隊3人
    public int[] ComboBonusPecentTable4p;                    ///< 戦車隊4人
    public int[] ComboBonusPecentTableTeam;                    ///< チーム
    public BattleTimerSettings[] TimerSettings;		///< タイマー設定.
}
