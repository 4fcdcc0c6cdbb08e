/*
 * View model whose Setup takes and stores nothing.
 */
namespace UiScene
{
	public class DataTakeOverViewModel : UiSceneViewModel
	{
		public void Setup()
		{
		}
	}
}
