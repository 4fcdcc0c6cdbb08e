/*
 * Runs the waiting screen between choosing a quest and entering a multiplayer battle. The view
 * model wraps a BattleRoomViewModel together with the deck, dice, items and helper to send, and
 * builds the join or reunion web tasks. FadeIn picks a path by room mode: offline goes straight
 * back, friend and raid rooms wait to start, and ranking and doubles send their join request at
 * once. Tick then advances a small state machine, reading the finished request from
 * WebApiManager.WebApiTask and changing level to Battle on success. A separate back state runs the
 * Yes/No cancel dialog, and Uninit leaves the Photon room unless the battle was entered.
 */
using System;
using System.Collections.Generic;
using Machikoro;
using UI;
using UnityEngine;

namespace UiScene
{
	public class BattleMenuQuestMatchingViewModel : UiSceneViewModel
	{
		public BattleRoomViewModel Room { get; private set; }

		public int PrevSceneId { get; private set; }

		public int DeckIndex { get; private set; }

		public int AvatarId { get; private set; }

		public int DiceId { get; private set; }

		public List<int> BattleItems { get; private set; }

		public PlayerListItemViewModel Helper { get; private set; }

		public bool IsVisibleMatchingTimer { get { return EngineSingleton<PhotonManager>.Instance.Client.IsMatching; } }

		/// <summary>
		/// Clamped at 0 so an expired timer shows 0; for example, a remaining time of -3 displays
		/// as 0.
		/// </summary>
		public int MatchingTimerTime { get { return Math.Max(EngineSingleton<PhotonManager>.Instance.Client.MatchingRamainingTime, 0); } }

		public bool IsEnableBack { get; set; }

		// マッチングアニメーションモード切替
		public void ChangeDoublesMatchingMode()
		{
			Room.ChangeDoublesMatchingMode();
		}

		public bool IsDoublesHost { get; private set; }

		public bool IsEnableCancelMatching { get { return EngineSingleton<PhotonManager>.Instance.Client.CurrentRoom.IsOpen; } }

		/// <summary>
		/// Each call builds a fresh room. The avatar and dice ids are copied at this point from the
		/// player info and the dice selection view model.
		/// </summary>
		public void Setup(int prevSceneId, int questId, int deckIndex, List<int> battleItems, PlayerListItemViewModel helper, bool isDoublesHost = false)
		{
			Room = new BattleRoomViewModel();
			Room.Setup(questId, UiSceneId.BattleMenuSelectMatching);

			PrevSceneId = prevSceneId;
			DeckIndex = deckIndex;
			UpdatePlayerAvatarId();
			UpdatePlayerDiceId();
			BattleItems = battleItems;
			Helper = helper;
			IsDoublesHost = isDoublesHost;
		}

		public void UpdatePlayerAvatarId()
		{
			AvatarId = MachikoroClient.ViewModel.PlayerInfo.AvatarImageId;
		}

		public void UpdatePlayerDiceId()
		{
			// Reads whichever dice id the dice selection scene's view model currently holds.
			DiceSelectMenuMainViewModel DiceSelectMenuMainViewModel = UiSceneView.GetViewModel<DiceSelectMenuMainViewModel>((int)UiSceneId.DiceSelectMenuMain);
			DiceId = DiceSelectMenuMainViewModel.SelectDiceId;
		}

		public void Update()
		{
			this.Room.Update();
		}

		public WebApi.JoinRandomRankingRoomTask JoinRandomRankingRoom { get; private set; }

		public WebApi.ReunionPartnerRoomTask ReunionPartnerRoomTask { get; private set; }

		public WebApi.WebApiTask ApiTaskJoinRankingRoom(int deckIndex, int diceId)
		{
			// Single ranking passes partner id 0; the doubles variant below passes the real
			// partner.
			ulong partnerId = 0;

			int[] dummyNpcIdList = Room.DummyNpcIdList;
			JoinRandomRankingRoom = new WebApi.JoinRandomRankingRoomTask(Room.QuestId, deckIndex, diceId, BattleItems, Helper, partnerId, dummyNpcIdList);

			return JoinRandomRankingRoom;
		}

		public WebApi.WebApiTask ApiTaskJoinDoublesRankingRoom(int deckIndex, int diceId, ulong partnerId)
		{
			int[] dummyNpcIdList = Room.DummyNpcIdList;
			// Stores into the same JoinRandomRankingRoom property as the single-player join.
			JoinRandomRankingRoom = new WebApi.JoinRandomRankingRoomTask(Room.QuestId, deckIndex, diceId, BattleItems, Helper, partnerId, dummyNpcIdList);

			return JoinRandomRankingRoom;
		}

