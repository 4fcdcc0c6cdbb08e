/*
 * Passes the help page's title and URL from the text tables to the web view setup, with inquiry
 * mode off.
 */
using UnityEngine;

namespace UiScene
{
	public class HelpMenuViewModel : UiSceneViewModelWebViewBase
	{
		public override void Setup()
		{
			string title = ResourceManager.CommonTextTable.GetText("Help");
			string url = ResourceManager.UrlTextTable.GetText("HELP_URL");
			
			Setup( url, title, forInquiry:false );
		}
	}
}
