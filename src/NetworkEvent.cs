/// <summary>
/// Kinds of network event, with None at zero as the default.
/// </summary>
public enum NetworkEvent
{
    None,
    BattleCommand,
    ChatMessage,
    PlayerStateCommand,
}
