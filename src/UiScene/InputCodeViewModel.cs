/*
 * An empty view model: neither its constructor nor its Setup stores any data.
 */
namespace UiScene
{
	public class InputCodeViewModel : UiSceneViewModel
	{
		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public InputCodeViewModel()
		{
		}

		public void Setup()
		{
		}
	}

}
