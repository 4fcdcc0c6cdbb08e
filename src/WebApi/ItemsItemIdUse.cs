/*
 * Uses one misc item, identified by id. The id goes into the request URL. From the reply,
 * UpdatePlayerModel takes the player status, matching entries in ServerModel.player_items get the
 * new quantity, and the item list is refreshed.
 */
using UnityEngine;
using UnityEngine.Profiling;
using System;
using LitJson;
using Machikoro;
using Machikoro.Model;
namespace WebApi
{
    public class ItemsItemIdUse : AppWebApi
    {
        public ItemsItemIdUse( int itemId ) :
            base( ApiId.ItemsItemIdUse, false )
        {
            ItemId = itemId;
        }
        public int ItemId { get; private set; }
        public override string ApiUrl
        {
            get
            {
                // ApiUrlFormat's {0} placeholder is filled with ItemId, so ItemId 7 puts 7 where
                // {0} stood.
                return String.Format( ApiUrlFormat, ItemId );
            }
        }
        /// <summary>
        /// レスポンスBODYを取り込む下準備
        /// </summary>
        /// <param name="bodyJson">BODY</param>
        /// <returns>実行結果</returns>
        protected override WebApiErrorCode ProcResponseBody( string bodyJson )
        {
            try
            {
                Response response = JsonMapper.ToObject<Response>( bodyJson );
                UpdatePlayerModel( response.player );
                var vm = MachikoroClient.ViewModel;
                foreach( var item in vm.ServerModel.player_items )
                {
                    // Every entry with the matching id is updated. An item missing from
                    // player_items is not added, and a null player_items throws into
                    // JsonParseError.
                    if( item.id == response.item.id )
                    {
                        item.quantity = response.item.quantity;
                    }
                }
                vm.UpdateMiscItemList();
            }
            catch( Exception )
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
            public Machikoro.Model.MiscItemModel item;
            public PlayerStatus player;
        }
    }
}
