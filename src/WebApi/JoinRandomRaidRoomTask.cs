/*
 * Holds a quest, a team and whether this player should host, and builds one of two raid-room APIs
 * from them when CreateApi is called.
 */
namespace WebApi {
	/// <summary>
	/// レイドバトルのルームを作る(ホスト)か、ランダムに探して参加する
	/// </summary>
	public class JoinRandomRaidRoomTask : PhotonRoomTask {
		// ------------------------------ construction
		public JoinRandomRaidRoomTask(int questId, ulong teamId, bool isReqRoomHost) {
			QuestId = questId;
			TeamId = teamId;
			IsReqRoomHost = isReqRoomHost;
		}

		// ------------------------------ user members
		public int QuestId { get; private set; }
		public ulong TeamId { get; private set; }
		public bool IsReqRoomHost { get; private set; }

		// ------------------------------ protected methods
		protected override AppWebApi CreateApi(string appId, string region) {
			// IsReqRoomHost is set once in the constructor and decides which API is built. True
			// makes a new raid room, and false joins a random existing one. Both get the same
			// appId, region, quest and team.
			if (IsReqRoomHost) {
				return new CoMakeRandomRaidRoom(appId, region, QuestId, TeamId);
			}
			return new CoJoinRandomRaidRoom(appId, region, QuestId, TeamId);
		}
	}
}
