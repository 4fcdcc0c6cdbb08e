/*
 * Rejoins an interrupted multiplayer battle through a per-frame state machine: Tick runs one
 * handler for the current state, and each handler waits, moves to another state, or shows a popup.
 * The normal path rejoins the Photon room and waits for a StartResume player-state command, which
 * the master client broadcasts. It then rebuilds the battle from the room's command history and
 * model, calls the resume web API, and on success sets viewModel.Resumes and goes back. Failures
 * lead through popups to either a retry from MultiBattleResume or the give-up web API. The command
 * flags are written by a Photon event handler and read by the waiting state.
 */
using System;
using Machikoro;
using UI;
using WebApi;
using UnityEngine;
using Machikoro.Battle;

namespace UiScene
{
    /// <summary>ビュー</summary>
	public class MultiBattleResumeView : AppUiSceneView
	{
        /// <summary>
        /// Real-time seconds allowed between a successful rejoin and the arrival of StartResume; a
        /// rejoin that succeeds at realtimeSinceStartup 100 gets a deadline of 130.
        /// </summary>
        private const float WAIT_TIME_START_RESUME_COMMAND = 30.0f;

        private UI.MultiBattleResumeMenu multiBattleResumeMenu;
        /// <summary>
        /// While this is None, Tick runs nothing; that is the case during FadeIn and after a web
        /// API result has been handled.
        /// </summary>
        private MultiBattleResumeView.State state;
        private MultiBattleResumeViewModel viewModel;
        /// <summary>
        /// Set by OnPlayerStateCommandEvent when StartResume arrives, and reset at the start of
        /// every rejoin attempt.
        /// </summary>
        private bool getStartResumeCommand;
        /// <summary>
        /// Set when a GameEnd command arrives; it is checked only once room player settings exist
        /// and no StartResume has been received.
        /// </summary>
        private bool getGemeEndCommand;
        private bool broadcastStartResumeCommand;
        /// <summary>
        /// Deadline measured in Time.realtimeSinceStartup seconds, set when the rejoin reports OK.
        /// </summary>
        private float limitTimeOfWaitStartResumeCommand;

        /// <summary>コンストラクタ</summary>
		public MultiBattleResumeView ()
		{
		}

		/// <summary>
		/// Leaves the state at None so Tick stays idle until FadeIn has finished.
		/// </summary>
		protected override bool Init (bool isFirstFrame)
		{
            this.viewModel = GetViewModel<MultiBattleResumeViewModel>();
            this.multiBattleResumeMenu = EngineSingleton<UIManager>.Instance.GetMultiBattleResumeMenu();
            this.state = State.None;
            return true;
        }

        /// <summary>
        /// On the first frame, forces the transition to end and be ready, then shows the menu with
        /// empty progress text. The resume flow starts only when IsReady turns true.
        /// </summary>
        protected override bool FadeIn(bool isFirstFrame)
        {
            if (isFirstFrame)
            {
                // 100%で止まっているので、ここまで待たせない。
                Engine.TransitionManager.EndTransition();

                Engine.TransitionManager.SetReadyForce();

                this.multiBattleResumeMenu.Show();
                this.multiBattleResumeMenu.ProgressDispRoot.SetText(string.Empty);
            }

            if (Engine.TransitionManager.IsReady)
            {
                state = State.MultiBattleResume;
                return true;
            }

            return false;
        }

        protected override void OnTopSceneChanged(bool isTopScene)
        {
        }

