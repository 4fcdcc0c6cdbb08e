/*
 * Holds the mode the combiner list scene uses, set only through Setup.
 */
namespace UiScene
{
	public class UiSceneCombinerListViewModel : UiSceneViewModel
	{
		public UI.BuildingCombinerList.EMode combinerMode { get; private set; }

		public void Setup(UI.BuildingCombinerList.EMode mode)
		{
			this.combinerMode = mode;
		}
	}
}
