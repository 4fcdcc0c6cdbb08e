/*
 * Reports a failed battle against the computer by posting the battle id. On the response it clears
 * the stored computer-battle recall data and resets the result model through SetBattleResultModel
 * with no result. The response body is never read, so once it gets here this call returns OK.
 */
using UnityEngine;
using Machikoro;
using Machikoro.Model;

namespace WebApi {
	public class BattleComFailResult : AppWebApi {
		// ------------------------------ construction
		public BattleComFailResult(ulong battleId) : base(ApiId.BattleComFailResult, false) {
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
			model.recall_com_battle = null;
			SetBattleResultModel(null, true);

			return WebApiErrorCode.OK;
		}
	}
}
