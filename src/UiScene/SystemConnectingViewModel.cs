/*
 * Holds the request that SystemConnectingView runs and whether the connecting overlay is shown.
 * Each Setup overload stores one kind of request and clears the other.
 */
using WebApi;

namespace UiScene
{
	public class SystemConnectingViewModel : UiSceneViewModel
	{
		public WebApiBase WebApi { get; private set; }
		public WebApiTask WebApiTask { get; private set; }
		public bool ShowUI { get; private set; }
		
		public void Setup(WebApiBase webApi, bool showUI)
		{
			this.WebApi = webApi;
			this.WebApiTask = null;
			this.ShowUI = showUI;
		}
		public void Setup(WebApiTask webApiTask, bool showUI)
		{
			this.WebApi = null;
			this.WebApiTask = webApiTask;
			this.ShowUI = showUI;
		}
	}
}
