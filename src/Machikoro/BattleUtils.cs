/*
 * Extension methods that read properties of a BattleMode by switching on its value: the total
 * player count, the size of one team, and whether the mode is a team or raid battle. IsTeamBattle
 * is built on GetTeamTwoPlayerNum, so those two share one mapping.
 */
namespace Machikoro {
  /// <summary>
  /// バトルUtil
  /// </summary>
  public static class BattleUtils {
    /// <summary>
    /// 対戦モードのプレイ人数を取得
    /// </summary>
    /// <param name="battleMode">対戦モード</param>
    /// <returns>プレイ人数</returns>
    public static int GetPlayerCount(this BattleMode battleMode) {
      switch(battleMode) {
        case BattleMode.OnePlayer:
          return 1;
        case BattleMode.TwoPlayers:
          return 2;
        case BattleMode.ThreePlayers:
        case BattleMode.OneOnTwo:
        case BattleMode.TwoOnOne:
          return 3;
        case BattleMode.FourPlayers:
        case BattleMode.OneOnThree:
        case BattleMode.TwoOnTwo:
        case BattleMode.ThreeOnOne:
          return 4;
      }

      // Modes not listed above, including TwoPlayersRaid and ThreePlayersRaid, fall through to -1
      // rather than a count.
      return -1;
    }

    /// <summary>
    /// 対戦モードが2on2対戦かどうか
    /// </summary>
    /// <param name="battleMode">対戦モード</param>
    /// <returns>2on2判定</returns>
    public static bool IsTeamBattle(this BattleMode battleMode) {
      // Any nonzero team size counts, so the raid modes, which return 1 below, are also reported
      // as team battles.
      return GetTeamTwoPlayerNum(battleMode) > 0;
    }

    /// <summary>
    /// 対戦モードがレイド戦かどうか
    /// </summary>
    /// <param name="battleMode">対戦モード</param>
    /// <returns>レイド戦判定</returns>
    public static bool IsRaidBattle(this BattleMode battleMode) {
      return battleMode == BattleMode.TwoPlayersRaid || battleMode == BattleMode.ThreePlayersRaid;
    }

    /// <summary>
    /// TWO二人側の人数を取得
    /// </summary>
    /// <param name="battleMode">対戦モード</param>
    /// <returns>チーム判定</returns>
    public static int GetTeamTwoPlayerNum(this BattleMode battleMode) {
      // Example: OneOnThree gives 3 and TwoOnOne gives 1, while free-for-all modes give 0.
      switch(battleMode) {
        case BattleMode.OnePlayer:
        case BattleMode.TwoPlayers:
        case BattleMode.ThreePlayers:
        case BattleMode.FourPlayers:
          return 0;
        case BattleMode.TwoOnOne:
        case BattleMode.ThreeOnOne:
        case BattleMode.TwoPlayersRaid:
        case BattleMode.ThreePlayersRaid:
          return 1;
        case BattleMode.OneOnTwo:
        case BattleMode.TwoOnTwo:
          return 2;
        case BattleMode.OneOnThree:
          return 3;
      }

      // Unlisted modes give 0, which IsTeamBattle reads as not a team battle.
      return 0;
    }
  }
}
