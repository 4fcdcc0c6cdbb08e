/*
 * Sends the outcome of a battle against the computer: the battle id, the player's rank, the replay
 * data and the check hashes. A response with a battle result is passed to SetBattleResultModel. A
 * body that fails to parse gives JsonParseError, and one without a battle gives JsonParamError.
 */
using System;
using Machikoro;
using Machikoro.Model;

namespace WebApi {
	public class BattleComResult : AppWebApi {
		// ------------------------------ construction
		public BattleComResult(ulong battleId, int myRankIndex, string replay, string challengeHashes, string battleHash) : base(ApiId.BattleComResult, false) {
			BattleId = battleId;
			// For example, index 0 becomes rank 1 and index 2 becomes rank 3. Any negative index
			// is sent as -1.
			MyRank = (myRankIndex >= 0) ? myRankIndex + 1 : -1;		// サーバーに送るのは 1 origin で順位を入れる.
			Replay = replay;
			ChallengeHashes = challengeHashes;
			BattleCheck = battleHash;
		}
		
		
		
		// ------------------------------ user members
		public ulong BattleId {
			get; private set;
		}
		public int MyRank {
			get; private set;
		}
		public string Replay {
			get; private set;
		}
		public string ChallengeHashes {
			get; private set;
		}
		public string BattleCheck {
			get; private set;
		}
		
		
		
		// ------------------------------ public methods - request
		public override void AddPostParam(ref LitJson.JsonData param) {
			param["battle_id"] = BattleId;
			param["my_rank"] = MyRank;
			param["replay"] = Replay;
			// The challenge_hashs key is left out entirely when there are no hashes, rather than
			// sent as an empty value.
			if (!String.IsNullOrEmpty(ChallengeHashes)) {
				param["challenge_hashs"] = ChallengeHashes;
			}
			param["battle_check"] = BattleCheck;
		}
		
		
		
		// ------------------------------ protected methods - response
		protected override WebApiErrorCode ProcResponseBody(string bodyJson) {
			Resposne response = null;
			try {
				response = JsonMapper.ToObject<Resposne>(bodyJson);
			} catch (Exception /*e*/) {
				return WebApiErrorCode.JsonParseError;
			}
			
			// A parsed response without a battle is rejected before the result model is touched.
			if ((response == null) || (response.battle == null)) {
				return WebApiErrorCode.JsonParamError;
			}
			
			SetBattleResultModel(response.battle, false);

			return WebApiErrorCode.OK;
		}
		
		public class Resposne {
			public BattleResult battle;
		}
	}
}
