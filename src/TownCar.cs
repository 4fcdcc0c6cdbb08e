/*
 * Drives one car around the town's road grid on its own, one frame at a time. Setup spawns the
 * car's visual from a scene prefab under this object and arms the Start mode. From then on, Update
 * runs a small state machine: Start places the car and begins moving, Move advances it along lane
 * points and picks each next road cell at random, and Turn spins the model before moving resumes.
 * Stop and Break wait on a shared timer and then restore the mode saved in reqCarMode. Road links
 * come from the RoadData given to Setup, while cell positions, buildings and crossing closures
 * come from objects reached through the actor manager.
 */
using UnityEngine;

public class TownCar : EngineBehaviour
{
    private enum EMode
    {
        None = 0,
        Start,
        Wait,
        Move,
        Turn,
        Stop,
        Break,
        End,
    }

    private enum EMoveDir 
    {
        North = 0,
        South,
        East,
        West,
        Num,
    }

    private const float defaultRotateX = 25.0f;

    /// <summary>
    /// Stays -1 until Setup runs; a value of zero or less leaves the car without a visual, so the
    /// methods that check carObject do nothing.
    /// </summary>
    private int carFileId = -1;

    private GameObject carObject = null;
    /// <summary>
    /// First child of the instantiated prefab. Its children are the per-direction renderers picked
    /// by TurnToMoveDir, and its local Y rotation shows the heading.
    /// </summary>
    private GameObject carChildeData = null;

    private EMode carMode = EMode.None;
    /// <summary>
    /// Mode to return to when a Stop or Break timer runs out; set by StartStop and StartBreak just
    /// before they switch modes.
    /// </summary>
    private EMode reqCarMode = EMode.None;

    /// <summary>
    /// Lane point the car is driving toward, offset from the cell centre by GetCarTargetPos and the
    /// lane correction in DeciodeTargetPosToWalk.
    /// </summary>
    private Vector3 targetPos;
    private Vector3 targetVec;

    private int targetRoadRow;
    private int targetRoadCol;

    /// <summary>
    /// Cell after the current target, chosen one step ahead so the lane point can be shifted before
    /// a turn.
    /// </summary>
    private int nextTargetRoadRow;
    private int nextTargetRoadCol;


    private float moveSpeed;
    /// <summary>
    /// Counts down by game delta time; shared by Stop, Break and the hold at the top of ExecMove.
    /// </summary>
    private float waitTime;
    /// <summary>
    /// Set to one second when a break ends and counted down only in ExecMove, so a car left on the
    /// same cell point cannot roll for another break at once.
    /// </summary>
    private float breakProhibitionTime;

    private EMoveDir targetMoveDir = EMoveDir.North;

    /// <summary>
    /// Y angle in degrees applied to carChildeData; North is 0, East 90, South 180 and West 270,
    /// and it ramps toward targetRotation during a turn.
    /// </summary>
    private float currentRotatein;
    private float targetRotation;

    private bool isTurnLeft;

    private bool isVisible = true;

    private RoadData roadData = null;

    private TownNpcActorManager actorManager = null;

	private TownTimeManager timeManager = null;

    public int GetFileId() {	return (carFileId);		}

    public bool IsEnd() { return (carMode == EMode.End); }
    /// <summary>
    /// A car on a break also counts as stopped.
    /// </summary>
    public bool IsStop() { return ((carMode == EMode.Stop) || (carMode == EMode.Break)); }

    public bool IsBreak() { return (carMode == EMode.Break); }

	public Vector3 GetPosition() { return (carObject == null) ? Vector3.zero : carObject.transform.position; }

