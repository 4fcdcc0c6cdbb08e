/*
 * Reads mission counters. The reply is mapped onto MissionStatsModel and handed as is to the view
 * model's StatsSetup.
 */
using System;
using LitJson;
using Machikoro;
using Machikoro.Model;
namespace WebApi
{
    /// <summary>
    ///ミッションのカウンター
    /// </summary>
    public class MissionsMissionCounters : AppWebApi
    {
        /// <summary>
        ///コンストラクタ
        /// </summary>
        public MissionsMissionCounters() :
            base( ApiId.MissionsMissionCounters, false )
        {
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
                // A failure inside StatsSetup is caught together with mapping errors, and both are
                // returned as JsonParseError.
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
