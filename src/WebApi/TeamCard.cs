/*
 * Team card building in two steps. TeamCardCreate puts the card id into the URL. TeamCardBuildUp
 * does the same and also posts the team points to spend. Both leave response handling to
 * TeamApiBase.
 */
using UnityEngine;
using Machikoro;
using Machikoro.Model;
using LitJson;

namespace WebApi
{
    /// <summary>
    /// チームカード建設のステップ1 API
    /// </summary>
    public class TeamCardCreate : TeamApiBase
    {
        /// <summary>
        /// Card id for the URL placeholder; it is not posted in the body.
        /// </summary>
        int CardID;

        public TeamCardCreate( int card ) : base( ApiId.TeamCardCreate )
        {
            CardID = card;
        }

        public override string ApiUrl
        {
            get
            {
                return string.Format( ApiUrlFormat, CardID );
            }
        }

        private class Response
        {
            public TeamCardStatusModel team_card;
        }
    }

    /// <summary>
    /// チームカード建設のステップ2 API
    /// </summary>
    public class TeamCardBuildUp : TeamApiBase
    {
        int CardID;
        /// <summary>
        /// Sent only in the body as team_point, never in the URL.
        /// </summary>
        int TeamPoint;

        public TeamCardBuildUp( int card, int teamPoint ) : base( ApiId.TeamCardBuildUp )
        {
            CardID = card;
            TeamPoint = teamPoint;
        }

        public override void AddPostParam( ref JsonData param )
        {
            param[ "team_point" ] = TeamPoint;
        }

        public override string ApiUrl
        {
            get
            {
                return string.Format( ApiUrlFormat, CardID );
            }
        }

        private class Response
        {
            public TeamCardStatusModel team_card;
        }
    }
}
