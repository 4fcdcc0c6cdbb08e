/*
 * Byte-sized join modes, from Default at 0 up to RejoinOnly at 3.
 */
namespace ExitGames.Client.Photon.LoadBalancing {
	public enum JoinMode : byte {
		Default = 0,
		CreateIfNotExists,
		JoinOrRejoin,
		RejoinOnly
	}
}
