/*
 * Holds the room name found by a friend-room search, with the passcode and team id given alongside
 * it, and builds the join request from them when CreateApi is called.
 */
namespace WebApi {
	/// <summary>
	/// 検索したフレンド対戦のルームに参加する
	/// </summary>
	public class JoinFriendRoomTask : PhotonRoomTask {
		// ------------------------------ construction
		public JoinFriendRoomTask(string passcode, ulong teamId, string roomName) {
			Passcode = passcode;
			TeamId = teamId;
			RoomName = roomName;
		}

		// ------------------------------ user members
		public string Passcode { get; private set; }
		public ulong TeamId { get; private set; }
		public string RoomName { get; private set; }

		// ------------------------------ protected methods
		protected override AppWebApi CreateApi(string appId, string region) {
			// appId and region are passed through unchanged from the caller, followed by the room
			// name fixed in the constructor.
			return new CoJoinFriendRoom(appId, region, RoomName);
		}
	}
}
