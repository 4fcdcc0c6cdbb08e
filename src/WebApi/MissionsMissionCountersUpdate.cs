/*
 * Sends a counters string built by the view model and applies the counters in the reply. The reply
 * goes through the same mapping and StatsSetup path as MissionsMissionCounters, so both calls
 * leave the view model's stats in the same shape.
 */
using System;
using UnityEngine;
using LitJson;
using Machikoro;
using Machikoro.Model;
namespace WebApi
{
    /// <summary>
    ///ミッションのカウンターの更新
    /// </summary>
    public class MissionsMissionCountersUpdate : AppWebApi
    {
        /// <summary>
        ///コンストラクタ
        /// </summary>
        public MissionsMissionCountersUpdate() :
            base( ApiId.MissionsMissionCountersUpdate, false )
        {
        }
        /// <summary>
        /// アクセス時に送信する追加のパラメータ編集する
        /// </summary>
        /// <param name="param">params</param>
        public override void AddPostParam( ref JsonData param)
        {
            var vm = MachikoroClient.ViewModel;
            // The string is built when parameters are added, not at construction. Counters that
            // change after the object is created are still included.
            param["counters"] = vm.GetMissionStatsUpdatedString();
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
                MissionStatsModel response = JsonMapper.ToObject<MissionStatsModel>( bodyJson );
                var vm = MachikoroClient.ViewModel;
                // StatsSetup receives the server's counters, so after this call the view model
                // holds what the server returned rather than what was sent.
                vm.StatsSetup( response );
            }
            catch( Exception )
            {
                return WebApiErrorCode.JsonParseError;
            }
            return WebApiErrorCode.OK;
        }
    }
}
