/*
 * Byte-sized matchmaking modes: FillRoom 0, SerialMatching 1, RandomMatching 2.
 */
namespace ExitGames.Client.Photon.LoadBalancing {
	public enum MatchmakingMode : byte {
		FillRoom = 0,
		SerialMatching,
		RandomMatching
	}
}
