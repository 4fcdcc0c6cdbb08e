/*
 * Fills the web view model with the Notice title and the INFO_URL address, passing false as the
 * final setting.
 */
namespace UiScene
{
	public class InformationViewModel : UiSceneViewModelWebViewBase
	{
	    public override void Setup()
	    {
            var titleText = ResourceManager.BuiltInTextTable.GetText("Notice");
	        var url = ResourceManager.UrlTextTable.GetText("INFO_URL");
	        Setup(url, titleText, false);
	    }
    }
}
