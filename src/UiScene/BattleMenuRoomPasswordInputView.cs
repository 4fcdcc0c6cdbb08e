/*
 * Runs the room passcode keypad scene in one of two modes. In the first mode it searches for a
 * friend room by passcode; in the second it sets a passcode and creates a friend room. Keypad
 * clicks edit the passcode held in the view model and refresh the widget. The join and invite
 * buttons set a private state, and Tick advances that state one step per frame while this scene is
 * on top. A successful search opens the friend room list scene, and a created room opens the quest
 * info scene. While a search or room creation is pending, clicks are swallowed so a second request
 * cannot start.
 */
#pragma warning disable 1591
using UI;
using UnityEngine;

namespace UiScene
{
	public class BattleMenuRoomPasswordInputView : HeaderMenuViewBase
	{
		private BattleMenuRoomPasswordInputViewModel viewModel;
		private BattleMenuUi battleMenu;

		/// <summary>
		/// Shared between OnButtonClicked, which starts requests, and Tick, which advances them;
		/// Init resets it to None.
		/// </summary>
		private State state;
		private enum State
		{
			Wait,
			None,
			SearchRoom,
			SearchError,						// 部屋検索失敗

			SetPasscode,						// パスコード設定
			SetPasscodeError,					// パスコード設定失敗
			SetPasscodeSucceeded,				// パスコード設定成功

			CreatingFriendRoom,

			End,
		}

		/// <summary>
		/// Copies the view model's passcode into the input widget. The placeholder is shown only
		/// while the passcode is null or empty, and the text object is shown otherwise. It is
		/// called after every edit and from Init and FadeIn so the widget does not show an old
		/// value.
		/// </summary>
		private void updateText()
		{
			var isEmptyPasscode = string.IsNullOrEmpty( this.viewModel.Passcode );

			var input = this.battleMenu.RoomPasscodeInput;

			input.RoomPasscodePlaceholder.gameObject.SetActive( isEmptyPasscode );
			input.RoomPasscodeText.gameObject.SetActive( !isEmptyPasscode );

			input.RoomPasscodeText.text = this.viewModel.Passcode;



			bool hasInputPasscode = this.viewModel.HasInputPasscode;

			// Each button is assigned twice and the second assignment wins, so both the search and
			// create buttons end up interactable exactly when HasInputPasscode is true.
			input.SearchRoomButton.interactable = !hasInputPasscode;
			input.SearchRoomButton.interactable = hasInputPasscode;

			input.CreateRoomButton.interactable = !hasInputPasscode;
			input.CreateRoomButton.interactable = hasInputPasscode;
		}
		/// <summary>
		/// Every other method dereferences viewModel and battleMenu, so they are set here first;
		/// PrevSceneId is taken from the view model rather than fixed in this class.
		/// </summary>
		protected override bool Init( bool isFirstFrame )
		{
			this.viewModel = GetViewModel<BattleMenuRoomPasswordInputViewModel>();
			this.battleMenu = UIManager.Instance.GetBattleMenuUi();

			this.state = State.None;

			this.PrevSceneId = this.viewModel.PrevSceneId;

			this.updateText();

			return true;
		}

