using System;

namespace Machikoro {
  /// <summary>
  /// アバターデータ
  /// </summary>
  [Serializable]
  public class AvatarData {
    /// <summary>
    /// Avatar master data; SortKey sets the order in lists such as the collection.
    /// </summary>
    public int Id;
    public string Id2;
    public string Label;

    /// <summary>
    /// アバター名
    /// </summary>
    public string Name;

    /// <summary>
    /// ソートキー
    /// 
    /// 図鑑などの並び順に利用。
    /// </summary>
    public int SortKey;

    /// <summary>
    /// ヘルプ
    /// </summary>
    public string Help;

    /// <summary>
    /// レアリティ
    /// </summary>
    public AvatarRarity Rarity;

    /// <summary>
    /// 初期アバターかどうか
    /// </summary>
    public bool IsInitialAvatar;
  }
}
