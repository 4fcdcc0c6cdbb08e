/*
 * Holds a quest id and a team id and turns them into a CoJoinPartnerRoom request when CreateApi is
 * called.
 */
namespace WebApi {
	/// <summary>
	/// パートナールームに参加する(なければ作る)。チームIDが0ならランダムなパートナー
	/// </summary>
	public class JoinPartnerRoomTask : PhotonRoomTask {
		// ------------------------------ construction
		public JoinPartnerRoomTask(int questId, ulong teamId) {
			QuestId = questId;
			TeamId = teamId;
		}

		// ------------------------------ user members
		public int QuestId { get; private set; }
		public ulong TeamId { get; private set; }

		// ------------------------------ protected methods
		protected override AppWebApi CreateApi(string appId, string region) {
			// A TeamId of 0 is forwarded as is. Choosing the random partner it stands for is left
			// to CoJoinPartnerRoom.
			return new CoJoinPartnerRoom(appId, region, QuestId, TeamId);
		}
	}
}
