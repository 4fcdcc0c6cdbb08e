/*
 * Loads the player's misc items for a set of item types. The types are sent as one comma-separated
 * string. That string comes either from every MiscItemType value, through a lazily built static
 * cache, or from an array the caller passes in. The reply's items replace
 * ServerModel.player_items, and the view model's item list is then refreshed.
 */
using UnityEngine;
using UnityEngine.Profiling;
using System;
using LitJson;
using Machikoro;
using Machikoro.Model;
namespace WebApi
{
    //-----------------------------------------------------
    /// <summary>
    /// アイテム一覧情報
    /// </summary>
    //-----------------------------------------------------
    public class Items : AppWebApi
    {
        /// <summary>
        /// アイテム一覧情報
        /// </summary>
        public Items() :
            base( ApiId.Items, false )
        {
            Types = MiscItemTypeUtils.GetValues();
            // The cached string is used instead of building the CSV again. Types and TypesString
            // still describe the same full set.
            TypesString = AllTypesString;
        }
        /// <summary>
        /// アイテム一覧情報
        /// </summary>
        public Items( MiscItemType[] types ) :
            base( ApiId.Items, false )
        {
            Types = types;
            // A null or empty array gives an empty string, so types is then sent empty.
            TypesString = ToCsv( Types );
        }
        /// <see cref="AllTypesString"/>
        private static string allTypesString = null;
        /// <value>全てのTYPE</value>
        public static string AllTypesString
        {
            get
            {
                // The CSV for all types is built on first access and reused by every later Items
                // instance.
                if( allTypesString == null )
                {
                    MiscItemType[] types = MiscItemTypeUtils.GetValues();
                    allTypesString = ToCsv( types );
                }
                return allTypesString;
            }
        }
        /// <value>types</value>
        public MiscItemType[] Types { get; private set; }
        /// <value>typesの文字列</value>
        public string TypesString { get; private set; }
        /// <summary>
        /// アクセス時に送信する追加のパラメータ編集する
        /// </summary>
        /// <param name="param">params</param>
        public override void AddPostParam( ref JsonData param )
        {
            param["types"] = TypesString;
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
                Response response = JsonMapper.ToObject<Response>( bodyJson );
                var vm = MachikoroClient.ViewModel;
                // player_items is replaced by the reply's array, not merged with earlier items.
                vm.ServerModel.player_items = response.items;
                vm.UpdateMiscItemList();
            }
            catch( Exception )
            {
                return WebApiErrorCode.JsonParseError;
            }
            return WebApiErrorCode.OK;
        }
        //---------------------------------------------------
        /// <summary>
        ///メソッド名:ToCsv
        /// 機能概要:Csv生成
        /// </summary>
        /// <param name="list">list</param>
        /// <returns>Csv</returns>
        //---------------------------------------------------
        protected static string ToCsv( MiscItemType[] list )
        {
            var sb = new System.Text.StringBuilder();
            if( list != null )
            {
                for( int i = 0 ; i < list.Length ; ++i )
                {
                    // A comma goes before every element except the first. A three-element array
                    // therefore yields three values, two commas and no trailing comma.
                    if( i > 0 )
                    {
                        sb.Append( "," );
                    }
                    sb.Append( Utils.ToString( list[i] ) );
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// レスポンス
        /// </summary>
        public class Response
        {
            public MiscItemModel[] items;
        }
    }
}
