/*
 * Room join operations, numbered 0 to 3 from CreateRoom to JoinOrCreateRoom.
 */
namespace ExitGames.Client.Photon.LoadBalancing {
	public enum JoinType {
		CreateRoom = 0,
		JoinRoom,
		JoinRandomRoom,
		JoinOrCreateRoom
	}
}
