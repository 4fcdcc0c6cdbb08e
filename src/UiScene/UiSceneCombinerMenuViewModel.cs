/*
 * View model for the combiner menu scene; Setup takes and stores nothing.
 */
namespace UiScene
{
	public class UiSceneCombinerMenuViewModel : UiSceneViewModel
	{
		public void Setup()
		{
		}
	}
}
