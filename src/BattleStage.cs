/// <summary>
/// Builds the 3D battle board over several frames and then drives every visual change on it. A
/// coroutine instantiates the stage model and collects its cells into a grid indexed by dice value,
/// then row. It attaches a number label to each dice column, creates pooled glow, smoke, firework
/// and lane effects, and sets IsSetup last. Afterwards, callers place, activate, remove, raise and
/// highlight cards by Location or battle card id. A card wider than one column fills consecutive
/// columns of one row, starting at its primary cell. Selection highlighting fills the shared
/// activateList grid and pushes it to the cells and dice labels, so grid-reading methods need setup
/// to have filled cardInstances first.
/// </summary>
public class BattleStage : EngineInitializeBehaviour {
    // 地面の光にぶつかるアニメの効果
    public UnityEngine.GameObject EffLanePrefab;
    /// <summary>
    /// Lane prefabs are picked in setup by map size: EffLane1Prefab when Settings.MapRow is 1,
    /// EffLanePrefab for any other value.
    /// </summary>
    public UnityEngine.GameObject EffLane1Prefab;
    /// <summary>
    /// Single lane instance, reparented under the row-0 cell of a dice column each time
    /// PlayLaneEffect runs, so only one lane shows at a time.
    /// </summary>
    private UnityEngine.GameObject effLane;
    private UnityEngine.Animator effLaneAnimator;
    /// <summary>
    /// Hashed once for the state path "Base Layer.EffDiceLine"; PlayLaneEffect restarts that state
    /// through Animator.Play with this hash.
    /// </summary>
    private static readonly int AnimationNameHash_EffDiceLine = UnityEngine.Animator.StringToHash("Base Layer.EffDiceLine");

    private UnityEngine.GameObject stageModel;
    /// <summary>
    /// Indexed [diceValueIndex][rowIndex]. The outer length comes from Stage.DiceValueCount and
    /// each inner length from Stage.TotalRowCount, so every column has the same row count.
    /// </summary>
    private BattleStageCard[][] cardInstances;
    /// <summary>
    /// One label per dice column, each parented to that column's cell in the label row picked
    /// during setup.
    /// </summary>
    private StageDiceValue[] stageDiceValues;
    private Machikoro.Battle.BattleContext battleContext;
    private BattleResources battleResources;

    private UnityEngine.ParticleSystem fireworkEffect;
    private UnityEngine.ParticleSystem landmarkBuildOneEffect;
    private UnityEngine.ParticleSystem landmarkBuildTwoEffect;

    private BattleActorManager actorManager;

    /// <summary>
    /// Delay handed to BattleStageCard.PlayCardEffect when a placement or activation plays its
    /// effect.
    /// </summary>
    public float CardEffectDelay = 2.0f;
    /// <summary>
    /// Fixed pool of 14 glow effects for width-1 cards. PlayActivationEffect takes the first one
    /// that is not playing, so a 15th overlapping activation shows no glow.
    /// </summary>
    private BuildEffect[] buildOneEffect = new BuildEffect[14];
    /// <summary>
    /// Same pool for cards of any width other than 1, searched the same way.
    /// </summary>
    private BuildEffect[] buildTwoEffect = new BuildEffect[14];

    /// <summary>
    /// Becomes true only when SetupCoroutine reaches its last line, several frames after Setup
    /// returns; callers can poll it before using grid-based methods.
    /// </summary>
    public bool IsSetup {
        get;
        private set;
    }

    /// <summary>
    /// Column count of the grid; it throws NullReferenceException if read before setup has
    /// allocated cardInstances.
    /// </summary>
    public int DiceValueCount {
        get {
            return cardInstances.Length;
        }
    }

    /// <summary>
    /// Reads column 0 only, which is enough because setup gives every column Stage.TotalRowCount
    /// rows.
    /// </summary>
    public int TotalRowCount {
        get {
            return cardInstances[0].Length;
        }
    }


    public BattleActorManager ActorManager {
        get {
            return actorManager;
        }
    }

    /// <summary>
    /// Context and resources are stored before the coroutine starts because the coroutine reads
    /// both. The method returns at once while the work runs over the following frames.
    /// </summary>
    public void Setup(BattleScene scene) {
        battleContext = scene.Battle;
        battleResources = scene.BattleResources;
        StartCoroutine(SetupCoroutine());
    }

