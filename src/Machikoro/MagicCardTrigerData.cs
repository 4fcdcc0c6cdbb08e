using System;

namespace Machikoro {
  /// <summary>
  /// マジックカード自動発動トリガーデータ
  /// </summary>
  [Serializable]
  public class MagicCardTriggerData {
    /// <summary>
    /// Data for triggering a magic card automatically; the Conditions entries describe when it
    /// fires.
    /// </summary>
    public int Id;
    public string Id2;
    public string Label;
    /// <summary>
    /// トリガー条件配列
    /// </summary>
    public MagicCardTriggerCondition[] Conditions;
  }

  /// <summary>
  /// マジックカード自動発動トリガー条件データ
  /// </summary>
  [Serializable]
  public class MagicCardTriggerCondition {
    /// <summary>
    /// トリガー条件
    /// </summary>
    public MagicCardTriggerConditionType Condition;
    /// <summary>
    /// Parameters whose meaning depends on Condition.
    /// </summary>
    public int[] Params;

    public int BuildingId;      // 建築物ID
    public CardType Color;      // 色
    public CardCategory Category;   // カテゴリー
  }
}
