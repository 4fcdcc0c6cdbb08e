/*
 * Client calls for the team board: listing, creating, renaming and deleting boards, and reading,
 * posting and deleting messages within one board. Board-level calls get the whole boards array
 * back and pass it to SetupTeamBbsList. Message-level calls get one TeamBbs-shaped board and pass
 * it to SetupTeamBbs. Ids fill ApiUrlFormat placeholders, and some calls also post them in the
 * body. None of these handlers catches exceptions. Create and post turn the banned-word
 * replacement flag into a Warning while still returning OK.
 */
using Machikoro.Model;
using LitJson;

namespace WebApi
{
    /// <summary>
    /// チーム掲示板一覧 API
    /// </summary>
    public class TeamBoardList : AppWebApi
    {
        public TeamBoardList() : base(ApiId.TeamBoardList, false) { }

        public class Response
        {
            public TeamBbsListItem[] boards;
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            Response response = JsonMapper.ToObject<Response>(bodyJson);
            Machikoro.MachikoroClient.ViewModel.SetupTeamBbsList(response.boards);
            return WebApiErrorCode.OK;
        }
    }

    /// <summary>
    /// Creates a board from a title and a comment, which is posted as message. The response carries
    /// the updated board list.
    /// </summary>
    public class TeamBoardCreate : AppWebApi
    {
        /// <summary>
        /// Both set once in the constructor and posted as the title and message fields.
        /// </summary>
        string BoardName;
        string BoardComment;
        
        public TeamBoardCreate(string name, string comment) : base( ApiId.TeamBoardCreate, false )
        {
            BoardName = name;
            BoardComment = comment;
        }

        public class Response
        {
            public TeamBbsListItem[] boards;
            public bool warning_banned_word_replaced;
        }

        public override void AddPostParam( ref JsonData param )
        {
            param[ "title" ] = BoardName;
            param[ "message" ] = BoardComment;
        }

        protected override WebApiErrorCode ProcResponseBody( string bodyJson )
        {
            Response response = JsonMapper.ToObject<Response>( bodyJson );
            Machikoro.MachikoroClient.ViewModel.SetupTeamBbsList( response.boards );
            // Warning is separate from the return value. The call still reports OK, while Warning
            // records that the server replaced banned words.
            if ( response.warning_banned_word_replaced ) Warning = WebApiErrorCode.WARNING_BANNED_WORD_REPLACED;
            return WebApiErrorCode.OK;
        }
    }


    /// <summary>
    /// チーム掲示板削除 API
    /// </summary>
    public class TeamBoardBoardIdDelete : AppWebApi
	{
        public TeamBoardBoardIdDelete( ulong bbsId ) : base( ApiId.TeamBoardBoardIdDelete, false )
        {
            BbsId = bbsId;
        }

        public class Response
        {
            public TeamBbsListItem[] boards;
        }

        /// <summary>
        /// Used twice: formatted into the URL and also posted as bbs_id.
        /// </summary>
        private ulong BbsId;

        public override string ApiUrl
        {
            get
            {
                return string.Format( ApiUrlFormat, BbsId );
            }
        }

        public override void AddPostParam(ref JsonData param)
        {
            param["bbs_id"] = BbsId;
        }

        protected override WebApiErrorCode ProcResponseBody( string bodyJson )
        {
            // The reply is the board list, not the deleted board, so SetupTeamBbsList refreshes
            // the list view.
            Response response = JsonMapper.ToObject<Response>( bodyJson );
            Machikoro.MachikoroClient.ViewModel.SetupTeamBbsList( response.boards );
            return WebApiErrorCode.OK;
        }
    }

    /// <summary>
    /// チーム掲示板編集 API
    /// </summary>
    public class TeamBoardIdEdit : AppWebApi
	{
        public TeamBoardIdEdit( ulong bbsId, string title ) : base( ApiId.TeamBoardBoardIdEdit, false )
		{
            BbsId = bbsId;
            Title = title;
		}

        public class Response
        {
            public TeamBbsListItem[] boards;
        }

        /// <summary>
        /// Only the title is editable here. The id goes into the URL and is not posted.
        /// </summary>
        private ulong BbsId;
        private string Title;

        public override string ApiUrl
        {
            get
            {
                return string.Format( ApiUrlFormat, BbsId );
            }
        }

