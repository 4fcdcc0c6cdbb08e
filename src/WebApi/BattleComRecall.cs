/*
 * Fetches an interrupted battle against the computer so it can be resumed. The request carries the
 * local battle config version. A response is parsed into BattleRecall and stored as the model's
 * recall_com_battle. The error BATTLE_0025 becomes a plain "nothing to resume" state that also
 * wipes the local resume save data.
 */
using System;
using Machikoro;
using Machikoro.Model;

namespace WebApi {
	public class BattleComRecall : AppWebApi {
		// ------------------------------ construction
		public BattleComRecall() : base(ApiId.BattleComRecall, false) {
		}
		
		
		
		// ------------------------------ public methods - request
		public override void AddGetParam(ref string param) {
			int battleConfigVersion = ResourceManager.BattleConfig.Version;
			WebApiManager.AddGetParam(ref param, "battle_version", battleConfigVersion.ToString());
		}
		
		
		
		//------------------------------ protected methods - response
		protected override WebApiErrorCode ProcResponseBody(string bodyJson) {
			BattleRecall respose = null;
			try {
				// A null body leaves respose null, so the stored recall is cleared and OK is still
				// returned.
				if (bodyJson != null) {
					respose = JsonMapper.ToObject<BattleRecall>(bodyJson);
					// The battle settings arrive as a JSON string inside the battle and are parsed
					// a second time into the typed settings object.
					respose.battle.battle_settings = JsonMapper.ToObject<Machikoro.Battle.BattleSettings>(respose.battle.settings);
				}
			} catch (Exception /*e*/) {
				return WebApiErrorCode.JsonParseError;
			}
			
			MachikoroModel model = MachikoroClient.ViewModel.ServerModel;
			model.recall_com_battle = respose;

			return WebApiErrorCode.OK;
		}
		
		protected override WebApiErrorCode OnFailed(WebApiResponseBase response, WebApiErrorCode errorCode) {
			// Only this code is absorbed as success. Every other error goes through the base
			// handling.
			if (errorCode == WebApiErrorCode.BATTLE_0025) {
				// リプレイ情報無し.
				MachikoroModel model = MachikoroClient.ViewModel.ServerModel;
				model.recall_com_battle = null;
				EngineSingleton<BattleResumeDataManager>.Instance.ClearAllSaveData();
				return WebApiErrorCode.OK;
			}
			return base.OnFailed(response, errorCode);
		}
	}
}
