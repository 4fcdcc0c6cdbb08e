/*
 * Holds the name, avatar id, level and title id passed to Setup. It also holds an Id that Setup
 * reads from the client's PlayerProfile rather than from its arguments. InOtherTownMenuView reads
 * all five values.
 */
namespace UiScene
{
	public class InOtherTownMenuViewModel : UiSceneViewModel
	{






		public ulong	Id			{ get ; private set ; }


		public string	PlayerName	{ get ; private set ; }


		public int		AvatarId	{ get ; private set ; }


		public int		Level		{ get ; private set ; }


		public int 		PlayerTitleId	{ get ; private set ; }

		public void Setup(string name, int avatarId, int level, int playerTitleId)
		{
			PlayerName = name;
			AvatarId = avatarId;
			Level = level;
			PlayerTitleId = playerTitleId;

			var model = Machikoro.MachikoroClient.ViewModel.PlayerProfile;
			Id = model.PlayerId;

		}

	}

}
