/*
 * Fetches the present box. The parsed present_list replaces the server model's copy, and
 * UpdatePresentList refreshes the view model. Only parsing is guarded; a null result skips the
 * update but still returns OK.
 */
using UnityEngine;
using Machikoro.Model;
using LitJson;

namespace WebApi
{
	/// <summary>
	/// プレゼント一覧 API
	/// </summary>
	public class PresentList : AppWebApi
	{
		public class Response
		{
			public PresentModel[] present_list;
		}

		public PresentList() : base(ApiId.PresentList, false)
		{
		}

		protected override WebApiErrorCode ProcResponseBody(string bodyJson)
		{
			Response response = null;
			try
			{
				response = JsonMapper.ToObject<Response>(bodyJson);
			}
			catch (System.Exception)
			{
                return WebApiErrorCode.JsonParseError;
			}

			if (response != null)
			{
				var viewModel = Machikoro.MachikoroClient.ViewModel;

				// プレゼント一覧更新
				viewModel.ServerModel.present_list = response.present_list;
				viewModel.UpdatePresentList();
			}
			return WebApiErrorCode.OK;
		}
	}
}
