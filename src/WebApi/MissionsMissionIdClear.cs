/*
 * Reports a mission as cleared. The mission id fills the URL, and a hash built from the player id
 * and mission id is posted as check_hash. Before sending, the last battle result is cleared. The
 * response replaces the mission list, removes that mission's view model, and appends a
 * MissionResult with the cleared mission's rewards and unlocked mission ids to the server model.
 */
using System;
using Machikoro;
using Machikoro.Model;
using LitJson;

namespace WebApi
{
    /// <summary>
    /// ミッションクリア API
    /// </summary>
    public class MissionsMissionIdClear : AppWebApi
    {
        public class Response
        {
            public MissionClearCount mission_clear_count;
            public MissionStatusModel current_mission;
            public MissionStatusModel[] mission_list;
            public int[] unlocked_mission_ids;
        }

        public MissionsMissionIdClear( int missionId )
                                       : base( ApiId.MissionsMissionIdClear, false )
        {
            MissionId = missionId;
        }

        public int MissionId { get; private set; }

        public override string ApiUrl
        {
            get
            {
                // Fills the {0} placeholder of ApiUrlFormat with MissionId.
                return string.Format( ApiUrlFormat, MissionId );
            }
        }

        public override void AddPostParam( ref JsonData param )
        {
            var playerId      = Machikoro.MachikoroClient.ViewModel.PlayerInfo.PlayerId;
            // The hash is computed from the current player id when the post parameters are built,
            // not at construction.
            var clientMissionHash = Machikoro.MachikoroClient.GetMissionHash( playerId, MissionId );
            param[ "check_hash" ] = clientMissionHash;
        }

        public override void PreConnectionProcess()
        {
            // 最後のバトル結果はクリアしておく
            var model = Machikoro.MachikoroClient.ViewModel.ServerModel;
            model.last_battle_result  = null;
        }
        
        protected override WebApiErrorCode ProcResponseBody( string bodyJson )
        {
            try
            {
                var response          = JsonMapper.ToObject<Response>( bodyJson );
                var model = Machikoro.MachikoroClient.ViewModel.ServerModel;
                model.mission_list    = response.mission_list;
                Machikoro.MachikoroClient.ViewModel.RemoveMissionViewModel( MissionId );
                // While earlier cleared missions are still listed, SetupMissions is skipped, so
                // the clear counts in this response are not applied on that path.
                if ( Machikoro.MachikoroClient.ViewModel.ClearedMissions.Count > 0 )
                {
                    // クリアしたミッションが１つでもある場合は、詳細画面に遷移するので
                    // リストを全クリアしておきます
                    Machikoro.MachikoroClient.ViewModel.ClearedMissions.Clear();
                    Machikoro.MachikoroClient.ViewModel.UpdatedMissions.Clear();
                    Machikoro.MachikoroClient.ViewModel.LockedMissions.Clear();
                }
                else
                {
                    var viewModel = Machikoro.MachikoroClient.ViewModel;
                    viewModel.SetupMissions( response.mission_clear_count );
                }
                // Reads current_mission.rewards. An exception here returns JsonParseError even
                // though mission_list has already been replaced above.
                var result = new MissionResult()
                             {
                                 mission_id           = MissionId,
                                 rewards              = response.current_mission.rewards,
                                 unlocked_mission_ids = response.unlocked_mission_ids
                             };
                // Results accumulate in mission_results; this class only adds to that list.
                model.mission_results.Add( result );
            }
            catch (System.Exception)
            {
                return WebApiErrorCode.JsonParseError;
            }
            return WebApiErrorCode.OK;
        }
    }
}
