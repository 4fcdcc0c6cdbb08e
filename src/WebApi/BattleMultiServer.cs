/*
 * Asks the server for the Photon connection parameters for a multiplayer battle, given a battle
 * type, a keyword and an optional partner. The same values go out both as POST fields and as GET
 * query parameters. The parsed result is kept in the response property, and the caller reads its
 * photon field after success.
 */
using System;
using Machikoro;
using Machikoro.Model;

namespace WebApi {
	public class BattleMultiServer : AppWebApi {
		// ------------------------------ construction
		public BattleMultiServer(int battleType, string keyword, string partnerId) : base(ApiId.BattleMultiServer, false) {
			BattleType = battleType;
			Keyword = keyword;
			PartnerId = partnerId;
		}
		
		
		
		// ------------------------------ user members
		public int BattleType {
			get; private set;
		}
		public string Keyword {
			get; private set;
		}
		public string PartnerId {
			get; private set;
		}
		public Response response { get; private set; }
		
		
		
		// ------------------------------ public methods - request
		public override void AddPostParam(ref LitJson.JsonData param) {
			param["battle_type"] = BattleType;
			param["keyword"] = Keyword;
			// partner_id is added only when a partner id is given, both here and in the GET form
			// below.
			if (!String.IsNullOrEmpty(PartnerId)) {
				param["partner_id"] = PartnerId;
			}
		}
		
		public override void AddGetParam(ref string param) {
			WebApiManager.AddGetParam(ref param, "battle_type", BattleType.ToString());
			WebApiManager.AddGetParam(ref param, "keyword", Keyword);
			if (!String.IsNullOrEmpty(PartnerId)) {
				WebApiManager.AddGetParam(ref param, "partner_id", PartnerId);
			}
		}
		
		
		
		// ------------------------------ protected methods - response
		protected override WebApiErrorCode ProcResponseBody(string bodyJson) {
			try {
				// No check is made for a missing photon entry. The result is stored exactly as
				// parsed, and only an exception counts as failure.
				response = JsonMapper.ToObject<Response>(bodyJson);
			} catch (Exception /*e*/) {
				return WebApiErrorCode.JsonParseError;
			}

			return WebApiErrorCode.OK;
		}
		


		//------------------------------ json objects
		public class Response {
			public BattlePhotonParam photon;
		}
	}
}