        /// <summary>
        /// Handlers run only while this scene is on top; otherwise the state is kept and resumes
        /// later.
        /// </summary>
        protected override void Tick (bool isFirstFrame)
		{
            base.Tick(isFirstFrame);

            if (IsTopScene)
            {
                switch (this.state)
                {
                    // バトルレジューム開始
                    case State.MultiBattleResume:
                        this.OnMultiBattleResume();
                        break;

                    // ルーム再接続待ち
                    case State.WaitRejoinRoom:
                        this.OnWaitRejoinRoom();
                        break;

                    // ルーム再接続後のレスポンス待ち
                    case State.WaitStartResumeCommand:
                        this.OnWaitStartRestartCommand();
                        break;

                    // バトル情報再取得待ち
                    case State.WaitRetriveBattleProfiles:
                        this.OnRetriveBattleProfiles();
                        break;

                    // マルチへ再接続失敗
                    case State.ErrorJoinRoom:
                        this.OnErrorJoinRoom();
                        break;

                    // すでにゲームが終了していた
                    case State.ErrorAlreadyEndBattle:
                        this.OnErrorAlreadyEndBattleRoom();
                        break;

                    // ギブアップAPI完了待ち
                    case State.GiveUpApi:
                        this.OnGiveUpResume();
                        break;
                }

            }
        }

		protected override bool FadeOut (bool isFirstFrame)
		{
            return true;
        }

		public override void Uninit()
		{
        }

        /// <summary>
        /// Adds no buttons of its own; the result comes only from the base class.
        /// </summary>
        public override bool OnButtonClicked (ButtonBase buttonPressed)
		{
            if (base.OnButtonClicked(buttonPressed))
            {
                return true;
            }

            return false;
        }

        public override bool OnButtonHeld(ButtonBase buttonPressed)
        {
            return false;
        }

        /// <summary>
        /// Starts each attempt, including every retry. Clears the three flags, hooks the command
        /// handler before the rejoin is requested, initializes the client for rejoin with the
        /// quest's category, and then waits in WaitRejoinRoom. Tick ignores the return value.
        /// </summary>
        private bool OnMultiBattleResume()
        {
            // マスタープレイヤーでも非マスタープレイヤーでも、現在のルーム内のプレイヤー情報を再取得する。
            BattleSettings battleSettings = MachikoroClient.BattleParams.BattleSettings;
            string appId = battleSettings.AppId;
            string region = battleSettings.Region;
            string roomName = battleSettings.RoomName;

            this.getStartResumeCommand = false;
            this.getGemeEndCommand = false;
            this.broadcastStartResumeCommand = false;
            EngineSingleton<PhotonManager>.Instance.Client.OnPlayerStateCommandAction += this.OnPlayerStateCommandEvent;

            QuestData questData = ResourceManager.QuestDatabase.GetQuest(battleSettings.QuestId);
            EngineSingleton<PhotonManager>.Instance.Client.InitializeForRejoin(questData.QuestCategory);
            EngineSingleton<PhotonRoom>.Instance.RejoinDisconnectedRoom(appId, region, roomName, battleSettings);
            this.state = State.WaitRejoinRoom;
            this.multiBattleResumeMenu.ProgressDispRoot.SetText(ResourceManager.CommonTextTable.GetFormatText("BattleResumeConnectingServer"));
			return true;
        }