    public void Setup(int fileID, int roadRow, int roadCol, ref RoadData data, TownNpcActorManager manager)
    {
        carFileId = fileID;
        // With a non-positive id or no database entry, carMode stays None and Update leaves the
        // car idle.
        if (fileID <= 0)
        {
            return;
        }

        roadData = data;

        actorManager = manager;
        // The manager is dereferenced here, so it must not be null once fileID is positive.
        timeManager = actorManager.GetTimeManager();

        Machikoro.CarData carData = ResourceManager.CarDatabase.GetCarData(fileID);
        if (carData == null)
        {
            return;
        }

		string objName = "car_test";
		carObject = new GameObject (objName);

		carObject.transform.parent = transform;

		GameObject prefab = Engine.SceneBase.GetScenePrefab ("carPrefab");
		InstantiatePrefab (prefab, carObject, true);
		carChildeData = carObject.transform.GetChild (0).gameObject;

        nextTargetRoadRow = targetRoadRow = roadRow;
        nextTargetRoadRow = targetRoadCol = roadCol;
        // Start is set only after the visual exists, so ExecStart and later steps can use
        // carObject without checking it.
        carMode = EMode.Start;
    }

    public void SetPosition( Vector3 pos )
    {
        if (carObject == null)
        {
            return;
        }
        carObject.transform.position = pos;
    }

    public Vector3 GetTargetVec()
    {
        return (targetVec);
    }

    public void SetVisible( bool visible )
    {
        // isVisible changes only when a visual exists, and TurnToMoveDir reads it to decide
        // whether to show the new sprite.
        if (isVisible == visible)
        {
            return;
        }

        if (carObject == null)
        {
            return;
        }
		
        isVisible = visible;
        carObject.SetActive (visible);
    }

    /// <summary>
    /// Recursively turns off or on the Renderer of obj and every descendant, children first.
    /// </summary>
    private void SetVisibleChild( GameObject obj, bool visible)
    {
        if (obj == null)
        {
            return;
        }
        int childCount = obj.transform.childCount;
        for (int i = 0; i < childCount; ++i)
        {
            GameObject child = obj.transform.GetChild(i).gameObject;
            if (child == null)
            {
                continue;
            }

            SetVisibleChild(child, visible);
        }

        Renderer renderer = obj.GetComponent<Renderer>();
        if (renderer != null )
        {
            renderer.enabled = visible;
        }
    }

	// Update is called once per frame
	void Update ()
    {
        // None, Wait and End fall to the default case and leave the car untouched.
        switch (carMode)
        {
            case EMode.Start:   ExecStart();    break;
            case EMode.Move:    ExecMove();     break;
            case EMode.Turn:    ExecTurn();     break;
            case EMode.Stop:    ExecStop();     break;
            case EMode.Break:   ExecBreak();    break;
            default:
                break;
        }
	}

    public void ExecStart()
    {
        // targetMoveDir is still North here, so the starting point uses the North lane offset.
        Vector3 pos = GetCarTargetPos(targetRoadRow, targetRoadCol);
        targetPos = pos;

        carObject.transform.position = pos;

        StartWalk();
    }

    public void StartWalk()
    {
        if (carObject == null)
        {
            return;
        }

        // Move is set before a route is chosen; when GetNextTargetGrid finds no link, the rest of
        // the setup is skipped.
        carMode = EMode.Move;

        if (!GetNextTargetGrid(targetRoadRow, targetRoadCol, targetPos, targetMoveDir, out nextTargetRoadRow, out nextTargetRoadCol))
        {
            return;
        }

        // Promotes the cell just found to the target and picks the cell after it, so both target
        // and next are filled from here on.
        DeciodeTargetPosToWalk();

        TurnToMoveDir( targetMoveDir );

        // Puts the car on the straight line to the new lane point and refreshes targetVec.
        UpdateCurrentPos();

        // World units per second before the fast-forward rate is applied.
        moveSpeed = 3.9f;
    }

    public void StartStop(float time)
    {
        if (carObject == null)
        {
            return;
        }

        // Both callers run while the car is in Move, so the saved mode is Move. A time of 0 makes
        // ExecStop hold only as long as the crossing stays closed.
        reqCarMode = carMode;
        carMode = EMode.Stop;
        waitTime = time;
    }

    public void StartBreak(float time)
    {
        if (carObject == null)
        {
            return;
        }

        reqCarMode = carMode;
        carMode = EMode.Break;
        waitTime = time;
    }

    private bool IsHitAnotherCar(Vector3 moveTargetPos, Vector3 moveVec, ref Vector3 pos)
    {
		return false;
    }

