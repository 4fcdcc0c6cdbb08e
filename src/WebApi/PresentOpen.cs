/*
 * Receives one or more presents by id, posted as comma-separated box_ids, and reports how many
 * were received.
 */
using System.Collections.Generic;
using UnityEngine;
using Machikoro.Model;
using LitJson;

namespace WebApi
{
	/// <summary>
	/// プレゼント受け取り API
	/// </summary>
	public class PresentOpen : AppWebApi
	{
		public class Response
		{
			public int success_count;
			public PresentModel[] present_list;
		}

		public PresentOpen(System.Collections.Generic.List<ulong> boxIds) : base(ApiId.PresentOpen, false)
		{
			BoxIds = boxIds;
		}

		public PresentOpen(ulong boxId) : base(ApiId.PresentOpen, false)
		{
			BoxIds = new List< ulong >() { boxId };
		}

		public List<ulong> BoxIds { get; private set; }

		public int SuccessCount { get; private set; }
		public int FilterCount { get; private set; }

		public override void AddPostParam(ref JsonData param)
		{
			param["box_ids"] = AppWebApi.ToCsv(BoxIds);
		}

		protected override WebApiErrorCode ProcResponseBody(string bodyJson)
		{
			// Player data in the body is applied before the response is parsed, so it stays
			// applied even if the parse below fails.
			UpdatePlayerModel( bodyJson, false );
			try
			{
				var playerInfo = JsonMapper.ToObject<Response>( bodyJson );
				SuccessCount = playerInfo.success_count;
				// Presents that were sent but not received. For example, 5 ids with a
				// success_count of 3 gives 2.
				FilterCount = BoxIds.Count - SuccessCount;
			}
			catch (System.Exception)
			{
                return WebApiErrorCode.JsonParseError;
			}
			return WebApiErrorCode.OK;
		}
	}
}
