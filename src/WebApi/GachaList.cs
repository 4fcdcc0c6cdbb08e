/*
 * Fetches the gacha lineup, stores it on the shared server model and rebuilds the gacha view model
 * from it. Any exception, whether from mapping or from the view setup, returns JsonParseError.
 */
using System;
using Machikoro;
using Machikoro.Model;
using UnityEngine;
using LitJson;

namespace WebApi
{
    public class GachaList : AppWebApi
    {
        public GachaList() : base(ApiId.GachaList, false) { }
        public Response response { get; private set; }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            try
            {
                response = JsonMapper.ToObject<Response>(bodyJson);

                var ViewModel = MachikoroClient.ViewModel;
                var ServerModel = ViewModel.ServerModel;
                ServerModel.gacha_list = response.gacha_list;

                ViewModel.SetupGachaViewModel();
            }
            catch (Exception)
            {
                return WebApiErrorCode.JsonParseError;
            }
            return WebApiErrorCode.OK;
        }

        public class Response
        {
            public GachaProductModel[] gacha_list;
        }
    }
}