    /// <summary>
    /// Spends targetLength world units along a chain of lane points. When the distance left to
    /// targetPos is less than what remains to travel, the car snaps to the point, picks the next
    /// one and keeps going with the rest. For example, a step of 0.5 with 0.2 left reaches the
    /// point, then with the next point 2 away, length is 2.2, so the overshoot value is 1.7 and the
    /// car ends 0.3 past the old point.
    /// </summary>
    private void UpdateMove(float targetLength)
    {
        Vector3 nowPos = carObject.transform.position;
        // Height is kept from the frame start and restored at the end, because grid positions may
        // differ in y.
        float updatePosy = nowPos.y;

        float length = 0.0f;
        for (; (length < targetLength); )
        {
            Vector3 moveTargetPos = targetPos - nowPos;
            // Total distance measured this frame, including segments already snapped through.
            length += moveTargetPos.magnitude;
            if (length >= targetLength)
            {
                // 移動先が目標地点
                float value = length - targetLength;
                moveTargetPos.Normalize();
                // Backs off from the target by the overshoot along the travel direction.
                Vector3 targetCorrPos = targetPos + (moveTargetPos * -value);
                if (!IsHitAnotherCar( targetCorrPos, moveTargetPos, ref nowPos))
                {
                    nowPos = targetCorrPos;
                }
                break;
            }

            if (IsHitAnotherCar( targetPos, moveTargetPos, ref nowPos ) == true)
            {
                break;
            }

            // Saved before DeciodeTargetPosToWalk replaces the heading, so a turn can be detected.
            EMoveDir prevMoveDir = targetMoveDir;

            nowPos = targetPos;
            // Written at once because DeciodeTargetPosToWalk measures from the transform position.
            SetPosition(nowPos);


            // Only a car that was heading East, is past its one-second lockout and has a matching
            // building beside the cell may break. Values 0 to 30 of 0 to 99 give a 31% chance, for
            // a wait of 1.0 plus 0 to 7 half-seconds, from 1.0 to 4.5 s.
            if ((breakProhibitionTime <= 0.0f) && (prevMoveDir == EMoveDir.East))
            {
                if( GetAdjacent8CanBreakBuildingId(targetRoadRow, targetRoadCol) >= 0 )
                {
                    int rand = Random.Range(0, 100);
                    if (rand <= 30)
                    {
                        float wait = (1.0f + (Random.Range(0, 8) * 0.5f));
                        StartBreak(wait);
                        break;
                    }
                }
            }

            DeciodeTargetPosToWalk();

            if (prevMoveDir != targetMoveDir)
            {
                isTurnLeft = true;

                // These four pairs are counter-clockwise seen from above (+z North, +x East) and
                // rotate negatively; any other change of heading, a reversal included, rotates
                // positively.
                if ((((prevMoveDir == EMoveDir.North) && (targetMoveDir == EMoveDir.West)) ||
                     ((prevMoveDir == EMoveDir.South) && (targetMoveDir == EMoveDir.East)) ||
                     ((prevMoveDir == EMoveDir.East) && (targetMoveDir == EMoveDir.North)) ||
                     ((prevMoveDir == EMoveDir.West) && (targetMoveDir == EMoveDir.South))))
                {
                    isTurnLeft = false;
                }

                if (isTurnLeft)
                {
                    // The 170 degree target only sets how long the spin lasts, about 0.23 s at 750
                    // degrees per second, because ExecTurn ends by snapping to the fixed heading
                    // angle.
                    targetRotation = currentRotatein + 170.0f;
                }
                else
                {
                    targetRotation = currentRotatein - 170.0f;
                }
                carMode = EMode.Turn;
                // Any distance left this frame is dropped; Turn takes over from the next frame.
                break;
            }
        }

        nowPos.y = updatePosy;
        SetPosition(nowPos);
    }

