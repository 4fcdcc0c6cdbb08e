/*
 * Calls that load player flags and team flags, plus one that sets a team emblem. Flags maps its
 * reply onto a fresh MachikoroModel that holds only having_flags and passes it to
 * UpdatePlayerModel. TeamTeamFlagsList writes the team flags straight into the view model's server
 * model and then refreshes them. TeamEmblemSet converts three emblem ids into team flag ids for
 * its request.
 */
using System;
using LitJson;
using Machikoro;
using Machikoro.Model;
namespace WebApi
{
    public class Flags : AppWebApi
    {
        public Flags() :
            base( ApiId.Flags, false )
        {
        }
        /// <summary>
        /// レスポンスのBODYを取り込む
        /// </summary>
        /// <param name="bodyJson">BODYのJson文字列</param>
        /// <returns>実行結果</returns>
        protected override WebApiErrorCode ProcResponseBody( string bodyJson )
        {
            Response response = null;
            try
            {
                response = JsonMapper.ToObject<Response>( bodyJson );
                // A new model carrying only having_flags is handed over, so flags are the only
                // data this reply supplies to UpdatePlayerModel.
                Machikoro.Model.MachikoroModel model = new Machikoro.Model.MachikoroModel();
                model.having_flags = response.flags;
                UpdatePlayerModel( model, false );
            }
            catch( Exception )
            {
                // Any exception is reported as JsonParseError, whether it comes from mapping, from
                // a null response or from inside UpdatePlayerModel.
                return WebApiErrorCode.JsonParseError;
            }
            return WebApiErrorCode.OK;
        }
        /// <summary>
        /// レスポンス
        /// </summary>
        //{"flags": [23, 42, 43, 57, 166, 250, 251, 300, 301, 304, 306, 307, 309, 310, 315, 316, 318, 319, 320, 321]}
        public class Response
        {
            public PlayerFlagsModel flags;
        }
    }
    public class TeamTeamFlagsList : AppWebApi
    {
        public TeamTeamFlagsList() :
            base( ApiId.TeamTeamFlagsList, false )
        {
        }
        /// <summary>
        /// レスポンスのBODYを取り込む
        /// </summary>
        /// <param name="bodyJson">BODYのJson文字列</param>
        /// <returns>実行結果</returns>
        protected override WebApiErrorCode ProcResponseBody( string bodyJson )
        {
            Response response = null;
            try
            {
                response = JsonMapper.ToObject<Response>( bodyJson );
                var vm = MachikoroClient.ViewModel;
                // team_flags is replaced outright, and UpdateTeamFlags is called only after the
                // replacement.
                vm.ServerModel.team_flags = response.flags;
                vm.UpdateTeamFlags();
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
            public TeamFlagsModel flags;
        }
    }
    public class TeamEmblemSet : TeamApiBase
    {
        public TeamEmblemSet( int emblem1, int emblem2, int emblem3 ):
            base (  ApiId.TeamEmblemSet )
        {
            Emblem1 = emblem1;
            Emblem2 = emblem2;
            Emblem3 = emblem3;
        }
        public int Emblem1 { get; private set; }
        public int Emblem2 { get; private set; }
        public int Emblem3 { get; private set; }
        public override void AddPostParam( ref JsonData param )
        {
            // Each emblem slot uses its own TeamFlagType, so one id number maps to different flag
            // ids for icon, background and frame. The long cast selects JsonData's long
            // conversion.
            param["emblem_1"] = (long)TeamFlagTypeUtils.IdToFlagId( TeamFlagType.TeamEmblemIcon, Emblem1 );
            param["emblem_2"] = (long)TeamFlagTypeUtils.IdToFlagId( TeamFlagType.TeamEmblemBg, Emblem2 );
            param["emblem_3"] = (long)TeamFlagTypeUtils.IdToFlagId( TeamFlagType.TeamEmblemFrame, Emblem3 );
        }
    }
} //namespace WebApi
