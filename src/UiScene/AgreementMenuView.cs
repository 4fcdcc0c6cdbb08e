/*
 * A web view scene view that adds nothing to UiSceneViewWebViewBase.
 */
namespace UiScene
	{
	/// <summary>
	///  参照URLを表示するView.
	/// </summary>
	public class AgreementMenuView : UiSceneViewWebViewBase
		{
		public AgreementMenuView()
			{
			}
		}
	}