    private bool IsShutOffCrossover()
    {
        if (actorManager == null)
        {
            return (false);
        }
        TownCrossover crossover = actorManager.GetCrossover();
        if (crossover == null)
        {
            return (false);
        }

        Vector3 pos = GetPosition();

        // 進行方向が通行止め
        if (crossover.IsShutOff(nextTargetRoadRow, nextTargetRoadCol))
        {
            if (crossover.IsWithinRangeShutOff(nextTargetRoadRow, nextTargetRoadCol, pos, 0.75f))
            {
                return (true);
            }
        }

        // 通過した交差点が通行止め
        if (crossover.IsShutOff(targetRoadRow, targetRoadCol))
        {
            if (crossover.IsWithinRangeShutOff(targetRoadRow, targetRoadCol, pos, 0.75f))
            {
				return (false);
            }
			return (true);
        }

        return (false);
    }

    /// <summary>
    /// The lockout timer runs before the wait check, so it keeps counting while the car is held.
    /// </summary>
    private void ExecMove()
    {
        if (breakProhibitionTime > 0.0f)
        {
            breakProhibitionTime -= Engine.GameDeltaTime;
        }

        if (waitTime > 0.0f)
        {
            waitTime -= Engine.GameDeltaTime;

            return;
        }

        if (IsShutOffCrossover())
        {
            // The Stop takes effect next frame; UpdateMove below still moves the car this frame.
            StartStop(0.0f);
        }

        float updatePos = moveSpeed * Engine.GameDeltaTime;

        // 倍速移動
		updatePos *= timeManager.FastForwardRate;

        // For example, at 60 frames per second with a rate of 2, the step is 3.9 / 60 × 2 = 0.13
        // units.
        UpdateMove(updatePos);
    }

    private void ExecTurn()
    {
        if (carObject == null)
        {
            return;
        }

        // Turn speed in degrees per second; unlike movement, it is not scaled by the fast-forward
        // rate.
        float maxTurn = 750.0f;
        maxTurn *= Engine.GameDeltaTime;

        if (isTurnLeft)
        {
            currentRotatein += maxTurn;
        }
        else
        {
            currentRotatein -= maxTurn;
        }

        carChildeData.transform.localRotation = Quaternion.Euler( 0.0f, currentRotatein, 0.0f );

        // The turn ends once the ramp reaches or passes the target. Then the position is aligned
        // to the new lane, the heading sprite and exact angle are set, and the car moves again.
        if ((isTurnLeft && (targetRotation <= currentRotatein))
        || (!isTurnLeft && (targetRotation >= currentRotatein)))
        {
            UpdateCurrentPos();
            currentRotatein = targetRotation;
            TurnToMoveDir(targetMoveDir);
            carMode = EMode.Move;
        }
    }

    private void ExecStop()
    {
        // 車が止まっている状態で赤信号になった
        if(IsShutOffCrossover())
        {
            return;
        }

        // The timer counts only while the crossing is open, so a closure lengthens the stop.
        if (waitTime > 0.0f)
        {
            waitTime -= Engine.GameDeltaTime;

            return;
        }
        carMode = reqCarMode;
    }

    private void ExecBreak()
    {
        // Unlike Stop, a break does not check crossing closures.
        if (waitTime > 0.0f)
        {
            waitTime -= Engine.GameDeltaTime;

            return;
        }
        breakProhibitionTime = 1.0f;
        carMode = reqCarMode;
    }

    /// <summary>
    /// For a North or South heading the car takes the target's x, and for East or West its z, so it
    /// travels straight along one axis; then targetVec is recomputed.
    /// </summary>
    private void UpdateCurrentPos()
    {
        Vector3 pos = carObject.transform.position;
        switch (targetMoveDir)
        {
            case EMoveDir.North: pos.x = targetPos.x; break;
            case EMoveDir.South: pos.x = targetPos.x; break;
            case EMoveDir.East: pos.z = targetPos.z; break;
            case EMoveDir.West: pos.z = targetPos.z; break;
            default:
                break;
        }

        carObject.transform.position = pos;
        Vector3 vec = (targetPos - pos);
        vec.Normalize();
        targetVec = vec;
    }

