/*
 * Updates team settings from a Param bundle. Team id and recruiting flag are always posted. Name,
 * comment and style are posted only when set, so omitted fields are left out of the request. The
 * response is checked for a banned-word warning and then handed to TeamApiBase.
 */
using Machikoro.Model;
using LitJson;

namespace WebApi
{
    /// <summary>
    /// チーム更新 API
    /// </summary>
    public class TeamEdit : TeamApiBase
    {
        public class Param
        {
            public ulong TeamId;
            public string Name;
            public string Comment;
            public bool IsRecruting;
            /// <summary>
            /// none means no style change; any other value is sent by its enum name.
            /// </summary>
            public Machikoro.TeamStyle Style = Machikoro.TeamStyle.none;
        }

        public Param param;

        public TeamEdit( Param param )
            : base( ApiId.TeamEdit )
        {
            this.param = param;
        }

        public override void AddPostParam( ref JsonData postParam )
        {
            postParam[ "team_id" ]       = param.TeamId;
            // Null and empty strings are both skipped, so this call cannot set an empty name or
            // comment.
            if ( !string.IsNullOrEmpty( param.Name ) ) postParam[ "name" ]      = param.Name;
            if ( !string.IsNullOrEmpty( param.Comment ) ) postParam[ "comment" ] = param.Comment;
            postParam[ "wanted_flg" ]    = param.IsRecruting;
            if ( param.Style != Machikoro.TeamStyle.none ) postParam[ "style" ]      = param.Style.ToString();
        }

        public class Response
        {
            public bool warning_banned_word_replaced;
        }

        protected override WebApiErrorCode ProcResponseBody( string bodyJson )
        {
            // チーム情報更新
            Response response = JsonMapper.ToObject<Response>( bodyJson );
            if ( response.warning_banned_word_replaced ) Warning = WebApiErrorCode.WARNING_BANNED_WORD_REPLACED;
            base.ProcResponseBody( bodyJson );
            return WebApiErrorCode.OK;
        }
    }
}