    private System.Collections.IEnumerator SetupCoroutine() {
        // The actor manager is created and set up before the board exists. It gets the cell grid
        // later through SetupRoadData, once cardInstances has been filled.
        UnityEngine.GameObject managerObj = new UnityEngine.GameObject("actorManager");
        actorManager = managerObj.AddComponent<BattleActorManager>();
        managerObj.transform.parent = this.transform;
        actorManager.Setup(battleResources, this, battleContext);

        // 盤面の生成
        stageModel = InstantiatePrefab(battleResources.StagePrefab, this.gameObject, false);
        // 盤場が地面にめり込む問題
        gameObject.transform.Translate(new UnityEngine.Vector3(0.0f, 0.1f, 0.0f));
        // Forces unit scale on the stage root after the upward offset, so the board is built at
        // scale 1 whatever scale the object had.
        gameObject.transform.localScale = new UnityEngine.Vector3(1.0f, 1.0f, 1.0f);
        // Each bare yield waits one frame, spreading instantiation cost across several frames.
        yield return null;

        // 配置カードレンジを取得
        BattleStageCard[] stageCards = stageModel.GetComponentsInChildren<BattleStageCard>();
        // The grid is sized from the battle model's stage, not from how many cells the prefab has.
        // The prefab must hold at least DiceValueCount × TotalRowCount BattleStageCard children in
        // the order indexed below, or the lookup throws IndexOutOfRangeException.
        cardInstances = new BattleStageCard[battleContext.Stage.DiceValueCount][];
        stageDiceValues = new StageDiceValue[battleContext.Stage.DiceValueCount];
        UnityEngine.GameObject prefab = Engine.SceneBase.GetScenePrefab("StageDiceValue");
        int diceValueIndex = 0;
        // Despite its name, this value is compared with the row index j: labels go on row 0, or on
        // row 2 when the map uses a single row.
        if(battleContext.Settings.MapRow == 1) {
            diceValueIndex = 2;
        }

        for(int i = 0; i < cardInstances.Length; ++i) {
            cardInstances[i] = new BattleStageCard[battleContext.Stage.TotalRowCount];
            for(int j = 0; j < cardInstances[i].Length; ++j) {
                // Prefab children are taken row by row, all dice columns of row 0 first. With 12
                // dice columns, cell (3, 2) takes stageCards[3 + 2 × 12] = stageCards[27].
                int index = i + j * cardInstances.Length;
                if(j == diceValueIndex) {
                    UnityEngine.GameObject instance = InstantiatePrefab(prefab, stageCards[index].gameObject, false);
                    stageDiceValues[i] = instance.GetComponentInChildren<StageDiceValue>();
                    // The local offset is applied after instantiation, so it is relative to the
                    // label's parent inside the cell object.
                    stageDiceValues[i].transform.localPosition = new UnityEngine.Vector3(0.0f, -2.9f, 10.0f);
                    stageDiceValues[i].SetBattleContext(battleContext, battleResources);
                    // Labels are 1-based: column index 0 displays 1, matching
                    // PlayDiceValueEffect's diceValue − 1 conversion.
                    stageDiceValues[i].SetDiceValue(i + 1, battleResources.DiceLabelColor);
                }
                // Every cell is stored whether or not it received a label.
                cardInstances[i][j] = stageCards[index];
            }
        }
        yield return null;

        // 参加プレイヤー情報を初期化
        actorManager.SetupRoadData(cardInstances);

        // 打ち上げ花火の生成
        {
            // The firework is created once and stopped right away; it plays only when
            // PlayFireworks is called.
            UnityEngine.GameObject obj = InstantiatePrefab(battleResources.Prefabs[25], this.gameObject, false);
            fireworkEffect = obj.GetComponent<UnityEngine.ParticleSystem>();
        }
        fireworkEffect.Stop();

        // 移動時の光生成
        if(battleContext.Settings.MapRow != 1) {
            // Either lane prefab is instantiated here without a parent cell; PlayLaneEffect moves
            // it under a column later.
            effLane = InstantiatePrefab(EffLanePrefab, this.gameObject, false);
        } else {
            effLane = InstantiatePrefab(EffLane1Prefab, this.gameObject, false);
        }
        // The animator is searched in children because it sits below the lane prefab's root.
        effLaneAnimator = effLane.GetComponentInChildren<UnityEngine.Animator>();
        yield return null;

        //建物の発光エフェクト 
        {
            UnityEngine.GameObject onePrefab = battleResources.Prefabs[30];
            for(int i = 0; i < buildOneEffect.Length; ++i) {
                UnityEngine.GameObject obj = InstantiatePrefab(onePrefab, this.gameObject, true);
                buildOneEffect[i] = obj.GetComponent<BuildEffect>();
                // EndEffect is called immediately, so every pooled glow starts idle and is
                // available to PlayActivationEffect.
                buildOneEffect[i].EndEffect();
            }
        }
        yield return null;

        {
            UnityEngine.GameObject twoPrfab = battleResources.Prefabs[31];
            for(int i = 0; i < buildTwoEffect.Length; ++i) {
                UnityEngine.GameObject obj = InstantiatePrefab(twoPrfab, this.gameObject, true);
                buildTwoEffect[i] = obj.GetComponent<BuildEffect>();
                buildTwoEffect[i].EndEffect();
            }
        }
        yield return null;

        // 建物の設置完了時煙エフェクト
        UnityEngine.GameObject oneObj = InstantiatePrefab(battleResources.Prefabs[69], this.gameObject, false);
        // One smoke effect for each size class. PlaySmokeEffect moves and restarts the same
        // instance each time, so a new landmark smoke cuts off one still playing.
        landmarkBuildOneEffect = oneObj.GetComponentInChildren<UnityEngine.ParticleSystem>();
        landmarkBuildOneEffect.Stop();
        UnityEngine.GameObject twoObj = InstantiatePrefab(battleResources.Prefabs[70], this.gameObject, false);
        landmarkBuildTwoEffect = twoObj.GetComponentInChildren<UnityEngine.ParticleSystem>();
        landmarkBuildTwoEffect.Stop();

        // 配置カードをセットアップ
        int rowOffset = (battleContext.Stage.TotalRowCount - battleContext.Settings.MapRow) / 2;
        for(int i = 0; i < cardInstances.Length; ++i) {
            for(int j = 0; j < battleContext.Settings.MapRow; ++j) {
                // Each cell receives its own grid Location, which later methods read back through
                // BattleStageCard.Location.
                cardInstances[i][rowOffset + j].Setup(battleContext, battleResources, this, actorManager, new Machikoro.Battle.Location(i, rowOffset + j));
            }
        }

        // Set last, so a true value means the grid, labels and all effect pools exist.
        IsSetup = true;
    }

    /// <summary>
    /// Toggles the whole stage object. In Unity, deactivating it also stops coroutines running on
    /// it, so passing false before IsSetup is true leaves setup unfinished.
    /// </summary>
    public void SetStageVisible(bool set) {
        this.gameObject.SetActive(set);
    }

    /// <summary>
    /// loc is the card's primary (leftmost) cell, and the card fills width columns rightwards in
    /// the same row; there is no bounds check, so loc.DiceValueIndex + width − 1 must be a valid
    /// column. Cells outside the set-up row band are set up here on first use, and each cell gets
    /// its width index i. Smoke plays once, at the primary cell, and is sized by width.
    /// </summary>
    public void PlaceLandmark(Machikoro.Battle.Location loc, ulong battelCardId, bool playsEffect = false) {
        Machikoro.Battle.BattleCardViewModel card = battleContext.GetBattleCard(battelCardId);
        int width = card.Battle.Width;
        for(int i = 0; i < width; ++i) {
            BattleStageCard stageCard = cardInstances[loc.DiceValueIndex + i][loc.RowIndex];
            if(!stageCard.IsSetup) {
                stageCard.Setup(battleContext, battleResources, this, actorManager, new Machikoro.Battle.Location(loc.DiceValueIndex + i, loc.RowIndex));
            }

            stageCard.PlaceLandmark(battelCardId, i);
            if(playsEffect && i == 0) {
                PlaySmokeEffect(stageCard, width);
            }
        }
    }

    /// <summary>
    /// The location comes from the stage model rather than from a parameter, so the card must
    /// already be placed there. Indices 0 through PlayerCount inclusive go through the
    /// client-player check to choose the sound; any other index gets the 1.0 s sound.
    /// </summary>
    public void ActivateLandmark(int playerIndex, ulong battleCardId, bool playsEffect = true) {
        Machikoro.Battle.BattleCardViewModel card = battleContext.GetBattleCard(battleCardId);
        int width = card.Battle.Width;

        Machikoro.Battle.Location loc = battleContext.Stage.GetLocation(battleCardId);

        if(0 <= playerIndex && playerIndex <= battleContext.PlayerCount) {
            if(battleContext.IsClientPlayer(playerIndex)) {
                float delayTime = 0.35f;
                AudioManager.PlaySystemSoundDelayed(532, delayTime);
            } else {
                float delayTime = 1.0f;
                AudioManager.PlaySystemSoundDelayed(531, delayTime);
            }

            // Stats and analysis are recorded only for the client's own player and never during
            // replay.
            if(battleContext.IsClientPlayer(playerIndex) && !battleContext.IsReplayMode) {
                Machikoro.MachikoroClient.ViewModel.Stats.UpdatePlacedCardCount(card.Type);
                AnalysisManager.BuildLandmark(battleContext.Settings.QuestId);
            }
        } else {
            float delayTime = 1.0f;
            AudioManager.PlaySystemSoundDelayed(531, delayTime);
        }
        // The card's own sound effect plays 0.8 s later in every branch.
        AudioManager.PlaySystemSoundDelayed((int)card.SeId, 0.8f);

        // With effects, only the primary cell plays the glow and card effect for the whole width.
        // Without effects, every cell shows a plane instead: the landmark plane when playerIndex
        // is 127, the base colour plane otherwise.
        for(int i = 0; i < width; ++i) {
            BattleStageCard stageCard = cardInstances[loc.DiceValueIndex + i][loc.RowIndex];
            stageCard.ActivateLandmark(playerIndex);
            if(playsEffect) {
                if(i == 0) {
                    PlayActivationEffect(stageCard, width);
                    stageCard.PlayCardEffect(CardEffectDelay);
                }
            } else {
                if(playerIndex == 127) {
                    stageCard.ShowLandmarkPlane(true);
                } else {
                    stageCard.ShowBaseColorPlane(true);
                }
            }
        }
    }