    /// <summary>
    /// Reports whether the car has reached or passed targetPos along its heading axis only.
    /// </summary>
    private bool IsArrivals()
    {
        Vector3 pos = carObject.transform.position;
        // 目標地点を超えたかを判定
        if (((targetMoveDir == EMoveDir.North) && (pos.z >= targetPos.z))
        || ((targetMoveDir == EMoveDir.South) && (pos.z <= targetPos.z))
        || ((targetMoveDir == EMoveDir.West) && (pos.x <= targetPos.x))
        || ((targetMoveDir == EMoveDir.East) && (pos.x >= targetPos.x)))
        {
            return true;
        }

        return (false);
    }

    /// <summary>
    /// Picks the dominant axis of target minus pos, with ties going to the z axis. For example, (3,
    /// 0, -3) gives South and (2, 0, 1) gives East; a zero vector keeps the North default.
    /// </summary>
    private EMoveDir GetMoveDirTotargetPos( Vector3 target, Vector3 pos )
    {
        EMoveDir dir = EMoveDir.North;

        Vector3 vec = (target - pos);

        float xValue = System.Math.Abs( vec.x );
        float zValue = System.Math.Abs( vec.z );

        if ((vec.z < 0.0f) && (zValue >= xValue))
        {
            dir = EMoveDir.South;
        }
        else if ((vec.z > 0.0f) && (zValue >= xValue))
        {
            dir = EMoveDir.North;
        }
        else if ((vec.x > 0.0f))
        {
            dir = EMoveDir.East;
        }
        else if ((vec.x < 0.0f))
        {
            dir = EMoveDir.West;
        }

        return (dir);
    }

    /// <summary>
    /// Gathers the road cells linked to the current one, shuffles them with 3 plus a random 0 to
    /// num-1 swaps of random pairs, and then runs a pairwise pass that favours cells not opposite
    /// the heading. Directions are measured from currentPos, the lane point, not from the cell
    /// centre. With a single link (a dead end) that cell is returned, even if it means reversing.
    /// </summary>
    private bool GetNextTargetGrid( int currentRow, int currentCol, Vector3 currentPos, EMoveDir currentDir, out int targetRow, out int targetCol )
    {
        targetRow = -1;
        targetCol = -1;

        if (actorManager == null)
        {
            return false;
        }
        TownBase town = actorManager.GetTown();
        if (town == null || roadData == null)
        {
            return false;
        }

        int roadId = roadData.GetRoadId(currentRow, currentCol);
        int connectNum = roadData.GetConnectCount(roadId);
        if (connectNum <= 0)
        {
            return false;
        }

        int i;
        int[] rows = new int[4];
        int[] cols = new int[4];
        int num = 0;
        for (i = 0; i < connectNum; ++i)
        {
            TrackData.SMasuInfo info = roadData.GetConnectInfo(roadId, i);
            rows[num] = info.row;
            cols[num] = info.col;
            ++num;
        }

        // シャフル
        if (num > 1)
        {
            int shaffleNum = 3 + Random.Range(0, num);
            for (i = 0; i < shaffleNum; ++i)
            {
                int pos1 = Random.Range(0, num);
                int pos2 = Random.Range(0, num);
                SubstiuteInt(ref rows[pos1], ref rows[pos2]);
                SubstiuteInt(ref cols[pos1], ref cols[pos2]);
            }
        }

        for (i = 0; i < num; ++i)
        {
            for (int j = (i + 1); j < num; ++j)
            {
                int row1 = rows[i];
                int col1 = cols[i];
                Vector3 targetPos1 = town.GetGridPos(col1, row1);
                EMoveDir dir1 = GetMoveDirTotargetPos(targetPos1, currentPos);

                int row2 = rows[j];
                int col2 = cols[j];
                Vector3 targetPos2 = town.GetGridPos(col2, row2);
                EMoveDir dir2 = GetMoveDirTotargetPos(targetPos2, currentPos);

                // Values above 50 are 49 out of 100, so a cell straight ahead at i is kept at once
                // slightly less than half the time; otherwise it may still be swapped out.
                int rand = Random.Range(0, 100);
                if ((currentDir == dir1) && (rand > 50))
                {
                    continue;
                }

                // Moves j forward whenever it is not a reversal. For example, while heading North
                // with [South, North], the swap gives [North, South]; with [North, South], the
                // South cell is opposite, so North stays first.
                if ((currentDir == EMoveDir.North) && (dir2 != EMoveDir.South))
                {
                    SubstiuteInt(ref rows[i], ref rows[j]);
                    SubstiuteInt(ref cols[i], ref cols[j]);
                    continue;
                }
                else if ((currentDir == EMoveDir.South) && (dir2 != EMoveDir.North))
                {
                    SubstiuteInt(ref rows[i], ref rows[j]);
                    SubstiuteInt(ref cols[i], ref cols[j]);
                    continue;
                }
                else if ((currentDir == EMoveDir.East) && (dir2 != EMoveDir.West))
                {
                    SubstiuteInt(ref rows[i], ref rows[j]);
                    SubstiuteInt(ref cols[i], ref cols[j]);
                    continue;
                }
                else if ((currentDir == EMoveDir.West) && (dir2 != EMoveDir.East))
                {
                    SubstiuteInt(ref rows[i], ref rows[j]);
                    SubstiuteInt(ref cols[i], ref cols[j]);
                    continue;
                }
            }
        }

        targetRow = rows[0];
        targetCol = cols[0];

        return true;
    }

