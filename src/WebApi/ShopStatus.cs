/*
 * Checks whether paid purchases are currently allowed and keeps the reply in response. A false
 * money_purchase_available turns an otherwise valid reply into MoneyPurchaseUnavailable.
 * payment_flg is stored but not checked here.
 */
using System;
using Machikoro;
using UnityEngine;
using LitJson;

namespace WebApi
{
    public class ShopStatus : AppWebApi
    {
        public ShopStatus() : base(ApiId.ShopStatus, false) { }

        public Response response { get; private set; }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            try
            {
                response = JsonMapper.ToObject<Response>(bodyJson);
                if (!response.money_purchase_available)
                {
                    return WebApiErrorCode.MoneyPurchaseUnavailable;
                }
            }
            catch (Exception)
            {
                return WebApiErrorCode.JsonParseError;
            }
            return WebApiErrorCode.OK;
        }

        public class Response
        {
            public bool money_purchase_available;
            public bool payment_flg;
        }
    }
}
