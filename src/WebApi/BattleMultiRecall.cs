/*
 * Fetches an interrupted multiplayer battle so it can be resumed, sending the local battle config
 * version. The settings string in the parsed recall is turned into a typed settings object.
 * RestoreCutBattleSettingData then runs with the response's detail_json, and the result is stored
 * as recall_multi_battle.
 */
using System;
using Machikoro;
using Machikoro.Model;
using Machikoro.Battle;

namespace WebApi {
	public class BattleMultiRecall : AppWebApi {
		// ------------------------------ construction
		public BattleMultiRecall() : base(ApiId.BattleMultiRecall, false) {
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
				if (bodyJson != null) {
					respose = JsonMapper.ToObject<BattleRecall>(bodyJson);
					respose.battle.battle_settings = JsonMapper.ToObject<Machikoro.Battle.BattleSettings>(respose.battle.settings);
					// This is the same restore call BattleMultiStart.ProcResponseBody makes with
					// its response's detail_json, after it posted settings passed through
					// CutUnnecessaryPlayerSetting.
					MachikoroClient.RestoreCutBattleSettingData(ref respose.battle.battle_settings, respose.detail_json);
				}
			} catch (Exception /*e*/) {
				return WebApiErrorCode.JsonParseError;
			}
			
			MachikoroModel model = MachikoroClient.ViewModel.ServerModel;
			model.recall_multi_battle = respose;

			return WebApiErrorCode.OK;
		}
		
		protected override WebApiErrorCode OnFailed(WebApiResponseBase response, WebApiErrorCode errorCode) {
			// Both codes leave the recall cleared and report OK. Unlike the computer-battle
			// recall, no local resume save data is wiped here.
			if ( (errorCode == WebApiErrorCode.BATTLE_0008) || (errorCode == WebApiErrorCode.BATTLE_0025) ) {
				// リプレイ情報無し.
				MachikoroModel model = MachikoroClient.ViewModel.ServerModel;
				model.recall_multi_battle = null;
				return WebApiErrorCode.OK;
			}
			return base.OnFailed(response, errorCode);
		}
		
	}
}
