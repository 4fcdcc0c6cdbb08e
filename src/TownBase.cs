/*
 * Runs one town in Unity: a grid of tile meshes whose UVs pick cells from a shared tile texture,
 * buildings placed from card data, road and rail tiles that shape themselves from their
 * neighbours, and touch input on buildings and NPCs. ResetTownCoroutine is the main rebuild path.
 * It loads base data for the map type, swaps background and tile material only when the map type
 * changes, creates the grid, applies saved tile data, rebuilds buildings, then recomputes every
 * cell with UpdateGridData. The grids array, buildingList (positions in it serve as building ids)
 * and the isGetupAllBuiding flag are shared by tile drawing, hit tests and input. Update runs the
 * input state machine, then refreshes the clock UI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Machikoro;
using UI;

public class TownBase : EngineBehaviour
{
  //奥行き幅の最大
  public const int GridWidthNumMax = 15;
  /// <summary>
  /// Upper bounds of the grid: grids and gridLineParents are allocated at these sizes, and
  /// CreateTownBase refuses anything larger.
  /// </summary>
  public const int GridHeightNumMax = 12;

  /// <summary>
  /// Scale factor applied to both cell dimensions below.
  /// </summary>
  public const float GridMod  = 1f;  //マス倍率
  /// <summary>
  /// World units per cell along x; with GridMod 1 a 15-column grid spans 37.5 units.
  /// </summary>
  public const float GridWidth = 2.5f * GridMod;

	/// <summary>
	/// World units per cell along z; grid rows advance toward negative z.
	/// </summary>
	public const float GridLength = 2.5f * GridMod;

  /// <summary>
  /// Height at which buildings are placed, just above the tile plane at y = 0;
  /// GridPosToBuidlingCenterPos and SetBuildingPos both force it.
  /// </summary>
  public const float BuildingY = 0.01f;

	/// <summary>
	/// NPC manager; whether it is enabled gates actor setup in resets and whether InputNormal
	/// reacts at all outside team towns.
	/// </summary>
	public TownNpcActorManager ActorManager;

	public UnityEngine.GameObject EffectRoot = null;
  public UnityEngine.GameObject StandUpEffectPrefab;
  /// <summary>
  /// Particle system from the stand-up prefab, stopped in Awake and played only by GetUpAllBuiding.
  /// </summary>
  private UnityEngine.ParticleSystem standUpEffect = null;

  public UnityEngine.GameObject NightStartEffPrefab = null;
  /// <summary>
  /// Instance handed to the town light in Awake and detached again in OnDestroy.
  /// </summary>
  private UnityEngine.GameObject nightStartEff = null;

  /// <summary>
  /// Per-slot weather settings from the inspector; Particle is filled at runtime in Awake and kept
  /// out of serialization.
  /// </summary>
  [System.Serializable]
  public class SEnviromentEffect
  {
    public UnityEngine.GameObject ParticlePrefab = null;
    public bool IsEnable = false;
    [System.NonSerialized]
    public UnityEngine.ParticleSystem Particle = null;
  }
  /// <summary>
  /// Values index enviromentEffectList directly; Num is the slot count, not a real effect, and
  /// passing it to the accessors below would go out of range.
  /// </summary>
  public enum EEnvironment
  {
    Rain = 0,
    Snow,
    WindFluff,
    WindLeaf,
    Num,
  }
  /// <summary>
  /// One slot per EEnvironment value, looked up by (int)EEnvironment everywhere.
  /// </summary>
  public SEnviromentEffect[] enviromentEffectList = new SEnviromentEffect[(int)(EEnvironment.Num)];

  /// <summary>
  /// Background instances owned by this town; destroyed and rebuilt together when the map type
  /// changes.
  /// </summary>
  private List<GameObject> bgObjList = new List<GameObject>();
	//タイムマネージャ
  public TownTimeManager TimeManager{
    // Read from the engine's environment controller on each access, not cached here.
    get{
		  return Engine.EnvController.TownTimeManager;
    }
  }
	/// <summary>
	/// Set by ResetTownCoroutine; CreateTownBase does nothing while it is null.
	/// </summary>
	private Machikoro.TownBaseData townBaseData = null;
  /// <summary>
  /// Starts at -1, so the first reset sees a different map type and builds the background and tile
  /// material.
  /// </summary>
  private int mapType = -1;
  public int MapType { get { return mapType; } }
  private TownSkyControl bgSkyControl = null;

	/// <summary>
	/// Material taken from the tile prefab by ChangeTileTexture and assigned to every cell
	/// renderer; stays null until that has run.
	/// </summary>
	Material tilesMaterial = null;
	Texture tilesTexture = null;

  public float CurrentTime{get{return TimeManager.CurrentTime;}}
  public void SetCurrentTime(float time){ TimeManager.SetCurrentTime(time); }

	/// <summary>
	/// Inset in texture pixels applied to each edge of a tile's UV rectangle; GetTileUvs divides it
	/// by 128.
	/// </summary>
	public float ReduceTileUvPx = 0f;
  private float lastReduceTileUvPx = 0f;

  /// <summary>
  /// One parent object per grid row, so destroying a row parent also removes all of that row's
  /// cells.
  /// </summary>
  private GameObject[] gridLineParents = new GameObject[GridHeightNumMax];
  /// <summary>
  /// Cached result of SetVisibleAllBuiding so repeated calls with the same value do nothing.
  /// </summary>
  private bool isAllVisible = false;

  /// <summary>
  /// True between GetUpAllBuiding and DownAllBuiding; while set, cells under buildings draw as
  /// blank ground and refuse road connections to those buildings.
  /// </summary>
  private bool isGetupAllBuiding;

  /// <summary>
  /// State of one cell. roadType is what was placed, gridType and rotation are the derived
  /// connection shape, and the mesh references are used to rewrite UVs and materials.
  /// </summary>
  public struct Grid
  {
    public ERoadType roadType;
    /// <summary>
    /// The road type the cell had before its last change; IsConnectRail8Road reads it to decide
    /// crossings.
    /// </summary>
    public ERoadType beforeRoadType;
    public GameObject GameObject;
    public TownCreation.EConnectType gridType;
    public TownCreation.ERotation rotation;
    public MeshFilter tileMeshFilter;
    public MeshRenderer tileMeshRenderer;
    /// <summary>
    /// Marks a cell drawn as a road/rail crossing; it feeds back into IsConnectRail8Road on the
    /// next recompute.
    /// </summary>
    public bool isRoad8Rail;
  }
  /// <summary>
  /// Indexed [x, y] and allocated at the maximum size; only the first gridWidthNum by gridHeightNum
  /// cells are live.
  /// </summary>
  private Grid[,] grids = new Grid[GridWidthNumMax, GridHeightNumMax];
  /// <summary>
  /// Four-entry UV scratch buffer reused for every cell; GetTileUvs fills it before each assignment
  /// to a mesh.
  /// </summary>
  private Vector2[] tempTileUvList = new Vector2[4];

  /// <summary>
  /// Zero until CreateTownBase accepts a size, so the grid loops do nothing before the first build.
  /// </summary>
  private int gridWidthNum = 0;
  private int gridHeightNum = 0;

  /// <summary>
  /// Building hit by the latest tap; cleared whenever input resets or leaves the coins state.
  /// </summary>
  public TownBuilding TouchedBuilding { get; private set; }
  public void ClearTouchedBuilding() { TouchedBuilding = null; }
  public bool IsOthersTown { get; private set; }
  public bool IsTeamTown { get; private set; }
  public bool IsCardDetail { get; private set; }
  /// <summary>
  /// Coins are shown only in the player's own town; ResetTownCoroutine derives this from
  /// IsOthersTown and IsTeamTown.
  /// </summary>
  private bool showTownCoins;

  /// <summary>
  /// Seconds the touch has stayed on the same building; at 0.5 the card detail opens in
  /// InputNormal.
  /// </summary>
  private float inputTime = 0.0f;

  //建物情報
  private List<TownBuilding> buildingList = new List<TownBuilding>();

  //グリッドの1辺のマス数
  // グリッドの横の長さのマス数
  public int GridWidthNum { get { return gridWidthNum; } }
  // グリッドの縦の長さのマス数
  public int GridHeightNum { get { return gridHeightNum; } }

  // 町全体の横の長さ
  public float IslandWidth { get { return GridWidthNum * GridWidth; } }
  // 町全体の縦の長さ
  public float IslandLength { get { return GridHeightNum * GridLength; } }

  //現在タッチしているか
  private int touchingBuildingID = -1;

  /// <summary>
  /// True while a touch is active in InputNormal and false once no input remains.
  /// </summary>
  public bool IsTownScrolle { get; private set; }
  public bool IsEnableInput { get; set; }

  /// <summary>
  /// Avatar id of the NPC hit by the current touch, -1 when none.
  /// </summary>
  public int HitAvatarId { get; private set; }
  public int HitNpcIndex { get; private set; }
  /// <summary>
  /// resetTouch false skips the un-highlight call. Awake uses this because HitNpcIndex starts at 0
  /// there, so the call just sets it to -1 without touching ActorManager.
  /// </summary>
  public void ResetHitAvatarId(bool resetTouch = true)
  {
    HitAvatarId = -1;
    if (HitNpcIndex >= 0)
    {
      if (resetTouch)
			  ActorManager.SetActorTouched(HitNpcIndex, false);
      HitNpcIndex = -1;
    }
  }

  /// <summary>
  /// Sets up actors and effect instances once, and starts with input enabled and buildings marked
  /// as not all visible.
  /// </summary>
  void Awake()
  {
    ResetHitAvatarId(false);
    showTownCoins = true;

 		// Enables the actors in the top-scene mode; later StartAllPeopleFreeMode calls are no-ops
 		// until BanAllPeople disables them.
 		StartAllPeopleFreeMode(TownNpcActorManager.SceneType.TopScene);
    isAllVisible = false;

    // The stand-up effect is created under EffectRoot and stopped at once, so it plays only when
    // the buildings get up.
    var efc = EngineBehaviour.InstantiatePrefab(StandUpEffectPrefab, EffectRoot, true);
    standUpEffect = efc.GetComponentInChildren<ParticleSystem>();
    standUpEffect.Stop();

    // Each weather slot gets its particle. A slot whose prefab yields no instance is forced to
    // IsEnable false, which keeps GetUpAllBuiding's Play loop off a null particle.
    for (int i = 0; i < enviromentEffectList.Length; i++)
    {
      var eff = EngineBehaviour.InstantiatePrefab(enviromentEffectList[i].ParticlePrefab, EffectRoot, true);
      if (eff != null)
      {
        enviromentEffectList[i].Particle = eff.GetComponentInChildren<ParticleSystem>();
        if (enviromentEffectList[i].IsEnable) enviromentEffectList[i].Particle.Play();
        else enviromentEffectList[i].Particle.Stop();
      }
      else enviromentEffectList[i].IsEnable = false;
    }

    // The night effect is optional; without a prefab the town light is never given one.
    if (NightStartEffPrefab != null)
    {
      nightStartEff = EngineBehaviour.InstantiatePrefab(NightStartEffPrefab, EffectRoot, true);
      Engine.EnvController.TownLight.SetNightStarEffect(nightStartEff);
    }

    IsEnableInput = true;

    // Registers the clock button so ButtonClicked can receive it, provided the home menu already
    // exists.
    UpdateRegisterButton();
    // Resolved lazily from Engine.SceneBase on the first InputNormal.
    homeScene = null;

    IsTownScrolle = false;
  }

  /// <summary>
  /// Detaches the night effect from the town light, but only if the engine singleton and its
  /// controllers still exist during teardown.
  /// </summary>
  void OnDestroy()
  {
    if (EngineSingleton<Engine>.IsInstanced && Engine.EnvController != null)
    {
      if (Engine.EnvController.TownLight != null)
        Engine.EnvController.TownLight.SetNightStarEffect(null);
    }
  }

  /// <summary>
  /// Registers the home menu's clock buttons with this behaviour; without a home menu or clock it
  /// does nothing.
  /// </summary>
  public void UpdateRegisterButton()
  {
    var homeMenuUi = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
    if (homeMenuUi != null && homeMenuUi.TownClockRoot != null)
    {
      RegisterButtons(homeMenuUi.TownClockRoot.gameObject);
    }
  }

  /// <summary>
  /// Input is handled before the clock display is refreshed, and the clock only updates while the
  /// time manager is enabled.
  /// </summary>
  void Update()
  {
    UpdateInput();

    var homeMenuUi = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
    if (TimeManager != null && homeMenuUi != null && homeMenuUi.TownClockRoot != null && TimeManager.IsEnable)
    {
      homeMenuUi.TownClockRoot.UpdateTime(TimeManager.CurrentHour, TimeManager.CurrentMinute, TimeManager.CurrentSecond);
    }
  }

  /// <summary>
  /// Reapplies every live cell's UVs; while buildings are up, cells under non-decoration buildings
  /// get the blank ground tile instead of their road tile.
  /// </summary>
  void UpdateTileUv()
  {
    for (int y = 0; y < gridHeightNum; ++y)
    {
      for (int x = 0; x < gridWidthNum; ++x)
      {
        MeshFilter mf = grids[x, y].tileMeshFilter;
        if (mf)
        {
          if (isGetupAllBuiding && IsOnBuilding(x, y))
          {
            SetFoundationGrid(x, y, true);
          }
          else
          {
            this.GetTileUvs(ref tempTileUvList, grids[x, y].roadType, grids[x, y].gridType, grids[x, y].rotation);
            mf.mesh.uv = tempTileUvList;
          }
        }
      }
    }
  }

  /// <summary>
  /// Drains the coroutine in a single call so the whole rebuild happens now; each yield just
  /// continues the loop. The result is true in every case.
  /// </summary>
  public bool ResetTown(TownCreation.TownData townData, TownNpcActorManager.SceneType sceneType)
  {
    var enumerator = ResetTownCoroutine(townData, sceneType);
    while (enumerator.MoveNext()) { /*nothing*/ }
    return true;
  }

	/// <summary>
	/// Rebuilds the town from townData, yielding between heavy steps so a caller running it as a
	/// coroutine spreads the work over frames.
	/// </summary>
	public IEnumerator ResetTownCoroutine(TownCreation.TownData townData, TownNpcActorManager.SceneType sceneType)
  {
    // Marking everything visible makes the later SetVisibleAllBuiding(true) call return at once.
    isAllVisible = true;

    // Actors are cleared before buildings and grid are torn down.
    if (ActorManager.IsEnable)
      BanAllPeople();

    TouchedBuilding = null;

    // An unknown map type falls back to the base data for map type 1.
    Machikoro.TownBaseData data = ResourceManager.TownBaseDatabase.GetTownBaseData(townData.MapType);
    if (data == null)
    {
      data = ResourceManager.TownBaseDatabase.GetTownBaseData(1);
    }
    townBaseData = data;

    // Background and tile material are rebuilt only when the map type differs from the last reset.
    if (townData.MapType != mapType)
    {
      for (int i = 0; i < bgObjList.Count; i++)
        GameObject.DestroyObject(bgObjList[i]);
      bgObjList.Clear();

      GameObject prefab = ResourceManager.GetTownBGPrefab(townBaseData.BgPrefab);
      // If the configured background prefab cannot be loaded, a fixed default background name is
      // used.
      if (prefab == null)
        prefab = ResourceManager.GetTownBGPrefab("town_bg_nature");

      GameObject bg = EngineBehaviour.InstantiatePrefab(prefab, gameObject, true);
      // The time manager drives this background's sky from now on.
      bgSkyControl = bg.GetComponentInChildren<TownSkyControl>();
      TimeManager.SetSkyControl(bgSkyControl);
      bgObjList.Add(bg);
      yield return null;
      if (townBaseData.EtcPrefabs != null)
      {
        for (int i = 0; i < townBaseData.EtcPrefabs.Length; ++i)
        {
          prefab = ResourceManager.GetTownBGPrefab(townBaseData.EtcPrefabs[i]);
          if (prefab != null)
            bgObjList.Add(EngineBehaviour.InstantiatePrefab(prefab, gameObject, true));
          yield return null;
        }
      }

      // ChangeTileTexture also reapplies the material to cells of the previous grid, just before
      // CreateTownBase replaces them.
      prefab = ResourceManager.GetTownBGPrefab(townBaseData.TilePrefab);
      ChangeTileTexture(prefab);
      yield return null;
    }

    // CreateTownBase returns without changes when width or height is outside 1 to its maximum,
    // leaving the old grid size in place.
    this.mapType = townData.MapType;
	  int height = townData.Height;
	  int width = townData.Width;

    //床の作成
    CreateTownBase(width, height);
    yield return null;

    // Copies saved tile data into each cell. isRoad8Rail is set here afterwards because
    // ChangeGridType does not touch it.
    for (int zIndex = 0; zIndex < height; zIndex++)
    {
      for (int xIndex = 0; xIndex < width; xIndex++)
      {
        TownCreation.STileData tdata = townData.GetTileData(xIndex, zIndex);
        this.ChangeGridType(xIndex, zIndex, tdata.RoadType, tdata.ConnectType, tdata.Rotation);
        grids[xIndex, zIndex].isRoad8Rail = (tdata.ConnectType == TownCreation.EConnectType.Rail8Road);
      }
    }
    yield return null;

    IsOthersTown = townData.IsOthersTown;
    IsTeamTown = townData.IsTeamTown;

    // Example: a team town gives IsTeamTown true, so showTownCoins becomes false and every
    // building hides its coins.
    showTownCoins = (IsTeamTown == false && IsOthersTown == false);
    IsCardDetail = false;

    // DeleteAllBuilding also disables the actors before destroying buildings.
    DeleteAllBuilding();

    // Buildings are added in list order, so each one's id is its position in townData.BuildingList
    // minus any entries skipped below.
    int buildingNum = townData.BuildingList.Count;
    for (int i = 0; i < buildingNum; i++)
    {
      Machikoro.Model.CardModel deckCard = townData.BuildingList[i];

      // id > 0 = 所持、id = 0 = 他人
      CardViewModel card = null;
      // In the player's own town a card is looked up by its id, and entries with id 0 are skipped.
      // In other or team towns a new view model with id 0 is built from the stored card fields
      // instead.
      if (IsOthersTown == false && IsTeamTown == false)
      {
        if (deckCard.id > 0)
        {
          card = MachikoroClient.ViewModel.GetCard(deckCard.id);
        }
      }
      else
      {
        var model = new Machikoro.Model.CardModel();
        model.id = 0;
        model.card_id = deckCard.card_id;
        model.exp = deckCard.exp;
        model.level = deckCard.level;
        card = new CardViewModel(model);
      }

      if (card != null)
      {
        int x = deckCard.x;
        int y = deckCard.y;

        // The saved x,y is the building's corner cell; it is turned into a centre position from
        // the card's Width by Depth footprint.
        BuildBuilding(card, GridPosToBuidlingCenterPos(x, y, card.Town.Width, card.Town.Depth));
        yield return null;
      }
    }

    // 配置
    if (ActorManager.IsEnable)
    {
		  StartAllPeopleFreeMode(sceneType);
      SetVisibleAllBuiding(true);
      GetUpAllBuiding();
      yield return null;
    }

    // Runs after the buildings exist, because station footprints and building footprints change
    // how each cell connects.
    UpdateAllGrid();

    // Stopping by name before starting keeps a single running instance across resets; this only
    // works because it is also started by name.
    StopCoroutine("TownGoldRoutine");
    StartCoroutine("TownGoldRoutine");

    SetShowCoins(showTownCoins);
  }

  private IEnumerator TownGoldRoutine()
  {
    while (true)
    {
      for (int i = 0; i < buildingList.Count; i++)
      {
        if (buildingList[i].CardData == null) continue;
      }

      yield return new WaitForSeconds(60.0f);
    }
  }

  /// <summary>
  /// Does nothing when the active state already matches. Activating resets the clock to normal
  /// speed and restarts building animations; deactivating stops town time with a zero fast-forward
  /// rate.
  /// </summary>
  public void SetActive(bool active)
  {
    if (gameObject.activeSelf == active) return;

    gameObject.SetActive(active);
    if (active)
    {
      ChangeTownTimeSpeed(true);
      for (int i = 0; i < buildingList.Count; i++)
      {
        if (buildingList[i] == null) continue;
        buildingList[i].ResetAnimation();
      }
    }
    else
    {
      TimeManager.FastForwardRate = 0;
    }
  }

  /// <summary>
  /// No-op when actors are already disabled; otherwise disables them and resets their state.
  /// </summary>
  public void BanAllPeople()
  {
    if (!ActorManager.IsEnable)
      return;
		ActorManager.Disable();
    ActorManager.ResetActor();
  }

  /// <summary>
  /// No-op while actors are enabled, so a second call does not set them up again in another scene
  /// type.
  /// </summary>
  public void StartAllPeopleFreeMode(TownNpcActorManager.SceneType sceneType, bool isSetupedHumanMode = false)
  {
    if (ActorManager.IsEnable)
      return;

    ActorManager.Enable();
    ActorManager.SetupActor(sceneType);
  }

  public void UpdateMyNpcInfo()
  {
    ActorManager.UpdateMyNpc();
  }
  /// <summary>
  /// Skips null entries in the building list.
  /// </summary>
  public void ChangeSpeedAllBuilding(float speed)
  {
    for (int i = 0; i < buildingList.Count; i++)
    {
      if (buildingList[i] == null) continue;
      buildingList[i].ChangeAnimationSpeed(speed);
    }
  }

  /// <summary>
  /// 建物の原点が建物の中央なので
  /// 左下の座標に変換する
  /// </summary>
	public Vector3 BuildingCenterPosToBasePos(Vector3 pos, int buildingWidth, int buildingHeight)
  {
    // Example: a 2 by 1 building centred at (5, 0, 0) gives (2.5, 0, 1.25), the corner with the
    // smallest x and largest z, which matches the grid's origin corner since rows run toward
    // negative z.
    pos.x -= (buildingWidth * GridWidth) / 2;
    pos.z += (buildingHeight * GridLength) / 2;
    return pos;
  }
  /// <summary>
  /// 建物の左下座標を建物の原点が建物の中央の座標に変換する	
  /// </summary>
	public Vector3 BuildingBasePosToCenterPos(Vector3 pos, int buildingWidth, int buildingHeight)
  {
    // Inverse of the method above; (2.5, 0, 1.25) for a 2 by 1 building returns to (5, 0, 0).
    pos.x += (buildingWidth * GridWidth) / 2;
    pos.z -= (buildingHeight * GridLength) / 2;
    return pos;
  }
  //====================================
  /// <summary>
  /// ワールド座標からグリッド座標へ変換
  /// </summary>
  public Vector2 WorldPosToGridPos(Vector3 pos)
  {
    // Measures from the grid's corner at (-w/2, h/2) and rounds to the nearest cell boundary.
    // Example with 15 by 12 cells: x = -17 gives (1.75 / 2.5) + 0.5 = 1.2, floored to 1.
    float w = GridWidth * gridWidthNum;
    float h = GridLength * gridHeightNum;

		float sx = -w * 0.5f;
		float sy = h * 0.5f;

    Vector2 retPos = new Vector2(
      Mathf.Floor((pos.x - sx) / GridWidth + 0.5f),
      Mathf.Floor(-(pos.z - sy) / GridLength + 0.5f));
    return retPos;
  }

  /// <summary>
  /// グリッド座標からワールド座標へ変換
  /// </summary>
  public Vector3 GridPosToWorldPos(Vector2 pos)
  {
    // Returns the corner of cell (x, y), not its centre; on a 15 by 12 grid, cell (0, 0) maps to
    // (-18.75, 0, 15).
    float w = GridWidth * gridWidthNum;
    float h = GridLength * gridHeightNum;

		float sx = -w * 0.5f;
		float sy = h * 0.5f;

    Vector3 retPos = new Vector3(sx + GridWidth * pos.x,
                                 0.0f,
                                 sy - GridLength * pos.y);
    return retPos;
  }

  /// <summary>
  /// グリッド座標から
  /// 建物の原点が建物の中央のワールド座標を取得する
  /// </summary>
	public Vector3 GridPosToBuidlingCenterPos(int x, int y, int buildingWidth, int buildingHeight)
  {
    // Convenience overload with integer cell coordinates.
    return GridPosToBuidlingCenterPos(new Vector2(x, y), buildingWidth, buildingHeight);
  }
	public Vector3 GridPosToBuidlingCenterPos(Vector2 pos, int buildingWidth, int buildingHeight)
  {
    // Example on a 15 by 12 grid: a 2 by 2 building at cell (0, 0) has corner (-18.75, 0, 15) and
    // centre (-16.25, 0.01, 12.5).
    Vector3 sxy = BuildingBasePosToCenterPos(GridPosToWorldPos(pos), buildingWidth, buildingHeight);
    sxy.y = BuildingY;
    return sxy;
  }

  /// <summary>
  /// 建物の原点が建物の中央のワールド座標からグリッド座標を取得する
  /// </summary>
	public Vector2 BuildingCenterPosToGridPos(Vector3 pos, int buildingWidth, int buildingHeight)
  {
	// Inverse of GridPosToBuidlingCenterPos; the rounding in WorldPosToGridPos absorbs small
	// position drift.
	return WorldPosToGridPos(BuildingCenterPosToBasePos(pos, buildingWidth, buildingHeight));
  }
  //====================================

	// <summary>
	// グリッド座標から
	// グリッドの中心のワールド座標を取得する
	// </summary>
	public Vector3 GridCenterPos(int x, int y)
	{
		// Centre of a cell, also valid for indices outside the grid. Example with 15 columns: x =
		// 0 gives (0 - 7) * 2.5 = -17.5, half a cell in from the -18.75 edge.
		float posX = (x - (gridWidthNum-1) * 0.5f) * GridWidth;
		float posZ = -(y - (gridHeightNum-1) * 0.5f) * GridLength;
		return new Vector3(posX, 0.0f, posZ);
	}

  /// <summary>
  /// タウンのベースの生成処理
  /// </summary>
	public void CreateTownBase(int widthMax, int heightMax)
  {
    // Invalid sizes or missing base data leave the existing grid untouched.
    if(heightMax <= 0 || heightMax > GridHeightNumMax || widthMax <= 0 || widthMax > GridWidthNumMax || townBaseData == null)
			return;

    // Row parents are destroyed with their cells, and cell references are cleared before
    // rebuilding.
    DeleteTownBase();

    gridHeightNum = heightMax;
    gridWidthNum = widthMax;

    int gridIndex = 0;

    GameObject prefab = ResourceManager.GetTownBGPrefab(townBaseData.TilePrefab);

    for (int y = 0; y < gridHeightNum; y++)
    {
      // Each row gets a parent placed at that row's centre z, and its cells are parented beneath
      // it.
      string linename = string.Format("Grid_{0:00}", y);
      float posZ = GridCenterPos(0, y).z;
      GameObject gameObject = new GameObject(linename);
      gameObject.transform.parent = transform;
      gameObject.transform.position = new Vector3(0.0f, 0.0f, posZ);
      gridLineParents[y] = gameObject;

      for (int x = 0; x < gridWidthNum; x++)
      {
        var towPosition = GridCenterPos(x, 0);
        float posX = towPosition.x;
        float angle = 0;
        gridIndex += 1;
        // The name is built from the row index and the cell's x world position.
        string name = string.Format("Grid_{0:00}_{1:00}", y, posX);
        GameObject go = new GameObject(name);
        grids[x, y].GameObject = go;

        // Each cell holds its own instance of the tile prefab; its mesh filter and renderer are
        // kept for later UV and material changes.
        GameObject prefab_c = EngineBehaviour.InstantiatePrefab(prefab, go, true);

        MeshFilter mf = prefab_c.GetComponentInChildren<MeshFilter>();
        MeshRenderer mr = prefab_c.GetComponentInChildren<MeshRenderer>();

        // Only these fields are reset here; rotation, beforeRoadType and isRoad8Rail keep their
        // values from any earlier grid until ChangeGridType or the reset loop sets them.
        grids[x, y].roadType = ERoadType.Type_Base;
        grids[x, y].gridType = TownCreation.EConnectType.Empty;
        grids[x, y].tileMeshFilter = mf;
        grids[x, y].tileMeshRenderer = mr;
        go.transform.SetParent(gameObject.transform);
        go.transform.position = new Vector3(posX, 0, posZ);
        go.transform.rotation = Quaternion.Euler(0.0f, angle, 0.0f);

        GetTileUvs(ref tempTileUvList, ERoadType.Type_Base, TownCreation.EConnectType.Empty, TownCreation.ERotation.Deg0);
        // A fresh Mesh copying the prefab's geometry gives each cell its own UV set, so rewriting
        // one tile's UVs never changes another tile.
        Mesh bMesh = mf.mesh;
				Mesh mesh = new Mesh();
				mesh.vertices = bMesh.vertices;
				mesh.normals = bMesh.normals;
				mesh.colors = bMesh.colors;
        mesh.uv = tempTileUvList;
				mesh.triangles = bMesh.triangles;
        mf.mesh = mesh;

        // Shared tile material; null if ChangeTileTexture has not yet run.
        mr.material = tilesMaterial;

      }
    }
  }

  /// <summary>
  /// Out-of-range cells report Type_Base, so neighbour scans treat the area beyond the edge as
  /// plain ground.
  /// </summary>
  public ERoadType GetGridFileID(int x, int y)
  {
    if (y < 0 || x < 0 || y >= gridHeightNum || x >= gridWidthNum) return ERoadType.Type_Base;

    return grids[x, y].roadType;
  }
  /// <summary>
  /// Out-of-range cells report Empty.
  /// </summary>
  public TownCreation.EConnectType GetGridType(int x, int y)
  {
    if (y < 0 || x < 0 || y >= gridHeightNum || x >= gridWidthNum) return TownCreation.EConnectType.Empty;

    return grids[x, y].gridType;
  }
  /// <summary>
  /// Takes the row first, then the column, and reads the angle from the cell object's transform.
  /// </summary>
  public float GetGridRotateY(int y, int x)
  {
    if (y < 0 || x < 0 || y >= gridHeightNum || x >= gridWidthNum) return 0;

    return grids[x, y].GameObject.transform.rotation.eulerAngles.y;
  }

  /// <summary>
  /// Out-of-range cells fall back to the computed centre, which lets footprint tests run on indices
  /// past the edge.
  /// </summary>
  public Vector3 GetGridPos(int x, int y)
  {
    if (y < 0 || x < 0 || y >= gridHeightNum || x >= gridWidthNum) return GridCenterPos(x, y);

    return grids[x, y].GameObject.transform.position;
  }

  /// <summary>
  /// Applies a road type and shape to one cell: the type drawn may differ from the type stored, the
  /// UVs and object rotation are updated, and the previous road type is recorded.
  /// </summary>
  public void ChangeGridType(int x, int y, ERoadType roadType, TownCreation.EConnectType gridType, TownCreation.ERotation rotation, bool isForce = false, bool isResetFileData = false)
  {
    if (y < 0 || x < 0 || y >= gridHeightNum || x >= gridWidthNum) return;
    // Local type used only for drawing; roadType itself is stored unchanged below.
    var beforeRoadType = roadType;

    // While buildings are up, a cell under a building draws as plain ground.
    if (isGetupAllBuiding && IsOnBuilding(x, y))
    {
      beforeRoadType = ERoadType.Type_Base;
    }

    if (IsOnStationBuilding(x, y))
    {
      // 駅建物(しっぽがないもの)の下には鉄道しかないのでそのように処理します。
      beforeRoadType = ERoadType.Type_Rail;
    }

    // The comparison uses the requested road type, not the drawn one, so a cell whose building
    // coverage changed redraws only with isForce; UpdateGridData always forces.
    if (isForce == false && grids[x, y].roadType == roadType && grids[x, y].gridType == gridType && rotation == grids[x, y].rotation)
    {
      return;
    }


    MeshFilter mf = grids[x, y].tileMeshFilter;
    bool isChangedRotation = false;
    // The UV index comes from the drawn type, shape and rotation; GetUvIndex sets
    // isChangedRotation.
    int uvIndex = GetUvIndex(beforeRoadType, gridType, rotation, ref isChangedRotation);
    GetTileUvs(ref tempTileUvList, uvIndex);
    mf.mesh.uv = tempTileUvList;


    // The rotation's underlying value is multiplied by 90 degrees and applied to the cell object
    // rather than to the UVs.
    float eulerAngleY = (float)rotation * 90;
    if (isChangedRotation)
    {
      switch (rotation)
      {
        case TownCreation.ERotation.Deg90: eulerAngleY = 0; break;
        case TownCreation.ERotation.Deg270: eulerAngleY = 180; break;
      }
    }

    grids[x, y].gridType = gridType;
    // UpdateGridData passes its force flag here, so plain ground cells and non-crossing cells
    // record their current road type directly.
    if (isResetFileData)
    {
      grids[x, y].beforeRoadType = roadType; // ファイル読み込み時
    }
    else
    {
      if (grids[x, y].roadType != roadType)
      {
        grids[x, y].beforeRoadType = grids[x, y].roadType; // grid.fileIDは常に鉄道・建物下への対策で常に上書きされてしまうのでここで状態保持をします。
      }
    }
    grids[x, y].roadType = roadType;
    grids[x, y].rotation = rotation;
    grids[x, y].GameObject.transform.rotation = Quaternion.Euler(0, eulerAngleY, 0);
  }

	/// <summary>
	/// Returns the tile index in an 8-column sheet as 8 * roadNn + tileNum. Example: a road type
	/// with underlying value 2 and a T shape gives roadNn 1 and tileNum 4, so index 12. The
	/// rotation argument is not read.
	/// </summary>
	private int GetUvIndex(ERoadType roadType, TownCreation.EConnectType connType, TownCreation.ERotation rotation, ref bool isChangedRotation)
  {
		isChangedRotation = false;
		int tileNum = 0;
  	switch(connType)
  	{
  		case TownCreation.EConnectType.N0S0E0W0:
        tileNum = 3;
  			break;
  		case TownCreation.EConnectType.N0S1E1W1: // T
        tileNum = 4;
  			break;
		  case TownCreation.EConnectType.N1S0E1W0: // L
        tileNum = 2;
  			break;
  		case TownCreation.EConnectType.N1S1E1W1: // +
  			tileNum = 0;
  			break;
		  case TownCreation.EConnectType.N1S0E0W0: // ―
        tileNum = 5;
  			break;
  		case TownCreation.EConnectType.Rail8Road:
        tileNum = 6;
  			break;
		  default:
			  tileNum = 1;
  			break;
  	}

  	int roadNn = 0;

  	// Base and None both use tile 7 of the first row, the blank ground tile.
  	if (roadType == ERoadType.Type_Base)
  	{
	  	roadNn = 0;
	  	tileNum = 7;
  	}
    else if (roadType == ERoadType.Type_None)
    {
      roadNn = 0;
      tileNum = 7;
    }
  	else
  	{
    	roadNn = (int)roadType - 1; 		// 公道01,02,03が見た目ではroadNum=0,1,2になる
  	}

  	// ここまでタウンのセルの差分を切り替えるコード

  	//===========
  	int retNum = (8 * roadNn) + tileNum;

  	return retNum;

  }
  private void GetTileUvs(ref Vector2[] dest, ERoadType roadType, TownCreation.EConnectType connType, TownCreation.ERotation rotation)
  {
    bool tmp = false;
    int UVIndex = GetUvIndex(roadType, connType, rotation, ref tmp);
    GetTileUvs(ref dest, UVIndex);
  }
  // タイルテクスチャは横8 x 縦4 マスの並び
  private void GetTileUvs(ref Vector2[] dest, int uvIndex)
  {
    // Converts the pixel inset to UV units; an inset of 1 trims about 0.0078 from each side of a
    // 0.125-wide cell.
    float reduceU = ReduceTileUvPx / 128f;
    float reduceV = ReduceTileUvPx / 128f;
    // Example: index 12 is column 4, row 1, so left 0.5, right 0.625, top 0.25, bottom 0.5 before
    // the inset.
    int column = uvIndex % 8;
    int row = uvIndex / 8;
    float left = column * 0.125f;
    float top = row * 0.25f;
    float right = left + 0.125f;
    float bottom = top + 0.25f;
    left += reduceU;
    right -= reduceU;
    top += reduceV;
    bottom -= reduceV;

    // UVは下から上なので反転
    float tmp = top;
    // Rows are counted from the top of the texture, but V runs upward; index 12 becomes V from 0.5
    // to 0.75.
    top = 1f - bottom;
    bottom = 1f - tmp;

    // Vertex 0 gets left-bottom, 1 right-bottom, 2 right-top and 3 left-top, so the tile mesh's
    // four vertices have to be in that order.
    dest[0].x = left;
    dest[0].y = bottom;
    dest[2].x = right;
    dest[2].y = top;
    dest[3].x = left;
    dest[3].y = top;
    dest[1].x = right;
    dest[1].y = bottom;
  }