    private void DeciodeTargetPosToWalk()
    {
        if (actorManager == null)
        {
            return;
        }
        TownBase town = actorManager.GetTown();
        if (town == null)
        {
            return;
        }

        // The cell chosen one step ahead becomes the target, and a new next cell is chosen below.
        targetRoadRow = nextTargetRoadRow;
        targetRoadCol = nextTargetRoadCol;

        Vector3 carPos = carObject.transform.position;
        Vector3 targetCenterPos = town.GetGridPos(targetRoadCol, targetRoadRow);

        // The heading must be set before GetCarTargetPos, which uses this field rather than a
        // parameter to choose the lane side.
        targetMoveDir = GetMoveDirTotargetPos(targetCenterPos, carPos);

        targetPos = GetCarTargetPos(targetRoadRow, targetRoadCol);

        if (!GetNextTargetGrid(targetRoadRow, targetRoadCol, targetPos, targetMoveDir, out nextTargetRoadRow, out nextTargetRoadCol))
        {
            return;
        }

        // 車線修正
        Vector3 nextCenterPos = town.GetGridPos(nextTargetRoadCol, nextTargetRoadRow);
        EMoveDir nextDir = GetMoveDirTotargetPos(nextCenterPos, targetPos);

        // Counter-clockwise turns (same pairs as in UpdateMove) end 0.5 short of the lane point;
        // the other perpendicular turns below run 0.25 past it. For example, heading North then
        // West lowers targetPos.z by 0.5.
        if ((targetMoveDir == EMoveDir.North) && (nextDir == EMoveDir.West))
        {
            targetPos.z -= 0.5f;
        }
        else if ((targetMoveDir == EMoveDir.South) && (nextDir == EMoveDir.East))
        {
            targetPos.z += 0.5f;
        }
        else if ((targetMoveDir == EMoveDir.East) && (nextDir == EMoveDir.North))
        {
            targetPos.x -= 0.5f;
        }
        else if ((targetMoveDir == EMoveDir.West) && (nextDir == EMoveDir.South))
        {
            targetPos.x += 0.5f;
        }

        if ((targetMoveDir == EMoveDir.North) && (nextDir == EMoveDir.East))
        {
            targetPos.z += 0.25f;
        }
        else if ((targetMoveDir == EMoveDir.South) && (nextDir == EMoveDir.West))
        {
            targetPos.z -= 0.25f;
        }
        else if ((targetMoveDir == EMoveDir.East) && (nextDir == EMoveDir.South))
        {
            targetPos.x += 0.25f;
        }
        else if ((targetMoveDir == EMoveDir.West) && (nextDir == EMoveDir.North))
        {
            targetPos.x -= 0.25f;
        }


        Vector3 vec = (targetPos - carObject.transform.position);
        vec.Normalize();
        targetVec = vec;
    }

    /// <summary>
    /// Swaps the two values; the returned true is never used.
    /// </summary>
    private bool SubstiuteInt( ref int data1, ref int data2)
    {
        int save = data1;
        data1 = data2;
        data2 = save;

        return (true);
    }