		public WebApi.WebApiTask ApiTaskReunionPartnerRoom(int deckIndex, int diceId, ulong partnerId, ulong roomKey)
		{
			WebApi.ReunionPartnerRoomTask webApiTask = new WebApi.ReunionPartnerRoomTask(Room.QuestId, deckIndex, diceId, BattleItems, Helper, partnerId, roomKey);

			return webApiTask;
		}

	}


	//////////////////////////////////////////////////////////////////////////////////////
	// 対戦クエスト 検索中
	public class BattleMenuQuestMatchingView : AppUiSceneView
	{
		private BattleMenuQuestMatchingViewModel viewModel;
		private BattleMenuUi battleMenu;

		private PhotonClient photon { get { return EngineSingleton<PhotonManager>.Instance.Client; } }

		private enum BackState
		{
			None = 0,
			ConfirmBack,
			ReqBack,
		}

		private enum State
		{
			None = 0,
			WaitingOfflineGame,
			OfflineBattle,
			WaitingRandomPartnerMatching,
			WaitingRankingBattle,
			WaitingReunionDoublesPartner,
			WaitingFriendBattle,
			OnlineBattle,
		}

		private State state;
		private BackState backState;

		public BattleMenuQuestMatchingView()
                        : base()
		{
		}

		protected override bool Init(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				this.viewModel = this.GetViewModel<BattleMenuQuestMatchingViewModel>();
				this.battleMenu = EngineSingleton<UIManager>.Instance.GetBattleMenuUi();
				state = State.None;
				backState = BackState.None;

				// Copied from the view model once, so Back can later overwrite PrevSceneId with
				// another target.
				PrevSceneId = viewModel.PrevSceneId;
			}

			return true;
		}

