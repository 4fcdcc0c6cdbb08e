/*
 * Holds a passcode and team id and builds the CoSearchFriendRoom request from them when CreateApi
 * is called.
 */
namespace WebApi {
	/// <summary>
	/// パスコードでフレンド対戦のルームを探す(結果は PhotonRoom.SearchRoomResult)
	/// </summary>
	public class SearchFriendRoomTask : PhotonRoomTask {
		// ------------------------------ construction
		public SearchFriendRoomTask(string passcode, ulong teamId) {
			Passcode = passcode;
			TeamId = teamId;
		}

		// ------------------------------ user members
		public string Passcode { get; private set; }
		public ulong TeamId { get; private set; }

		// ------------------------------ protected methods
		protected override AppWebApi CreateApi(string appId, string region) {
			// appId and region are passed through first, then the passcode and team id unchanged.
			return new CoSearchFriendRoom(appId, region, Passcode, TeamId);
		}
	}
}
