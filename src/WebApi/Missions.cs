/*
 * Fetches the mission list. ParseResponse reads the whole response text with Unity's JsonUtility
 * and checks it with JsonMapper.Verify. ProcResponse then stores the list and calls SetupMissions
 * with the clear counts.
 */
using Machikoro.Model;

namespace WebApi
{
    /// <summary>
    /// mission 一覧 API
    /// </summary>
    public class Missions : AppWebApi
    {
        public Missions() : base( ApiId.Missions, true )
        {
        }

        protected override WebApiResponseBase ParseResponse(string wwwText)
        {
            // Stays null if FromJson throws. If only Verify throws, the already parsed object is
            // still returned, because the catch discards the exception.
            Response response = null;
            try
            {
                response = UnityEngine.JsonUtility.FromJson< Response >( wwwText );
                JsonMapper.Verify< Response >( wwwText, response );
            }
            catch (System.Exception)
            {
            }

            return response;
        }

        protected override WebApiErrorCode ProcResponse( WebApiResponseBase responseBase )
        {
            try
            {
                // A null or non-Response base makes this cast null. The next dereference then
                // throws into the catch, which gives JsonParamError rather than JsonParseError.
                Response response         = responseBase as Response;
                var model = Machikoro.MachikoroClient.ViewModel.ServerModel;
                model.mission_list        = response.body.mission_list;
                var viewModel             = Machikoro.MachikoroClient.ViewModel;
                viewModel.SetupMissions( response.body.mission_clear_count );
            }
            catch (System.Exception)
            {
                return WebApiErrorCode.JsonParamError;
            }
            return WebApiErrorCode.OK;
        }

        /// <summary>
        /// Serializable so JsonUtility can fill it; field names must match the JSON keys.
        /// </summary>
        [System.Serializable]
        public class ResponseBody
        {
            public MissionClearCount mission_clear_count;
            public MissionStatusModel[] mission_list;
        }

        [System.Serializable]
        public class Response : WebApiResponseBase
        {
            public ResponseBody body;
        }
    }
}
