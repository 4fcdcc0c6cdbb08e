/*
 * Drives one town car as a per-batch state machine: timed actions from its NPC data pick a
 * destination (home, office, a building of a type, a town exit, or random wandering), and movement
 * states walk it cell by cell over the road grid. BatchUpdate first lets UpdateTime schedule hour
 * changes, then dispatches on Mode; Normal mode dispatches again on NormalModeState. Route picking
 * fills the two-cell lookahead (currentMasuInfo, targetMasuInfo, targetNextMasuInfo) and
 * targetMovePos, which Move consumes; on arrival, DecideTargetPos advances the lookahead. Setup
 * must run first, since almost every path uses npcData, actorManager, roadData and timeManager
 * without null checks.
 */
using UnityEngine;
using Machikoro;
using Random = UnityEngine.Random;

/// <summary>
/// 車
/// </summary>
public class TownCarController : EngineBehaviour
{
	public TownCarPawn CarPawn;
	private int carDataId;
	private TownNpcData npcData;
	private int homeBuildingId;
	private int officeBuildingId;
	private RoadData roadData;
	private TownNpcActorManager actorManager;
	private TownTimeManager timeManager;
	/// <summary>
	/// Hour whose action is pending, or -1 when none; UpdateTime applies it once actionStartMinut
	/// counts down to zero.
	/// </summary>
	private int reqActionTime = -1;

	private float moveSpeed = 0.05f;
	private Mode currentMode;
	private float jumpPower;
	private float jumpGravity;
	private float currentRotationY;
	private float targetRotationY;
	private float addRotateY;
	/// <summary>
	/// Random delay before a pending hour change takes effect, counted down by
	/// timeManager.TimeIncrement.
	/// </summary>
	private float actionStartMinut;
	/// <summary>
	/// Building the car is currently in or at, or -1 while it is on the road; StartDestinations and
	/// StartTownOut branch on this sign.
	/// </summary>
	private int currentInBuildingId = -1;
	private NormalModeState normalMoveState;
	private TownNpcActionType currentActionType;
	/// <summary>
	/// Per-cell route scores indexed [row, col], filled by roadData.GetRootPointListFromPos;
	/// GetNearestMasuToDestinationMove steps to the neighbour with the lowest score.
	/// </summary>
	private int[,] targetPoints = new int[12, 15];
	private Vector3 targetMovePos;
	/// <summary>
	/// True while a rotation started by StartTurnOff is still running; UpdateMove holds movement
	/// until UpdateTurnOff finishes it, and Move stops its loop when it is set.
	/// </summary>
	private bool reqMoveTurn;
	private int targetBuildingId = -1;
	private int targetRoadId = -1;
	/// <summary>
	/// Pause before the next movement, counted down by Engine.GameDeltaTime in Walk and GroundMove.
	/// </summary>
	private float waitTime;
	private TrackData.SMasuInfo currentMasuInfo;
	private TrackData.SMasuInfo targetMasuInfo;
	private TrackData.SMasuInfo targetNextMasuInfo;
	/// <summary>
	/// Grid cell of the current destination; DecideTargetPos reports arrival when currentMasuInfo
	/// equals it.
	/// </summary>
	private TrackData.SMasuInfo finalTargetMasuInfo;
	private EMoveDir targetMoveDir;
	/// <summary>
	/// Target saved by StartTrunMode while the car makes its sideways shift; ExecTrunMode restores
	/// it.
	/// </summary>
	private Vector3 tempTargetPos;
	private int currentTime;
	/// <summary>
	/// Used two ways: as the delay before Wait acts (counted down by GameDeltaTime) and as the
	/// OfficeWalkBit duration (counted down by TimeIncrement).
	/// </summary>
	private float actionTime;

	/// <summary>
	/// Order must match RoadData.ConnectDir, because CanTownOutFromRoad casts one to the other by
	/// underlying value.
	/// </summary>
	private enum EMoveDir
	{
		North,
		South,
		East,
		West,
	};

	private enum Mode
	{
		Normal,
		TouchAction,
		Turn,
	}

	public enum NormalModeState
	{
		Stop,
		Wait,
		GoOut,
		Walk,
		DestinationMove,
		DestinationTownOutMove,
		TownOut,
		TownInto,
		Into,
		GroundMove,
	}

	public TownNpcActionType GetCurrentActionType()
	{
		return this.currentActionType;
	}

	public NormalModeState GetCurrentNormalModeState()
	{
		return this.normalMoveState;
	}


	public int GetTargetBuildingId()
	{
		return this.targetBuildingId;
	}
	
	public TownNpcData GetNpcData()
	{
		return this.npcData;
	}

	public int GetHomeBuildingId()
	{
		return this.homeBuildingId;
	}

	public int GetOfficeBuildingId()
	{
		return officeBuildingId;
	}

	public int GroupId { get; private set; }

	/// <summary>
	/// True only when a pawn exists and is hidden; without a pawn the car is not reported as
	/// stopped.
	/// </summary>
	public bool IsStop()
	{
		if (CarPawn == null) return false;
		if (!CarPawn.IsVisible()) return true;
		return false;
	}

	/// <summary>
	/// 可視化
	/// </summary>
	public bool IsVisible()
	{
		if (CarPawn == null) return false;
		return CarPawn.IsVisible();
	}

	/// <summary>
	/// Leaves every field unchanged and returns early when there is no pawn or the NPC entry or its
	/// car data cannot be found. ResetAction needs actorManager, which it calls without a null
	/// check.
	/// </summary>
	public void Setup(int carId, int groupId, int homeId, int officeId, ref RoadData data, TownNpcActorManager manager)
	{
		if (CarPawn == null) return;
		npcData = ResourceManager.TownNpcDatabase.GetCarData(carId);
		CarData carData = (npcData == null) ? null : ResourceManager.CarDatabase.GetCarData(npcData.AvatarId);
		if (carData == null) return;
		this.carDataId = carId;
		GroupId = groupId;
		this.homeBuildingId = homeId;
		this.officeBuildingId = officeId;
		// The home building is the first target, so a car starts out heading home until an action
		// says otherwise.
		this.targetBuildingId = homeBuildingId;
		this.roadData = data;
		this.actorManager = manager;
		if (actorManager != null) timeManager = actorManager.GetTimeManager();
		CarPawn.Setup(npcData.AvatarId);
		this.moveSpeed = npcData.BaseSpeed;
		currentMode = Mode.Normal;
		ResetAction();
	}

	/// <summary>
	/// Puts the car back at its starting point, hidden and stopped, then runs the action for the
	/// current hour. When the home building-type record has Id -1, the start is a randomly chosen
	/// town-exit road instead of a building, and a destination route is planned from there.
	/// </summary>
	public void ResetAction()
	{
		currentInBuildingId = homeBuildingId;
		Vector3 pos = new Vector3(0, 0, 0);
		TownBase town = actorManager.GetTown();
		TownBuildingTypeData data = ResourceManager.TownNpcDatabase.GetBuildingTypeData(currentInBuildingId);
		if (data != null && data.Id == -1)
		{
			// Clears the lookahead so UpdateStartPosFromTownOut and
			// DecideTargetPosToDestinationMove start from the road cell they resolve.
			ResetCurrentMasuInfo();
			UpdateStartPosFromTownOut();
			pos = CarPawn.GetPosition();
			targetMovePos = pos;
			DecideTargetPosToDestinationMove();
		}
		else if (town != null)
		{
			pos = town.GetBuildingPos(currentInBuildingId);
		}
		CarPawn.SetPosition(pos);
		CarPawn.SetVisible(false);
		targetRoadId = -1;
		currentRotationY = 0.0f;
		CarPawn.SetRotationY(currentRotationY);
		reqMoveTurn = false;
		reqActionTime = -1;
		normalMoveState = NormalModeState.Stop;
		currentActionType = TownNpcActionType.None;
		if (timeManager != null) currentTime = timeManager.CurrentHour;
		// Runs the current hour's action at once, so a reset car need not wait for the next hour
		// change.
		UpdateCurrentAction(currentTime);
	}

