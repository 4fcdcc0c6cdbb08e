using System;

namespace Machikoro {
  /// <summary>
  /// バトルアイテムデータ
  /// </summary>
  [Serializable]
  public class BattleItemData {
    /// <summary>
    /// Battle item master data; EffecParam is read according to Effect.
    /// </summary>
    public int Id;
    public string Id2;
    public string Label;

    /// <summary>
    /// アイテム名
    /// </summary>
    public string Name;

    /// <summary>
    /// ヘルプ名
    /// </summary>
    public string Help;

    /// <summary>
    /// 効果タイプ
    /// </summary>
    public BattleItemEffectType Effect;

    /// <summary>
    /// 効果固有パラメータ
    /// </summary>
    public int EffecParam;
  }
}
