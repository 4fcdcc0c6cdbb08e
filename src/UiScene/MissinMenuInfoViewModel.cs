/*
 * Holds what the mission info view needs: the mission data, the tab type, whether the shortcut is
 * enabled, and flags the view sets when it finishes or fails. A caller fills it through one of the
 * Setup overloads and may then start a mission-clear request with AttachMissionClearApiTask; the
 * view polls that task in FadeIn. Setup clears the task reference, so the task has to be attached
 * after Setup.
 */
using UI;
using WebApi;
using Machikoro;

namespace UiScene
{
    /// <summary>
    /// ミッション情報ビュー用ViewModel
    /// </summary>
    public class MissinMenuInfoViewModel : UiSceneViewModel
    {
        /// <summary>
        /// ミッションクリアのAPIタスク
        /// </summary>
        public MissionClearApiTask MissionClearApiTask;

        /// <summary>
        /// 表示データ
        /// </summary>
        public MissionListData MissionData { get; private set; }

        /// <summary>
        /// 表示タブ
        /// </summary>
        public MissionTabType MissionTabType { get; private set; }

        /// <summary>
        /// ショートカットを有効にするか
        /// </summary>
        public bool EnableShortcut { get; private set; }

        /// <summary>
        /// メニュー終了しているか
        /// </summary>
        public bool IsMenuComplete { get; private set; }

        /// <summary>
        /// メニュー終了したとき
        /// </summary>
        public void SetMenuComplete()
        {
            // Set by the view at the end of FadeOut, on both its normal and error paths.
            IsMenuComplete = true;
        }

        /// <summary>
        /// エラーが起きたか
        /// </summary>
        public bool IsError { get; private set; }

        /// <summary>
        /// エラーが起きたとき
        /// </summary>
        public void SetError()
        {
            // Set by the view in FadeOut when the clear request failed.
            IsError = true;
        }

        /// <summary>
        /// ミッションクリアAPI設定
        /// </summary>
        /// <param name="missionId">ミッションID</param>
        public void AttachMissionClearApiTask(int missionId)
        {
            // The task is stored before it starts, so the view can poll IsFinished and IsFailed.
            MissionClearApiTask = new MissionClearApiTask(missionId);
            AppUiSceneView.ExecWebApiTask(MissionClearApiTask, -1, true);
        }

        /// <summary>
        /// セットアップ
        /// </summary>
        /// <param name="tabType">表示タブ</param>
        /// <param name="data">表示データ</param>
        public void Setup(MissionTabType tabType, MissionListData data)
        {
            MissionTabType = tabType;
            MissionData = data;

            // The shortcut is offered only when the mission has one and is not yet cleared.
            if (MissionData.shortcutType != ShortcutType.None && MissionData.state != MissionListState.Clear)
            {
                EnableShortcut = true;
            }
            else
            {
                EnableShortcut = false;
            }

            // The completion flag, the error flag and any earlier clear task are reset, so a
            // reused view model starts fresh for each mission.
            IsMenuComplete = false;
            IsError = false;
            MissionClearApiTask = null;
        }

        /// <summary>
        /// セットアップ - ミッション一覧から
        /// </summary>
        /// <param name="mission">ミッションデータ</param>
        public void Setup(MissionViewModel mission)
        {
            // Daily takes priority over a time limit, so a daily mission with a time limit still
            // gets the Daily tab; anything else gets Main.
            MissionTabType tabType = MissionTabType.Main;
            if (mission.IsDaily)
            {
                tabType = MissionTabType.Daily;
            }
            else if (mission.HasTimeLimit)
            {
                tabType = MissionTabType.HasLimite;
            }

            MissionListData data = new MissionListData();
            data.uniqueId = 0;
            data.missionId = mission.Id;
            data.title = mission.Title;
            data.condition = mission.Condition;

            // Cleared takes priority over New, so a mission that is both cleared and new gets
            // Clear.
            if (mission.IsCleared)
            {
                data.state = MissionListState.Clear;
            }
            else
            {
                if (mission.IsNew)
                {
                    data.state = MissionListState.New;
                }
                else
                {
                    data.state = MissionListState.None;
                }
            }

            if (data.state == MissionListState.Clear)
            {
                // Cleared missions show the cleared content and NPC instead of the normal ones.
                data.info = mission.ClearedContent;
                data.npcId = mission.ClearedNpcId;
            }
            else
            {
                data.info = mission.Content;
                data.npcId = mission.ClientNpcId;
            }

            data.hasTimeLimit = mission.HasTimeLimit;
            data.startTime = mission.StartAt;
            data.endTime = mission.EndAt;
            // 残時間を求める
            if (data.hasTimeLimit)
            {
                // The remaining time is computed once from the server clock; for missions without
                // a time limit, timeText stays null.
                long current = MachikoroClient.ServerUnixTime;
                data.timeText = MachikoroClient.GetRemainedTimeString(data.endTime, current);
            }

            data.progressRate = mission.ProgressRate;
            data.progressText = mission.ProgressText;

            for(int i=0;i<mission.Rewards.Count;i++){

                // Rewards are copied one by one into the new data's own list.
                data.rewardList.Add(mission.Rewards[i]);
            }

            data.shortcutType = mission.ShortcutType;
            data.shortcutParam = mission.ShortcutParam;
            data.isPassport = mission.IsPassportOnly;

            // Finishes in the other overload, which sets EnableShortcut and resets the flags.
            Setup(tabType, data);
        }
    }
}