	/// <summary>
	/// Only starts from Normal mode, so a touch during a turn or a jump is ignored. The first
	/// update raises the car by jumpPower, then gravity lowers jumpPower each update.
	/// </summary>
	public void StartTouchAction()
	{
		if (currentMode != Mode.Normal) return;
		currentMode = Mode.TouchAction;
		jumpGravity = -1.1999999f;
		jumpPower = 0.5f;
	}

	void Awake()
	{
		// The car is updated through BatchUpdateManager's BatchUpdate calls, not Unity's Update.
		BatchUpdateManager.Register(this);
	}

	void OnDisable()
	{
	}

	public override void BatchUpdate()
	{
		// Time runs first so an action started this batch is already in effect when the mode logic
		// runs.
		UpdateTime();
		switch (currentMode)
		{
			case Mode.Normal: ExecNormalMode(); break;
			case Mode.TouchAction: ExecTouchActionMode(); break;
			case Mode.Turn: ExecTrunMode(); break;
			default: break;
		}
	}

	/// <summary>
	/// On an hour change the action is not applied at once: StartReqAction sets a random 0–0.5
	/// delay. Once the delay runs out, currentTime takes the requested hour and its action runs. If
	/// the hour moved on again meanwhile, reqNextTime lets the code fall through, and the newer
	/// hour is requested, which replaces a request not yet applied.
	/// </summary>
	private void UpdateTime()
	{
		if (timeManager == null) return;
		bool reqNextTime = false;
		if (reqActionTime >= 0)
		{
			actionStartMinut -= timeManager.TimeIncrement;
			reqNextTime = (reqActionTime == timeManager.CurrentHour) ? false : true;
			if (actionStartMinut <= 0)
			{
				currentTime = reqActionTime;
				UpdateCurrentAction(currentTime);
				reqActionTime = -1;
			}
			if (reqNextTime == false) return;
		}
		if (currentTime != timeManager.CurrentHour)
		{
			StartReqAction(timeManager.CurrentHour);
			return;
		}
	}

	private void StartReqAction(int time)
	{
		reqActionTime = time;
		// Random per-car delay, so cars sharing a schedule do not all leave in the same update.
		actionStartMinut = Random.Range(0.0f, 0.5f);
	}

	/// <summary>
	/// While hidden, only the Wait state does anything; every other state is idle until an action
	/// makes the pawn visible again.
	/// </summary>
	private void ExecNormalMode()
	{
		if (!IsVisible())
		{
			if (normalMoveState == NormalModeState.Wait)
			{
				ExecNormalModeWait();
			}
			return;
		}
		CheckHitCar();
		switch (normalMoveState)
		{
			case NormalModeState.Stop: return;
			case NormalModeState.Walk: ExecNormalModeWalk(); break;
			case NormalModeState.DestinationMove: ExecNormalModeDestinationMove(); break;
			case NormalModeState.DestinationTownOutMove: ExecNormalModeDestionationTownOutMove(); break;
			case NormalModeState.TownOut: ExecNormalModeTownOut(); break;
			case NormalModeState.GoOut: ExecNormalModeGoOut(); break;
			case NormalModeState.Into: ExecNormalModeInto(); break;
			case NormalModeState.GroundMove: ExecNormalModeGroundMove(); break;
			default: break;
		}
	}

	void CheckHitCar()
	{
		if (actorManager == null) return;
	}

	/// <summary>
	/// Counts actionTime down in game time, then sends a DesignatedWalkAndTurn car to home or
	/// office. The action type changes even when no route starts, and the pawn is shown only when
	/// StartGoHome or StartAttendance returns true.
	/// </summary>
	void ExecNormalModeWait()
	{
		if (actionTime > 0.0f)
		{
			actionTime -= Engine.GameDeltaTime;
			return;
		}

		switch (currentActionType)
		{
			case TownNpcActionType.DesignatedWalkAndTurnHome:
				if (StartGoHome(null)) CarPawn.SetVisible(true);
				currentActionType = TownNpcActionType.GoHome;
				break;

			case TownNpcActionType.DesignatedWalkAndTurnOffice:
				if (StartAttendance(null)) CarPawn.SetVisible(true);
				currentActionType = TownNpcActionType.Attendance;
				break;

			default:
				normalMoveState = NormalModeState.Stop;
				break;
		}
	}

	/// <summary>
	/// Random wandering: during a waitTime pause the car moves only if it sits on a shut-off
	/// crossover cell, to clear it. When UpdateMove reports arrival, the reached cell becomes
	/// current and a new random neighbour is picked.
	/// </summary>
	void ExecNormalModeWalk()
	{
		if (waitTime > 0)
		{
			waitTime -= Engine.GameDeltaTime;

			bool reqRun = false;
			if (IsShutOffCrossover(ref reqRun) && reqRun) UpdateMove(false);
			return;
		}
		if (UpdateMove() == false)
		{
			currentMasuInfo = targetMasuInfo;
			DecideTargetPosToWalk();
		}
	}

