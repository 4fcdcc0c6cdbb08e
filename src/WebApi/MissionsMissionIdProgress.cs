/*
 * Sends progress for one mission. The given view model's Id fills the URL, and the view model
 * formats the progress string to post. The response replaces the server's mission list, and
 * SetupMissions rebuilds it with the new clear counts. An exception in any of these steps returns
 * JsonParseError.
 */
using LitJson;
using Machikoro;
using Machikoro.Model;

namespace WebApi
{
    /// <summary>
    /// ミッション進捗更新 API
    /// </summary>
    public class MissionsMissionIdProgress : AppWebApi
    {
        public class Response
        {
            public MissionClearCount mission_clear_count;
            public MissionStatusModel current_mission;
            public MissionStatusModel[] mission_list;
        }

        public MissionsMissionIdProgress( MissionViewModel mission ) : base(ApiId.MissionsMissionIdProgress, false)
        {
            Mission = mission;
        }

        /// <summary>
        /// Held by reference. Id and progress are read when the URL and parameters are built, not
        /// when the object is created.
        /// </summary>
        public MissionViewModel Mission { get; private set; }

        public override string ApiUrl
        {
            get
            {
                return string.Format(ApiUrlFormat, Mission.Id);
            }
        }

        public override void AddPostParam( ref JsonData param )
        {
            var viewModel = Machikoro.MachikoroClient.ViewModel;
            
            param[ "progress" ] = viewModel.GetMissionProgressString( Mission );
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
