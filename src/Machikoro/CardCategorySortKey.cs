/*
 * Serializable holder for a single integer sort-order value.
 */
using UnityEngine;
using System;

namespace Machikoro {
  /// <summary>
  /// カード種類ごと＆カテゴリーごとのソート順
  /// </summary>
  [Serializable]
  public class CardCategorySortKey {
    public int	value;
  }
}