    private Vector3 GetCarTargetPos( int row, int col )
    {
        if (actorManager == null)
        {
            return (default(Vector3));
        }
        TownBase town = actorManager.GetTown();
        if (town == null)
        {
            return (default(Vector3));
        }

        // Lane offset of 0.375 from the cell centre, to the side picked by the heading. For
        // example, a centre of (10, 0, 4) heading East gives (10, 0, 4.375), and heading North
        // moves x to 9.625.
        const float moveWidth = (0.5f * 0.75f);

        Vector3 pos = town.GetGridPos(col, row);

        EMoveDir dir = GetMoveDirTotargetPos(pos, carObject.transform.position);

        switch (targetMoveDir)
        {
            case EMoveDir.North: pos.x = (pos.x - moveWidth); break;
            case EMoveDir.South: pos.x = (pos.x + moveWidth); break;
            case EMoveDir.East: pos.z = (pos.z + moveWidth); break;
            case EMoveDir.West: pos.z = (pos.z - moveWidth); break;
            default:
                break;
        }

        return (pos);
    }


    /// <summary>
    /// Hides every direct child renderer of carChildeData, shows the one named for dir only while
    /// isVisible is true, and resets currentRotatein so later turns ramp from this exact angle.
    /// </summary>
    private void TurnToMoveDir(EMoveDir dir)
    {
        if (carObject == null)
        {
            return;
        }

        // 全て無効に
        int childCount = carChildeData.transform.childCount;
        for (int i = 0; i < childCount; ++i)
        {
            GameObject child = carChildeData.transform.GetChild(i).gameObject;
            if (child == null)
            {
                continue;
            }

            Renderer renderer = child.GetComponent<Renderer>();
            if ((renderer != null) && (renderer.enabled == true) )
            {
                renderer.enabled = false;
            }
        }

        string targetName = "car_b";
        float rotate = 0.0f;
        switch (dir)
        {
            case EMoveDir.North:
                rotate = 0.0f;
                targetName = "car_b";
                break;
            case EMoveDir.South:
                rotate = 180.0f;
                targetName = "car_f";
                break;
            case EMoveDir.East:
                rotate = 90.0f;
                targetName = "car_r";
                break;
            case EMoveDir.West:
                rotate = 270.0f;
                targetName = "car_l";
                break;
            default:
                break;
        }

        // 目的方向は有効に
        Transform tr = carChildeData.transform.FindChild(targetName);
        if ((isVisible == true) && (tr != null))
        {
            GameObject targetObj = tr.gameObject;
            Renderer renderer = (targetObj != null) ? targetObj.GetComponent<Renderer>() : null;
            if (renderer != null)
            {
                renderer.enabled = true;
            }
        }

        currentRotatein = rotate;
        carChildeData.transform.localRotation = Quaternion.Euler(0.0f, rotate, 0.0f);
    }

    /// <summary>
    /// Returns the id of the building next to the road cell when its CarIds contain this car's
    /// database Type; otherwise it returns -1, as it also does when the town or road data is
    /// missing.
    /// </summary>
    private int GetAdjacent8CanBreakBuildingId(int row, int col)
    {
        if (actorManager == null)
        {
            return (-1);
        }
        TownBase town = actorManager.GetTown();
        if (town == null || roadData == null)
        {
            return (-1);
        }

        int roadId = roadData.GetRoadId(row, col);
        
        int buildingId = roadData.GetAdjacentBuldingId(roadId);
        if (buildingId < 0)
        {
            return (-1);
        }

        Machikoro.CardViewModel card = town.GetCardData(buildingId);
        Machikoro.TownBuildingData building = card.Town.BuildingData;

        if (building.CarIds == null)
        {
            return (-1);
        }

        Machikoro.CarData data = ResourceManager.CarDatabase.GetCarData(carFileId);

        bool isHit = false;
        int num = building.CarIds.Length;
        for (int i = 0; i < num; ++i)
        {
            if (building.CarIds[i] == data.Type)
            {
                isHit = true;
                break;
            }
        }

        if (!isHit)
        {
            return (-1);
        }
        return (buildingId);
    }
}
