/*
 * Holds a quest, passcode, team and doubles-partner flag, and passes all four to CoFriendRoomMake
 * when CreateApi is called.
 */
namespace WebApi {
	/// <summary>
	/// フレンド対戦(パートナー対戦)のルームを作る
	/// </summary>
	public class MakeFriendRoomTask : PhotonRoomTask {
		// ------------------------------ construction
		public MakeFriendRoomTask(int questId, string passcode, ulong teamId, bool doublesPartnerMatching) {
			QuestId = questId;
			Passcode = passcode;
			TeamId = teamId;
			DoublesPartnerMatching = doublesPartnerMatching;
		}

		// ------------------------------ user members
		public int QuestId { get; private set; }
		public string Passcode { get; private set; }
		public ulong TeamId { get; private set; }
		public bool DoublesPartnerMatching { get; private set; }

		// ------------------------------ protected methods
		protected override AppWebApi CreateApi(string appId, string region) {
			// The arguments follow the constructor's order, with appId and region first. Swapping
			// QuestId and TeamId would not compile, because one is an int and the other a ulong.
			return new CoFriendRoomMake(appId, region, QuestId, Passcode, TeamId, DoublesPartnerMatching);
		}
	}
}
