namespace Machikoro {

  /// <summary>
  /// カードの種類拡張
  /// </summary>
  public static class CardTypeExtension {

    /// <summary>
    /// 装飾カードかどうか
    /// </summary>
    /// <param name="type">カードの種類</param>
    /// <returns>
    /// true : 装飾カード
    /// false : 装飾カード以外のカード
    /// </returns>
    public static bool IsDecorationType(this CardType type) {
      // House counts as decoration together with Deco.
      return (type == CardType.Deco || type == CardType.House);
    }
    /// <summary>
    /// 施設カードかどうか
    /// </summary>
    /// <param name="type">カードの種類</param>
    /// <returns>
    /// true : 施設カード
    /// false : 施設カード以外のカード
    /// </returns>
    public static bool IsFacilityType(this CardType type) {
      // Only the four coloured types count as facilities.
      return
        (type == CardType.Blue) ||
        (type == CardType.Green) ||
        (type == CardType.Red) ||
        (type == CardType.Purple);
    }
    /// <summary>
    /// マジックカードかどうか
    /// </summary>
    /// <param name="type">カードの種類</param>
    /// <returns>
    /// true : マジックカード
    /// false : マジックカード以外のカード
    /// </returns>
    public static bool IsMagicType(this CardType type) {
      return (type == CardType.Magic);
    }
    /// <summary>
    /// ランドマークカードかどうか
    /// </summary>
    /// <param name="type">カードの種類</param>
    /// <returns>
    /// true : ランドマークカード
    /// false : ランドマークカード以外のカード
    /// </returns>
    public static bool IsLandmarkType(this CardType type) {
      return (type == CardType.Landmark);
    }

    /// <summary>
    /// バトル用カードかどうか
    /// </summary>
    /// <param name="type">カードの種類</param>
    /// <returns>
    /// true : バトル用カード
    /// false : バトル用カード以外のカード
    /// </returns>
    public static bool IsBattleType(this CardType type) {
      // Boost, Team, Deco and House are not battle cards.
      return
        (type.IsFacilityType()) ||
        (type.IsMagicType()) ||
        (type.IsLandmarkType());
    }

    /// <summary>
    /// ブーストカードかどうか
    /// </summary>
    /// <param name="type">カードの種類</param>
    /// <returns>
    /// true : ブーストカード
    /// false : ブーストカード以外のカード
    /// </returns>
    public static bool IsBoostType(this CardType type){
      // Boost is checked on its own and is not part of IsBattleType.
      return (type == CardType.Boost);
    }

    /// <summary>
    /// チームカードかどうか
    /// </summary>
    /// <param name="type">カードの種類</param>
    /// <returns>
    /// true : チームカード
    /// false : チームカード以外のカード
    /// </returns>
    public static bool IsTeamType(this CardType type){
      // Team is checked on its own and is not part of IsBattleType.
      return (type == CardType.Team);
    }
  }
}
