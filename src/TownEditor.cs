/*
 * Keeps an editable town grid in step with the player's touches and the editor's UI. Buildings are
 * drawn either as their real models in the town or as flat card "icons", and `buildingIconList` is
 * indexed by the same building index `townBase` uses. Every frame `Update` sends a touch start to
 * `ExecInputBegin` and a held touch to `ExecInput`; a release snaps a dragged building into the
 * grid or turns a tapped road cell back to base. Road strokes and building drags share the
 * hit-cell fields and `isReqUpdate`. `UpdateGrid` then rebuilds the grid connections once per
 * frame when they are requested.
 */
using System.Collections.Generic;
using UnityEngine;
using TownCreation;
using UI;

public class TownEditor : EngineBehaviour
{
    public enum EEditorMode
    {
        None,
        Road,
        Building,
        Decoration
    }

    public enum ViewMode
    {
        Normal,
        Preview
    }

    public const int GridWidthNum = 15;
    public const int GridHeightNum = 12;

    /// <summary>
    /// Written into each overlapping icon's `_AddColor` by `UpdateAllIconBuildingsMaterialColor`.
    /// </summary>
    public Color ErrorColor;
    /// <summary>
    /// Height given to every snapped building and icon; a dragged building sits 2 units above it.
    /// </summary>
    public float BuildingY;
    public GameObject TownPrefab;
    TownBase townBase = null;
    public GameObject CursorPrefab;
    TownEditorBuildingCursor buildingCursor = null;
    /// <summary>
    /// False while the selected building is loose (being dragged or nudged); the next release in
    /// `Update` snaps it into the grid and sets this back to true.
    /// </summary>
    bool isStickedBuilding = false;
    /// <summary>
    /// Set when a cursor button is pressed, and passed to `InputManager.IsInputNone` so that touch
    /// does not count as a drag; it is cleared on release.
    /// </summary>
    bool initialTouchUI = false;
    /// <summary>
    /// Seconds left during which drags and building picks are skipped; `ButtonClicked` sets it to
    /// 0.5 and `Update` counts it down by `Engine.GameDeltaTime`.
    /// </summary>
    float ignoreBuildingInputTime = 0;
    /// <summary>
    /// Screen position of the touch that selected the building; `ExecInput` compares the current
    /// position against it for its 30-pixel card check.
    /// </summary>
    private Vector2 startTouchPos;
    //--------------
    bool isIniailized = false;
    /// <summary>
    /// Grid cell under the pointer on the last frame whose raycast landed inside the grid; road
    /// edits and the tap-to-erase check read it.
    /// </summary>
    int hitGridX;
    int hitGridY;
    EEditorMode editMode;
    /// <summary>
    /// Road type being painted in the current stroke; `ExecInputBegin` sets it to `Type_None` and
    /// the first move of the stroke restores it from `reqTargetRoadFileID`.
    /// </summary>
    Machikoro.ERoadType targetRoadFileID;
    /// <summary>
    /// Road type the editor was asked to paint by `StartCreateRoadMode`.
    /// </summary>
    Machikoro.ERoadType reqTargetRoadFileID;
    /// <summary>
    /// Set by any grid or building change so that `UpdateGrid` rebuilds connections at the end of
    /// that frame.
    /// </summary>
    bool isReqUpdate;
    bool isDisableEditRoad = false;
    /// <summary>
    /// Makes `ExecInput` skip exactly one frame, because `Update` clears it after handling input.
    /// </summary>
    bool isWaitInput;

    public int currentSelectBuildingID = -1;
    bool isBuildIconVisible = true;

    /// <summary>
    /// One entry per town building, at the same index `townBase` uses; `GetIconDataFromTownBaseID`
    /// relies on that alignment.
    /// </summary>
    private List<BuildingIconData> buildingIconList = new List<BuildingIconData>();
    /// <summary>
    /// Per-stroke marks of cells already painted; `ExecInputBegin` zeroes them when a road stroke
    /// starts.
    /// </summary>
    int[,] roadInputCount = new int[TownEditor.GridWidthNum, TownEditor.GridHeightNum];
    /// <summary>
    /// Cell where a road stroke began, kept only when that cell already held the requested non-base
    /// road; -1 otherwise.
    /// </summary>
    int startHitGridY = -1;
    int startHitGridX = -1;
    /// <summary>
    /// One-frame request to skip all input handling in `Update`; it is cleared at the end of that
    /// frame.
    /// </summary>
    bool isReqIgnoreInput = false;

    /// <summary>
    /// Shows or hides the whole town view together: the town object, the main camera, the town UI
    /// canvas and the home footer menu. Each UI part is skipped when it is missing.
    /// </summary>
    public void SetTownActive(bool set)
    {
        if (townBase != null)
        {
            townBase.SetActive(set);
        }

        // NOTE: town modeはメインカメラでみている
        //       細かいステートで変えたほうがわかりやすいかもしれないが、always onにしただけだと、大きな影響ないのでとりあえずハードコードしておく
        Engine.SetEnbaleMainCamera(set);

        GameObject canvasRoot = EngineSingleton<UIManager>.Instance.GetTownUICanvas();
        if (canvasRoot != null)
        {
            canvasRoot.gameObject.SetActive(set);
        }

        var homeMenuUi = EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
        if ( homeMenuUi != null
            && homeMenuUi.FooterMenuRoot != null )
        {
            if (set)
            {
                homeMenuUi.FooterMenuRoot.ShowMenu();
            }
            else
            {
                homeMenuUi.FooterMenuRoot.HideMenu();
            }
        }
    }

    public int MapType
    {
        get
        {
            return townBase.MapType;
        }
    }

    public float CurrentTime
    {
        get
        {
            return townBase.CurrentTime;
        }
    }
    public void SetCurrentTime(float time)
    {
        townBase.SetCurrentTime(time);
    }

    public bool IsBuildIconVisible
    {
        get { return isBuildIconVisible; }
    }
    public bool IsTownDirty { get; set; }
    public int HitAvatarId
    {
        get {
            // With no town yet, -1 stands for "no avatar hit".
            if (townBase == null)
            {
                return -1;
            }
            return townBase.HitAvatarId;
        }
    }

    public void ResetHitAvatarID()
    {
        if (townBase == null)
        {
            return;
        }

        townBase.ResetHitAvatarId(true);
    }

    public void EnableTownInput(bool set)
    {
        townBase.IsEnableInput = set;
    }

