/*
 * Loads the list of players offered as helpers and exposes them as view models in ResponseData.
 * The caller reads that field after a successful call. No query parameters are added.
 */
using System;
using System.Linq;
using Machikoro;
using Machikoro.Model;

namespace WebApi {
	public class BattleHelperList : AppWebApi {
		// ------------------------------ construction
		public BattleHelperList() : base(ApiId.BattleHelperList, false) {
		}
		
		
		
		// ------------------------------ public methods - request
		public override void AddGetParam(ref string param) {
			// ページめくりは無いので何もしない.
		}
		
		
		
		// ------------------------------ protected methods - response
		protected override WebApiErrorCode ProcResponseBody(string bodyJson) {
			try {
				Response response = JsonMapper.ToObject<Response>(bodyJson);
				// If player_list is missing, Select throws on the null source and the catch
				// reports JsonParseError.
				ResponseData = response.player_list.Select(a => { return new PlayerListItemViewModel(a); }).ToArray();
			} catch (Exception /*e*/) {
				return WebApiErrorCode.JsonParseError;
			}

			if (ResponseData == null) {
				return WebApiErrorCode.JsonParamError;
			}

			return WebApiErrorCode.OK;
		}
		
		/// <summary>
		/// Stays null until a successful response. It then holds one view model per player, in
		/// response order.
		/// </summary>
		public PlayerListItemViewModel[] ResponseData;
		
		public class Response {
			public PlayerDataModel[] player_list;
		}
	}
}
