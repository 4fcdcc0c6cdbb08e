/*
 * Fetches the mission list and then the mission counters as two steps in order, without blocking
 * input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Machikoro;

namespace WebApi
{
    /// <summary>
    /// ミッション一覧とミッションのカウンターを取る
    /// </summary>
    public class MissionListApiTask : AppWebApiTask
    {
        public override IEnumerator TaskCoroutine()
        {
            return RunSteps(new Func<WebApiBase>[] {
                () => new Missions(),
                () => new MissionsMissionCounters(),
            });
        }
    }
}
