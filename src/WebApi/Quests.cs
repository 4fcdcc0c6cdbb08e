/*
 * Loads the quest status list. Unlike the other calls here, it overrides the whole response
 * parsing. The raw text is read with Unity's JsonUtility into a typed envelope and checked with
 * JsonMapper.Verify. ProcResponse then stores quest_list in the server model and refreshes the
 * quest status list.
 */
using System;
using UnityEngine;
using Machikoro;
using Machikoro.Model;

namespace WebApi
{
	public class Quests : AppWebApi
	{
		// ------------------------------ construction
		public Quests() : base(ApiId.Quests, true) {
		}
		
		
		
		// ------------------------------ json objects
		[Serializable]
		public class ResponseBody {
			public QuestStatusModel[] quest_list;
		}
		
		[Serializable]
		public class Response : WebApiResponseBase {
			public ResponseBody body;
		}
		
		
		
		// ------------------------------ protected method - response
		protected override WebApiResponseBase ParseResponse(string wwwText) {
			Response response = null;
			try {
				// If FromJson throws, null is returned. If only Verify throws, the parsed response
				// is still returned.
				response = JsonUtility.FromJson<Response>(wwwText);
				JsonMapper.Verify(wwwText, response);
			} catch (Exception /*e*/) {
			}

			return response;
		}
		
		protected override WebApiErrorCode ProcResponse(WebApiResponseBase responseBase) {
			Response response = responseBase as Response;
			// A missing envelope, body or quest list gives JsonParamError and leaves the model
			// unchanged.
			if ((response == null) || (response.body == null) || (response.body.quest_list == null)) {
				return WebApiErrorCode.JsonParamError;
			}
			
			MachikoroViewModel vm = MachikoroClient.ViewModel;
			vm.ServerModel.quest_list = response.body.quest_list;
			vm.UpdateQuestStatusList();

			return WebApiErrorCode.OK;
		}
	}
}
