using Machikoro;

namespace UiScene
{
	/// <summary>
	/// The quest chosen for a battle and the room it opens, with the deck, the helper and the
	/// screen the player came from.
	/// </summary>
	public class BattleMenuQuestInfoViewModel : UiSceneViewModel
	{
		public BattleRoomViewModel Room { get; private set; }

		public int PrevSceneId { get; private set; }

		public int DeckIndex { get; private set; }

		/// <summary>
		/// The raid difficulty, or the position of the quest in the single quest list.
		/// </summary>
		public int Difficulty { get; private set; }

		public PlayerListItemViewModel Helper { get; set; }

		public void Setup(int prevSceneId, int questId, int deckIndex, int difficulty = 0)
		{
			Room = new BattleRoomViewModel();
			Room.Setup(questId, UiSceneId.BattleMenuQuestInfo);
			PrevSceneId = prevSceneId;
			DeckIndex = deckIndex;
			Difficulty = difficulty;
			Helper = null;
		}

		/// <summary>
		/// Joined someone's friend room: the quest is the room's.
		/// </summary>
		public void SetupOnJoin(int prevSceneId, int deckIndex)
		{
			Setup(prevSceneId, EngineSingleton<PhotonManager>.Instance.Client.RoomQuestId, deckIndex);
		}
	}
}
