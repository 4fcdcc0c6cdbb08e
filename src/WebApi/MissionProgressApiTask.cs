/*
 * Sends mission counters and mission progress in two steps. Each step is skipped by returning null
 * when nothing of its kind has changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Machikoro;

namespace WebApi
{
    /// <summary>
    /// 端末で進んだミッションのカウンターと進捗をサーバーに送る (変わったものだけ)
    /// </summary>
    public class MissionProgressApiTask : AppWebApiTask
    {
        public override IEnumerator TaskCoroutine()
        {
            var vm = MachikoroClient.ViewModel;
            // The conditions are checked when each lambda runs. The UpdatedMissions ids are copied
            // into a new list, so the request keeps a snapshot even if the set changes later.
            return RunSteps(new Func<WebApiBase>[] {
                () => vm.IsMissionStatsUpdated() ? new MissionsMissionCountersUpdate() : null,
                () => vm.UpdatedMissions.Count > 0 ? new MissionsProgressBulk(new List<int>(vm.UpdatedMissions)) : null,
            });
        }
    }
}