	public void WaitInput()
	{
		isWaitInput = true;
	}

	public TownBase GetTownBase()
	{
		return townBase;
	}
    public void IgnoreInput()
    {
        isReqIgnoreInput = true;
    }

    // Use this for initialization
    void Start()
    {
        // Building mode with nothing selected is the starting state; the grid itself is created on
        // the first `Update`, not here.
        isReqIgnoreInput = false;
        isIniailized = false;
        GameObject townObj = InstantiatePrefab(TownPrefab, gameObject, true);
        townBase = townObj.GetComponentInChildren<TownBase>();

        GameObject cursorObj = InstantiatePrefab(CursorPrefab, gameObject, true);
        buildingCursor = cursorObj.GetComponentInChildren<TownEditorBuildingCursor>(true);

        // Lets the cursor's arrow buttons reach `ButtonPressed` and `ButtonClicked`.
        RegisterButtons(cursorObj);

        editMode = EEditorMode.Building;

        ResetTargetGridInfo();

        targetRoadFileID = Machikoro.ERoadType.Type_Road;
        reqTargetRoadFileID = targetRoadFileID;
        isReqUpdate = false;
        isWaitInput = false;
        isStickedBuilding = true;

        // `buildingCursor` is already set at this point, so the deselect path can hide it.
        SetSelectedBuilding(-1);
    }

    // Update is called once per frame
    void Update()
    {
        // The first frame only creates the 15 x 12 grid and returns, so input handling starts on
        // the next frame.
        if (!isIniailized)
        {
            townBase.CreateTownBase(TownEditor.GridWidthNum, TownEditor.GridHeightNum);
            isIniailized = true;
            return;
        }

        // In `None` mode, or while an ignore request is pending, touches are not read; only the
        // flags and the timer at the end are updated.
        if (editMode != EEditorMode.None
            && !isReqIgnoreInput)
        {
            if (InputManager.IsInputBegan(0))
            {
                ExecInputBegin();
            }
            else if (!InputManager.IsInputNone(0, initialTouchUI))
            {
                ExecInput();
            }
            else
            {
                // No touch is active: this is the release frame or idle time, so stroke and drag
                // state is settled here.
                isDisableEditRoad = false;
                initialTouchUI = false;
                // A building that was dragged or nudged is snapped into a cell on release, overlap
                // colours are refreshed and the town is marked dirty.
                if (!isStickedBuilding && currentSelectBuildingID >= 0)
                {
                    buildingCursor.EnableTouch(true);
                    StickBuldingInMasu(currentSelectBuildingID);
                    UpdateAllIconBuildingsMaterialColor();
                    isStickedBuilding = true;
                    IsTownDirty = true;
                    isReqUpdate = true;

                    // MEMO: 処理タイミング的にこのクラス(TownEditor)からFindObjectなどでカメラを取得できないので例外的に
                    CreateTownCameraController camController = Engine.SceneRoot.GetComponentInChildren<CreateTownCameraController>();
                    camController.SetInterpRate(0.75f);
                }
                // A road stroke that began on a cell of the requested type and ended on that same
                // cell is a tap, and the tap turns the cell back to base. For example, touch down
                // and release on (3,4) clears it, while dragging to (3,5) and back still ends on
                // (3,4) and also clears it.
                if (startHitGridY >= 0)
                {
                    if (startHitGridY == hitGridY && startHitGridX == hitGridX)
                    {
                        targetRoadFileID = Machikoro.ERoadType.Type_Base;
                        townBase.ChangeGridType(hitGridX, hitGridY, targetRoadFileID, EConnectType.N0S0E0W0, ERotation.Deg90);
                        isReqUpdate = true;
                        startHitGridY = -1;
                        IsTownDirty = true;
                    }
                    startHitGridY = -1;
                }

                // Hides the card on any release frame while a building is selected, as well as on
                // idle frames.
                if (currentSelectBuildingID >= 0)
                {
                    BattleCard battleCard = EngineSingleton<UIManager>.Instance.GetBattleCard();
                    battleCard.HideCard(0);
                }
            }
            // Runs every frame while editing, but does work only when `isReqUpdate` was set.
            UpdateGrid();
        }

        isWaitInput = false;
        isReqIgnoreInput = false;
        // Counts the nudge window down toward zero; it can go slightly negative, and that is
        // treated the same as zero.
        if (ignoreBuildingInputTime > 0.0f)
        {
            ignoreBuildingInputTime -= Engine.GameDeltaTime;
        }
    }

    public bool IsEdit()
    {
        // Road mode always counts as editing, `None` never does, and other modes count only while
        // a building is selected.
        if (editMode == EEditorMode.Road)
            return true;
        if (editMode == EEditorMode.None)
            return false;
        if (currentSelectBuildingID < 0)
            return false;

        return true;
    }

	public bool IsRoadMode()
	{
		return editMode == EEditorMode.Road;
	}

    public bool IsBuildingSelected()
    {
        return currentSelectBuildingID >= 0;
    }

    public bool CanPutOnCurrentSelectBuilding()
    {
        // Tests the cell the building would snap to, not where it is being dragged.
        Vector3 buildPos = townBase.GetBuildingPos(currentSelectBuildingID);
        GetStickBuldingInMasuPos(currentSelectBuildingID, out buildPos);
        return CanPutOnBuilding(currentSelectBuildingID, buildPos);
    }

    public bool CanPutOnBuildingCurrentPos(int checkBuildingID)
    {
        return CanPutOnBuilding(checkBuildingID, townBase.GetBuildingPos(checkBuildingID));
    }

    /// <summary>
    /// Returns false when the footprint centred at `buildPos` strictly overlaps any other building
    /// on the x/z plane. Edges that only touch pass: two 5-wide buildings at x 0 and x 5 meet at
    /// 2.5, and 2.5 &lt; 2.5 is false, so there is no overlap. The building's own index is skipped,
    /// so it never blocks itself.
    /// </summary>
    public bool CanPutOnBuilding(int checkBuildingID, Vector3 buildPos)
    {
        Vector2 checkBuildingSize = townBase.GetBuildingSize(checkBuildingID);
        float myHarfW = checkBuildingSize.x / 2;
        float myHarfH = checkBuildingSize.y / 2;

        int putFailedIndex = -1;
        for (int i = 0; i < townBase.GetBuildingCount(); ++i)
        {
            if(i == checkBuildingID)
            {
                continue;
            }

            Vector2 otherBuildingSize = townBase.GetBuildingSize(i);
            float otherHarfW = otherBuildingSize.x / 2;
            float otherHarfH = otherBuildingSize.y / 2;
            Vector3 otherBuildingPos = townBase.GetBuildingPos(i);

            if (buildPos.x - myHarfW < otherBuildingPos.x + otherHarfW &&
                buildPos.x + myHarfW > otherBuildingPos.x - otherHarfW &&
                buildPos.z - myHarfH < otherBuildingPos.z + otherHarfH &&
                buildPos.z + myHarfH > otherBuildingPos.z - otherHarfH)
            {
                putFailedIndex = i;
                break;
            }
        }
        return (putFailedIndex < 0);
    }