        /// <summary>
        /// Scans the array in order and returns the first entry whose PlayerId matches, or null
        /// when none matches.
        /// </summary>
        private BattlePlayerSettings GetOwnPlayerSetting(BattlePlayerSettings[] settingArray, ulong userId)
        {
            for (int i = 0; i < settingArray.Length; ++i)
            {
                if (settingArray[i].PlayerId == userId)
                {
                    return settingArray[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Only StartResume and GameEnd set a flag; all other command types are ignored. The flags
        /// are read on a later Tick in WaitStartResumeCommand.
        /// </summary>
        private void OnPlayerStateCommandEvent(PlayerStateCommand command)
        {
            switch (command.Type)
            {
                case PlayerStateCommandType.StartResume:
                    this.getStartResumeCommand = true;
                    break;
                
                case PlayerStateCommandType.GameEnd:
                    this.getGemeEndCommand = true;
                    break;
            }
        }

        /// <summary>
        /// Polls the room's LastError every frame. OK starts the deadline timer, Busy means the
        /// rejoin is still running, and any other value is treated as a failure.
        /// </summary>
        private bool OnWaitRejoinRoom()
        {
            if (EngineSingleton<PhotonRoom>.Instance.LastError == WebApiErrorCode.OK)
            {
                // バトルレジュームコマンドの受信＆タイムアウトを待つ。
                limitTimeOfWaitStartResumeCommand =
                    Time.realtimeSinceStartup + WAIT_TIME_START_RESUME_COMMAND;
                this.multiBattleResumeMenu.ProgressDispRoot.SetText(
                    ResourceManager.CommonTextTable.GetFormatText("BattleResumeWaitResponse"));
                state = State.WaitStartResumeCommand;
                return true;
            }
            else if (EngineSingleton<PhotonRoom>.Instance.LastError == WebApiErrorCode.Busy)
            {
                // The rejoin is still in progress, so the state stays unchanged and the check
                // repeats next frame.
                return false;
            }
            else
            {
                // ルーム再入場失敗。リトライか撤退かを選ばせる。
                switch (EngineSingleton<PhotonRoom>.Instance.LastErrorCode)
                {
                    // These three codes mean the battle is over: the saved resume data is cleared
                    // and a one-button popup is shown, and OnErrorAlreadyEndBattleRoom gives up
                    // once it closes.
                    case -1:
                    case 0:
                    case 32758: // すでにルームがなくなっている
                        this.state = State.ErrorAlreadyEndBattle;

                        EngineSingleton<BattleResumeDataManager>.Instance.ClearAllSaveData();

                        string strCommonError = ResourceManager.CommonTextTable.GetFormatText("BattleResumeErrorAlreadyBattleEnd");
                        UI.PopUpInfo popupInfoError = new UI.PopUpInfo(UI.EPopUpLayout.Button1, strCommonError);
                        
                        EngineSingleton<UIManager>.Instance.ShowPopUpWindow(popupInfoError, true, false);

                        this.multiBattleResumeMenu.ProgressDispRoot.SetText(string.Empty);
                        break;
                    // Every other code shows a two-button popup, and OnErrorJoinRoom turns the
                    // chosen button into a retry or a give-up.
                    default:
                        this.state = State.ErrorJoinRoom;

                        string strError = ResourceManager.CommonTextTable.GetFormatText("BattleResumeErrorConnectRoom");
                        UI.PopUpInfo popupInfo = new UI.PopUpInfo(UI.EPopUpLayout.Button2, strError);
                        EngineSingleton<UIManager>.Instance.ShowPopUpWindow(popupInfo, true, false);

                        this.multiBattleResumeMenu.ProgressDispRoot.SetText(string.Empty);
                        break;
                }

                // Runs on both failure branches, so the connecting indicator disappears while the
                // popup is open.
                EngineSingleton<UIManager>.Instance.GetSystemUi().ConnectingUi.FadeOut();
            }

            return false;
        }

        /// <summary>
        /// The checks run in a fixed order: StartResume received, room lost, deadline passed, room
        /// player settings missing, GameEnd received, then the master-client broadcast. A received
        /// StartResume therefore wins even after the deadline has passed, and the wait for player
        /// settings is still bounded by the deadline.
        /// </summary>
        private bool OnWaitStartRestartCommand()
        {
            PhotonClient photonClient = EngineSingleton<PhotonManager>.Instance.Client;

            if (this.getStartResumeCommand)
            {
                // バトルレジュームコマンド受信完了。
                photonClient.OnPlayerStateCommandAction -= this.OnPlayerStateCommandEvent;

                ulong battleId = MachikoroClient.BattleParams.BattleId;
                // The battle is rebuilt from the locally kept settings, the room's decompressed
                // command history and the room's battle model.
                BattleResume battleData = new BattleResume()
                {
                    Settings = MachikoroClient.BattleParams.BattleSettings,
                    Commands = BattleCommand.DecompressCommandArray(photonClient.RoomBattleCommandHistry),
                    Model = photonClient.RoomBattleModel,
                };

                // The battle is set up for resume before the resume web API is called.
                EngineSingleton<Machikoro.MachikoroClient>.Instance.SetupBattleForResume(battleId, battleData);
                // レジューム情報を正式更新する。
                if (!RetriveBattleProfiles())
                {
                    // レジューム情報の更新に失敗したので一応ギブアップAPI呼んどく。
                    GiveUpResume();
                }

                return true;
            }
            else
            {
                // A null room means the connection dropped during the wait; the two-button popup
                // offers a retry or a give-up.
                if (photonClient.CurrentRoom == null)
                {
                    // エラーを通知する。
                    this.state = State.ErrorJoinRoom;

                    string strError = ResourceManager.CommonTextTable.GetFormatText("BattleResumeConfirmDisconnect");
                    UI.PopUpInfo popupInfo = new UI.PopUpInfo(UI.EPopUpLayout.Button2, strError);
                    EngineSingleton<UIManager>.Instance.ShowPopUpWindow(popupInfo, true, false);

                    this.multiBattleResumeMenu.ProgressDispRoot.SetText(string.Empty);
                }
                else if (Time.realtimeSinceStartup >= this.limitTimeOfWaitStartResumeCommand)
                {
                    // タイムアウトです。エラーを通知する。
                    this.state = State.ErrorJoinRoom;

                    string strError = ResourceManager.CommonTextTable.GetFormatText("BattleResumeErrorConnectRoom");
                    UI.PopUpInfo popupInfo = new UI.PopUpInfo(UI.EPopUpLayout.Button2, strError);
                    EngineSingleton<UIManager>.Instance.ShowPopUpWindow(popupInfo, true, false);

                    this.multiBattleResumeMenu.ProgressDispRoot.SetText(string.Empty);
                }
                else
                {
                    // タイミングの問題でルームプレイヤー情報が初期化されていない場合はリトライさせる。
                    if (photonClient.RoomPlayerSettings == null)
                    {
                        // Returning here repeats the check next frame. The deadline check above
                        // still ends this wait.
                        return false;
                    }

					if (this.getGemeEndCommand)
					{
						// すでにマスタークライアントからゲーム終了が送られてきている。（通信ラグで未着だった。）
						this.state = State.ErrorAlreadyEndBattle;

						// The player leaves the room and disconnects before the save data is
						// cleared, because the battle cannot continue.
						photonClient.LeaveRoom();
						photonClient.DisconnectProcess();

                        EngineSingleton<BattleResumeDataManager>.Instance.ClearAllSaveData();

                        string strCommonError = ResourceManager.CommonTextTable.GetFormatText("BattleResumeErrorAlreadyBattleEnd");
                        UI.PopUpInfo popupInfoError = new UI.PopUpInfo(UI.EPopUpLayout.Button1, strCommonError);
                        EngineSingleton<UIManager>.Instance.ShowPopUpWindow(popupInfoError, true, false);

                        this.multiBattleResumeMenu.ProgressDispRoot.SetText(string.Empty);
                    }
                    else
                    {

                        // マスタークライアントならバトルレジュームコマンドを送る。
                        if (photonClient.LocalPlayer.IsMasterClient == true)
                        {
                            // Only the master client sends StartResume, once per rejoin attempt;
                            // this flag is cleared when a retry starts the rejoin again.
                            if (this.broadcastStartResumeCommand == false)
                            {
                                // 自分の順番番号を探す。
                                int seatIndex = -1;
                                // The seat index is the position of this player's id in the
                                // battle's PlayerSettings. If the id sits at index 2,
                                // StartResume.Create(2, 2) is sent; if it is absent, -1 is sent.
                                ulong ownUserId = MachikoroClient.ViewModel.PlayerInfo.PlayerId;
                                BattleSettings settings = MachikoroClient.BattleParams.BattleSettings;
                                BattlePlayerSettings[] settingArray = settings.PlayerSettings;

                                for (int i = 0; i < settingArray.Length; ++i)
                                {
                                    if (settingArray[i].PlayerId == ownUserId)
                                    {
                                        seatIndex = i;
                                        break;
                                    }
                                }

                                // バトルレジュームの振る舞いを要求する。
                                photonClient.EventPlayerStateCommand(Machikoro.Battle.Command.StartResume.Create(seatIndex, seatIndex));

                                // Later frames skip the send and only wait for the StartResume
                                // flag, a lost room or the deadline.
                                this.broadcastStartResumeCommand = true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Waits while the popup is still showing. Yes returns to MultiBattleResume, which resets
        /// the flags and rejoins again; any other button calls the give-up API.
        /// </summary>
        private bool OnErrorJoinRoom()
        {
            if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
            {
                return false;
            }

            bool pressRetry = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal) == EButtonID.Common_Window_Yes;
            if (pressRetry)
            {
                this.state = State.MultiBattleResume;
            }
            else
            {
                // 撤退する。
                this.GiveUpResume();
            }

            return true;
        }

        /// <summary>
        /// The one-button popup only informs the player, so once it closes the give-up API is
        /// always called.
        /// </summary>
        private bool OnErrorAlreadyEndBattleRoom()
        {
            if (EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
            {
                return false;
            }

            this.GiveUpResume();

            return true;
        }

        /// <summary>
        /// Moves to WaitRetriveBattleProfiles only if ExecWebApiTask accepts the task; on false the
        /// state is left unchanged for the caller to handle.
        /// </summary>
        private bool RetriveBattleProfiles()
        {
            WebApi.ResumeBattleRoomTask task = new WebApi.ResumeBattleRoomTask();

            if (this.ExecWebApiTask(task))
            {
                state = MultiBattleResumeView.State.WaitRetriveBattleProfiles;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the state to None first, so if the task cannot be started again, Tick stays idle.
        /// On success, Resumes is set to true before OnBack so the result can be read after
        /// leaving; otherwise the task is started again.
        /// </summary>
        private bool OnRetriveBattleProfiles()
        {
            this.state = State.None;

            WebApi.WebApiTask task = WebApi.WebApiManager.WebApiTask;
            if (task != null && task.IsSucceeded)
            {
                this.multiBattleResumeMenu.ProgressDispRoot.SetText(ResourceManager.CommonTextTable.GetFormatText("BattleResumeCompleteConnection"));
                this.viewModel.Resumes = true;
                this.OnBack();

                return true;
            }

            this.RetriveBattleProfiles();

            return false;
        }

        /// <summary>
        /// Reports the battle as a failed multiplayer result by its id. The state moves to
        /// GiveUpApi only when ExecWebApi accepts the call.
        /// </summary>
        private bool GiveUpResume()
        {
            ulong battleId = MachikoroClient.BattleParams.BattleId;
            WebApi.BattleMultiFailResult api = new WebApi.BattleMultiFailResult(battleId);

            if (this.ExecWebApi(api))
            {
                this.state = State.GiveUpApi;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Goes back on success; otherwise it calls the give-up API again, passing through None
        /// first as OnRetriveBattleProfiles does.
        /// </summary>
        private bool OnGiveUpResume()
        {
            this.state = State.None;

            WebApi.WebApiBase webApi = WebApi.WebApiManager.WebApi;
            if (webApi != null && webApi.IsSucceeded)
            {
                this.OnBack();

                return true;
            }

            this.GiveUpResume();

            return false;
        }

        /// <summary>状態</summary>
		private enum State
		{
			None,						//!< なし
			MultiBattleResume,
            /// <summary>
            /// Polls the rejoin result.
            /// </summary>
            WaitRejoinRoom,
            /// <summary>
            /// Waits for StartResume, GameEnd, a disconnect or the deadline.
            /// </summary>
            WaitStartResumeCommand,
            WaitRetriveBattleProfiles,
            /// <summary>
            /// A two-button popup is open that offers a retry or a give-up.
            /// </summary>
            ErrorJoinRoom,
            ErrorAlreadyEndBattle,      //!< すでにこのゲームの終了メッセージを受け取っていた
			GiveUpApi                   //!< ギブアップAPI
		}
	}
}
