/*
 * Posts a box purchase with no parameters and passes the reply body to UpdatePlayerModel. Its
 * error code is returned unchanged, so a failure to update player data reaches the caller.
 */
using Machikoro;
using Machikoro.Model;
using UnityEngine;
using LitJson;

namespace WebApi
{
	public class ShopBoxBuy : AppWebApi
	{
		//==========================================================================================
		// public
		//==========================================================================================

		public ShopBoxBuy() : base(ApiId.ShopBoxBuy, false) { }

		//==========================================================================================
		// protected
		//==========================================================================================

		protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            var errorCode = UpdatePlayerModel(bodyJson);

            return errorCode;
        }
	}
}
