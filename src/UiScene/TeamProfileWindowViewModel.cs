/*
 * Prepares data for a team profile popup. Setup keeps the team, a copy of its members sorted by
 * the TeamMember_Point sort set, and the emblem's icon, background and frame ids.
 */
using System.Collections.Generic;

using Machikoro;

namespace UiScene
{
    /// <summary>プロフィールポップアップのModel.</summary>
    public class TeamProfileWindowViewModel : UiSceneViewModel
    {
        public TeamViewModel Team { get; internal set; }
        public List<PlayerListItemViewModel> MemberList { get; internal set; }

        /// <summary>エンブレム背景と重ねて表示用.</summary>
        public int EmblemIconId { get; private set; }
        public int EmblemBgId { get; private set; }
        public int EmblemFrameId { get; private set; }

        public bool HasNewEmblem { get; private set; }

        public void Setup(TeamViewModel teamViewModel)
        {
            this.Team = teamViewModel;

            // Copied so that the sort leaves Team.Members in its original order.
            var dataList = new List<PlayerListItemViewModel>(this.Team.Members);
            Utils.BubbleSort(ref dataList, PlayerListItemViewModel.GetComparisons(ESortSet.TeamMember_Point));
            this.MemberList = dataList;

            this.EmblemIconId = this.Team.Emblem.IconId;
            this.EmblemBgId = this.Team.Emblem.BgId;
            this.EmblemFrameId = this.Team.Emblem.FrameId;
        }
    }
}