	/// <summary>
	/// True only for exact opposites such as North and South; a 90-degree change returns false.
	/// </summary>
	bool IsTargetDirRevese(EMoveDir currentDir, EMoveDir targetDir)
	{
		if ((currentDir == EMoveDir.North && targetDir == EMoveDir.South) ||
			(currentDir == EMoveDir.South && targetDir == EMoveDir.North) ||
			(currentDir == EMoveDir.East && targetDir == EMoveDir.West) ||
			(currentDir == EMoveDir.West && targetDir == EMoveDir.East))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Moves the lookahead one cell along a random route. targetMasuInfo takes the previously
	/// chosen next cell, a new next cell is picked from it, and targetMovePos is placed with lane
	/// and corner offsets based on the turn into that next cell. A reversed heading starts Turn
	/// mode; any other heading change starts an in-place rotation.
	/// </summary>
	void DecideTargetPosToWalk()
	{
		TownBase town = actorManager.GetTown();
		if (town == null || roadData == null) return;
		currentInBuildingId = -1;
		EMoveDir oldTargetMoveDir = targetMoveDir;
		Vector3 pos = CarPawn.GetPosition();
		// A negative row means the lookahead was reset, so the cells are rebuilt from the pawn's
		// position first.
		if (currentMasuInfo.row < 0)
		{
			if (roadData.GetGridIdFromPos(pos, out currentMasuInfo.row, out currentMasuInfo.col) == false) return;
		}
		if (targetNextMasuInfo.row < 0)
		{
			if (GetNextTargetGridToWalk(currentMasuInfo.row, currentMasuInfo.col, pos, targetMoveDir, out targetNextMasuInfo.row, out targetNextMasuInfo.col) == false) return;
			Vector3 targetVec = town.GetGridPos(targetNextMasuInfo.col, targetNextMasuInfo.row);
			targetMoveDir = GetMoveDirTotargetPos(targetVec, pos);
		}
		targetMasuInfo = targetNextMasuInfo;
		Vector3 nextTargetPos = town.GetGridPos(targetMasuInfo.col, targetMasuInfo.row);
		Vector3 currentTargetPos = town.GetGridPos(currentMasuInfo.col, currentMasuInfo.row);
		targetMoveDir = GetMoveDirTotargetPos(nextTargetPos, currentTargetPos);
		if (GetNextTargetGridToWalk(targetMasuInfo.row, targetMasuInfo.col, nextTargetPos, targetMoveDir, out targetNextMasuInfo.row, out targetNextMasuInfo.col) == false) return;
		Vector3 nextTargetPos2 = town.GetGridPos(targetNextMasuInfo.col, targetNextMasuInfo.row);
		EMoveDir turnMoveDir = GetMoveDirTotargetPos(nextTargetPos2, nextTargetPos);
		targetMovePos = GetOffsetTargetPos(nextTargetPos, turnMoveDir, targetMoveDir);
		if (IsTargetDirRevese(oldTargetMoveDir, targetMoveDir))
		{
			StartTrunMode();
		}
		else if (oldTargetMoveDir != targetMoveDir)
		{
			StartTurnOff(targetMoveDir);
		}
	}

	/// <summary>
	/// Returns one road cell connected to the given cell, or false when the cell has no connections
	/// or the town or road data is missing. Candidates are shuffled with 3 to cn+2 random swaps,
	/// then reordered pairwise, and the first entry wins.
	/// </summary>
	bool GetNextTargetGridToWalk(int currentRow, int currentCol, Vector3 currentPos, EMoveDir currentDir, out int targetRow, out int targetCol)
	{
		targetRow = -1;
		targetCol = -1;
		if (actorManager == null) return false;
		TownBase town = actorManager.GetTown();
		if (town == null || roadData == null) return false;
		int roadId = roadData.GetRoadId(currentRow, currentCol);
		if (roadData.GetConnectCount(roadId) <= 0) return false;
		int connectCount = roadData.GetConnectCount(roadId);
		// Room for four connections, one per direction.
		const int max = 4;
		int[] connectRowList = new int[max];
		int[] connectColList = new int[max];
		int cn = 0;
		for (int i = 0; i < connectCount; i++)
		{
			TrackData.SMasuInfo info = roadData.GetConnectInfo(roadId, i);
			connectRowList[cn] = info.row;
			connectColList[cn] = info.col;
			cn++;
		}
		// シャッフル
		if (cn > 1)
		{
			int shuffleCount = 3 + Random.Range(0, cn);
			for (int i = 0; i < shuffleCount; i++)
			{
				int idx1 = Random.Range(0, cn);
				int idx2 = Random.Range(0, cn);
				SubstiuteInt(ref connectRowList[idx1], ref connectRowList[idx2]);
				SubstiuteInt(ref connectColList[idx1], ref connectColList[idx2]);
			}
		}
		// 直進ルール
		for (int i = 0; i < cn; i++)
		{
			for (int j = i + 1; j < cn; j++)
			{
				int roadRow1 = connectRowList[i];
				int roadCol1 = connectColList[i];
				Vector3 pos1 = town.GetGridPos(roadCol1, roadRow1);
				EMoveDir checkDir1 = GetMoveDirTotargetPos(pos1, currentPos);
				int roadRow2 = connectRowList[j];
				int roadCol2 = connectColList[j];
				Vector3 pos2 = town.GetGridPos(roadCol2, roadRow2);
				EMoveDir checkDir2 = GetMoveDirTotargetPos(pos2, currentPos);

				int shuffle = Random.Range(0, 100);
				// 50%の確率で対象とする
				if (currentDir == checkDir1 && shuffle > 50) continue;

				if (currentDir == EMoveDir.North && checkDir2 != EMoveDir.South)
				{
					SubstiuteInt(ref connectRowList[i], ref connectRowList[j]);
					SubstiuteInt(ref connectColList[i], ref connectColList[j]);
					continue;
				}
				else if (currentDir == EMoveDir.South && checkDir2 != EMoveDir.North)
				{
					SubstiuteInt(ref connectRowList[i], ref connectRowList[j]);
					SubstiuteInt(ref connectColList[i], ref connectColList[j]);
					continue;
				}
				else if (currentDir == EMoveDir.East && checkDir2 != EMoveDir.West)
				{
					SubstiuteInt(ref connectRowList[i], ref connectRowList[j]);
					SubstiuteInt(ref connectColList[i], ref connectColList[j]);
					continue;
				}
				else if (currentDir == EMoveDir.West && checkDir2 != EMoveDir.East)
				{
					SubstiuteInt(ref connectRowList[i], ref connectRowList[j]);
					SubstiuteInt(ref connectColList[i], ref connectColList[j]);
					continue;
				}
			}
		}
		targetRow = connectRowList[0];
		targetCol = connectColList[0];
		return true;
	}

	bool SubstiuteInt(ref int data1, ref int data2)
	{
		int dummy = data1;
		data1 = data2;
		data2 = dummy;
		return true;
	}

	/// <summary>
	/// Called each update on a route to a building. Once UpdateMove returns false, at the final
	/// cell, listed action types switch to Into, aimed at the target building; others keep the
	/// state and call again.
	/// </summary>
	void ExecNormalModeDestinationMove()
	{
		if (UpdateMove(false)) return;
		switch (currentActionType)
		{
			case TownNpcActionType.GoHome:
			case TownNpcActionType.Attendance:
			case TownNpcActionType.DesingnatedWalk:
			case TownNpcActionType.GroundWalk:
			case TownNpcActionType.DesingnatedWalkNear:
			case TownNpcActionType.OfficeWalk:
			case TownNpcActionType.DesignatedWalkAndTurnOffice:
			case TownNpcActionType.DesignatedWalkAndTurnHome:
			case TownNpcActionType.OfficeWalkBit:
				currentInBuildingId = targetBuildingId;
				DecideTargetPosToInto();
				normalMoveState = NormalModeState.Into;
				break;

			default:
				break;
		}
	}

	/// <summary>
	/// At the exit road, the final target moves past the road centre in the exit direction. North,
	/// for example, adds 0.375 to x and 1.25 to z, and West subtracts 0.375 from z and 1.25 from x.
	/// The TownOut state then drives there.
	/// </summary>
	void ExecNormalModeDestionationTownOutMove()
	{
		if (UpdateMove(false)) return;

		Vector3 targetPos = CarPawn.GetPosition();
		Vector3 roadPos = roadData.GetPos(targetRoadId);
		targetMovePos = roadPos;
		EMoveDir dir = EMoveDir.North;
		// If the road no longer allows an exit, the state stays and the check repeats on the next
		// update.
		if (!CanTownOutFromRoad(targetRoadId, ref dir)) return;

		switch (dir)
		{
			case EMoveDir.North:
				targetMovePos.x += 0.375f;
				targetMovePos.z -= -1.25f;
				break;

			case EMoveDir.South:
				targetMovePos.x -= 0.375f;
				targetMovePos.z += -1.25f;
				break;

			case EMoveDir.East:
				targetMovePos.z += 0.375f;
				targetMovePos.x -= -1.25f;
				break;

			case EMoveDir.West:
				targetMovePos.z -= 0.375f;
				targetMovePos.x += -1.25f;
				break;
		}
		normalMoveState = NormalModeState.TownOut;
	}

	/// <summary>
	/// Wraps roadData.CanTownOutFromRoad with the town's grid size and returns the exit direction
	/// cast into EMoveDir.
	/// </summary>
	bool CanTownOutFromRoad(int roadId, ref EMoveDir dir)
	{
		TownBase town = (actorManager == null) ? null : actorManager.GetTown();
		if (roadData == null || town == null) return false;
		int gridHeightNum = town.GridHeightNum;
		int gridWidthNum = town.GridWidthNum;
		RoadData.ConnectDir rdDir = RoadData.ConnectDir.North;
		if (!roadData.CanTownOutFromRoad(roadId, gridHeightNum, gridWidthNum, ref rdDir)) return false;
		dir = (EMoveDir)rdDir;
		return true;
	}

	/// <summary>
	/// Collects every road that allows a town exit and returns one at random, or -1 when there is
	/// none or the town or road data is missing.
	/// </summary>
	int GetRoadIdForTownOut()
	{
		TownBase town = (actorManager == null) ? null : actorManager.GetTown();
		if (roadData == null || town == null) return -1;

		int gridHeightNum = town.GridHeightNum;
		int gridWidthNum = town.GridWidthNum;
		int roadCount = roadData.RoadCount;
		RoadData.ConnectDir rdDir = RoadData.ConnectDir.North;
		System.Collections.Generic.List<int> idList = new System.Collections.Generic.List<int>();
		for (int i = 0; i < roadCount; i++)
		{
			if (roadData.CanTownOutFromRoad(i, gridHeightNum, gridWidthNum, ref rdDir) == false) continue;
			idList.Add(i);
		}
		if (idList.Count <= 0) return -1;
		int selectId = Random.Range(0, idList.Count);
		return idList[selectId];
	}

	/// <summary>
	/// Places the car on a random exit road as if entering the town. The heading is the opposite of
	/// that road's exit direction, and the position gets the lane offset for the first turn.
	/// Returns false, leaving the pawn where it was, when no exit road or next cell is found.
	/// </summary>
	bool UpdateStartPosFromTownOut()
	{
		if (roadData == null) return false;
		targetRoadId = GetRoadIdForTownOut();
		if (targetRoadId < 0) return false;
		Vector3 initPos = roadData.GetPos(targetRoadId);
		EMoveDir outDir = EMoveDir.North;
		if (!CanTownOutFromRoad(targetRoadId, ref outDir)) return false;
		switch (outDir)
		{
			case EMoveDir.North: outDir = EMoveDir.South; break;
			case EMoveDir.South: outDir = EMoveDir.North; break;
			case EMoveDir.East: outDir = EMoveDir.West; break;
			case EMoveDir.West: outDir = EMoveDir.East; break;
		}
		this.targetMoveDir = outDir;

		int row = roadData.GetRow(targetRoadId);
		int col = roadData.GetCol(targetRoadId);
		currentMasuInfo.row = row;
		currentMasuInfo.col = col;

		if (GetNextTargetGridToWalk(row, col, initPos, outDir, out targetNextMasuInfo.row, out targetNextMasuInfo.col) == false) return false;
		int roadNextId = roadData.GetRoadId(targetNextMasuInfo.row, targetNextMasuInfo.col);
		Vector3 nextTargetPos = roadData.GetPos(roadNextId);
		EMoveDir turnMoveDir = GetMoveDirTotargetPos(nextTargetPos, initPos);
		initPos = GetOffsetTargetPos(initPos, turnMoveDir, outDir);
		CarPawn.SetPosition(initPos);
		StartTurnOff(outDir);
		return true;
	}

	/// <summary>
	/// After the exit drive, the car is hidden and off the grid. DesignatedWalkAndTurn types go to
	/// Wait, so ExecNormalModeWait sends them back later; all others stop.
	/// </summary>
	void ExecNormalModeTownOut()
	{
		if (UpdateMove(false)) return;
		currentInBuildingId = -1;
		CarPawn.SetVisible(false);
		switch (currentActionType)
		{
			case TownNpcActionType.DesignatedWalkAndTurnOffice:
			case TownNpcActionType.DesignatedWalkAndTurnHome:
				normalMoveState = NormalModeState.Wait;
				break;

			default:
				normalMoveState = NormalModeState.Stop;
				break;
		}
	}

	/// <summary>
	/// Same lookahead step as DecideTargetPosToWalk, but each next cell comes from
	/// GetNearestMasuToDestinationMove, so the route follows targetPoints. Returns false when the
	/// start cell cannot be resolved or a cell has no connections, and DecideTargetPos then treats
	/// the route as ended.
	/// </summary>
	bool DecideTargetPosToDestinationMove()
	{
		TownBase town = actorManager.GetTown();
		if (town == null || roadData == null) return false;
		currentInBuildingId = -1;
		EMoveDir oldTargetMoveDir = targetMoveDir;
		if (currentMasuInfo.row < 0)
		{
			Vector3 pos = CarPawn.GetPosition();
			if (roadData.GetGridIdFromPos(pos, out currentMasuInfo.row, out currentMasuInfo.col) == false) return false;
		}
		if (targetNextMasuInfo.row < 0)
		{
			if (GetNearestMasuToDestinationMove(currentMasuInfo.row, currentMasuInfo.col, ref targetNextMasuInfo.row, ref targetNextMasuInfo.col) == false) return false;
		}
		targetMasuInfo = targetNextMasuInfo;
		if (GetNearestMasuToDestinationMove(targetMasuInfo.row, targetMasuInfo.col, ref targetNextMasuInfo.row, ref targetNextMasuInfo.col) == false) return false;
		Vector3 nextTargetPos = town.GetGridPos(targetMasuInfo.col, targetMasuInfo.row);
		Vector3 currentTargetPos = town.GetGridPos(currentMasuInfo.col, currentMasuInfo.row);
		targetMoveDir = GetMoveDirTotargetPos(nextTargetPos, currentTargetPos);
		Vector3 nextTargetPos2 = town.GetGridPos(targetNextMasuInfo.col, targetNextMasuInfo.row);
		EMoveDir turnMoveDir = GetMoveDirTotargetPos(nextTargetPos2, nextTargetPos);
		targetMovePos = GetOffsetTargetPos(nextTargetPos, turnMoveDir, targetMoveDir);
		if (IsTargetDirRevese(oldTargetMoveDir, targetMoveDir))
		{
			StartTrunMode();
		}
		else if (oldTargetMoveDir != targetMoveDir)
		{
			StartTurnOff(targetMoveDir);
		}
		return true;
	}

	/// <summary>
	/// Picks the connected cell with the lowest targetPoints score; on ties the first one found is
	/// kept, since the comparison is strict.
	/// </summary>
	bool GetNearestMasuToDestinationMove(int currentRow, int currentCol, ref int targetRow, ref int targetCol)
	{
		if (roadData == null) return false;
		int roadId = roadData.GetRoadId(currentRow, currentCol);
		if (roadData.GetConnectCount(roadId) <= 0) return false;
		int connectCount = roadData.GetConnectCount(roadId);
		int minRow = -1;
		int minCol = -1;
		for (int i = 0; i < connectCount; i++)
		{
			TrackData.SMasuInfo info = roadData.GetConnectInfo(roadId, i);
			if (minRow < 0 || targetPoints[minRow, minCol] > targetPoints[info.row, info.col])
			{
				minRow = info.row;
				minCol = info.col;
			}
		}
		targetRow = minRow;
		targetCol = minCol;
		return true;
	}

	/// <summary>
	/// Runs once the car has driven from its building onto the road. It then routes to an exit
	/// road, a different target building, back and forth in front of the current building, or
	/// random wandering, depending on the action type.
	/// </summary>
	void ExecNormalModeGoOut()
	{
		if (UpdateMove(false)) return;
		if (targetRoadId >= 0)
		{
			// A pending exit road takes priority over the action type.
			UpdateTargetRootPointListFromRoadId(targetRoadId);
			DecideTargetPosToDestinationMove();
			normalMoveState = NormalModeState.DestinationTownOutMove;
			return;
		}
		switch (currentActionType)
		{
			case TownNpcActionType.GroundWalk:
			case TownNpcActionType.OfficeWalk:
			case TownNpcActionType.OfficeWalkBit:
				if (currentInBuildingId != targetBuildingId)
				{
					UpdateTargetRootPointList(targetBuildingId);
					DecideTargetPosToDestinationMove();
					normalMoveState = NormalModeState.DestinationMove;
				}
				else
				{
					waitTime = 0.0f;
					DecideTargetPosToGroundMove();
					normalMoveState = NormalModeState.GroundMove;
				}
				break;

			case TownNpcActionType.GoHome:
			case TownNpcActionType.Attendance:
			case TownNpcActionType.DesingnatedWalk:
			case TownNpcActionType.DesingnatedWalkNear:
			case TownNpcActionType.DesignatedWalkAndTurnOffice:
			case TownNpcActionType.DesignatedWalkAndTurnHome:
				UpdateTargetRootPointList(targetBuildingId);
				DecideTargetPosToDestinationMove();
				normalMoveState = NormalModeState.DestinationMove;
				break;

			case TownNpcActionType.Walk:
				DecideTargetPosToWalk();
				normalMoveState = NormalModeState.Walk;
				break;

			default:
				break;
		}
	}

	/// <summary>
	/// Aims the car from its building at the road cell under the building position, heading toward
	/// that road. A lane offset for the first turn comes from a random next cell. If the building
	/// does not sit on a known grid cell, the car is hidden and stopped.
	/// </summary>
	void DecideTargetPosToGoOut()
	{
		TownBase town = actorManager.GetTown();
		if (town == null) return;
		Vector3 currentBuildingPos = town.GetBuildingPos(currentInBuildingId);
		int row = -1;
		int col = -1;
		if (roadData.GetGridIdFromPos(currentBuildingPos, out row, out col) == false)
		{
			normalMoveState = NormalModeState.Stop;
			CarPawn.SetVisible(false);
			return;
		}
		int roadId = roadData.GetRoadId(row, col);
		Vector3 roadPos = roadData.GetPos(roadId);
		targetMovePos = roadPos;
		EMoveDir dir = GetMoveDirTotargetPos(roadPos, currentBuildingPos);
		targetMoveDir = dir;

		if (GetNextTargetGridToWalk(row, col, roadPos, dir, out targetNextMasuInfo.row, out targetNextMasuInfo.col) == false) return;
		roadId = roadData.GetRoadId(targetNextMasuInfo.row, targetNextMasuInfo.col);
		Vector3 nextTargetPos = roadData.GetPos(roadId);
		EMoveDir turnMoveDir = GetMoveDirTotargetPos(nextTargetPos, roadPos);
		targetMovePos = GetOffsetTargetPos(targetMovePos, turnMoveDir, dir);
		StartTurnOff(dir);
	}

	/// <summary>
	/// At arrival inside a building, GroundWalk-type actions start pacing in front of it,
	/// DesignatedWalkAndTurn types hide and wait, and others hide and stop with a cleared
	/// lookahead.
	/// </summary>
	void ExecNormalModeInto()
	{
		if (UpdateMove(false)) return;

		switch (currentActionType)
		{
			case TownNpcActionType.GroundWalk:
			case TownNpcActionType.OfficeWalk:
			case TownNpcActionType.OfficeWalkBit:
				waitTime = 0.0f;
				DecideTargetPosToGroundMove();
				normalMoveState = NormalModeState.GroundMove;
				break;

			case TownNpcActionType.DesignatedWalkAndTurnOffice:
			case TownNpcActionType.DesignatedWalkAndTurnHome:
				normalMoveState = NormalModeState.Wait;
				CarPawn.SetVisible(false);
				break;

			default:
				ResetCurrentMasuInfo();
				normalMoveState = NormalModeState.Stop;
				CarPawn.SetVisible(false);
				break;
		}
	}

	void DecideTargetPosToInto()
	{
		TownBase town = actorManager.GetTown();
		if (town == null) return;
		// Falls back to the target building when the car has no current building.
		if (currentInBuildingId < 0) currentInBuildingId = targetBuildingId;
		Vector3 currentBuildingPos = town.GetBuildingPos(currentInBuildingId);
		targetMovePos = currentBuildingPos;
		switch (currentActionType)
		{
			case TownNpcActionType.GroundWalk:
			case TownNpcActionType.OfficeWalk:
			case TownNpcActionType.OfficeWalkBit:
				// These types stop 1.875 along -z from the building position, the same offset
				// StartGrandWalkAction and StartOfficeWalkAction apply when pacing in place.
				targetMovePos.z += -1.875f;
				break;
		}
		EMoveDir dir = GetMoveDirTotargetPos(targetMovePos, CarPawn.GetPosition());
		StartTurnOff(dir);
	}

	/// <summary>
	/// For OfficeWalkBit, actionTime is counted down by TimeIncrement; once it is spent, the action
	/// becomes Attendance and the car drives into the building. Otherwise the car paces, pausing 0
	/// to 0.9 after each leg.
	/// </summary>
	void ExecNormalModeGroundMove()
	{
		if (currentActionType == TownNpcActionType.OfficeWalkBit)
		{
			if (actionTime > 0.0f)
			{
				actionTime -= timeManager.TimeIncrement;
			}
			else
			{
				currentActionType = TownNpcActionType.Attendance;
				DecideTargetPosToInto();
				normalMoveState = NormalModeState.Into;
				return;
			}
		}

		if (waitTime > 0)
		{
			waitTime -= Engine.GameDeltaTime;
			return;
		}
		if (UpdateMove() == false)
		{
			waitTime = Random.Range(0, 10) * 0.1f;
			DecideTargetPosToGroundMove();
		}
	}

	/// <summary>
	/// Picks a random x on a ten-step line across the building width minus 1.5, keeping y and z.
	/// Example: building centre x 10 and width 4.5 give szWd 3, basePosX 8.5 and step 0.3, so the
	/// target is one of 8.5, 8.8, and up to 11.2.
	/// </summary>
	void DecideTargetPosToGroundMove()
	{
		TownBase town = actorManager.GetTown();
		if (town == null) return;
		Vector3 currentBuildingPos = town.GetBuildingPos(currentInBuildingId);
		Vector2 buildingSz = town.GetBuildingSize(currentInBuildingId);
		float grWd = 1.5f;
		float szWd = buildingSz.x - grWd;
		float basePosX = currentBuildingPos.x - szWd * 0.5f;
		int divNum = 10;
		float stepWd = szWd / divNum;
		Vector3 currentPos = CarPawn.GetPosition();
		targetMovePos = currentPos;
		targetMovePos.x = basePosX + Random.Range(0, divNum) * stepWd;
		EMoveDir dir = GetMoveDirTotargetPos(targetMovePos, currentPos);
		StartTurnOff(dir);
	}

	/// <summary>
	/// Tries every action whose StartTime is this hour, in list order, each passing a roll of 0–99
	/// against Rate × 100. Example: Rate 0.3 passes on rolls 0 to 30, 31 of 100. The first action
	/// that both passes and starts wins. If none starts, the previous action type is restored.
	/// </summary>
	void UpdateCurrentAction(int time)
	{
		bool activeAction = false;
		int num = npcData.ActionList.Length;
		int targetListId = -1;
		TownNpcActionType orgActionType = currentActionType;
		for (int i = 0; i < num; i++)
		{
			if (npcData.ActionList[i] == null) continue;
			if (npcData.ActionList[i].StartTime == time)
			{
				int shuffle = Random.Range(0, 100);
				if (shuffle <= npcData.ActionList[i].Rate * 100.0f)
				{
					currentActionType = npcData.ActionList[i].ActionType;
					targetListId = i;
					if (StartAction(npcData.ActionList[targetListId]))
					{
						activeAction = true;
						break;
					}
				}
			}
		}
		if (!activeAction) currentActionType = orgActionType;
	}

	/// <summary>
	/// Dispatches on currentActionType, which UpdateCurrentAction sets before the call; any
	/// unlisted type returns false, so the next candidate action is tried.
	/// </summary>
	bool StartAction(TownNpcActionData actionData)
	{
		bool startActionResult = false;
		switch (currentActionType)
		{
			case TownNpcActionType.GroundWalk: startActionResult = StartGrandWalkAction(actionData); break;
			case TownNpcActionType.Attendance: startActionResult = StartAttendance(actionData); break;
			case TownNpcActionType.DesingnatedWalk: startActionResult = StartDesingnatedWalk(actionData); break;
			case TownNpcActionType.GoHome: startActionResult = StartGoHome(actionData); break;
			case TownNpcActionType.Walk: startActionResult = StartWalk(actionData); break;
			case TownNpcActionType.DesingnatedWalkNear: startActionResult = StartDesingnatedWalkNear(actionData); break;
			case TownNpcActionType.OfficeWalk: startActionResult = StartOfficeWalkAction(actionData); break;
			case TownNpcActionType.DesignatedWalkAndTurnOffice: startActionResult = StartDesingnatedWalkAndTurn(actionData); break;
			case TownNpcActionType.DesignatedWalkAndTurnHome: startActionResult = StartDesingnatedWalkAndTurn(actionData); break;
			case TownNpcActionType.OfficeWalkBit: startActionResult = StartGrandWalkBitAction(actionData); break;
			default: break;
		}
		return startActionResult;
	}

	/// <summary>
	/// Starts a trip to a building of the listed type, chosen by Priority search within the car's
	/// group. A building-type record with Id -1 means leaving town instead. If the car is already
	/// in that building and hidden, it is shifted 1.875 along -z and put in GoOut.
	/// </summary>
	bool StartGrandWalkAction(TownNpcActionData actionData)
	{
		int targetListId = actionData.TargetBuildingListId;
		TownBuildingTypeData data = ResourceManager.TownNpcDatabase.GetBuildingTypeData(targetListId);
		if (data != null && data.Id == -1)
		{
			if (!StartTownOut())
			{
				CarPawn.SetVisible(false);
				normalMoveState = NormalModeState.Stop;
			}
			// Returns true even when no exit road could start; the car is then hidden and stopped,
			// so later actions in the list are not tried.
			return true;
		}
		int buildingId = actorManager.SelectBuildingIdFromBuildingTypeId(targetListId, roadData, TownNpcActorManager.SearchType.Priority, GroupId);
		if (buildingId < 0) return false;
		targetBuildingId = buildingId;
		bool visible = CarPawn.IsVisible();
		float ofsY = 0.0f;
		if (!StartDestinations(targetBuildingId))
		{
			if (!visible)
			{
				ofsY = -1.875f;
				targetMovePos.z += ofsY;
				normalMoveState = NormalModeState.GoOut;
			}
		}
		return true;
	}

	/// <summary>
	/// Drives to the office building, or leaves town when the office building-type record has Id
	/// -1. A negative office id stops the car and returns false, so other actions for this hour can
	/// still be tried.
	/// </summary>
	bool StartAttendance(TownNpcActionData actionData)
	{
		TownBuildingTypeData data = ResourceManager.TownNpcDatabase.GetBuildingTypeData(officeBuildingId);
		if (data != null && data.Id == -1)
		{
			if (StartTownOut() == false)
			{
				CarPawn.SetVisible(false);
				normalMoveState = NormalModeState.Stop;
			}
			return true;
		}
		if (officeBuildingId < 0) {
			normalMoveState = NormalModeState.Stop;
			return false;
		}

		targetBuildingId = officeBuildingId;
		if (!StartDestinations(targetBuildingId))
		{
			CarPawn.SetVisible(false);
			normalMoveState = NormalModeState.Stop;
		}
		return true;
	}

	/// <summary>
	/// Like StartGrandWalkAction but with a random building of the type; if the car is already
	/// inside the chosen building, it is hidden and stopped.
	/// </summary>
	bool StartDesingnatedWalk(TownNpcActionData actionData)
	{
		int targetListId = actionData.TargetBuildingListId;
		TownBuildingTypeData data = ResourceManager.TownNpcDatabase.GetBuildingTypeData(targetListId);
		if (data != null && data.Id == -1)
		{
			if (!StartTownOut())
			{
				CarPawn.SetVisible(false);
				normalMoveState = NormalModeState.Stop;
			}
			return true;
		}
		int buildingId = actorManager.SelectBuildingIdFromBuildingTypeId(targetListId, roadData, TownNpcActorManager.SearchType.Random, GroupId);
		if (buildingId < 0) return false;
		targetBuildingId = buildingId;

		if (!StartDestinations(targetBuildingId))
		{
			if (targetBuildingId >= 0)
			{
				CarPawn.SetVisible(false);
				normalMoveState = NormalModeState.Stop;
			}
		}
		return true;
	}

	/// <summary>
	/// If the car is already at home, a visible car drives straight into the building and a hidden
	/// one just stays hidden and stopped.
	/// </summary>
	bool StartGoHome(TownNpcActionData actionData)
	{
		TownBuildingTypeData data = ResourceManager.TownNpcDatabase.GetBuildingTypeData(homeBuildingId);
		if (data != null && data.Id == -1)
		{
			if (!StartTownOut())
			{
				CarPawn.SetVisible(false);
				normalMoveState = NormalModeState.Stop;
			}
			return true;
		}
		if (homeBuildingId < 0) {
			normalMoveState = NormalModeState.Stop;
			return false;
		}

		bool visible = CarPawn.IsVisible();
		targetBuildingId = homeBuildingId;
		if (!StartDestinations(targetBuildingId))
		{
			if (visible)
			{
				currentInBuildingId = targetBuildingId;
				DecideTargetPosToInto();
				normalMoveState = NormalModeState.Into;
			}
			else
			{
				CarPawn.SetVisible(false);
				normalMoveState = NormalModeState.Stop;
			}
		}
		return true;
	}

	/// <summary>
	/// Starts random wandering. A car driving to a destination switches to Walk and keeps its
	/// current target. A car already leaving or wandering is unchanged. Otherwise it leaves its
	/// building, or home when it is on no building.
	/// </summary>
	bool StartWalk(TownNpcActionData actionData)
	{
		CarPawn.SetVisible(true);
		if (normalMoveState == NormalModeState.DestinationMove)
		{
			normalMoveState = NormalModeState.Walk;
			return true;
		}
		else if (normalMoveState == NormalModeState.GoOut || normalMoveState == NormalModeState.Walk)
		{
			return true;
		}

		if (currentInBuildingId < 0) currentInBuildingId = homeBuildingId;
		TownBase town = actorManager.GetTown();
		Vector3 currentBuildingPos = town.GetBuildingPos(currentInBuildingId);
		targetMovePos = currentBuildingPos;
		if (normalMoveState == NormalModeState.Stop)
		{
			CarPawn.SetPosition(currentBuildingPos);
		}
		ResetCurrentMasuInfo();
		DecideTargetPosToGoOut();
		normalMoveState = NormalModeState.GoOut;
		return true;
	}

	/// <summary>
	/// Like StartDesingnatedWalk, but picks the building of the type nearest the pawn's current
	/// position.
	/// </summary>
	bool StartDesingnatedWalkNear(TownNpcActionData actionData)
	{
		int targetListId = actionData.TargetBuildingListId;
		TownBuildingTypeData data = ResourceManager.TownNpcDatabase.GetBuildingTypeData(targetListId);
		if (data != null && data.Id == -1)
		{
			if (!StartTownOut())
			{
				CarPawn.SetVisible(false);
				normalMoveState = NormalModeState.Stop;
			}
			return true;
		}
		Vector3 pos = CarPawn.GetPosition();
		int buildingId = actorManager.SelectBuildingIdFromBuildingTypeId(targetListId, roadData, TownNpcActorManager.SearchType.Nearest, GroupId, false, pos);
		if (buildingId < 0) return false;
		targetBuildingId = buildingId;

		if (!StartDestinations(targetBuildingId))
		{
			if (targetBuildingId >= 0)
			{
				CarPawn.SetVisible(false);
				normalMoveState = NormalModeState.Stop;
			}
		}
		return true;
	}

	/// <summary>
	/// Paces in front of the office; a hidden car already there is shifted 1.875 along -z and put
	/// in GoOut.
	/// </summary>
	bool StartOfficeWalkAction(TownNpcActionData actionData)
	{
		targetBuildingId = officeBuildingId;
		if (targetBuildingId < 0) return false;
		bool visible = CarPawn.IsVisible();
		float ofsY = 0.0f;
		if (!StartDestinations(targetBuildingId))
		{
			if (!visible)
			{
				ofsY = -1.875f;
				targetMovePos.z += ofsY;
				normalMoveState = NormalModeState.GoOut;
			}
		}
		return true;
	}

	/// <summary>
	/// Shows the car and routes it to targetId: directly over the road when it is on no building,
	/// otherwise by leaving its building first. Returns false for a negative id or when the car is
	/// already in that building; before that check, a stopped car is snapped to its building
	/// position.
	/// </summary>
	bool StartDestinations(int targetId)
	{
		if (targetId < 0) return false;
		targetBuildingId = targetId;
		targetRoadId = -1;
		CarPawn.SetVisible(true);
		if (currentInBuildingId < 0)
		{
			UpdateTargetRootPointList(targetBuildingId);
			DecideTargetPosToDestinationMove();
			normalMoveState = NormalModeState.DestinationMove;
		}
		else
		{
			TownBase town = actorManager.GetTown();
			Vector3 currentBuildingPos = town.GetBuildingPos(currentInBuildingId);
			if (normalMoveState == NormalModeState.Stop)
			{
				targetMovePos = currentBuildingPos;
				CarPawn.SetPosition(currentBuildingPos);
			}
			if (currentInBuildingId == targetBuildingId) return false;
			targetMovePos = currentBuildingPos;
			ResetCurrentMasuInfo();
			DecideTargetPosToGoOut();
			normalMoveState = NormalModeState.GoOut;
		}
		return true;
	}

	/// <summary>
	/// Starts a trip to a random town exit. If an exit road is already set, only the pawn's
	/// visibility is returned, and the route is unchanged. A car in a building leaves it first, and
	/// ExecNormalModeGoOut continues to the exit because targetRoadId is set.
	/// </summary>
	bool StartTownOut()
	{
		TownBase town = (actorManager == null) ? null : actorManager.GetTown();
		if (roadData == null || town == null) return false;
		if (targetRoadId >= 0) return CarPawn.IsVisible();
		targetRoadId = GetRoadIdForTownOut();
		if (targetRoadId < 0) return false;

		CarPawn.SetVisible(true);
		if (currentInBuildingId >= 0)
		{
			Vector3 currentBuildingPos = town.GetBuildingPos(currentInBuildingId);
			if (normalMoveState == NormalModeState.Stop)
			{
				targetMovePos = currentBuildingPos;
				CarPawn.SetPosition(currentBuildingPos);
			}
			ResetCurrentMasuInfo();
			DecideTargetPosToGoOut();
			normalMoveState = NormalModeState.GoOut;
			return true;
		}
		UpdateTargetRootPointListFromRoadId(targetRoadId);
		DecideTargetPosToDestinationMove();
		normalMoveState = NormalModeState.DestinationTownOutMove;
		return true;
	}

	bool StartDesingnatedWalkAndTurn(TownNpcActionData actionData)
	{
		// Delay of 0.15 to 0.55 that ExecNormalModeWait spends before the return trip.
		actionTime = 0.15f + Random.Range(0.0f, 0.4f);
		return StartDesingnatedWalk(actionData);
	}

	bool StartGrandWalkBitAction(TownNpcActionData actionData)
	{
		int buildingId = officeBuildingId;
		if (buildingId < 0) return false;
		targetBuildingId = buildingId;
		bool visible = CarPawn.IsVisible();
		float ofsY = 0.0f;
		if (!StartDestinations(targetBuildingId))
		{
			if (!visible)
			{
				ofsY = -1.875f;
				targetMovePos.z += ofsY;
				normalMoveState = NormalModeState.GoOut;
			}
		}
		actionTime = 0.15f + Random.Range(0.0f, 0.4f);

		return true;
	}

	/// <summary>
	/// Returns true while the car is still busy (turning, blocked or moving) and false once Move
	/// runs out of waypoints. Without simultaneousTurn, a running rotation uses the whole update. A
	/// blocked target crossover holds the car. Standing on a shut-off cell moves it at 3.5× speed
	/// so it clears the cell.
	/// </summary>
	bool UpdateMove(bool simultaneousTurn = false)
	{
		if (reqMoveTurn)
		{
			if (UpdateTurnOff() == false) reqMoveTurn = false;
			if (simultaneousTurn == false) return true;
		}
		bool reqRun = false;
		if (IsShutOffCrossover(ref reqRun))
		{
			if (reqRun == false) return true;
		}
		float tempMoveSpeed = moveSpeed * Engine.GameDeltaTime;
		if (reqRun) tempMoveSpeed = moveSpeed * 3.5f * Engine.GameDeltaTime;
		tempMoveSpeed *= timeManager.FastForwardRate;
		return Move(tempMoveSpeed);
	}

	/// <summary>
	/// Moves the pawn speed units toward targetMovePos in the horizontal plane, carrying leftover
	/// distance into the next waypoint from DecideTargetPos. Example: speed 0.3, 0.1 to the target,
	/// next target 1.0 further: totalDist 1.1, ofsDist 0.8, so the car ends 0.2 along the second
	/// leg. Returns false when no next waypoint exists.
	/// </summary>
	public bool Move(float speed)
	{
		Vector3 vec = targetMovePos;
		Vector3 pos = CarPawn.GetPosition();
		float posY = pos.y;
		float moveDist = speed;
		float totalDist = 0;
		while (true)
		{
			vec.y = pos.y;
			Vector3 dif = vec - pos;
			totalDist += dif.magnitude;
			if (totalDist >= moveDist)
			{
				float ofsDist = totalDist - moveDist;
				dif.Normalize();
				pos = vec + (dif * -ofsDist);
				pos.y = posY;
				CarPawn.SetPosition(pos);
				break;
			}
			else
			{
				pos = vec;
				pos.y = posY;
				CarPawn.SetPosition(pos);
				if (DecideTargetPos() == false) return false;
				vec = targetMovePos;
				// A new waypoint that needs rotating ends the step, so the car turns before it
				// moves on.
				if (reqMoveTurn) break;
			}
		}
		return true;
	}

	/// <summary>
	/// Only destination states advance to another cell; in Turn mode and every other state,
	/// reaching the target counts as arrival.
	/// </summary>
	public bool DecideTargetPos()
	{
		if (currentMode == Mode.Turn) return false;
		if (normalMoveState == NormalModeState.DestinationMove ||
			normalMoveState == NormalModeState.DestinationTownOutMove)
		{
			currentMasuInfo = targetMasuInfo;
			if (currentMasuInfo.row == finalTargetMasuInfo.row && currentMasuInfo.col == finalTargetMasuInfo.col)
			{
				return false;
			}
			if (DecideTargetPosToDestinationMove() == false) return false;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true when the car should not advance: either its own cell or its target cell is shut
	/// off at a crossover. reqRun is set only when the car is already on a shut-off cell, so
	/// UpdateMove moves it on rather than holding it there.
	/// </summary>
	bool IsShutOffCrossover(ref bool reqRun)
	{
		if (actorManager == null) return false;
		TownBase town = actorManager.GetTown();
		TownCrossover crossover = actorManager.GetCrossover();
		if (town == null || crossover == null) return false;

		Vector3 pos = CarPawn.GetPosition();
		int currentRow = currentMasuInfo.row;
		int currentCol = currentMasuInfo.col;
		if (roadData.GetGridIdFromPos(pos, out currentRow, out currentCol) == false) return false;
		if (crossover.IsShutOff(currentRow, currentCol))
		{
			reqRun = true;
			return true;
		}
		if (crossover.IsShutOff(targetMasuInfo.row, targetMasuInfo.col))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Adds addRotateY × FastForwardRate per call until currentRotationY reaches or passes the
	/// target, then snaps to the target and returns false. Example: from 0 toward 90 at 22 per
	/// call, it takes 0, 22, 44, 66, 88, 110 and then snaps to 90.
	/// </summary>
	bool UpdateTurnOff()
	{
		float turnY = addRotateY * timeManager.FastForwardRate;
		if (turnY > 0)
		{
			if (currentRotationY < targetRotationY)
			{
				currentRotationY += turnY;
				CarPawn.SetRotationY(currentRotationY);
				return true;
			}
		}
		else
		{
			if (currentRotationY > targetRotationY)
			{
				currentRotationY += turnY;
				CarPawn.SetRotationY(currentRotationY);
				return true;
			}
		}
		currentRotationY = targetRotationY;
		currentRotationY = NormalizeUnsignedDegrees(currentRotationY);
		CarPawn.SetRotationY(currentRotationY);
		return false;
	}

	/// <summary>
	/// Sets a target heading (North 0, East 90, South 180, West 270) and turns the shorter way.
	/// Example: current 270 and North give difRot −270, which becomes 90, so the target is 360 and
	/// the step is +22. A rotation still running is first finished at once.
	/// </summary>
	void StartTurnOff(EMoveDir dir, float speed = 22f)
	{
		if (reqMoveTurn)
		{
			currentRotationY = targetRotationY;
			currentRotationY = NormalizeUnsignedDegrees(currentRotationY);
		}
		switch (dir)
		{
			case EMoveDir.North: targetRotationY = 0f; break;
			case EMoveDir.South: targetRotationY = 180f; break;
			case EMoveDir.East: targetRotationY = 90f; break;
			case EMoveDir.West: targetRotationY = 270f; break;
		}
		float difRot = targetRotationY - currentRotationY;
		if (System.Math.Abs(difRot) >= 180f)
		{
			if (difRot < 0)
			{
				difRot += 360.0f;
			}
			else
			{
				difRot -= 360.0f;
			}
		}
		targetRotationY = currentRotationY + difRot;
		if (targetRotationY < currentRotationY)
			addRotateY = -speed;
		else
			addRotateY = speed;
		reqMoveTurn = true;
	}

	/// <summary>
	/// Same as StartTurnOff, but the heading comes from the vector's x/z angle converted from
	/// radians to degrees.
	/// </summary>
	void StartTurnOffFromVector(Vector3 vec, float speed = 22f)
	{
		if (reqMoveTurn)
		{
			currentRotationY = targetRotationY;
			currentRotationY = NormalizeUnsignedDegrees(currentRotationY);
		}
		float rota = Mathf.Atan2(vec.z, vec.x);
		targetRotationY = rota * 57.29578f;
		targetRotationY = NormalizeUnsignedDegrees(targetRotationY);
		float difRot = targetRotationY - currentRotationY;
		if (System.Math.Abs(difRot) >= 180f)
		{
			if (difRot < 0)
			{
				difRot += 360.0f;
			}
			else
			{
				difRot -= 360.0f;
			}
		}
		targetRotationY = currentRotationY + difRot;
		if (targetRotationY < currentRotationY)
			addRotateY = -speed;
		else
			addRotateY = speed;
		reqMoveTurn = true;
	}

	/// <summary>
	/// Picks the dominant axis of target − currentPos; ties go to z, and a zero difference gives
	/// North. Example: a difference of (0.3, 0, −0.9) gives South.
	/// </summary>
	EMoveDir GetMoveDirTotargetPos(Vector3 target, Vector3 currentPos)
	{
		EMoveDir moveDir = EMoveDir.North;
		Vector3 dif = target - currentPos;
		dif.Normalize();
		float absX = System.Math.Abs(dif.x);
		float absZ = System.Math.Abs(dif.z);
		if (dif.z < 0.0f && absZ >= absX) moveDir = EMoveDir.South;
		else if (dif.z > 0.0f && absZ >= absX) moveDir = EMoveDir.North;
		else if (dif.x > 0.0f) moveDir = EMoveDir.East;
		else if (dif.x < 0.0f) moveDir = EMoveDir.West;
		return moveDir;
	}

	/// <summary>
	/// Shifts pos 0.45 sideways to the car's lane for its current heading, for example −x when
	/// heading North. It then moves the point 0.4 along the travel axis according to the following
	/// turn: North then West subtracts 0.4 from z, North then East adds 0.4, and straight on adds
	/// nothing.
	/// </summary>
	Vector3 GetOffsetTargetPos(Vector3 pos, EMoveDir nextDir, EMoveDir currentDir)
	{
		Vector3 result = pos;
		Vector3 currentVec = new Vector3(0, 0, 0);
		if (currentDir == EMoveDir.South)
		{
			currentVec.z = -0.0f;
			currentVec.x = 0.45f;
		}
		else if (currentDir == EMoveDir.North)
		{
			currentVec.z = 0.0f;
			currentVec.x = -0.45f;
		}
		else if (currentDir == EMoveDir.East)
		{
			currentVec.x = 0.0f;
			currentVec.z = 0.45f;
		}
		else if (currentDir == EMoveDir.West)
		{
			currentVec.x = -0.0f;
			currentVec.z = -0.45f;
		}
		result += currentVec;

		// 左カーブ
		if (currentDir == EMoveDir.North && nextDir == EMoveDir.West)
		{
			result.z -= 0.4f;
		}
		else if (currentDir == EMoveDir.South && nextDir == EMoveDir.East)
		{
			result.z += 0.4f;
		}
		else if (currentDir == EMoveDir.East && nextDir == EMoveDir.South)
		{
			result.x += 0.4f;
		}
		else if (currentDir == EMoveDir.West && nextDir == EMoveDir.North)
		{
			result.x -= 0.4f;
		}
		// 右カーブ
		if (currentDir == EMoveDir.North && nextDir == EMoveDir.East)
		{
			result.z += 0.4f;
		}
		else if (currentDir == EMoveDir.South && nextDir == EMoveDir.West)
		{
			result.z -= 0.4f;
		}
		else if (currentDir == EMoveDir.East && nextDir == EMoveDir.North)
		{
			result.x -= 0.4f;
		}
		else if (currentDir == EMoveDir.West && nextDir == EMoveDir.South)
		{
			result.x += 0.4f;
		}

		return result;
	}

	/// <summary>
	/// Marks current and next cells unknown, so the next lookahead step rebuilds them from the
	/// pawn's position.
	/// </summary>
	void ResetCurrentMasuInfo()
	{
		currentMasuInfo.row = -1;
		currentMasuInfo.col = -1;
		targetNextMasuInfo.row = -1;
		targetNextMasuInfo.col = -1;
	}

	/// <summary>
	/// Fills targetPoints with scores toward the building's position and sets finalTargetMasuInfo
	/// to its grid cell; returns false, leaving both unchanged, when the scores cannot be built.
	/// </summary>
	bool UpdateTargetRootPointList(int buildingId)
	{
		TownBase town = (actorManager == null) ? null : actorManager.GetTown();
		if (town == null || roadData == null) return false;
		int gridHeightNum = town.GridHeightNum;
		int gridWidthNum = town.GridWidthNum;
		Vector3 pos = town.GetBuildingPos(buildingId);
		if (roadData.GetRootPointListFromPos(pos, ref targetPoints, gridHeightNum, gridWidthNum) == false) return false;
		roadData.GetGridIdFromPos(pos, out finalTargetMasuInfo.row, out finalTargetMasuInfo.col);
		return true;
	}

	bool UpdateTargetRootPointListFromRoadId(int roadId)
	{
		TownBase town = (actorManager == null) ? null : actorManager.GetTown();
		if (town == null || roadData == null) return false;
		int gridHeightNum = town.GridHeightNum;
		int gridWidthNum = town.GridWidthNum;
		Vector3 pos = roadData.GetPos(roadId);
		if (roadData.GetRootPointListFromPos(pos, ref targetPoints, gridHeightNum, gridWidthNum) == false) return false;
		roadData.GetGridIdFromPos(pos, out finalTargetMasuInfo.row, out finalTargetMasuInfo.col);
		return true;
	}

	/// <summary>
	/// Jump: y rises by jumpPower each update, and jumpPower falls by 1.2 × GameDeltaTime. Example:
	/// with a delta of 1/60 it drops by 0.02 per update. Once y would fall below 0, it is clamped
	/// to 0 and Normal mode resumes.
	/// </summary>
	void ExecTouchActionMode()
	{
		bool end = false;
		Vector3 vec = CarPawn.GetPosition();
		float posY = vec.y + jumpPower;
		if (posY < 0.0f)
		{
			posY = 0.0f;
			end = true;
		}
		vec.y = posY;
		CarPawn.SetPosition(vec);
		jumpPower += jumpGravity * Engine.GameDeltaTime;
		if (!end) return;
		currentMode = Mode.Normal;
	}

	/// <summary>
	/// Reversal manoeuvre: the car first moves sideways, at turn speed 18, until its x (heading
	/// North or South) or z (heading East or West) lines up with the saved target. ExecTrunMode
	/// then restores that target and turns to the new heading.
	/// </summary>
	void StartTrunMode()
	{
		currentMode = Mode.Turn;
		tempTargetPos = targetMovePos;
		Vector3 currentPos = CarPawn.GetPosition();
		targetMovePos = currentPos;
		switch (targetMoveDir)
		{
			case EMoveDir.North: case EMoveDir.South: targetMovePos.x = tempTargetPos.x; break;
			case EMoveDir.East: case EMoveDir.West: targetMovePos.z = tempTargetPos.z; break;
			default: break;
		}
		EMoveDir tempDir = GetMoveDirTotargetPos(targetMovePos, currentPos);
		StartTurnOff(tempDir, 18f);
	}

	/// <summary>
	/// Movement here runs in Turn mode, so Move's call to DecideTargetPos returns false at the
	/// shifted point, which ends the manoeuvre.
	/// </summary>
	void ExecTrunMode()
	{
		if (UpdateMove(false)) return;
		targetMovePos = tempTargetPos;
		StartTurnOff(targetMoveDir);
		currentMode = Mode.Normal;
	}
}
