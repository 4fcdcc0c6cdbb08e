/*
 * Keeps the mailbox in step with the server. Listing, opening and deleting mail each replace the
 * server model's mail_list with the array in the response, then call UpdateMailList so the view
 * model rebuilds. Open and remove take one or many mail ids, sent as a single comma-separated
 * box_ids value through ToCsv. These handlers have no try block, so a parse exception leaves the
 * method instead of returning JsonParseError.
 */
using System.Collections.Generic;
using UnityEngine;
using Machikoro.Model;
using LitJson;

namespace WebApi
{
	/// <summary>
	/// メールボックス一覧 API
	/// </summary>
	public class MailList : AppWebApi
	{
        public class Response
        {
            public WipMailModel[] mail_list;
        }

        public MailList() : base(ApiId.MailList, false)
		{
		}

		protected override WebApiErrorCode ProcResponseBody(string bodyJson)
		{
            Response response = JsonMapper.ToObject<Response>(bodyJson);
				
			// メールボックス一覧更新
			var model = Machikoro.MachikoroClient.ViewModel;
			model.ServerModel.mail_list = response.mail_list;
			model.UpdateMailList();

            return WebApiErrorCode.OK;
		}
	}

	/// <summary>
	/// メールボックス開封 API
	/// </summary>
	public class MailOpen : AppWebApi
	{
		public class Response
		{
			public WipMailModel[] mail_list;
		}

		/// <summary>
		/// Ids to send. The list passed in is stored as given, not copied.
		/// </summary>
		public List<ulong> mailIds { get; private set; }

		public MailOpen(List<ulong> mailIds) : base(ApiId.MailOpen, false)
		{
			this.mailIds = mailIds;
		}

		public MailOpen(ulong mailId) : base(ApiId.MailOpen, false)
		{
			// The single-id form wraps the id in a one-element list, so AddPostParam has only one
			// path.
			this.mailIds = new List<ulong>() { mailId };
		}

		public override void AddPostParam(ref JsonData param)
		{
			param["box_ids"] = AppWebApi.ToCsv(mailIds);
		}

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            var model   = Machikoro.MachikoroClient.ViewModel;
            var res     = JsonMapper.ToObject<Response>( bodyJson );
            model.ServerModel.mail_list = res.mail_list;
            model.UpdateMailList();
            return WebApiErrorCode.OK;
        }
	}

	/// <summary>
	/// メールボックス削除 API
	/// </summary>
	public class MailRemove : AppWebApi
	{
		public class Response
		{
			public int success_count;
			public WipMailModel[] mail_list;
		}

		public List<ulong> mailIds { get; private set; }

		/// <summary>
		/// Number of mails the server reports as removed, taken from success_count. It stays 0
		/// until a response has been processed.
		/// </summary>
		public int SuccessCount { get; private set; }

		public MailRemove(List<ulong> mailIds) : base(ApiId.MailRemove, false)
		{
			this.mailIds = mailIds;
		}

		public MailRemove(ulong mailId) : base(ApiId.MailRemove, false)
		{
			this.mailIds = new List<ulong>() { mailId };
		}

		public override void AddPostParam(ref JsonData param)
		{
			param["box_ids"] = AppWebApi.ToCsv(mailIds);
		}

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            Response response 	= JsonMapper.ToObject<Response>( bodyJson );
            SuccessCount 		= response.success_count;
				
			// メールボックス一覧更新
			var model = Machikoro.MachikoroClient.ViewModel;
			model.ServerModel.mail_list = response.mail_list;
			model.UpdateMailList();
            return WebApiErrorCode.OK;
        }
    }
}
