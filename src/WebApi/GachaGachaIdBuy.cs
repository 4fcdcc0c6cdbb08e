/*
 * Buys Count draws from one gacha, with the gacha id placed in the URL and the count sent in the
 * POST body. Before connecting, the gacha id is recorded as the last gacha used. The reply's cards
 * become the stored gacha result, and each card of rarity A or higher triggers a promotion chat
 * message. Player data is then updated from the same body.
 */
using System;
using Machikoro;
using Machikoro.Model;
using UnityEngine;
using LitJson;

namespace WebApi
{
    public class GachaGachaIdBuy : AppWebApi
    {
        public GachaGachaIdBuy(int gachaId, int count) : base(ApiId.GachaGachaIdBuy, false)
        {
            GachaId = gachaId;
            Count = count;
        }

        public Response response { get; private set; }

        public int GachaId { get; set; }
        public int Count { get; set; }

        public override void AddPostParam(ref JsonData param)
        {
            param["count"] = Count;
        }

        public override string ApiUrl
        {
            get
            {
                // Fills the first placeholder of ApiUrlFormat with GachaId.
                return string.Format(ApiUrlFormat, GachaId);
            }
        }

        public override void PreConnectionProcess()
        {
            MachikoroClient.ViewModel.SetLastGachaInfo(GachaId);
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            try
            {
                response = JsonMapper.ToObject<Response>(bodyJson);

                var ViewModel = MachikoroClient.ViewModel;
                var gachaResult = new GachaResultModel { cards = response.product_player_cards };
                ViewModel.ServerModel.gacha_result = gachaResult;
                ViewModel.UpdateGachaResult();

				for (int i = 0; i < response.product_player_cards.Length; ++i) {
					var data = ResourceManager.CardDatabase.GetCardData(response.product_player_cards[i].card_id);
					// Cards not found in the card database are skipped. The comparison uses enum
					// order, so any rarity whose value is at or above A qualifies.
					if (data != null && data.Rarity >= CardRarity.A) {
						ChatManager.Instance.SendPromotionChatMessage(data.Id);
					}
				}
            }
            catch (Exception)
            {
                return WebApiErrorCode.JsonParseError;
            }
            // Reached only when parsing and storing the result succeeded; the player update's
            // error code becomes this call's result.
            return UpdatePlayerModel(bodyJson);
        }

        // レスポンス
        public class Response
        {
            public CardModel[] product_player_cards;
        }
    }
}
