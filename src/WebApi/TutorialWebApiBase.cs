/*
 * Shared reply handling for the tutorial calls. The body's status becomes the stored tutorial
 * progress. Only for the gacha step are the reply's cards stored as the gacha result and the
 * result view refreshed. Player data is then updated from the same body, and that error code is
 * returned.
 */
using System;

using LitJson;

using Machikoro;
using Machikoro.Model;

namespace WebApi
{
	/// <summary>旧WebApiUtilityと同等です</summary>
	public class TutorialWebApiBase : AppWebApi
	{
		protected TutorialWebApiBase(ApiId apiId) : base(apiId, false) { }
		public Response response { get; private set; }

		//==========================================================================================
		// nested class
		//==========================================================================================

		/// <summary>応答JSONに相当するクラスです。</summary>
		public class Response
		{
			public int status;
			public NextTutorialInfo next;
			public CardModel[] product_player_cards;
		}

		public class NextTutorialInfo
		{
			public int status;
			public string type;
		}

		//==========================================================================================
		// protected
		//==========================================================================================

		protected override WebApiErrorCode ProcResponseBody(string bodyJson)
		{
			try {
				response = JsonMapper.ToObject<Response>(bodyJson);
				MachikoroModel ServerModel = MachikoroClient.ViewModel.ServerModel;
				ServerModel.tutorial_status = (GameProgress)response.status;

                // The check uses ApiId rather than the object's type, so cards are stored only for
                // calls made with the TutorialNextGacha id; product_player_cards is ignored for
                // other steps.
                if (ApiId == ApiId.TutorialNextGacha)
                {
                    var ViewModel = MachikoroClient.ViewModel;
                    var gachaResult = new GachaResultModel { cards = response.product_player_cards };
                    ViewModel.ServerModel.gacha_result = gachaResult;
                    ViewModel.UpdateGachaResult();
                }
            }
            catch (Exception) {
				return WebApiErrorCode.JsonParseError;
			}
			// Reached only when mapping and storing succeeded; an exception above returns
			// JsonParseError and skips the player update.
			return UpdatePlayerModel(bodyJson);
		}
	}
}
