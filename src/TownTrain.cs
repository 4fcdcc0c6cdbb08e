/*
 * Moves a train of up to five cars along a town's track grid, driven once per batch by BatchUpdate
 * after Setup and the LoadDataRoutine coroutine have built the cars. Only the lead car (index 0)
 * really walks: it steps from cell to cell using TrackData connections and pushes each cell it
 * enters into rootRecord. Each visible following car is then re-placed every batch by starting at
 * the lead car and walking back through that record for i * intervalSize units. A mode machine
 * switches between moving, timed stops near stations or at dead ends (where the train is
 * redeployed to reverse), and a return sequence that hides the cars and then reveals them one per
 * intervalSize travelled. Speed ramps through an accelerator factor and scales with game delta
 * time and the time manager's fast-forward rate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class TownTrain : EngineBehaviour
{
    private const float defaultRotateX = 25f;
    /// <summary>
    /// Size of trainList; Setup returns without building anything when asked for more cars than
    /// this.
    /// </summary>
    private const int kConnectionCount = 5;
    /// <summary>
    /// Number of interpolation steps in a corner: cornerCount runs from 1 up to this value, and on
    /// reaching it the target snaps back to cornerBaseTargetPos.
    /// </summary>
    private const int kCornerCountMax = 5;
    /// <summary>
    /// Length of a stop in game seconds; ExecStop counts it down scaled by the fast-forward rate.
    /// </summary>
    private const float turnStopTime = 3f;

    // 動作時間
    private const int kActionTimeStart = 5;
    /// <summary>
    /// IsActionTime counts hours from kActionTimeStart upward, wrapping 23 to 0, and stops after
    /// testing kActionTimeEnd, so hours 5 through 23 and 0 allow a stopped train to leave while
    /// hours 1 to 4 hold it.
    /// </summary>
    private const int kActionTimeEnd = 0;

    /// <summary>
    /// Length of rootRecord, the lead car's cell history; followers can be placed back along at
    /// most this many recorded cells.
    /// </summary>
    private const int kMaxRootRecordMasuNum = 6;

    /// <summary>
    /// Wait is the state until LoadDataRoutine switches to Move; BatchUpdate runs no step for Wait
    /// or End.
    /// </summary>
    private enum EMode
    {
        Wait = 0,
        Move,
        Stop,
        ReturnTownWait,
        ReturnTown,

        End
    }

    /// <summary>
    /// GetMoveDirTotargetPos treats North as +z and East as +x; Num serves as the failure result of
    /// GetTargetPosFromGridData.
    /// </summary>
    private enum EMoveDir
    {
        North = 0,
        South,
        East,
        West,

        Num,
    }

    /// <summary>
    /// Per-car state. current is the cell the car is on, target the cell it heads to, before the
    /// cell it left; -1 rows and columns mean none. targetPos is the world point the car moves
    /// toward and targetVec the unit direction to it.
    /// </summary>
    private struct STrain
    {
        public GameObject GameObject;
        public Vector3 targetPos;
        public Vector3 targetVec;
        public EMoveDir targetDir;

        public int targetRow;
        public int targetCol;

        public int currentRow;
        public int currentCol;

        public int beforeRow;
        public int beforeCol;

        /// <summary>
        /// Corner state: cornerStartPos is the point where the bend starts, cornerBaseTargetPos the
        /// straight target the bend ends on, and cornerCount the current step, with 0 meaning
        /// straight travel.
        /// </summary>
        public Vector3 cornerBaseTargetPos;
        public Vector3 cornerStartPos;
        public int cornerCount;

        public bool isAppear;

        /// <summary>
        /// isArriveEnd is set when a car's next target is its own cell (a dead end). moveCount is
        /// cleared on every cell change and only read by IsArrivals.
        /// </summary>
        public bool isArriveEnd;
        public int moveCount;
    }

    /// <summary>
    /// Number of cars actually created by Setup; every per-car loop is bounded by it rather than by
    /// kConnectionCount.
    /// </summary>
    private int connectionCount = 0;
    private STrain[] trainList = new STrain[kConnectionCount];
    /// <summary>
    /// Set when the train nears a station stop point or a dead end without an exit; it makes
    /// UpdateMoveSpeed decelerate and UpdateMove test for the stop point each step.
    /// </summary>
    private bool isReqStop = false;
    /// <summary>
    /// Position where the lead car was hidden at a track end; StartReturnTown and
    /// ExecReturnTownWait restart the train from here.
    /// </summary>
    private Vector3 borderPoint;
    /// <summary>
    /// returnTrainCount is the index of the next car to hide or reveal in the staggered sequences,
    /// and returnMoveLength the distance travelled since the last one changed; one car changes per
    /// intervalSize.
    /// </summary>
    private int returnTrainCount = 0;
    private float returnMoveLength = 0f;

    private EMode trainMode = EMode.Wait;
    private EMode beforeMode = EMode.Wait;

    // 移動スピード
    private float moveSpeed = 0f;
    /// <summary>
    /// World-unit gap between consecutive cars; Setup overwrites it with trainData.Offset.
    /// </summary>
    private float intervalSize = 1.3f;
    // 徐々に加速しながら進む係数
    private float accelerator = 0f;

    // 移動スピードを算出する係数
    private float acceleratorRateDecrease = 0.0395f;
    /// <summary>
    /// Distance per batch at 60 fps when accelerator is 1. With 0.08 and a 1/60 s delta, moveSpeed
    /// = 0.08 * 60 * 0.0167 * 1 = 0.08.
    /// </summary>
    private float baseMoveSpeed = 80f / 1000f;

    private float waitTime = 0f;
    /// <summary>
    /// Read by ExecStop when the stop ends: true makes the train redeploy backward through
    /// StartReverse.
    /// </summary>
    private bool isReqReverse = false;

    /// <summary>
    /// Held by reference from Setup; StartReverse may change its connection precedence.
    /// </summary>
    private TrackData trackData = null;
    
    // 根源の情報
    private TrackData.SMasuInfo[] rootRecord = new TrackData.SMasuInfo[kMaxRootRecordMasuNum];

    /// <summary>
    /// Stays -1 until Setup finds train data for the requested id.
    /// </summary>
    private int trainFileId = -1;
    public int GetFileID()
    {
        return trainFileId;
    }

    private Machikoro.TrainType trainType = Machikoro.TrainType.Normal;

    // SL
    private Transform effectNodeData;
    private GameObject slEffect;
    private ParticleSystem slParticle;

    private TownNpcActorManager actorManager = null;
    private TownTimeManager timeManager = null;

    /// <summary>
    /// Cell the train starts on; every car is placed here before the first deployment.
    /// </summary>
    private int roadRow;
    private int roadCol;
    public bool IsEnd()
    {
        return (trainMode == EMode.End);
    }

    public int GetConnectCount()
    {
        return connectionCount;
    }

    /// <summary>
    /// Stores the start cell, then returns silently, leaving the mode at Wait and no cars built,
    /// when connection exceeds kConnectionCount or the train database or entry is missing. manager
    /// must be non-null because its time manager is read before any check. After creating one empty
    /// parent object per car it queues bundle preloads and starts LoadDataRoutine, which does the
    /// rest.
    /// </summary>
    public void Setup(int fileID, int roadRow, int roadCol, int connection, ref TrackData inTrackData, TownNpcActorManager manager)
    {
        this.roadRow = roadRow;
        this.roadCol = roadCol;
        if (connection > kConnectionCount)
        {
            return;
        }

        actorManager = manager;
        timeManager = actorManager.GetTimeManager();

        Machikoro.TrainDatabase trainDatabase = ResourceManager.TrainDatabase;
        if (trainDatabase == null)
        {
            return;
        }

        Machikoro.TrainData trainData = trainDatabase.GetTrainData(fileID);
        if (trainData == null)
        {
            return;
        }

        trainFileId = fileID;
        trainType = (Machikoro.TrainType)trainData.Type;
        trackData = inTrackData;
        baseMoveSpeed = trainData.Speed;
        acceleratorRateDecrease = trainData.Accelerator;
        intervalSize = trainData.Offset;

        // 接続数
        connectionCount = connection;
        // Only empty holders are created here; the models are instantiated under them once the
        // bundles finish loading.
        for (int i = 0; i < connectionCount; ++i)
        {
            string name = "train_" + i;
            trainList[i].GameObject = new GameObject(name);
            trainList[i].GameObject.transform.parent = this.transform;
        }

        // 事前にプリロードを流す
        ResourceManager.PreLoadBundleWithAsset(trainData.FileName, false, true);
        ResourceManager.PreLoadBundleWithAsset(trainData.FileName + "01", false, true);
        ResourceManager.PreLoadBundleWithAsset(trainData.FileName + "02", false, true);
        ResourceManager.PreLoadBundleWithAsset(trainData.FileName + "03", false, true);
        // The smoke effect bundle is needed only for SL trains; the head, middle and tail variants
        // are preloaded for every type.
        if (trainType == Machikoro.TrainType.SL)
        {
            ResourceManager.PreLoadBundleWithAsset("EffSLSmoke", false, true);
        }

        // 生成
        StartCoroutine("LoadDataRoutine", trainData);
    }

    /// <summary>
    /// Waits until no bundle of any kind is still loading, then picks the head model: the "01"
    /// variant for Shinkansen, Linear and SL, the base file name for the others. A missing head
    /// prefab ends the routine with no models, and the mode stays at Wait.
    /// </summary>
    IEnumerator LoadDataRoutine(Machikoro.TrainData trainData)
    {
        while (ResourceManager.GetBundleLoadingCount() > 0)
        {
            yield return null;
        }

        string modelName = trainData.FileName;
        if (trainType == Machikoro.TrainType.Shinkansen || trainType == Machikoro.TrainType.Linear)
        {
            modelName = modelName + "01";
        }
        else if (trainType == Machikoro.TrainType.SL)
        {
            modelName = modelName + "01";
        }

        GameObject prefab = ResourceManager.GetTrainPrefab(modelName);
        if (prefab == null)
        {
            yield break;
        }

        // Middle cars of Shinkansen and Linear use the "02" model, while their first and last cars
        // use the head model. SL cars after the first use "02", with "03" for the last. Other
        // types reuse the head model for every car. Example: a four-car Shinkansen gets head, 02,
        // 02, head.
        for (int i = 0; i < connectionCount; ++i)
        {
            // 真ん中がある場合
            if ((trainType == Machikoro.TrainType.Shinkansen || trainType == Machikoro.TrainType.Linear) && i != 0 && i != connectionCount - 1)
            {
                modelName = trainData.FileName + "02";
                GameObject prefabCenter = ResourceManager.GetTrainPrefab(modelName);
                if (prefabCenter != null)
                {
                    InstantiatePrefab(prefabCenter, trainList[i].GameObject, true);
                }
            }
            // SLの場合
            else if (trainType == Machikoro.TrainType.SL && i != 0)
            {
                modelName = trainData.FileName + "02";
                if (i == connectionCount - 1)
                {
                    modelName = trainData.FileName + "03";
                }
                GameObject prefabCenter = ResourceManager.GetTrainPrefab(modelName);
                if (prefabCenter != null)
                {
                    InstantiatePrefab(prefabCenter, trainList[i].GameObject, true);
                }
            }
            else
            {
                InstantiatePrefab(prefab, trainList[i].GameObject, true);
            }

            // 最後の車両回転
            if (trainType != Machikoro.TrainType.SL && i == connectionCount - 1)
            {
                // Turns the last car's model to face backward so a two-headed train shows a nose
                // at each end; with a single car that car is both first and last and is turned.
                // GetChild(0) requires that a model was instantiated under the holder.
                GameObject child = trainList[i].GameObject.transform.GetChild(0).gameObject;
                child.transform.localRotation = Quaternion.Euler(0, 180, 0);
            }

            // 初期化
            trainList[i].isAppear = false;
            // Every car starts on the start cell with no previous cell, so the first walk from it
            // never starts a corner.
            trainList[i].targetRow = roadRow;
            trainList[i].targetCol = roadCol;
            trainList[i].currentRow = roadRow;
            trainList[i].currentCol = roadCol;
            trainList[i].beforeCol = -1;
            trainList[i].beforeRow = -1;
            SetVisible(i, false);
        }

        // SLエフェクト
        if (trainType == Machikoro.TrainType.SL)
        {
            // The smoke object is parented to this train rather than to a car; UpdateEffectPos
            // moves it each batch to the LOC_SL01 node under the head model.
            slEffect = new GameObject("slEffect");
            GameObject prefabSmoke = ResourceManager.GetTrainPrefab("EffSLSmoke");
            if (prefabSmoke != null)
            {
                InstantiatePrefab(prefabSmoke, slEffect, true);
                slEffect.transform.parent = this.transform;
                slParticle = slEffect.GetComponentInChildren<ParticleSystem>();
                if (slParticle != null) {
                    slParticle.Play();
                }

                Transform node = trainList[0].GameObject.transform.GetChild(0);
                effectNodeData = (node != null) ? node.FindChild("LOC_SL01") : null;
            }
        }
        
        // 加速度　0．15 〜
        accelerator = 1f;

        TownBase townData = null;
        if (actorManager != null)
        {
            townData = actorManager.GetTown();
        }

        if (townData == null)
        {
            yield break;
        }

        // The lead car's first target is chosen from the start cell, and DeployTrains spreads the
        // cars out from that cell's grid position before the mode turns to Move.
        DeciodeTargetPosToWalk(0);
        DeployTrains(townData.GetGridPos(trainList[0].targetCol, trainList[0].targetRow));

        // 開始時は出発
        trainMode = EMode.Move;
    }

    /// <summary>
    /// Sets the car's local rotation to face along vec; a car without a holder object is ignored.
    /// </summary>
    public void UpdateCurrentRotation(int trainId, Vector3 vec)
    {
        if (trainList[trainId].GameObject == null)
        {
            return;
        }

        trainList[trainId].GameObject.transform.localRotation = Quaternion.LookRotation(vec);
    }

    public Vector3 GetPosition(int trainId)
    {
        if (trainList[trainId].GameObject == null)
        {
            return Vector3.zero;
        }

        return trainList[trainId].GameObject.transform.position;
    }

    public void SetPosition(int trainId, Vector3 pos)
    {
        if (trainList[trainId].GameObject == null)
        {
            return;
        }

        trainList[trainId].GameObject.transform.position = pos;
    }

    /// <summary>
    /// Hiding or showing car 0 also stops or plays the SL smoke, so the effect follows the head's
    /// visibility.
    /// </summary>
    public void SetVisible(int trainId, bool visible)
    {
        if (trainList[trainId].GameObject == null)
        {
            return;
        }

        if (trainId == 0)
        {
            SetVisiblePaticle(visible);
        }

        trainList[trainId].GameObject.SetActive(visible);
    }

    public bool IsVisible(int trainId)
    {
        if (trainList[trainId].GameObject == null)
        {
            return false;
        }

        return trainList[trainId].GameObject.activeSelf;
    }

    /// <summary>
    /// Each of these accessors returns false with -1 outputs when trainId is out of range or the
    /// car has no holder object.
    /// </summary>
    public bool GetTargetMasuData(int trainId, out int row, out int col)
    {
        row = -1;
        col = -1;
        if (trainId < 0 || trainId >= connectionCount)
        {
            return false;
        }

        if (trainList[trainId].GameObject == null)
        {
            return false;
        }

        row = trainList[trainId].targetRow;
        col = trainList[trainId].targetCol;
        return true;
    }

    public bool GetCurrentMasuData(int trainId, out int row, out int col)
    {
        row = -1;
        col = -1;
        if (trainId < 0 || trainId >= connectionCount)
        {
            return false;
        }

        if (trainList[trainId].GameObject == null)
        {
            return false;
        }

        row = trainList[trainId].currentRow;
        col = trainList[trainId].currentCol;
        return true;
    }

    public bool GetBeforeMasuData(int trainId, out int row, out int col)
    {
        row = -1;
        col = -1;
        if (trainId < 0 || trainId >= connectionCount)
        {
            return false;
        }

        if (trainList[trainId].GameObject == null)
        {
            return false;
        }

        row = trainList[trainId].beforeRow;
        col = trainList[trainId].beforeCol;
        return true;
    }

    /// <summary>
    /// Registers with BatchUpdateManager, which then calls BatchUpdate, and computes an initial
    /// moveSpeed from the default speed fields.
    /// </summary>
    void Awake()
    {
        BatchUpdateManager.Register(this);
        UpdateMoveSpeed();
    }

    void OnDisable()
    {
    }

    /// <summary>
    /// moveSpeed is recalculated before the mode step on every batch; in Stop mode UpdateMoveSpeed
    /// keeps the previous value.
    /// </summary>
    public override void BatchUpdate()
    {
        UpdateMoveSpeed();

        switch (trainMode)
        {
            case EMode.Move:
                ExecMove();
                break;
            case EMode.Stop:
                ExecStop();
                break;
            case EMode.ReturnTownWait:
                ExecReturnTownWait();
                break;
            case EMode.ReturnTown:
                ExecReturnTown();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Lays out the cars from startPos. The loop runs from the tail to the head, and each car walks
    /// i * intervalSize along its own track state with stops disabled. Example: with 3 cars and
    /// interval 1.3, car 2 stays at startPos, car 1 advances 1.3 and car 0 advances 2.6. The cars
    /// are then shown and marked as appeared.
    /// </summary>
    public void DeployTrains(Vector3 startPos)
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

        // 根源記録クリア
        for (int i = 0; i < rootRecord.Length; ++i)
        {
            // Clearing the history first means followers only replay cells recorded in this
            // deployment.
            rootRecord[i].row = -1;
            rootRecord[i].col = -1;
        }

        // 通った場所を覚えて移動する
        int connectIndex = connectionCount - 1;
        for (int i = 0; i < connectionCount; ++i)
        {
            float targetLength = i * intervalSize;
            Vector3 targetPos = startPos;

            trainList[connectIndex].targetPos = targetPos;
            SetPosition(connectIndex, targetPos);

            DeciodeTargetPosToWalk(connectIndex);

            // 根源記録
            if (connectIndex == 0)
            {
                // The start cell goes into the history before car 0 moves; UpdateMove then adds
                // each cell it enters.
                RecordMovedMasu(trainList[connectIndex].currentRow, trainList[connectIndex].currentCol);
            }

            // 移動
            UpdateMove(connectIndex, targetLength, out targetPos, false);
            // Direction from the placed position toward the current target, so the model faces its
            // travel direction.
            trainList[connectIndex].targetVec = trainList[connectIndex].targetPos - targetPos;
            trainList[connectIndex].targetVec.Normalize();

            SetPosition(connectIndex, targetPos);
            UpdateCurrentRotation(connectIndex, trainList[connectIndex].targetVec);
            trainList[connectIndex].isAppear = true;
            SetVisible(connectIndex, true);

            connectIndex--;
        }
    }

    /// <summary>
    /// Advances one car by targetLength along its path without moving its transform; the resulting
    /// point comes back through targetPos. Each time it reaches a target point it either takes the
    /// next corner step or finishes the cell by shifting before and current and choosing the next
    /// target. It also raises stop requests and can change the mode through StartStop or
    /// StartReturnTown. With town or trackData missing it returns the current position unchanged.
    /// </summary>
    private void UpdateMove(int trainId, float targetLength, out Vector3 targetPos, bool canStop = true)
    {
        targetPos = GetPosition(trainId);

        if (actorManager == null)
        {
            return;
        }

        TownBase town = actorManager.GetTown();
        if (town == null || trackData == null)
        {
            return;
        }

        Vector3 currentPos = GetPosition(trainId);

        float totalLength = 0f;
        // totalLength adds the distance to each successive target; once it passes targetLength,
        // the point is backed off from that target by the excess. Example: target 0.05 away and
        // length 0.08. The first pass gives 0.05, so the car reaches the target and picks a new
        // one 1.25 ahead. The second pass gives 1.30, so the point ends 1.22 short of the new
        // target, which is 0.03 past the old one.
        while (totalLength < targetLength)
        {
            // 減速指令が出されていたら
            if (isReqStop && !trainList[trainId].isArriveEnd)
            {
                // 目的の位置
                int trackId = GetTrackId(trainList[trainId].currentRow, trainList[trainId].currentCol);
                // Once a decelerating car passes the stop point, a timed stop without reversal
                // begins and the rest of this batch's distance is dropped.
                if (IsStopTargetPos(currentPos, trainList[trainId].targetDir, trackId))
                {
                    StartStop(turnStopTime, false);
                    break;
                }
            }

            Vector3 vecToTarget = trainList[trainId].targetPos - currentPos;
            totalLength += vecToTarget.magnitude;

            if (totalLength >= targetLength)
            {
                float length = totalLength - targetLength;
                vecToTarget.Normalize();
                currentPos = trainList[trainId].targetPos + vecToTarget * -length;
                break;
            }

            // The target was reached within the budget, so the car stands on it while the next
            // target is chosen.
            currentPos = trainList[trainId].targetPos;

            // 曲がり処理中
            if (trainList[trainId].cornerCount > 0 && trainList[trainId].cornerCount < kCornerCountMax)
            {
                trainList[trainId].cornerCount++;
                DecideTargetPosToCorner(trainId);
            }
            else
            {
                // 最後にベースの目的地に戻す
                if (town != null && trainList[trainId].cornerCount > 0)
                {  
                    // At the end of a bend the straight target is restored and the direction
                    // recomputed from the current and target cell centres.
                    trainList[trainId].targetPos = trainList[trainId].cornerBaseTargetPos;
                    trainList[trainId].targetDir = GetMoveDirTotargetPos(town.GetGridPos(trainList[trainId].currentCol, trainList[trainId].currentRow), town.GetGridPos(trainList[trainId].targetCol, trainList[trainId].targetRow));
                }

                // At a dead end, a cell that CanTownOutFromMasu rejects starts a stop that
                // reverses when it ends. Otherwise a hidden head starts the return sequence, and a
                // visible head is hidden, its position stored in borderPoint, and its target
                // pushed further ahead so the followers keep moving and vanish one by one.
                if (trainList[trainId].isArriveEnd)
                {
                    // この場に駅がない
                    if (!CanTownOutFromMasu(trainList[trainId].currentRow, trainList[trainId].currentCol))
                    {
                        StartStop(turnStopTime, true);
                        break;
                    }
                    else if (!IsVisible(trainId))
                    {
                        StartReturnTown();
                        break;
                    }
                    else
                    {
                        // 到着列車を非表示にする
                        SetVisible(trainId, false);

                        borderPoint = currentPos;
                        // Example: interval 1.3 with 3 cars pushes the target 1.3 * 4 = 5.2 units
                        // further along targetVec.
                        trainList[trainId].targetPos += trainList[trainId].targetVec * ((intervalSize) * (connectionCount + 1));
                        returnMoveLength = 0f;
                        returnTrainCount = 1;
                    }
                }
                else
                {
                    // Kept so that a dead end can keep facing the same way once the new target
                    // turns out to be the cell just left.
                    EMoveDir currentDir = trainList[trainId].targetDir;

                    trainList[trainId].beforeRow = trainList[trainId].currentRow;
                    trainList[trainId].beforeCol = trainList[trainId].currentCol;
                    trainList[trainId].currentRow = trainList[trainId].targetRow;
                    trainList[trainId].currentCol = trainList[trainId].targetCol;

                    // Chooses the next cell from the new current cell's track connections;
                    // moveCount restarts for IsArrivals.
                    DeciodeTargetPosToWalk(trainId);
                    trainList[trainId].moveCount = 0;

                    // 根源記録
                    if (!trainList[trainId].isArriveEnd && trainId == 0)
                    {
                        // Only the lead car writes the history, newest cell first, and only while
                        // it has not reached a dead end.
                        RecordMovedMasu(trainList[trainId].currentRow, trainList[trainId].currentCol);
                    }

                    // 目的地が同じ場合
                    if (trainList[trainId].targetRow == trainList[trainId].beforeRow && trainList[trainId].targetCol == trainList[trainId].beforeCol)
                    {
                        // The only way on leads back to the cell just left, so this is a dead end:
                        // the target becomes the current cell's centre and isArriveEnd is set.
                        // With no way out of the town, deceleration starts at once.
                        DeciodeTargetPosToArriveEnd(trainId, currentDir);
                        if (!CanTownOutFromMasu(trainList[trainId].currentRow, trainList[trainId].currentCol))
                        {
                            isReqStop = true;
                        }
                    }

                    // 減速に行く時期
                    if (canStop)
                    {
                        // Deceleration for a station starts on a track cell that has a building,
                        // when this cell is the nearest of that building's cells to the computed
                        // stop point. canStop is false during DeployTrains so the layout never
                        // triggers a stop.
                        int trackId = GetTrackId(trainList[trainId].currentRow, trainList[trainId].currentCol);
                        if (trackData.GetBuildingId(trackId) >= 0 && !isReqStop && IsStartStopTargetPos(currentPos, trainList[trainId].targetDir, trackId, trainList[trainId].currentRow, trainList[trainId].currentCol))
                        {
                            isReqStop = true;
                        }
                    }
                }
            }
        }

        targetPos = currentPos;
    }

    /// <summary>
    /// Advances only car 0, by moveSpeed times the fast-forward rate; timeManager must be set.
    /// Position and rotation are not applied in ReturnTownWait because StartReturnTown, called
    /// inside UpdateMove, has already placed car 0 at borderPoint. Returns the requested distance,
    /// which callers add to returnMoveLength.
    /// </summary>
    public float Move()
    {
        int trainIndex = 0;
        float speed = moveSpeed;

        speed *= timeManager.FastForwardRate;

        Vector3 currentPos = GetPosition(trainIndex);

        // 動作前後に分岐点はあるかを取得する
        UpdateMove(trainIndex, speed, out currentPos);

        // 待機状態の場合は動かさない
        if (trainMode != EMode.ReturnTownWait)
        {
            SetPosition(trainIndex, currentPos);
            UpdateCurrentRotation(trainIndex, trainList[trainIndex].targetVec);
        }

        return speed;
    }

    /// <summary>
    /// Reports false for every cell, so each dead end is handled as having no way out of the town.
    /// </summary>
    private bool CanTownOutFromMasu(int row, int col)
    {
        return false;
    }

    /// <summary>
    /// Order matters: the head moves and updates rootRecord first, and the followers are then
    /// placed from that fresh history. returnMoveLength grows only while a hiding sequence is
    /// running, so CheckArrivedTargetPosEnd hides one car per intervalSize.
    /// </summary>
    private void ExecMove()
    {
        float length = Move();
        if (returnTrainCount > 0)
        {
            returnMoveLength += length;
        }

        // 位置をこちらでも調整しておく
        UpdateEffectPos();
        UpdateConnectTrainPos();
    }

    /// <summary>
    /// Remembers the mode to return to and zeroes accelerator so the train restarts from rest.
    /// Afterwards UpdateMoveSpeed raises it by 0.75 * rate per batch: with rate 0.0395 that is
    /// about 0.0296 per batch, roughly 34 batches to full speed.
    /// </summary>
    public void StartStop(float time, bool reqRevers)
    {
        beforeMode = trainMode;
        trainMode = EMode.Stop;
        isReqReverse = reqRevers;
        waitTime = time;
        accelerator = 0f;
    }

    /// <summary>
    /// Counts waitTime down in scaled game time, then keeps waiting until IsActionTime allows the
    /// current hour. It then clears the stop request, redeploys backward if a reverse was
    /// requested, and resumes the saved mode.
    /// </summary>
    private void ExecStop()
    {
        if (waitTime > 0f)
        {
            waitTime -= Engine.GameDeltaTime * timeManager.FastForwardRate;
            return;
        }

        if (!IsActionTime())
        {
            return;
        }

        isReqStop = false;
        // 逆走が必要
        if (isReqReverse)
        {
            StartReverse();
        }

        trainMode = beforeMode;
    }

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so the wait is 2 to 6 seconds. All
    /// cars are hidden, their end flags cleared, and car 0 parked at borderPoint; counting restarts
    /// at 1 because car 0 is revealed separately.
    /// </summary>
    public void StartReturnTown()
    {
        trainMode = EMode.ReturnTownWait;
        waitTime = 2f + Random.Range(0, 5);

        // 見えない状態にして、一字のみを維持
        SetPosition(0, borderPoint);
        for (int i = 0; i < connectionCount; ++i)
        {
            SetVisible(i, false);
            trainList[i].isArriveEnd = false;
        }

        returnTrainCount = 1;
        returnMoveLength = 0f;
    }

    /// <summary>
    /// After the wait, car 0 reappears at borderPoint and restarts from the most recent recorded
    /// cell. The history is then reduced to that cell alone, and the other cars copy the head's
    /// cell state and direction but stay hidden until CheckReturnTrain shows them.
    /// </summary>
    private void ExecReturnTownWait()
    {
        if (waitTime > 0f)
        {
            waitTime -= Engine.GameDeltaTime * timeManager.FastForwardRate;
            return;
        }

        SetVisible(0, true);
        Vector3 pos = borderPoint;
        SetPosition(0, pos);

        DecideTargetPosToReturnTown();

        // 根源記録
        RecordMovedMasu(trainList[0].currentRow, trainList[0].currentCol);

        for (int i = 0; i < connectionCount; ++i)
        {
            SetPosition(i, pos);
            UpdateCurrentRotation(i, trainList[0].targetVec);
            if (i != 0)
            {
                trainList[i].targetVec = trainList[0].targetVec;
                trainList[i].currentRow = trainList[0].currentRow;
                trainList[i].currentCol = trainList[0].currentCol;
                trainList[i].targetRow = trainList[0].targetRow;
                trainList[i].targetCol = trainList[0].targetCol;
                trainList[i].beforeRow = trainList[0].beforeRow;
                trainList[i].beforeCol = trainList[0].beforeCol;
            }
        }

        trainMode = EMode.ReturnTown;
    }

    /// <summary>
    /// Reads the first two history entries before clearing the whole record. The previous cell is
    /// set to -1 so the first walk does not start a corner. DeciodeTargetPosToWalk then picks the
    /// target cell again from the track connections, replacing the one set from the record whenever
    /// a connection exists.
    /// </summary>
    private void DecideTargetPosToReturnTown()
    {
        trainList[0].beforeRow = -1;
        trainList[0].beforeCol = -1;
        trainList[0].currentRow = rootRecord[0].row;
        trainList[0].currentCol = rootRecord[0].col;
        trainList[0].targetRow = rootRecord[1].row;
        trainList[0].targetCol = rootRecord[1].col;

        // 念のために記録はすべてクリア
        for (int i = 0; i < rootRecord.Length; ++i)
        {
            rootRecord[i].row = -1;
            rootRecord[i].col = -1;
        }

        Vector3 pos = GetPosition(0);
        trainList[0].targetPos = pos;

        DeciodeTargetPosToWalk(0);
    }

    /// <summary>
    /// Moves the head, reveals trailing cars as distance builds up, and switches back to Move with
    /// the counter reset once every car is visible.
    /// </summary>
    private void ExecReturnTown()
    {
        float length = Move();

        // 位置をこちらでも調整しておく
        UpdateEffectPos();

        CheckReturnTrain(length);

        // 終了確認
        bool isAllApper = true;
        for (int i = 0; i < connectionCount; ++i)
        {
            if (!IsVisible(i))
            {
                isAllApper = false;
                break;
            }
        }
        if (isAllApper)
        {
            returnTrainCount = 0;
            trainMode = EMode.Move;
        }

        UpdateConnectTrainPos();
    }

    /// <summary>
    /// Shows the next car each time the head has covered intervalSize since the previous reveal.
    /// Example: interval 1.3 at 0.08 per batch reveals a car every 17th batch, since 16 batches
    /// reach only 1.28.
    /// </summary>
    public void CheckReturnTrain(float moveLenght)
    {
        if (returnTrainCount >= connectionCount)
        {
            return;
        }

        returnMoveLength += moveLenght;
        if (returnMoveLength >= intervalSize)
        {
            SetVisible(returnTrainCount, true);
            returnTrainCount++;
            returnMoveLength = 0f;
        }
    }

    /// <summary>
    /// The first call after a cell change only increments moveCount and returns false. Afterwards,
    /// arrival is reported when the car has passed the target on the axis of its direction, or when
    /// the unit vector to the target differs from targetVec by at least 0.85, an angle of about 50
    /// degrees.
    /// </summary>
    private bool IsArrivals(int trainId)
    {
        if (trainList[trainId].moveCount <= 0)
        {
            trainList[trainId].moveCount++;
            return false;
        }

        Vector3 currentPos = GetPosition(trainId);
        Vector3 targetPos = trainList[trainId].targetPos;

        EMoveDir currentDir = trainList[trainId].targetDir;
        if ((currentDir == EMoveDir.North && currentPos.z >= targetPos.z) || 
            (currentDir == EMoveDir.South && currentPos.z <= targetPos.z) || 
            (currentDir == EMoveDir.West && currentPos.x <= targetPos.x) || 
            (currentDir == EMoveDir.East && currentPos.x >= targetPos.x))
        {
            return true;
        }

        Vector3 vecToTarget = targetPos - currentPos;
        vecToTarget.Normalize();
        if ((trainList[trainId].targetVec - vecToTarget).sqrMagnitude >= (0.85f * 0.85f))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Among all track cells sharing this cell's building, finds the one whose centre is closest to
    /// exactly 1.25 units from the stop point, and returns true only if that is the given cell.
    /// Example: a cell at 1.25 scores 0 and beats one at 3.75, which scores 2.5. On ties the later
    /// track index wins because of &gt;=.
    /// </summary>
    private bool IsStartStopTargetPos(Vector3 pos, EMoveDir dir, int trackId, int row, int col)
    {
        if (actorManager == null)
        {
            return false;
        }

        TownBase town = actorManager.GetTown();
        if (town == null || trackData == null)
        {
            return false;
        }

        Vector3 targetPos = GetStopTargetPos(pos, dir, trackId);

        int targetBuildingID = trackData.GetBuildingId(trackId);
        int nearRow = row;
        int nearCol = col;
        float minOffset = -1f;
        for (int i = 0; i < trackData.TrackCount; ++i)
        {
            int buildingId = trackData.GetBuildingId(i);
            if (buildingId != targetBuildingID)
            {
                continue;
            }

            int r = trackData.GetRow(i);
            int c = trackData.GetCol(i);

            Vector3 gridPos = town.GetGridPos(c, r);
            Vector3 disToGrid = targetPos - gridPos;
            float len = disToGrid.magnitude;
            float disToMasu = 1.25f - len;

            if (minOffset < 0 || minOffset >= Mathf.Abs(disToMasu))
            {
                minOffset = Mathf.Abs(disToMasu);
                nearRow = r;
                nearCol = c;
            }
        }

        return (nearRow == row && nearCol == col);
    }

    /// <summary>
    /// True once pos has reached or passed the stop point along the travel axis; the default case
    /// returns false.
    /// </summary>
    private bool IsStopTargetPos(Vector3 pos, EMoveDir dir, int trackId)
    {
        Vector3 targetPos = GetStopTargetPos(pos, dir, trackId);

        switch (dir)
        {
            case EMoveDir.North:
                return (pos.z >= targetPos.z);
            case EMoveDir.South:
                return (pos.z <= targetPos.z);
            case EMoveDir.East:
                return (pos.x >= targetPos.x);
            case EMoveDir.West:
                return (pos.x <= targetPos.x);
            default:
                break;
        }

        return false;
    }

    /// <summary>
    /// Stop point: the building position moved half the train's length along the travel direction,
    /// with the other axis taken from pos so it stays on the car's line. Example: 3 cars at
    /// interval 1.3 give an offset of 1.3 * 2 * 0.5 = 1.3. Returns the zero vector without town,
    /// track data or building.
    /// </summary>
    private Vector3 GetStopTargetPos(Vector3 pos, EMoveDir dir, int trackId)
    {
        if (actorManager == null)
        {
            return Vector3.zero;
        }

        TownBase town = actorManager.GetTown();
        if (town == null || trackData == null)
        {
            return Vector3.zero;
        }

        int buildingId = trackData.GetBuildingId(trackId);
        if (buildingId < 0)
        {
            return Vector3.zero;
        }

        Vector3 targetPos = town.GetBuildingPos(buildingId);
        Vector2 buildingSize = town.GetBuildingSize(buildingId);

        float offsetPos = intervalSize * (connectionCount - 1) * 0.5f;
        switch (dir)
        {
            case EMoveDir.North:
                targetPos.z = targetPos.z + offsetPos;
                targetPos.x = pos.x;
                break;
            case EMoveDir.South:
                targetPos.z = targetPos.z - offsetPos;
                targetPos.x = pos.x;
                break;
            case EMoveDir.East:
                targetPos.x = targetPos.x + offsetPos;
                targetPos.z = pos.z;
                break;
            case EMoveDir.West:
                targetPos.x = targetPos.x - offsetPos;
                targetPos.z = pos.z;
                break;
            default:
                break;
        }

        return targetPos;
    }


    /// <summary>
    /// Opposite compass direction; any other value maps to North.
    /// </summary>
    private EMoveDir GetReverseDir(EMoveDir currentDir)
    {
        switch (currentDir)
        {
            case EMoveDir.North:
                return EMoveDir.South;
            case EMoveDir.South:
                return EMoveDir.North;
            case EMoveDir.West:
                return EMoveDir.East;
            case EMoveDir.East:
                return EMoveDir.West;
            default:
                break;
        }

        return EMoveDir.North;
    }

    /// <summary>
    /// Derives the reverse heading from the cell positions (current toward previous) and falls back
    /// to flipping targetDir when there is no town.
    /// </summary>
    private EMoveDir GetReverseDirFromCurrentTrainInfo(int trainId)
    {
        TownBase town = null;
        if (actorManager != null)
        {
            town = actorManager.GetTown();
        }

        if (town == null)
        {
            return GetReverseDir(trainList[trainId].targetDir);
        }

        Vector3 currentPos = town.GetGridPos(trainList[trainId].currentCol, trainList[trainId].currentRow);
        Vector3 beforePos = town.GetGridPos(trainList[trainId].beforeCol, trainList[trainId].beforeRow);

        return GetMoveDirTotargetPos(currentPos, beforePos);
    }

    /// <summary>
    /// Picks the dominant axis of target minus current; equal components go to the x axis and a
    /// zero difference stays North. Example: a difference of (1, 0, 1) is not z-dominant, so it
    /// gives East.
    /// </summary>
    private EMoveDir GetMoveDirTotargetPos(Vector3 currentPos, Vector3 target)
    {
        EMoveDir moveDir = EMoveDir.North;
        Vector3 cPos = currentPos;
        Vector3 subPos = target - cPos;

        float xAbs = System.Math.Abs(subPos.x);
        float zAbs = System.Math.Abs(subPos.z);

        if (subPos.z < 0f && zAbs > xAbs)
        {
            moveDir = EMoveDir.South;
        }
        else if (subPos.z > 0f && zAbs > xAbs)
        {
            moveDir = EMoveDir.North;
        }
        else if (subPos.x > 0f)
        {
            moveDir = EMoveDir.East;
        }
        else if (subPos.x < 0f)
        {
            moveDir = EMoveDir.West;
        }

        return moveDir;
    }

    private int GetTrackId(int currentRow, int currentCol)
    {
        if (trackData == null)
        {
            return -1;
        }

        return trackData.GetTrackId(currentRow, currentCol);
    }

    /// <summary>
    /// A cell with one connection yields it directly; at a dead end that is the cell just left,
    /// which UpdateMove detects. With two or more connections, the first two precedence entries are
    /// compared and reordered. Example: heading North with candidates South and East, the first is
    /// not straight ahead and the second is not backward, so they swap and East is chosen. Returns
    /// false with -1 outputs when there is no connection or no town.
    /// </summary>
    private bool GetNextTargetGrid(int currentRow, int currentCol, EMoveDir currentDir, out int targetRow, out int targetCol)
    {
        targetRow = -1;
        targetCol = -1;

        if (actorManager == null)
        {
            return false;
        }

        TownBase town = actorManager.GetTown();
        if (town == null || trackData == null)
        {
            return false;
        }

        int trackId = GetTrackId(currentRow, currentCol);
        if (trackData.GetConnectCount(trackId) <= 0)
        {
            return false;
        }

        // Room for four candidates, although at most two are filled.
        int[] targetRowList = new int[4];
        int[] targetColList = new int[4];
        int mastCount = 0;

        if (trackData.GetConnectCount(trackId) <= 1)
        {
            TrackData.SMasuInfo info = trackData.GetConnectInfo(trackId, 0);
            targetRowList[mastCount] = info.row;
            targetColList[mastCount] = info.col;
            mastCount++;
        }
        else
        {
            for (int i = 0; i < 2; ++i)
            {
                TrackData.SMasuInfo info;                
                info = new TrackData.SMasuInfo();
                trackData.GetPrecedenceConnectInfo(trackId, i, out info);
                targetRowList[mastCount] = info.row;
                targetColList[mastCount] = info.col;
                mastCount++;
            }
        }

        Vector3 currentPos = town.GetGridPos(currentCol, currentRow);
        EMoveDir dir = currentDir;
        for (int i = 0; i < mastCount; ++i)
        {
            for (int j = i + 1; j < mastCount; ++j)
            {
                // 同じ方向に行く先は無し
                int row1 = targetRowList[i];
                int col1 = targetColList[i];

                Vector3 target1 = town.GetGridPos(col1, row1);
                EMoveDir dir1 = GetMoveDirTotargetPos(currentPos, target1);

                int row2 = targetRowList[j];
                int col2 = targetColList[j];

                Vector3 target2 = town.GetGridPos(col2, row2);
                EMoveDir dir2 = GetMoveDirTotargetPos(currentPos, target2);

                // 同じ方向だった場合
                if (dir == dir1)
                {
                    continue;
                }

                if (dir == EMoveDir.North && dir2 != EMoveDir.South)
                {
                    SubstiuteInt(ref targetRowList[i], ref targetRowList[j]);
                    SubstiuteInt(ref targetColList[i], ref targetColList[j]);
                    continue;
                }

                if (dir == EMoveDir.South && dir2 != EMoveDir.North)
                {
                    SubstiuteInt(ref targetRowList[i], ref targetRowList[j]);
                    SubstiuteInt(ref targetColList[i], ref targetColList[j]);
                    continue;
                }

                if (dir == EMoveDir.West && dir2 != EMoveDir.East)
                {
                    SubstiuteInt(ref targetRowList[i], ref targetRowList[j]);
                    SubstiuteInt(ref targetColList[i], ref targetColList[j]);
                    continue;
                }

                if (dir == EMoveDir.East && dir2 != EMoveDir.West)
                {
                    SubstiuteInt(ref targetRowList[i], ref targetRowList[j]);
                    SubstiuteInt(ref targetColList[i], ref targetColList[j]);
                    continue;
                }
            }
        }

        targetRow = targetRowList[0];
        targetCol = targetColList[0];

        return true;
    }

    /// <summary>
    /// Target point is the edge of the current cell facing the target cell, 1.25 from the current
    /// cell's centre along the dominant axis. It returns Num and leaves targetPos untouched when
    /// there is no town or either row is negative.
    /// </summary>
    private EMoveDir GetTargetPosFromGridData(int currentRow, int currentCol, int targetRow, int targetCol, ref Vector3 targetPos)
    {
        TownBase town = null;
        if (actorManager != null)
        {
            town = actorManager.GetTown();
        }

        if (town == null)
        {
            return EMoveDir.Num;
        }

        if (targetRow < 0)
        {
            return EMoveDir.Num;
        }

        Vector3 target = town.GetGridPos(targetCol, targetRow);
        Vector3 current = town.GetGridPos(currentCol, currentRow);
        if (currentRow < 0)
        {
            return EMoveDir.Num;
        }

        EMoveDir moveDir = GetMoveDirTotargetPos(current, target);

        targetPos = current;
        switch (moveDir)
        {
            case EMoveDir.North:
                targetPos.z = targetPos.z + 1.25f;
                break;
            case EMoveDir.South:
                targetPos.z = targetPos.z - 1.25f;
                break;
            case EMoveDir.East:
                targetPos.x = targetPos.x + 1.25f;
                break;
            case EMoveDir.West:
                targetPos.x = targetPos.x - 1.25f;
                break;
            default:
                break;
        }

        return moveDir;
    }

    /// <summary>
    /// When GetNextTargetGrid fails, the car's target state is left unchanged.
    /// </summary>
    private void DeciodeTargetPosToWalk(int trainId, bool isProhibitionCorner = false)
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

        int targetRow = 0, targetCol = 0;
        if (!GetNextTargetGrid(trainList[trainId].currentRow, trainList[trainId].currentCol, trainList[trainId].targetDir, out targetRow, out targetCol))
        {
            return;
        }

        DeciodeTargetPosToWalkFromMasu(trainId, targetRow, targetCol, isProhibitionCorner);
    }

    /// <summary>
    /// Sets the target cell and edge point. When the car has a previous cell and the direction to
    /// the new point has both x and z parts of at least 0.15, it starts a corner instead of a
    /// straight leg. The bend begins 1.25 from the previous cell's centre toward the current cell.
    /// startCornerCount lets followers join a bend partway through.
    /// </summary>
    private void DeciodeTargetPosToWalkFromMasu(int trainId, int targetRow, int targetCol, bool isProhibitionCorner = false, int startCornerCount = 1)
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

        trainList[trainId].targetRow = targetRow;
        trainList[trainId].targetCol = targetCol;

        EMoveDir dir = GetTargetPosFromGridData(trainList[trainId].currentRow, trainList[trainId].currentCol, trainList[trainId].targetRow, trainList[trainId].targetCol, ref trainList[trainId].targetPos);
        Vector3 vec = trainList[trainId].targetPos - GetPosition(trainId);
        vec.Normalize();

        // ２回目以降かつ、横成分と縦成分が互角になっている場合
        if (!isProhibitionCorner && trainList[trainId].beforeRow >= 0 && Mathf.Abs(vec.z) >= 0.15f && Mathf.Abs(vec.x) >= 0.15f)
        {
            trainList[trainId].cornerCount = startCornerCount;
            trainList[trainId].cornerBaseTargetPos = trainList[trainId].targetPos;
            GetTargetPosFromGridData(trainList[trainId].beforeRow, trainList[trainId].beforeCol, trainList[trainId].currentRow, trainList[trainId].currentCol, ref trainList[trainId].cornerStartPos);
            DecideTargetPosToCorner(trainId);
            return;
        }

        // Normalize gives a zero vector when the car already stands on its target, so an axis
        // vector from the chosen direction keeps targetVec usable for rotation and distance.
        if (vec.magnitude <= 0.1f)
        {
            // 端にある場合は難しい
            switch (dir)
            {
                case EMoveDir.North:
                    vec = new Vector3(0f, 0f, 1f);
                    break;
                case EMoveDir.South:
                    vec = new Vector3(0f, 0f, -1f);
                    break;
                case EMoveDir.East:
                    vec = new Vector3(1f, 0f, 0f);
                    break;
                case EMoveDir.West:
                    vec = new Vector3(-1f, 0f, 0f);
                    break;
            }
        }

        trainList[trainId].cornerCount = 0;

        trainList[trainId].targetDir = dir;
        trainList[trainId].targetVec = vec;
    }

    /// <summary>
    /// Dead-end target: the centre of the current cell, keeping the incoming direction; isArriveEnd
    /// is set, which changes how UpdateMove and the followers behave.
    /// </summary>
    private void DeciodeTargetPosToArriveEnd(int trainId, EMoveDir beforeDir)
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

        EMoveDir dir = beforeDir;

        trainList[trainId].targetRow = trainList[trainId].currentRow;
        trainList[trainId].targetCol = trainList[trainId].currentCol;

        trainList[trainId].targetPos = town.GetGridPos(trainList[trainId].targetCol, trainList[trainId].targetRow);
        switch (dir)
        {
            case EMoveDir.North:
                trainList[trainId].targetPos.z = trainList[trainId].targetPos.z;
                break;
            case EMoveDir.South:
                trainList[trainId].targetPos.z = trainList[trainId].targetPos.z;
                break;
            case EMoveDir.East:
                trainList[trainId].targetPos.x = trainList[trainId].targetPos.x;
                break;
            case EMoveDir.West:
                trainList[trainId].targetPos.x = trainList[trainId].targetPos.x;
                break;
            default:
                break;
        }

        trainList[trainId].cornerCount = 0;

        trainList[trainId].targetDir = dir;
        trainList[trainId].targetVec = trainList[trainId].targetPos - GetPosition(trainId);
        trainList[trainId].targetVec.Normalize();
        trainList[trainId].isArriveEnd = true;
    }

    /// <summary>
    /// Used for followers once the head has reached an end: the target is 1.25 from the current
    /// cell's centre on the side opposite beforeDir, and isArriveEnd is set.
    /// </summary>
    private void DeciodeTargetPosToArriveEndReverse(int trainId, EMoveDir beforeDir)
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

        EMoveDir dir = beforeDir;

        trainList[trainId].targetRow = trainList[trainId].currentRow;
        trainList[trainId].targetCol = trainList[trainId].currentCol;
        trainList[trainId].targetPos = town.GetGridPos(trainList[trainId].targetCol, trainList[trainId].targetRow);
        switch (dir)
        {
            case EMoveDir.North:
                trainList[trainId].targetPos.z = trainList[trainId].targetPos.z - 1.25f;
                break;
            case EMoveDir.South:
                trainList[trainId].targetPos.z = trainList[trainId].targetPos.z + 1.25f;
                break;
            case EMoveDir.East:
                trainList[trainId].targetPos.x = trainList[trainId].targetPos.x - 1.25f;
                break;
            case EMoveDir.West:
                trainList[trainId].targetPos.x = trainList[trainId].targetPos.x + 1.25f;
                break;
            default:
                break;
        }

        trainList[trainId].cornerCount = 0;

        trainList[trainId].targetDir = dir;
        trainList[trainId].targetVec = trainList[trainId].targetPos - GetPosition(trainId);
        trainList[trainId].targetVec.Normalize();
        trainList[trainId].isArriveEnd = true;
    }

    /// <summary>
    /// Wraps an angle into [0, 360) degrees and returns it in radians; Atan2 gives -90 degrees for
    /// straight south, which becomes 270.
    /// </summary>
    private float NormalizeRad(float rad)
    {
        float deg = rad * Mathf.Rad2Deg;

        // 360°を超えている場合の調整
        while (deg >= 360)
        {
            deg -= 360;
        }

        // 0°未満場合の調整
        while (deg < 0)
        {
            deg += 360;
        }

        return deg * Mathf.Deg2Rad;
    }

    /// <summary>
    /// Blends the angle from cornerStartPos toward the current cell's centre into the angle toward
    /// the base target, by cornerCount / kCornerCountMax. The point is placed that fraction of the
    /// straight distance along the blended angle. Example: start at the origin, centre at (0, 0,
    /// 1.25) (90 degrees), target at (1.25, 0, 1.25) (45 degrees), distance 1.77. Step 1 gives 81
    /// degrees at 0.35, step 4 gives 54 degrees at 1.41, and step 5 returns the target itself.
    /// </summary>
    private bool GetTargetPosToCorner(int currentRow, int currentCol, Vector3 startPos, Vector3 baseTargetPos, int cornerCount, ref Vector3 outTargetPos)
    {
        if (actorManager == null)
        {
            return false;
        }

        TownBase town = actorManager.GetTown();
        if (town == null)
        {
            return false;
        }

        if (cornerCount >= kCornerCountMax)
        {
            // 途中で終わって、場所が少し変わっている可能性があるので、
            // 記録を参照して曲がる
            outTargetPos = baseTargetPos;
            return true;
        }

        Vector3 startpos = startPos;
        Vector3 targetpos = baseTargetPos;

        Vector3 vec = targetpos - startpos;
        float distance = vec.magnitude;

        Vector3 currentPos = town.GetGridPos(currentCol, currentRow);
        Vector3 currentVec = currentPos - startpos;

        float targetRad = Mathf.Atan2(vec.z, vec.x);
        targetRad = NormalizeRad(targetRad);

        float currentRad = Mathf.Atan2(currentVec.z, currentVec.x);
        currentRad = NormalizeRad(currentRad);

        // 除外処理
        float deg1 = targetRad * Mathf.Rad2Deg;
        float deg2 = currentRad * Mathf.Rad2Deg;

        // Near the 0/360 seam one angle is moved to the same side as the other so the blend takes
        // the short way. Example: target 0 and current 270 becomes target 359.75, so the turn
        // sweeps 90 degrees rather than 270.
        if (deg1 <= 0.25f && deg2 > 180f)
        {
            deg1 = 359.75f;
            targetRad = deg1 * Mathf.Deg2Rad;
        }
        else if (deg1 > 180f && deg2 < 0.25f)
        {
            deg2 = 359.75f;
            currentRad = deg2 * Mathf.Deg2Rad;
        }
        else if (deg1 >= 359.75f && deg2 < 180f)
        {
            deg1 = 0.25f;
            targetRad = deg1 * Mathf.Deg2Rad;
        }
        else if (deg1 < 180f && deg2 >= 359.75f)
        {
            deg2 = 0.25f;
            currentRad = deg2 * Mathf.Deg2Rad;
        }

        float rate = (float)cornerCount / (float)kCornerCountMax;
        float rad = (targetRad * rate) + (currentRad * (1f - rate));
        float sin = Mathf.Sin(rad);
        float cos = Mathf.Cos(rad);

        // １コマを半分にして曲がる
        float length = distance / (float)kCornerCountMax * cornerCount;
        targetpos.x = startpos.x + (length * cos);
        targetpos.z = startpos.z + (length * sin);

        outTargetPos = targetpos;
        
        return true;
    }

    /// <summary>
    /// Writes the next bend point into targetPos and aims targetVec at it from the car's transform
    /// position.
    /// </summary>
    private void DecideTargetPosToCorner(int trainId)
    {
        GetTargetPosToCorner(trainList[trainId].currentRow, trainList[trainId].currentCol, trainList[trainId].cornerStartPos, trainList[trainId].cornerBaseTargetPos, trainList[trainId].cornerCount, ref trainList[trainId].targetPos);

        trainList[trainId].targetVec = trainList[trainId].targetPos - GetPosition(trainId);
        trainList[trainId].targetVec.Normalize();
    }

    /// <summary>
    /// Swaps two ints in place and returns true.
    /// </summary>
    private bool SubstiuteInt(ref int data1, ref int data2)
    {
        int add = data1;
        data1 = data2;
        data2 = add;

        return true;
    }

    /// <summary>
    /// While a stop is requested, accelerator falls by the rate each batch down to a floor of 0.15;
    /// otherwise it rises by 75% of the rate, capped at 1. Example: with rate 0.0395, falling from
    /// 1 reaches the floor after 22 batches. Multiplying by 60 * GameDeltaTime keeps the speed per
    /// second independent of the frame rate.
    /// </summary>
    private void UpdateMoveSpeed()
    {
        if (trainMode == EMode.Stop)
        {
            return;
        }

        if (isReqStop)
        {
            accelerator -= acceleratorRateDecrease;
            if (accelerator <= 0.15f)
            {
                accelerator = 0.15f;
            }
        }
        else
        {
            accelerator += (acceleratorRateDecrease * 0.75f);
        }

        if (accelerator > 1f)
        {
            accelerator = 1f;
        }

        // ここを止めると終始止まる
        moveSpeed = baseMoveSpeed * 60f * Engine.GameDeltaTime * accelerator;
    }


    /// <summary>
    /// Puts a car on one cell with that cell also as its target and no previous cell, so the next
    /// walk chooses freely without starting a corner.
    /// </summary>
    private void ResetCurrentMasuData(int trainId, int startRow, int startCol)
    {
        trainList[trainId].targetRow = startRow;
        trainList[trainId].targetCol = startCol;

        trainList[trainId].currentRow = startRow;
        trainList[trainId].currentCol = startCol;

        trainList[trainId].beforeCol = -1;
        trainList[trainId].beforeRow = -1;
    }

    /// <summary>
    /// Redeploys the train from the head's current position, starting at the newest recorded cell.
    /// Because the previous cell is cleared, the next walk from that dead-end cell follows its
    /// single connection back out.
    /// </summary>
    private void StartReverse()
    {
        Vector3 endPos = GetPosition(0);

        int startRow = rootRecord[0].row;
        int startCol = rootRecord[0].col;

        // 突き当たっていた場所の向き逆
        // 最後尾の曲がり情報を上書き
        if (trackData != null)
        {
            int connectIndex = connectionCount - 1;
            int trackId = trackData.GetTrackId(trainList[connectIndex].currentRow, trainList[connectIndex].currentCol);
            // At a cell with more than two connections, the tail's previous and next cells are
            // handed to ChangePrecedenceConnectInfo, which updates the shared track data for that
            // cell.
            if (trackData.GetConnectCount(trackId) > 2)
            {
                TrackData.SMasuInfo trackInfo;
                TrackData.SMasuInfo trackInfoNext;
                trackInfo = new TrackData.SMasuInfo();
                trackInfoNext = new TrackData.SMasuInfo();

                trackInfo.row = trainList[connectIndex].beforeRow;
                trackInfo.col = trainList[connectIndex].beforeCol;
                trackInfoNext.row = trainList[connectIndex].targetRow;
                trackInfoNext.col = trainList[connectIndex].targetCol;

                trackData.ChangePrecedenceConnectInfo(trackId, trackInfo, trackInfoNext);
            }
        }

        for (int i = 0; i < connectionCount; ++i)
        {
            if (!trainList[i].isAppear)
            {
                continue;
            }

            // Cars that never appeared are skipped; the others all start stacked on endPos before
            // DeployTrains spreads them out.
            trainList[i].isArriveEnd = false;
            SetPosition(i, endPos);
            ResetCurrentMasuData(i, startRow, startCol);
        }

        DeployTrains(endPos);
        UpdateEffectPos();
        if (slEffect != null)
        {
            // The smoke is cleared and simulated forward one second without restarting, so it is
            // already present at the new head position.
            ParticleSystem particle = slEffect.GetComponentInChildren<ParticleSystem>();
            if (particle != null) {
                particle.Clear();
                particle.Simulate(1f, true, false);
                particle.Play();
            }
        }

        // DeployTrains rebuilt rootRecord, so entry 1 here is the cell car 0 passed just before
        // its current one in the new layout, or -1.
        trainList[0].beforeRow = rootRecord[1].row;
        trainList[0].beforeCol = rootRecord[1].col;
    }

    /// <summary>
    /// Shifts the history one place toward the end, dropping the oldest, and writes the new cell at
    /// index 0. Example: after entering A, B, C the record reads C, B, A, -1, -1, -1.
    /// </summary>
    private void RecordMovedMasu(int row, int col)
    {
        for (int i = rootRecord.Length - 1; i > 0; --i)
        {
            rootRecord[i].row = rootRecord[i - 1].row;
            rootRecord[i].col = rootRecord[i - 1].col;
        }

        rootRecord[0].row = row;
        rootRecord[0].col = col;
    }

    /// <summary>
    /// Each visible follower i starts at the head's position with the head's newest cell as its
    /// current cell. It is aimed back along the history (or at the reverse end point once the head
    /// has hit an end), walked i * intervalSize by GetConnectTrainPos, and rotated against
    /// targetVec because it walks backward.
    /// </summary>
    private void UpdateConnectTrainPos()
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

        Vector3 currentPos = GetPosition(0);

        for (int i = 1; i < connectionCount; ++i)
        {
            if (!IsVisible(i))
            {
                continue;
            }

            // 次のコマに移る時
            float targetLength = (i * intervalSize);
            Vector3 pos = currentPos;

            SetPosition(i, pos);

            trainList[i].currentRow = rootRecord[0].row;
            trainList[i].currentCol = rootRecord[0].col;

            trainList[i].beforeRow = trainList[0].targetRow;
            trainList[i].beforeCol = trainList[0].targetCol;

            bool isNotMove = false;
            int recordId = 1;
            int connectTargetRow = rootRecord[recordId].row;
            int connectTargetCol = rootRecord[recordId].col;

            // 先頭の車両が端にまで行っていた場合は反転
            if (trainList[0].isArriveEnd)
            {
                recordId = 0;
                connectTargetRow = rootRecord[recordId].row;
                connectTargetCol = rootRecord[recordId].col;
                DeciodeTargetPosToArriveEndReverse(i, trainList[0].targetDir);
            }
            else if (connectTargetRow < 0)
            {
                isNotMove = true;
            }
            else
            {
                // The follower mirrors the head's bend. Example: head at corner step 2 gives 5 - 2
                // + 1 = 4; head going straight (0) gives 6, which is capped to 5 and snaps
                // straight to the base target.
                int cornerCount = kCornerCountMax - trainList[0].cornerCount + 1;
                if (cornerCount > kCornerCountMax)
                {
                    cornerCount = kCornerCountMax;
                }
                DeciodeTargetPosToWalkFromMasu(i, connectTargetRow, connectTargetCol, false, cornerCount);
            }

            if (!isNotMove)
            {
                pos = GetConnectTrainPos(i, targetLength, connectTargetRow, connectTargetCol, recordId, pos);
            }

            trainList[i].targetPos = pos;
            SetPosition(i, pos);
            UpdateCurrentRotation(i, -(trainList[i].targetVec));

            // 合流した連結部を非表示にする終了
            if (CheckArrivedTargetPosEnd(i))
            {
                // While the head sits at an end, the follower whose index matches returnTrainCount
                // is hidden once returnMoveLength reaches intervalSize, and the reset lets the
                // next car follow one interval later.
                returnMoveLength = 0f;
                returnTrainCount++;
                SetVisible(i, false);
            }
        }
    }

    /// <summary>
    /// Walks a follower backward like UpdateMove, taking each next target from the history from
    /// currentRecordId onward. When the history runs out, the car is given a dead-end target once.
    /// If that is still short, tryCounter reaching 1 clamps the car onto that target, so a short
    /// history bunches the cars at its oldest cell.
    /// </summary>
    private Vector3 GetConnectTrainPos(int trainId, float targetLength, int targetRow, int targetCol, int currentRecordId, Vector3 startPos)
    {
        int tryCounter = 0;
        Vector3 currentPos = startPos;
        float totalLength = 0f;
        while (tryCounter <= 1)
        {
            Vector3 vecToTarget = trainList[trainId].targetPos - currentPos;
            totalLength += vecToTarget.magnitude;

            if (totalLength >= targetLength)
            {
                float length = totalLength - targetLength;
                currentPos = trainList[trainId].targetPos - (vecToTarget.normalized * length);
                break;
            }

            if (tryCounter >= 1)
            {
                currentPos = trainList[trainId].targetPos;
                break;
            }

            currentPos = trainList[trainId].targetPos;
            SetPosition(trainId, currentPos);

            // 曲がり処理中
            if (trainList[trainId].cornerCount > 0 && trainList[trainId].cornerCount < kCornerCountMax)
            {
                trainList[trainId].cornerCount++;
                DecideTargetPosToCorner(trainId);
            }
            else
            {
                trainList[trainId].beforeRow = trainList[trainId].currentRow;
                trainList[trainId].beforeCol = trainList[trainId].currentCol;
                trainList[trainId].currentRow = trainList[trainId].targetRow;
                trainList[trainId].currentCol = trainList[trainId].targetCol;

                currentRecordId++;
                if (currentRecordId >= rootRecord.Length)
                {
                    DeciodeTargetPosToArriveEnd(trainId, trainList[trainId].targetDir);
                    tryCounter++;
                }
                else
                {
                    targetRow = rootRecord[currentRecordId].row;
                    targetCol = rootRecord[currentRecordId].col;

                    // 記録が尽きていた場合は終端
                    if (targetRow < 0)
                    {
                        DeciodeTargetPosToArriveEnd(trainId, trainList[trainId].targetDir);
                        tryCounter++;
                    }
                    else
                    {
                        DeciodeTargetPosToWalkFromMasu(trainId, targetRow, targetCol);
                    }
                }
            }
        }

        return currentPos;
    }

    /// <summary>
    /// True only while the head is at an end, for the car whose turn it is, once returnMoveLength
    /// reaches intervalSize.
    /// </summary>
    private bool CheckArrivedTargetPosEnd(int trainId)
    {
        if (!trainList[0].isArriveEnd)
        {
            return false;
        }

        if (returnTrainCount != trainId)
        {
            return false;
        }

        if (returnMoveLength >= intervalSize)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only SL trains with a found LOC_SL01 node are updated; the smoke object is placed at that
    /// node's world position.
    /// </summary>
    private void UpdateEffectPos()
    {
        if (trainType != Machikoro.TrainType.SL)
        {
            return;
        }

        if (effectNodeData == null)
        {
            return;
        }

        Vector3 pos = effectNodeData.position;
        slEffect.transform.position = pos;

    }

    /// <summary>
    /// Plays or stops the SL smoke; no action for other types or when no particle system was found.
    /// </summary>
    private void SetVisiblePaticle(bool visible)
    {
        if (trainType != Machikoro.TrainType.SL)
        {
            return;
        }

        if (slParticle == null)
        {
            return;
        }
 
        if (visible)
        {
            slParticle.Play();
        }
        else
        {
            slParticle.Stop();
        }
    }

    /// <summary>
    /// Without a time manager every hour counts as active. Example: at hour 3 the walk tests 5
    /// through 23 and then 0 without a match, so it returns false; at hour 0 it matches on the last
    /// test.
    /// </summary>
    private bool IsActionTime()
    {
        if (timeManager == null)
        {
            return true;
        }

        int currentTime = timeManager.CurrentHour;

        int roopCount = 0;
        int checkTime = kActionTimeStart;
        while (roopCount < 24)
        {
            // 一致したので動かせる
            if (checkTime == currentTime)
            {
                return true;
            }

            // 終了時刻なので動かせない
            if (checkTime == kActionTimeEnd)
            {
                break;
            }

            checkTime++;
            if (checkTime >= 24)
            {
                checkTime = 0;
            }
            roopCount++;
        }

        return false;
    }
}
