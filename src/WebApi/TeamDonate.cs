/*
 * Donates team points. The amount is posted as team_point. The response goes through TeamApiBase
 * handling first, then updates player data and refreshes player status.
 */
using UnityEngine;
using Machikoro;
using Machikoro.Model;
using LitJson;

namespace WebApi
{
    /// <summary>
    /// チーム寄付 API
    /// </summary>
    public class TeamDonate : TeamApiBase
    {
        int Point;

        public TeamDonate(int point ) : base(ApiId.TeamDonate)
		{
            Point = point;
        }

		public override void AddPostParam( ref JsonData param )
		{
            param[ "team_point" ] = Point;
        }

        protected override WebApiErrorCode ProcResponseBody( string bodyJson )
        {
            // The base result is not used, so this method returns OK whatever the base reports.
            base.ProcResponseBody( bodyJson );
            AppWebApi.UpdatePlayerModel( bodyJson, false );
            Machikoro.MachikoroClient.Instance.RefreshPlayerStatus();
            return WebApiErrorCode.OK;
        }
    }
}
