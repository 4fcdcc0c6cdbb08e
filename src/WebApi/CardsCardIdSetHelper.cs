/*
 * Sets one card as the player's helper card, with the card id placed in the request URL. The
 * response body goes to UpdatePlayerModel, and its error code is returned unchanged.
 */
using UnityEngine;
using Machikoro;
using Machikoro.Model;

namespace WebApi
{
	public class CardsCardIdSetHelper : AppWebApi
	{
		// ------------------------------ user members
		public ulong cardId { get; set; }



		// ------------------------------ public methods - construction
		public CardsCardIdSetHelper(ulong cardId) : base(ApiId.CardsCardIdSetHelper, false) {
			this.cardId = cardId;
		}
		
		
		
		// ------------------------------ public methods - operator
		public override string ApiUrl {
			get {
				// The single placeholder in ApiUrlFormat is filled with the card id.
				return string.Format(this.ApiUrlFormat, cardId);
			}
		}
		
		
		
		// ------------------------------ protected methods - response
		protected override WebApiErrorCode ProcResponseBody(string bodyJson) {
			return UpdatePlayerModel(bodyJson, false);
		}
	}
}
