/*
 * Holds the data a player profile screen shows and builds the list of sub-menu buttons for it.
 * Setup is called first: it stores the profile type and flags, then RefreshPlayerProfile copies
 * identity, friend, mute and cheer state plus the all-time and weekly battle records out of the
 * wrapped profile model, and finally calls CreateButtonList. CreateButtonList chooses button types
 * from the profile type, ownership, chat readiness, friend, team and mute state, and
 * CreateButtonListBase turns them into ProfileButtonData entries titled from the HomeSubMenu text
 * table. Most other properties read straight through to the wrapped profile model, so they need
 * Setup to have run. Replay entries live in a separate list that RefreshReplayList rebuilds from
 * the client.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UI;
using Machikoro;

namespace UiScene
{
	/// <summary>
	/// One set of battle counts. RefreshPlayerProfile fills one instance from the all-time figures
	/// and one from the weekly figures; BattleCount is the overall number of battles across all
	/// modes.
	/// </summary>
	public class BattleRecord
	{
		public int BattleCount = 0;

		// 勝利数
		public int BattleWinCount = 0;

		// 4人戦
		// 対戦数
		public int Battle4PlayersBattleCount = 0;
		// 勝利数
		public int Battle4PlayersWinCount = 0;
		// 2位
		public int Battle4PlayersSecondCount = 0;
		// 3位
		public int Battle4PlayersThirdCount = 0;

		// 2人戦
		// 対戦数
		public int Battle2PlayersBattleCount = 0;
		// 勝利数
		public int Battle2PlayersWinCount = 0;

		// 団体戦
		// 対戦数
		public int BattleTeamBattleCount = 0;
		// 勝利数
		public int BattleTeamWinCount = 0;
	}

	public class PlayerProfileViewModel : UiSceneViewModel
	{
		//-------------------------------------------------------------------
		// プロフィールサブメニュー関連

		// サブ画面 ボタンデータ
		private List<ProfileButtonData> buttonDataList = new List<ProfileButtonData>();

		// リプレイのリスト
		List<Replay> replayList = new List<Replay>();

		//-----------------------------------------------------
		// プロフィールタイプ(Home/戦闘)
		public ProfileType ProfileType { get; private set; }

		//-----------------------------------------------------
		// 戦闘データ
		public Machikoro.Battle.BattleContext BattleContext { get; private set; }

		//-----------------------------------------------------
		// 戦闘シーンのコントローラーオブジェクトへの参照
		public BattleScene BattleScene { get; private set; }		

		/// <summary>
		/// The profile model that the pass-through properties read from; it stays null until Setup
		/// or RefreshPlayerProfile(profile, state) assigns it, so those properties must not be read
		/// before then.
		/// </summary>
		private Machikoro.PlayerProfileViewModel ViewModel;
		//-----------------------------------------------------
		// 自分のプロフィールか
		public bool IsMyProfile { get; private set; }

		//-----------------------------------------------------
		// ユーザーを覗けるか
		public bool CanViewPlayerIndex { get; private set; }

		//-----------------------------------------------------
		// 編集可能かどうか
		public bool IsEditable { get; private set; }

		//-----------------------------------------------------
		// フレンドかどうか
		public bool IsFriend
		{
			// Derived from FriendState, which Setup takes from the profile model and
			// RefreshFriendState can later replace from the client's friend lists.
			get { return FriendState == Machikoro.FriendState.friends; }
		}

		//-----------------------------------------------------
		// 街へ行けるか
		public bool CanGoTown { get; private set; }
		
		//-----------------------------------------------------
		// リプレイ再生できるか
		public bool CanPlayReplay { get; private set; }

		//-----------------------------------------------------
		// チーム所属しているか
		public bool HasTeam
		{
		    get {return ViewModel.IsJoinedTeam;}
		}
		//-----------------------------------------------------
		// 所属状態
		public Machikoro.TeamMemberStatus TeamJoinStatus
		{
		     get {return ViewModel.MyTeamMemberStatus;}
		}

        // チーム情報の表示で、チーム情報に飛べるタイミングかどうか
		public bool IsEnableOpenTeamInfo
		{
            // Team info can be opened from a profile only on the home screen, not from a battle or
            // other screen.
            get { return ProfileType == ProfileType.HomeProfile; }
		}

		//-----------------------------------------------------
		// 対戦開始するクエストのID
		public int QuestId { get; private set; }

		//-----------------------------------------------------
		// AIのID
		public int AiId { get; private set; }
		//-----------------------------------------------------
		// AIのIDを外から書き変え可能にする
		public void SetAiId(int aiId)
		{
			AiId = aiId;
		}

		//-----------------------------------------------------
		public Machikoro.PlayerProfileViewModel ProfileModel
		{
			get {return ViewModel;}
	    }

		//-----------------------------------------------------
		// シーン名からプロフィールタイプを取得
		public ProfileType GetProfileTypeToSceneName(string sceneName)
		{
			// Exact, case-sensitive match: "Battle" gives BattleProfile, while any other name,
			// null included, falls through to OtherProfile.
			if (sceneName == "Home")
			{
				return ProfileType.HomeProfile;
			}
			else if (sceneName == "Battle")
			{
				return ProfileType.BattleProfile;
			}
			else
			{
				return ProfileType.OtherProfile;
			}
		}

		//-----------------------------------------------------
		// サブ画面ボタンデータリストを取得
		public List<ProfileButtonData> SubMenuButtonList
		{
			// The same list object is returned each time; CreateButtonListBase clears and refills
			// it in place, so a reference held by the view sees rebuilt buttons.
			get { return buttonDataList; }
		}

		//-----------------------------------------------------
		// プレイヤーId
		public ulong PlayerId
		{
			get { return ViewModel.PlayerId; }
		}

		//-----------------------------------------------------
		// 検索用プレイヤーId
		public string PlayerSearchId
		{
			get { return ViewModel.PlayerSearchId; }
		}

		//-----------------------------------------------------
		// プレイヤー名
		public string PlayerName
		{
			get { return ViewModel.Name; }
		}

		//-----------------------------------------------------
		// プレイヤーのコメント
		public string PlayerComment
		{
			get { return ViewModel.Comment; }
		}

		//-----------------------------------------------------
		// 称号カードのID
		public int PlayerTitleId
		{
			get { return ViewModel.PlayerTitleId; }
		}

		//-----------------------------------------------------
		// アバターのID
		public int AvatarId
		{
			get { return ViewModel.AvatarId; }
		}

		//-----------------------------------------------------
		// プレイヤーのレベル
		public int PlayerLv
		{
			get { return ViewModel.Level; }
		}

		//-----------------------------------------------------
		// リング
		public Machikoro.RankingLeagueType RankingLeague
		{
			get { return ViewModel.Ranking.League; }
		}

		//-----------------------------------------------------
		// グループ
		public int RankingGroup
		{
			get { return ViewModel.Ranking.GroupId; }
		}

		//-----------------------------------------------------
		// 順位
		public int RankingPlacement
		{
			get { return ViewModel.Ranking.Rank; }
		}

		//-----------------------------------------------------
		// ポイント
		public int RankingPoint
		{
			get { return ViewModel.Ranking.Point; }
		}

		//-----------------------------------------------------
		// ベストリング
		public Machikoro.RankingLeagueType RankingRankBest
		{
			get { return ViewModel.RankingBest.League; }
		}

		//-----------------------------------------------------
		// ベストグループ順位
		public int RankingPlacementBest
		{
			get { return ViewModel.RankingBest.Rank; }
		}

		//-----------------------------------------------------
		// ベストポイント
		public int RankingPointBest
		{
			get { return ViewModel.RankingBest.Point; }
		}

		//-----------------------------------------------------
		// 勝率
		public int WinParcentage
		{
			get { return ViewModel.BattleRecord.WinPercentage; }
		}

		//-----------------------------------------------------
		// チームID
		public ulong TeamId
		{
			get { return ViewModel.TeamId; }
		}

		//-----------------------------------------------------
		// チーム名
		public string TeamName
		{
			get { return ViewModel.TeamName; }
		}

		//-----------------------------------------------------
		// チームのリーグ
		public Machikoro.RankingLeagueType TeamRankingRank
		{
			get { return ViewModel.TeamRankingLeague; }
		}

		//-----------------------------------------------------
		// チームの順位
		public int TeamRankingPlacement
		{
			get { return ViewModel.TeamRankingPlacement; }
		}
		//-----------------------------------------------------
		// チームメンバーの状態
		public Machikoro.TeamMemberStatus TeamMemberStatus
		{
			 get { return ViewModel.TeamMemberStatus; }
		}

		//-----------------------------------------------------
		// 相手側でのフレンド状態
		public Machikoro.FriendState FriendState { get; private set; }

		//-----------------------------------------------------
		// 応援ポイント
		public int FriendPoint
		{
			get { return ViewModel.FriendPoint; }
		}

		//-----------------------------------------------------
		// 応援ポイント最大値
		public int MaxFriendPointNum
		{
			// Comes from the global game config, so it is the same for every profile shown.
			get { return Machikoro.MachikoroClient.GameConfig.MaxFriendPointNum; }
		}

		//-----------------------------------------------------
		// ヘルパーカード
		public Machikoro.CardViewModel HelpCard
		{
			get
			{
				return ViewModel.HelperCard;
			}
		}

		//-----------------------------------------------------
		// アバターがつけているカードのId
		public int AvatarCardId
		{
			get { return ViewModel.AvatarCardId; }
		}

		//-----------------------------------------------------
		// ミュート状態かどうか
		public bool IsMute { get; private set; }

		//-----------------------------------------------------
		// 応援ボタンが押せるか
		public bool CanCheered { get; private set; }

		// 自動プレイ可能か
		public bool CanAutoPlay { get; private set; }

		//---------------------- Battle Record ---------------------

		//-----------------------------------------------------
		// 直近戦績
		public BattleRecord CurrentBattleRecord { get; private set; }

		//-----------------------------------------------------
		// 通算戦績
		public BattleRecord TotalBattleRecord { get; private set; }

		//-----------------------------------------------------
		public int GetReplayCount()
		{
			return replayList.Count;
		}
		public Replay GetReplayData(int index)
		{
			// Out-of-range indexes give null instead of throwing; with 3 replays, 0 to 2 are valid
			// and -1 or 3 return null.
			if (index < 0 || replayList.Count <= index)
			{
				return null;
			}

			return replayList[index];
		}
		public void ResetReplayData()
		{
			replayList.Clear();
		}
		public void AddReplayData(Replay replay)
		{
			replayList.Add(replay);
		}
		
		/// <summary>
		/// Replaces the wrapped model and recomputes every derived flag. ProfileType must already
		/// be set, because IsEditable and the button list built at the end depend on it.
		/// </summary>
		public void RefreshPlayerProfile(Machikoro.PlayerProfileViewModel profile, Machikoro.FriendState friendState)
        {
			this.ViewModel = profile;
			// Compares the shown player's id with the logged-in player's id from the client view
			// model.
			this.IsMyProfile = PlayerId == Machikoro.MachikoroClient.ViewModel.PlayerInfo.PlayerId;
			// Editing is allowed only for the player's own profile opened on the home screen.
			this.IsEditable = ProfileType == ProfileType.HomeProfile && IsMyProfile;
			this.FriendState = friendState;
			this.IsMute = Machikoro.MachikoroClient.ViewModel.IsMutedPlayer(PlayerId);
			// The cheer button is allowed only when the profile model does not report the player
			// as already cheered.
			this.CanCheered = !ViewModel.Cheered;

			// 全期間の成績
			var count = ViewModel.BattleRecord.Count;
			var winCount = ViewModel.BattleRecord.WinCount;
			var Record4 = ViewModel.BattleRecord.FourPlayers;
			var Record2 = ViewModel.BattleRecord.TwoPlayers;
			var TeamRecord = ViewModel.BattleRecord.TeamRecord;

			// Index 1 of GetRankCount fills the second-place count and index 2 the third, so the
			// rank index counts first place as 0; the weekly record below uses the same indexes.
			TotalBattleRecord = new BattleRecord()
			{
				// 総合戦績
				BattleCount = count,
				BattleWinCount = winCount,

				// 4人戦
				Battle4PlayersBattleCount = Record4.BattleCount,
				Battle4PlayersWinCount = Record4.WinCount,
				Battle4PlayersSecondCount = Record4.GetRankCount(1),
				Battle4PlayersThirdCount = Record4.GetRankCount(2),

				// 2人戦
				Battle2PlayersBattleCount = Record2.BattleCount,
				Battle2PlayersWinCount = Record2.WinCount,

				// 団体戦
				BattleTeamBattleCount = TeamRecord.BattleCount,
				BattleTeamWinCount = TeamRecord.WinCount,
			};

			// 直近(週間)の成績
			var countWeekly = ViewModel.BattleRecord.CountWeekly;
			var winCountWeekly = ViewModel.BattleRecord.WinCountWeekly;
			var Record4Weekly = ViewModel.BattleRecord.FourPlayersWeekly;
			var Record2Weekly = ViewModel.BattleRecord.TwoPlayersWeekly;
			var TeamRecordWeekly = ViewModel.BattleRecord.TeamWeekly;

			// Built field for field like the total record, but from the weekly counterparts of
			// each count.
			CurrentBattleRecord = new BattleRecord()
			{
				// 総合戦績
				BattleCount = countWeekly,
				BattleWinCount = winCountWeekly,

				// 4人戦
				Battle4PlayersBattleCount = Record4Weekly.BattleCount,
				Battle4PlayersWinCount = Record4Weekly.WinCount,
				Battle4PlayersSecondCount = Record4Weekly.GetRankCount(1),
				Battle4PlayersThirdCount = Record4Weekly.GetRankCount(2),

				// 2人戦
				Battle2PlayersBattleCount = Record2Weekly.BattleCount,
				Battle2PlayersWinCount = Record2Weekly.WinCount,

				// 団体戦
				BattleTeamBattleCount = TeamRecordWeekly.BattleCount,
				BattleTeamWinCount = TeamRecordWeekly.WinCount,
			};

			// サブメニューリストをつくる
			CreateButtonList();
		}
        /// <summary>
        /// Re-reads the friend state from the client's lists, then runs the full refresh again with
        /// the model already held, so a model must have been set by an earlier Setup.
        /// </summary>
        public void RefreshPlayerProfile()
        {
			RefreshFriendState();
			RefreshPlayerProfile(ViewModel, this.FriendState);
		}

		/// <summary>
		/// Checks the lists in a fixed order (friends, requesting, requested), and the first list
		/// that contains PlayerId decides the state; a null list is skipped. A player found in both
		/// the friend list and the requested list ends up as friends.
		/// </summary>
		private void RefreshFriendState()
        {
			// フレンドなら
			var friendList = Machikoro.MachikoroClient.ViewModel.FriendList;
			if (friendList != null && friendList.Any(a => a.Id == PlayerId))
            {
				this.FriendState = Utils.ToEnum<Machikoro.FriendState>(Machikoro.FriendState.friends.ToString());
				return;
			}

			// フレンド申請中なら
			var requestingList = Machikoro.MachikoroClient.ViewModel.FriendRequestingList;
			if (requestingList != null && requestingList.Any(a => a.Id == PlayerId))
			{
				this.FriendState = Utils.ToEnum<Machikoro.FriendState>(Machikoro.FriendState.requesting.ToString());
				return;
			}

			// フレンド承認待ちなら
			var requestedList = Machikoro.MachikoroClient.ViewModel.FriendRequestedList;
			if (requestedList != null && requestedList.Any(a => a.Id == PlayerId))
			{
				this.FriendState = Utils.ToEnum<Machikoro.FriendState>(Machikoro.FriendState.requested.ToString());
				return;
			}
			// The cheer state is refreshed only when the player is in none of the three lists,
			// before the state is set to nothing. RefreshPlayerProfile reads the model's Cheered
			// flag after this has run.
			UpdateCanCheered();
			this.FriendState = Machikoro.FriendState.nothing;
		}

		//-----------------------------------------------------
		// 応援結果状態更新
		private void UpdateCanCheered()
		{
			// Battle profiles never update the cheer state.
			if( ProfileType == ProfileType.BattleProfile )
			{
				return;
			}
			ViewModel.UpdateCheerState();
		}

		/// <summary>
		/// The local list is the client's replay list. Each entry is wrapped in a new Replay and
		/// added through AddReplayData after the old entries are cleared.
		/// </summary>
		public void RefreshReplayList()
		{
			ResetReplayData();
			var replayList = Machikoro.MachikoroClient.ViewModel.ReplayList;
			for (var i = 0; i < replayList.Count; i++)
			{
				var replay = new Replay(replayList[i]);
				AddReplayData(replay);
			}
		}
		/// <summary>
		/// Order matters: ProfileType and the flags are stored before RefreshPlayerProfile builds
		/// the buttons, and CanViewPlayerIndex is set after it because it needs IsMyProfile.
		/// QuestId is -1 when there is no battle context. The AI id starts at startAiId, which
		/// defaults to 1.
		/// </summary>
		public void Setup(Machikoro.PlayerProfileViewModel profile, ProfileType profileType, bool canGoTown, bool canPlayReplay, Machikoro.Battle.BattleContext battleContext = null, int startAiId = 1)
		{
			this.ProfileType = profileType;
			this.CanGoTown = canGoTown;
			this.CanPlayReplay = canPlayReplay;
			this.BattleContext = battleContext;
			this.QuestId = BattleContext == null ? -1 : BattleContext.Settings.QuestId;
			this.SetAiId(startAiId);
			RefreshPlayerProfile(profile, profile.FriendState);
			// IsMyProfile is set by RefreshPlayerProfile above, for this profile.
			this.CanViewPlayerIndex = profileType != ProfileType.BattleProfile || IsMyProfile;
			// Reset to true on each Setup; only a tutorial whose controller sets NoAutoPlay clears
			// it.
			CanAutoPlay = true;

			if (BattleContext == null)
			{
				BattleScene = null;
			}
			else
			{
				// The as-cast leaves BattleScene null when the engine's current scene is not a
				// BattleScene.
				var battle = Engine.SceneBase as BattleScene;
				BattleScene = battle;

				//チュートリアル中は自動スキップ禁止
				if (BattleContext.TutorialController != null)
				{
					if (BattleContext.TutorialController.NoAutoPlay)
					{
						CanAutoPlay = false;
					}
				}
			}
		}
		//----------------------------------------------------
		// サブメニューボタン更新
		public void UpdateButtonList()
		{
			CreateButtonList();
		}

		//-----------------------------------------------------
		// サブメニューボタンの生成
		private void CreateButtonList()
		{
			// Button order in this list becomes each button's display index.
			List<ProfileButtonType> profileButtonType = new List<ProfileButtonType>();

			// チャット使用の可否
			var canUseChat = false;
			// Chat counts as usable only when the chat manager is initialized, authenticated and
			// not in an error state.
			if (EngineSingleton<Machikoro.ChatManager>.Instance.initialized &&
				EngineSingleton<Machikoro.ChatManager>.Instance.IsAuthed &&
				!EngineSingleton<Machikoro.ChatManager>.Instance.IsError)
			{
				canUseChat = true;
			}

			// Battle profiles add no buttons, so the list is rebuilt empty.
			if (ProfileType == ProfileType.BattleProfile)
			{//戦闘用メニュー
			}
			else if (ProfileType == ProfileType.OtherProfile)
			{//閲覧用クリック時のメニュー
				// IDコピーボタン
				profileButtonType.Add(ProfileButtonType.CopyId);
				if( IsMyProfile == false && canUseChat == true )
				{//チャット可能で自分の場合はチャットを出さない
					profileButtonType.Add( ProfileButtonType.SendChat );
				}
			}
			else if (ProfileType == ProfileType.HomeProfile)
			{//編集時用クリック時のメニュー
				// On the home screen the player's own profile offers only ID copy.
				if (IsMyProfile)
				{// 自分の場合

					// IDコピーボタン
					profileButtonType.Add(ProfileButtonType.CopyId);
				}
				else
				{//相手の場合

					// IDコピーボタン
					profileButtonType.Add(ProfileButtonType.CopyId);

					// チャットボタン
					if (canUseChat == true)
					{
						profileButtonType.Add( ProfileButtonType.SendChat );
					}


					// Gotoタウンボタン
					if (CanGoTown)
					{
						profileButtonType.Add(ProfileButtonType.GotoTown);
					}

					// 応援ボタン
					if (IsFriend)
					{
						if (CanCheered)
						{
							profileButtonType.Add(ProfileButtonType.Assist);
						}
					}
					else if (FriendState == Machikoro.FriendState.requesting)
					{
						profileButtonType.Add(ProfileButtonType.ApplyFriendWithdraw);
					}
					else
					{
						profileButtonType.Add(ProfileButtonType.ApplyFriend);
					}
				
					// 自分が相手のチームメンバーを管理できる場合
					if (CanTeamMemberManage())
					{
						// メンバー管理ボタン
						profileButtonType.Add(ProfileButtonType.MemberManaged);
					}
					//相手が自分のチームに所属申請していた時
					else if (CanPermitTeam())
					{
						// 申請承認、拒否ボタン
						profileButtonType.Add(ProfileButtonType.PermissionTeam);
						// Approve and reject are always offered together. The surrounding else-if
						// chain adds at most one team action, checked in this order: member
						// management, join approval, invitation, then invite cancel, which also
						// requires CanManageTeam.
						profileButtonType.Add(ProfileButtonType.RejectTeam);
					}
					// 自分のチームに招待していない場合
					else if (CanInvateTeam())
					{
						// 招待ボタン
						profileButtonType.Add(ProfileButtonType.InviteTeam);
					}
					// 自分のチームに招待している場合
					else if (IsInvatingTeam() && CanManageTeam())
					{
						// 招待取消ボタン
						profileButtonType.Add(ProfileButtonType.CancelInviteTeam);
					}

					// ミュートするボタン
					if (IsMute)
					{
						// The mute button toggles: release when already muted, mute otherwise.
						profileButtonType.Add(ProfileButtonType.ReleaseMute);
					}
					else
					{
						profileButtonType.Add(ProfileButtonType.Mute);
					}

					// 不正報告ボタン
					profileButtonType.Add(ProfileButtonType.NoticeBreach);
				}
			}
			// For a home-screen non-friend with chat ready, town access, no team action and no
			// mute, the list is CopyId, SendChat, GotoTown, ApplyFriend, Mute, NoticeBreach,
			// giving indexes 0 to 5.
			CreateButtonListBase(profileButtonType);
		}

		private bool CanInvateTeam()
		{
			return ViewModel.CanInviteTeam;
        }

		private bool IsInvatingTeam()
		{
			return ViewModel.IsInvitingMyTeam;
	    }

		// 相手に対して、自分がチームメンバーを管理できるかどうか
		private bool CanTeamMemberManage()
		{
			return ViewModel.CanTeamMemberManage;
		}

		// 自分がチームリーダーで相手からのチームへの加入申請を承認できるかどうか
		private bool CanPermitTeam()
		{
			return ViewModel.CanPermit;
		}

		// 自分がチームメンバーを管理できる立場かどうか
		private bool CanManageTeam()
		{
			// Looks up the logged-in player's own entry in the client's current team and asks its
			// member status whether it can manage members.
			var model = Machikoro.MachikoroClient.ViewModel;
			var myPlayer = model.MyTeam.GetMemberById(model.PlayerInfo.PlayerId);
			return myPlayer.TeamMemberStatus.CanManageTeamMember();
		}


		//-----------------------------------------------------
		// サブメニューボタンの生成
		private void CreateButtonListBase(List<ProfileButtonType> buttonList)
		{
			// With a null input the previous buttons are left untouched instead of being cleared.
			if (buttonDataList == null || buttonList == null)
			{
				return;
			}

			// リストをクリアする
			buttonDataList.Clear();

			// メニュー表示の文字列を取得
			TextTable txt = ResourceManager.GetTextTable(ResourceManager.ETextTable.HomeSubMenu);

			// Each entry's index is its position in the input list, and its title key is
			// "ProfileMenu_" plus the enum name, for example "ProfileMenu_CopyId".
			for (int i = 0; i < buttonList.Count; ++i)
			{
				ProfileButtonData buttonData = new ProfileButtonData();
				buttonData.index = i;
				buttonData.buttonType = buttonList[i];
				string key = "ProfileMenu_" + buttonData.buttonType.ToString();
				buttonData.title = txt.GetText(key);
				buttonDataList.Add(buttonData);
			}
		}
	}
}
