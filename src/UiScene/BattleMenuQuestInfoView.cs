using System.Collections.Generic;
using Machikoro;
using UI;
using UnityEngine;

namespace UiScene
{
	/// <summary>
	/// Quest room before a battle: the quest, the player's deck and helper, and the seats of the
	/// room. The helper button opens the helper choice; the ready button goes to matching, where
	/// the room fills and the battle starts.
	/// </summary>
	public class BattleMenuQuestInfoView : AppUiSceneView
	{
		private BattleMenuQuestInfoViewModel viewModel;
		private BattleMenuUi battleMenu;
		private bool isStartingComBattle;

		protected override bool Init(bool isFirstFrame)
		{
			viewModel = GetViewModel<BattleMenuQuestInfoViewModel>();
			battleMenu = EngineSingleton<UIManager>.Instance.GetBattleMenuUi();
			PrevSceneId = viewModel.PrevSceneId;
			return true;
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				BattleRoomViewModel room = viewModel.Room;
				battleMenu.QuestInfo.Show(room.RoomMode, room.QuestId, room.PlayerCount, string.Empty);
				// A solo quest's room is offline: its ready button takes its id and title from that state.
				if (room.RoomMode == RoomMode.Offline) battleMenu.QuestInfo.SetRoomState(RoomState.Offline);
				ShowPlayerInfo();

				GlobalMenuUi globalMenu = UIManager.Instance.GetGlobalMenuUi();
				globalMenu.HeaderMenuRoot.ShowMenu(false);
			}
			return true;
		}

		/// <summary>
		/// Back from the helper choice the chosen helper is shown.
		/// </summary>
		protected override void OnTopSceneChanged(bool isTopScene)
		{
			if (isTopScene)
			{
				ShowPlayerInfo();
			}
		}

		protected override void Tick(bool isFirstFrame)
		{
			base.Tick(isFirstFrame);
			if (IsTopScene && isStartingComBattle)
			{
				// Back from the start request: a solo quest's battle is ready on the server.
				isStartingComBattle = false;
				WebApi.WebApiTask task = WebApi.WebApiManager.WebApiTask;
				if (task != null && task.IsSucceeded)
				{
					ChangeLevel("Battle");
				}
			}
			if (!IsTopScene || !viewModel.Room.IsInRoom)
			{
				return;
			}
			viewModel.Room.Update();
			battleMenu.QuestInfo.SetRoomPlayerInfoForQuest(viewModel.Room.QuestData.BattleMode, viewModel.Room.Players);
		}

		protected override bool FadeOut(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				battleMenu.QuestInfo.Hide();
				UIManager.Instance.GetGlobalMenuUi().HeaderMenuRoot.HideMenu();
			}
			return true;
		}

		public override void Uninit()
		{
			if (battleMenu != null && battleMenu.QuestInfo != null)
			{
				battleMenu.QuestInfo.Hide();
			}
		}

		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			if (base.OnButtonClicked(buttonPressed))
			{
				return true;
			}
			if (buttonPressed.ButtonID == EButtonID.BattleMenuHelperSelect)
			{
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
				int sceneId = (int)UiSceneId.BattleMenuHelperSelect;
				GetViewModel<BattleMenuHelperSelectViewModel>(sceneId).Setup(SceneId, viewModel.Room.QuestId, true, viewModel.Helper);
				EngineSingleton<UiSceneManager>.Instance.CreateScene(sceneId, SceneId);
				return true;
			}
			foreach (BattleMenuQuestInfoItemButton item in battleMenu.QuestInfo.ItemList ?? new BattleMenuQuestInfoItemButton[0])
			{
				if (item != null && buttonPressed == item.ButtonBase)
				{
					// An item's button takes the item into the battle, or leaves it again.
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_01);
					item.SetIsUseItem(!item.IsSelected);
					return true;
				}
			}
			if (buttonPressed == battleMenu.QuestInfo.ReadyButton)
			{
				AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
				if (viewModel.Room.RoomMode == RoomMode.Offline)
				{
					// A solo quest is played against the computer: no room to match in.
					DiceSelectMenuMainViewModel dice = GetViewModel<DiceSelectMenuMainViewModel>((int)UiSceneId.DiceSelectMenuMain);
					MachikoroClient.ViewModel.UpdateBattlePlayerSettings(viewModel.DeckIndex, dice.SelectDiceId, battleMenu.QuestInfo.GetEnabledItemIdList(), viewModel.Helper);
					MachikoroClient.ViewModel.SetNextQuestId(viewModel.Room.QuestId);
					isStartingComBattle = ExecWebApiTask(new WebApi.BattleComStartTask(viewModel.Room.QuestId, 1, 0, viewModel.Helper));
					return true;
				}
				int sceneId = (int)UiSceneId.BattleMenuQuestMatchingRoom;
				// A partner room's master leads the pair, unless its leader has left to search (it is the partner).
				PhotonClient photon = EngineSingleton<PhotonManager>.Instance.Client;
				bool isDoublesHost = photon.LocalPlayer.IsMasterClient && photon.RoomSearchPartnerId == 0;
				GetViewModel<BattleMenuQuestMatchingViewModel>(sceneId).Setup(SceneId, viewModel.Room.QuestId, viewModel.DeckIndex, battleMenu.QuestInfo.GetEnabledItemIdList(), viewModel.Helper, isDoublesHost);
				ChangeNextScene(sceneId, false);
				return true;
			}
			return false;
		}

		private void ShowPlayerInfo()
		{
			PlayerInfoViewModel player = MachikoroClient.ViewModel.PlayerInfo;
			DiceSelectMenuMainViewModel dice = GetViewModel<DiceSelectMenuMainViewModel>((int)UiSceneId.DiceSelectMenuMain);
			CardViewModel helperCard = viewModel.Helper != null ? viewModel.Helper.HelperCard : null;
			battleMenu.QuestInfo.SetPlayerInfo(player.AvatarImageId, dice.SelectDiceId, dice.SelectDiceNum, viewModel.DeckIndex, viewModel.Room.QuestId, helperCard);
		}
	}
}