    /// <summary>
    /// Linear scan of the whole grid, comparing every cell, set up or not, with the id.
    /// </summary>
    public void DeactivateLandmark(ulong battleCardId) {
        for(int i = 0; i < cardInstances.Length; ++i) {
            for(int j = 0; j < cardInstances[i].Length; ++j) {
                // Every cell that matches the id is deactivated, so all cells of a wide landmark are covered.
                if(cardInstances[i][j].BattleCardId == battleCardId) {
                    cardInstances[i][j].DeactivateLandmark();
                }
            }
        }
    }

    /// <summary>
    /// Touches only the one cell at the location the stage reports for this id; other columns of a
    /// wider card are left as they are.
    /// </summary>
    public void HideLandmarkConstructionSign(ulong battleCardId) {
        Machikoro.Battle.Location loc = battleContext.Stage.GetLocation(battleCardId);
        BattleStageCard stageCard = cardInstances[loc.DiceValueIndex][loc.RowIndex];
        stageCard.HideConstructionSign();
    }

    /// <summary>
    /// An invalid location returns before any sound, stats or removal happens. Stats and analysis
    /// are skipped in round 0 and in replay, so placements made before round 1 are not counted.
    /// </summary>
    public void PlacePlayerCard(int playerIndex, ulong battleCardId, Machikoro.Battle.Location loc, int avatorId, bool playsEffect = true) {
        if(!battleContext.IsValidLocation(loc)) {
            return;
        }
        Machikoro.Battle.BattleCardViewModel card = battleContext.GetBattleCard(battleCardId);

        int width = card.Battle.Width;

        float delayTime = 0.5f;
        if(battleContext.IsClientPlayer(playerIndex)) {
            AudioManager.PlaySystemSoundDelayed(529, delayTime);

            if(battleContext.Model.Round > 0 && !battleContext.IsReplayMode) {
                Machikoro.MachikoroClient.ViewModel.Stats.UpdatePlacedCardCount(card.Type);
                AnalysisManager.BuildCard(battleContext.Settings.QuestId, battleContext.Model.Round, card.Id);
            }
        } else {
            AudioManager.PlaySystemSoundDelayed(528, delayTime);
        }
        AudioManager.PlaySystemSoundDelayed((int)card.SeId, 0.8f);

        // First pass clears whatever occupies the target span. For each target column it finds the
        // occupying card's primary cell and removes all of that card's cells, even ones outside
        // the new span. Example: placing a width-1 card at column 4 over a width-2 card in columns
        // 3–4 resolves to primary 3 and removes both 3 and 4. ReplacedCardCount goes up once for
        // each iteration that finds a card.
        for(int i = 0; i < width; ++i) {
            BattleStageCard primaryStageCard = GetPrimaryBattleStageCard(loc + new Machikoro.Battle.Location(i, 0));
            if(primaryStageCard != null && primaryStageCard.Card != null) {
                int w = primaryStageCard.Width;
                Machikoro.Battle.Location primaryLoc = primaryStageCard.Location;
                for(int j = 0; j < w; ++j) {
                    BattleStageCard stageCard = GetBattleStageCard(primaryLoc + new Machikoro.Battle.Location(j, 0));
                    stageCard.RemovePlayerCard(true);
                }

                if(!battleContext.IsReplayMode) {
                    Machikoro.MachikoroClient.ViewModel.Stats.ReplacedCardCount++;
                }
            }
        }

        // Second pass writes the new card into each column with its width index. Only loc itself
        // was validated, so the span must fit the board.
        for(int i = 0; i < width; ++i) {
            BattleStageCard stageCard = cardInstances[loc.DiceValueIndex + i][loc.RowIndex];
            stageCard.PlacePlayerCard(playerIndex, battleCardId, i);
            if(playsEffect) {
                if(i == 0) {
                    PlayActivationEffect(stageCard, width);
                    stageCard.PlayCardEffect(CardEffectDelay);
                }
            } else {
                stageCard.ShowBaseColorPlane(true);
            }
        }
    }

    /// <summary>
    /// Removes by id over the whole grid, so every cell of a wide card is cleared.
    /// </summary>
    public void RemovePlayerCard(ulong battleCardId) {
        for(int i = 0; i < cardInstances.Length; ++i) {
            for(int j = 0; j < cardInstances[i].Length; ++j) {
                if(cardInstances[i][j].BattleCardId == battleCardId) {
                    cardInstances[i][j].RemovePlayerCard(true);
                }
            }
        }
    }

    /// <summary>
    /// Clears only this one cell, and only when it holds a card; other columns of a wide card are
    /// not touched.
    /// </summary>
    public void RemovePlayerCard(Machikoro.Battle.Location loc) {
        BattleStageCard stageCard = cardInstances[loc.DiceValueIndex][loc.RowIndex];

        if(stageCard.Card != null) {
            stageCard.RemovePlayerCard(true);
        }
    }

