/*
 * Fetches the ranking in a single step and does not block input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Machikoro;

namespace WebApi
{
    /// <summary>
    /// ランキングを取り直す
    /// </summary>
    public class RankingApiTask : AppWebApiTask
    {
        public override IEnumerator TaskCoroutine()
        {
            return RunSteps(new Func<WebApiBase>[] {
                () => new Ranking(),
            });
        }
    }
}