        public override void AddPostParam( ref JsonData param )
		{
            param[ "title" ] = Title;
        }

        protected override WebApiErrorCode ProcResponseBody( string bodyJson )
        {
            Response response = JsonMapper.ToObject<Response>( bodyJson );
            Machikoro.MachikoroClient.ViewModel.SetupTeamBbsList( response.boards );
            return WebApiErrorCode.OK;
        }
    }

    /// <summary>
    /// チーム掲示板詳細 API
    /// </summary>
    public class TeamBoardBoardIdMessages : AppWebApi
    {
        public TeamBoardBoardIdMessages( ulong bbsId ) : base( ApiId.TeamBoardBoardIdMessages, false )
        {
            BbsId = bbsId;
        }

        /// <summary>
        /// Empty subclass, so the reply can be deserialized directly as a TeamBbs and given to
        /// SetupTeamBbs.
        /// </summary>
        public class Response : TeamBbs
        {
        }

        private ulong BbsId;

        public override string ApiUrl
        {
            get
            {
                return string.Format( ApiUrlFormat, BbsId );
            }
        }
        
        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            Response response = JsonMapper.ToObject< Response >(bodyJson);
            // The fetched board replaces the one the view model shows.
            Machikoro.MachikoroClient.ViewModel.SetupTeamBbs( response );
            return WebApiErrorCode.OK;
        }
    }

    /// <summary>
    /// チーム掲示板投稿 API
    /// </summary>
    public class TeamBoardBoardIdMessagesPost : AppWebApi
    {
        /// <summary>
        /// Holds the target board id and the message text. The board id fills the URL, and both are
        /// posted.
        /// </summary>
        public class SendParam
        {
            public ulong BbsId;
            public string message;
        }

        public TeamBoardBoardIdMessagesPost( SendParam param ) : base( ApiId.TeamBoardBoardIdMessagesPost, false )
        {
            sendParam = param;
        }

        public class Response : TeamBbs
        {
            public bool warning_banned_word_replaced;
        }

        /// <summary>
        /// Must be non-null, because ApiUrl and AddPostParam both dereference it.
        /// </summary>
        private SendParam sendParam;

        public override string ApiUrl
        {
            get
            {
                return string.Format( ApiUrlFormat, sendParam.BbsId );
            }
        }

        public override void AddPostParam( ref JsonData param )
        {
            param[ "bbs_id" ] = sendParam.BbsId;
            param[ "message" ] = sendParam.message;
        }

        protected override WebApiErrorCode ProcResponseBody( string bodyJson )
        {
            Response response = JsonMapper.ToObject< Response >( bodyJson );
            // The reply is the whole board, not just the new message, and SetupTeamBbs is given
            // all of it.
            Machikoro.MachikoroClient.ViewModel.SetupTeamBbs( response );
            if ( response.warning_banned_word_replaced ) Warning = WebApiErrorCode.WARNING_BANNED_WORD_REPLACED;
            return WebApiErrorCode.OK;
        }
    }

    /// <summary>
    /// チーム掲示板投稿削除 API
    /// </summary>
    public class TeamBoardBoardIdMessagesBoardMessageIdDelete : AppWebApi
    {
        public class Response : TeamBbs
        {
        }

        private ulong BbsId;
        private ulong MessageId;

        public TeamBoardBoardIdMessagesBoardMessageIdDelete( ulong bbsId, ulong messageId )
                                                                 : base( ApiId.TeamBoardBoardIdMessagesBoardMessageIdDelete, false )
        {
            BbsId = bbsId;
            MessageId = messageId;
        }

        public override string ApiUrl
        {
            get
            {
                // Two placeholders: {0} is the board id and {1} is the message id.
                return string.Format( ApiUrlFormat, BbsId, MessageId );
            }
        }

        public override void AddPostParam( ref JsonData param )
        {
            param[ "bbs_Id" ] = BbsId;
            param[ "message_id" ] = MessageId;
        }

        protected override WebApiErrorCode ProcResponseBody( string bodyJson )
        {
            Response response = JsonMapper.ToObject< Response >( bodyJson );
            // As with posting, the full board comes back and replaces the shown one.
            Machikoro.MachikoroClient.ViewModel.SetupTeamBbs( response );
            return WebApiErrorCode.OK;
        }
    }
}
