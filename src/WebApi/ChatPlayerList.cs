/*
 * Requests the players available for one-to-one chat and passes the parsed player_list to the chat
 * manager singleton. Parsing and the hand-off share one try block, so a failure in either returns
 * JsonParseError instead of OK.
 */
using UnityEngine;
using Machikoro.Model;
using LitJson;

namespace WebApi
{
    /// <summary>
    /// チャットプレイヤー一覧 API
    /// </summary>
    public class ChatPlayerList : AppWebApi
    {
        public ChatPlayerList() : base( ApiId.ChatPlayerList, false )
        {
        }

        public class Response
        {
            public PlayerDataModel[] player_list;
        }

        protected override WebApiErrorCode ProcResponseBody( string bodyJson )
        {
            try
            {
                Response response = JsonMapper.ToObject< Response >( bodyJson );
                Machikoro.ChatManager.Instance.UpdateOneToOneChatPlayerDatas( response.player_list );
            }
            catch (System.Exception)
            {
                return WebApiErrorCode.JsonParseError;
            }
            return WebApiErrorCode.OK;
        }
    }
}
