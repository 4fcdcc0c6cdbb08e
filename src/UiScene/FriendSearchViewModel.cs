using UnityEngine;

namespace UiScene
{
	/// <summary>
	/// Holds the search kind of the friend search screen, so it survives leaving and returning to
	/// the scene. Setup starts a new search by ID.
	/// </summary>
	public class FriendSearchViewModel : UiSceneViewModel
	{
		public FriendSearchView.SearchKind SearchKind { get; set; }

		public void Setup()
		{
			SearchKind = FriendSearchView.SearchKind.Id;
		}
	}
}
