/*
 * Sends progress for several missions at once. The view model turns the listed mission ids into
 * one progress JSON string. The response is handled like the single-mission update: it replaces
 * the mission list and runs SetupMissions again with the clear counts.
 */
using System.Collections.Generic;
using LitJson;
using Machikoro;
using Machikoro.Model;

namespace WebApi
{
    /// <summary>
    /// ミッション進捗更新 API
    /// </summary>
    public class MissionsProgressBulk : AppWebApi
    {
        public class Response
        {
            public MissionClearCount mission_clear_count;
            public MissionStatusModel[] mission_list;
        }

        public MissionsProgressBulk( List<int> missions ) : base(ApiId.MissionsProgressBulk, false)
        {
            Missions = missions;
        }

        /// <summary>
        /// Mission ids to report. The list is kept by reference, so changes made to it before
        /// sending are included.
        /// </summary>
        public List<int> Missions { get; private set; }

        public override void AddPostParam( ref JsonData param )
        {
            var viewModel = Machikoro.MachikoroClient.ViewModel;
            
            param[ "progress" ] = viewModel.GetMissionsProgressBulkJson( Missions );
        }

        protected override WebApiErrorCode ProcResponseBody(string bodyJson)
        {
            try
            {
                Response response   = JsonMapper.ToObject<Response>( bodyJson );
                var model = Machikoro.MachikoroClient.ViewModel.ServerModel;
                model.mission_list  = response.mission_list;
                var viewModel       = Machikoro.MachikoroClient.ViewModel;
                viewModel.SetupMissions( response.mission_clear_count );
            }
            catch (System.Exception)
            {
                return WebApiErrorCode.JsonParseError;
            }
            return WebApiErrorCode.OK;
        }
    }
}
