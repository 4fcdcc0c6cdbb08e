/*
 * Stores the local error code and an option object for SystemLocalErrorView; Setup overwrites
 * both.
 */
namespace UiScene
{
	public class SystemLocalErrorViewModel : UiSceneViewModel
	{
		public LocalErrorCode LocalError { get; private set; }
		public object Option { get; private set; }
		
		public void Setup(LocalErrorCode error, object option)
		{
			this.LocalError = error;
			this.Option = option;
		}
	}
}