		/// <summary>
		/// All setup runs on the first frame and the method returns true, so fade-in finishes in
		/// that frame.
		/// </summary>
		protected override bool FadeIn( bool isFirstFrame )
		{
			if( isFirstFrame )
			{
				// メニューを非表示
				var globalMenuUi = UIManager.Instance.GetGlobalMenuUi();
				if( globalMenuUi != null )
				{
					globalMenuUi.HeaderMenuRoot.ShowMenu( false );
				}

				// Any Mode other than SearchRoom, including unlisted values, falls to the default
				// case and gets the create-room layout.
				BattleMenuRoomPasscodeInput.ViewMode viewMode = BattleMenuRoomPasscodeInput.ViewMode.SearchRoom;
				switch( this.viewModel.Mode )
				{
					case PasscodeInputMode.SearchRoom:
						viewMode = BattleMenuRoomPasscodeInput.ViewMode.SearchRoom;
						break;

					default:
					case PasscodeInputMode.CreateFriendRoom:
						viewMode = BattleMenuRoomPasscodeInput.ViewMode.CreateRoom;
						break;
				}

				// This is set only inside the common menu branch, so the help tip below appears
				// only when the common menu UI exists and Mode is SearchRoom.
				bool isSearchRoom = false;

				var commonMenuUi = UIManager.Instance.GetCommonMenuUi();
				if( commonMenuUi != null )
				{
					string titleText = string.Empty;
					// There is no default case here, so a mode other than the two listed leaves
					// the title empty.
					switch( this.viewModel.Mode )
					{
						case PasscodeInputMode.SearchRoom:
							isSearchRoom = true;
							titleText = ResourceManager.CommonTextTable.GetText( "EnterRoom" );
							break;

						case PasscodeInputMode.CreateFriendRoom:
							titleText = ResourceManager.CommonTextTable.GetText( "SettingRoomPassword" );
							break;
					}

					commonMenuUi.TitleMenuRoot.SetTitle( titleText );
					commonMenuUi.TitleMenuRoot.ShowMenu( false, false );
				}

				this.battleMenu.RoomPasscodeInput.Show();

				// パスコード入力モード設定
				this.battleMenu.RoomPasscodeInput.SetViewMode( viewMode, 4 );

				// 表示更新
				this.updateText();

				// ヘルプ
				if( isSearchRoom )
				{
					if( Machikoro.TutorialManager.Instance.ShowsHelp( Machikoro.HelpFlags.FriendJoin ) )
					{
						Machikoro.TutorialManager.Instance.ShowHelp( "SceneTips_FriendBattle_Visitor_Password", Machikoro.HelpFlags.FriendJoin );
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Hides the global header again each time this scene returns to the top, as FadeIn did on
		/// entry.
		/// </summary>
		protected override void OnTopSceneChanged(bool isTopScene)
		{
			if (isTopScene)
			{
				// メニューを非表示
				var globalMenuUi = UIManager.Instance.GetGlobalMenuUi();
				if( globalMenuUi != null )
				{
					globalMenuUi.HeaderMenuRoot.ShowMenu( false );
				}
			}
		}

		/// <summary>
		/// Does nothing while another scene is on top, so pending results and messages wait until
		/// this scene is top again. Wait, None and End have no case and do nothing.
		/// </summary>
		protected override void Tick( bool isFirstFrame )
		{
			if(!IsTopScene)
			{
				return;
			}

			switch( this.state )
			{
				case State.SearchRoom:
					OnSearchRoom();
					break;

				// The message shows the entered passcode. The room is created only after this
				// message is dismissed, in the SetPasscodeSucceeded step.
				case State.SetPasscode:
					{
						var msg = ResourceManager.CommonTextTable.GetFormatText("BattleCreateRoomPassword",this.viewModel.Passcode);

						StartMessage( msg, UiSceneView.MessageButtonType.OneButton, UiSceneView.MessageErrorType.None );
						state = State.SetPasscodeSucceeded;
					}
					break;

				case State.SetPasscodeSucceeded:
					// メッセージウィンドウが表示終了まで待つ
					if( UIManager.Instance.IsShowingPopUpWindow( PopUpWindowType.Normal ) )
					{
						break;
					}

					// If CreateFriendRoom returns false, the state stays SetPasscodeSucceeded and
					// the next tick tries again.
					CreateFriendRoom();
					break;

				// Both error states fall back to None on the next tick, which re-enables the
				// keypad and keeps the typed passcode.
				case State.SearchError:
				case State.SetPasscodeError:
					// エラーメッセージを閉じたら、最初から
					this.state = State.None;
					break;

				case State.CreatingFriendRoom:
					OnCreateFriendRoom();
					break;
			}
		}

		/// <summary>
		/// The first frame hides the input and both menus and returns false. Later frames return
		/// true only once the title menu reports that it is closed.
		/// </summary>
		protected override bool FadeOut( bool isFirstFrame )
		{
			var commonMenuUi = UIManager.Instance.GetCommonMenuUi();
			var globalMenuUi = UIManager.Instance.GetGlobalMenuUi();

			if( isFirstFrame )
			{
				// あいことば入力終了
				this.battleMenu.RoomPasscodeInput.Hide();

				if( globalMenuUi != null )
				{
					// メニュー戻す
					globalMenuUi.HeaderMenuRoot.HideMenu();
				}

				if( commonMenuUi != null )
				{
					// メニュー戻す
					commonMenuUi.TitleMenuRoot.HideMenu( false );
				}
				return false;
			}
			else
			{
				if( !commonMenuUi.TitleMenuRoot.IsClosed() )
				{
					return false;
				}
			}

			return true;
		}

		public override void Uninit()
		{
			if( this.battleMenu.RoomPasscodeInput != null )
			{
				this.battleMenu.RoomPasscodeInput.Hide();
			}

			var globalMenuUi = UIManager.Instance.GetGlobalMenuUi();
			if( globalMenuUi != null )
			{
				globalMenuUi.HeaderMenuRoot.HideMenu();
			}

			var commonMenuUi = UIManager.Instance.GetCommonMenuUi();
			if( commonMenuUi != null )
			{
				// メニュー戻す
				commonMenuUi.TitleMenuRoot.HideMenu( true );
			}
		}

		public override bool OnButtonClicked( ButtonBase buttonPressed )
		{
			// Clicks during SearchRoom, SetPasscode, CreatingFriendRoom, End or Wait are reported
			// as handled but ignored.
			if( this.state != State.None &&
				this.state != State.SearchError &&
				this.state != State.SetPasscodeError &&
				this.state != State.SetPasscodeSucceeded )
			{
				return true;
			}

			// The base handler sees the click first; if it takes the click, the keypad never
			// receives it.
			if (base.OnButtonClicked(buttonPressed))
			{
				return true;
			}

			switch( buttonPressed.ButtonID )
			{
				case EButtonID.BattleMenuKeyNum0:
				case EButtonID.BattleMenuKeyNum1:
				case EButtonID.BattleMenuKeyNum2:
				case EButtonID.BattleMenuKeyNum3:
				case EButtonID.BattleMenuKeyNum4:
				case EButtonID.BattleMenuKeyNum5:
				case EButtonID.BattleMenuKeyNum6:
				case EButtonID.BattleMenuKeyNum7:
				case EButtonID.BattleMenuKeyNum8:
				case EButtonID.BattleMenuKeyNum9:
					AudioManager.PlaySystemSound( (int)Sound.SeId.SE_04 );
					{
						// Relies on KeyNum0 through KeyNum9 being consecutive enum values in
						// order; for example, KeyNum7 minus KeyNum0 gives 7, which is appended as
						// the text 7.
						int numInt = (int)buttonPressed.ButtonID - (int)EButtonID.BattleMenuKeyNum0;
						this.viewModel.AppendRoomPasscode( numInt.ToString() );
						this.updateText();
					}
					return true;

				case EButtonID.BattleMenuKeyBackSpace:
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_03);
					this.viewModel.DeleteRoomPasscode();
					this.updateText();
					return true;

				case EButtonID.BattleMenuJoinRoom:
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
					return SearchRoom();

				case EButtonID.BattleMenuRoomInvite:
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
					return SetPasscode();

				default:
					break;
			}

			return false;
		}

		public override bool OnButtonHeld( ButtonBase buttonPressed )
		{
			return false;
		}

		/// <summary>
		/// If the request cannot start, the state becomes SearchError, which Tick turns back into
		/// None on the next frame. The false return reports the click as not handled.
		/// </summary>
		private bool SearchRoom()
		{
			var task = this.viewModel.ApiTaskSearchFriendRoom();
			if( ExecWebApiTask( task ) )
			{
				this.state = State.SearchRoom;
				return true;
			}

			this.state = State.SearchError;
			return false;
		}

		/// <summary>
		/// Reads the result from the web API manager's current task. Any other outcome returns to
		/// None so the user can try again: a missing task, a task of another type, or IsSucceeded
		/// being false. The room list is given the passcode held by the task.
		/// </summary>
		private void OnSearchRoom()
		{
			var task = WebApi.WebApiManager.WebApiTask as WebApi.SearchFriendRoomTask;
			if( task != null && task.IsSucceeded )
			{
				int nextScene = 95;

				var model = GetViewModel<BattleMenuRoomListViewModel>( nextScene );
				model.Setup( Machikoro.QuestGroup.Friend, task.Passcode );
				ChangeNextScene( nextScene, false );
				this.state = State.End;
			}
			else
			{
				this.state = State.None;
			}
		}

		/// <summary>
		/// Opens the same friend room list as OnSearchRoom's success path, but with the passcode
		/// from the view model instead of from a search task.
		/// </summary>
		private void OpenFriendRoomList()
		{
			string passcode = this.viewModel.Passcode;

			int nextScene = 95;

			var model = GetViewModel<BattleMenuRoomListViewModel>( nextScene );
			model.Setup( Machikoro.QuestGroup.Friend, passcode );
			ChangeNextScene( nextScene, false );
			this.state = State.End;
		}

		/// <summary>
		/// Only switches state; the confirmation message is shown on the next Tick.
		/// </summary>
		private bool SetPasscode()
		{
			this.state = State.SetPasscode;
			return true;
		}

		/// <summary>
		/// Leaves the state unchanged when the view model returns no task or the task fails to
		/// start.
		/// </summary>
		private bool CreateFriendRoom()
		{
			var task = this.viewModel.ApiTaskMakeFriendRoom();
			if( task != null )
			{
				if( ExecWebApiTask( task ) )
				{
					this.state = State.CreatingFriendRoom;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// State is reset to None before any checks, so every outcome leaves the keypad usable
		/// again. A true return means the quest info scene was requested.
		/// </summary>
		private bool OnCreateFriendRoom()
		{
			this.state = State.None;

			var task = this.viewModel.MakeFriendRoomTask;
			if( task != null )
			{
				if( task.IsSucceeded )
				{
					int questId = task.QuestId;
					int deckIndex = Machikoro.MachikoroClient.ViewModel.CurrentDeckIndex;

					// A quest id of 0 or below causes no navigation.
					if (questId > 0)
					{
						int nextScene = 101;
						// Defaults to 90 and is replaced for ranking or event quest groups. The
						// event check runs second, so a group that is both ends at 91. A quest
						// missing from the database keeps 90.
						int topMenuScene = 90;

						Machikoro.QuestData quest = ResourceManager.QuestDatabase.GetQuest(questId);
						if (quest != null)
						{
							// ランキングバトルだったらメニューのランキング式にする
							if (Machikoro.QuestTypeUtil.IsRankingBattle(quest.QuestGroup))
							{
								// ランキングバトル
								topMenuScene = 88;
							}

							// クエストの内容
							if (Machikoro.QuestTypeUtil.IsEventQuest(quest.QuestGroup))
							{
								// イベントクエスト
								topMenuScene = 91;
							}
						}

						var model = GetViewModel<BattleMenuQuestInfoViewModel>( nextScene );
						model.Setup( topMenuScene, questId, deckIndex, this.viewModel.DifficlutyForRaid );

						ChangeNextScene( nextScene, false );

						return true;

					}
				}
			}

			return false;
		}
	}
}
