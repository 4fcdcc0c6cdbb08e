/*
 * Two view models over team data. TeamBbsViewModel reads and writes the team board and board list
 * held on the shared server model. Its index accessors return 0 or null for an index outside the
 * list, and they treat a null list as empty. TeamFlagsViewModel turns the three emblem flag arrays
 * of a TeamFlagsModel into id lists through TeamFlagTypeUtils.FlagIdToId.
 */
using System.Collections.Generic;

using Machikoro.Model;


namespace Machikoro
{
    public class TeamBbsViewModel
    {
        public TeamBbsViewModel()
        {
        }

        /// <summary>
        /// Reads from and writes to MachikoroClient.ViewModel.ServerModel, so all instances see the
        /// same board data.
        /// </summary>
        public TeamBbs Item
        {
            get { return MachikoroClient.ViewModel.ServerModel.team_bbs; }
        }

        public void SetupTeamBbs( TeamBbs bbs )
        {
            MachikoroClient.ViewModel.ServerModel.team_bbs = bbs;
        }

        public TeamBbsListItem[] List
        {
            get { return MachikoroClient.ViewModel.ServerModel.team_bbs_list; }
        }

        public void SetupTeamBbsList( TeamBbsListItem[] bbsList )
        {
            MachikoroClient.ViewModel.ServerModel.team_bbs_list = bbsList;
        }

        /// <summary>
        /// Treats a null list as empty, so the index checks below reject every index.
        /// </summary>
        public int BbsNum
        {
            get
            {
                if ( List != null )
                {
                    return List.Length;
                }
                return 0;
            }
        }

        /// <summary>
        /// An index outside 0 to BbsNum-1 returns 0. For example, index 3 on a three-item list
        /// returns 0.
        /// </summary>
        public ulong Id( int index )
        {
            if ( index >= 0 && index < BbsNum )
            {
                return List[index].id;
            }
            return 0;
        }

        public string Name(int index)
        {
            if (index >= 0 && index < BbsNum)
            {
                return List[index].title;
            }
            return null;
        }

        public int MessageNum(int index)
        {
            if (index >= 0 && index < BbsNum)
            {
                return List[index].counts;
            }
            return 0;
        }

        /// <summary>
        /// Returns 0 when the index is out of range or updated_at is null. Otherwise it converts
        /// the ISO time text to Unix time.
        /// </summary>
        public long LastUpdate(int index)
        {
            if (index >= 0 && index < BbsNum)
            {
                if (List[index].updated_at != null)
                {
                    return MachikoroClient.IsoTimeToUnixTime(List[index].updated_at);
                }
            }
            return 0;
        }
    }

    public class TeamFlagsViewModel
    {
        /// <summary>
        /// Starts from an empty TeamFlagsModel, so the three lists are built from it, not left
        /// null.
        /// </summary>
        public TeamFlagsViewModel()
        {
            UpdateTeamFlags( null );
        }

        public TeamFlagsViewModel( TeamFlagsModel model )
        {
            UpdateTeamFlags( model );
        }

        public List<int> AvailableTeamEmblemIcons { get; private set; }
        public List<int> AvailableTeamEmblemBgs { get; private set; }
        public List<int> AvailableTeamEmblemFrames { get; private set; }

        /// <summary>
        /// A null model is replaced by an empty one, so a caller can pass null to rebuild the three
        /// lists from an empty model.
        /// </summary>
        public void UpdateTeamFlags( TeamFlagsModel model )
        {
            if ( model == null )
            {
                model = new TeamFlagsModel();
            }

            AvailableTeamEmblemIcons = ToList( TeamFlagType.TeamEmblemIcon, model.team_emblem_1 );
            AvailableTeamEmblemBgs = ToList( TeamFlagType.TeamEmblemBg, model.team_emblem_2 );
            AvailableTeamEmblemFrames = ToList( TeamFlagType.TeamEmblemFrame, model.team_emblem_3 );
        }

        /// <summary>
        /// Maps each raw flag id through FlagIdToId for its emblem type. A null array yields an
        /// empty list.
        /// </summary>
        private List<int> ToList( TeamFlagType flagType, int[] list )
        {
            if ( list != null )
            {
                return System.Linq.Enumerable.ToList( System.Linq.Enumerable.Select( list, it => TeamFlagTypeUtils.FlagIdToId( flagType, it ) ) );
            }
            return new List<int>();
        }
    }
}

/* EOF */
