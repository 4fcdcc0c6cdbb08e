/*
 * Manages the town's moving actors: it groups grid cells into road and rail networks, spawns
 * pedestrian NPCs, cars and trains on them as child GameObjects held in fixed-size slot arrays,
 * and drives their per-frame work. SetupActor is the entry point. It clears earlier actors and
 * rebuilds roadData and trackData from the TownBase grid. It then spawns NPCs from the player
 * view-model lists, cars from the buildings each road can reach, and trains on tracks that have a
 * station. Building choices go through the shared buildingDataList, which CreateBuildingDataList
 * fills and the selection helpers read right after. While enabled, Update periodically rewires
 * track junctions that no train is on and reports the cells trains occupy to the crossover.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// TownNpc関連のアクタ管理クラス
/// </summary>
public class TownNpcActorManager : EngineBehaviour
{
    #region enum struct class
    /// <summary>
    /// 探索結果ソート順
    /// </summary>
    public enum SearchType
    {
        /// <summary>
        /// 最初にマッチしたもの
        /// </summary>
        Priority,

        /// <summary>
        /// ランダム
        /// </summary>
        Random,

        /// <summary>
        /// 最も近いもの
        /// </summary>
        Nearest,
    }

    /// <summary>
    /// Chooses which player list SetupNpcs draws from: TopScene reads the town people list
    /// directly, while TeamScene refreshes and reads the team's list (see GetNpcList).
    /// </summary>
    public enum SceneType
    {
        TopScene = 0,

        TeamScene,
    }

    /// <summary>
    /// 探索結果データ
    /// </summary>
    private struct SSerachBuildingData
    {
        /// <summary>
        /// Index of a building in townData; for road-based searches it comes from the road's
        /// accessible-building list.
        /// </summary>
        public int buildingId;
        /// <summary>
        /// Card id of that building, matched against the BuildingId entries of the building type
        /// data.
        /// </summary>
        public int cardId;
        /// <summary>
        /// Selection weight copied from the matching type entry; entries left at 0 or less are
        /// removed, the rest are sorted descending and used as weights by the random pick.
        /// </summary>
        public int ratio;
    }

    /// <summary>
    /// キャラクタデータ
    /// </summary>
    public struct SNpc
    {
        /// <summary>
        /// Controller component found under parent; a null value marks the slot as free for AddNpc.
        /// </summary>
        public TownNpcController npc;
        /// <summary>
        /// Holder GameObject created per slot; destroying it also removes the prefab instance
        /// placed under it.
        /// </summary>
        public GameObject parent;
    };

    /// <summary>
    /// Car
    /// </summary>
    public struct SCar
    {
        /// <summary>
        /// Null marks a free slot in carList, which AddCar fills starting from the lowest index.
        /// </summary>
        public TownCarController car;
        public GameObject parent;
    };

    public struct STrain
    {
        /// <summary>
        /// Null marks a free slot; IsOnTrain, UpdateCrossover and the train loops skip null
        /// entries.
        /// </summary>
        public TownTrain train;
        public GameObject parent;
    };

    private struct SCanCreateNpcData
    {
        /// <summary>
        /// Car data id taken from the building's CarIds and looked up in the car database by
        /// CreateCarFromRoadData.
        /// </summary>
        public int npcDataId;
        /// <summary>
        /// Building the car id came from; it is passed as the preferred home building, so it wins
        /// whenever it is among the candidates.
        /// </summary>
        public int buildingId;
        public int groupId;
    };

    public class CanCreateRoadData
    {
        /// <summary>
        /// Index into roadData.
        /// </summary>
        public int roadId;
        /// <summary>
        /// First holds the road's registry maximum, then a random count, and finally the rounded
        /// share of town people placed on that road.
        /// </summary>
        public int npcCount;
    };
    #endregion

    #region const Value
    /// <summary>
    /// Fixed slot capacities; when every slot is taken, the Add methods return false and the actor
    /// is not created.
    /// </summary>
    public const int kMaxNpcListNum = 500;
    public const int kMaxCarListNum = 100;
    public const int kMaxTrainListNum = 10;
    /// <summary>
    /// Sizes roadData and trackData, which are indexed by group id minus one, and also
    /// trackChangeTime, which runs parallel to trackData.
    /// </summary>
    public const int kMaxTrackDataNum = 181;
    #endregion

    #region Private Field
    GameObject npcPrefab = null;
    SNpc[] npcList = new SNpc[kMaxNpcListNum];
    /// <summary>
    /// Live count raised by AddNpc and lowered by deletions; the loops over npcList use the array
    /// length and null checks instead of this count.
    /// </summary>
    int npcNum = 0;
    int lastNpcGroupId = 0;

    /// <summary>
    /// Scratch list rebuilt by each CreateCarFromRoadData call, with one entry per car id offered
    /// by the road's buildings.
    /// </summary>
    List<SCanCreateNpcData> CanCreateNpcList = new List<SCanCreateNpcData>();

    GameObject carPrefab = null;
    SCar[] carList = new SCar[kMaxCarListNum];
    int carNum = 0;

    STrain[] trainList = new STrain[kMaxTrainListNum];
    int trainNum = 0;

    /// <summary>
    /// One entry per connected road group; Awake fills every slot, so SetupRoad only adds cells and
    /// DeleteAllRoad only clears them.
    /// </summary>
    private RoadData[] roadData = new RoadData[kMaxTrackDataNum];

    /// <summary>
    /// Free cells with no building, road or rail, plus one row just past the grid; SetupNpcs
    /// shuffles it, and AddNpc places road-less NPCs at its entries by index.
    /// </summary>
    private List<TrackData.SMasuInfo> blankSpaceList = new List<TrackData.SMasuInfo>();

    /// <summary>
    /// Trackデータ
    /// </summary>
    private TrackData[] trackData = new TrackData[kMaxTrackDataNum];
    /// <summary>
    /// Seconds left before UpdateTrack next tries to rewire the junctions of the track at the same
    /// index; only tracks with more than one cell get a value.
    /// </summary>
    private float[] trackChangeTime = new float[kMaxTrackDataNum];
    private TownCrossover crossover = null;

    /// <summary>
    /// Candidate roads for NPC placement, rebuilt by each SetupNpcs call.
    /// </summary>
    private List<CanCreateRoadData> canCreateNpcRoadList = new List<CanCreateRoadData>();
    
    private TownBase townData = null;

    /// <summary>
    /// Shared result of CreateBuildingDataList; each search clears it, so a caller must read its
    /// result before another search starts.
    /// </summary>
    private List<SSerachBuildingData> buildingDataList = new List<SSerachBuildingData>();

    /// <summary>
    /// Scratch grid filled by RoadData.GetRootPointListFromPos and read by
    /// GetNearestBuildingIdFromBuildingDataList with [x, z] cell indices.
    /// </summary>
    int[,] targetPoints = new int[12, 15];
    #endregion

    #region Public Field

    #endregion

    #region Private Property
    #endregion

    #region Public Property
    public TownTimeManager TimeManager { get { return Engine.EnvController.TownTimeManager; } }

    /// <summary>
    /// Gates Update; it starts false in Awake and is switched by Enable and Disable.
    /// </summary>
    public bool IsEnable { get; private set; }
    #endregion

    #region Public Methods
    public TownBase GetTown()
    {
        return townData;
    }

    public TownTimeManager GetTimeManager()
    {
        return TimeManager;
    }

    /// <summary>
    /// Returns null for an index outside the trackData array.
    /// </summary>
    public TrackData GetTrackData( int index )
    {
        if( index < 0 || index >= trackData.Length )
        {
            return null;
        }
        return trackData[index];
    }

    public TownTrain GetTrain( int index )
    {
        if( index < 0 || index >= trainList.Length )
        {
            return null;
        }
        return trainList[index].train;
    }

    /// <summary>
    /// Returns the capacity of carList, not the number of live cars, so callers looping up to it
    /// with GetCar must skip null results.
    /// </summary>
    public int GetCarNum()
    {
        return carList.Length;
    }

    public TownCarController GetCar( int index )
    {
        if( index < 0 || index >= carList.Length )
        {
            return null;
        }
        return carList[index].car;
    }

    public TownNpcController GetNpc(int index)
    {
        if (index < 0 || index >= npcList.Length)
        {
            return null;
        }
        return npcList[index].npc;
    }

    public TownCrossover GetCrossover()
    {
        return crossover;
    }

    /// <summary>
    /// 有効化.
    /// </summary>
    public void Enable()
    {
        // Enable and Disable also forward to the time manager when one exists, so town time and
        // track updates start and stop together.
        this.IsEnable = true;

        if( TimeManager != null )
        {
            TimeManager.Enable();
        }
    }

    /// <summary>
    /// 無効化.
    /// </summary>
    public void Disable()
    {
        this.IsEnable = false;

        if( TimeManager != null )
        {
            TimeManager.Disable();
        }
    }

    public SceneType CurrentSceneType { get; private set; }

    public void UpdateMyNpc()
    {
        // Finds the first NPC whose player id matches the local player and refreshes its name,
        // comment and avatar from the local player info; the loop stops at that match.
        var myPlayerId = Machikoro.MachikoroClient.ViewModel.PlayerInfo.PlayerId;

        for (int i = 0; i < npcList.Length; i++)
        {
            if (npcList[i].npc == null)
            {
                continue;
            }
            if (npcList[i].npc.GetPlayerId() == myPlayerId)
            {
                npcList[i].npc.UpdatePlayerData(myPlayerId, Machikoro.MachikoroClient.ViewModel.PlayerInfo.Name, Machikoro.MachikoroClient.ViewModel.PlayerInfo.Comment, Machikoro.MachikoroClient.ViewModel.PlayerInfo.AvatarImageId);
                break;
            }
        }
    }

    /// <summary>
    /// TownActor初期化処理
    /// </summary>
    public bool SetupActor(SceneType sceneType)
    {
        // Recorded for the CurrentSceneType property; the setup steps below use the sceneType
        // argument itself.
        CurrentSceneType = sceneType;

        // Clears earlier actors, tracks and roads first, so a second SetupActor call rebuilds from
        // scratch instead of adding to slots that are already filled.
        ResetActor();

        // Roads and tracks are built before any actor, because NPCs and cars are set up with a
        // RoadData and trains with a TrackData.
        SetupRoad();
        SetupTrackData();

        // 切り替え時間設定
        for( int i = 0; i < trackData.Length; i++ )
        {
            if( trackData[i] == null )
            {
                continue;
            }
            if( trackData[i].TrackCount <= 1 )
            {
                continue;
            }

            // Only tracks with at least two cells get a first switch delay; Random.Range(0, 3)
            // returns 0 to 2, so the delay is 2, 3 or 4 seconds.
            trackChangeTime[i] = 2.0f + Random.Range(0, 3);
        }

         SetupNpcs(sceneType);
        SetupCars();
        SetupTrains();

        // The crossover object survives ResetActor, which only resets its data, and is given the
        // town again here after the actors exist.
        if( crossover != null )
        {
            crossover.Setup( townData );
        }
        // Returns true in every case, including when townData is missing and nothing was built.
        return true;
    }

    /// <summary>
    /// TownActor終了処理
    /// </summary>
    public void ResetActor()
    {
        // Actors are removed before the track and road data they were set up with is cleared.
        DeleteAllNpc();
        DeleteAllCar();
        DeleteAllTrain();

        DeleteAllTrack();

        DeleteAllRoad();

        if( crossover != null )
        {
            crossover.ResetCrossoverData();
        }
    }

    /// <summary>
    /// TownNpcがタッチされた
    /// </summary>
    /// <param name="hitObject"></param>
    public int TouchedActor( GameObject hitObject )
    {
        // Returns the slot index of the first visible NPC whose own GameObject is the hit object,
        // after starting its touch action; returns -1 when none matches. This index is what
        // OpenActorComment and SetActorTouched expect.
        for( int i = 0; i < npcList.Length; i++ )
        {
            if (npcList[i].npc == null)
            {
                continue;
            }
            if( npcList[i].npc.IsVisible() == false )
            {
                continue;
            }
            if (npcList[i].npc.gameObject != hitObject)
            {
                continue;
            }

            npcList[i].npc.StartTouchAction();
            return i;
        }

        return -1;
    }

    /// <summary>
    /// Indexes npcList directly, without a range or null check, so i must be a slot index returned
    /// by TouchedActor for an NPC that still exists.
    /// </summary>
    public void OpenActorComment( int i )
    {
        npcList[i].npc.OpenComment();
    }

    public void SetActorTouched( int i, bool on )
    {
        // Same precondition as OpenActorComment: i must name a live NPC slot.
        npcList[i].npc.SetTouched(on);
    }

    /// <summary>
    /// TownNpcの動作をリセット
    /// </summary>
    public void ResetActionAllActor()
    {
        // Resets every live NPC and then every live car; null slots are skipped and trains are not
        // touched here.
        for( int i = 0; i < npcList.Length; i++ )
        {
            if (npcList[i].npc == null)
            {
                continue;
            }
            npcList[i].npc.ResetAction();
        }

        for( int i = 0; i < carList.Length; i++ )
        {
            if( carList[i].car == null )
            {
                continue;
            }
            carList[i].car.ResetAction();
        }
    }

    /// <summary>
    /// TownNpcの動作をアップデート
    /// </summary>
    public void UpdateAllActor()
    {
        // Runs BatchUpdate on every live NPC and then every live car; trains are not updated here.
        for( int i = 0; i < npcList.Length; i++ )
        {
            if (npcList[i].npc == null)
            {
                continue;
            }
            npcList[i].npc.BatchUpdate();
        }

        for (int i = 0; i < carList.Length; i++)
        {
            if ( carList[i].car == null )
            {
                continue;
            }
            carList[i].car.BatchUpdate();
        }
    }

    /// <summary>
    /// 建物タイプから建物IDを選択
    /// </summary>
    /// <param name="typeId"></param>
    /// <returns></returns>
    public int SelectBuildingIdFromBuildingTypeId(int typeId, RoadData roadData, SearchType searchType, int groupId, bool isLimitCount = false, Vector3 currentPos = new Vector3())
    {
        // データ候補作成
        if (CreateBuildingDataList(typeId, roadData, searchType, groupId, isLimitCount) == false)
        {
            // -1 when no candidate building exists for this type.
            return -1;
        }

        // Priority takes the head of the list, which CreateBuildingDataList sorted by descending
        // ratio; Random draws weighted by ratio; Nearest needs a non-null roadData to build its
        // route grid and returns -1 without one.
        switch (searchType)
        {
            case SearchType.Priority:
                return buildingDataList[0].buildingId;
            case SearchType.Random:
                return GetBuildingIdFromBuildingDataList();
            case SearchType.Nearest:
                return GetNearestBuildingIdFromBuildingDataList(roadData, currentPos);
        }
        return -1;
    }

    /// <summary>
    /// 建物IDリスト作成
    /// </summary>
    /// <param name="typeId"></param>
    /// <param name="roadData"></param>
    /// <returns></returns>
    private bool CreateBuildingDataList( int typeId, RoadData roadData, SearchType searchType, int groupId, bool isLimitCount )
    {
        // Rebuilds buildingDataList with every building of the town when roadData is null,
        // otherwise with only the buildings the road can access. It then weights them from the
        // type data, drops zero weights and sorts by descending weight. Returns false when
        // townData is missing, the type is unknown, no card matches or every weight is zero.
        if( townData == null )
        {
            return false;
        }

        buildingDataList.Clear();

        // データ候補作成
        if (roadData == null)
        {
            // 全部
            int buildingCount = townData.GetBuildingCount();
            for (int i = 0; i < buildingCount; i++)
            {
                var sData = new SSerachBuildingData()
                {
                    buildingId = i,
                };

                var cardData = townData.GetCardData(i);
                sData.cardId = cardData.Id;
                sData.ratio = 0;

                buildingDataList.Add(sData);
            }
        }
        else
        {
            // 道に隣接している建物
            var buildingList = roadData.GetCanAccessBuildingList();
            for (int i = 0; i < buildingList.Count; i++)
            {
                var sData = new SSerachBuildingData()
                {
                    buildingId = buildingList[i],
                };

                var cardData = townData.GetCardData(sData.buildingId);
                sData.cardId = cardData.Id;
                sData.ratio = 0;

                buildingDataList.Add(sData);
            }
        }

        // 各建物にpriorityを設定
        var typeData = ResourceManager.TownNpcDatabase.GetBuildingTypeData( typeId );
        // An unknown type id, or a type without a building list, yields no candidates.
        if( typeData == null || typeData.BuildingList == null )
        {
            return false;
        }

        int dataNum = typeData.BuildingList.Length;
        int count = 0;
        for( int i = 0; i < dataNum; i++ )
        {
            for( int j = 0; j < buildingDataList.Count; j++ )
            {
                var sItem = buildingDataList[j];
                // Each type entry is matched by card id against every candidate, so several
                // buildings with the same card all get that entry's ratio; if a card appears in
                // more than one entry, the later entry's ratio is the one kept.
                if( sItem.cardId != typeData.BuildingList[i].BuildingId )
                {
                    continue;
                }

                var isFull = false;

                if (isFull == true)
                {
                    sItem.ratio = 2000;
                }
                else
                {
                    sItem.ratio = typeData.BuildingList[i].Ratio;
                }

                // sItem is a copy of the struct, so it is written back to the list for the new
                // ratio to stick.
                buildingDataList[j] = sItem;

                // count tallies matches, including ones whose ratio is zero; zero-weight entries
                // are filtered out next.
                count++;
            }
        }

        if( count <= 0 )
        {
            // リスト空っぽ
            return false;
        }

        // priority == 0は抜く
        for( int i = 0; i < buildingDataList.Count; i++ )
        {
            // Remove deletes the first element equal to this struct; i is stepped back so the
            // element that shifts into slot i is checked as well.
            if( buildingDataList[i].ratio <= 0 )
            {
                buildingDataList.Remove(buildingDataList[i]);
                i--;
                continue;
            }
        }

        if( buildingDataList.Count <= 0 )
        {
            return false;
        }

        // priorityでソート
        for( int i = 0; i < buildingDataList.Count; i++ )
        {
            // Exchange sort: after pass i, slot i holds the largest remaining ratio, giving
            // descending order; for example, ratios 10, 40, 20 become 40, 20, 10.
            for( int j = i+1; j < buildingDataList.Count; j++ )
            {
                var item1 = buildingDataList[i];
                var item2 = buildingDataList[j];
                if( item1.ratio < item2.ratio )
                {
                    buildingDataList[j] = item1;
                    buildingDataList[i] = item2;
                }
            }
        }
        
        return true;
    }

    private int GetBuildingIdFromBuildingDataList()
    {
        // Weighted roulette over the sorted list. For ratios 50, 30, 20 the total is 100 and
        // randomNum is 0 to 99. Because the test is randomNum <= sum, values 0 to 50 pick the
        // first building, 51 to 80 the second and 81 to 99 the third.
        int totalRatio = 0;
        for( int i = 0; i < buildingDataList.Count; i++ )
        {
            totalRatio += buildingDataList[i].ratio;
        }

        int randomNum = Random.Range( 0, totalRatio );

        int sum = 0;
        for( int j = 0; j < buildingDataList.Count; j++ )
        {
            if( buildingDataList[j].ratio <= 0 )
            {
                break;
            }

            sum += buildingDataList[j].ratio;
            if( randomNum <= sum )
            {
                return buildingDataList[j].buildingId;
            }
        }

        // Reached when the list is empty, since a positive total always lets some entry's running
        // sum reach randomNum.
        return -1;
    }

    private int GetNearestBuildingIdFromBuildingDataList(RoadData roadData, Vector3 currentPos)
    {
        if (townData == null || roadData == null)
        {
            return -1;
        }

        int hNum = townData.GridHeightNum;
        int wNum = townData.GridWidthNum;
         
        // The road fills targetPoints with one value per grid cell as seen from currentPos; a
        // false result leaves no grid to compare, so no building is chosen.
        if (roadData.GetRootPointListFromPos(currentPos, ref targetPoints, hNum, wNum) == false)
        {
            return -1;
        }

        int min_x = -1;
        int min_z = -1;
        int min_point = -1;
        int result_id = -1;

        for (int i = 0; i < buildingDataList.Count; i++)
        {
            int p_x = 0;
            int p_z = 0;
            var buildingPos = townData.GetBuildingPos(buildingDataList[i].buildingId);
            // Buildings whose position maps to no grid cell are skipped.
            if (roadData.GetGridIdFromPos(buildingPos, out p_x, out p_z) == false)
            {
                continue;
            }

            // The first mapped building is always taken, and only a strictly smaller cell value
            // replaces it, so on ties the earlier, higher-ratio entry is kept.
            if (min_x < 0 || targetPoints[p_x, p_z] < min_point)
            {
                min_x = p_x;
                min_z = p_z;
                min_point = targetPoints[p_x, p_z];
                result_id = buildingDataList[i].buildingId;
            }
        }

        return result_id;
    }

    /// <summary>
    /// Npcを作るための建物IDを取得
    /// </summary>
    /// <param name="typeId"></param>
    /// <param name="roadData"></param>
    /// <param name="groupId"></param>
    /// <param name="buildingId"></param>
    /// <returns></returns>
    private int SelectBuildingIdForCreateNpc(int typeId, RoadData roadData, int groupId, int buildingId )
    {
        // 建物優先度に従って
        SearchType searchType = SearchType.Priority;
        // Runs a Priority search and returns the requested buildingId if it survived filtering,
        // otherwise the highest-ratio candidate; returns -1 when there is no candidate at all.
        bool isLimitCount = true;

        // データ候補を作成
        if( CreateBuildingDataList( typeId, roadData, searchType, groupId, isLimitCount ) == false )
        {
            return -1;
        }

        for( int i = 0; i < buildingDataList.Count; i++ )
        {
            if( buildingDataList[i].buildingId == buildingId )
            {
                return buildingDataList[i].buildingId;
            }
        }

        return buildingDataList[0].buildingId;
    }

    /// <summary>
    /// Carを作るための建物IDを取得
    /// </summary>
    /// <param name="typeId"></param>
    /// <param name="roadData"></param>
    /// <param name="groupId"></param>
    /// <param name="buildingId"></param>
    /// <returns></returns>
    private int SelectBuildingIdForCreateCar(int typeId, RoadData roadData, int groupId, int buildingId)
    {
        // 建物優先度に従って
        SearchType searchType = SearchType.Priority;
        // Same lookup as SelectBuildingIdForCreateNpc; CreateCarFromRoadData uses it to pick home
        // and office buildings.
        bool isLimitCount = false;

        // データ候補を作成
        if (CreateBuildingDataList(typeId, roadData, searchType, groupId, isLimitCount) == false)
        {
            return -1;
        }

        for (int i = 0; i < buildingDataList.Count; i++)
        {
            if (buildingDataList[i].buildingId == buildingId)
            {
                return buildingDataList[i].buildingId;
            }
        }

        return buildingDataList[0].buildingId;
    }
    #endregion

    #region Unity callback
    void Awake()
    {
        // 無効化
        this.IsEnable = false;

        // The NPC and car prefabs are looked up once here; the train prefab is looked up on each
        // AddTrain call instead.
        npcPrefab = Engine.SceneBase.GetScenePrefab("TownHuman");
        carPrefab = Engine.SceneBase.GetScenePrefab("TownCar");

        // Every track and road slot is filled once, so later code can call methods on any entry;
        // the setup and delete methods then only add or clear cell information.
        for (int i = 0; i < trackData.Length; i++)
        {
            if (trackData[i] == null)
            {
                trackData[i] = new TrackData();
                trackData[i].Start();
            }
        }

        for( int i = 0; i < roadData.Length; i++ )
        {
            if( roadData[i] == null )
            {
                roadData[i] = new RoadData();
                roadData[i].Setup();
            }
        }

        // Crossoverオブジェクトを作成
        CreateCrossover();
    }

    void Start()
    {
        // TownBase is found on a parent in Start, which runs after Awake; a SetupActor call before
        // this point finds townData null, and the road, track, NPC and car setup steps return
        // without building anything.
        townData = this.gameObject.GetComponentInParent<TownBase>();
    }

    void Update()
    {
        // Track rewiring and crossover updates run only while enabled; actor BatchUpdate is driven
        // from UpdateAllActor instead.
        if (IsEnable == true)
        {
            // track情報更新
            UpdateTrack();

            // Crossover情報更新
            UpdateCrossover();
        }
    }
    #endregion

    #region Track-TrackData
    /// <summary>
    /// 線路データを作成
    /// </summary>
    private void SetupTrackData()
    {
        // Collects the cells of the rail network: station cells, plus cells without a building
        // that are rail or are normal road of the Rail8Road connection type. It then groups
        // connected cells and gives each group its own TrackData.
        if (townData == null)
        {
            return;
        }

        int hNum = townData.GridHeightNum;
        int wNum = townData.GridWidthNum;

        // 線路情報からグルーピングする
        int masuCount = 0;
        var masuInfo = new TrackData.SMasuInfo[180];
        for (int i = 0; i < hNum; i++)
        {
            for (int j = 0; j < wNum; j++)
            {
                // Station cells are taken before the building check, so a station building's cells
                // join the network even though they are on a building.
                if (townData.IsOnStationBuilding(j, i) == true)
                {
                    masuInfo[masuCount].row = i;
                    masuInfo[masuCount].col = j;
                    masuCount++;
                    continue;
                }

                if (townData.IsOnBuilding(j, i))
                {
                    continue;
                }

                var fileID = townData.GetGridFileID(j, i);
                var type = townData.GetGridType( j, i );
                // A cell is kept when it is rail, or when it is a normal road with the Rail8Road
                // type; every other non-building cell is skipped.
                if (townData.IsRail(fileID) == false && ( townData.IsNormalRoad( fileID ) == false || type != TownCreation.EConnectType.Rail8Road ) )
                {
                    continue;
                }

                masuInfo[masuCount].row = i;
                masuInfo[masuCount].col = j;
                masuCount++;
            }
        }

        // グループID
        var groupId = new int[180];

        // グルーピング作成
        CreateTrackGroup(ref masuInfo, masuCount, ref groupId);

        // Group ids start at 1 and shrink to the smallest id in their group, so id minus one
        // indexes trackData; a group whose lowest member is cell 0 goes into trackData[0].
        for (int i = 0; i < masuCount; i++)
        {
            if (groupId[i] <= 0)
            {
                continue;
            }

            int index = groupId[i] - 1;
            if (trackData[index] == null)
            {
                trackData[index] = new TrackData();
            }

            trackData[index].AddTrackInfo(masuInfo[i].row, masuInfo[i].col, ref townData );
        }
    }

    /// <summary>
    /// 線路グループ作成
    /// </summary>
    /// <param name="masuInfo"></param>
    /// <param name="masuCount"></param>
    /// <param name="groupId"></param>
    private void CreateTrackGroup(ref TrackData.SMasuInfo[] masuInfo, int masuCount, ref int[] groupId)
    {
        // Connected-component labelling by renaming. Each cell starts with id i + 1. For each
        // orthogonal neighbour that is also in the list, both cells take the smaller id, and every
        // cell still carrying the replaced id is renamed too. Three cells A, B, C in a row all end
        // with id 1: A gives unlabelled B its id, then B gives unlabelled C the same id.
        int hNum = townData.GridHeightNum;
        int wNum = townData.GridWidthNum;

        for (int i = 0; i < masuCount; i++)
        {
            if (groupId[i] == 0)
            {
                groupId[i] = i + 1;
            }

            var row = masuInfo[i].row;
            var col = masuInfo[i].col;

            var top = row + 1;
            var right = col + 1;

            bool isStation = townData.IsOnStationBuilding(col, row);

            for (int y = row - 1; y <= top; y++)
            {
                if (y < 0 || y >= hNum)
                {
                    continue;
                }
                // A station cell links only to cells in its own row.
                if (isStation == true && y != row)
                {
                    continue;
                }

                for (int x = col - 1; x <= right; x++)
                {
                    // Only the four orthogonal neighbours are visited; diagonal offsets are
                    // skipped.
                    if (x < 0 || x >= wNum || (y != row && x != col))
                    {
                        continue;
                    }

                    // 同じは飛ばす
                    if (y == row && x == col)
                    {
                        continue;
                    }

                    for (int j = 0; j < masuCount; j++)
                    {
                        if (i == j)
                        {
                            continue;
                        }

                        if (y == masuInfo[j].row && x == masuInfo[j].col)
                        {
                            bool isStationCheck = townData.IsOnStationBuilding(x, y);
                            // A neighbouring station cell is likewise joined only from its own
                            // row, so station cells never link vertically.
                            if (isStationCheck == true && y != row)
                            {
                                continue;
                            }

                            int groupNum = j;
                            int groupId1 = groupId[j];

                            // 値の若いほうに配置id,シーケンスidをそろえる
                            if (groupId[j] == 0 || groupId[j] > groupId[i])
                            {
                                groupId[j] = groupId[i];
                            }
                            else
                            {
                                groupNum = i;
                                groupId1 = groupId[i];
                                groupId[i] = groupId[j];
                            }

                            for (int k = 0; k < masuCount; k++)
                            {
                                if (groupId[k] != 0 && groupId1 == groupId[k])
                                {
                                    groupId[k] = groupId[groupNum];
                                }
                            }

                            // Each grid cell appears once in the list, so the search stops at the
                            // first match.
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 線路データを削除
    /// </summary>
    private void DeleteAllTrack()
    {
        // Only cell information is cleared; the TrackData objects stay for reuse by the next
        // SetupTrackData.
        for (int i = 0; i < trackData.Length; i++)
        {
            if (trackData[i] != null)
            {
                trackData[i].DeleteTrackInfoAll();
            }
        }
    }
    #endregion

    #region Track-Update
    /// <summary>
    /// Trackの情報を更新
    /// </summary>
    private void UpdateTrack()
    {
        if (trackData == null)
        {
            return;
        }

        // 一定間隔で、分岐してるtrackのつなぎを変える
        for( int i = 0; i < trackData.Length; i++ )
        {
            if( trackData[i] == null )
            {
                continue;
            }
            if( trackData[i].TrackCount <= 1 )
            {
                continue;
            }

            // 時間チェック
            if( trackChangeTime[i] > 0.0f )
            {
                trackChangeTime[i] -= Engine.GameDeltaTime;
                continue;
            }

            bool isOnTrain = false;
            for( int j = 0; j < trackData[i].TrackCount; j++ )
            {
                int tag = trackData[i].GetConnectCount( j );
                // Only junction cells, with more than two connections, can be rewired.
                if( tag <= 2 )
                {
                    continue;
                }

                int row = trackData[i].GetRow( j );
                int col = trackData[i].GetCol( j );

                // A junction under a train is left alone and sets isOnTrain, which keeps the timer
                // from resetting, so the track is tried again on the next frame.
                if( IsOnTrain( row, col ) == true )
                {
                    isOnTrain = true;
                    continue;
                }

                // つなぎかえ実行
                int random = Random.Range( 0, kMaxTrainListNum );
                if( random <= 2 )
                {
                    continue;
                }
                ChangeTrackConnect(i, j);
            }

            if( isOnTrain == false )
            {
                // Random.Range(0, 4) gives 0 to 3, so the next attempt comes 3 to 6 seconds later.
                trackChangeTime[i] = 3.0f + Random.Range(0, 4);
            }
        }
    }

    /// <summary>
    /// 指定のrow,colに列車がいるかを判定
    /// </summary>
    /// <param name="row"></param>
    /// <param name="col"></param>
    /// <returns></returns>
    private bool IsOnTrain(int row, int col)
    {
        // Checks every segment of every train; a segment counts only when GetCurrentMasuData
        // reports success and its cell equals the given row and column.
        for( int i = 0; i < kMaxTrainListNum; i++ )
        {
            if( trainList[i].train == null )
            {
                continue;
            }
            int connectNum = trainList[i].train.GetConnectCount();
            for( int j = 0; j < connectNum; j++ )
            {
                int currentRow = -1;
                int currentCol = -1;
                if( trainList[i].train.GetCurrentMasuData( j, out currentRow, out currentCol ) && currentRow == row && currentCol == col )
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// track同士のつなぎを変更
    /// </summary>
    /// <param name="listIndex"></param>
    /// <param name="trackIndex"></param>
    private void ChangeTrackConnect(int listIndex, int trackIndex)
    {
        // Shuffles the junction's connection indices 0 to tag - 1 with random swaps, then passes
        // the first two to ChangePrecedenceConnectInfo as the preferred pair. For example, with
        // tag 3 the order starts as 0, 1, 2; after the swaps it might read 2, 0, 1, so connections
        // 2 and 0 are passed on.
        int tag = trackData[listIndex].GetConnectCount( trackIndex );
        int[] target = new int[4];
        for (int i = 0; i < tag; i++)
        {
            target[i] = i;
        }

        // target.Length is 4, so 4 to 6 random swaps are made; a swap of an index with itself
        // leaves the order unchanged.
        int changeNum = target.Length + Random.Range(0, 3);
        for (int i = 0; i < changeNum; i++)
        {
            int index1 = Random.Range(0, tag);
            int index2 = Random.Range(0, tag);
            int num = target[index2];
            target[index2] = target[index1];
            target[index1] = num;
        }

        var connect1 = trackData[ listIndex ].GetConnectInfo( trackIndex, target[0] );
        var connect2 = trackData[listIndex].GetConnectInfo(trackIndex, target[1]);

        trackData[listIndex].ChangePrecedenceConnectInfo( trackIndex, connect1, connect2 );
    }
    #endregion

    #region Road
    /// <summary>
    /// 道データを作成
    /// </summary>
    private void SetupRoad()
    {
        // Builds roadData from normal road cells not under buildings, and fills blankSpaceList
        // with cells that have no building, road or rail. Roads are grouped with the same
        // orthogonal renaming as CreateTrackGroup, without the station rule.
        if( townData == null )
        {
            return;
        }

        blankSpaceList.Clear();

        int hNum = townData.GridHeightNum;
        int wNum = townData.GridWidthNum;
        
        // 道
        int masuCount = 0;
        var masuInfo = new TrackData.SMasuInfo[180];

        // グループID
        var groupId = new int[180];

        for( int i = 0; i < hNum; i++ )
        {
            for( int j = 0; j < wNum; j++ )
            {
                var fileId = townData.GetGridFileID( j, i );
                bool isOnBuilding = townData.IsOnBuilding( j, i );

                if( isOnBuilding == false && townData.IsNormalRoad( fileId ) == true )
                {
                    masuInfo[ masuCount ].row = i;
                    masuInfo[ masuCount ].col = j;
                    masuCount++;
                }
                else if( isOnBuilding == false && townData.IsRail( fileId ) == false )
                {
                    // 道ないか、線路でもない
                    var space = new TrackData.SMasuInfo();
                    space.row = i;
                    space.col = j;
                    blankSpaceList.Add( space );
                }
            }
        }

        // マップ外れっこ
        for (int i = 0; i < wNum; i++)
        {
            var space = new TrackData.SMasuInfo();
            space.row = hNum;
            space.col = i;
            blankSpaceList.Add(space);
        }

        for( int i = 0; i < masuCount; i++ )
        {
            int row = masuInfo[ i ].row;
            int col = masuInfo[ i ].col;

            int top = row + 1;
            int right = col + 1;

            if (groupId[i] == 0)
            {
                groupId[i] = i + 1;
            }

            for( int y = row - 1; y <= top; y++ )
            {
                if( y < 0 || y >= hNum )
                {
                    continue;
                }

                for( int x = col - 1; x <= right; x++ )
                {
                    if( x < 0 || x >= wNum || ( y != row && x != col ) )
                    {
                        continue;
                    }

                    // 同じは飛ばす
                    if( y == row && x == col )
                    {
                        continue;
                    }

                    for( int j = 0; j < masuCount; j++ )
                    {
                        if( i == j )
                        {
                            continue;
                        }

                        if( y == masuInfo[ j ].row && x == masuInfo[ j ].col )
                        {
                            // Same merge as CreateTrackGroup: both cells take the smaller id, and
                            // every other cell with the replaced id is renamed.
                            int groupNum = j;
                            int groupId1 = groupId[ j ];

                            // 値の若いほうに配置id,シーケンスidをそろえる
                            if( groupId[ j ] == 0 || groupId[ j ] > groupId[ i ] )
                            {
                                groupId[ j ] = groupId[ i ];
                            }
                            else
                            {
                                groupNum = i;
                                groupId1 = groupId[ i ];
                                groupId[ i ] = groupId[ j ];
                            }

                            // 置き換えた配置id, seqIdを同じのもグループ化
                            for( int k = 0; k < masuCount; k++ )
                            {
                                if( groupId[ k ] != 0 && groupId1 == groupId[ k ] )
                                {
                                    groupId[ k ] = groupId[ groupNum ];
                                }
                            }

                            break;
                        }
                    }
                } 
            }
        }

        // Road group id minus one indexes roadData, as with tracks.
        for( int i = 0; i < masuCount; i++ )
        {
            if( groupId[ i ] <= 0 )
            {
                continue;
            }

            int index = groupId[ i ] - 1;
            if( roadData[ index ] == null )
            {
                roadData[ index ] = new RoadData();
            }

            roadData[ index ].AddRoadInfo( masuInfo[ i ].row, masuInfo[ i ].col, ref townData );
        }
    }

    /// <summary>
    /// 道データを削除
    /// </summary>
    private void DeleteAllRoad()
    {
        // Clears free cells and road cell information; the RoadData objects themselves stay for
        // reuse.
        blankSpaceList.Clear();

        for( int i = 0; i < roadData.Length; i++ )
        {
            if( roadData[ i ] != null )
            {
                roadData[ i ].DeleteRoadInfoAll();
            }
        }
    }
    #endregion

    #region Crossover
    private void CreateCrossover()
    {
        // Created at most once, as a child object of this manager.
        if( crossover != null )
        {
            return;
        }
        var crossoverObject = new GameObject( "crossover" );
        crossoverObject.transform.parent = this.transform;
        crossover = crossoverObject.AddComponent<TownCrossover>();
    }

    private void UpdateCrossover()
    {
        if( crossover == null )
        {
            return;
        }

        // For each segment of each train, the first crossover cell that equals the segment's
        // target or current cell gets OnCrossover; crossover entries with a negative row are
        // skipped.
        int max = crossover.GetCount();
        for( int i = 0; i < kMaxTrainListNum; i++ )
        {
            var train = GetTrain( i );
            if( train == null )
            {
                continue;
            }

            int connectCount = train.GetConnectCount();
            for( int j = 0; j < connectCount; j++ )
            {
                int targetRow = -1;
                int targetCol = -1;

                int currentRow = -1;
                int currentCol = -1;

                int nextRow = -1;
                int nextCol = -1;
                
                train.GetTargetMasuData( j, out targetRow, out targetCol );
                train.GetCurrentMasuData( j, out currentRow, out currentCol );

                for( int k = 0; k < max; k++ )
                {
                    var data = crossover.GetMasuInfo( k );
                    if( data.row < 0 )
                    {
                        continue;
                    }

                    if( data.row == targetRow && data.col == targetCol || data.row == currentRow && data.col == currentCol || data.row == nextRow && data.col == nextCol )
                    {
                        crossover.OnCrossover( k );
                        break;
                    }
                }
            }
        }
    }
    #endregion

    #region CreateActor
    private List< Machikoro.TownPeopleViewModel > GetNpcList( SceneType sceneType )
    {
        // TopScene returns the shared town people list itself, which is why SetupNpcs copies it
        // before shuffling. Other scenes need a team: without one, null is returned and no NPC is
        // created.
        if( sceneType == SceneType.TopScene )
        {
            return Machikoro.MachikoroClient.ViewModel.TownPeople;
        }
        else if( Machikoro.MachikoroClient.ViewModel.MyTeam == null )
        {
            return null;
        }

        Machikoro.MachikoroClient.ViewModel.UpdateTeamTownPeople();
        return Machikoro.MachikoroClient.ViewModel.TeamTownPeople;
    }

    /// <summary>
    /// Npc作成
    /// </summary>
    /// <returns></returns>
    private void SetupNpcs( SceneType sceneType )
    {
        if( townData == null || roadData == null )
        {
            return;
        }
        
        var townControllerList = GetNpcList( sceneType );

        if( townControllerList == null || townControllerList.Count <= 0 )
        {
            return;
        }

        // Copied so the shuffle below does not reorder the view-model's own list.
        var townPeopleList = new List<Machikoro.TownPeopleViewModel>( townControllerList );

        // 生成候補道路リスト作成
        canCreateNpcRoadList.Clear();
        // Every road slot exists after Awake; roads whose registry maximum is zero or less take no
        // NPCs.
        for (int i = 0; i < roadData.Length; i++)
        {
            if (roadData[i].GetRegistryNpcMaxNum() <= 0)
            {
                continue;
            }

            var candidate = new CanCreateRoadData();
            candidate.roadId = i;
            candidate.npcCount = roadData[i].GetRegistryNpcMaxNum();
            
            canCreateNpcRoadList.Add(candidate);
        }

        // npcCountの小さい順に並び替え
        for (int i = 0; i < canCreateNpcRoadList.Count; i++)
        {
            for (int j = i+1; j < canCreateNpcRoadList.Count; j++)
            {
                // Swapping on >= sorts the roads ascending by maximum, so the road with the
                // largest maximum ends up last.
                if (canCreateNpcRoadList[i].npcCount >= canCreateNpcRoadList[j].npcCount)
                {
                    var temp = canCreateNpcRoadList[i];
                    canCreateNpcRoadList[i] = canCreateNpcRoadList[j];
                    canCreateNpcRoadList[j] = temp;
                }
            }
        }

        // 作成数設定
        int totalNum = 0;
        // Each road except the last gets a random count from its own index up to, but not
        // including, its maximum. The last road takes the larger of the people still left and a
        // random draw, capped at its maximum. For maxima 2, 5, 8 and 10 people, draws of 1 and 3
        // give 4, and the last road gets max(6, a draw from 2 to 7) capped at 8, for example 6, so
        // the total is 10.
        for (int i = 0; i < canCreateNpcRoadList.Count-1; i++)
        {
            canCreateNpcRoadList[i].npcCount = Random.Range(i, canCreateNpcRoadList[i].npcCount);
            totalNum += canCreateNpcRoadList[i].npcCount;
        }
        int lastIndex = canCreateNpcRoadList.Count - 1;
        if (lastIndex >= 0)
        {
            int newNum = townPeopleList.Count - totalNum;
            int random = Random.Range(lastIndex, canCreateNpcRoadList[lastIndex].npcCount);
            int temp = newNum > random ? newNum : random;
            canCreateNpcRoadList[lastIndex].npcCount = temp > canCreateNpcRoadList[lastIndex].npcCount ? canCreateNpcRoadList[lastIndex].npcCount : temp;
            totalNum += canCreateNpcRoadList[lastIndex].npcCount;
        }
        // The total is never below the number of people, so each scaled share below is at most the
        // count chosen above.
        if (totalNum < townPeopleList.Count)
        {
            totalNum = townPeopleList.Count;
        }

        // 調整
        for (int i = 0; i < canCreateNpcRoadList.Count; i++)
        {
            // Each road's count is scaled to its share of the people and rounded half up; for
            // counts 1, 3, 16 with total 20 and 10 people, the shares 0.5, 1.5 and 8 become 1, 2
            // and 8.
            float ratio = (float)canCreateNpcRoadList[i].npcCount / (float)totalNum;
            float temp = townPeopleList.Count * ratio;
            int temp2 = (int)temp;
            if( (temp - temp2) >= 0.5f )
            {
                temp2++;
            }
            canCreateNpcRoadList[i].npcCount = temp2;
        }

        if( townPeopleList != null )
        {
            // Shuffles with 3 plus up to count - 1 random swaps, so people are spread over the
            // roads in random order.
            int random = 3 + Random.Range(0, townPeopleList.Count);
            for( int i = 0; i < random; i++ )
            {
                int rnd1 = Random.Range(0, townPeopleList.Count);
                int rnd2 = Random.Range(0, townPeopleList.Count);
                var item = townPeopleList[rnd1];
                townPeopleList[rnd1] = townPeopleList[rnd2];
                townPeopleList[rnd2] = item;
            }

            var homeScene = Engine.SceneBase as HomeScene;

            int peopleIndex = 0;
            // Roads are filled from the last, largest one downward; people left after every count
            // is used go to blank-space placement below. peopleIndex advances even when AddNpc
            // rejects a person.
            for (int i = canCreateNpcRoadList.Count - 1; i >= 0; i--)
            {
                if (peopleIndex >= townPeopleList.Count)
                {
                    break;
                }
                for (int j = 0; j < canCreateNpcRoadList[i].npcCount; j++)
                {
                    AddNpc(townPeopleList[peopleIndex].PlayerId, townPeopleList[peopleIndex].PlayerName, townPeopleList[peopleIndex].Comment, townPeopleList[peopleIndex].AvatarId, canCreateNpcRoadList[i].roadId, homeScene);
                    peopleIndex++;
                    if (peopleIndex >= townPeopleList.Count)
                    {
                        break;
                    }
                }
            }

            if( blankSpaceList.Count > 0 )
            {
                // Shuffled so leftover NPCs land on random free cells.
                random = blankSpaceList.Count + Random.Range(0, kMaxTrainListNum);
                for( int i = 0; i < random; i++ )
                {
                    int rnd1 = Random.Range(0, blankSpaceList.Count);
                    int rnd2 = Random.Range(0, blankSpaceList.Count);
                    var item = blankSpaceList[rnd1];
                    blankSpaceList[rnd1] = blankSpaceList[rnd2];
                    blankSpaceList[rnd2] = item;
                }                
            }

            // Each leftover person gets the next blank-space index; AddNpc rejects an index past
            // the end of blankSpaceList.
            int remain = townPeopleList.Count - peopleIndex;
            int spaceIndex = 0;
            for (int i = 0; i < remain; i++)
            {
                AddNpc(townPeopleList[peopleIndex].PlayerId, townPeopleList[peopleIndex].PlayerName, townPeopleList[peopleIndex].Comment, townPeopleList[peopleIndex].AvatarId, -1, homeScene, spaceIndex);
                peopleIndex++;
                spaceIndex++;
            }
        }
    }

    /// <summary>
    /// Npc作成
    /// </summary>
    /// <returns></returns>
    private bool AddNpc( ulong playerId, string playerName, string comment, int avatarId, int roadId, HomeScene homeScene = null, int spaceIndex = -1 )
    {
        // Rejects a missing prefab, a zero player id and a non-positive avatar id; otherwise the
        // lowest free slot is used.
        if (npcPrefab == null)
        {
            return false;
        }
        if (playerId <= 0 )
        {
            return false;
        }
        if( avatarId <= 0 )
        {
            return false;
        }

        // 作成リストを見つける
        int listIndex = -1;
        for (int i = 0; i < npcList.Length; i++)
        {
            if (npcList[i].npc == null)
            {
                listIndex = i;
                break;
            }
        }
        if (listIndex < 0)
        {
            return false;
        }

        // GameObject作成
        string nameText = "npc" + listIndex;
        var obj = new GameObject(nameText);
        obj.transform.parent = this.transform;
        // The prefab is instantiated under a holder named after the slot, and the controller is
        // then looked up among the holder's children.
        InstantiatePrefab(npcPrefab, obj, true);

        npcList[listIndex].parent = obj;
        npcList[listIndex].npc = obj.GetComponentInChildren<TownNpcController>();

        // A negative roadId means placement on the blank cell chosen by spaceIndex; otherwise the
        // NPC is set up on the road group roadId.
        if (roadId < 0 )
        {
            // The slot's object already exists here; it is removed and the slot freed before
            // returning false.
            if( spaceIndex < 0 || blankSpaceList.Count <= spaceIndex )
            {
                GameObject.DestroyObject(obj);
                npcList[listIndex].parent = null;
                npcList[listIndex].npc = null;
                return false;
            }

            // GetGridPos takes the column first, then the row.
            var pos = townData.GetGridPos(blankSpaceList[spaceIndex].col, blankSpaceList[spaceIndex].row);
            // 空いてるところにNPCを作成
            npcList[listIndex].npc.Setup(playerId, playerName, comment, avatarId, pos, this, homeScene );
        }
        else
        {
            // Npcがくっついてる建物全部
            npcList[listIndex].npc.Setup(playerId, playerName, comment, avatarId, roadData[roadId], this, homeScene );
        }

        npcNum++;
        return true;
    }
    
    /// <summary>
    /// Npc削除
    /// </summary>
    /// <param name="playerId"></param>
    private void DeleteNpc( ulong playerId )
    {
        // Removes only the first NPC with this player id; npcNum is lowered once after the search.
        for( int i = 0; i < npcList.Length; i++ )
        {
            if (npcList[i].npc == null)
            {
                continue;
            }
            if (npcList[i].npc.GetPlayerId() == playerId)
            {
                // npc削除
                GameObject.DestroyObject(npcList[i].parent);
                npcList[i].parent = null;
                npcList[i].npc = null;
                break;
            }
        }

        npcNum--;
    }

    /// <summary>
    /// Npcを全部削除
    /// </summary>
    private void DeleteAllNpc()
    {
        // Destroys every holder object and resets the count to 0.
        for (int i = 0; i < npcList.Length; i++)
        {
            if (npcList[i].npc == null)
            {
                continue;
            }

            // プレイヤ削除
            GameObject.DestroyObject(npcList[i].parent);
            npcList[i].parent = null;
            npcList[i].npc = null;
        }

        npcNum = 0;
    }

    private bool IsTargetTownOutside(int buildinTypeId)
    {
        // True only when the type exists in the database and its Id is -1; CreateCarFromRoadData
        // skips any car whose home or office list is such a type.
        var typeData = ResourceManager.TownNpcDatabase.GetBuildingTypeData(buildinTypeId);
        if (typeData != null && typeData.Id == -1)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Car作成
    /// </summary>
    /// <returns></returns>
    private void SetupCars()
    {
        if( townData == null || roadData == null )
        {
            return;
        }

        // 道にくっついている建物からNpc/Carを見つけて作成
        for( int i = 0; i < roadData.Length; i++ )
        {
            if( roadData[i] == null )
            {
                continue;
            }

            CreateCarFromRoadData( roadData[i], i );
        }
    }

    /// <summary>
    /// 引数の情報からCarを作成する
    /// </summary>
    /// <param name="roadData"></param>
    /// <param name="roadId"></param>
    private void CreateCarFromRoadData( RoadData roadData, int roadId )
    {
        // Roads with no cells are skipped.
        if( roadData.RoadCount <= 0 )
        {
            return;
        }

        // 道にくっついている建物リスト
        var buildingIdList = roadData.GetCanAccessBuildingList();

        var searchList = new List<int>();
        for( int i = 0; i < buildingIdList.Count; i++ )
        {
            searchList.Add( buildingIdList[ i ] );
        }

        CanCreateNpcList.Clear();

        // 建物を全部調べる
        for( int i = 0; i < searchList.Count; i++ )
        {
            var cardData = townData.GetCardData(searchList[i]);
            if( cardData == null )
            {
                continue;
            }

            // town情報
            Machikoro.TownBuildingData townBuildingData = cardData.Town.BuildingData;
            // Buildings without car ids offer no cars; each id in the list adds one candidate, so
            // a repeated id adds another car.
            if( townBuildingData.CarIds == null )
            {
                continue;
            }

            for( int j = 0; j < townBuildingData.CarIds.Length; j++ )
            {
                var sData = new SCanCreateNpcData();
                sData.buildingId = searchList[ i ];
                sData.npcDataId = townBuildingData.CarIds[ j ];
                sData.groupId = 0;
                CanCreateNpcList.Add(sData);
            }
        }

        // 入れ物作成
        for( int i = 0; i < CanCreateNpcList.Count; i++ )
        {
            // Carデータを取得
            var npcData = ResourceManager.TownNpcDatabase.GetCarData( CanCreateNpcList[ i ].npcDataId );
            if( npcData == null )
            {
                continue;
            }

            int groupId = CanCreateNpcList[ i ].groupId;

            var npcHomeCardData = npcData.CandidateHomeListId;
            var npcOfficeCardData = npcData.CandidateWorkListId;

            // A car without a home list id is skipped.
            if (npcHomeCardData == 0)
            {
                continue;
            }

            int homeBuildingId = -1;
            int officeBuildingId = -1;

            // 飛ばす判定
            if (IsTargetTownOutside( npcHomeCardData ) == true)
            {
                continue;
            }

            // リストに沿って自宅を選ぶ
            homeBuildingId = SelectBuildingIdForCreateCar(npcHomeCardData, roadData, CanCreateNpcList[i].groupId, CanCreateNpcList[i].buildingId);
            if (homeBuildingId < 0)
            {
                continue;
            }
            
            // 飛ばす判定
            if (IsTargetTownOutside( npcOfficeCardData ) == true)
            {
                continue;
            }

            // An office list id of 0 or less leaves officeBuildingId at -1; an office list equal
            // to the home list reuses the home building without a second search.
            if (npcOfficeCardData > 0)
            {
                if( npcHomeCardData == npcOfficeCardData )
                {
                    officeBuildingId = homeBuildingId;                    
                }
                else
                {
                    officeBuildingId = SelectBuildingIdForCreateCar(npcOfficeCardData, roadData, CanCreateNpcList[i].groupId, CanCreateNpcList[i].buildingId);
                }
                if( officeBuildingId < 0 )
                {
                    continue;
                }
            }
            

            // 判定終わり            
            // Car作成
            AddCar(npcData.Id, homeBuildingId, officeBuildingId, roadId);
        }
    }

    /// <summary>
    /// Car追加
    /// </summary>
    /// <returns></returns>
    private bool AddCar( int carFileId, int HomeBuildingId, int officeBuildingId, int roadId )
    {
        if (carPrefab == null)
        {
            return false;
        }

        // 作成リストを見つける
        int listIndex = -1;
        // Takes the lowest free slot; when every slot is used, the car is not created.
        for (int i = 0; i < carList.Length; i++)
        {
            if (carList[i].car == null)
            {
                listIndex = i;
                break;
            }
        }
        if (listIndex < 0)
        {
            return false;
        }

        // GameObject作成
        string nameText = "car_" + listIndex;
        var obj = new GameObject(nameText);
        obj.transform.parent = this.transform;
        InstantiatePrefab(carPrefab, obj, true);

        carList[listIndex].parent = obj;
        carList[listIndex].car = obj.GetComponentInChildren<TownCarController>();
        // The road element is passed by ref into Setup, with -1 as the second argument.
        carList[listIndex].car.Setup( carFileId, -1, HomeBuildingId, officeBuildingId, ref roadData[ roadId ], this );

        carNum++;
        return true;
    }

    /// <summary>
    /// Car削除
    /// </summary>
    /// <param name="index"></param>
    private void DeleteCar( int index )
    {
        // Empty slots are ignored, so DeleteAllCar can call this for every index and carNum drops
        // only for real removals.
        if( carList[ index ].car == null )
        {
            return;
        }

        GameObject.DestroyObject( carList[ index ].parent );
        carList[ index ].parent = null;
        carList[ index ].car = null;

        carNum--;
    }

    /// <summary>
    /// Carを全部削除
    /// </summary>
    private void DeleteAllCar()
    {
        for (int i = 0; i < carList.Length; i++)
        {
            DeleteCar( i );
        }
        carNum = 0;
    }
    #endregion

    #region Train
    /// <summary>
    /// 乗車通過のデータを作成
    /// </summary>
    private void SetupTrains()
    {
        // Every train is set up with a connection count of 3.
        int connectCount = 3;
        for (int i = 0; i < trackData.Length; i++)
        {
            if (trackData[i] == null)
            {
                continue;
            }
            // Only tracks with more than two cells get a train, and each such track gets at most
            // one.
            if( trackData[i].TrackCount <= 2 )
            {
                continue;
            }

            bool isSet = false;

            for (int j = 0; j < trackData[i].TrackCount; j++)
            {
                // The train starts at the first cell with exactly one connection; if there is none
                // and the track has more than three cells, it starts at cell 0 instead.
                if (trackData[i].GetConnectCount(j) == 1)
                {
                    int row = trackData[i].GetRow(j);
                    int col = trackData[i].GetCol(j);

                    var id = GetTrainFileId( i );

                    AddTrain(id, row, col, i, connectCount);
                    isSet = true;
                    break;
                }
            }

            if (isSet == false && trackData[i].TrackCount > 3 )
            {
                int row = trackData[i].GetRow(0);
                int col = trackData[i].GetCol(0);

                var id = GetTrainFileId( i );
                AddTrain(id, row, col, i, connectCount);
            }
        }
    }

    /// <summary>
    /// Train追加
    /// </summary>
    /// <returns></returns>
    private bool AddTrain( int fileID, int row, int col, int trackId, int connectionCount )
    {
        // GetTrainFileId gives -1 for tracks without a station, so those tracks get no train.
        if (fileID < 0)
        {
            return false;
        }

        // 作成リストを見つける
        int listIndex = -1;
        for (int i = 0; i < trainList.Length; i++)
        {
            if (trainList[i].train == null)
            {
                listIndex = i;
                break;
            }
        }
        if (listIndex < 0)
        {
            return false;
        }

        // GameObject作成
        GameObject trainPrefab = Engine.SceneBase.GetScenePrefab("TownTrain");
        string nameText = "train_" + listIndex;
        var obj = new GameObject(nameText);
        obj.transform.parent = this.transform;
        InstantiatePrefab( trainPrefab, obj, true );

        trainList[listIndex].parent = obj;
        trainList[listIndex].train = obj.GetComponentInChildren<TownTrain>();
        // The track element is passed by ref into Setup, tying the train to that trackData slot.
        trainList[listIndex].train.Setup( fileID, row, col, connectionCount, ref trackData[ trackId ], this );

        trainNum++;
        return true;
    }

    /// <summary>
    /// Train削除
    /// </summary>
    /// <param name="index"></param>
    private void DeleteTrain(int index)
    {
        // Empty slots are ignored, so DeleteAllTrain can call this for every index and trainNum
        // drops only for real removals.
        if( trainList[index].train == null )
        {
            return;
        }

        GameObject.DestroyObject( trainList[index].parent );
        trainList[index].parent = null;
        trainList[index].train = null;

        trainNum--;
    }

    /// <summary>
    /// Trainを全部削除
    /// </summary>
    private void DeleteAllTrain()
    {
        for( int i = 0; i < trainList.Length; i++ )
        {
            DeleteTrain( i );
        }
        trainNum = 0;
    }

    /// <summary>
    /// 乗車できる駅
    /// </summary>
    /// <param name="trackId"></param>
    /// <returns></returns>
    private int GetTrainFileId( int trackId )
    {
        int length = ResourceManager.TrainDatabase.TrainCount;

        int id = 0;

        // Finds the track's station through GetMostGorgeousStationId and picks a random id from
        // its card's TrainIds. A track without a station returns -1, and a missing townData
        // returns 0.
        var stationId = trackData[ trackId ].GetMostGorgeousStationId();

        if( stationId >= 0 )
        {
            if( townData == null )
            {
                return 0;
            }

            var cardData = townData.GetCardData( stationId );
            // town情報
            var townBuildingData = cardData.Town.BuildingData;
            int randomNum = Random.Range(0, townBuildingData.TrainIds.Length);
            id = townBuildingData.TrainIds[ randomNum ];
        }
        else
        {
            id = -1;
        }

        return id;
    }
    #endregion
}