		protected override void PreTick()
		{
			// Room.Update runs every frame before the IsInRoom check, so the slot display follows
			// the latest room state.
			viewModel.Update();
			if (viewModel.Room.IsInRoom)
			{
				UpdateRoomPlayersInfo();
			}
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				int tipsId = TipsMenuViewModel.GetRandomTipsId(Tips.TipsCategory.BattleMatching);

				battleMenu.QuestMatchingRoot.Show(tipsId, viewModel.Room.PlayerCount);
				state = State.None;

				GlobalMenuUi globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
				if (globalMenuUi != null)
				{
					globalMenuUi.PlayerStatus.HideMenu();
					globalMenuUi.HeaderMenuRoot.HideMenu();
				}
				// While IsEnableBack is false, UpdateBackButtonState hides the header on each
				// top-scene Tick.
				viewModel.IsEnableBack = false;

				// Offline goes straight back; Friend and raid rooms show the header and start once
				// all are ready; ranking and doubles start their web requests here.
				switch (viewModel.Room.RoomMode)
				{
					case RoomMode.Offline:
						{
							// Calls the base OnBack directly, which skips this class's
							// confirmation dialog.
							base.OnBack();
							break;
						}
					case RoomMode.Friend:
					case RoomMode.RaidMatching:
						{
							if (globalMenuUi != null)
							{
								globalMenuUi.HeaderMenuRoot.ShowMenu(true);
							}
							state = State.WaitingFriendBattle;
							break;
						}
					case RoomMode.RankingBattle:
						{
							StartRankingMatch();
							break;
						}
					case RoomMode.PartnerMatching:
						{
							if (viewModel.IsDoublesHost == true)
							{
								StartDoublesRankingMatch();
							}
							else
							{
								// A non-host rejoins with the partner id and room key held by the
								// Photon client.
								ReunionDoublesPartner(photon.RoomSearchPartnerId, photon.RoomSearchKey);
							}
							break;
						}
				}
			}
			return true;
		}

		protected override void OnTopSceneChanged(bool isTopScene)
		{

		}

		protected override void Tick(bool isFirstFrame)
		{
			// Runs before the IsTopScene check, so the timer keeps updating while another scene is
			// on top.
			UpdateMatchingTimer();

			if (!IsTopScene)
			{
				return;
			}

			UpdateBackButtonState();
			ExecBackState();

			switch (state)
			{
				case State.None:
					break;
				case State.WaitingRankingBattle:
					// The state is cleared before handling, so each finished request is processed
					// once.
					state = State.None;
					OnRankingMatch();
					break;
				case State.WaitingReunionDoublesPartner:
					state = State.None;
					OnReunionDoublesPartner();
					break;
				case State.WaitingFriendBattle:
					// This is asked again on every top-scene tick while in this state. It moves on
					// only once a task is returned and ExecWebApiTask returns true, after which
					// OnRankingMatch handles the outcome.
					WebApi.WebApiTask task = viewModel.Room.ApiTaskStartFriendBattle(viewModel.DeckIndex, viewModel.DiceId, viewModel.BattleItems, viewModel.Helper);
					if (task != null && ExecWebApiTask(task)) state = State.WaitingRankingBattle;
					break;
			}
		}

		protected override bool FadeOut(bool isFirstFrame)
		{

			battleMenu.QuestMatchingRoot.Hide();
			return true;
		}

		public override void Uninit()
		{
			if (battleMenu.QuestMatchingRoot != null)
			{
				battleMenu.QuestMatchingRoot.Hide();
			}

			GlobalMenuUi globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			if (globalMenuUi != null)
			{
				globalMenuUi.PlayerStatus.HideMenu();
				globalMenuUi.HeaderMenuRoot.HideMenu();
			}

			// 途中で状態破棄、対戦に行かない場合はPhotonから抜けておく
			if (state != State.OnlineBattle)
			{
				if (photon.IsJoinedRoom)
				{
					photon.LeaveRoom();
				}

				photon.DisconnectProcess();
			}
		}

		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			if (base.OnButtonClicked(buttonPressed))
			{
				return true;
			}

			// While any wait state is active, clicks the base did not take are swallowed.
			if (state != State.None)
			{
				return true;
			}

			return false;
		}

		public override bool OnButtonHeld(ButtonBase buttonPressed)
		{
			return false;
		}
		private void StartRankingMatch()
		{
			WebApi.WebApiTask task = viewModel.ApiTaskJoinRankingRoom(viewModel.DeckIndex, viewModel.DiceId);
			if (ExecWebApiTask(task))
			{
				state = State.WaitingRankingBattle;
			}
		}

		private void OnRankingMatch()
		{
			WebApi.WebApiTask task = WebApi.WebApiManager.WebApiTask;

			if (task != null && task.IsSucceeded)
			{
				var viewModel = MachikoroClient.ViewModel;
				var battle = viewModel.CurrentMultiBattle;

				// Only a successful setup sets OnlineBattle, the state that keeps Uninit from
				// leaving the room and disconnecting.
				if (!EngineSingleton<MachikoroClient>.Instance.SetupMultiplayerBattle(battle))
				{
				}
				else
				{
					state = State.OnlineBattle;
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1.0f, false);
					ChangeLevel("Battle");
				}
			}
			else
			{
				BackForError(task.Error);
			}
		}

		private bool StartDoublesRankingMatch()
		{
			// Without a partner (id 0) nothing is sent, and the state stays None.
			if (viewModel.Room.PartnerSlave.Id == 0) { return false; }

			WebApi.WebApiTask task = viewModel.ApiTaskJoinDoublesRankingRoom(viewModel.DeckIndex, viewModel.DiceId, viewModel.Room.PartnerSlave.Id);
			if (!ExecWebApiTask(task))
			{
				return false;
			}
			state = State.WaitingRankingBattle;
			viewModel.ChangeDoublesMatchingMode();

			return true;
		}

		private void ReunionDoublesPartner(ulong partnerId, ulong roomKey)
		{
			WebApi.WebApiTask task = viewModel.ApiTaskReunionPartnerRoom(viewModel.DeckIndex, viewModel.DiceId, partnerId, roomKey);
			if (ExecWebApiTask(task))
			{
				state = State.WaitingReunionDoublesPartner;
				viewModel.ChangeDoublesMatchingMode();
			}
		}

		private void OnReunionDoublesPartner()
		{
			WebApi.WebApiTask task = WebApi.WebApiManager.WebApiTask;
			if (task != null && task.IsSucceeded)
			{
				// This is set before the battle setup, so Uninit skips leaving the room during the
				// level change.
				state = State.OnlineBattle;
				var viewModel = MachikoroClient.ViewModel;
				var battle = viewModel.CurrentMultiBattle;

				EngineSingleton<MachikoroClient>.Instance.SetupMultiplayerBattle(battle);

				AudioManager.PlaySystemSound((int)Sound.SeId.SE_04, 1.0f, false);
				ChangeLevel("Battle");
			}
			else
			{
				BackForError(task.Error);
			}
		}

		private void UpdateMatchingTimer()
		{
			battleMenu.QuestMatchingRoot.SetVisibleCounter(viewModel.IsVisibleMatchingTimer);
			if (viewModel.IsVisibleMatchingTimer)
			{
				battleMenu.QuestMatchingRoot.SetCounterValue(viewModel.MatchingTimerTime);
			}
		}

		private void UpdateBackButtonState()
		{
			GlobalMenuUi globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			if (globalMenuUi == null)
			{
				return;
			}

			if (viewModel.IsEnableBack)
			{
				globalMenuUi.HeaderMenuRoot.ShowMenu(true);
			}
			else
			{
				globalMenuUi.HeaderMenuRoot.HideMenu();
			}
		}

		private void UpdateRoomPlayersInfo()
		{
			// A slot counts as occupied if it has an NPC id above 0 or a non-zero player id. For
			// example, one player and one NPC in a four-slot room shows 2 of 4.
			int occupiedCount = 0;
			for (int i = 0; i < viewModel.Room.PlayerCount; i++)
			{
				var player = viewModel.Room.Players[i];

				bool isOccupied = player.NpcId > 0 || player.Id != 0;
				bool isMatched = true;
				// Every slot is passed as matched; only the occupied flag varies.
				battleMenu.QuestMatchingRoot.SetRoomPlayerInfo(i, (int)player.Id, player.Name, player.AvatarId, isMatched, isOccupied);

				if (isOccupied)
				{
					occupiedCount++;
				}
			}

			battleMenu.QuestMatchingRoot.SetRoomPlayerNum(occupiedCount, viewModel.Room.PlayerCount);
		}

		private void BackForError(WebApiErrorCode error)
		{
			bool isReceivedError = true;

			if (isReceivedError)
			{
				Back(GetBackSceneId());
			}
			else
			{
				Back(GetBackSceneIdForError());
			}
		}

		private void ExecBackState()
		{
			switch (backState)
			{
				case BackState.None:
					break;
				case BackState.ConfirmBack:
					{
						// ダイアログが消えてないなら処理させない
						if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
						{
							return;
						}

						// 選択された選択肢を元に進める
						bool isYes = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal) == EButtonID.Common_Window_Yes;
						if (isYes)
						{
							// Yes only moves to ReqBack; the actual Back happens on the next Tick.
							StartBack();
						}
						else
						{
							// いいえ なら選択画面に戻る
							backState = BackState.None;
						}
						break;
					}
				case BackState.ReqBack:
					{
						// Matching is cancelled: back to the previous screen (Uninit leaves the room).
						Back(GetBackSceneId());
						break;
					}
			}
		}

		public override bool OnBack()
		{
			// A back request opens the confirmation dialog instead of leaving at once.
			ConfirmBack();

			// 親には通知させない
			return true;
		}

		// マッチング中止時に確認ダイアログを開く
		private void ConfirmBack()
		{
			backState = BackState.ConfirmBack;

			string text = ResourceManager.CommonTextTable.GetText("QuestPushedBack");
			StartMessage(text, UiSceneView.MessageButtonType.YesNo);
		}
		// マッチング中止を確認したという内部フラグに変更
		private void StartBack()
		{
			backState = BackState.ReqBack;
		}

		// 戻り先
		private int GetBackSceneId()
		{
			int sceneId = viewModel.PrevSceneId;

			// Friend-battle quest groups and team battle modes both return to the friend sub-menu;
			// other quests return to the scene that opened matching.
			if (Machikoro.QuestTypeUtil.IsFriendBattle(viewModel.Room.QuestData.QuestGroup))
			{
				sceneId = (int)UiSceneId.BattleMenuFriendSubMenu;
			}
			if (BattleUtils.IsTeamBattle(viewModel.Room.QuestData.BattleMode))
			{
				sceneId = (int)UiSceneId.BattleMenuFriendSubMenu;
			}

			return sceneId;
		}
		private int GetBackSceneIdForError()
		{
			return (int)UiSceneId.BattleMenuFriendSubMenu;
		}

		private void Back(int backSceneId)
		{
			// PrevSceneId is assigned before base.OnBack runs. backState is cleared afterwards so
			// ExecBackState does not repeat the back.
			PrevSceneId = backSceneId;
			base.OnBack();
			backState = BackState.None;
		}
	}
}
