/*
 * Stores the request for the web API error scene. A given task supplies its current web API and
 * overrides the webApi argument; otherwise the task is cleared and webApi is kept.
 */
using WebApi;

namespace UiScene
{
	public class SystemWebApiErrorViewModel : UiSceneViewModel
	{
		public WebApiTask WebApiTask { get; private set; }
		public WebApiBase WebApi { get; private set; }
		
		public void Setup(WebApiTask webApiTask, WebApiBase webApi)
		{
			if (webApiTask != null)
			{
				this.WebApiTask = webApiTask;
				this.WebApi = webApiTask.CurrentWebApi;
			}
			else
			{
				this.WebApiTask = null;
				this.WebApi = webApi;
			}
		}
	}
}
