/*
 * Moves one townsperson around a road grid. Each batch update runs the current top-level mode
 * (normal wandering, a vertical jump, or a spin) and then ticks the pawn's visuals. In normal
 * mode, a sub-state machine alternates random waits with walks from a grid cell to one of its
 * connected cells. It can also route toward a building by repeatedly stepping to the neighbour
 * with the lowest value in a score table that the road data fills. Steps are taken in small
 * increments toward targetMovePos, and a pending 180-degree turn must finish before stepping
 * resumes. A shut-off railroad crossing either pauses the walk or makes the NPC run off it.
 */
using System;
using UI;

/// <summary>
/// 酒場のＮＰＣ制御
/// </summary>
public class TownNpcController : EngineBehaviour
{
	/// <summary>
	/// NPC出現状態
	/// </summary>
	public enum NormalModeState
	{
		Stop = 0, // 停止中
		WaitCommentClose, // コメントが閉じるの待ち
		Wait, // ランダムで待機中
		Walk, // ランダムで移動中
		DestinationMove, // 指定位置に移動中
	}
	/// <summary>
	/// The pawn that receives every position, rotation, visibility and comment call; most public
	/// entry points return early when it is null.
	/// </summary>
	public TownNpcPawn NpcPawn;

	// 概要
	ulong playerId = 0;
	int avatarId = 0;
	/// <summary>
	/// Stays null with the position-based Setup overload, in which case GetStartPos keeps the
	/// current position and GetNextActionType yields Stop, so the NPC stands still.
	/// </summary>
	RoadData roadData;

	// マネージャー
	TownNpcActorManager actorManager;
	TownTimeManager timeManager;

	Mode currentMode;
	/// <summary>
	/// Replaced in Setup by a random speed from 1.05 to 1.75 units per second of game time.
	/// </summary>
	float moveSpeed = 0.05f;
	float jumpPower, jumpGravity;

	// Rotate
	float currentRotationY = 0f;
	/// <summary>
	/// While a turn is pending this is currentRotationY plus or minus 180 degrees; see
	/// StartTurnOff.
	/// </summary>
	float targetRotationY = 0f;
	/// <summary>
	/// Remembers the direction of the last requested turn, so StartTurnOff ignores a repeat request
	/// in the same direction.
	/// </summary>
	bool isTurnLeft = false;

	NormalModeState normalMoveState;

	// 移動制御
	UnityEngine.Vector3 targetMovePos;
	/// <summary>
	/// True while a turn is in progress; UpdateMove takes no step until UpdateTurnOff clears it.
	/// </summary>
	bool reqMoveTurn = false;
	/// <summary>
	/// Counted down with game delta time in Wait and with the town time increment in Walk.
	/// </summary>
	float waitTime;

	/// <summary>
	/// Grid cells as row and col. A row of -1 marks the current cell as unknown, and the next
	/// target choice recomputes it from the pawn position.
	/// </summary>
	TrackData.SMasuInfo currentMasuInfo;
	TrackData.SMasuInfo targetMasuInfo;
	/// <summary>
	/// Cell of the destination building or road; DecideTargetPos treats reaching it as arrival.
	/// </summary>
	TrackData.SMasuInfo finalTargetMasuInfo;
	EMoveDir targetMoveDir;
	/// <summary>
	/// Picks which side of the lane centre GetOffsetTargetPos shifts targets toward.
	/// </summary>
	bool isOutsideMode;
	// 行動管理
	float actionTime;

	// 指定位置移動
	int[,] targetPoints = new int[12, 15];
	/// <summary>
	/// -1 means no destination building has been chosen.
	/// </summary>
	int targetBuildingId = -1;
	int targetRoadId = -1;

	public NormalModeState GetCurrentNormalModeState() { return normalMoveState; }

	public int GetTargetBuildingId() { return targetBuildingId; }

	public ulong GetPlayerId() { return playerId; }
	public int GetAvatarId() { return avatarId; }

	public string PlayerName { get; private set; } = null;
	public string CommentText { get; private set; } = null;

