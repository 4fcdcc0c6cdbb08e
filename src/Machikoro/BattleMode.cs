/*
 * Battle modes by player count and team split, from None at 0 to ThreePlayersRaid at 11.
 */
namespace Machikoro
{
    public enum BattleMode
    {
        None,
        OnePlayer,
        TwoPlayers,
        ThreePlayers,
        FourPlayers,
        OneOnTwo,
        OneOnThree,
        TwoOnOne,
        TwoOnTwo,
        ThreeOnOne,
        TwoPlayersRaid,
        ThreePlayersRaid
    }
}
