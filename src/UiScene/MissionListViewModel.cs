using System.Collections.Generic;
using UI;
using Machikoro;

namespace UiScene
{
    /// <summary>
    /// ミッション一覧。The player's missions sorted into the three tabs, as the mission info
    /// screen files them: daily first, then those with a time limit, the rest under Main. Only
    /// missions in their period are listed.
    /// </summary>
    public class MissionListViewModel : UiSceneViewModel
    {
        /// <summary>
        /// 表示中のタブ
        /// </summary>
        public MissionTabType CurrentTabType { get; private set; }

        private readonly Dictionary<MissionTabType, List<MissionListData>> lists = new Dictionary<MissionTabType, List<MissionListData>>();

        /// <summary>
        /// Opens on the Main tab with the lists built from the current missions.
        /// </summary>
        public void Setup()
        {
            CurrentTabType = MissionTabType.Main;
            RefreshMissionList();
        }

        public void SetTabType(MissionTabType tabType)
        {
            CurrentTabType = tabType;
        }

        /// <summary>
        /// Rebuilds the lists from MachikoroClient's missions, after a mission was read or
        /// cleared.
        /// </summary>
        public void RefreshMissionList()
        {
            lists.Clear();
            lists[MissionTabType.Main] = new List<MissionListData>();
            lists[MissionTabType.Daily] = new List<MissionListData>();
            lists[MissionTabType.HasLimite] = new List<MissionListData>();

            List<MissionViewModel> missions = MachikoroClient.ViewModel.Missions;
            if (missions == null)
            {
                return;
            }
            for (int i = 0; i < missions.Count; ++i)
            {
                MissionViewModel mission = missions[i];
                if (mission == null || !mission.IsActive)
                {
                    continue;
                }
                // The info screen's setup turns a mission into its list row and tab.
                var info = new MissinMenuInfoViewModel();
                info.Setup(mission);
                List<MissionListData> list = lists[info.MissionTabType];
                info.MissionData.uniqueId = list.Count;
                list.Add(info.MissionData);
            }
        }

        public List<MissionListData> GetList(MissionTabType tabType)
        {
            List<MissionListData> list;
            return lists.TryGetValue(tabType, out list) ? list : null;
        }

        /// <summary>
        /// Rows of the tab that want attention: unread or cleared with the reward not yet taken.
        /// </summary>
        public int GetBadgeCount(MissionTabType tabType)
        {
            List<MissionListData> list = GetList(tabType);
            if (list == null)
            {
                return 0;
            }
            int count = 0;
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i].state != MissionListState.None)
                {
                    count++;
                }
            }
            return count;
        }
    }
}