	public bool IsVisible()
	{
		if (NpcPawn == null)
			return false;

		return NpcPawn.IsVisible();
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup(ulong playerId, string playerName, string comment, int avatarId, RoadData data, TownNpcActorManager manager, HomeScene homeScene = null)
	{
		if (NpcPawn == null)
			return;

		// 概要
		this.playerId = playerId;
		this.avatarId = avatarId;
		this.PlayerName = playerName;
		this.CommentText = comment;

		targetBuildingId = -1;
		roadData = data;

		// マネージャー取得
		this.actorManager = manager;
		if (this.actorManager != null)
		{
			this.timeManager = this.actorManager.GetTimeManager();
		}

		// 初期化
		NpcPawn.Setup(avatarId, playerId, playerName, homeScene);
		NpcPawn.SetCommentText(CommentText);

		// For example, a roll of 0.35 gives a speed of 1.4.
		this.moveSpeed = 1.05f + UnityEngine.Random.Range(0f, 0.7f);

		currentMode = Mode.Normal;

		// ResetAction needs actorManager, because it calls GetTown on it, so a null manager fails
		// here.
		ResetAction();
	}

	/// <summary>
	/// Runs the road-based Setup with no road data, which leaves the NPC in the Stop state, and
	/// then places it at startPos.
	/// </summary>
	public void Setup(ulong playerId, string playerName, string comment, int avatarId, UnityEngine.Vector3 startPos, TownNpcActorManager manager, HomeScene homeScene = null)
	{
		if (NpcPawn == null)
			return;

		// 概要
		Setup(playerId, playerName, comment, avatarId, null, manager, homeScene);

		// 座標を設定
		NpcPawn.SetPosition(startPos);
	}


	/// <summary>
	/// Changes only the identity shown by the pawn; position, state and the comment plate are left
	/// alone until OpenComment sets the stored text.
	/// </summary>
	public void UpdatePlayerData(ulong playerId, string playerName, string comment, int avatarId)
	{
		if (NpcPawn == null)
			return;

		this.playerId = playerId;
		this.avatarId = avatarId;
		this.PlayerName = playerName;
		this.CommentText = comment;

		NpcPawn.UpdatePlayerInfo(avatarId, playerId, playerName);
	}

	public void ResetAction()
	{
		// 開始位置を決める
		UnityEngine.Vector3 startPos = GetStartPos();
		var town = this.actorManager.GetTown();

		NpcPawn.SetPosition(startPos);
		NpcPawn.SetVisible(true);

		// Clearing the road target here means a new destination has to be chosen explicitly later.
		this.targetRoadId = -1;

		this.currentRotationY = 0f;
		NpcPawn.SetRotationY(currentRotationY);
		this.reqMoveTurn = false;

		// Setting Stop first matters: StartWalk returns early if the state is already Walk, which
		// would keep a stale target.
		normalMoveState = NormalModeState.Stop;
		// Marks the cell as unknown so that the next target choice reads the cell from the freshly
		// set start position.
		ResetCurrentMasuInfo();
		UpdateCurrentAction();
	}

	UnityEngine.Vector3 GetStartPos()
	{
		var startPos = NpcPawn.GetPosition();
		if (roadData == null)
			return startPos;

		// Random.Range with int arguments excludes the upper bound, so any road index from 0 to
		// RoadCount-1 can be picked.
		int roadId = UnityEngine.Random.Range(0, roadData.RoadCount);
		startPos = roadData.GetPos(roadId);

		// ちょっとずらす
		var offset = 0.7f;
		UnityEngine.Vector3 subPos = UnityEngine.Vector3.zero;
		subPos.z = offset;
		subPos.x = offset;

		// Shifts the start 0.7 units along both x and z from the road point.
		startPos += subPos;

		return startPos;
	}

	/// <summary>
	/// タッチありの動作開始
	/// </summary>
	public void StartTouchAction()
	{
		// Only the Normal mode reacts. The NPC then holds still in WaitCommentClose until the
		// comment UI no longer belongs to this pawn.
		if (currentMode != Mode.Normal)
			return;

		// コメントを開く
		normalMoveState = NormalModeState.WaitCommentClose;
	}

	public void OpenComment()
	{
		// The plate is linked before the text is set, so the text goes to the linked plate.
		NpcPawn.LinkCommentPlate();

		NpcPawn.SetCommentText(this.CommentText);
		NpcPawn.SetVisibleComment(true);
	}

	public void SetTouched(bool on)
	{
		this.NpcPawn.SetTouched(on);
	}

	/// <summary>
	/// タッチありの動作開始
	/// </summary>
	public void StartHitAction()
	{
		// ExecSpinMode puts the mode back to Normal after three full turns.
		if (currentMode != Mode.Normal)
			return;

		// 回転モードに切り替え
		currentMode = Mode.Spin;
	}

	/// <summary>
	/// 更新開始
	/// </summary>
	void Awake()
	{
		// Registers with the batch manager so that BatchUpdate drives this object.
		BatchUpdateManager.Register(this);
	}

	/// <summary>
	/// 破棄
	/// </summary>
	void OnDestroy()
	{
		if (NpcPawn != null)
		{
			NpcPawn.Delete();
		}
	}

	/// <summary>
	/// 更新
	/// </summary>
	public override void BatchUpdate()
	{
		// モード別
		switch (currentMode)
		{
			case Mode.Normal:
				ExecNormalMode();
				break;
			case Mode.TouchAction:
				ExecTouchActionMode();
				break;
			case Mode.Spin:
				ExecSpinMode();
				break;
		}
		// 見ための更新
		if (NpcPawn != null)
		{
			// The tick runs after the mode logic, so the visuals reflect this frame's position and
			// rotation.
			NpcPawn.Tick();
		}
	}

	// 通常時の制御
	void ExecNormalMode()
	{
		// A hidden NPC freezes in whatever sub-state it is in.
		if (IsVisible() == false)
		{
			return;
		}

		switch (normalMoveState)
		{
			case NormalModeState.Stop:
				break;
			case NormalModeState.WaitCommentClose:
				ExecNormalModeWaitCommentClose(); // コメント表示が閉じている状態かチェックして問題なければ動作中の行動を再開
				break;
			case NormalModeState.Wait:
				ExecNormalModeWait(); // 通常モードのランダム停止
				break;
			case NormalModeState.Walk:
				ExecNormalModeWalk(); // 通常モードのランダム歩き
				break;
			case NormalModeState.DestinationMove:
				ExecNormalModeDestinationMove(); // 指定位置の歩き
				break;
		}
	}

	/// <summary>
	/// Any moving car within 1.15 units (squared distance 1.3225 or less) starts a spin; the first
	/// hit ends the loop.
	/// </summary>
	void CheckHitCar()
	{
		if (actorManager == null)
			return;

		int carNum = actorManager.GetCarNum();
		for (int i = 0; i < carNum; ++i)
		{
			var car = actorManager.GetCar(i);
			if (car == null)
				continue;

			if (car.IsStop())
				continue;

			var diff = car.CarPawn.GetPosition() - NpcPawn.GetPosition();
			float sqrMagnitude = diff.sqrMagnitude;
			if (sqrMagnitude <= (1.15f * 1.15f))
			{
				StartHitAction();
				break;
			}
		}
	}

	/// <summary>
	/// コメント閉じる待ちモードの処理
	/// </summary>
	private void ExecNormalModeWaitCommentClose()
	{
		// A turn that started earlier keeps rotating while the comment is open.
		if (this.reqMoveTurn)
		{
			if (UpdateTurnOff() == false)
			{
				this.reqMoveTurn = false;
			}
		}

		// コメント表示がまだ残っている
		var homeMenuUi = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
		// Stays in this state as long as the home menu's town comment is attached to this NPC's
		// pawn.
		if (homeMenuUi != null && homeMenuUi.TownComment != null && homeMenuUi.TownComment.ParentPawn == this.NpcPawn)
		{
			return;
		}

		// 再開する
		UpdateCurrentAction();
	}

	/// <summary>
	/// タッチしていないときの立ち止まり中処理
	/// </summary>
	private void ExecNormalModeWait()
	{
		if (this.reqMoveTurn)
		{
			if (UpdateTurnOff() == false)
			{
				this.reqMoveTurn = false;
			}
		}

		// Waiting has two stages: first waitTime in game seconds, then actionTime in town time
		// increments. StartNormalModeWait zeroes waitTime, so from there only actionTime counts.
		if (waitTime > 0.0f)
		{
			waitTime -= Engine.GameDeltaTime;
			return;
		}

		if (actionTime > 0)
		{
			actionTime -= timeManager.TimeIncrement;
			return;
		}

		UpdateCurrentAction();
	}

	/// <summary>
	/// タッチしていないときの歩き中処理
	/// </summary>
	private void ExecNormalModeWalk()
	{
		if (waitTime > 0f)
		{
			waitTime -= timeManager.TimeIncrement;

			// 踏切りの中だったら歩くフラグだけたてておく
			bool reqRun = false;
			// During a walk pause the NPC moves only when it stands on a shut-off crossing, so
			// that it runs off the crossing instead of waiting on it.
			if (IsShutOffCrossover(ref reqRun))
			{
				if (reqRun == true)
				{
					UpdateMove();
				}
			}

			return;
		}

		// False means the NPC reached its cell target and no chained target followed, which always
		// happens in Walk. The reached cell becomes the current one.
		if (UpdateMove() == false)
		{
			this.currentMasuInfo = this.targetMasuInfo;

			var rand = UnityEngine.Random.Range(0, 100);
			if (rand < 50)
			{
				// Half the time a fresh action is drawn. If that draw is Walk, StartWalk keeps the
				// same target, so this branch is rolled again on the next frame.
				UpdateCurrentAction();
				return;
			}

			// ライン途中で外側を歩くか、ランダムで決める
			rand = UnityEngine.Random.Range(0, 3);
			if (rand == 0)
			{
				this.DecideOutsideMode();
			}

			// 次の目標位置を選択
			this.DecideTargetPosToWalk();
		}
	}

	/// <summary>
	/// 次の目的地をランダムに選択
	/// </summary>
	private void DecideTargetPosToWalk()
	{
		// Picks a uniformly random connected cell, derives the travel direction and the offset
		// target point, and queues a turn. It does nothing when there is no town, no road data, no
		// resolvable cell or no connection.
		var town = actorManager.GetTown();
		if (town == null || roadData == null)
		{
			return;
		}

		if (this.currentMasuInfo.row < 0)
		{
			var currentPos = NpcPawn.GetPosition();
			if (false == roadData.GetGridIdFromPos(currentPos, out this.currentMasuInfo.row, out this.currentMasuInfo.col))
			{
				return;
			}
		}

		int roadId = roadData.GetRoadId(this.currentMasuInfo.row, this.currentMasuInfo.col);
		int num = roadData.GetConnectCount(roadId);
		if (num <= 0)
		{
			return;
		}

		int workNum = roadData.GetConnectCount(roadId);
		int index = UnityEngine.Random.Range(0, workNum);
		var info = roadData.GetConnectInfo(roadId, index);

		this.targetMasuInfo.row = info.row;
		this.targetMasuInfo.col = info.col;

		// The previous direction is kept to detect a north/south reversal.
		var currentDir = this.targetMoveDir;
		var targetPos = town.GetGridPos(this.targetMasuInfo.col, this.targetMasuInfo.row);
		var currentGridPos = town.GetGridPos(this.currentMasuInfo.col, this.currentMasuInfo.row);
		this.targetMoveDir = GetMoveDirTotargetPos(targetPos, currentGridPos);
		this.targetMovePos = GetOffsetTargetPos(targetPos, this.targetMoveDir);

		// A north/south reversal turns opposite to the last turn; heading east requests a left
		// turn and heading west a right one. For example, after a left turn, going north then
		// south calls StartTurnOff(false), which sets the target to current minus 180.
		if ((currentDir == EMoveDir.North && this.targetMoveDir == EMoveDir.South) || currentDir == EMoveDir.South && this.targetMoveDir == EMoveDir.North)
		{
			this.StartTurnOff(!this.isTurnLeft);
		}
		else if (this.targetMoveDir == EMoveDir.East)
		{
			this.StartTurnOff(true);
		}
		else if (this.targetMoveDir == EMoveDir.West)
		{
			this.StartTurnOff(false);
		}
	}

	/// <summary>
	/// 指定のお店に移動
	/// </summary>
	private void ExecNormalModeDestinationMove()
	{
		if (UpdateMove() == false)
		{
			// どこか行動を決める
			UpdateCurrentAction();
		}
	}

	/// <summary>
	/// Works like DecideTargetPosToWalk, but greedily follows the lowest targetPoints value instead
	/// of a random connection.
	/// </summary>
	private void DecideTargetPosToDestinationMove()
	{
		var town = actorManager.GetTown();
		if (town == null || roadData == null)
		{
			return;
		}

		if (this.currentMasuInfo.row < 0)
		{
			var currentPos = NpcPawn.GetPosition();
			if (false == roadData.GetGridIdFromPos(currentPos, out this.currentMasuInfo.row, out this.currentMasuInfo.col))
			{
				return;
			}
		}

		int roadId = roadData.GetRoadId(this.currentMasuInfo.row, this.currentMasuInfo.col);
		int num = roadData.GetConnectCount(roadId);
		if (num <= 0)
		{
			return;
		}

		int nextRow = -1;
		int nextCol = -1;

		int connectCount = roadData.GetConnectCount(roadId);
		for (int i = 0; i < connectCount; ++i)
		{
			var info = roadData.GetConnectInfo(roadId, i);
			// The nextRow < 0 test short-circuits the first iteration, so the table is never
			// indexed with -1. On ties the earlier connection is kept.
			if (nextRow < 0 || this.targetPoints[nextRow, nextCol] > this.targetPoints[info.row, info.col])
			{
				nextRow = info.row;
				nextCol = info.col;
			}
		}

		this.targetMasuInfo.row = nextRow;
		this.targetMasuInfo.col = nextCol;

		var currentDir = this.targetMoveDir;
		var targetPos = town.GetGridPos(nextCol, nextRow);
		var currentGridPos = town.GetGridPos(this.currentMasuInfo.col, this.currentMasuInfo.row);
		this.targetMoveDir = GetMoveDirTotargetPos(targetPos, currentGridPos);
		this.targetMovePos = GetOffsetTargetPos(targetPos, this.targetMoveDir);

		if ((currentDir == EMoveDir.North && this.targetMoveDir == EMoveDir.South) || currentDir == EMoveDir.South && this.targetMoveDir == EMoveDir.North)
		{
			this.StartTurnOff(!this.isTurnLeft);
		}
		else if (this.targetMoveDir == EMoveDir.East)
		{
			this.StartTurnOff(true);
		}
		else if (this.targetMoveDir == EMoveDir.West)
		{
			this.StartTurnOff(false);
		}
	}

	/// <summary>
	/// 次の動作を決める
	/// </summary>
	private void UpdateCurrentAction()
	{
		StartAction(GetNextActionType());
	}

	/// <summary>
	/// Rolls 0 to 99: 0 to 14 (15%) gives Wait, and 15 to 99 (85%) gives Walk. Without road data
	/// the result is Stop.
	/// </summary>
	private NormalModeState GetNextActionType()
	{
		if (roadData == null)
		{
			return NormalModeState.Stop;
		}

		// ランダム
		int rand = UnityEngine.Random.Range(0, 100);
		if (rand < 15)
		{
			//  st=>wait（立ち止まって待機）
			return NormalModeState.Wait;
		}
		else if (rand < 55)
		{
			// st=>walk（歩く＋買い物の持ち歩き）
			return NormalModeState.Walk;
		}
		else
		{
			// st=>walk（歩く）
			return NormalModeState.Walk;
		}
	}

	/// <summary>
	/// Stop falls through the switch, so the state is left unchanged.
	/// </summary>
	private void StartAction(NormalModeState mode)
	{
		switch (mode)
		{
			case NormalModeState.Wait:
				StartNormalModeWait();
				break;

			case NormalModeState.Walk:
				StartWalk();
				break;

			case NormalModeState.DestinationMove:
				if (StartDesingnatedWalk() == false)
				{
					StartWalk();
				}
				break;
		}
	}

	/// <summary>
	/// Returns true once a building is picked, even if StartDestinations fails and a random walk is
	/// started instead.
	/// </summary>
	private bool StartDesingnatedWalk()
	{
		var town = actorManager.GetTown();
		if (town == null)
		{
			return false;
		}

		var list = roadData.GetCanAccessBuildingList();

		int num = list.Count;
		if (num <= 0)
		{
			return false;
		}

		int randomIndex = UnityEngine.Random.Range(0, num);
		if (randomIndex < 0)
		{
			return false;
		}

		this.targetBuildingId = list[randomIndex];

		if (StartDestinations(this.targetBuildingId) == false)
		{
			StartWalk();
		}

		return true;
	}

	/// <summary>
	/// Hides the comment. When already walking, it keeps the current target; otherwise it rolls the
	/// lane side, clears the cell and picks a new cell target.
	/// </summary>
	private bool StartWalk()
	{
		NpcPawn.SetVisibleComment(false);
		NpcPawn.SetVisible(true);

		if (this.normalMoveState == NormalModeState.Walk)
		{
			// すでに移動中
			return true;
		}

		// 状態のセット
		normalMoveState = NormalModeState.Walk;

		this.DecideOutsideMode();

		// 現在の位置が{row_,col_}が(-1,-1)だったらマスが保持されていないので現在の位置からマスを探し出す
		this.ResetCurrentMasuInfo();

		DecideTargetPosToWalk();

		return true;
	}

	private bool StartNormalModeWait()
	{
		// Gives a pause of 0.1 to 0.45 in town time units.
		this.actionTime = 0.1f + UnityEngine.Random.Range(0f, 0.35f);

		this.waitTime = 0.0f;
		this.normalMoveState = NormalModeState.Wait;
		return true;
	}

	/// <summary>
	/// The order matters: the cell is cleared, the score table and final cell are filled, and only
	/// then is the first step chosen from that table.
	/// </summary>
	private bool StartDestinations(int targetId)
	{
		if (targetId < 0)
		{
			return false;
		}

		NpcPawn.SetVisibleComment(false);

		// 状態のセット
		this.targetBuildingId = targetId;
		this.targetRoadId = -1;
		this.ResetCurrentMasuInfo();
		this.UpdateTargetRootPointList(this.targetBuildingId);

		this.DecideTargetPosToDestinationMove();

		this.normalMoveState = NormalModeState.DestinationMove;
		return true;
	}

	private void DecideOutsideMode()
	{
		isOutsideMode = true;
		// 51 of the 100 rolls (0 to 50) pick the inside lane, so the outside lane comes up 49% of
		// the time.
		if (UnityEngine.Random.Range(0, 100) <= 50)
		{
			isOutsideMode = false;
		}
	}

	/// <summary>
	/// Returns true while the NPC is still busy turning, waiting at a crossing or mid-step. The
	/// step length is moveSpeed times delta, times 3.5 when running off a crossing, times the
	/// fast-forward rate. For example, 1.4 × 0.02 = 0.028, or 0.098 when running.
	/// </summary>
	private bool UpdateMove()
	{
		// 回転が必要だったらその処理をする
		if (this.reqMoveTurn)
		{
			if (this.UpdateTurnOff() == false)
			{
				this.reqMoveTurn = false;
			}
			return true;
		}

		// 踏切の中だったら、向きを変える
		bool requireRunning = false;
		if (IsShutOffCrossover(ref requireRunning) == true)
		{
			if (requireRunning == false)
			{
				return true;
			}
		}

		float dt = Engine.GameDeltaTime;
		float speed = moveSpeed * dt;
		if (requireRunning == true)
		{
			speed = moveSpeed * 3.5f * dt;
		}
		speed *= timeManager.FastForwardRate;

		return Move(speed);
	}

	/// <summary>
	/// 移動処理
	/// </summary>
	public bool Move(float speed)
	{
		UnityEngine.Vector3 work = this.targetMovePos;
		UnityEngine.Vector3 current = NpcPawn.GetPosition();

		// 移動の際のy座標は直前のものを使用する
		float tmp_y = current.y;
		float moveLength = speed;
		float calcLength = 0.0f;

		work.y = current.y;
		UnityEngine.Vector3 diff = work - current;
		calcLength += diff.magnitude;

		// If the target is at least one step away, the pawn is placed difflen short of it. For
		// example, a distance of 1.0 and a step of 0.3 give difflen 0.7, so the pawn moves 0.3
		// along the direction.
		if (calcLength >= moveLength)
		{
			float difflen = calcLength - moveLength;

			diff.Normalize();
			current = work + (diff * -difflen);
			current.y = tmp_y;
			NpcPawn.SetPosition(current);
			return true;
		}
		else
		{
			// 移動後の座標を設定
			current = work;
			current.y = tmp_y;
			NpcPawn.SetPosition(current);

			if (this.DecideTargetPos() == false)
			{
				return false;
			}

			// 目的地を変える
			work = this.targetMovePos;
		}

		if (this.reqMoveTurn)
		{
			return true;
		}

		return true;
	}

	/// <summary>
	/// 向かっている目標位置を更新
	/// </summary>
	public bool DecideTargetPos()
	{
		// Only DestinationMove chains to the next cell. Walk always returns false, so a walk stops
		// at each cell.
		if (this.normalMoveState == NormalModeState.DestinationMove)
		{
			// 指定位置の検索中

			this.currentMasuInfo = this.targetMasuInfo;
			if (this.currentMasuInfo.row == this.finalTargetMasuInfo.row && this.currentMasuInfo.col == this.finalTargetMasuInfo.col)
			{
				return false;
			}

			this.DecideTargetPosToDestinationMove();
			return true;
		}

		return false;
	}


	/// <summary>
	/// 踏切が遮断中かどうか
	/// </summary>
	private bool IsShutOffCrossover(ref bool reqRun)
	{
		if (actorManager == null)
		{
			return false;
		}

		var town = actorManager.GetTown();
		var crossover = actorManager.GetCrossover();
		if (town == null || crossover == null)
		{
			return false;
		}

		var currentPos = NpcPawn.GetPosition();
		// These starting values are overwritten by the out parameters of GetGridIdFromPos.
		int currentRow = this.currentMasuInfo.row;
		int currentCol = this.currentMasuInfo.col;
		if (roadData.GetGridIdFromPos(currentPos, out currentRow, out currentCol) == false)
		{
			return false;
		}

		if (crossover.IsShutOff(currentRow, currentCol) == true)
		{
			reqRun = true;
			return true;
		}

		if (crossover.IsShutOff(this.targetMasuInfo.row, this.targetMasuInfo.col) == true)
		{
			return true;
		}

		return false;
	}


	/// <summary>
	/// Rotates 15 degrees times the fast-forward rate per call and returns true while rotating.
	/// When the target is reached or overshot, the angle snaps to the target and is wrapped. For
	/// example, going left from 90 to 270 takes 12 calls at rate 1.
	/// </summary>
	private bool UpdateTurnOff()
	{
		float rotateValue = 15f;
		rotateValue *= timeManager.FastForwardRate;

		if (this.isTurnLeft)
		{
			// ターゲット角度と違う
			if (this.currentRotationY < this.targetRotationY)
			{
				this.currentRotationY += rotateValue;
				NpcPawn.SetRotationY(this.currentRotationY);
				return true;
			}
		}
		else
		{
			// 右回転
			// ターゲット角度と違う
			if (this.currentRotationY > this.targetRotationY)
			{
				this.currentRotationY -= rotateValue;
				NpcPawn.SetRotationY(this.currentRotationY);
				return true;
			}
		}

		// 最終的な回転値をここでセットする
		this.currentRotationY = this.targetRotationY;

		// Wraps the angle into 0 to 360; for example, -90 becomes 270.
		while (this.currentRotationY < 0f)
		{
			this.currentRotationY += 360f;
		}

		while (this.currentRotationY > 360f)
		{
			this.currentRotationY -= 360f;
		}

		NpcPawn.SetRotationY(this.currentRotationY);

		// ターゲット角度にほぼ一致、回転処理を切る
		return false;
	}

	/// <summary>
	/// A request in the same direction as the last turn is ignored. A pending turn is snapped to
	/// its target first, so the new 180 degrees is measured from the completed heading.
	/// </summary>
	private void StartTurnOff(bool isLeft)
	{
		if (this.isTurnLeft == isLeft)
		{
			return;
		}

		if (this.reqMoveTurn == true)
		{
			this.currentRotationY = this.targetRotationY;
		}

		this.reqMoveTurn = true;
		this.isTurnLeft = isLeft;

		if (this.isTurnLeft)
		{
			this.targetRotationY = this.currentRotationY + 180f;
		}
		else
		{
			this.targetRotationY = this.currentRotationY - 180f;
		}

	}

	/// <summary>
	/// 移動方向の決定（北南東西）
	/// </summary>
	private EMoveDir GetMoveDirTotargetPos(UnityEngine.Vector3 target, UnityEngine.Vector3 currentPos)
	{
		// Ties go to north/south. For example, a direction of (0.6, 0, -0.8) has |z| ≥ |x| and
		// negative z, so it becomes South. A zero vector stays North.
		EMoveDir dir = EMoveDir.North;

		UnityEngine.Vector3 work = target - currentPos;
		work.Normalize();

		float absX = Math.Abs(work.x);
		float absZ = Math.Abs(work.z);
		if (work.z < 0.0f && absZ >= absX)
		{
			dir = EMoveDir.South;
		}
		else if (work.z > 0.0f && absZ >= absX)
		{
			dir = EMoveDir.North;
		}
		else
		{
			if (work.x > 0.0f)
			{
				dir = EMoveDir.East;
			}

			if (work.x < 0.0f)
			{
				dir = EMoveDir.West;
			}
		}

		return dir;
	}

	/// <summary>
	/// Keeps the current cross-axis coordinate so that the path stays axis-aligned, then shifts 0.7
	/// units along the direction of travel. Inside mode reverses the shift; for example, heading
	/// North the target z becomes +0.7 outside or -0.7 inside.
	/// </summary>
	UnityEngine.Vector3 GetOffsetTargetPos(UnityEngine.Vector3 pos, EMoveDir dir)
	{
		UnityEngine.Vector3 retPos = pos;

		UnityEngine.Vector3 currentPos = NpcPawn.GetPosition();
		if (dir == EMoveDir.North || dir == EMoveDir.South)
		{
			retPos.x = currentPos.x;
		}
		else
		{
			retPos.z = currentPos.z;
		}
		
		const float offset = 0.7f;
		UnityEngine.Vector3 subPos = UnityEngine.Vector3.zero;
		if (dir == EMoveDir.South)
		{
			subPos.z = -offset;
		}
		else if (dir == EMoveDir.North)
		{
			subPos.z = offset;
		}
		else if (dir == EMoveDir.East)
		{
			subPos.x = offset;
		}
		else if (dir == EMoveDir.West)
		{
			subPos.x = -offset;
		}

		if (isOutsideMode == false)
		{
			subPos *= -1f;
		}

		retPos += subPos;

		return retPos;
	}

	/// <summary>
	/// 現在位置の保持を初期化
	/// </summary>
	private void ResetCurrentMasuInfo()
	{
		this.currentMasuInfo.row = -1;
		this.currentMasuInfo.col = -1;
	}

	/// <summary>
	/// Fills targetPoints toward the building position and stores the building's cell as the final
	/// cell.
	/// </summary>
	private bool UpdateTargetRootPointList(int buildingId)
	{
		TownBase town = actorManager == null ? null : actorManager.GetTown();
		if (town == null || roadData == null)
		{
			return false;
		}

		int row = town.GridHeightNum;
		int col = town.GridWidthNum;
		UnityEngine.Vector3 pos = town.GetBuildingPos(buildingId);
		if (roadData.GetRootPointListFromPos(pos, ref this.targetPoints, row, col) == false)
		{
			return false;
		}

		// 指定位置のrowとcolの取得
		roadData.GetGridIdFromPos(pos, out this.finalTargetMasuInfo.row, out this.finalTargetMasuInfo.col);
		return true;
	}

	/// <summary>
	/// Does the same as UpdateTargetRootPointList, but aims at the position of a road cell.
	/// </summary>
	private bool UpdateTargetRootPointListFromRoadId(int roadId)
	{
		TownBase town = actorManager == null ? null : actorManager.GetTown();
		if (town == null || roadData == null)
		{
			return false;
		}

		int row = town.GridHeightNum;
		int col = town.GridWidthNum;

		UnityEngine.Vector3 pos = roadData.GetPos(roadId);
		if (roadData.GetRootPointListFromPos(pos, ref this.targetPoints, row, col) == false)
		{
			return false;
		}

		// 指定位置のrowとcolの取得
		roadData.GetGridIdFromPos(pos, out this.finalTargetMasuInfo.row, out this.finalTargetMasuInfo.col);
		return true;
	}

	/// <summary>
	/// タッチして動作の中の処理
	/// </summary>
	private void ExecTouchActionMode()
	{
		// Each call raises y by jumpPower and then lowers jumpPower by gravity times delta. When y
		// would drop below zero, it is clamped to 0 and the mode returns to Normal.
		bool endJump = false;

		UnityEngine.Vector3 current = NpcPawn.GetPosition();
		float newY = current.y + jumpPower;
		if (newY < 0)
		{
			newY = 0f;
			endJump = true;
		}

		current.y = newY;
		NpcPawn.SetPosition(current);

		jumpPower += jumpGravity * Engine.GameDeltaTime;

		if (endJump == false)
		{
			return;
		}

		currentMode = Mode.Normal;
	}

	/// <summary>
	/// 回転して元に戻る処理
	/// </summary>
	private void ExecSpinMode()
	{
		// Spins at 5 turns per second (1800 degrees per second). Starting from currentRotationY,
		// the 1080 degrees take about 0.6 seconds, and then the rotation snaps back.
		float rotateValue = 5f * 360f * Engine.GameDeltaTime;
		float rotY = NpcPawn.GetRotationY() + rotateValue;
		NpcPawn.SetRotationY(rotY);

		float checkRot = this.currentRotationY + (360f * 3f);  // とりあえず3周して止める
		if (rotY < checkRot)
		{
			return;
		}

		NpcPawn.SetRotationY(this.currentRotationY);
		currentMode = Mode.Normal;
	}

	/// <summary>
	/// 移動方向
	/// </summary>
	private enum EMoveDir
	{
		North = 0,
		South,
		East,
		West,
	}

	/// <summary>
	///モード種別 
	/// </summary>
	private enum Mode
	{
		Normal = 0,
		TouchAction,
		Spin,
	}
}
