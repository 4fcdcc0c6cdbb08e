public static partial class PhotonPropertyEnumExtention
{
    /// <summary>
    /// Maps a player property enum value to its key text by an explicit switch, so each listed
    /// member returns its own identifier spelled exactly, for example PlayerProperty.AvatarId gives
    /// "AvatarId"; the player and room overloads are chosen by the argument's static type.
    /// </summary>
    public static string ToPropertyName(this PhotonClient.PlayerProperty property)
    {
        switch (property)
        {
            case PhotonClient.PlayerProperty.None: return "None";
            case PhotonClient.PlayerProperty.PlayerId: return "PlayerId";
            case PhotonClient.PlayerProperty.PartnerId: return "PartnerId";
            case PhotonClient.PlayerProperty.PlayerIndex: return "PlayerIndex";
            case PhotonClient.PlayerProperty.AvatarId: return "AvatarId";
            case PhotonClient.PlayerProperty.PlayerSettings: return "PlayerSettings";
        }
        // Any value with no case, such as an integer cast to the enum or a member added later
        // without a case here, yields an empty string instead of throwing, so callers must handle
        // "".
        return string.Empty;
    }

    /// <summary>
    /// Same mapping for room property values, and both overloads return "PlayerSettings" for their
    /// PlayerSettings member, so that text alone does not tell player and room keys apart.
    /// </summary>
    public static string ToPropertyName(this PhotonClient.RoomProperty property)
    {
        switch (property)
        {
            case PhotonClient.RoomProperty.None: return "None";
            case PhotonClient.RoomProperty.SearchPartnerId: return "SearchPartnerId";
            case PhotonClient.RoomProperty.SearchKey: return "SearchKey";
            case PhotonClient.RoomProperty.MasterName: return "MasterName";
            case PhotonClient.RoomProperty.MasterAvatarId: return "MasterAvatarId";
            case PhotonClient.RoomProperty.MatchingTimeOutTime: return "MatchingTimeOutTime";
            case PhotonClient.RoomProperty.RoomError: return "RoomError";
            case PhotonClient.RoomProperty.RandomSeed: return "RandomSeed";
            case PhotonClient.RoomProperty.RandomReward: return "RandomReward";
            case PhotonClient.RoomProperty.NpcList: return "NpcList";
            case PhotonClient.RoomProperty.State: return "State";
            case PhotonClient.RoomProperty.PlayerSettings: return "PlayerSettings";
            case PhotonClient.RoomProperty.BattleSetting: return "BattleSetting";
            // C0 through C7 map to their own names, one case each.
            case PhotonClient.RoomProperty.C0: return "C0";
            case PhotonClient.RoomProperty.C1: return "C1";
            case PhotonClient.RoomProperty.C2: return "C2";
            case PhotonClient.RoomProperty.C3: return "C3";
            case PhotonClient.RoomProperty.C4: return "C4";
            case PhotonClient.RoomProperty.C5: return "C5";
            case PhotonClient.RoomProperty.C6: return "C6";
            case PhotonClient.RoomProperty.C7: return "C7";
            case PhotonClient.RoomProperty.BattleModel: return "BattleModel";
            case PhotonClient.RoomProperty.BattleCommandHistory: return "BattleCommandHistory";

            // These ColorCard members map like the rest; without a case any of them would fall
            // through to the empty string below.
            case PhotonClient.RoomProperty.ColorCard1: return "ColorCard1";
            case PhotonClient.RoomProperty.ColorCard2: return "ColorCard2";
            case PhotonClient.RoomProperty.ColorCard3: return "ColorCard3";
            case PhotonClient.RoomProperty.ColorCard4: return "ColorCard4";
        }
        // Unmatched room values return an empty string, as in the player overload.
        return string.Empty;
    }

}