    public void ResetTargetGridInfo()
    {
        // Both the working and the requested road type go back to base, so a later stroke paints
        // base cells until `StartCreateRoadMode` is called.
        targetRoadFileID = Machikoro.ERoadType.Type_Base;
        reqTargetRoadFileID = targetRoadFileID;
    }
    //---------------------
    //---------------------
    public Machikoro.ERoadType GetTargetRoadFileID()
	{
		return targetRoadFileID;
	}
    //---------------------
    //src内のグリッドデータを通常盤に設定
    public void ResetGridDataAll()
    {
        for (int y = 0; y < TownEditor.GridHeightNum; ++y)
        {
            for (int x = 0; x < TownEditor.GridWidthNum; ++x)
            {
                townBase.ChangeGridType(x, y, Machikoro.ERoadType.Type_Base, EConnectType.Empty, ERotation.Deg0);
            }
        }
    }
    //---------------------
    public bool ResetTown(TownData townData, TownNpcActorManager.SceneType sceneType = TownNpcActorManager.SceneType.TopScene)
    {
        // Runs the coroutine to completion within this call, so it returns only after the town and
        // icons are rebuilt.
        var itr = ResetTownCoroutine(townData, sceneType);
        while (itr.MoveNext()) ;     //同期
        return true;
    }
    public System.Collections.IEnumerator ResetTownCoroutine(TownData townData, TownNpcActorManager.SceneType sceneType = TownNpcActorManager.SceneType.TopScene)
    {
        // Marks the editor as initialised so that `Update` does not call `CreateTownBase` again
        // over the loaded town.
        isIniailized = true;
        isBuildIconVisible = true;

        // The icon list is cleared first so that `BuildToIconBuilding` below appends icons in
        // building order and their indexes match `townBase`.
        DeleteAllIconBuilding();
        yield return null;

        // Advances the town's own reset one step per frame.
        var itr = townBase.ResetTownCoroutine(townData, sceneType);
        while ( itr.MoveNext() )
        {
            yield return null;
        }

        int buildingCount = townBase.GetBuildingCount();
        for (int buildingID = 0; buildingID < buildingCount; ++buildingID)
        {
            BuildToIconBuilding(buildingID);
        }
        yield return null;

        if (editMode == EEditorMode.None)
        {
            StartGetUpAllBuilding(true, sceneType);
            yield return null;
        }

        SetSelectedBuilding(-1);

        // Outside None mode the real buildings are hidden afterwards and the icons stay visible.
        // The None-mode raise above is kept.
        if (editMode != EEditorMode.None)
        {
            townBase.SetVisibleAllBuiding(false);
        }
        UpdateAllIconBuildingsMaterialColor();

        // Frees the assets and memory left behind by the destroyed old buildings and icons.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
    public void UpdateMyNpcInfo()
    {
        townBase.UpdateMyNpcInfo();
    }
    public TownData ConvertCurrentTownToTownData()
    {
        // Returns null until the grid exists.
        if (!isIniailized)
        {
            return null;
        }
        // Writes the current grid and building positions into the client's current town data
        // object and returns that object.
        TownData townData = Machikoro.MachikoroClient.ViewModel.CurrentTownData;
        for (int y = 0; y < townData.Height; ++y)
        {
            for (int x = 0; x < townData.Width; ++x)
            {
                Machikoro.ERoadType fileID = townBase.GetGridFileID(x, y);
                TownCreation.EConnectType connectType = townBase.GetGridType(x, y);
                // Rotation is stored as a quarter-turn count: a y rotation of 270 becomes 3. The
                // float is cast to int before dividing.
                float r = townBase.GetGridRotateY(x, y);
                int ri = (int)r / 90;
                TownCreation.ERotation rot = (TownCreation.ERotation)ri;
                townData.SetTileData(x, y, new TownCreation.STileData(fileID, connectType, rot));
            }
        }
        int buildingCount = townBase.GetBuildingCount();

        for (int i = 0; i < buildingCount; ++i)
        {
            Machikoro.CardViewModel cardData = townBase.GetCardData(i);
            // Stored building positions are the grid cell of the footprint's corner, worked out
            // from the building's centre and its width and depth in cells.
            Vector2 gridPos = townBase.BuildingCenterPosToGridPos(townBase.GetBuildingPos(i), cardData.Town.Width, cardData.Town.Depth);

            bool isFound = false;
            // Buildings already listed are matched by `UniqueId` and only have their cell updated;
            // any other building is appended as a new entry.
            for (int j = 0; j < townData.BuildingList.Count; ++j)
            {
                if (townData.BuildingList[j].id == cardData.UniqueId)
                {
                    isFound = true;
                    townData.BuildingList[j].x = (int)gridPos.x;
                    townData.BuildingList[j].y = (int)gridPos.y;
                    break;
                }
            }
            if (!isFound)
            {
                Machikoro.Model.CardModel newCardData = new Machikoro.Model.CardModel();
                newCardData.id = cardData.UniqueId;
                newCardData.x = (int)gridPos.x;
                newCardData.y = (int)gridPos.y;
                townData.BuildingList.Add(newCardData);
            }
        }
        return townData;
    }

    public int GetBuildingCount()
    {
        return townBase.GetBuildingCount();
    }
    public Machikoro.CardViewModel GetBuildingInfo(int index)
    {
        return townBase.GetCardData(index);
    }
    //--------------
    // どれかのビルとが重なっているか
    public bool IsBuildingOverlap()
    {
        // Checks every building against all the others, so the cost grows with the square of the
        // building count.
        for (int x = 0; x < townBase.GetBuildingCount(); ++x)
        {
            if (CanPutOnBuildingCurrentPos(x) == false)
            {
                return true;
            }
        }
        return false;
    }
    //--------------
    public void SetShowTownCoin(bool set)
    {
        townBase.SetShowCoins(set);
    }
    //--------------
    public void StartNoneMode(bool withEffect, TownNpcActorManager.SceneType sceneType, ViewMode viewMode, int startTime = -1)
    {
        // Viewing mode: the real buildings are shown instead of icons and raised, NPCs roam only
        // in `Normal` view, and the editor's collider is switched off.
        editMode = EEditorMode.None;
        SetSelectedBuilding(-1);

        SetVisibleBuilding(true);
        // -1 keeps the town's current time.
        if (startTime != -1)
        {
            townBase.ResetTime(startTime);
        }
        StartGetUpAllBuilding(true, sceneType, viewMode == ViewMode.Normal);

        BoxCollider editerCollider = transform.GetComponent<BoxCollider>();
        if (editerCollider != null)
        {
            editerCollider.enabled = false;
        }
    }
    void SetVisibleBuilding(bool isVisible)
    {
        // The real buildings and their icons are always shown opposite to each other.
        SetVisibleAllIconBuilding(!isVisible);
        townBase.SetVisibleAllBuiding(isVisible);
    }
    void StartGetUpAllBuilding(bool withEffect, TownNpcActorManager.SceneType sceneType, bool isEnablePeaple = true)
    {
        SetVisibleBuilding(true);
        if (isEnablePeaple)
        {
            townBase.StartAllPeopleFreeMode(sceneType, true);
        }
        StartGetUpAllBuildingAnimation(withEffect);
    }
    void StartGetUpAllBuildingAnimation(bool withEffect)
	{
		townBase.GetUpAllBuiding(withEffect);
	}
    public void StartCreateRoadMode(Machikoro.ERoadType reqFileID)
    {
        // Hides the real buildings and drops any selection so that strokes only touch the grid.
        editMode = EEditorMode.Road;
        targetRoadFileID = reqFileID;
        reqTargetRoadFileID = targetRoadFileID;
        townBase.SetVisibleAllBuiding(false);
        SetSelectedBuilding(-1);
    }
    /// <summary>
    /// An index outside the building range deselects. Any previously selected building is snapped
    /// into the grid first, and the card and cursor are hidden. A valid index selects that
    /// building, records the touch position for the drag threshold and shows its card.
    /// </summary>
    public void SetSelectedBuilding(int buildingID)
    {
        BattleCard battleCard = EngineSingleton<UIManager>.Instance.GetBattleCard();

        if (buildingID < 0 || buildingID >= townBase.GetBuildingCount())
        {
            if (currentSelectBuildingID != -1)
            {
                StickBuldingInMasu(currentSelectBuildingID);
                UpdateAllIconBuildingsMaterialColor();
            }

            currentSelectBuildingID = -1;
            battleCard.HideCard(0); // ホーム画面でも2回目以降挙動不正になるので10時間以上かかったバグ対処.今後同じようなカード表示をしたい場合も挙動が心配な場合はこの辺りを疑ってください
            if (buildingCursor != null)
            {
                buildingCursor.SetVisible(false);
            }
        }
        else
        {
            currentSelectBuildingID = buildingID;
            startTouchPos = InputManager.GetPosition(0);
            AudioManager.PlaySystemSound(604, 1f, false);

            BuildingIconData iconData = GetIconDataFromTownBaseID(currentSelectBuildingID);
            if (iconData != null && iconData.cardData != null)
            {
                battleCard.SetCard(iconData.cardData, false);
                battleCard.ShowDeckInfo(true);
            }
        }
    }

    /// <summary>
    /// Switches to icon editing: people are banned, real buildings are lowered and hidden, and
    /// icons are shown unless hidden by `SetBuildingsVisible`.
    /// </summary>
    public void StartMoveBuildingMode(int buildingID = -1)
    {
        if (townBase != null)
        {
            townBase.BanAllPeople();
            townBase.DownAllBuiding();
            townBase.SetVisibleAllBuiding(false);
            SetVisibleAllIconBuilding(isBuildIconVisible);
        }

        // The collider switched off by `StartNoneMode` comes back on only when entering from
        // another mode.
        if (editMode != EEditorMode.Building)
        {
            BoxCollider editerCollider = transform.GetComponent<BoxCollider>();
            if (editerCollider != null)
            {
                editerCollider.enabled = true;
            }
        }

        // The picked building counts as loose, so the next release snaps it even if it was not
        // moved.
        isStickedBuilding = false;
        SetSelectedBuilding(buildingID);
        if (buildingID < 0 || buildingID >= townBase.GetBuildingCount())
        {
            editMode = EEditorMode.Building;
            return;
        }
        editMode = EEditorMode.Building;
    }
    public void EndMoveBuildingMode()
    {
        SetSelectedBuilding(-1);
        editMode = EEditorMode.Building;
    }
    public void DeleteAllBuilding()
    {
        townBase.DeleteAllBuilding();
        DeleteAllIconBuilding();
        SetSelectedBuilding(-1);
        return;
    }
    //---------------------
    void UpdateBuildingPos(int buildingID, Vector3 pos)
    {
        // The icon and the town building are moved together, so drags, overlap checks and saving
        // all see one position.
        SetIconBuildingPos(buildingID, pos);
        townBase.SetBuildingPos(buildingID, pos);
    }
    void StickBuldingInMasu(int buildingID)
    {
        // Snaps by moving the building to its snapped centre and then placing the cursor on the
        // position the town reports back.
        Vector3 stickPos = Vector3.zero;
        if (!GetStickBuldingInMasuPos(buildingID, out stickPos))
        {
            return;
        }
        UpdateBuildingPos(buildingID, stickPos);
        stickPos = townBase.GetBuildingPos(buildingID);
        buildingCursor.SetPosition(stickPos);
    }
    void SetBuildingInMasu(int buildingID, Vector2 gridPos)
    {
        // Places a building so that its top-left cell is `gridPos`, at height `BuildingY`;
        // `ButtonClicked` uses it for arrow nudges.
        int usingGridWidth = townBase.GetBuildingWidth(buildingID);
        int usingGridHeight = townBase.GetBuildingHeight(buildingID);
        Vector3 pos = townBase.GridPosToBuidlingCenterPos(gridPos, usingGridWidth, usingGridHeight);
        pos.y = BuildingY;
        UpdateBuildingPos(buildingID, pos);
        pos = townBase.GetBuildingPos(buildingID);
        buildingCursor.SetPosition(pos);
    }
    bool GetStickBuldingInMasuPos(int buildingID, out Vector3 retPos)
    {
        // Snaps a building's top-left footprint corner to the nearest grid line inside bounds and
        // returns the matching centre. Rows and columns run from 0 to count minus footprint: a
        // 2-deep building on 12 rows can start at rows 0 to 10.
        int usingGridWidth = townBase.GetBuildingWidth(buildingID);
        int usingGridHeight = townBase.GetBuildingHeight(buildingID);
        float usingWidth = 0;
        float usingHeight = 0;
        {
            Vector2 buildingSize = townBase.GetBuildingSize(buildingID);
            usingWidth = buildingSize.x * 0.5f;
            usingHeight = buildingSize.y * 0.5f;
        }
        //---------
        Vector3 OffsetAABBfromCenter = new Vector3(-usingWidth, 0, usingHeight);
        //------
		Vector3 GridOffset = new Vector3(-1.25f, 0, 1.25f);
        // Both offsets and the 2.5 divisor below assume 2.5-unit cells: half a cell back from a
        // cell centre gives that cell's top-left corner.
        Vector3 targeBuildingCenterPos = townBase.GetBuildingPos(buildingID);
        Vector3 posLeftTop = targeBuildingCenterPos + OffsetAABBfromCenter;       // AABBの左上角の座標
        //-------
        int offsetGridHeight = usingGridHeight;
        int offsetGridWidth = usingGridWidth;
        //-------
        int gridBoundsTopBegin = 0;
        int gridBoundsBottomBegin = townBase.GridHeightNum - 1 - offsetGridHeight+1;
        int gridBoundsLeftBegin = 0;
        int gridBoundsRightBegin = townBase.GridWidthNum - 1 - offsetGridWidth+1;
        //--
        int retGridY = 0;
        int retGridX = 0;
        Vector3 leftTopTopPos = townBase.GridCenterPos(gridBoundsLeftBegin, gridBoundsTopBegin);
        Vector3 rightBottomPos = townBase.GridCenterPos(gridBoundsRightBegin, gridBoundsBottomBegin);
        float retZTop = leftTopTopPos.z;
        float retZBottom = rightBottomPos.z;
        float retXLeft = leftTopTopPos.x;
        float retXRight = rightBottomPos.x;
        // 左上角のグリッドを算出する
        if (posLeftTop.z >= retZTop)
        {
            // A corner above row 0's centre clamps to row 0, and one below the last allowed row
            // clamps to that row.
            retGridY = gridBoundsTopBegin; 
        }
        else if (posLeftTop.z < retZBottom)
        {
            retGridY = gridBoundsBottomBegin; 
        }
        else
        {
            // Rounds to the nearest row edge. If row 0's centre is at z 15, a corner at z 11 gives
            // (15 - 11) / 2.5 + 1 = 2.6, which truncates to row 2, whose top edge 11.25 is the
            // closest.
            retGridY = (int)(-(posLeftTop.z - retZTop) / 2.5f + 1) + gridBoundsTopBegin;
        }

        // 左上角のグリッドを算出する
        if (posLeftTop.x <= retXLeft)
        {
            retGridX = gridBoundsLeftBegin;
        }
        else if (posLeftTop.x > retXRight)
        {
            retGridX = gridBoundsRightBegin;
        }
        else
        {
            // The same rounding for columns, with x growing to the right.
            retGridX = (int)((posLeftTop.x - retXLeft) / 2.5f + 1) + gridBoundsLeftBegin;
        }
        //--
        retPos = townBase.GridCenterPos(retGridX, retGridY);
        // The cell centre is shifted to its top-left corner, then the corner offset is undone to
        // give the building's centre.
        retPos = retPos + GridOffset;
        retPos = retPos - OffsetAABBfromCenter;
        retPos.y = BuildingY;
        return true;
    }
    //---------------------
    public void DeleteBuilding(int buildingID)
    {
        // The town building and its icon are removed at the same index, and any selection is
        // dropped.
        townBase.DeleteBuilding(buildingID);
        DeleteToIconBuilding(buildingID);
        SetSelectedBuilding(-1);
        return;
    }
    //---------------------
    bool GetGridPointFromPos(Vector3 pos, out int outX, out int outY)
    {
        // Cells are 2.5 units wide and centred on the origin using integer halves. With 15
        // columns, column 0 is at x -17.5 and column 14 at x 17.5. With 12 rows, row 0 is at z 15
        // and row 11 at z -12.5. Points exactly on a cell border match no cell, and the method
        // then returns false with -1.
        int gridHeightNum = townBase.GridHeightNum;
        int gridWidthNum = townBase.GridWidthNum;
        for (int gy = 0; gy < gridHeightNum; ++gy)
        {
            float worldZ = -2.5f * (gy - (gridHeightNum / 2));    // 2.5f hard coded...
            for (int gx = 0; gx < gridWidthNum; ++gx)
            {
                float worldX = 2.5f * (gx - (gridWidthNum / 2));   // 2.5f hard coded...
                if (pos.x > worldX - 1.25f && pos.x < worldX + 1.25f &&
                    pos.z > worldZ - 1.25f && pos.z < worldZ + 1.25f)
                {
                    outX = gx;
                    outY = gy;
                    return true;
                }
            }
        }
        outY = -1;
        outX = -1;
        return false;
    }
    //---------------------
    private void ExecInputBegin()
    {
        // Handles the first frame of a touch by casting a ray up to 100 units from the camera and
        // acting on the current mode.
        initialTouchUI = false;
        Camera cam = Engine.MainCamera.Camera;
        Ray ray = cam.ScreenPointToRay(InputManager.GetPosition(0));
        RaycastHit hitRet;
        float hitMax = 100.0f;
        if (Physics.Raycast(ray, out hitRet, hitMax))
        {
            Vector3 hitPos = hitRet.point;
            switch (editMode)
            {
                case EEditorMode.Road:
                    for (int y = 0; y < GridHeightNum; ++y)
                    {
                        for (int x = 0; x < GridWidthNum; ++x)
                        {
                            roadInputCount[x, y] = 0;
                        }
                    }

                    // `Type_None` marks a stroke that has not moved yet; `ExecInput` restores the
                    // requested type on the first held frame.
                    targetRoadFileID = Machikoro.ERoadType.Type_None;
                    startHitGridY = -1;
                    startHitGridX = -1;
                    GetGridPointFromPos(hitPos, out startHitGridX, out startHitGridY);
                    Machikoro.ERoadType _roadFileID = townBase.GetGridFileID(startHitGridX, startHitGridY);
                    // Only a start on a cell that already holds the requested road, and is not
                    // base, is kept as a possible tap-to-erase.
                    if (_roadFileID != reqTargetRoadFileID || _roadFileID == Machikoro.ERoadType.Type_Base)
                    {
                        startHitGridX = -1;
                        startHitGridY = -1;
                    }
                    break;
                case EEditorMode.Building:
                    {
                        // Picking is skipped while icons are hidden or during the nudge window
                        // after an arrow click.
                        if (!isBuildIconVisible || ignoreBuildingInputTime > 0)
                        {
                            break;
                        }

                        // Among footprints containing the hit point, the highest building wins; on
                        // equal height the later index wins, because the comparison is `<=`.
                        int clickedBuildingID = -1;
                        float maxY = -1;
                        for (int i = 0; i < townBase.GetBuildingCount(); ++i)
                        {
                            Vector2 buildingSize = townBase.GetBuildingSize(i);
                            float harfW = buildingSize.x / 2;
                            float harfH = buildingSize.y / 2;
                            Vector3 buildingPos = townBase.GetBuildingPos(i);
                            if (hitPos.x <= buildingPos.x + harfW && hitPos.x >= buildingPos.x - harfW &&
                                hitPos.z <= buildingPos.z + harfH && hitPos.z >= buildingPos.z - harfH &&
                                maxY <= buildingPos.y)
                            {
                                clickedBuildingID = i;
                                maxY = buildingPos.y;
                            }
                        }
                        if (clickedBuildingID < 0)
                        {
                            // A building standing on another stays picked till it is moved off.
                            if (currentSelectBuildingID < 0 || CanPutOnCurrentSelectBuilding())
                                SetSelectedBuilding(-1);
                        }
                        else
                        {
                            // The cursor stops taking touches while the building is grabbed, and
                            // `ExecInput` or the release path turns touch back on.
                            buildingCursor.EnableTouch(false);

                            StartMoveBuildingMode(clickedBuildingID);

                            int usingGridWidth = townBase.GetBuildingWidth(clickedBuildingID);
                            int usingGridHeight = townBase.GetBuildingHeight(clickedBuildingID);
                            buildingCursor.SetCursorTargetSize(usingGridWidth, usingGridHeight);
                        }
                    }
                    break;
                case EEditorMode.Decoration:
                    break;
            }
        }
    }
    //--------------
    private void ExecInput()
    {
        // Handles every held frame of a touch after the first: it paints road cells, or drags the
        // selected building under the finger.
        if (isWaitInput || ignoreBuildingInputTime > 0.0f)
        {
            return;
        }

        bool gridHit = false;
        Vector3 hitGridPos = Vector3.zero;
        Camera cam = Engine.MainCamera.Camera;

        Ray ray = cam.ScreenPointToRay(InputManager.GetPosition(0));
        RaycastHit hitRet;
        float hitMax = 100.0f;
        if (Physics.Raycast(ray, out hitRet, hitMax))
        {
            hitGridPos = hitRet.point;
            gridHit = GetGridPointFromPos(hitGridPos, out hitGridX, out hitGridY);
        }

        //--------------
        if (gridHit)
        {
            if (editMode == EEditorMode.Road)
            {
                if (!isDisableEditRoad)
                {
                    // A cell can be repainted in one stroke only once, and only while its mark is
                    // zero.
                    bool bUpdate = roadInputCount[hitGridX, hitGridY] <= 0;

                    Machikoro.ERoadType _roadFileID = townBase.GetGridFileID(hitGridX, hitGridY);
                    if (targetRoadFileID == Machikoro.ERoadType.Type_None)
                    {
                        targetRoadFileID = reqTargetRoadFileID;

                        // The first move frame of a stroke that is still on its start cell does
                        // not count as a fresh paint of that cell.
                        if (startHitGridX == hitGridX && startHitGridY == hitGridY)
                        {
                            bUpdate = false;
                        }
                    }

                    TownCreation.EConnectType _type = townBase.GetGridType(hitGridX, hitGridY);

                    // A cell is painted when its road type differs from the target, except that
                    // painting rail over a rail-road crossing is left alone. A crossing is also
                    // repainted the first time the stroke reaches it.
                    if (_roadFileID != targetRoadFileID && !(townBase.IsRail(targetRoadFileID) && _type == TownCreation.EConnectType.Rail8Road)
                        || bUpdate && _type == TownCreation.EConnectType.Rail8Road)
                    {
                        townBase.ChangeGridType(hitGridX, hitGridY, targetRoadFileID, EConnectType.N0S0E0W0, ERotation.Deg90, true);
                        isReqUpdate = true;
                        roadInputCount[hitGridX, hitGridY] = 1;
                        IsTownDirty = true;
                    }
                }
            }
            else if (currentSelectBuildingID >= 0)
            {
                // Dragging makes the building loose again and refreshes the overlap colours as it
                // moves.
                isStickedBuilding = false;
                UpdateAllIconBuildingsMaterialColor();

                hitGridPos.y = BuildingY + 2;
                UpdateBuildingPos(currentSelectBuildingID, hitGridPos);
                Vector3 _position = townBase.GetBuildingPos(currentSelectBuildingID);
                buildingCursor.EnableTouch(false);
                buildingCursor.SetVisible(true);
                buildingCursor.SetPosition(_position);
                IsTownDirty = true;

                BattleCard battleCard = EngineSingleton<UIManager>.Instance.GetBattleCard();
                // While the finger stays within 30 pixels of the selecting touch, the card is
                // shown on the screen side away from the building. Once the finger moves farther,
                // `startTouchPos` is pushed far away, so the card stays hidden for the rest of
                // this selection.
                if ((startTouchPos - InputManager.GetPosition(0)).magnitude < 30.0f)
                {
                    battleCard.ShowCard(false);
                    battleCard.SetTargetScale(new Vector3(0.8f, 0.8f), true);
                    if (_position.x < 0.0f)
                    {
                        battleCard.SetTargetPos(new Vector3(250.0f, 0.0f), true);
                    }
                    else
                    {
                        battleCard.SetTargetPos(new Vector3(-250.0f, 0.0f), true);
                    }
                }
                else
                {
                    startTouchPos.x = -99999.0f;    // 画面タッチを離したら強制的に30pxが取れないモードにする
                    battleCard.HideCard(0);
                    isReqUpdate = true;
                }
            }
        }
        else
        {
            // The cursor takes touches again when the pointer leaves the grid.
            buildingCursor.EnableTouch(true);
        }
    }
    public override bool ButtonPressed(ButtonBase buttonPressed)
    {
        // Base handlers run first; the arrow buttons are handled here only while a building is
        // selected.
        if (base.ButtonPressed(buttonPressed))
        {
            return true;
        }

        if (currentSelectBuildingID < 0)
        {
            return false;
        }

        switch (buttonPressed.ButtonID)
        {
            case EButtonID.CreateTown_CursorTop:
            case EButtonID.CreateTown_CursorLeft:
            case EButtonID.CreateTown_CursorRight:
            case EButtonID.CreateTown_CursorBottom:
                // Pressing an arrow marks the touch as a UI touch, so holding it is not read as a
                // drag, and leaves the building loose.
                initialTouchUI = true;
                isStickedBuilding = false;
                return true;
        }

        return false;
    }

    public override bool ButtonClicked(ButtonBase buttonPressed)
    {
        if (base.ButtonClicked(buttonPressed))
        {
            return true;
        }

        if (currentSelectBuildingID < 0)
        {
            return false;
        }

        // Nudges the selected building one cell and clamps it so the whole footprint stays on the
        // grid: a 3-wide building on 15 columns keeps its left column between 0 and 12. After the
        // nudge it is placed at once, and the 0.5-second ignore window keeps the same touch from
        // also dragging or picking.
        Vector3 targeBuildingCenterPos = townBase.GetBuildingPos(currentSelectBuildingID);
        int totalGridWidth = townBase.GetBuildingWidth(currentSelectBuildingID);
        int totalGridHeight = townBase.GetBuildingHeight(currentSelectBuildingID);
        Vector2 gridPos = townBase.BuildingCenterPosToGridPos(targeBuildingCenterPos, totalGridWidth, totalGridHeight);

        switch (buttonPressed.ButtonID)
        {
            case EButtonID.CreateTown_CursorTop:
                gridPos.y--;
                break;
            case EButtonID.CreateTown_CursorLeft:
                gridPos.x--;
                break;
            case EButtonID.CreateTown_CursorRight:
                gridPos.x++;
                break;
            case EButtonID.CreateTown_CursorBottom:
                gridPos.y++;
                break;
            default:
                return false;
        }
        gridPos.x = Mathf.Clamp(gridPos.x, 0.0f, townBase.GridWidthNum - totalGridWidth);
        gridPos.y = Mathf.Clamp(gridPos.y, 0.0f, townBase.GridHeightNum - totalGridHeight);
        isStickedBuilding = true;
        SetBuildingInMasu(currentSelectBuildingID, gridPos);
        UpdateAllIconBuildingsMaterialColor();
        ignoreBuildingInputTime = 0.5f;
        return true;
    }

    void UpdateGrid()
    {
        // Rebuilds the connection data for every cell in one pass, at most once per frame.
        if (!isReqUpdate)
        {
            return;
        }
        for (int gy = 0; gy < GridHeightNum; ++gy)
        {
            for (int gx = 0; gx < GridWidthNum; ++gx)
            {
                ExecCheckGridData8Update(gx, gy);
            }
        }
        isReqUpdate = false;
    }
    void ExecCheckGridData8Update(int x, int y)
    {
        Machikoro.ERoadType wantUpdateType = Machikoro.ERoadType.Type_None;
        // Rail types are passed on only while drawing rail in road mode; in every other case
        // `Type_None` is passed.
        if (editMode == EEditorMode.Road && townBase.IsRail(targetRoadFileID))
        {
            wantUpdateType = targetRoadFileID;
        }
        townBase.UpdateGridData(x, y, wantUpdateType);
    }
    //-----------
    private class BuildingIconData
    {
        /// <summary>
        /// Card of the building the icon stands for; it is null when the town has no card for that
        /// index.
        /// </summary>
        public Machikoro.CardViewModel cardData;
        public GameObject GameObject;

    }

    private void BuildToIconBuilding(int townBuildingID)
    {
        // Builds the flat icon for one town building at that building's centre, turned 180 degrees
        // on y. Any icon at that index is removed first.
        DeleteToIconBuilding(townBuildingID);
        //-------
        BuildingIconData newIconData = new BuildingIconData();
        // The entry is added before the null-card check, so a building without a card still takes
        // its slot and later indexes stay aligned.
        buildingIconList.Add(newIconData);
        int buildingWidth = 0;
        int buildingHeight = 0;
        //-------
        Machikoro.CardViewModel cardData = townBase.GetCardData(townBuildingID);
        if (cardData == null)
        {
            return;
        }
        newIconData.cardData = cardData;
        //---------
        buildingWidth = cardData.Town.Width;
        buildingHeight = cardData.Town.Depth;
        //---------
        string gameObjectName = "buildingIcon_" + townBuildingID;
        GameObject iconObj = new GameObject(gameObjectName);
        iconObj.transform.parent = transform;

        Vector3 localScale = iconObj.transform.localScale;
        // The locator is sized against a 2-cell footprint: 2 cells scales by 1, 3 by 1.5 and 4 by
        // 2.
        if (buildingWidth != 2)
        {
            float adjustScaleX = buildingWidth / 2.0f;
            localScale.x = adjustScaleX;
        }
        if (buildingHeight != 2)
        {
            float adjustScaleZ = buildingHeight / 2.0f;
            localScale.z = adjustScaleZ;
        }
        newIconData.GameObject = iconObj;

        //--ここまでのが一度だけ
        // 建物ロケータ
        string locatorName = "BLD_locator01";
        GameObject locatorPrefab = Engine.SceneBase.GetScenePrefab(locatorName);
        GameObject locator = InstantiatePrefab(locatorPrefab, iconObj, true);
        // スケール
        locator.transform.localScale = localScale;
        // マテリアル
        MeshRenderer meshRenderer = locator.GetComponent<MeshRenderer>();
        // Texture scale and offset are fractions of a 512-pixel texture. Equal sides use the whole
        // image. 4x2 uses a band 0.5 high from 0.25 up, and 4x3 a band 0.75 high from 0.125 up,
        // both centred vertically. Unequal pairs not listed also use the whole image.
        meshRenderer.material.SetTexture("_MainTexture", ResourceManager.GetCardTexture(cardData.Bid));
        // UVスケール, UV オフセット
        float texSize = 512.0f;
        Vector2 texScale = new Vector2(1.0f, 1.0f);
        Vector2 texOffset = new Vector2(0.0f, 0.0f);
        if (buildingWidth == buildingHeight)
        {
            // 下のオフセットはしない
        }
        else
        {
            if (buildingWidth == 3)
            {
                texScale = new Vector2(450.0f / texSize, 300.0f / texSize);
                texOffset = new Vector2(31.0f / texSize, 106.0f / texSize);
            }
            else if (buildingWidth == 4)
            {
                if (buildingHeight == 2)
                {
                    texScale = new Vector2(512.0f / texSize, 256.0f / texSize);
                    texOffset = new Vector2(0.0f / texSize, 128.0f / texSize);
                }
                else if (buildingHeight == 3)
                {
                    texScale = new Vector2(512.0f / texSize, 384.0f / texSize);
                    texOffset = new Vector2(0.0f / texSize, 64.0f / texSize);
                }
            }
        }
        meshRenderer.material.SetTextureScale("_MainTexture", texScale);
        meshRenderer.material.SetTextureOffset("_MainTexture", texOffset);


        // 建物フレーム
        string frameName = "BLD_frame" + buildingHeight + "_" + buildingWidth;
        // The frame prefab is picked by depth and width in cells and is skipped when the scene has
        // none by that name.
        GameObject framePrefab = Engine.SceneBase.GetScenePrefab(frameName);
        if (framePrefab != null)
        {
            InstantiatePrefab(framePrefab, iconObj, true);
        }
        Vector3 centerPos = townBase.GetBuildingPos(townBuildingID);
        centerPos.y = BuildingY;
        iconObj.transform.position = centerPos;
        iconObj.transform.rotation = Quaternion.Euler(0, 180.0f, 0);

        // avoidアニメーション
        Animator animator = iconObj.GetComponentInChildren<Animator>();
        if (animator != null ) {
            animator.Play("avoid");
        }
        UpdateAllIconBuildingsMaterialColor();
    }

    public void AddCard(Machikoro.CardViewModel card, int x, int y)
    {
        // A new card becomes a town building whose model stays hidden, since only its icon is
        // edited.
        var townBuildingID = townBase.AddNewBuilding(card, x, y);
        townBase.SetVisibleBuiding(townBuildingID, false);
        BuildToIconBuilding(townBuildingID);
    }

    public void DeleteCard( Machikoro.CardViewModel card )
    {
        // Finds the icon by the card's `UniqueId` and deletes the building at that icon's index;
        // if nothing matches, nothing happens.
        for (int i = 0; i < buildingIconList.Count; ++i)
        {
            if (buildingIconList[i].cardData != null && buildingIconList[i].cardData.UniqueId == card.UniqueId)
            {
                DeleteBuilding(i);
                UpdateAllIconBuildingsMaterialColor();
                return;
            }
        }
    }

    private BuildingIconData GetIconDataFromTownBaseID(int townBuildingID)
    {
        // Negative or too-large indexes return null, so callers can pass -1 freely.
        if (townBuildingID < 0 || townBuildingID >= buildingIconList.Count)
        {
            return null;
        }
        return buildingIconList[townBuildingID];
    }
    private void DeleteToIconBuilding(int townBuildingID)
    {
        BuildingIconData data = GetIconDataFromTownBaseID(townBuildingID);
        if (data != null)
        {
            // The list entry is removed as well, so icons after it move down one index.
            GameObject.Destroy(data.GameObject);
            buildingIconList.Remove(data);
        }
        UpdateAllIconBuildingsMaterialColor();
    }
    //--
    private void DeleteAllIconBuilding()
    {
        // Every icon object is destroyed and the list is emptied.
        for (int i = 0; i < buildingIconList.Count; ++i)
        {
            GameObject.Destroy(buildingIconList[i].GameObject);
        }
        buildingIconList.Clear();
    }
    //--------------
    public void SetBuildingsVisible(bool visible)
    {
        // The flag is kept so that `StartMoveBuildingMode` and picking obey it later; hiding icons
        // also drops the selection.
        isBuildIconVisible = visible;
        SetVisibleAllIconBuilding(visible);
        if (!visible)
        {
            SetSelectedBuilding(-1);
        }
    }
    void SetVisibleAllIconBuilding(bool visible)
    {
        for (int i = 0; i < buildingIconList.Count; ++i)
        {
            // Entries whose building had no card have no object, and are skipped here.
            if (buildingIconList[i].GameObject == null)
            {
                continue;
            }
            buildingIconList[i].GameObject.SetActive(visible);
        }
    }
    void SetIconBuildingPos(int townBuildingID, Vector3 pos)
    {
        BuildingIconData data = GetIconDataFromTownBaseID(townBuildingID);
        if (data == null || data.GameObject == null)
        {
            return;
        }
        data.GameObject.transform.position = pos;
    }
    void ChangeIconBuildingMaterialColor(int townBuildingID, Color color)
    {
        BuildingIconData data = GetIconDataFromTownBaseID(townBuildingID);
        if (data == null || data.GameObject == null)
        {
            return;
        }
        // The first child of the icon object is expected to hold the locator mesh, which
        // `BuildToIconBuilding` creates before the frame.
        GameObject modelObj = data.GameObject.transform.GetChild(0).gameObject;
        MeshRenderer meshRenderer = modelObj.GetComponentInChildren<MeshRenderer>(true);
        meshRenderer.material.SetColor("_AddColor", color);
    }
    void UpdateAllIconBuildingsMaterialColor()
    {
        // The all-zero colour is used for icons that overlap nothing.
        Color blue = new Color(0f, 0f, 0, 0);
        // ビル同士の重なりをチェックする
        for (int p = 0; p < buildingIconList.Count; ++p)
        {
            // Each icon index is checked as a town building index, so this colouring relies on the
            // two lists lining up.
            if (CanPutOnBuildingCurrentPos(p))
            {
                ChangeIconBuildingMaterialColor(p, blue);
            }
            else
            {
                ChangeIconBuildingMaterialColor(p, ErrorColor);
            }
        }
    }
}
