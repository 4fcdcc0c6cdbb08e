/*
 * Sends the outcome of a multiplayer battle: the battle id, the player's own rank, the ranks of
 * the other members and the replay. All ranks are converted to 1-origin at construction. In the
 * response, ranking points and partner info sit beside the battle. They are copied into it before
 * the battle goes to SetBattleResultModel.
 */
using System;
using System.Collections.Generic;
using Machikoro;
using Machikoro.Model;

namespace WebApi {
	public class BattleMultiResult : AppWebApi {
		// ------------------------------ construction
		public BattleMultiResult(ulong battleId, int myRank, List<int> memberRanks, string replay) : base(ApiId.BattleMultiResult, false) {
			BattleId = battleId;
			MyRank = ToServerRank(myRank);
			MemberRanks = memberRanks;
			// The list is the caller's own, so its values are rewritten in place. For example, [0,
			// 2, -1] becomes [1, 3, -1].
			for (int loop = 0; loop < MemberRanks.SafeCount(); ++loop) {
				MemberRanks[loop] = ToServerRank(MemberRanks[loop]);
			}
			Replay = replay;
		}
		
		
		
		// ------------------------------ user members
		public ulong BattleId {
			get; private set;
		}
		public int MyRank {
			get; 
			private set;
		}
		public List<int> MemberRanks {
			get; private set;
		}
		public string Replay {
			get; private set;
		}

        // サーバーに送るのは 1 origin で順位を入れる.
        private static int ToServerRank(int rank) {
			// For example, 0 becomes 1 and 3 becomes 4, while any negative rank, such as -1 or -3,
			// becomes -1.
			return (rank >= 0) ? rank + 1 : -1;
		}
		
		
		// ------------------------------ public methods - request
		public override void AddPostParam(ref LitJson.JsonData param) {
			param["battle_id"] = BattleId;
			param["my_rank"] = MyRank;
			param["replay"] = Replay;
			// The member ranks are joined with ToCsv. The key is omitted when no member ranks are
			// given.
			if (MemberRanks.SafeCount() > 0) {
				param["member_ranks"] = ToCsv(MemberRanks);
			}
		}
		
		
		
		// ------------------------------ protected methods - response
		protected override WebApiErrorCode ProcResponseBody(string bodyJson) {
			Resposne response = null;
			try {
				response = JsonMapper.ToObject<Resposne>(bodyJson);
				// A response with no battle skips the copy and is then rejected as JsonParamError.
				// A null response throws here inside the try and comes back as JsonParseError.
				if (response.battle != null) {
					response.battle.ranking_points = response.ranking_points;
					response.battle.partner = response.partner;
				}
			} catch (Exception /*e*/) {
				return WebApiErrorCode.JsonParseError;
			}

			if ((response == null) || (response.battle == null)) {
				return WebApiErrorCode.JsonParamError;
			}

			SetBattleResultModel(response.battle, true);

			return WebApiErrorCode.OK;
		}


		//------------------------------ json objects
		public class Resposne {
			public BattleResult battle;
			public BattleResultRankingPoints[] ranking_points;
			public BattleResultPartner partner;
		}
	}
}
