/*
 * Starts a raid battle the same way as a multiplayer battle. In addition, when this client is the
 * host and the start succeeded, it tells the Photon room that the raid setup is done.
 */
using System.Collections.Generic;

namespace WebApi {
	public class BattleRaidStart : BattleMultiStart {
		// ------------------------------ construction
		public BattleRaidStart(PhotonClient photon, int diceId, List<int> items, ulong helpeprId, bool isHost) : base(photon, diceId, items, helpeprId) {
			IsHost = isHost;
		}
		
		public bool IsHost { get; private set; }

		protected override WebApiErrorCode ProcResponseBody(string bodyJson) {
			WebApiErrorCode result = base.ProcResponseBody(bodyJson);
			// The notice is sent only after the base has stored the battle model. It is never sent
			// after a failure or by a non-host.
			if (IsHost && result == WebApiErrorCode.OK) {
				EngineSingleton<PhotonRoom>.Instance.NoticeRaidSetupDone(EngineSingleton<PhotonManager>.Instance.Client);
			}
			return result;
		}
	}
}
