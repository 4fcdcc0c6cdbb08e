/*
 * Two server calls used for account linking. AimingLinkSave sends a link auth token and then tells
 * LinkManager that linking is done. AimingLinkRestore sends the token along with a device id, a
 * platform name and OS detail, all taken when the object is built. It maps the reply onto a
 * Response that holds the returned ids. Both classes plug into AppWebApi the same way:
 * AddPostParam fills the request fields, and ProcResponseBody turns the reply into a result code.
 */
using System;
using LitJson;
using Machikoro;
namespace WebApi
{
    /// <summary>
    /// アカウント紐づけのセーブAPI
    /// </summary>
    public class AimingLinkSave : AppWebApi
    {
		/// <summary>
		/// アカウント紐づけのセーブAPI
		/// </summary>
        /// <param name="linkAuthToken">認証で得られたTokenデータ</param>
        public AimingLinkSave( string linkAuthToken ) :
            base( ApiId.AimingLinkSave, false )
		{
            // The token is stored as given, with no null or empty check, and AddPostParam sends
            // whatever was passed as link_auth_token.
            this.linkAuthToken = linkAuthToken;
		}
        public string linkAuthToken { get; private set; }
        /// <summary>
        /// アクセス時に送信する追加のパラメータ編集する
        /// </summary>
        /// <param name="param">params</param>
        public override void AddPostParam( ref JsonData param )
        {
            param["link_auth_token"] = linkAuthToken;
        }
        /// <summary>
        /// レスポンスBODYの処理
        /// </summary>
        /// <param name="bodyJson">BODY</param>
        /// <returns>実行結果</returns>
        protected override WebApiErrorCode ProcResponseBody( string bodyJson )
        {
            // The body is never read. Any reply that reaches this method counts as a successful
            // link, so LinkManager.OnLinked runs and OK is returned.
            LinkManager.OnLinked();
            return WebApiErrorCode.OK;
        }
    }
    public class AimingLinkRestore : AppWebApi
    {
        public AimingLinkRestore( string linkAuthToken):
            base( ApiId.AimingLinkRestore, false )
        {
            this.LinkAuthToken = linkAuthToken;
            // GenerateUdid runs once per instance, at construction. AddPostParam reads the stored
            // DId and does not generate a new one.
            this.DId = MachikoroClient.GenerateUdid();
            this.Platform = MachikoroClient.PlatformName;
            this.OSDetail = MachikoroClient.OSDetail;
        }
        /// <summary>
        /// BODYにセーブデータがあった場合はセーブデータを正とするAPIの場合は true そうでない場合は false
        /// </summary>
        public override bool IsResolverApi
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// レスポンス
        /// </summary>
        public Response response { get; private set; }
        /// <summary>
        ///認証トークン
        /// </summary>
        public string LinkAuthToken { get; private set; }
        /// <summary>
        ///アプリケーション内部で管理される定数／d_id
        /// </summary>
        public string DId { get; private set; }
        /// <summary>
        ///アプリケーション内部で管理される定数／プラットフォーム
        /// </summary>
        public string Platform { get; private set; }
        /// <summary>
        ///アプリケーション内部で管理される定数／機種情報
        /// </summary>
        public string OSDetail { get; private set; }
        /// <summary>
        /// アクセス時に送信する追加のパラメータ編集する
        /// </summary>
        /// <param name="param">params</param>
        public override void AddPostParam( ref JsonData param )
        {
            param["d_id"] = DId;
            param["link_auth_token"] = LinkAuthToken;
            param["platform"] = Platform;
            param["os_detail"] = OSDetail;
        }
        /// <summary>
        /// レスポンスBODYの処理
        /// </summary>
        /// <param name="bodyJson">BODY</param>
        /// <returns>実行結果</returns>
        protected override WebApiErrorCode ProcResponseBody( string bodyJson )
        {
            try
            {
                // If LitJson cannot map the body onto Response, it throws and the method returns
                // JsonParseError. The assignment never happens, so response keeps its earlier
                // value.
                response = JsonMapper.ToObject<Response>( bodyJson );
            }
            catch( Exception )
            {
                return WebApiErrorCode.JsonParseError;
            }
            // A null mapping result is reported as JsonParamError, which keeps it apart from a
            // parse failure.
            if( response == null )
            {
                return WebApiErrorCode.JsonParamError;
            }
            return WebApiErrorCode.OK;
        }
        /// <summary>
        /// レスポンス
        /// </summary>
        public class Response
        {
            public string d_id;
            public string s_id;
        }
    }
}
