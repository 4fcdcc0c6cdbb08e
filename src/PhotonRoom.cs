/*
 * Runs Photon matchmaking for a Unity client as coroutines on one shared client from
 * PhotonManager. Each public entry method resets LastError to Busy and starts a coroutine. The
 * coroutine clears or reuses the current connection, joins the lobby, then joins, creates,
 * searches for or rejoins a room, polling the client's state once per frame until it settles.
 * Master and other clients coordinate only through room and player properties written on that
 * client: keys, player ids, timeouts, RoomError and RoomState. Callers read LastError, which stays
 * Busy until a coroutine records OK or the first specific failure. When a ranking room is full,
 * the master fixes the player slots, NPC list and random seed, and SyncPlayerSettings lets the
 * other clients wait for that.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon.LoadBalancing;
using LitJson;
using Machikoro;
using Machikoro.Battle;

public class PhotonRoom : EngineSingleton<PhotonRoom>
{
	/// <summary>
	/// DoublesPasscode is used to find and reopen two-versus-two ranking rooms. The two Started
	/// values overwrite a room's passcode through the ChangePasscode methods when a battle begins.
	/// After that, a search that compares against the old passcode no longer matches the room.
	/// </summary>
	public const string DoublesPasscode       = "doubles";
	public const string RaidStartedPasscode   = "RaidStarted";
	public const string FriendStartedPasscode = "FriendStarted";
	
	private const int ReunionAttemptLimitCount = 20;
	
	/// <summary>
	/// Result of the latest operation. ClearError writes it directly; every other write goes
	/// through the LastError setter and its rules.
	/// </summary>
	private WebApiErrorCode lastError;
	/// <summary>
	/// Counts failed attempts in CoSearchAndReunionPartnerRoom and is reset to zero each time that
	/// coroutine starts.
	/// </summary>
	private float reunionAttemptCount;
	/// <summary>
	/// Realtime start of CoSyncPlayerSettings, measured against its 20-second limit.
	/// </summary>
	private float syncPlayerSettingsStartTime;
	
	public WebApiErrorCode LastError
	{
		get {
			return lastError;
		}
		// Stores a value only while lastError is Busy or PHOTON_UNEXPECTED_ERROR, so the first
		// specific outcome after ClearError sticks. For example, a failed lobby join stores
		// PHOTON_JOIN_LOBBY_FAILED. The later disconnect call that passes PHOTON_UNEXPECTED_ERROR,
		// and even a closing OK, are then ignored. An unexpected error can still be replaced by a
		// later value. Any non-OK value becomes PHOTON_DISCONNECTED if the client is no longer
		// connected.
		private set {
			var e = value;
			
			if (e != WebApiErrorCode.OK) {
				var pclient = PhotonManager.Instance.Client;
					
				if (!pclient.IsConnected) {
					e = WebApiErrorCode.PHOTON_DISCONNECTED;
				}
			}
			
			if (lastError == WebApiErrorCode.Busy || lastError == WebApiErrorCode.PHOTON_UNEXPECTED_ERROR) {
				lastError = e;
			}
		}
	}
	
	/// <summary>
	/// Raw error code held by the shared client, read alongside the mapped LastError.
	/// </summary>
	public int LastErrorCode { get { return PhotonManager.Instance.Client.LastErrorCode; } }
	
	/// <summary>
	/// Filled by CoSearchFriendRoom. The list is created on the first search and cleared at the
	/// start of each search, so it holds only the latest matches.
	/// </summary>
	public List<SearchRoomInfo> SearchRoomResult { get; private set; }
	
	/// <summary>
	/// Every public entry point calls this before starting its coroutine, so LastError reads Busy
	/// until that coroutine stores a result.
	/// </summary>
	public void Setup()
	{
		ClearError();
	}
	
	public Coroutine MakeFriendRoom(string appId, string region, string passcode, ulong teamId, int questId, int maxPlayers)
	{
		Setup();
		return StartCoroutine(CoMakeFriendRoom(appId, region, passcode, teamId, questId, maxPlayers));
	}
	
	public Coroutine SearchFriendRoom(string appId, string region, string passcode, ulong teamId)
	{
		Setup();
		return StartCoroutine(CoSearchFriendRoom(appId, region, passcode, teamId));
	}

	public Coroutine JoinFriendRoom(string appId, string region, string roomName)
	{
		Setup();
		return StartCoroutine(CoJoinFriendRoom(appId, region, roomName));
	}
	
	public Coroutine JoinRandomRankingRoom(string appId, string region, int questId, int maxPlayers, int deckIndex, int diceId, List<int> items, 
	                                       PlayerListItemViewModel helper, int[] npcIdList, int sqlKey = 0, int sqlFilterMargin = -1) 
	{
		Setup();
		return StartCoroutine(CoJoinRandomRankingRoom(appId, region, questId, maxPlayers, deckIndex, diceId, items, helper, npcIdList, sqlKey, sqlFilterMargin));
	}
	
	public Coroutine JoinPartnerRoom(string appId, string region, int questId, ulong teamId) 
	{
		Setup();
		return StartCoroutine(CoJoinPartnerRoom(appId, region, questId, teamId));
	}
	
	public Coroutine MakeRandomRaidRoom(string appId, string region, int questId, ulong teamId)
	{
		Setup();
		return StartCoroutine(CoMakeRandomRaidRoom(appId, region, questId, teamId));
	}
	
	public Coroutine JoinRandomRaidRoom(string appId, string region, int questId, ulong teamId)
	{
		Setup();
		return StartCoroutine(CoJoinRandomRaidRoom(appId, region, questId, teamId));
	}

	public Coroutine ReunionPartnerRoom(string appId, string region, int questId, int deckIndex, int diceId, List<int> items, 
	                                    PlayerListItemViewModel helper, ulong searchPartnerId, ulong searchKey)
	{
		Setup();
		return StartCoroutine(CoSearchAndReunionPartnerRoom(appId, region, questId, deckIndex, diceId, items, helper, 
		                                                    searchPartnerId, searchKey));
	}
	
	public Coroutine RejoinDisconnectedRoom(string appId, string region, string roomName, BattleSettings battleSettings)
	{
		Setup();
		return StartCoroutine(CoRejoinDisconnectedRoom(appId, region, roomName, battleSettings));
	}
	
	public Coroutine SyncPlayerSettings()
	{
		Setup();
		return StartCoroutine(CoSyncPlayerSettings());
	}
	
	// フレンドバトル
	public IEnumerator CoMakeFriendRoom(string appId, string region, string passcode, ulong teamId, int questId, int maxPlayers)
	{
		// Any live connection is dropped before the lobby is joined. The room is created only when
		// the lobby step recorded no failure.
		var photon = PhotonManager.Instance.Client;
		
		initialCheck(photon);
		
		yield return StartCoroutine(CoJoinLobby(photon, appId, region));
		
		if (!LastError.IsFailed()) {
			var isOpened = true;
			
			yield return StartCoroutine(CoCreateRoom(photon, isOpened, passcode, teamId, questId, maxPlayers));
		}
			
		// Any outcome other than Joined ends in disconnect. A lobby or create failure recorded
		// earlier stays in LastError, because the setter ignores the PHOTON_UNEXPECTED_ERROR that
		// disconnect passes.
		if (photon.State != ClientState.Joined) {
			disconnect(photon);
			yield break;
		}
		
		LastError = WebApiErrorCode.OK;
	}
	
	// レイドバトル（プレイヤーが3人以下の場合）ルームを新規作成する
	public IEnumerator CoMakeRandomRaidRoom(string appId, string region, int questId, ulong teamId)
	{
		var questData    = ResourceManager.QuestDatabase.GetQuest(questId);
		var photon       = PhotonManager.Instance.Client;
		
		initialCheck(photon);
		
		yield return StartCoroutine(CoJoinLobby(photon, appId, region));
		
		// 既にルームに参加してるならルームに入らない
		if (photon.State != ClientState.Joined) {
			var isOpened   = true;  // 1人目のプレイヤーは close しない。6人以上になるまでは、勝手に open になるから
			// "invalid" is the passcode that raid and partner rooms are both created and searched
			// with.
			var passcode   = "invalid";
			var maxPlayers = -1;
			
			// The quest's battle mode sets the room size: a two-player raid gives 2 and a
			// three-player raid gives 3. Any other mode leaves -1 and fails below before a room is
			// created.
			if(questData.BattleMode == BattleMode.TwoPlayersRaid) {
				maxPlayers = 2;
			} else if (questData.BattleMode == BattleMode.ThreePlayersRaid) {
				maxPlayers = 3;
			}
			
			if(maxPlayers < 0) {
				RaiseError(photon, WebApiErrorCode.PHOTON_UNEXPECTED_ERROR);
				yield break;
			}
			
			yield return StartCoroutine(CoCreateRoom(photon, isOpened, passcode, teamId, questId, maxPlayers));
		}
	
		// レイドルーム作成/参加エラー
		if(photon.State != ClientState.Joined) {
			RaiseError(photon, WebApiErrorCode.PHOTON_UNEXPECTED_ERROR);
			yield break;
		}
		
		// 新規作成したレイドルームなので、ルームに入らない
		LastError = WebApiErrorCode.OK;
	}

	// フレンド検索
	public IEnumerator CoSearchFriendRoom(string appId, string region, string passcode, ulong teamId)
	{
		var photon = PhotonManager.Instance.Client;
		
		if (SearchRoomResult == null) {
			SearchRoomResult = new List<SearchRoomInfo>();
		}
		SearchRoomResult.Clear();
		
		// Unlike initialCheck, this keeps a JoinedLobby connection so the search can reuse it. Any
		// other live state is torn down.
		switch (photon.State) {
		case ClientState.Uninitialized:
		case ClientState.Disconnected:
		case ClientState.JoinedLobby:
			break;
		default:
			disconnect(photon);
			break;
		}
		
		// A connection made under a different appId is dropped so the lobby is rejoined with the
		// requested one. An empty appId keeps whatever the client already uses.
		if(photon.IsConnected && !string.IsNullOrEmpty(appId) && photon.AppId != appId) {
			disconnect(photon);
			yield return null;
		}
		
		// ルームに入っていたら抜ける
		if (photon.IsConnected && photon.CurrentRoom != null) {
			// The room list is read below, so a room still held from earlier is left first and
			// given a frame.
			photon.LeaveRoom();
			yield return null;
		}
		
		if (!photon.IsConnected) {
			yield return StartCoroutine(CoJoinLobby(photon, appId, region));
		}
		
		updateSearchRoomResult(photon, passcode, teamId);
		
		// The connection is dropped right after the list is read. disconnect stores
		// PHOTON_UNEXPECTED_ERROR only if the lobby step left Busy, and the OK below can replace
		// that. A successful search therefore ends OK, while a lobby failure keeps
		// PHOTON_JOIN_LOBBY_FAILED.
		disconnect(photon);
		
		LastError = WebApiErrorCode.OK;
	}
	

	// フレンドルームに参加
	public IEnumerator CoJoinFriendRoom(string appId, string region, string roomName)
	{
		var photon = PhotonManager.Instance.Client;
			
		switch (photon.State) {
		case ClientState.Uninitialized:
		case ClientState.Disconnected:
		case ClientState.JoinedLobby:
			break;
		default:
			disconnect(photon);
			break;
		}
		
		if(photon.IsConnected && !string.IsNullOrEmpty(appId) && photon.AppId != appId) {
			disconnect(photon);
			yield return null;
		}
		
		// ルームに入っていたら抜ける
		if (photon.IsConnected && photon.CurrentRoom != null) {
			photon.LeaveRoom();
			yield return null;
		}
		
		if (!photon.IsConnected) {
			yield return StartCoroutine(CoJoinLobby(photon, appId, region));
		}
		
		// The named room is joined only while connected. CoJoinRoom also rejects a room that is
		// already hidden, for instance by CloseRoom, and leaves it again.
		if (photon.IsConnected) {
			yield return StartCoroutine(CoJoinRoom(photon, roomName));	
		}
		
		if (photon.State != ClientState.Joined) {
			disconnect(photon);
			yield break;
		}
			
		LastError = WebApiErrorCode.OK;
	}
	
	// 相性ルームに参加
	public IEnumerator CoJoinPartnerRoom(string appId, string region, int questId, ulong teamId)
	{
		var photon = PhotonManager.Instance.Client;

		initialCheck(photon);
		
		yield return StartCoroutine(CoJoinLobby(photon, appId, region));
		
		// フレンドバトルルームを見つける
		{
			var passcode   = "invalid";
			var maxPlayers = 2;
			
			// First tries a random room for this passcode, team, quest and two seats. Only if the
			// client is still not joined does it create a room with the same settings.
			yield return StartCoroutine(CoJoinRandomRoom(photon, passcode, teamId, questId, maxPlayers));
		}
		
		// フレンドバトルルームが見つからない
		if (photon.State != ClientState.Joined) {
			var isOpened   = true;
			var passcode   = "invalid";
			var maxPlayers = 2;
			
			yield return StartCoroutine(CoCreateRoom(photon, isOpened, passcode, teamId, questId, maxPlayers));
		}
		
		// 相性ルーム作成/参加エラー
		if (photon.State != ClientState.Joined) {
			RaiseError(photon, WebApiErrorCode.PHOTON_UNEXPECTED_ERROR);
			yield break;
		}
		
		LastError = WebApiErrorCode.OK;
	}
	
	// レイドバトル(プレイヤー数が3人以下)ルームを探す
	public IEnumerator CoJoinRandomRaidRoom(string appId, string region, int questId, ulong teamId)
	{
		var questData    = ResourceManager.QuestDatabase.GetQuest(questId);
		var photon       = PhotonManager.Instance.Client;
		
		initialCheck(photon);
		
		yield return StartCoroutine(CoJoinLobby(photon, appId, region));
		
		var passcode   = "invalid";
		var maxPlayers = -1;
		
		if(questData.BattleMode == BattleMode.TwoPlayersRaid) {
			maxPlayers = 2;
		} else if (questData.BattleMode == BattleMode.ThreePlayersRaid) {
			maxPlayers = 3;
		}
		
		// BattleMode に誤りがあるのでゲームを中断
		if(maxPlayers < 0) {
			RaiseError(photon, WebApiErrorCode.PHOTON_UNEXPECTED_ERROR);
			yield break;
		}
		
		// レイドバトルルームを見つける
		yield return StartCoroutine(CoJoinRandomRoom(photon, passcode, teamId, questId, maxPlayers));
		
		// 相性ルーム作成/参加エラー
		if (photon.State != ClientState.Joined) {
			RaiseError(photon, WebApiErrorCode.PHOTON_UNEXPECTED_ERROR);
			yield break;
		}
	
		LastError = WebApiErrorCode.OK;
	}
	
	// ランキングバトルルームを探す
	public IEnumerator CoJoinRandomRankingRoom(string appId, string region, int questId, int maxPlayers, int deckIndex, int diceId, List<int> items, PlayerListItemViewModel helper, int[] npcIdList, int sqlKey = 0, int sqlFilterMargin = -1) 
	{
		var questData  = ResourceManager.QuestDatabase.GetQuest(questId);
		var battleMode = questData.BattleMode;
		var photon     = PhotonManager.Instance.Client;
		
		// TwoOnTwo quests run the doubles flow. The caller must already be inside its pair's room,
		// because CurrentRoom is required below.
		var isDoubles  = (battleMode == BattleMode.TwoOnTwo);
		
		var passcode   = "invalid";
		
		// Stays 0 outside doubles. In doubles it takes the current server Unix time.
		var roomKey = 0UL;
		if (isDoubles) {
			var room = photon.CurrentRoom;
			
			if (room == null) {
				// roomへの接続に失敗
				RaiseError(photon, WebApiErrorCode.PHOTON_UNEXPECTED_ERROR);
				yield break;
			}
			
			//roomKeyはTeamBの2人からのマッチング条件として保存
			roomKey = (ulong)MachikoroClient.ServerUnixTime;
			
			// タイムアウト時の
			photon.RoomSearchPartnerId = MachikoroClient.ViewModel.PlayerInfo.PlayerId;
			photon.RoomSearchKey       = roomKey;
			
			//ギリギリで入ってきたときの割り込み防止
			room.IsOpen    = false;
			room.IsVisible = false;
			
			passcode = DoublesPasscode;
			
			// The one-second wait runs before initialCheck, which drops this connection because
			// the client is still Joined in the pair's room.
			yield return new WaitForSeconds(1f);
		}
		
		initialCheck(photon);
		
		yield return StartCoroutine(CoJoinLobby(photon, appId, region));

		// ランキングバトルルームを見つける
		{
			var teamId = 0UL;
			
			if (sqlFilterMargin < 0) {
				// A negative margin means no key filter, so min and max keep their defaults of 0.
				yield return StartCoroutine(CoJoinRandomRoom(photon, passcode, teamId, questId, maxPlayers));
			} else {
				// コンフィグ毎にマージンは変わるので動的に計算しない
				var sqlFilterMin = sqlKey - sqlFilterMargin;
				// Raised to at least 1 because a minimum of 0 turns the filter off in
				// CoJoinRandomRoom. For example, sqlKey 5 with margin 10 gives 5 - 10 = -5, raised
				// to 1, and a maximum of 5 + 10 = 15.
				sqlFilterMin = sqlFilterMin < 1 ? 1 : sqlFilterMin;
			
				var sqlFilterMax = sqlKey + sqlFilterMargin;
			
				// A pair's room waits with one seat more, for the other pair's leader.
				yield return StartCoroutine(CoJoinRandomRoom(photon, passcode, teamId, questId, isDoubles ? maxPlayers + 1 : maxPlayers, sqlFilterMin, sqlFilterMax));
			}
		}
		
		// ランキングバトルルームが無かったら新規ルームを作る
		if (photon.State != ClientState.Joined) {
			var isOpened = true;   // 1人目のプレイヤーは close しない。6人以上になるまでは、勝手に open になるから
			var teamId   = 0UL;
			
			if (isDoubles) {
				// A created doubles room gets sqlKey -1 and a plain ranking room gets the caller's
				// sqlKey. The doubles room's key is written later through RoomSqlKey, once its
				// pair is complete.
				yield return StartCoroutine(CoCreateRoom(photon, isOpened, passcode, teamId, questId, maxPlayers, -1));
			} else {
				yield return StartCoroutine(CoCreateRoom(photon, isOpened, passcode, teamId, questId, maxPlayers, sqlKey));
			}
		}
		
		// 相性ルーム作成/参加エラー
		if (photon.State != ClientState.Joined) {
			RaiseError(photon, WebApiErrorCode.PHOTON_UNEXPECTED_ERROR);
			yield break;
		}

		// プレイヤー情報を自プレイヤーのプロパティとして更新
		UpdatePlayerSettingProperty(photon, deckIndex, diceId, items, helper);

		// 2on2なら
		// チームAが集まるまで、チームBはその場に留める
		const int TeamALeaderId = 1;
		// Photon actor numbers rise from 1 in join order. The pair in the room first holds 1 and
		// 2, and the pair that joins later holds 3 and 4.
		const int TeamAMemberId = 2;
		const int TeamBLeaderId = 3;
		const int TeamBMemberId = 4;
		
		// Computed once here; the later loops test this value rather than reading the actor number
		// again.
		var isTeamALeader = photon.LocalPlayer.ID == TeamALeaderId;
		
		// Only the master waits here for its partner, within PartnerTimeOutSeconds from now.
		// maxPlayers, the caller's value, is how many players must be present and ready.
		if (isDoubles && photon.LocalPlayer.IsMasterClient) {
			//タイムアウト設定
			var timeOutTime = ResourceManager.GameDatabase.GameConfig.PartnerTimeOutSeconds;
			var currentTime = MachikoroClient.ServerUnixTime;
			var partnerTimeOutTime = currentTime + timeOutTime;
			
			//チームAリーダーの自分の情報をチームA検索用に記録
			//また roomKey はチームAの検索結果であるチームBの破棄条件になる
			photon.RoomTeamALeaderPlayerId = MachikoroClient.ViewModel.PlayerInfo.PlayerId;
			photon.RoomTeamAKey            = roomKey;
			
			if (!isTeamALeader) {
				// マスターが自分じゃなくなって抜けるのはどういう状況？
				photon.RoomError = WebApiErrorCode.PHOTON_2ON2_LOST_HOST_PLAYER;
				RaiseError(photon, WebApiErrorCode.PHOTON_2ON2_LOST_HOST_PLAYER);
				yield break;
			}
			
			var room = photon.CurrentRoom;
			while (true)
			{
				var player        = photon.LocalPlayer;
				var isMaster      = player.IsMasterClient;
				var isReunionTimeOut = false;
				
				if (!CheckConnection()) {
					yield break;
				}
				
				//タイムアウト判定
				var time = MachikoroClient.ServerUnixTime;
				// After the deadline the room is closed, but the counts are still checked once
				// more. A partner who is present and ready in that same frame still lets the flow
				// continue; otherwise the timeout error path runs.
				if (partnerTimeOutTime <= time) {
					//タイムアウトなのでルームを閉じる(この段ではチームBはまだ入ってきていないハズ)
					isReunionTimeOut = true;
					CloseRoom();
				}
								
				//Room に人が集まったかどうか確認
				var playerCount = room.PlayerCount;
				var readyCount  = 0;
				
				foreach (var it in room.Players.Values) {
					if (photon.IsPlayerReady(it)) readyCount++;
				}
				
				//２人揃ったら前に進む
				if (playerCount >= maxPlayers && readyCount >= maxPlayers) {
					break;
				}
				
				if(isReunionTimeOut) {
					photon.RoomError = WebApiErrorCode.PHOTON_2ON2_LOST_TEAM_A_MEMBER;
					// RoomError is written first and kept for a second before disconnecting.
					// During that second, other clients' loops, which raise any RoomError they
					// see, can read it.
					yield return new WaitForSeconds(1.0f);
					RaiseError(photon, WebApiErrorCode.PHOTON_2ON2_LOST_TEAM_A_MEMBER);
					yield break;
				}
				
				yield return null;
			}
			
			//TeamAの分を後から足すのでルームの空き判定計算のためにMaxPlayersは暫定で3に設定
			room.MaxPlayers = 3;
			// The key is stored only now that the pair is complete, replacing the -1 the room was
			// created with.
			photon.RoomSqlKey = sqlKey;
			
		}
		
		//Matchingのタイムアウト設定
		{
			// Each client sets the matching deadline from MatchingTimeOutSeconds. Only the master
			// acts on it in the loop below, and the doubles master uses it again in the final
			// wait.
			var timeOutTime = ResourceManager.GameDatabase.GameConfig.MatchingTimeOutSeconds;
			var currentTime = MachikoroClient.ServerUnixTime;
			photon.RoomMatchingTimeOutTime = currentTime + timeOutTime;
		}
			
		// マスターは人が集まったかどうか確認
		var isTimeOut = false;
		while (true)
		{
			var player   = photon.LocalPlayer;
			var isMaster = player.IsMasterClient;
			
			if (!CheckConnection()) {
				yield break;
			}
			
			if (isMaster) {
				var currentTime = MachikoroClient.ServerUnixTime;
				
				if (photon.RoomMatchingTimeOutTime <= currentTime) {
					isTimeOut = true;
					CloseRoom();
				}
			}
						
			if (isMaster && isDoubles) {
				//チームAリーダーがいるか確認
				if (!isTeamALeader) {
					//マスターが抜けたので探さないと抜ける
					photon.RoomError = WebApiErrorCode.PHOTON_2ON2_LOST_HOST_PLAYER;
					RaiseError(photon, WebApiErrorCode.PHOTON_2ON2_LOST_HOST_PLAYER);
					yield break;
				}
				
				//チームAメンバーがいるか確認
				var isDisconnectTeamAPartner = true;
				var room = photon.CurrentRoom;
				foreach (var it in room.Players.Values) {
					if(it.ID == TeamAMemberId) {
						isDisconnectTeamAPartner = false;
					}
				}
				
				if(isDisconnectTeamAPartner) {
					photon.RoomError = WebApiErrorCode.PHOTON_2ON2_LOST_TEAM_A_MEMBER;
					yield return new WaitForSeconds(1.0f);
					RaiseError(photon, WebApiErrorCode.PHOTON_2ON2_LOST_TEAM_A_MEMBER);
					yield break;
				}
			}
			
			// 相性ルームの人数が集まっていたら、ゲームを開始する
			if (isMaster || isDoubles) {
				// The master and every doubles client wait until the room holds MaxPlayers
				// players, all of them ready. For doubles that is the 3 set above, which counts
				// the other pair's leader but not its member.
				var room  = photon.CurrentRoom;
				
				var playerCount = room.PlayerCount;
				var readyCount  = 0;
								
				foreach (var it in room.Players.Values) {
					if (photon.IsPlayerReady(it)) readyCount++;
				}
			
				if (playerCount >= room.MaxPlayers && readyCount >= room.MaxPlayers) {
					break;
				}
								
			} else {
				//非マスターは抜けられない
				if (photon.PlayerIndex != -1) {
					// A plain ranking non-master moves on once the client reports a player index.
					// Until then it keeps waiting and has no timeout of its own.
					break;					
				}
			}
			
			//タイムアウトしたら
			if(isTimeOut) {
				// Only the master can reach this with isTimeOut set. A debug build with dummy NPCs
				// carries on with whoever is present, and the empty slots later become NPCs.
				// Otherwise singles fail with PHOTON_TIMEOUT_MATCHING and doubles fail with the
				// 2on2 timeout, which is first published through RoomError.
				if(!isDoubles) {
					//NPCデバッグボタンからのランキングを使った NPC 戦(RankingMode.JoinOrCreateNpcDebug)なら継続
					if(BuildConfig.IsRankingBattleDummyNpcEnabled) {
						break;
					}
					
					//通常のランキングを使った NPC 戦(RankingMode.JoinOrCreateNpc)ならエラーBroadcast
					RaiseError(photon, WebApiErrorCode.PHOTON_TIMEOUT_MATCHING);
					yield break;
				}
				
				//２on２なら
				//デバッグ用ならMaxPlayersを減らして続行
				if(BuildConfig.IsRankingBattleDummyNpcEnabled) {
					var room = photon.CurrentRoom;
					// Lowering MaxPlayers to 2 lets the debug doubles game start with just the
					// pair.
					room.MaxPlayers = 2;
					break;
				} else {
					//通常ならエラーBroadcast
					//これ以上待てないので終了
					photon.RoomError = WebApiErrorCode.PHOTON_2ON2_TIMEOUT_MATCHING;
					yield return new WaitForSeconds(1.0f);
					RaiseError(photon, WebApiErrorCode.PHOTON_2ON2_TIMEOUT_MATCHING);
					yield break;
				}
			}
			
			if (!isDoubles && !photon.CurrentRoom.IsOpen && photon.PlayerIndex == -1) {
				//マスター以外も、ルーム配置の事故防止でチェックされるのでここにはとこないのが正常（１ｖ１エラー）
				RaiseError(photon, WebApiErrorCode.UnexcpetedError);
				yield break;
			}
			
			yield return null;
		}
		
		//TeamBの2名も参加しているので、ルームを再風通しにしてAリーダーの検索用Playerを新たに退室に追加する
		if (isDoubles && !isTimeOut) {
			// Reached by doubles clients after the three-player wait. Actor 3 writes its id and
			// key, and the master reopens the room at four seats under the doubles passcode so one
			// more player can join.
			var player     = photon.LocalPlayer;
			var isMaster   = player.IsMasterClient;
			var isTeamBLeader = (player.ID == TeamBLeaderId);
			
			//チームBリーダーの自分の情報をチームB検索用に記録
			//また roomKey はチームBの検索結果であるチームAの破棄条件になる
			if(isTeamBLeader) {
				photon.RoomTeamBLeaderPlayerId = MachikoroClient.ViewModel.PlayerInfo.PlayerId;
				photon.RoomTeamBKey = roomKey;
			}
			
			// ルームの戻しはチームAマスターがやる。
			if (isMaster) {
				var room           = photon.CurrentRoom;
				photon.RoomPasscode = DoublesPasscode;
				
				room.MaxPlayers = 4;
				room.IsOpen     = true;
				room.IsVisible  = true;					
			}
									
			//マスターなら bool check を行わず yield return null の流れに入る必要がある
			//ここで jiinキー と lockキー が登録されない状態で先に進んででしまう
			yield return null;
			
			// Every doubles client waits here until all four leader ids and keys are positive,
			// meaning both pairs' leaders have written their entries.
			while(true) {
				if (!CheckConnection()) {
					yield break;
				}
				
				yield return null;
				
				//| 2on2: TeamAを作った状態または最後尾にチームAマスターを追加した状態でルームが pending / open になる
				if(photon.RoomTeamALeaderPlayerId <= 0) { 
					continue;
				} else if(photon.RoomTeamAKey <= 0) {
					continue;
				}
				
				//| 2on2: TeamBを作った状態または最後尾にチームBマスターを追加した状態でルームが pending / open になる
				if(photon.RoomTeamBLeaderPlayerId <= 0) { 
					continue;
				} else if(photon.RoomTeamBKey <= 0) {
					continue;
				}
				
				break;
			}
			
			//最終退室確認
			if (isMaster) {
				// The master waits for actor 4 to appear and then for four ready players, within
				// the matching deadline set earlier. A timeout before actor 4 arrives gives
				// PHOTON_2ON2_TIMEOUT_TEAM_B_MEMBER; a timeout after it arrived gives
				// PHOTON_2ON2_TIMEOUT_ALL_PLAYERS_READY.
				var logCounter = 0;
				var room = photon.CurrentRoom;
				var isJoinedTeamBMember = false;
				while(true) {
					if (!CheckConnection()) {
						yield break;
					}
					
					var currentTime = MachikoroClient.ServerUnixTime;
					var isTeamBMemberResunionTimeOut = (photon.RoomMatchingTimeOutTime <= currentTime);
					if (isTeamBMemberResunionTimeOut) {
						
						if(!isJoinedTeamBMember) {
							//TeamBのメンバー１名が退室してしまったケース
							//チーム検索はcontサーチでTeamBに参加しているので、TeamAだけがRankingに居残ってしまいます
							// 2on2: 検索をした結果、となりにいたはずのチームB の最後のひとりが抜けてしまい、
							//       チーム B からの信号なので連絡があるはずもなく、時間切れのため、タイムアウト。
							photon.RoomError = WebApiErrorCode.PHOTON_2ON2_TIMEOUT_TEAM_B_MEMBER;
							yield return new WaitForSeconds(1.0f);
							RaiseError(photon, WebApiErrorCode.PHOTON_2ON2_TIMEOUT_TEAM_B_MEMBER);
							yield break;
						} else {
							//TeamBの全員が揃わないままタイムアウトしたとき
							// 2on2: 検索をした結果、TeamBの２人が入って来たが、規定時間中に全員があつまらず、もうだめ
							photon.RoomError = WebApiErrorCode.PHOTON_2ON2_TIMEOUT_ALL_PLAYERS_READY;
							yield return new WaitForSeconds(1.0f);
							RaiseError(photon, WebApiErrorCode.PHOTON_2ON2_TIMEOUT_ALL_PLAYERS_READY);
							yield break;
						}
					}
					
					if(!isJoinedTeamBMember) {
						foreach (var it in room.Players.Values) {
							if(it.ID == TeamBMemberId) {
								isJoinedTeamBMember = true;
								break;
							}
						}
					} else {
						// ４人も集まっていたら、ゲームを開始する
						var battlePlayers = 4;
						var playerCount = room.PlayerCount;
						var readyCount  = 0;
						
						foreach (var it in room.Players.Values) {
							if (photon.IsPlayerReady(it)) readyCount++;
						}
						
						if (playerCount >= battlePlayers && readyCount >= battlePlayers) {
							break;
						}
						
						logCounter = logCounter > 0 ? logCounter - 1 : 30;	
					}
					
					yield return null;
				}
			} else {
				// The other doubles clients stop on any RoomError the master published and fail if
				// they have become master themselves. Otherwise they leave once they hold a player
				// index.
				while(true) {
					if (!CheckConnection()) {
						yield break;
					}
					
					//いずれかで問題がおきてマスターが混乱しています
					if (photon.RoomError != WebApiErrorCode.OK) {
						RaiseError(photon, photon.RoomError);
						yield break;
					}
					
					//マスカーが自分じゃなくなって抜けるのはどういう状況？
					if(photon.LocalPlayer.IsMasterClient) {
						photon.RoomError = WebApiErrorCode.PHOTON_2ON2_LOST_HOST_PLAYER;
						RaiseError(photon, WebApiErrorCode.PHOTON_2ON2_LOST_HOST_PLAYER);
						yield break;
					}
				
					//非マスターは抜けられない
					if (photon.PlayerIndex != -1) {
						break;					
					}
					
					yield return null;
				}
			}
		}
		
		{
			var player   = photon.LocalPlayer;
			// Only the current master fixes slots, NPCs and seed. The other clients wait for them
			// with CoSyncPlayerSettings.
			var isMaster = player.IsMasterClient;
			
			// マスターならプレイヤー情報を整理
			if (isMaster) {
				DetermineBattlePlayers(photon, npcIdList);
			}
		}
		
		yield return null;
		
		LastError = WebApiErrorCode.OK;
	}
	
	
	//　相性による再戦マッチ
	public IEnumerator CoSearchAndReunionPartnerRoom(string appId, string region, int questId, int deckIndex, int diceId, List<int> items, PlayerListItemViewModel helper, ulong searchPartnerId, ulong searchKey)
	{
		var photon = PhotonManager.Instance.Client;
		
		initialCheck(photon);
		
		yield return StartCoroutine(CoJoinLobby(photon, appId, region));
		
		// Each attempt asks the client to join the room for searchPartnerId and searchKey, and a
		// failed attempt is followed by a 2-second wait. The count is compared with
		// syncPlayerSettingsTimeoutTime, 20. The 20th failure raises TimeOut at once, so 19 waits,
		// about 38 seconds plus attempt time, pass before giving up.
		reunionAttemptCount = 0;
		var logCounter = 0;
		while(true) {
			if (!CheckConnection()) {
				yield break;
			}
			
			yield return StartCoroutine(CoReunionPartnerRoom(photon, searchPartnerId, searchKey));
			
			if (photon.State == ClientState.Joined) {
				break;
			}

			reunionAttemptCount += 1;
			if (reunionAttemptCount >= syncPlayerSettingsTimeoutTime) {
				RaiseError(photon, WebApiErrorCode.TimeOut);
				yield break;
			}

			logCounter = logCounter > 0 ? logCounter - 1 : 30;
			
			yield return new WaitForSeconds(2);
		}

		if (photon.State != ClientState.Joined) {
			RaiseError(photon, WebApiErrorCode.PHOTON_UNEXPECTED_ERROR);
			yield break;
		}
		
		var timeOutTime = ResourceManager.GameDatabase.GameConfig.MatchingTimeOutSeconds;
		var currentTime = MachikoroClient.ServerUnixTime;
		// Once joined, the client sets the matching deadline and PartnerId and publishes its
		// settings. It then waits for a player index, stopping on any RoomError or if it becomes
		// master.
		photon.RoomMatchingTimeOutTime = currentTime + timeOutTime;
		photon.PartnerId = searchPartnerId;

		UpdatePlayerSettingProperty(photon, deckIndex, diceId, items, helper);
		logCounter = 0;

		while (true) {
			if (!CheckConnection()) {
				yield break;
			}
			
			if (photon.RoomError != WebApiErrorCode.OK) {
				RaiseError(photon, photon.RoomError);
				yield break;
			}
			
			//マスカーが自分じゃなくなって抜けるのはどういう状況？
			if(photon.LocalPlayer.IsMasterClient) {
				photon.RoomError = WebApiErrorCode.PHOTON_2ON2_LOST_HOST_PLAYER;
				RaiseError(photon, WebApiErrorCode.PHOTON_2ON2_LOST_HOST_PLAYER);
				yield break;
			}
			
			logCounter = logCounter > 0 ? logCounter - 1 : 30;
			
			if (photon.PlayerIndex != -1) {
				break;
			}
			
			yield return null;
		}

		LastError = WebApiErrorCode.OK;
	}
	
	// ルームのプロパティにプレーヤー設定をヘボットし、マスター以外はプレイヤー設定を再送する
	private const float syncPlayerSettingsTimeoutTime = 20.0f;          // 最大20sec, シーン遷移を抑えるときには少し余分に待つ（18sec位？）
	
	public IEnumerator CoSyncPlayerSettings()
	{
		// The limit uses Time.realtimeSinceStartup, so it keeps counting while the game is paused
		// or time-scaled. On timeout LastError becomes TimeOut, but the connection is left as it
		// is.
		syncPlayerSettingsStartTime = Time.realtimeSinceStartup;
		var photon = PhotonManager.Instance.Client;
	
		while (true)
		{
			if (!CheckConnection()) {
				yield break;
			}
			
			if (Time.realtimeSinceStartup - syncPlayerSettingsStartTime > syncPlayerSettingsTimeoutTime) {
				LastError = WebApiErrorCode.TimeOut;
				yield break;
			}

		 	// The state appears once the master has run DetermineBattlePlayers, after its settings and NPC list.
		 	if (photon.RoomState != PhotonClient.GameState.None) {
				break;			
			}
			
			yield return null;
		}
		
		LastError = WebApiErrorCode.OK;
	}
	
	
	// 再接続フローを簡易にするため、テンポラリ LOBBY, テンポラリ Rank にはフレンドルームとランキングルームをマイグレーションせずそのままにして
	// Rejoin は 同じ LOBBY にしてから状態を変えた両方の Rank に Rejoin する。
	// LOGIN, MATCHING, SYNC は GUEST にしか意味がないし、
	// ここの操作は HOST と JOINED で繰り返し、
	// 誰かが抜けて統合ルームが Close になる、あるいは Leave する時までは、自分の参加するバトルへの Room への接続状態を維持する
	public IEnumerator CoRejoinDisconnectedRoom(string appId, string region, string roomName, BattleSettings battleSettings)
	{
		var vm     = MachikoroClient.ViewModel;
		var photon = PhotonManager.Instance.Client;
		
		switch (photon.State) {
		case ClientState.Uninitialized:
		case ClientState.Disconnected:
		case ClientState.JoinedLobby:
			break;
		default:
			disconnect(photon);
			break;
		}
		
		// Both values stay -1 if this player's id is not in the saved settings. Otherwise the slot
		// index goes to SetupPlayer through CoJoinLobby, and the saved PhotonId is the actor
		// number used to rejoin.
		var playerIndex = -1;
		var photonId    = -1;
		
		var playerId    = vm.PlayerInfo.PlayerId;
		var playerSettings = battleSettings.PlayerSettings;
		for (int i = 0; i < playerSettings.Length; i++) {
			var playerSetting = playerSettings[i];
			if (playerSetting != null && playerSetting.PlayerId == playerId) {
				playerIndex = i;
				photonId    = playerSetting.PhotonId;
				break;
			}
		}
		
		if(photon.IsConnected && !string.IsNullOrEmpty(appId) && photon.AppId != appId) {
			disconnect(photon);
			yield return null;
		}
			
		// ルームに入っていたら抜ける
		if (photon.IsConnected && photon.CurrentRoom != null) {
			photon.LeaveRoom();
			yield return null;
		}
		
		if (!photon.IsConnected) {
			yield return StartCoroutine(CoJoinLobby(photon, appId, region, playerIndex));
		}
		
		if (photon.IsConnected) {
			yield return StartCoroutine(CoRejoinRoom(photon, roomName, photonId));	
		}
		
		if (photon.State != ClientState.Joined) {
			disconnect(photon);
			yield break;
		}

		LastError = WebApiErrorCode.OK;
	}

	public void DetermineBattlePlayers(PhotonClient photon, int[] npcIdList)
	{
		// The room is closed and hidden first, then slots are fixed from the players currently in
		// it.
		CloseRoom();
		photon.SetupRoomPlayers();
		var playerSettings = CreatePlayerSettingArray(photon);
		
		// フレンド・ランキング・PHOTON通信バトル(デバッグ用)の時にNPCを必要とする。
		int[] npcList = null;
		if(npcIdList != null) {
			// Each empty slot takes the next NPC id in order. For example, four slots with
			// settings in 0 and 2 and npcIdList {7, 9} give npcList {-1, 7, -1, 9}. npcIdList
			// needs at least one entry per empty slot, or the indexing throws. A null npcIdList
			// leaves npcList null.
			int npcTabelIndex = 0;
			int length        = playerSettings.Length;
			
			npcList = new int[length];
			for(int i=0; i<length; i++) {
				if(playerSettings[i] != null) {
					npcList[i] = -1;
				} else {
					npcList[i] = npcIdList[npcTabelIndex++];
				}
			}
		}
		
		photon.RoomRandomSeed     = new System.Random().Next();
		photon.RoomPlayerSettings = playerSettings;
		photon.RoomNpcList        = npcList;
		// RoomState is written last, after the seed, the settings and the NPC list.
		photon.RoomState          = PhotonClient.GameState.SetupPlayerSettings;
	}
	
	public void ChangePasscodeForFriendBattleStart(PhotonClient photon) 
	{
		photon.RoomPasscode = FriendStartedPasscode;
	}
	
	public void ChangePasscodeForRaidBattleStart(PhotonClient photon)
	{
		photon.RoomPasscode = RaidStartedPasscode;
	}
	
	public void NoticeRaidSetupDone(PhotonClient photon)
	{
		photon.RoomState = PhotonClient.GameState.RaidSetupDone;
	}
	
	private void CloseRoom()
	{
		var photon = PhotonManager.Instance.Client;
		// Does nothing unless the client is connected and in a room, so error paths can call it
		// from any state.
		if (photon.IsConnected && photon.IsJoinedRoom) {
			var room = photon.CurrentRoom;
			
			//6人による再接続ができなくなるので、MaxPlayer は拡張し直さない。
			room.IsOpen    = false;
			room.IsVisible = false;
		}
	}
	
	// 通信できないのにリザルトを表示させたりしないよう
	private bool CheckConnection() 
	{ 
		var photon = PhotonManager.Instance.Client;
		// On a lost connection this also runs RaiseError, so callers only need to end their
		// coroutine when it returns false.
		if (!photon.IsConnected) {
			RaiseError(photon, WebApiErrorCode.PHOTON_DISCONNECTED);
			return false;
		}
		
		return true;
	}

	public void UpdatePlayerSettingProperty(PhotonClient photon, int deckIndex, int diceId, List<int> items, PlayerListItemViewModel helper)
	{
		// The view model's settings are updated, stamped with this client's PlayerId and PhotonId,
		// and stored as JSON in this player's PlayerSettings property. The master's
		// CreatePlayerSettingArray parses that JSON back.
		MachikoroClient.ViewModel.UpdateBattlePlayerSettings(deckIndex, diceId, items, helper);
		
		var setting     = MachikoroClient.ViewModel.PlayerSettings;
		
		setting.PlayerId  = photon.PlayerId;
		setting.PhotonId  = photon.PhotonId;
		
		var settingText = JsonMapper.ToJson(setting);
		
		photon.PlayerSettings = settingText;
	}
	
	
	private BattlePlayerSettings[] CreatePlayerSettingArray(PhotonClient photon)
	{
		var questId = photon.RoomQuestId;
		var quest   = ResourceManager.QuestDatabase.GetQuest(questId);
		// The array length is the quest's player count, except for raids.
		var players = quest.PlayerCount;
		
		// ディスコネクト時NPCになってしまったプレーヤーのプレーヤー設定は元に戻すことが出来ないため、
		// ディスコネクトしたプレーヤーが居なくなった時点のプレーヤー数をPlayerSettingの配列の長さとする
		if(BattleUtils.IsRaidBattle(quest.BattleMode)) {
			// A raid uses one more than the number of players in the room; for example, a raid
			// room holding 2 players gives an array of 3.
			players = photon.CurrentRoom.Players.Values.Count + 1;
		}
		
		var playerSettings = new BattlePlayerSettings[players];
		
		//PhotonClient経由でPlayerSettingを登録するとIdが違うものが登録される場合がある。
		//複数人Photon通信時にPlayerSettingを構築するようには作られていないので、DetermineBattlePlayers() のみで BattlePlayerSettings を作る
		foreach (var player in photon.CurrentRoom.Players.Values) {
			var settingText = photon.GetPlayerSettings(player);
			var setting     = JsonMapper.ToObject<BattlePlayerSettings>(settingText);
			
			// Each setting goes to the slot the client reports for that player, used as both
			// PlayerIndex and ClientIndex; an index outside the array throws. Slots no player
			// fills stay null and become NPCs in DetermineBattlePlayers.
			setting.PlayerIndex = photon.GetPlayerIndex(player);
			setting.ClientIndex = photon.GetPlayerIndex(player);
			playerSettings[setting.PlayerIndex] = setting;
			
			// The player's JSON property is emptied once it has been copied into the array.
			photon.SetPlayerStrProperty(player, PhotonClient.PlayerProperty.PlayerSettings, string.Empty);
		}
		
		return playerSettings;
	}
		
	private void initialCheck(PhotonClient photon) 
	{
		// Every state except Uninitialized and Disconnected is torn down, JoinedLobby and Joined
		// included, so the following CoJoinLobby starts from a disconnected client.
		switch (photon.State) {
		case ClientState.Uninitialized:
		case ClientState.Disconnected:
			break;
		default:
			photon.DisconnectProcess();
			break;
		}
	}

	private void disconnect(PhotonClient photon, WebApiErrorCode error = WebApiErrorCode.PHOTON_UNEXPECTED_ERROR) 
	{
		// LastError is set before LeaveRoom and DisconnectProcess, so the setter's connection
		// check sees the client as it was before this teardown.
		LastError = error;
		
		photon.LeaveRoom();
		photon.DisconnectProcess();
		photon.Initialize();
	}
	
	private void ClearError()
	{
		// Busy marks an operation in progress and is one of the two values the LastError setter
		// will overwrite.
		lastError = WebApiErrorCode.Busy;
	}

	private void RaiseError(PhotonClient photon, WebApiErrorCode error)
	{
		// A lost connection replaces whatever error was asked for. An open room is closed and
		// hidden before it is left.
		if (!photon.IsConnected) {
			error = WebApiErrorCode.PHOTON_DISCONNECTED;
		}
		
		if (photon.IsJoinedRoom && photon.CurrentRoom != null && photon.CurrentRoom.IsOpen) {
			CloseRoom();
		}
			
		disconnect(photon, error);
	}
	
	private IEnumerator CoJoinLobby(PhotonClient photon, string appId, string region, int playerIndex = -1)
	{
		ClearError();
		
		var vm         = MachikoroClient.ViewModel;
		var pinfo      = vm.PlayerInfo;
		var appVersion = vm.PhotonAppVersion;
		var masterServer = vm.HostPhoton;
		var playerName = pinfo.Name;
		var userId     = pinfo.PlayerId;
		
		// With no master server the client is told to disconnect instead. Any state short of
		// JoinedLobby below then ends in PHOTON_JOIN_LOBBY_FAILED.
		if (!string.IsNullOrEmpty(masterServer)) {
			photon.ConnectPhotonServer(masterServer, appId, appVersion, playerName, userId);
		} else {
			photon.Disconnect();
		}

		// One frame passes before polling, because the client may still report its state from
		// before the connect call, such as Disconnected, which would end the loop at once.
		yield return null;
		while (true) {
			var e = photon.State;
			if (e == ClientState.Uninitialized || e == ClientState.Disconnected || e == ClientState.JoinedLobby)
				break;
			
			yield return null;
		}
		
		if (photon.State != ClientState.JoinedLobby) {
			LastError = WebApiErrorCode.PHOTON_JOIN_LOBBY_FAILED;
			photon.DisconnectProcess();
			yield break;
		}
		
		// playerIndex is -1 except when rejoining, where it is the slot found in the saved battle
		// settings.
		photon.SetupPlayer(playerIndex);
	}
	
	private IEnumerator CoCreateRoom(PhotonClient photon, bool isOpened, string passcode, ulong teamId, int questId, int maxPlayers, int sqlKey = 0)
	{
		ClearError();
		
		photon.CreateRoom(isOpened, passcode, teamId, questId, maxPlayers, sqlKey);
		
		// Disconnected, JoinedLobby and Joined are the settled states; only Joined counts as
		// success.
		while (true) {
			var e = photon.State;
			if (e == ClientState.Disconnected || e == ClientState.JoinedLobby || e == ClientState.Joined)
				break;
			
			yield return null;
		}
		
		if (photon.State != ClientState.Joined) {
			LastError = WebApiErrorCode.PHOTON_CREATE_ROOM_FAILED;
		}
	}
	
	/// <summary>
	/// sqlFilterMin = 0, 0 は sqlFilter 検索を行わない
	/// </summary>
	private IEnumerator CoJoinRandomRoom(PhotonClient photon, string passcode, ulong teamId, int questId, int maxPlayers, int sqlFilterMin = 0, int sqlFilterMax = 0)
	{
		ClearError();
		
		photon.JoinRoom(passcode, teamId, questId, maxPlayers, sqlFilterMin, sqlFilterMax);
		
		while (true) {
			var e = photon.State;
			if (e == ClientState.Disconnected || e == ClientState.JoinedLobby || e == ClientState.Joined)
				break;
			
			yield return null;
		}
		
		if (photon.State != ClientState.Joined) {
			LastError = WebApiErrorCode.PHOTON_JOIN_ROOM_FAILED;
		}
	}
	
	private IEnumerator CoJoinRoom(PhotonClient photon, string roomName)
	{
		ClearError();
		
		photon.JoinRoom(roomName);
		
		while (true) {
			var e = photon.State;
			if (e == ClientState.Disconnected || e == ClientState.JoinedLobby || e == ClientState.Joined)
				break;
			
			yield return null;
		}

		if (photon.State != ClientState.Joined) {
			LastError = WebApiErrorCode.PHOTON_JOIN_ROOM_FAILED;
		}
		else if (!photon.CurrentRoom.IsVisible) {
			// A room that is joined but hidden counts as a failure and is left again. LastError
			// already holds PHOTON_JOIN_ROOM_FAILED, so the error that disconnect passes is
			// ignored.
			LastError = WebApiErrorCode.PHOTON_JOIN_ROOM_FAILED;
			disconnect(photon);
		}
	}

	private IEnumerator CoReunionPartnerRoom(PhotonClient photon, ulong searchPartnerId, ulong searchKey)
	{
		ClearError();
		
		photon.ReunionPartnerRoom(searchPartnerId, searchKey);
		
		while (true) {
			var e = photon.State;
			if (e == ClientState.Disconnected || e == ClientState.JoinedLobby || e == ClientState.Joined)
				break;
			
			yield return null;
		}
		
		if (photon.State != ClientState.Joined) {
			LastError = WebApiErrorCode.PHOTON_JOIN_ROOM_FAILED;
		}	
	}
	
	private IEnumerator CoRejoinRoom(PhotonClient photon, string roomName, int actorId)
	{
		ClearError();
		
		photon.RejoinRoom(roomName, actorId);
		
		while (true) {
			var e = photon.State;
			if (e == ClientState.Disconnected || e == ClientState.JoinedLobby || e == ClientState.Joined)
				break;
			
			yield return null;
		}
		
		if (photon.State != ClientState.Joined) {
			LastError = WebApiErrorCode.PHOTON_JOIN_ROOM_FAILED;
		}
	}
	
	private void updateSearchRoomResult(PhotonClient photon, string passcode, ulong teamId)
	{
		var roomInfoList = photon.RoomInfoList;
		var rooms = roomInfoList.Values;
		foreach (var r1 in rooms) {
			if (!r1.IsVisible) continue;
			if (!r1.IsOpen)    continue;
			
			object propPasscode;
			object propTeamId;
			object propQuestId;
			object propMasterName;
			object propAvatarId;
			
			var custom = r1.CustomProperties;
			
			// A room is skipped when any key other than C6 is missing. A missing C6 leaves
			// propTeamId null, so the team check below is skipped and the room matches any teamId.
			if (!((System.Collections.Generic.Dictionary<object, object>)custom)    .TryGetValue(PhotonClient.RoomProperty.C7.ToString()        , out propPasscode)) continue;
			if (!((System.Collections.Generic.Dictionary<object, object>)custom)    .TryGetValue(PhotonClient.RoomProperty.C6.ToString()        , out propTeamId))   {}
			if (!((System.Collections.Generic.Dictionary<object, object>)custom)    .TryGetValue(PhotonClient.RoomProperty.C5.ToString()        , out propQuestId))  continue;
			if (!((System.Collections.Generic.Dictionary<object, object>)custom)    .TryGetValue(PhotonClient.RoomProperty.MasterName.ToString(), out propMasterName))continue;
			if (!((System.Collections.Generic.Dictionary<object, object>)custom)    .TryGetValue(PhotonClient.RoomProperty.MasterAvatarId.ToString(), out propAvatarId))continue;
			
			// An empty passcode matches every room; otherwise the value under C7 must equal it
			// exactly. Rooms whose passcode was replaced by a Started value therefore drop out of
			// searches that give a passcode.
			if (!string.IsNullOrEmpty(passcode)) {
				var v1 = (string)propPasscode;
				if (v1 != passcode) continue;
			}
			
			if (propTeamId != null && propTeamId is IConvertible) {
				var v1 = ((IConvertible)propTeamId).ToUInt64(null);
				if (v1 != teamId)   continue;
			}
			
			// A value of the wrong type makes a cast throw; the exception is swallowed and only
			// that room is dropped.
			try {
				var info = new SearchRoomInfo() {
					RoomName       = r1.Name,
					MasterName     = (string)propMasterName,
					MasterAvatarId = (int)propAvatarId,
					QuestId        = (int)propQuestId,
				};
				SearchRoomResult.Add(info);
			} catch(System.Exception) {
			}
		}
	}

	public class SearchRoomInfo
	{
		public string  RoomName;
		public string  MasterName;
		public int     MasterAvatarId;
		public int     QuestId;
	}
}
