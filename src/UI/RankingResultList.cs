using UnityEngine;

namespace UI
{
  /// <summary>
  /// ランキング結果画面のリスト.
  /// </summary>
  public class RankingResultList : BasicList
  {
  }
}
