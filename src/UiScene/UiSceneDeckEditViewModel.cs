namespace UiScene
{


	// This ViewModel serves to carry the deck edit information, as well as provide common information to handle set on multiple deck edit related areas.
	public class UiSceneDeckEditViewModel : UiSceneViewModel
	{
		public int DeckIndex { get; private set; }

		public bool IsDirty { get; private set; }

		public bool DidViewTeamCards { get; set; }

		public bool IsMatching { get; private set; }


		public bool IsDefaultHomeButtonActive
		{
			get {
				return true;
			}
		}

		public bool IsDefaultHomeButtonIntractable { get; private set; }


		/// <summary>
		/// Resets the dirty and team-card flags for a new edit; the home button can be pressed only
		/// outside the battle menu.
		/// </summary>
		public void Setup(int deck, bool isMatching = false, bool isBattleMenu = false)
		{
			DeckIndex = deck;
			IsDirty = false;
			DidViewTeamCards = false;
			IsMatching = isMatching;
			IsDefaultHomeButtonIntractable = !isBattleMenu;
		}

		/// <summary>
		/// Any index change marks unsaved state, even when the same index is set again.
		/// </summary>
		public void SetDeckIndex(int deck)
		{
			DeckIndex = deck;
			IsDirty = true;
		}

		/// <summary>
		/// Writes the index to the client model and persists it before clearing the dirty flag.
		/// </summary>
		public void SaveCurrentDeckIndex()
		{
			var viewModel = Machikoro.MachikoroClient.ViewModel;
			viewModel.CurrentDeckIndex = DeckIndex;
			EngineSingleton<Machikoro.MachikoroClient>.Instance.SaveSaveModel();

			IsDirty = false;
		}
	}
}
