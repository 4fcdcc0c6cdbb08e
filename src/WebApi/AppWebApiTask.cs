using System;
using System.Collections;
using System.Collections.Generic;

namespace WebApi
{
    /// <summary>
    /// A task that runs its APIs one after another and stops at the first that fails (its error
    /// becomes the task's). Each step is made only when its turn comes, so it can use what the
    /// steps before it received.
    /// </summary>
    public class AppWebApiTask : WebApiTask
    {
        protected IEnumerator RunApi(WebApiBase api)
        {
            CurrentWebApi = api;
            var appApi = api as AppWebApi;
            if (appApi != null && AppWebApi.IsClientOnly(api.ApiId))
            {
                yield return EngineSingleton<WebApiManager>.Instance.StartCoroutine(appApi.ExecClientOnly());
            }
            else
            {
                yield return ExecWebApi();
            }
        }

        protected IEnumerator RunSteps(IEnumerable<Func<WebApiBase>> steps)
        {
            foreach (var step in steps)
            {
                WebApiBase api = step();
                if (api == null)
                {
                    continue;
                }
                yield return RunApi(api);
                if (!TestApi())
                {
                    yield break;
                }
            }
            Error = WebApiErrorCode.OK;
            IsFinished = true;
        }
    }
}