    /// <summary>
    /// Picks the pool by width and starts the first idle entry on the given cell; if every entry is
    /// busy, nothing plays.
    /// </summary>
    private void PlayActivationEffect(BattleStageCard card, int width) {
        if(width == 1) {
            for(int i=0; i<buildOneEffect.Length;++i) {
                if(buildOneEffect[i]!=null && !buildOneEffect[i].IsPlaying) {
                    buildOneEffect[i].PlayEffect(card);
                    break;
                }
            }
        } else {
            for(int i = 0; i < buildTwoEffect.Length; ++i) {
                if(buildTwoEffect[i] != null && !buildTwoEffect[i].IsPlaying) {
                    buildTwoEffect[i].PlayEffect(card);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Picks the shared smoke instance by width. Clear drops particles from any earlier play before
    /// the move.
    /// </summary>
    public void PlaySmokeEffect(BattleStageCard card, int width) {
        UnityEngine.ParticleSystem effect = null;
        if(width == 1) {
            effect = landmarkBuildOneEffect;
        } else {
            effect = landmarkBuildTwoEffect;
        }

        if(effect != null && card != null) {
            effect.Clear();

            UnityEngine.Transform tr = card.ModelNull.transform;
            // Reparenting with worldPositionStays true and then assigning localPosition places the
            // smoke at ModelNull's local position under ModelNull's parent.
            effect.transform.SetParent(tr.parent, true);
            effect.transform.localPosition = tr.localPosition;
            effect.Play();

            // The sound plays only when an effect and a card were both present.
            AudioManager.PlaySystemSound(545);
        }
    }

    /// <summary>
    /// World position of the cell's transform, with no bounds check on either index.
    /// </summary>
    public UnityEngine.Vector3 GetLocPosition(int diceValueIndex, int rowIndex) {
        return cardInstances[diceValueIndex][rowIndex].transform.position;
    }

    public UnityEngine.Vector3 GetLocPosition(Machikoro.Battle.Location loc) {
        return GetLocPosition(loc.DiceValueIndex, loc.RowIndex);
    }

    /// <summary>
    /// Scans dice index first, then row, so for a wide card the leftmost matching cell wins. If the
    /// id is not found, Vector3.zero comes back, which looks the same as a cell sitting at the
    /// world origin.
    /// </summary>
    public UnityEngine.Vector3 GetLocPosition(ulong cardId) {
        for(int i = 0; i < cardInstances.Length; ++i) {
            for(int j = 0; j < cardInstances[i].Length; ++j) {
                if(cardInstances[i][j].BattleCardId == cardId) {
                    return GetLocPosition(i, j);
                }
            }
        }
        return UnityEngine.Vector3.zero;
    }

    /// <summary>
    /// Returns null instead of throwing when the battle context rejects the location.
    /// </summary>
    public BattleStageCard GetBattleStageCard(Machikoro.Battle.Location loc) {
        if(battleContext.IsValidLocation(loc)) {
            return cardInstances[loc.DiceValueIndex][loc.RowIndex];
        } else {
            return null;
        }
    }

    /// <summary>
    /// Resolves any cell of a wide card to its primary cell by stepping left WidthIndex columns.
    /// Example: a cell at column 5 with WidthIndex 1 resolves to column 4. A cell with WidthIndex 0
    /// is returned as is, and an invalid location gives null.
    /// </summary>
    public BattleStageCard GetPrimaryBattleStageCard(Machikoro.Battle.Location loc) {
        BattleStageCard stageCard = GetBattleStageCard(loc);
        if(stageCard != null) {
            if(stageCard.WidthIndex < 1) {
                return stageCard;
            } else {
                Machikoro.Battle.Location primaryLoc = loc + new Machikoro.Battle.Location(-stageCard.WidthIndex, 0);
                return GetBattleStageCard(primaryLoc);
            }
        } else {
            return null;
        }
    }

    /// <summary>
    /// Uses the stage model's location when it is valid. Otherwise it falls back to scanning the
    /// grid for the id, so cells still showing a card the model no longer places can be found; null
    /// when neither finds it.
    /// </summary>
    public BattleStageCard GetBattleStageCard(ulong battleCardId) {
        Machikoro.Battle.BattleCardViewModel card = battleContext.GetBattleCard(battleCardId);
        Machikoro.Battle.Location loc = battleContext.Stage.GetLocation(battleCardId);
        if(battleContext.IsValidLocation(loc)) {
            return cardInstances[loc.DiceValueIndex][loc.RowIndex];
        } else {
            for(int i = 0; i < cardInstances.Length; ++i) {
                for(int j = 0; j < cardInstances[i].Length; ++j) {
                    if(cardInstances[i][j].BattleCardId == battleCardId) {
                        return cardInstances[i][j];
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Cached state of every cell collider, starting true; it changes only through EnableColliders.
    /// </summary>
    private bool collidersEnabled = true;
    public bool CollidersEnabled {
        get {
            return collidersEnabled;
        }
    }

    /// <summary>
    /// Returns early when the cache already matches. Collider changes made to cells any other way
    /// are not reflected in the cache, and a later call with the same value would then do nothing.
    /// </summary>
    public void EnableColliders(bool enable) {
        if(collidersEnabled == enable) {
            return;
        }

        collidersEnabled = enable;

        for(int i = 0; i < cardInstances.Length; ++i) {
            for(int j = 0; j < cardInstances[i].Length; ++j) {
                cardInstances[i][j].EnableCollider(enable);
            }
        }
    }

    /// <summary>
    /// Takes a 1-based dice value; out-of-range values return before any effect. The column is
    /// raised row by row in short pulses, the lane effect plays, then each card in the column plays
    /// its dice effect on its primary cell. A wide card whose primary cell is in another column
    /// still plays from there.
    /// </summary>
    public void PlayDiceValueEffect(int diceValue) {
        int diceValueIndex = diceValue - 1;
        if(!battleContext.IsValidDiceValueIndex(diceValueIndex)) {
            return;
        }

        RaiseDiceLane(diceValueIndex, 0.01f, 0.0f);
        PlayLaneEffect(diceValueIndex);
        if(cardInstances != null && cardInstances.Length > 0) {
            for(int j = 0; j < cardInstances[diceValueIndex].Length; ++j) {
                BattleStageCard stageCard = cardInstances[diceValueIndex][j];
                if(stageCard == null) {
                    continue;
                }

                // The location comes from the stage model for the cell's card id; cells whose id
                // gives no valid location are skipped.
                Machikoro.Battle.Location loc = battleContext.Stage.GetLocation(stageCard.BattleCardId);
                if(!battleContext.IsValidLocation(loc)) {
                    continue;
                }

                BattleStageCard primaryStageCard = GetPrimaryBattleStageCard(loc);
                if(primaryStageCard != null) {
                    primaryStageCard.PlayDiceValueEffect(0.0f);
                }
            }
        }


    }

    /// <summary>
    /// Resolves the cell by id, raises the card for 1.75 s after a 0.14 s delay, and plays the coin
    /// effect. The value from GetPlacementComboCount is the key into GetCardComboRate, and a
    /// positive percent triggers the non-set combo effect on every member of the combo.
    /// </summary>
    public void PlayCoinCardEffect(int playerIndex, ulong battleCardId, int coin, float delay) {
        BattleStageCard stageCard = GetBattleStageCard(battleCardId);

        // DisableComboSound runs before any combo effect here; PlayComboEffect later calls
        // CueComboSound.
        BattleStageCard.DisableComboSound();

        if(stageCard != null) {
            stageCard.PlayCardCoinEffect(coin, delay);

            RaiseStageCard(stageCard.Location, 1.75f, 0.14f);

            int comboSetId = battleContext.Stage.GetPlacementComboCount(battleCardId);
            if(battleContext.GetCardComboRate(comboSetId).Percent > 0) {
                PlayComboEffect(battleCardId, false);
            }
        }
    }

    /// <summary>
    /// Same flow as PlayCoinCardEffect without coins: a 1.5 s raise with no delay, then the combo
    /// check.
    /// </summary>
    public void PlayCardEffect(int playerIndex, ulong battleCardId, float delay) {
        BattleStageCard stageCard = GetBattleStageCard(battleCardId);

        BattleStageCard.DisableComboSound();

        if(stageCard != null) {
            stageCard.PlayCardEffect(delay);

            RaiseStageCard(stageCard.Location, 1.5f, 0.0f);

            int comboSetId = battleContext.Stage.GetPlacementComboCount(battleCardId);
            if(battleContext.GetCardComboRate(comboSetId).Percent > 0) {
                PlayComboEffect(battleCardId, false);
            }
        }
    }

    /// <summary>
    /// Only the secondary card effect, with no raise and no combo handling; nothing happens if the
    /// id resolves to no cell.
    /// </summary>
    public void PlayCardEffectSub(ulong battleCardId, float delay) {
        BattleStageCard stageCard = GetBattleStageCard(battleCardId);
        if(stageCard != null) {
            stageCard.PlayCardEffectSub(delay);
        }
    }


    /// <summary>
    /// Indexes the grid directly without IsValidLocation, so loc must already be inside the board.
    /// </summary>
    public void PlayComboSetEffect(Machikoro.Battle.Location loc) {
        BattleStageCard stageCard = cardInstances[loc.DiceValueIndex][loc.RowIndex];
        if(stageCard != null) {
            stageCard.PlayComboSetEffect();
        }
    }

    public void PlayComboOnEffect(Machikoro.Battle.Location loc) {
        BattleStageCard stageCard = cardInstances[loc.DiceValueIndex][loc.RowIndex];
        if(stageCard != null) {
            stageCard.PlayComboOnEffect();
        }
    }


    /// <summary>
    /// Does nothing for an invalid column or when particles are limited. Reparenting with
    /// worldPositionStays false keeps the lane's local offset relative to the column's row-0 cell,
    /// and Play restarts the animation from the hashed state.
    /// </summary>
    public void PlayLaneEffect(int diceValueIndex) {
        if(!battleContext.IsValidDiceValueIndex(diceValueIndex)) {
            return;
        }

        if(QualityManager.LimitParticles) {
            return; // パーティクルを有効にしない設定ではエフェクトを表示しない
        }

        effLane.transform.SetParent(cardInstances[diceValueIndex][0].transform, false);
        effLaneAnimator.Play(AnimationNameHash_EffDiceLine);
    }

    /// <summary>
    /// Looks up the cell by id; when no cell is found it reports false with pos set to zero.
    /// </summary>
    public bool TryGetMedalEffectPos(int playerIndex, ulong battleCardId, out UnityEngine.Vector3 pos) {
        Machikoro.Battle.BattleCardViewModel card = battleContext.GetBattleCard(battleCardId);
        BattleStageCard stageCard = GetBattleStageCard(battleCardId);
        if(stageCard != null) {
            return stageCard.TryGetMedalEffectPos(out pos);
        }

        pos = UnityEngine.Vector3.zero;
        return false;
    }

    /// <summary>
    /// Same as the id overload but resolves by location; invalid locations give false and zero.
    /// </summary>
    public bool TryGetMedalEffectPos(Machikoro.Battle.Location loc, out UnityEngine.Vector3 pos) {
        BattleStageCard stageCard = GetBattleStageCard(loc);
        if(stageCard != null) {
            return stageCard.TryGetMedalEffectPos(out pos);
        }
        pos = UnityEngine.Vector3.zero;
        return false;
    }

    /// <summary>
    /// Silently ignores ids that resolve to no cell.
    /// </summary>
    public void ShowCardSuspendedIndicator(ulong battleCardId, bool shows) {
        BattleStageCard stageCard = GetBattleStageCard(battleCardId);
        if(stageCard != null) {
            stageCard.ShowCardSuspendedIndicator(shows);
        }
    }

    /// <summary>
    /// Silently ignores locations the battle context rejects.
    /// </summary>
    public void ShowSpaceDisabledIndicator(Machikoro.Battle.Location loc, bool shows) {
        BattleStageCard stageCard = GetBattleStageCard(loc);
        if(stageCard != null) {
            stageCard.ShowSpaceDisabledIndicator(shows);
        }
    }

    /// <summary>
    /// Collects every cell reporting IsSuspended, so a card present on several cells appears once
    /// per cell.
    /// </summary>
    public System.Collections.Generic.List<BattleStageCard> GetSuspendedCards() {
        System.Collections.Generic.List<BattleStageCard> cards = new System.Collections.Generic.List<BattleStageCard>();
        for(int i = 0; i < cardInstances.Length; ++i) {
            for(int j = 0; j < cardInstances[i].Length; ++j) {
                BattleStageCard stageCard = cardInstances[i][j];
                if(stageCard != null) {
                    if(stageCard.IsSuspended()) {
                        cards.Add(stageCard);
                    }
                }
            }
        }
        return cards;
    }

    /// <summary>
    /// Like GetSuspendedCards, but it skips empty cells (BattleCardId 0) and keeps the ones not
    /// suspended.
    /// </summary>
    public System.Collections.Generic.List<BattleStageCard> GetNotSuspendedCards() {
        System.Collections.Generic.List<BattleStageCard> cards = new System.Collections.Generic.List<BattleStageCard>();
        for(int i = 0; i < cardInstances.Length; ++i) {
            for(int j = 0; j < cardInstances[i].Length; ++j) {
                BattleStageCard stageCard = cardInstances[i][j];
                if(stageCard != null) {
                    if(stageCard.BattleCardId != 0ul) {
                        if(!stageCard.IsSuspended()) {
                            cards.Add(stageCard);
                        }
                    }
                }
            }
        }
        return cards;
    }

    /// <summary>
    /// Applies to every cell, including empty ones.
    /// </summary>
    public void ShowAllCardSuspendedIndicator(bool shows) {
        for(int i = 0; i < cardInstances.Length; ++i) {
            for(int j = 0; j < cardInstances[i].Length; ++j) {
                BattleStageCard stageCard = cardInstances[i][j];
                if(stageCard != null) {
                    stageCard.ShowCardSuspendedIndicator(shows);
                }
            }
        }
    }

    /// <summary>
    /// Pushes the current player index to every cell of the grid.
    /// </summary>
    public void NotifyCurrentPlayer(int playerIndex) {
        for(int i = 0; i < cardInstances.Length; ++i) {
            for(int j = 0; j < cardInstances[i].Length; ++j) {
                cardInstances[i][j].SetCurrentPlayerIndex(playerIndex);
            }
        }
    }

    /// <summary>
    /// Builds the selectable grid in three stages. The location type seeds activateList, the option
    /// then narrows the cells already on, and magic cards are further filtered by blocking and
    /// barrier rules. The result is then shown through SetUpSelectableLocations. Dice values arrive
    /// 1-based and are turned into column indices.
    /// </summary>
    public void SetUpSelectableLocationsAll(int playerIndex,
            Machikoro.Battle.ESelectLocationType type,
            int diceValueMin, int diceValueMax, int selectablePlayerBits,
            Machikoro.Battle.ESelectLocationOption option,
            int optionCardId,
            Machikoro.CardType optionCardType,
            Machikoro.CardCategory optionCardCategory,
            int optionLocation,
            bool isMagicCard = false) {
        // Clears the shared buffer first, so any cell a seeding case does not set stays off.
        ClearSelectableLocationsWork();

        bool selectsDice = false;

        int diceIndexMin = diceValueMin - 1;
        int diceIndexMax = diceValueMax - 1;

        switch(type) {
            case Machikoro.Battle.ESelectLocationType.LocationAll:
                for(int i = 0; i < activateList.Length; ++i) {
                    for(int j = 0; j < activateList[i].Length; ++j) {
                        activateList[i][j] = true;
                    }
                }
                break;
            case Machikoro.Battle.ESelectLocationType.LocationCard:
                for(int i = 0; i < activateList.Length; ++i) {
                    for(int j = 0; j < activateList[i].Length; ++j) {
                        bool on = false;
                        // Turns on only primary cells holding a valid, non-landmark card whose
                        // owner's bit is in selectablePlayerBits. Example: bits 0b0101 allow
                        // players 0 and 2, and a card of player 2 tests bit 1 << 2 = 4, which
                        // matches.
                        Machikoro.Battle.PlacementInfo placementInfo = battleContext.Stage.GetPlacementInfo(new Machikoro.Battle.Location(i, j));
                        if(placementInfo.IsPrimary) {
                            ulong stageCardId = placementInfo.BattleCardId;
                            if(Machikoro.Battle.BattleContext.IsValidBattleCardId(stageCardId)) {
                                int stageCardPlayerBits = 1 << placementInfo.PlayerIndex;
                                if((selectablePlayerBits & stageCardPlayerBits) != 0) {
                                    on = !battleContext.IsLandmarkCard(stageCardId);
                                }
                            }
                        }
                        activateList[i][j] = on;
                    }
                }
                break;
            // Mirror of LocationCard that keeps landmark cards instead of excluding them.
            case Machikoro.Battle.ESelectLocationType.LocationLandmark:
                for(int i = 0; i < activateList.Length; ++i) {
                    for(int j = 0; j < activateList[i].Length; ++j) {
                        bool on = false;
                        Machikoro.Battle.PlacementInfo placementInfo = battleContext.Stage.GetPlacementInfo(new Machikoro.Battle.Location(i, j));
                        if(placementInfo.IsPrimary) {
                            ulong stageCardId = placementInfo.BattleCardId;
                            if(Machikoro.Battle.BattleContext.IsValidBattleCardId(stageCardId)) {
                                int stageCardPlayerBits = 1 << placementInfo.PlayerIndex;
                                if((selectablePlayerBits & stageCardPlayerBits) != 0) {
                                    on = battleContext.IsLandmarkCard(stageCardId);
                                }
                            }
                        }
                        activateList[i][j] = on;
                    }
                }
                break;
            case Machikoro.Battle.ESelectLocationType.LocationDice:
                // Indexes columns diceIndexMin..diceIndexMax without a range check, so
                // diceValueMin must be at least 1 and diceValueMax at most DiceValueCount.
                for(int i = diceIndexMin; i <= diceIndexMax; ++i) {
                    for(int j = 0; j < activateList[i].Length; ++j) {
                        activateList[i][j] = true;
                    }
                }
                break;
            case Machikoro.Battle.ESelectLocationType.LocationPlayer:
                for(int i = 0; i < activateList.Length; ++i) {
                    for(int j = 0; j < activateList[i].Length; ++j) {
                        // Uses each cell's own player index; indices of 4 or more are skipped and
                        // keep the cleared false.
                        int stageCardPlayerIndex = cardInstances[i][j].PlayerIndex;
                        if(stageCardPlayerIndex >= 4) {
                            continue;
                        }

                        activateList[i][j] = ((selectablePlayerBits & (1 << stageCardPlayerIndex)) != 0);
                    }
                }
                break;
        }

        // Every option except OptionAll only revisits cells already on, so options can narrow the
        // selection but never widen it.
        switch(option) {
            case Machikoro.Battle.ESelectLocationOption.OptionAll: {
                break;
            }
            // A negative cell player index means free here: occupied cells (index 0 or above) are
            // switched off.
            case Machikoro.Battle.ESelectLocationOption.OptionFreeOnly: {
                for(int i = 0; i < activateList.Length; ++i) {
                    for(int j = 0; j < activateList[i].Length; ++j) {
                        if(!activateList[i][j]) {
                            continue;
                        }

                        int stageCardPlayerIndex = cardInstances[i][j].PlayerIndex;
                        if(stageCardPlayerIndex >= 0) {
                            activateList[i][j] = false;
                        }
                    }
                }
                break;
            }
            // Inverse of OptionFreeOnly: cells with a negative player index are switched off.
            case Machikoro.Battle.ESelectLocationOption.OptionBuiltOnly: {
                for(int i = 0; i < activateList.Length; ++i) {
                    for(int j = 0; j < activateList[i].Length; ++j) {
                        if(!activateList[i][j]) {
                            continue;
                        }

                        int stageCardPlayerIndex = cardInstances[i][j].PlayerIndex;
                        if(stageCardPlayerIndex < 0) {
                            activateList[i][j] = false;
                        }
                    }
                }
                break;
            }
            // Keeps only columns inside the dice range, with both ends inclusive.
            case Machikoro.Battle.ESelectLocationOption.OptionDice: {
                for(int i = 0; i < activateList.Length; ++i) {
                    for(int j = 0; j < activateList[i].Length; ++j) {
                        if(!activateList[i][j]) {
                            continue;
                        }

                        if(i < diceIndexMin || i > diceIndexMax) {
                            activateList[i][j] = false;
                        }
                    }
                }
                break;
            }
            // Keeps cells owned by players 0–3 whose bit is set in selectablePlayerBits.
            case Machikoro.Battle.ESelectLocationOption.OptionPlayer: {
                for(int i = 0; i < activateList.Length; ++i) {
                    for(int j = 0; j < activateList[i].Length; ++j) {
                        if(!activateList[i][j]) {
                            continue;
                        }

                        int stageCardPlayerIndex = cardInstances[i][j].PlayerIndex;
                        if(stageCardPlayerIndex < 0 || stageCardPlayerIndex >= 4) {
                            activateList[i][j] = false;
                        } else {
                            activateList[i][j] = ((selectablePlayerBits & (1 << stageCardPlayerIndex)) != 0);
                        }
                    }
                }
                break;
            }
            // The type, category and card-ID options all switch empty cells off, because Card is
            // null there.
            case Machikoro.Battle.ESelectLocationOption.OptionCardType: {
                for(int i = 0; i < activateList.Length; ++i) {
                    for(int j = 0; j < activateList[i].Length; ++j) {
                        if(!activateList[i][j]) {
                            continue;
                        }

                        Machikoro.CardViewModel card = cardInstances[i][j].Card;
                        if(card == null || card.Type != optionCardType) {
                            activateList[i][j] = false;
                        }
                    }
                }
                break;
            }
            case Machikoro.Battle.ESelectLocationOption.OptionCardCategory: {
                for(int i = 0; i < activateList.Length; ++i) {
                    for(int j = 0; j < activateList[i].Length; ++j) {
                        if(!activateList[i][j]) {
                            continue;
                        }

                        Machikoro.CardViewModel card = cardInstances[i][j].Card;
                        if(card == null || card.Category != optionCardCategory) {
                            activateList[i][j] = false;
                        }
                    }
                }
                break;
            }
            case Machikoro.Battle.ESelectLocationOption.OptionCardID: {
                for(int i = 0; i < activateList.Length; ++i) {
                    for(int j = 0; j < activateList[i].Length; ++j) {
                        if(!activateList[i][j]) {
                            continue;
                        }

                        Machikoro.CardViewModel card = cardInstances[i][j].Card;
                        if(card == null || card.Id != optionCardId) {
                            activateList[i][j] = false;
                        }
                    }
                }
                break;
            }
            // Keeps a single row; row 0 also makes SetUpSelectableLocations highlight the dice
            // labels for the kept cells.
            case Machikoro.Battle.ESelectLocationOption.OptionLocationIndexOnly: {
                if(optionLocation == 0) {
                    selectsDice = true;
                }

                for(int i = 0; i < activateList.Length; ++i) {
                    for(int j = 0; j < activateList[i].Length; ++j) {
                        if(!activateList[i][j]) {
                            continue;
                        }

                        if(j != optionLocation) {
                            activateList[i][j] = false;
                        }
                    }
                }
                break;
            }
            case Machikoro.Battle.ESelectLocationOption.OptionSuspendedOnly: {
                for(int i = 0; i < activateList.Length; ++i) {
                    for(int j = 0; j < activateList[i].Length; ++j) {
                        if(!activateList[i][j]) {
                            continue;
                        }

                        activateList[i][j] = cardInstances[i][j].IsSuspended();
                    }
                }
                break;
            }
        }


        if(isMagicCard) {
            // OptionLocationIndexOnlyのときは無効になっているかを判定しない
            if(option != Machikoro.Battle.ESelectLocationOption.OptionLocationIndexOnly) {
                for(int i = 0; i < activateList.Length; ++i) {
                    for(int j = 0; j < activateList[i].Length; ++j) {
                        if(activateList[i][j]) {
                            Machikoro.Battle.Location loc = new Machikoro.Battle.Location(i, j);
                            // Cells blocked by a peripheral effect go off first. Otherwise an
                            // activated, non-landmark card is dropped when its owner has it
                            // barriered against magic.
                            if(battleContext.Stage.IsBlockSelectingMagicTargetByPeripheralEffect(loc)) {
                                activateList[i][j] = false;
                            } else {
                                Machikoro.Battle.PlacementInfo placementInfo = battleContext.Stage.GetPlacementInfo(loc);
                                if(placementInfo != null) {
                                    if(placementInfo.IsActivated) {
                                        if(!battleContext.IsLandmarkCard(placementInfo.BattleCardId)) {
                                            if(battleContext.Players[placementInfo.PlayerIndex].IsBarrieredCardByMagicEffect(placementInfo.BattleCardId)) {
                                                activateList[i][j] = false; // バリアカードは魔法目的に出来ない
                                                continue;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Hands over the shared buffer, so the effects reflect exactly the grid built above.
        SetUpSelectableLocations(playerIndex, activateList, selectsDice);
    }


    /// <summary>
    /// Lazily allocated work grid the same shape as cardInstances; it is reused and overwritten by
    /// every selection build.
    /// </summary>
    private bool[][] activateList;

    /// <summary>
    /// Allocates the buffer on first use, which reads cardInstances and so needs setup to be done,
    /// then resets every entry to false.
    /// </summary>
    public void ClearSelectableLocationsWork() {
        if(activateList == null) {
            activateList = new bool[cardInstances.Length][];
            for(int i = 0; i < activateList.Length; ++i) {
                activateList[i] = new bool[cardInstances[i].Length];
            }
        }
        for(int i = 0; i < activateList.Length; ++i) {
            for(int j = 0; j < activateList[i].Length; ++j) {
                activateList[i][j] = false;
            }
        }
    }

    /// <summary>
    /// For each on cell, row 0 highlights the dice label and enables its select collider when
    /// selectsDice is true; any other on cell plays the placement effect. A cell with a card passes
    /// its card's width and width index, an empty cell passes 1 and 0. Off cells stop the placement
    /// effect, and at row 0 also the column's dice label effect. The table must not be larger than
    /// the grid.
    /// </summary>
    public void SetUpSelectableLocations(int playerIndex, bool[][] selectableLocationTable, bool selectsDice) {
        for(int i = 0; i < selectableLocationTable.Length; ++i) {
            for(int j = 0; j < selectableLocationTable[i].Length; ++j) {
                if(selectableLocationTable[i][j]) {
                    if(selectsDice && j == 0) {
                        cardInstances[i][j].SetDiceSelectCollider(true);
                        stageDiceValues[i].PlaySelectDiceEffect(playerIndex);
                    } else {
                        int width = 1;
                        int widthIndex = 0;
                        if(cardInstances[i][j].Card != null) {
                            width = cardInstances[i][j].Width;
                            widthIndex = cardInstances[i][j].WidthIndex;
                        }
                        cardInstances[i][j].PlayPlacementEffect(playerIndex, width, widthIndex);
                    }
                } else {
                    if(j == 0) {
                        stageDiceValues[i].StopSelectDiceEffect();
                    }
                    cardInstances[i][j].StopPlacementEffect(false);
                }
            }
        }
    }

    /// <summary>
    /// Highlights a prospective footprint of width columns from baseLoc, skipping columns outside
    /// the board and passing each column's offset as its width index.
    /// </summary>
    public void PlayPlaceableEffect(int playerIndex, Machikoro.Battle.Location baseLoc, int width) {
        for(int i = 0; i < width; ++i) {
            Machikoro.Battle.Location loc = new Machikoro.Battle.Location(baseLoc.DiceValueIndex + i, baseLoc.RowIndex);
            if(!battleContext.IsValidLocation(loc)) {
                continue;
            }

            cardInstances[loc.DiceValueIndex][loc.RowIndex].PlayPlacementEffect(playerIndex, width, i);
        }
    }

    /// <summary>
    /// Row-0 locations also stop the column's dice label effect, matching how
    /// SetUpSelectableLocations keys dice highlighting on row 0.
    /// </summary>
    public void StopPlaceableEffect(Machikoro.Battle.Location loc, bool keepTouch = false) {
        if(!battleContext.IsValidLocation(loc)) {
            return;
        }

        cardInstances[loc.DiceValueIndex][loc.RowIndex].StopPlacementEffect(keepTouch);
        if(loc.RowIndex == 0) {
            stageDiceValues[loc.DiceValueIndex].StopSelectDiceEffect();
        }
    }

    /// <summary>
    /// Only row-0 locations can highlight a dice label; other rows and invalid locations do
    /// nothing.
    /// </summary>
    public void PlayPlaceableDiceEffect(int playerIndex, Machikoro.Battle.Location loc) {
        if(!battleContext.IsValidLocation(loc)) {
            return;
        }

        if(loc.RowIndex != 0) {
            return;
        }
        cardInstances[loc.DiceValueIndex][loc.RowIndex].SetDiceSelectCollider(true);
        stageDiceValues[loc.DiceValueIndex].PlaySelectDiceEffect(playerIndex);
    }

    /// <summary>
    /// keepTouch is passed through to each cell; every dice label effect is stopped regardless of
    /// it.
    /// </summary>
    public void StopAllPlaceableEffect(bool keepTouch) {
        for(int i = 0; i < cardInstances.Length; ++i) {
            for(int j = 0; j < cardInstances[i].Length; ++j) {
                cardInstances[i][j].StopPlacementEffect(keepTouch);
            }
        }
        for(int i = 0; i < stageDiceValues.Length; ++i) {
            stageDiceValues[i].StopSelectDiceEffect();
        }
    }

    /// <summary>
    /// Rebuilds the selection from cells whose touch effect is still active and reapplies it, which
    /// also stops the effect on every other cell.
    /// </summary>
    public void ReshowTouchablePlacementEffects(int playerIndex, bool selectsDice) {
        ClearSelectableLocationsWork();

        for(int i = 0; i < cardInstances.Length; ++i) {
            for(int j = 0; j < cardInstances[i].Length; ++j) {
                if(cardInstances[i][j].TouchEffectActive) {
                    activateList[i][j] = true;
                }
            }
        }

        SetUpSelectableLocations(playerIndex, activateList, selectsDice);
    }

    /// <summary>
    /// An occupied cell raises every cell of its card, starting from primary column DiceValueIndex
    /// − WidthIndex. Example: a width-2 card seen from column 5 with WidthIndex 1 raises columns 4
    /// and 5. An empty cell raises only itself, and loc is not validated.
    /// </summary>
    public void RaiseStageCard(Machikoro.Battle.Location loc, float duration, float delay = 0.0f) {
        BattleStageCard stageCard = cardInstances[loc.DiceValueIndex][loc.RowIndex];
        if(stageCard.Card != null) {
            int primaryDiceIndex = loc.DiceValueIndex - stageCard.WidthIndex;
            for(int i = 0; i < stageCard.Width; ++i) {
                BattleStageCard primaryStageCard = cardInstances[primaryDiceIndex + i][loc.RowIndex];
                primaryStageCard.RaiseSpace(duration, delay);
            }
        } else {
            stageCard.RaiseSpace(duration, delay);
        }
    }

    /// <summary>
    /// Out-of-range columns are ignored. Rows rise one after another, 0.1 s apart: with delay 0 and
    /// three rows, the delays are 0, 0.1 and 0.2 s.
    /// </summary>
    public void RaiseDiceLane(int diceIndex, float duration, float delay) {
        if(diceIndex < 0 || diceIndex >= cardInstances.Length) {
            return;
        }
        BattleStageCard.DisableComboSound();

        for(int i = 0; i < cardInstances[diceIndex].Length; ++i) {
            RaiseStageCard(new Machikoro.Battle.Location(diceIndex, i), duration, delay + (i * 0.1f));
        }
    }

    /// <summary>
    /// Does nothing when the card's stage location is invalid.
    /// </summary>
    public void PlayComboEffect(ulong battleCardId, bool isSet) {
        Machikoro.Battle.Location loc = battleContext.Stage.GetLocation(battleCardId);
        if(battleContext.IsValidLocation(loc)) {
            PlayComboEffect(loc, isSet);
        }
    }

    // 同じコンボに属するカードにエフェクトを再生
    public void PlayComboEffect(Machikoro.Battle.Location loc, bool isSet) {
        // A ComboId of 0 or less means no combo, so nothing plays and no jingle is cued. Every
        // cell with the same ComboId is affected in scan order, dice index first, then row. For a
        // set, each one is raised with a delay that grows by 0.1 s per match. The jingle is cued
        // once, after the loop.
        Machikoro.Battle.PlacementInfo placementInfo = battleContext.Stage.GetPlacementInfo(loc);
        if(placementInfo != null) {
            if(placementInfo.ComboId > 0) {
                int orderIndex = 0;
                for(int i = 0; i < battleContext.Stage.DiceValueCount; ++i) {
                    for(int j = 0; j < battleContext.Stage.TotalRowCount; ++j) {
                        Machikoro.Battle.Location targetLocation = new Machikoro.Battle.Location(i, j);
                        Machikoro.Battle.PlacementInfo targetPlacementInfo = battleContext.Stage.GetPlacementInfo(targetLocation);
                        if(targetPlacementInfo != null) {
                            if(targetPlacementInfo.ComboId == placementInfo.ComboId) {
                                if(isSet) {
                                    RaiseStageCard(targetLocation, 0.01f, 0.1f * orderIndex);
                                    PlayComboSetEffect(targetLocation);
                                } else {
                                    PlayComboOnEffect(targetLocation);
                                }
                                ++orderIndex;
                            }
                        }
                    }
                }

                // ジングル
                BattleStageCard.CueComboSound();
            }
        }
    }


    /// <summary>
    /// Refreshes the disabled indicator for every cell the stage has placement info for. It is
    /// shown only when a peripheral effect blocks activation and the card is not a landmark; cells
    /// without placement info keep their current indicator.
    /// </summary>
    public void UpdateStageEffects() {
        Machikoro.Battle.StageViewModel stage = battleContext.Stage;
        for(int i = 0; i < stage.DiceValueCount; ++i) {
            for(int j = 0; j < stage.TotalRowCount; ++j) {
                Machikoro.Battle.Location loc = new Machikoro.Battle.Location(i, j);
                Machikoro.Battle.PlacementInfo placementInfo = stage.GetPlacementInfo(loc);
                if(placementInfo == null) {
                    continue;
                }

                bool blocking = (stage.IsBlockActivatingCardByPeripheralEffect(loc) && !battleContext.IsLandmarkCard(placementInfo.BattleCardId));

                ShowSpaceDisabledIndicator(loc, blocking);
            }
        }
    }

    /// <summary>
    /// Counts cells, not cards: each cell holding a non-landmark card of that player adds one.
    /// </summary>
    public int GetPlayerCardCount(int playerIndex) {
        int count = 0;
        for(int i = 0; i < cardInstances.Length; ++i) {
            for(int j = 0; j < cardInstances[i].Length; ++j) {
                if(cardInstances[i][j].Card != null) {
                    if(!cardInstances[i][j].Card.IsLandmarkCard) {
                        if(cardInstances[i][j].PlayerIndex == playerIndex) {
                            ++count;
                        }
                    }
                }
            }
        }
        return count;
    }

    /// <summary>
    /// The turn player's flash is set on every cell even when particles are limited; only the
    /// avatar count and position updates are skipped then.
    /// </summary>
    public void UpdateStageAvatars() {
        int playerIndex = (int)battleContext.PlayerTurnState.PlayerIndex;

        for(int i = 0; i < cardInstances.Length; ++i) {
            for(int j = 0; j < cardInstances[i].Length; ++j) {
                // ターンプレイヤーになったときの使う光る軸
                cardInstances[i][j].SetFlashEnable(playerIndex);
            }
        }

        if(QualityManager.LimitParticles) {
            return; // パーティクルを有効にしない設定ではアバターの表示を切り替えない
        }

        actorManager.UpdateAvatarNum(playerIndex);
        actorManager.UpdateAllPositions(playerIndex);
    }

    /// <summary>
    /// Plays the firework instance created stopped during setup; it needs setup to have run.
    /// </summary>
    public void PlayFireworks() {
        fireworkEffect.Play();
    }

    public void StopFireworks() {
        fireworkEffect.Stop();
    }
}
