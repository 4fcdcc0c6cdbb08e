/*
 * Reports a failed multiplayer battle by posting the battle id. On any response it clears the
 * multiplayer recall data and resets the result model with no result. It matches
 * BattleComFailResult except for the recall field it clears.
 */
using UnityEngine;
using Machikoro;
using Machikoro.Model;

namespace WebApi {
	public class BattleMultiFailResult : AppWebApi {
		// ------------------------------ construction
		public BattleMultiFailResult(ulong battleId) : base(ApiId.BattleMultiFailResult, false) {
			BattleId = battleId;
		}
		
		
		
		// ------------------------------ user members
		public ulong BattleId {
			get; private set;
		}
		
		
		
		// ------------------------------ public methods - request
		public override void AddPostParam(ref LitJson.JsonData param) {
			param["battle_id"] = BattleId;
		}
		
		
		
		// ------------------------------ protected methods - response
		protected override WebApiErrorCode ProcResponseBody(string bodyJson) {
			// リプレイ情報無され.
			MachikoroModel model = MachikoroClient.ViewModel.ServerModel;
			model.recall_multi_battle = null;
			SetBattleResultModel(null, true);

			return WebApiErrorCode.OK;
		}
	}
}
