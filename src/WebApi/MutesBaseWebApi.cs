/*
 * Mute list calls that share one reply handler. MutesBaseWebApi stores a player id. For every
 * reply, it replaces ServerModel.friends_mute with the returned players and refreshes the mute
 * list and then the mute state. Mutes and MutesRemoveAll pass 0 as the id and never use it.
 * MutesPlayerIdAdd and MutesPlayerIdRemove put the id into the request URL.
 */
using System;
using LitJson;
using Machikoro.Model;
using Machikoro;

namespace WebApi
{
    //------------------------------------
    // 基底クラス
    //------------------------------------
    public class MutesBaseWebApi : AppWebApi
    {
        public MutesBaseWebApi(ApiId apiId, ulong playerId) :
            base(apiId, false)
        {
            PlayerId = playerId;
        }
        /// <summary>
        /// PlayerId is read only by the subclasses that format it into ApiUrl.
        /// </summary>
        public UInt64 PlayerId { get; private set; }

        /// <summary>
        /// レスポンスBODYの処理
        /// </summary>
        /// <param name="bodyJson">BODY</param>
        /// <returns>実行結果</returns>
        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            try
            {
                Response response = JsonMapper.ToObject<Response>(bodyJson);
                var vm = MachikoroClient.ViewModel;
                // friends_mute is replaced outright, so afterwards the view model holds only the
                // players this reply listed.
                vm.ServerModel.friends_mute = response.players;
                vm.UpdateMuteList();
                // The mute list is refreshed before the mute state, and both refreshes run after
                // friends_mute has been replaced.
                vm.UpdateMuteState();
            }
            catch (Exception)
            {
                return WebApiErrorCode.JsonParseError;
            }
            return WebApiErrorCode.OK;
        }

        /// <summary>
        /// レスポンス
        /// </summary>
        public class Response
        {
            public PlayerDataModel[] players;
        }
    };
    public class Mutes : MutesBaseWebApi
    {
        /// <summary>
        /// The 0 id is never put into this call's URL.
        /// </summary>
        public Mutes():
            base(ApiId.Mutes, 0)
        {

        }
    }
    public class MutesPlayerIdAdd : MutesBaseWebApi
    {
        public MutesPlayerIdAdd(UInt64 playerId) :
            base(ApiId.MutesPlayerIdAdd, playerId)
        {

        }
        public override string ApiUrl
        {
            get
            {
                // The format's {0} becomes the player id; PlayerId 12345 gives 12345 in the URL.
                return String.Format(ApiUrlFormat, this.PlayerId);
            }
        }
    };
    public class MutesPlayerIdRemove : MutesBaseWebApi
    {
        public MutesPlayerIdRemove(UInt64 playerId) :
            base(ApiId.MutesPlayerIdRemove, playerId)
        {
        }
        public override string ApiUrl
        {
            get
            {
                // The URL is built the same way as in MutesPlayerIdAdd; only the ApiId and so the
                // format differ.
                return String.Format(ApiUrlFormat, this.PlayerId);
            }
        }
    };
    public class MutesRemoveAll : MutesBaseWebApi
    {
        /// <summary>
        /// As with Mutes, the 0 id is stored but never used.
        /// </summary>
        public MutesRemoveAll() :
            base(ApiId.MutesRemoveAll, 0)
        {
        }
    };
}