// サーバー側の配置データに合わせて建物の追加をします。
  public int AddNewBuilding(Machikoro.CardViewModel card, int x, int y)
  {
    if (card == null)
      return -1;

    int buildingId = BuildBuilding(card, GridPosToBuidlingCenterPos(x, y, card.Town.Width, card.Town.Depth));

    if (ActorManager.IsEnable)
    {
		    StartAllPeopleFreeMode(TownNpcActorManager.SceneType.TopScene);
      SetVisibleAllBuiding(true);
      GetUpAllBuiding();
    }

    // The loop recomputes every cell of the grid.
    int ecy = 0;
    for (; ecy < gridHeightNum; ++ecy)
    {
      int ecx = 0;
      for (; ecx < gridWidthNum; ++ecx)
      {
        UpdateGridData(ecx, ecy, ERoadType.Type_None);
      }
    }

    return buildingId;
  }
  /// <summary>
  /// Recomputes every live cell without overriding any road type.
  /// </summary>
  private void UpdateAllGrid()
  {
    for (int ecy = 0; ecy < gridHeightNum; ++ecy)
    {
      for (int ecx = 0; ecx < gridWidthNum; ++ecx)
      {
        UpdateGridData(ecx, ecy, ERoadType.Type_None);
      }
    }
  }

  /// <summary>
  /// The id is the list length at creation. After a DeleteBuilding it no longer matches the list
  /// index for later buildings. A failed Setup returns -1 and nothing is added to the list.
  /// </summary>
  private int BuildBuilding(Machikoro.CardViewModel data, Vector3 pos)
  {
      int id = buildingList.Count;
  		string goName = "card_" + id.ToString();
  		GameObject go = new GameObject(goName);
      go.transform.parent = gameObject.transform;
      TownBuilding building = go.AddComponent<TownBuilding>();
      if (building == null) return -1;
      if (!building.Setup(data, pos, id, TimeManager, IsTeamTown)) return -1;

      building.SetCoinVisible(showTownCoins);
      buildingList.Add(building);
      return id;
  }

  /// <summary>
  /// Stores the setting so buildings created later by BuildBuilding use it as well.
  /// </summary>
  public void SetShowCoins(bool set)
  {
    showTownCoins = set;

    for (int i = 0; i < buildingList.Count; i++)
    {
      buildingList[i].SetCoinVisible(showTownCoins);
    }
  }


  /// <summary>
  /// すべての建物の削除
  /// </summary>
  public void DeleteAllBuilding()
  {
	// Actors are disabled before the buildings they may walk among are destroyed.
	BanAllPeople();

    for (int i = 0; i < buildingList.Count; i++)
    {
	  buildingList[i].Delete();
  		GameObject.Destroy(buildingList[i].gameObject);
    }
    buildingList.Clear();
  }

  /// <summary>
  /// 建物の数の取得
  /// </summary>
  public int GetBuildingCount()
  {
    return buildingList.Count;
  }

  /// <summary>
  /// Every index accessor below bounds-checks and returns null, zero or Vector3/Vector2.zero for a
  /// bad index.
  /// </summary>
  public CardViewModel GetCardData(int buildingIndex)
  {
    if (buildingIndex < 0 || buildingIndex >= buildingList.Count) return null;

    return buildingList[buildingIndex].CardData;
  }
  public int GetBuildingWidth(int buildingIndex)
  {
    if (buildingIndex < 0 || buildingIndex >= buildingList.Count) return 0;

    return buildingList[buildingIndex].CardData.Town.Width;
  }
  public int GetBuildingHeight(int buildingIndex)
  {
    if (buildingIndex < 0 || buildingIndex >= buildingList.Count) return 0;

    return buildingList[buildingIndex].CardData.Town.Depth;
  }

  /// <summary>
  /// 建物の位置を設定する
  /// </summary>
  public void SetBuildingPos(int buildingIndex, Vector3 pos)
  {
    if (buildingIndex < 0 || buildingIndex >= buildingList.Count) return;

    // Keeps buildings at the fixed building height whatever y the caller passes.
    pos.y = BuildingY;
    buildingList[buildingIndex].SetPosition(pos);
  }

  public Vector3 GetBuildingPos(int buildingIndex)
  {
    if (buildingIndex < 0 || buildingIndex >= buildingList.Count) return Vector3.zero;
    return buildingList[buildingIndex].GetPosition();
  }
  public Vector3 GetBuildingLocalPos(int buildingIndex)
  {
    if (buildingIndex < 0 || buildingIndex >= buildingList.Count) return Vector3.zero;
    return buildingList[buildingIndex].GetLocalPosition();
  }
  public Vector2 GetBuildingSize(int buildingIndex)
  {
    if (buildingIndex < 0 || buildingIndex >= buildingList.Count) return Vector2.zero;
    // Size is compared against world-unit cell edges in the footprint tests below.
    return buildingList[buildingIndex].Size;
  }
  /// <summary>
  /// RemoveAt shifts every later building down by one, so indices held elsewhere, such as
  /// touchingBuildingID, refer to the next building afterwards.
  /// </summary>
  public void DeleteBuilding(int buildingIndex)
  {
    if (buildingIndex < 0 || buildingIndex >= buildingList.Count) return;
    var building = buildingList[buildingIndex];
  	building.Delete();

    GameObject.Destroy(building.gameObject);

    buildingList.RemoveAt(buildingIndex);
  }

  /// <summary>
  /// Removes only the first building whose card has the same UniqueId.
  /// </summary>
  public void DeleteBuilding(CardViewModel card)
  {
    for (int i = 0; i < buildingList.Count; ++i)
    {
      if (buildingList[i].CardData.UniqueId == card.UniqueId)
      {
        DeleteBuilding(i);
        return;
      }
    }
  }

  /// <summary>
  /// Returns at once when the cached value already matches, so a building added since the last call
  /// keeps its own visibility.
  /// </summary>
  public void SetVisibleAllBuiding(bool visible)
  {
    if (isAllVisible == visible) return;

    for (int i = 0; i < buildingList.Count; i++)
    {
      SetVisibleBuiding(i, visible);
    }

    isAllVisible = visible;
  }

  /// <summary>
  /// Indexes the list directly with no bounds check, so callers pass a valid index.
  /// </summary>
  public void SetVisibleBuiding(int buildingIndex, bool visible)
  {
    buildingList[buildingIndex].SetVisible(visible);
  }

  /// <summary>
  /// Puts the town to rest: normal clock speed, buildings down, weather particles stopped and
  /// cleared (IsEnable kept, so GetUpAllBuiding resumes them), time disabled, clock hidden.
  /// </summary>
  public void DownAllBuiding()
  {
    ChangeTownTimeSpeed(true);
    bool beforeflg = isGetupAllBuiding;
    isGetupAllBuiding = false;
    for (int i = 0; i < buildingList.Count; i++)
    {
      buildingList[i].Down();
    }

    for (int i = 0; i < enviromentEffectList.Length; i++)
    {
      if (enviromentEffectList[i].Particle != null)
      {
        enviromentEffectList[i].Particle.Stop();
        enviromentEffectList[i].Particle.Clear();
      }
    }

    // The grid is recomputed only when the flag actually changed, since it alters how cells under
    // buildings are drawn and connected.
    if (beforeflg != isGetupAllBuiding)
    {
      UpdateAllGrid();
    }

    if (TimeManager != null)
    {
      TimeManager.Disable();
    }

    var homeMenuUi = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
    if (homeMenuUi != null && homeMenuUi.TownClockRoot != null)
    {
      homeMenuUi.TownClockRoot.HideMenu();
    }
  }

  /// <summary>
  /// Wakes the town: time enabled, buildings up, stand-up and enabled weather effects played, grid
  /// recomputed and clock shown. onEffect false passes true to each building's Getup and skips the
  /// stand-up effect.
  /// </summary>
  public void GetUpAllBuiding(bool onEffect = true)
  {
    ChangeTownTimeSpeed(true);

    if (TimeManager != null)
    {
      TimeManager.Enable();
    }

    isGetupAllBuiding = true;
    for (int i = 0; i < buildingList.Count; i++)
    {
      buildingList[i].Getup(!onEffect);
    }

    if (onEffect && standUpEffect != null)
    {
      standUpEffect.Play();
    }

    for (int i = 0; i < enviromentEffectList.Length; i++)
    {
      if (enviromentEffectList[i].IsEnable == false) continue;
      enviromentEffectList[i].Particle.Play();
    }

    UpdateAllGrid();

    var homeMenuUi = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
    if (homeMenuUi != null && homeMenuUi.TownClockRoot != null)
    {
      homeMenuUi.TownClockRoot.ShowMenu();
    }
  }

  /// <summary>
  /// Fast-simulates town time up to the hour startTime. It steps the time manager, buildings and
  /// actors at rate 20, then restores normal speed and turns the town light on.
  /// </summary>
  public void ResetTime(int startTime)
  {
    if(TimeManager == null || ActorManager == null) return;

    TimeManager.ResetTime(5);
    ActorManager.ResetActionAllActor();

    int nownTime = TimeManager.CurrentHour;

    // Hours to advance. Example: current hour 22 and startTime 6 gives 6 - 22 = -16, replaced by
    // 24 - 22 + 6 = 8.
    float endTime = startTime - nownTime;

    if(startTime < nownTime)
      endTime = 24-nownTime + startTime;

    ResetBuildings();

    TimeManager.FastForwardRate = 20.0f;
    int OneTime = 0;
    int nowTime = TimeManager.CurrentHour;

    // At most 25 simulation steps run, whatever the hour gap.
    int frameCap = 0;
    while (true)
    {
      frameCap++;
      if (frameCap > 25)
      {
        break;
      }

      if (startTime == TimeManager.CurrentHour)
      {
        break;
      }

      if (nowTime != TimeManager.CurrentHour)
      {
        // Hours passed since the last check, wrapping at midnight. Example: from 23 to 1 gives 24
        // - 23 + 1 = 2.
        int HourSp = TimeManager.CurrentHour - nowTime;
       
        if (TimeManager.CurrentHour < nowTime)
          HourSp = 24 - nowTime + TimeManager.CurrentHour;

        OneTime += HourSp;
        nowTime = TimeManager.CurrentHour;
      }
      if (OneTime >= endTime)
        break;

      // Each step advances time by one base unit at the fast-forward rate, then lets buildings and
      // actors react.
      TimeManager.UpdateTimeBase(1.0f);
      DimUpdateBuildings();
      ActorManager.UpdateAllActor();
    }

    DimUpdateEndBuildings();

    TimeManager.FastForwardRate = 1.0f;
    ChangeSpeedAllBuilding(TimeManager.FastForwardRate);

    Engine.EnvController.TownLight.SetEnabled(true);
  }

  /// <summary>
  /// The three helpers below skip null entries in the building list.
  /// </summary>
  void ResetBuildings()
  {
    for (int i = 0; i < buildingList.Count; i++)
    {
      if (buildingList[i] == null) continue;
      buildingList[i].ResetData();
    }
  }
  void DimUpdateBuildings()
  {
    for (int i = 0; i < buildingList.Count; i++)
    {
      if (buildingList[i] == null) continue;
      buildingList[i].DimUpdate();
    }
  }

  void DimUpdateEndBuildings()
  {
    for (int i = 0; i < buildingList.Count; i++)
    {
      if (buildingList[i] == null) continue;
      buildingList[i].DimUpdateEnd();
    }
  }

  /// <summary>
  /// Reports the stored flag, which can be true even while the particle is stopped after
  /// DownAllBuiding.
  /// </summary>
  public bool IsEnviromentEffectEnable(EEnvironment enviroment)
  {
    int index = (int)enviroment;
    return enviromentEffectList[index].IsEnable;
  }
  /// <summary>
  /// Plays only on a change from disabled; a slot without a particle stays untouched and keeps its
  /// flag.
  /// </summary>
  public void EnviromentEffectOn(EEnvironment enviroment)
  {
    int index = (int)enviroment;
    if (enviromentEffectList[index].Particle == null) return;
    if (enviromentEffectList[index].IsEnable == false) enviromentEffectList[index].Particle.Play();
    enviromentEffectList[index].IsEnable = true;
  }
  /// <summary>
  /// Stops and clears only if the slot was enabled, then always records it as disabled.
  /// </summary>
  public void EnviromentEffectOff(EEnvironment enviroment)
  {
    int index = (int)enviroment;
    if (enviromentEffectList[index].Particle == null) return;
    if (enviromentEffectList[index].IsEnable)
    {
      enviromentEffectList[index].Particle.Stop();
      enviromentEffectList[index].Particle.Clear();
    }
    enviromentEffectList[index].IsEnable = false;
  }

  /// <summary>
  /// Recomputes one cell's connection shape and rotation from its four orthogonal neighbours,
  /// allowing for stations, buildings and road/rail crossings, then forces a redraw through
  /// ChangeGridType.
  /// </summary>
  public void UpdateGridData(int x, int y, ERoadType drawRoadID = ERoadType.Type_None)
  {
    // Starts as the stored road type; IsConnectRail8Road or drawRoadID may replace it before
    // drawing.
    var fileID = GetGridFileID(x, y);
    var type = TownCreation.EConnectType.Empty;
    var rot = TownCreation.ERotation.Deg0;

    bool isForceUpdateForGetupDown = false;

    bool isOnStationBuilding = IsOnStationBuilding(x, y);
    // A plain ground cell not under a station skips the neighbour scan and is drawn Empty at Deg0.
    if ((!isOnStationBuilding && fileID == ERoadType.Type_Base))
    {
      isForceUpdateForGetupDown = true;
      grids[x, y].isRoad8Rail = false;
    }
    else
    {
      bool before = grids[x, y].isRoad8Rail;
      // May rewrite fileID to the road type the crossing should show.
      bool nowRoad8Rail = IsConnectRail8Road(x, y, ref fileID);
      if (nowRoad8Rail)
      {
        grids[x, y].beforeRoadType = fileID; // 更新される直前に公道情報が入ってくるようにします。
      }
      grids[x, y].isRoad8Rail = nowRoad8Rail;

      if (!nowRoad8Rail)
      {
        // 状態が変わっている様なケースだけ drawRoadID を適応する
        if (nowRoad8Rail != before)
        {
          if (drawRoadID != ERoadType.Type_None)
          {
            fileID = drawRoadID;
          }
        }

        isForceUpdateForGetupDown = true;
      }

      // flag index 0 is the cell above (smaller y), 1 left, 2 right, 3 below.
      bool[] flag = new bool[4];
      for (int i = 0; i < 4; ++i) flag[i] = false;

      int celCount = GridHeightNum;
      int celGridCount = GridWidthNum;
      // 周りにある公道の数
      int searCount = 0;

      for (int yy = y - 1; yy < (y + 2); yy++)
      {

        if (yy < 0 || yy >= celCount) continue;
        for (int xx = x - 1; xx < (x + 2); xx++)
        {
          if (xx < 0 || xx >= celGridCount) continue;
          // Skips diagonals and the cell itself, leaving at most four orthogonal neighbours.
          if ((xx != x && yy != y) || (xx == x && yy == y)) continue;

          int CheckRank = 0;

          if (yy == y && xx < x) { CheckRank = 1; }

          else if (yy == y && xx > x) { CheckRank = 2; }

          else if (yy > y) { CheckRank = 3; }

          ERoadType ll = GetGridFileID(xx, yy);

          // Neighbours connect when they share the type or are both normal roads.
          flag[CheckRank] = (ll == fileID) || (IsNormalRoad(ll) && IsNormalRoad(fileID));

          if (isOnStationBuilding && (IsNormalRoad(ll) || (IsRail(ll) && CheckRank != 1 && CheckRank != 2)))
          {
            // 画像のみ公道にして、実質的には鉄道
            flag[CheckRank] = false;
          }
          else if (!isOnStationBuilding && fileID == ERoadType.Type_Base)
          {
            flag[CheckRank] = false;
          }
          else if (ll == ERoadType.Type_Base)
          {
            flag[CheckRank] = false;
          }

          // When this cell is rail or a station, a station neighbour connects only from the left
          // or right.
          bool isOnStationBuilding2 = IsOnStationBuilding(xx, yy);
          if (isOnStationBuilding || IsRail(fileID))
          {
            if (isOnStationBuilding2)
            {
              flag[CheckRank] = (CheckRank == 1 || CheckRank == 2);
            }
          }

          // While buildings are up, neighbours under buildings block the connection, except
          // station neighbours of rail or station cells.
          bool isOnBuilding = IsOnBuilding(xx, yy);
          if (isGetupAllBuiding && isOnBuilding)
          {
            // 建物と接続しないようにします
            if (!isOnStationBuilding2 || (isOnStationBuilding2 && !isOnStationBuilding && IsNormalRoad(fileID)))
            {
              flag[CheckRank] = false;
            }
          }
          else
          {
            // A road neighbour that did not match still connects if it qualifies as a crossing;
            // the test may rewrite only the local copy of its type.
            if (!isOnBuilding && !flag[CheckRank] && IsRoad(ll))
            {
              ERoadType tmp = ll;
              flag[CheckRank] = IsConnectRail8Road(xx, yy, ref ll);
            }

            // Neighbours already drawn as crossings connect in every case.
            if (GetGridType(xx, yy) == TownCreation.EConnectType.Rail8Road)
            {
              // 8RailRoad の場合は fileID 変えられないので、
              flag[CheckRank] = true;
            } 
          }

          if (flag[CheckRank])
          {
            searCount++;
          }
        }
      }

      // Count 4 gives the cross, 3 the T, 2 a straight, corner or crossing, 1 an end piece, and 0
      // an isolated tile at Deg90.
      type = TownCreation.EConnectType.N0S0E0W0;

      if (searCount >= 4)
      {
        type = TownCreation.EConnectType.N1S1E1W1;
      }
      else if (searCount >= 3)
      {
        type = TownCreation.EConnectType.N0S1E1W1;
        // The missing side picks the rotation: above missing gives Deg180, right missing Deg270,
        // left missing Deg90, below missing keeps Deg0.
        if (flag[1] && flag[2] && flag[3]) rot = TownCreation.ERotation.Deg180;
        if (flag[0] && flag[1] && flag[3]) rot = TownCreation.ERotation.Deg270;
        if (flag[0] && flag[2] && flag[3]) rot = TownCreation.ERotation.Deg90;
      }
      else if (searCount >= 2)
      {
        if (nowRoad8Rail) {
          type = TownCreation.EConnectType.Rail8Road;
          // A left-right pair turns the crossing or straight to Deg90; above-below keeps Deg0.
          if (flag[1] && flag[2]) rot = TownCreation.ERotation.Deg90; 
        } else if ((flag[0] && flag[3]) || (flag[1] && flag[2]))
        {
          type = TownCreation.EConnectType.N1S1E0W0;
          if (flag[1] && flag[2]) rot = TownCreation.ERotation.Deg90;
        }
        else
        {
          // Only corners reach here: above+left Deg90, above+right Deg180, below+right Deg270,
          // below+left stays Deg0.
          type = TownCreation.EConnectType.N1S0E1W0;
          if (flag[0] && flag[1]) rot = TownCreation.ERotation.Deg90;
          if (flag[0] && flag[2]) rot = TownCreation.ERotation.Deg180;
          if (flag[3] && flag[2]) rot = TownCreation.ERotation.Deg270;
        }
      }
      else if (searCount >= 1)
      {
        if (nowRoad8Rail)
        {
          type = TownCreation.EConnectType.Rail8Road;
        }
        else
        {
          type = TownCreation.EConnectType.N1S0E0W0;
        }
        // The end piece faces its single neighbour: left Deg270, right Deg90, below Deg180, above
        // Deg0.
        if (flag[1]) rot = TownCreation.ERotation.Deg270;
        else if (flag[2]) rot = TownCreation.ERotation.Deg90;
        else if (flag[3]) rot = TownCreation.ERotation.Deg180;
      }
      else
      {
        rot = TownCreation.ERotation.Deg90;
      }
    }

    // Always forced, passing the force flag so ChangeGridType resets beforeRoadType for ground and
    // non-crossing cells.
    ChangeGridType(x, y, fileID, type, rot, true, isForceUpdateForGetupDown);
  }

  /// <summary>
  /// Convenience overload that discards the building index.
  /// </summary>
  public bool IsOnStationBuilding(int x, int y)
  {
    int buildingId = 0;
    return IsOnStationBuilding(x, y, ref buildingId);
  }
  /// <summary>
  /// True when the cell lies wholly inside a rail building's width and the lower half of its depth;
  /// outBuildingId gets the first such building's index.
  /// </summary>
  public bool IsOnStationBuilding(int x, int y, ref int outBuildingId)
  {
    Vector3 cellPos = GetGridPos(x, y);

    for (int b = 0; b < buildingList.Count; ++b)
    {
      CardViewModel building = GetCardData(b);
      if (building == null || building.Town.BuildingData == null)
        continue;
      if (building.Town.BuildingData.HasRail == false)
        continue;
      if (IsTeamTown && building.ModelLevel == 0) // TeamTown じゃないとLevel取れないから、未建設の場合 LEVEL 0 となるので
        continue;

      Vector2 buildingSize = GetBuildingSize(b);
      Vector3 buildingCenterPos = GetBuildingPos(b);

      // X成分で判定
      float buildingX0 = buildingCenterPos.x - buildingSize.x * 0.5f;
      float buildingX1 = buildingCenterPos.x + buildingSize.x * 0.5f;

      // Y成分で判定（マウスの上下は、ワールド座標のY成分のマイナス方向）
      float buildingY0 = buildingCenterPos.z - buildingSize.y * 0.5f;
      // Example: a 2 by 2 building centred at z 0 with depth 5 covers z from -2.5 to 0, so only
      // its lower row of cells counts as under the station.
      float buildingY1 = buildingCenterPos.z;  // 下半分だけ処理

      // ワールド座標での当たり判定   
      if (buildingX0 <= (cellPos.x - GridWidth / 2) && buildingX1 >= (cellPos.x + GridWidth / 2) && buildingY0 <= (cellPos.z - GridLength / 2) && buildingY1 >= (cellPos.z + GridLength / 2))
      {

        outBuildingId = b;
        return true;
      }
    }

    return false;
  }
  /// <summary>
  /// Decides whether a road cell should become a road/rail crossing by scanning its 3 by 3
  /// neighbourhood. On success reqRoadType is set to the road type the crossing should show.
  /// </summary>
  private bool IsConnectRail8Road(int x, int y, ref ERoadType reqRoadType)
  {

    var beforeRoadType = grids[x, y].beforeRoadType;
    var checkRoadType = beforeRoadType;
    // A cell already flagged as a crossing but drawn isolated is not treated as one.
    if (grids[x, y].isRoad8Rail && GetGridType(x, y) == TownCreation.EConnectType.N0S0E0W0)
    {
      return false;
    }

    // Uses the previous road type, because the stored type may already have been rewritten.
    bool cRail = (IsRail(checkRoadType) || IsOnStationBuilding(x, y));

    bool flg = false;

    ERoadType endRoadType = ERoadType.Type_None;

    // Row-major 3 by 3 flags: 1 above, 3 left, 4 the cell itself, 5 right, 7 below. chkFlag marks
    // normal road, railFlag rail or station.
    bool[] chkFlag = new bool[3 * 3];
    bool[] railFlag = new bool[3 * 3];
    for (int i = 0; i < chkFlag.Length; ++i)
    {
      chkFlag[i] = false;
      railFlag[i] = false;
    }

    // Missing rows advance by 3 and missing columns by 1, so out-of-grid cells keep their false
    // flags at the right index.
    int count = 0;

    int ecelCount = GridHeightNum;
    int ecelGridCount = GridWidthNum;

    for (int yy = y - 1; yy < (y + 2); yy++)
    {
      if (yy < 0 || yy >= ecelCount)
      {
        count += 3;
        continue;
      }

      for (int xx = x - 1; xx < (x + 2); xx++)
      {
        if (xx < 0 || xx >= ecelGridCount)
        {
          count++;
          continue;
        }

        ERoadType gridRoadType = GetGridFileID(xx, yy);

        bool isStation = IsOnStationBuilding(xx, yy);
        if (xx == x && yy == y)
        {
          chkFlag[count] = (isStation == false && IsNormalRoad(gridRoadType));
          railFlag[count] = (IsRail(gridRoadType) || isStation);
          if (chkFlag[count])
          {
            endRoadType = gridRoadType;
          }

          // 線路に隣接してたら、線路にする
          if (chkFlag[count] && cRail)
          {
            railFlag[count] = true;
          }

          if (railFlag[count] && !cRail && IsNormalRoad(checkRoadType))
          {
            chkFlag[count] = true;
          }

          count++;

        }
        else
        {
          chkFlag[count] = (isStation == false && IsNormalRoad(gridRoadType));
          railFlag[count] = (IsRail(gridRoadType) || isStation);

          // Neighbours already drawn as crossings count as neither road nor rail.
          if (GetGridType(xx, yy) == TownCreation.EConnectType.Rail8Road)
          {
            chkFlag[count] = false;
            railFlag[count] = false;
          }

          count++;

          // Unless the cell itself is road, the first orthogonal road neighbour in scan order
          // (above, left, right, below) supplies the road type.
          if (endRoadType == ERoadType.Type_None)
          {
            if (xx == x || yy == y)
            {
              // 上下左右のあらかじめ占有しておく
              if (IsNormalRoad(gridRoadType))
              {
                endRoadType = gridRoadType;
              }
            }
          }
        }
      }
    }

    // Matches road running through one axis with rail on one side of the other axis and no road
    // there, or road ending on one side of an axis while the other axis has rail and no road.
    if (
      (chkFlag[1] == true && chkFlag[7] == true && ((railFlag[3] == true && chkFlag[5] == false) || (railFlag[5] == true && chkFlag[3] == false)))
      || (chkFlag[3] == true && chkFlag[5] == true && ((railFlag[1] == true && chkFlag[7] == false) || (railFlag[7] == true && chkFlag[1] == false)))
      ||
        (((chkFlag[1] == true && railFlag[7] == false && chkFlag[7] == false) || (chkFlag[7] == true && railFlag[1] == false && railFlag[1] == false))
        && (chkFlag[3] == false && chkFlag[5] == false && (railFlag[3] == true || railFlag[5] == true))
        ||
        ((chkFlag[3] == true && railFlag[5] == false && chkFlag[5] == false) || (chkFlag[5] == true && railFlag[3] == false && railFlag[3] == false))
        && (chkFlag[1] == false && chkFlag[7] == false && (railFlag[1] == true || railFlag[7] == true))))

    {
      // A match becomes a crossing only if the cell is already flagged or is itself both road and
      // rail.
      if (grids[x, y].isRoad8Rail)
      {
        flg = true;
      }
      else if (railFlag[4] == true && chkFlag[4] == true)
      {
        flg = true;
      }


      if (flg)
      {
        // If the previous type was not a normal road, the caller's reqRoadType is the road type
        // shown.
        if (!IsNormalRoad(checkRoadType))
        {
          // 公道という条件で判定に入っていない時は　引数を指定した公道に置き換え

          endRoadType = reqRoadType;
        }
      }
    }

    if (flg)
    {
      // reqRoadType is left unchanged when no crossing results.
      reqRoadType = endRoadType;
    }

    return flg;
  }

  /// <summary>
  /// Destroying each row parent also destroys its cells; the cell references are cleared over the
  /// whole maximum area.
  /// </summary>
  private void DeleteTownBase()
  {
    for (int y = 0; y < GridHeightNumMax; y++)
    {
      if (gridLineParents[y] != null)
      {
        GameObject.Destroy(gridLineParents[y]);
        gridLineParents[y] = null;
      }
      for (int x = 0; x < GridWidthNumMax; x++)
      {
            grids[x, y].GameObject = null;
      }
    }
  }

  /// <summary>
  /// true draws the blank ground tile over the cell; false restores the tile from its stored road
  /// type, shape and rotation. Out-of-range cells are ignored.
  /// </summary>
  private void SetFoundationGrid(int x, int y, bool foundation)
  {
    if (y < 0 || x < 0 || y >= gridHeightNum || x >= gridWidthNum) return;
    if (grids[x, y].tileMeshRenderer == null) return; // ないと思うけど
    MeshFilter mf = grids[x, y].tileMeshFilter;
    if (foundation)
    {
      // setOnで戻せるように
      GetTileUvs(ref tempTileUvList, ERoadType.Type_None, TownCreation.EConnectType.Empty, TownCreation.ERotation.Deg0);
    }
    else
    {
      GetTileUvs(ref tempTileUvList, grids[x, y].roadType, grids[x, y].gridType, grids[x, y].rotation);
    }
    mf.mesh.uv = tempTileUvList;
  }

  /// <summary>
  /// Loops over the maximum area; SetFoundationGrid ignores the cells outside the live grid.
  /// </summary>
  private void SetOnVisibleAllGrid()
  {
    for (int y = 0; y < GridHeightNumMax; y++)
    {
      for (int x = 0; x < GridWidthNumMax; x++)
      {
        SetFoundationGrid(x, y, false);
      }
    }
  }

  /// <summary>
  /// Blanks every live cell that lies wholly under a non-decoration building.
  /// </summary>
  private void SetOffVisibleAllUnderBuilding()
  {
    for (int y = 0; y < GridHeightNumMax; y++)
    {
      for (int x = 0; x < GridWidthNumMax; x++)
      {
        if (grids[x, y].GameObject == null) continue;

        if (IsOnBuilding(x, y))
        {
          SetFoundationGrid(x, y, true);
        }
      }
    }
  }

  /// <summary>
  /// True when the cell lies wholly inside the full footprint of any non-decoration building; a
  /// cell only partly covered does not count.
  /// </summary>
  public bool IsOnBuilding(int x, int y)
  {
    Vector3 cellPos = GetGridPos(x, y);

    for (int b = 0; b < buildingList.Count; ++b)
    {
      if (buildingList[b].IsDecoration) continue;

      Vector2 buildingSize = GetBuildingSize(b);
      Vector3 buildingCenterPos = GetBuildingPos(b);

      // X成分で判定
      float buildingX0 = buildingCenterPos.x - buildingSize.x * 0.5f;
      float buildingX1 = buildingCenterPos.x + buildingSize.x * 0.5f;

      // Y成分で判定（マウスの上下は、ワールド座標のY成分のマイナス方向）
      float buildingY0 = buildingCenterPos.z - buildingSize.y * 0.5f;
      float buildingY1 = buildingCenterPos.z + buildingSize.y * 0.5f;

      // ワールド座標での当たり判定   
      if (buildingX0 <= (cellPos.x - GridWidth / 2) && buildingX1 >= (cellPos.x + GridWidth / 2) && buildingY0 <= (cellPos.z - GridLength / 2) && buildingY1 >= (cellPos.z + GridLength / 2))
      {
        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// Normal handles taps, holds and NPCs; Coins is entered when a tap yields coins and lets the
  /// drag touch further buildings.
  /// </summary>
  EInputState inputState = EInputState.Normal;
  enum EInputState
  {
    Normal,
    Coins,
  }

  private void UpdateInput()
  {
    switch (inputState)
    {
      case EInputState.Normal:
        InputNormal();
        break;
      case EInputState.Coins:
        InputCoins();
        break;
    }
  }
  void ResetBuildingInput()
  {
    touchingBuildingID = -1;
    inputTime = 0.0f;
    TouchedBuilding = null;
  }
  HomeScene homeScene;
  /// <summary>
  /// Per-frame handling in the normal state. Guards come first; then an NPC hit takes priority;
  /// then buildings are hit-tested for taps and for a hold that opens the card detail.
  /// </summary>
  private void InputNormal()
  {
    if(homeScene == null)
      homeScene = Engine.SceneBase as HomeScene;

    // During a tutorial, building input is fully reset every frame.
    if (EngineSingleton<Machikoro.TutorialManager>.Instance.IsPlaying)
    {
      ResetBuildingInput();
      return;
    }

    // Input needs enabled actors (or a team town) and IsEnableInput.
    if ((!ActorManager.IsEnable && !IsTeamTown) || !IsEnableInput)
    {
      ResetBuildingInput();
      return;
    }

    // During a fade an NPC highlight is dropped without opening its comment.
    if(homeScene && homeScene.IsFadeParts())
    {
      if (HitNpcIndex >= 0)
      {
        ActorManager.SetActorTouched(HitNpcIndex, false);
        HitNpcIndex = -1;
      }
      return;
    }

    // Releasing the touch on an NPC opens its comment and clears the highlight.
    if (InputManager.IsInputEnded(0) || InputManager.InputCount == 0)
    {
      // Input終わったらコメント出す
      if (HitNpcIndex >= 0)
      {
        ActorManager.OpenActorComment(HitNpcIndex);
        ActorManager.SetActorTouched(HitNpcIndex, false);
        HitNpcIndex = -1;
      }
    }

    // With no input, touch state, card-detail flag and scrolling flag all reset.
    if (InputManager.IsInputNone(0))
    {
      ResetBuildingInput();

      IsCardDetail = false;

      IsTownScrolle = false;

      return;
    }

    bool isBegan = InputManager.IsInputBegan(0);
    bool isEnded = InputManager.IsInputEnded(0);

    Vector3 screenPos = (Vector3)InputManager.GetPosition(0);
    Ray inputRay = Engine.MainCamera.Camera.ScreenPointToRay(screenPos);

    IsTownScrolle = true;

    int prevHitNpc = HitNpcIndex;

    if (isEnded || InputManager.InputCount == 0)
    {
      if (HitNpcIndex >= 0)
      {
        ActorManager.OpenActorComment(HitNpcIndex);
        ActorManager.SetActorTouched(HitNpcIndex, false);
        HitNpcIndex = -1;
      }
    }
    else if (UpdateInputNpc(ref inputRay))
    {
      ResetBuildingInput();

      if (prevHitNpc < 0)
        ActorManager.SetActorTouched(HitNpcIndex, true);
      return;
    }

    int hitIndex = -1;
    if (!isEnded)
    {
      // Y成分で画面座標からワールド座標に変換するならこれ
      Vector3 worldMousePosition = new Vector3(0.0f, 0.05f, (float)0.0f);
      Vector3 subWorldMouse = worldMousePosition - inputRay.origin;
      float rayLength = (worldMousePosition.y - inputRay.origin.y) / inputRay.direction.y;
      Vector3 calculationWorldMousePosition = inputRay.GetPoint(rayLength);


      // The first building in list order whose footprint contains the point wins.
      for (int b = 0; b < buildingList.Count; ++b)
      {
        Vector2 buildingSize = GetBuildingSize(b);
        Vector3 buildingCenterPos = GetBuildingPos(b);

        // X成分で判定
        float buildingX0 = buildingCenterPos.x - buildingSize.x * 0.5f;
        float buildingX1 = buildingCenterPos.x + buildingSize.x * 0.5f;
        // Y成分で判定（マウスの上下は、ワールド座標のY成分のマイナス方向）
        float buildingY0 = buildingCenterPos.z - buildingSize.y * 0.5f;
        float buildingY1 = buildingCenterPos.z + buildingSize.y * 0.5f;

        // ワールド座標での当たり判定   
        if (buildingX0 <= calculationWorldMousePosition.x && buildingX1 >= calculationWorldMousePosition.x && buildingY0 <= calculationWorldMousePosition.z && buildingY1 >= calculationWorldMousePosition.z)
        {
          hitIndex = b;
          break;
        }
      }
    }

    float cardDetailBeginHoldTime = 0.5f;


    if (hitIndex >= 0)
    {
      GameObject go = buildingList[hitIndex].gameObject;

      // A new building resets the hold timer; only the first frame of a touch counts as a tap, and
      // coins from it switch to the coins state.
      if (touchingBuildingID != hitIndex)
      {
        inputTime = 0.0f;

        if (isBegan)
        {
          // taptap
          int coins = buildingList[hitIndex].Touch();
          TouchedBuilding = buildingList[hitIndex];
          if (coins > 0)
          {
            inputState = EInputState.Coins;
          }
        }
      }
      else if (inputTime >= cardDetailBeginHoldTime)
      {
        // After a 0.5 second hold on one building the card detail opens once; IsCardDetail blocks
        // repeats until the touch ends, and team towns never open it.
        if(IsTeamTown == false && IsCardDetail == false){
          // カード詳細へ
          Machikoro.CardViewModel cardView = buildingList[hitIndex].CardData;

          CardDetailPopup p = EngineSingleton<UIManager>.Instance. GetBuildingWindow();
          if (cardView != null)
          {
            p.ShowMenu(CardDetailBase.SoundMode.Anytime);
            p.SetCard(cardView, false);
          }
          IsCardDetail = true;
        }
      }

      // Hold time only builds up while the touch stays over a building; leaving resets
      // touchingBuildingID to -1, so returning restarts the count.
      inputTime += Engine.GameDeltaTime;
    }

    touchingBuildingID = hitIndex;
  }
  /// <summary>
  /// Coins state: while the touch lasts, each building the drag enters is touched once. Release,
  /// disabled input or a fade returns to the normal state.
  /// </summary>
  private void InputCoins()
  {
    if (!IsEnableInput || InputManager.IsInputNone(0, true) || (homeScene && homeScene.IsFadeParts()))
    {
      inputState = EInputState.Normal;
      touchingBuildingID = -1;
      inputTime = 0.0f;
      TouchedBuilding = null;
      return;
    }

    bool isBegan = InputManager.IsInputBegan(0);
    bool isEnded = InputManager.IsInputEnded(0);

    Vector3 screenPos = (Vector3)InputManager.GetPosition(0);
    Ray inputRay = Engine.MainCamera.Camera.ScreenPointToRay(screenPos);

    CreateTownCameraController spc = Engine.SceneRoot.GetComponentInChildren<CreateTownCameraController>();
    // Camera input is ignored each frame in this state, so dragging does not scroll the view.
    if (spc != null) spc.IgnoreInput();

    int hitIndex = -1;
    // Hit tests run only on frames that neither begin nor end the touch.
    if (!isBegan && !isEnded)
    {
      // Y成分で画面座標からワールド座標に変換するならこれ
      Vector3 worldMousePosition = new Vector3(0.0f, 0.05f, (float)0.0f);
      Vector3 subWorldMouse = worldMousePosition - inputRay.origin;
      float rayLength = (worldMousePosition.y - inputRay.origin.y) / inputRay.direction.y;
      Vector3 calculationWorldMousePosition = inputRay.GetPoint(rayLength);


      for (int b = 0; b < buildingList.Count; ++b)
      {
        Vector2 buildingSize = GetBuildingSize(b);
        Vector3 buildingCenterPos = GetBuildingPos(b);

        // X成分で判定
        float buildingX0 = buildingCenterPos.x - buildingSize.x * 0.5f;
        float buildingX1 = buildingCenterPos.x + buildingSize.x * 0.5f;
        // Y成分で判定（マウスの上下は、ワールド座標のY成分のマイナス方向）
        float buildingY0 = buildingCenterPos.z - buildingSize.y * 0.5f;
        float buildingY1 = buildingCenterPos.z + buildingSize.y * 0.5f;

        // ワールド座標での当たり判定   
        if (buildingX0 <= calculationWorldMousePosition.x && buildingX1 >= calculationWorldMousePosition.x && buildingY0 <= calculationWorldMousePosition.z && buildingY1 >= calculationWorldMousePosition.z)
        {
          hitIndex = b;
          break;
        }
      }
    }

    if (hitIndex >= 0)
    {
      GameObject go = buildingList[hitIndex].gameObject;

      if (touchingBuildingID != hitIndex)
      {
        buildingList[hitIndex].Touch();

        inputTime = 0.0f;
      }
    }

    touchingBuildingID = hitIndex;
  }

  /// <summary>
  /// Casts the touch ray 100 units through physics; the hit counts only if the actor manager maps
  /// the object to an NPC.
  /// </summary>
  private bool UpdateInputNpc(ref Ray inputRay)
  {
    if (!ActorManager.IsEnable || InputManager.IsInputNone(0))
      return false;

    Vector3 worldMouse = inputRay.origin + inputRay.direction * 100.0f;

    RaycastHit hit;
    if (Physics.Raycast(inputRay, out hit, 100.0f))
    {
      int actorIndex = ActorManager.TouchedActor(hit.transform.gameObject);
      TownNpcController actor = ActorManager.GetNpc(actorIndex);
      if (actor == null)
        return false;
      HitAvatarId = actor.GetAvatarId();
      HitNpcIndex = actorIndex;

      return true;
    }
    return false;
  }

  /// <summary>
  /// Takes the first material found in a temporary instance of the tile prefab, destroys the
  /// instance, then reapplies the material to every live cell and forces its UVs to redraw.
  /// </summary>
  public void ChangeTileTexture(GameObject tilePrefab)
  {
    if (tilePrefab == null)
      return;

		GameObject dat = EngineBehaviour.InstantiatePrefab(tilePrefab);
		MeshRenderer[] renderes = dat.GetComponentsInChildren<MeshRenderer>(true);
		foreach (var i in renderes)
		{
			if (i.material != null)
			{
				tilesMaterial = i.material;
				tilesTexture = tilesMaterial.mainTexture;
				break;
			}
		}
		GameObject.DestroyObject(dat);

    for (int y = 0; y < gridHeightNum; y++)
    {
      for (int x = 0; x < gridWidthNum; x++)
      {
        if (grids[x, y].GameObject == null) continue;

        MeshRenderer mr = grids[x, y].tileMeshRenderer;
        mr.material = tilesMaterial;

        ERoadType road = GetGridFileID(x, y);
        ChangeGridType(x, y, road, grids[x, y].gridType, grids[x, y].rotation, true);
      }
    }
  }

  /// <summary>
  /// The three checks below forward to RoadTypeUtils.
  /// </summary>
  public bool IsRoad(ERoadType type)
  {
    return RoadTypeUtils.IsRoad(type);
  }

  public bool IsNormalRoad(ERoadType type)
  {
    return RoadTypeUtils.IsNormalRoad(type);
  }

  public bool IsRail(ERoadType type)
  {
    return RoadTypeUtils.IsRail(type);
  }

  /// <summary>
  /// The base class gets the button first; the clock button toggles between normal and fast town
  /// time.
  /// </summary>
  public override bool ButtonClicked(UI.ButtonBase buttonPressed)
  {
    if (base.ButtonClicked(buttonPressed))
    {
      return true;
    }

    switch (buttonPressed.ButtonID)
    {
      case EButtonID.Machi_TownClockButton:
        AudioManager.PlaySystemSound(ESystemSound.Tap_Button, 1.0f);
        var homeMenuUi = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
        if (homeMenuUi != null && homeMenuUi.TownClockRoot != null)
        {
          ChangeTownTimeSpeed(!homeMenuUi.TownClockRoot.IsSpeedNormal);
        }
        return true;
    }
    return false;
  }

  /// <summary>
  /// Updates the clock button, then reads the clock back: if it reports IsSpeedNormal false the
  /// rate becomes 15, otherwise 1, and building animations follow. Without the clock UI nothing
  /// changes.
  /// </summary>
  private void ChangeTownTimeSpeed(bool normalSpeed)
  {
    var homeMenuUi = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
    if (homeMenuUi != null && homeMenuUi.TownClockRoot != null)
    {
      homeMenuUi.TownClockRoot.SetButtonType(normalSpeed);
      bool normal = !homeMenuUi.TownClockRoot.IsSpeedNormal;
      if (normal)
      {
        TimeManager.FastForwardRate = 15.0f;
      }
      else
      {
        TimeManager.FastForwardRate = 1.0f;
      }
      ChangeSpeedAllBuilding(TimeManager.FastForwardRate);
    }
  }
}
