/*
 * Holds one AI player's settings: its behavior type, dice-selection type, and three switches for
 * attacking players, overwriting facilities and using magic cards.
 */
using System;
using LitJson;

namespace Machikoro {
  /// <summary>
  /// AI設定
  /// </summary>
  [Serializable]
  public class AIData {
    public int Id;
    public string Id2;
    public string Label;

    public PlayerAiType AIType;
    public AiDiceSelectType AIDiceSelectType;
    public bool OnlyAttackPlayer;
    public bool EnableFacilityOverwrite;
    public bool EnableMagicCard;

    /// <summary>
    /// Shared default with AI type None and all three switches false; JsonIgnore makes LitJson skip
    /// it.
    /// </summary>
    [JsonIgnore]
    public static readonly AIData None = new AIData(
      PlayerAiType.None,
      false,
      false,
      false
    );

    public AIData()
    {

    }

    public AIData(PlayerAiType aiType, bool onlyAttackPlayer, bool enableFacilityOverwrite, bool enableMagicCard)
    {
      AIType = aiType;
      OnlyAttackPlayer = onlyAttackPlayer;
      EnableFacilityOverwrite = enableFacilityOverwrite;
      EnableMagicCard = enableMagicCard;
    }
  }
}
