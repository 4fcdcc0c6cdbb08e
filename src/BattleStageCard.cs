/*
 * Runs one space of the battle stage board. Setup builds a child root that holds a base plane, a
 * block, a card effect and a touch collider; PlaceLandmark or PlacePlayerCard then fills the
 * space, and ActivateLandmark, DeactivateLandmark and RemovePlayerCard change or clear it. A card
 * wider than one space is spread over several instances, told apart by WidthIndex, and only the
 * one at WidthIndex 0 gets the building model. BatchUpdate, registered in Awake, uses the game
 * delta time on each call to fade the model's brightness, run the raise animation started by
 * RaiseSpace, and flatten and destroy a removed model. A static combo index is shared by every
 * instance, so the combo sound advances across spaces.
 */
using UnityEngine;
using Machikoro;

using PlacementInfo = Machikoro.Battle.PlacementInfo;

public class BattleStageCard : EngineBehaviour
{
    public const string TableCardBaseName = "TableCard";
    public const string CardBaseName = "BattleCard";

    /// <summary>
    /// PlayerIndex value that marks a landmark space. PlaceLandmark and DeactivateLandmark set it,
    /// ShowBaseColorPlane never shows the colored plane for it, and ShowLandmarkPlane only shows
    /// its plane for it.
    /// </summary>
    const int BankOwnerPlayerIndex = 127;

    /// <summary>
    /// Static, so every space shares it: the index of the next combo sound, or -1 when combo sounds
    /// are off. Each space that enters its rise plays the sound at this index and then advances it
    /// modulo the array length, so five spaces raised in turn play indexes 0, 1, 2, 3, 4 and a
    /// sixth wraps back to 0.
    /// </summary>
    private static int ComboIndex = 0;

    /// <summary>
    /// Sounds cycled by ComboIndex; the array length sets the wrap point.
    /// </summary>
    private Sound.BattleSeId[] comboSounds = new Sound.BattleSeId[]
    {
        Sound.BattleSeId.SE_39_01,
        Sound.BattleSeId.SE_39_02,
        Sound.BattleSeId.SE_39_03,
        Sound.BattleSeId.SE_39_04,
        Sound.BattleSeId.SE_39_05
    };

    /// <summary>
    /// Id used to look up Card through BattleContext; RemovePlayerCard resets it to 0.
    /// </summary>
    public ulong BattleCardId;

    /// <summary>
    /// Added to the ModelNull position computed from the width offset, which lifts the model 0.1
    /// units on y.
    /// </summary>
    public Vector3 ModelHeightOffset = new Vector3(0, 0.1f, 0);

    /// <summary>
    /// Seconds a removed model takes to flatten. BatchUpdate sets its y scale to RemovingTimer /
    /// RemovingTime, so with 0.2 s left of 0.5 the height is 0.4.
    /// </summary>
    public float RemovingTime = 0.5f;

    /// <summary>
    /// Height added to the model or base position in TryGetMedalEffectPos.
    /// </summary>
    Vector3 MedalEffectPosOffset = Vector3.up * 3.5f;

    /// <summary>
    /// Fade amount kept in 0 to 1. It moves toward IsModelActive at 4 per second, so a full fade
    /// takes 0.25 s, and BatchUpdate maps it to a grey between 0.25 and 1.
    /// </summary>
    float modelActiveRate = 1;

    /// <summary>
    /// Set by SetCurrentPlayerIndex and passed on to the suspended indicator.
    /// </summary>
    bool isModelSuspended = false;

    /// <summary>
    /// The building model instance. While it is null, AttachModelTo and both animation methods do
    /// nothing.
    /// </summary>
    GameObject modelRoot;
    BuildingControl modelControl;
    Animation modelNullAnim;

    Renderer[] modelRenderers_;
    /// <summary>
    /// Every material of every model renderer, flattened. It is rebuilt whenever modelRenderers is
    /// assigned, so BatchUpdate can tint the materials without walking the renderers each time.
    /// </summary>
    Material[] modelMaterials;

    #region ModelNull

    /// <summary>
    /// Parent of the model, created anew for each placement. Its local position shifts the model
    /// along a card that spans several spaces.
    /// </summary>
    public GameObject ModelNull { get; private set; }
    public Vector3 BasePosition { get { return BaseCube.transform.position; } }
    /// <summary>
    /// Falls back to the base block's position when there is no ModelNull, as after
    /// RemovePlayerCard.
    /// </summary>
    public Vector3 ModelPosition { get { return ModelNull == null ? BasePosition : ModelNull.transform.position; } }

    public string ModelNullActiveAnimationName = "ModelNull@active";

    #endregion

    /// <summary>
    /// Each of the up and down moves of a raise lasts RAISE_TIME, and RootObject reaches RAISE_LOC
    /// at the top.
    /// </summary>
    readonly float RAISE_TIME = 0.2f;
    readonly Vector3 RAISE_LOC = new Vector3(0, 2.5f, 0);

    /// <summary>
    /// raiseTimer counts down the current raiseStatus phase; raiseDuration is the hold length
    /// passed to RaiseSpace.
    /// </summary>
    float raiseDuration;
    float raiseTimer;
    ERAISE_STATUS raiseStatus;

    public string BattleCardInfoAnimationName = "BattleCardInfo@normal";

    /// <summary>
    /// Set by Setup. Most methods return early until then, because the root objects, the collider
    /// and the context references only exist after it.
    /// </summary>
    public bool IsSetup { get; private set; }

    /// <summary>
    /// Owner of the card here: -1 when the space is empty, BankOwnerPlayerIndex for a landmark
    /// space, and otherwise an index into BattleContext.Players.
    /// </summary>
    public int PlayerIndex = -1;

    /// <summary>
    /// Restarts the shared combo cycle at its first sound, for every instance.
    /// </summary>
    public static void CueComboSound()
    {
        ComboIndex = 0;
    }

    /// <summary>
    /// Raised spaces play no combo sound until CueComboSound is called again.
    /// </summary>
    public static void DisableComboSound()
    {
        ComboIndex = -1;
    }

    /// <summary>
    /// Passed to the card effect in ActivateLandmark and PlacePlayerCard to color the build effect;
    /// it falls back to None whenever IsValidIndex rejects PlayerIndex.
    /// </summary>
    public Machikoro.Battle.EPlayerColor PlayerColorIndex
    {
        get
        {
            var players = BattleContext.Players;

            if (players.IsValidIndex(PlayerIndex))
            {
                return players[PlayerIndex].PlayerColorIndex;
            }
            else
            {
                return Machikoro.Battle.EPlayerColor.None;
            }
        }
    }

    public Machikoro.Battle.Location Location { get; private set; }

    /// <summary>
    /// Width is the number of spaces the card spans and WidthIndex is this instance's position
    /// among them. RemovePlayerCard sets both to -1, which UpdateColliderSize treats like a
    /// one-wide card.
    /// </summary>
    public int Width { get; private set; }
    public int WidthIndex { get; private set; }

    /// <summary>
    /// Target state for the brightness fade and the ModelNull animation in BatchUpdate.
    /// </summary>
    public bool IsModelActive { get; private set; }

    public Machikoro.CardViewModel Card { get; private set; }

    Renderer[] modelRenderers
    {
        get { return modelRenderers_; }
        // Assigning this rebuilds modelMaterials. When SafeLength reports no renderers, as after
        // the null assignments in RemovePlayerCard and DeactivateLandmark, modelMaterials becomes
        // null and the tint loop does nothing.
        set
        {
            modelRenderers_ = value;

            if (modelRenderers_.SafeLength() > 0)
            {
                var dest = new System.Collections.Generic.List<Material>();

                for (int i = 0; i < modelRenderers_.Length; i++)
                {
                    var renderer = modelRenderers_[i];
                    // In Unity, reading Renderer.materials gives the renderer its own material
                    // instances, so the tint applies to this model and not to the shared material
                    // assets.
                    var src = renderer.materials;

                    for (int j = 0; j < src.SafeLength(); j++)
                    {
                        dest.Add(src[j]);
                    }
                }

                modelMaterials = dest.ToArray();
            }
            else
            {
                modelMaterials = null;
            }
        }
    }

    GameObject RemovingModelNull { get; set; } // スペースから消去しようとしている建物の配置空間
    float RemovingTimer { get; set; } // スペースから消去しようとしている建物の消去カウンタ

    //reference

    /// <summary>
    /// バトルのコンテキスト
    /// </summary>
    public Machikoro.Battle.BattleContext BattleContext { get; private set; }

    /// <summary>
    /// Told when the up phase and the down phase of a raise begin, so it can animate the character
    /// at this space.
    /// </summary>
    BattleActorManager actorManager;

    public BattleResources BattleResources { get; private set; }

    public BattleStage BattleStage { get; private set; }

    public GameObject RootObject { get; private set; }
    /// <summary>
    /// Block shown while no plane is showing. Both plane methods set it to the opposite of whether
    /// they show their plane.
    /// </summary>
    GameObject BaseCube;

    public CardBasePlane BaseColorPlane { get; private set; }

    GameObject CardEffectParticlePrefab;
    GameObject cardEffectObject;
    BattleCardEffect playerCardEffect;
    /// <summary>
    /// True only after ShowBaseColorPlane really activates the colored plane; both plane methods
    /// clear it first.
    /// </summary>
    public bool IsBasePlayerColorShowing { get; private set; }

    /// <summary>
    /// Sign on an unbuilt landmark. ActivateLandmark hides it and DeactivateLandmark shows it
    /// again.
    /// </summary>
    ConstructionSign constructionSign;

    /// <summary>
    /// Box used for touches, created in Setup at 5 by 5 by 5. UpdateColliderSize,
    /// PlayPlacementEffect and SetDiceSelectCollider reshape it.
    /// </summary>
    BoxCollider touchCollider;

    /// <summary>
    /// Set by PlayPlacementEffect and SetDiceSelectCollider; StopPlacementEffect clears it unless
    /// keepTouch is passed.
    /// </summary>
    bool touchEffectActive;

    public bool TouchEffectActive { get { return touchEffectActive; } set { touchEffectActive = value; } }

    void Awake()
    {
        // Registering here means BatchUpdate is called before Setup as well; it returns at once
        // until IsSetup is true.
        BatchUpdateManager.Register(this);

        gameObject.layer = LayerMask.NameToLayer("Default");
    }

    public override void BatchUpdate()
    {
        if (!IsSetup)
        {
            return;
        }

        // 建物のモデルの見た目のアニメーション
        if (ModelNull != null)
        {
            // Fade speed is 4 per second in both directions. Starting from 0, after 0.1 s the rate
            // is 0.4 and the grey is Lerp(0.25, 1, 0.4) = 0.55.
            if (IsModelActive)
            {
                var transitionSpeed = 4.0f;
                modelActiveRate += Engine.GameDeltaTime * transitionSpeed;
            }
            else
            {
                var transitionSpeed = 4.0f;
                modelActiveRate -= Engine.GameDeltaTime * transitionSpeed;
            }

            modelActiveRate = Mathf.Clamp(modelActiveRate, 0, 1);

            // The test is on the renderer array, but the loop runs over modelMaterials, which the
            // renderer setter keeps in step with it.
            if (modelRenderers != null)
            {
                var min = 0.25f;
                var max = 1.0f;
                var c = Mathf.Lerp(min, max, modelActiveRate);

                for (int i = 0; i < modelMaterials.SafeLength(); i++)
                {
                    var renderer = modelMaterials[i];
                    // Both shader colors get the same grey; the property names must match the ones
                    // the model's shader declares.
                    renderer.SetColor("_MainColor", new Color(c, c, c));
                    renderer.SetColor("_LightBrigtness", new Color(c, c, c));
                }
            }
            // ModelNullアニメーションを再生
            if (IsModelActive)
            {
                // Play is called on every update while the model is active.
                modelNullAnim.Play(ModelNullActiveAnimationName);
            }
            else
            {
                modelNullAnim.Stop();
                // Stopping the animation does not restore the scale it last sampled, so the scale
                // is set back to one.
                ModelNull.transform.localScale = new Vector3(1, 1, 1);
            }
        }

        // RaiseSpace starts at PREP, which waits out the delay. The phases then run UP for
        // RAISE_TIME, HOLD for raiseDuration and DOWN for RAISE_TIME, and end at NONE.
        switch (raiseStatus)
        {
            case ERAISE_STATUS.RAISE_PREP:
                // The clamp keeps the timer at or above zero and cuts any delay above 100 s down
                // to 100.
                raiseTimer = Mathf.Clamp(raiseTimer - Engine.GameDeltaTime, 0, 100);
                // 満了待ち後、上昇開始
                if (raiseTimer <= 0)
                {
                    raiseStatus = ERAISE_STATUS.RAISE_UP;
                    raiseTimer = RAISE_TIME;

                    // アニメーション再生
                    actorManager.JumpCharacterAtStageCard(this);

                    // The jump and the combo sound fire once, on the switch from PREP to UP.
                    if (ComboIndex >= 0)
                    {
                        AudioManager.PlaySystemSound((int)comboSounds[ComboIndex], 1.0f, false);
                        ComboIndex = (ComboIndex + 1) % comboSounds.Length;
                    }
                }
                break;
            case ERAISE_STATUS.RAISE_UP:
                raiseTimer = Mathf.Clamp(raiseTimer - Engine.GameDeltaTime, 0, RAISE_TIME);

                // time goes from 0 to 1 as the timer runs down. With 0.05 s of 0.2 left, time is
                // 0.75 and the root sits at y = 2.5 × 0.75 = 1.875.
                var time = 1 - (raiseTimer / RAISE_TIME);
                var newLocalPos = Vector3.Lerp(Vector3.zero, RAISE_LOC, time);

                RootObject.transform.localPosition = newLocalPos;

                if (raiseTimer <= 0)
                {
                    raiseStatus = ERAISE_STATUS.RAISE_HOLD;
                    // Frame time left over when the phase ends is dropped, because the next phase
                    // starts from its full length.
                    raiseTimer = raiseDuration;
                }
                break;
            case ERAISE_STATUS.RAISE_HOLD:
                raiseTimer = Mathf.Clamp(raiseTimer - Engine.GameDeltaTime, 0, 100);
                if (raiseTimer <= 0)
                {
                    raiseStatus = ERAISE_STATUS.RAISE_DOWN;
                    raiseTimer = RAISE_TIME;

                    // アニメーション終了
                    actorManager.LowerCharacterAtStageCard(this);
                }
                break;
            case ERAISE_STATUS.RAISE_DOWN:
                raiseTimer = Mathf.Clamp(raiseTimer - Engine.GameDeltaTime, 0, RAISE_TIME);

                var time2 = 1 - (raiseTimer / RAISE_TIME);
                // Mirror of the up phase, from RAISE_LOC back to the origin.
                var newLocalPos2 = Vector3.Lerp(RAISE_LOC, Vector3.zero, time2);
                RootObject.transform.localPosition = newLocalPos2;

                if (raiseTimer <= 0)
                {
                    raiseStatus = ERAISE_STATUS.RAISE_NONE;
                    raiseTimer = 0;
                }
                break;
        }

        // 消去時アニメーション

        if (RemovingTimer > 0)
        {
            // The removed ModelNull keeps shrinking here while the space's own fields are already
            // cleared, so a new card can be placed during the animation.
            RemovingTimer -= Engine.GameDeltaTime;

            if (RemovingTimer > 0)
            {
                if (RemovingModelNull != null)
                {
                    var rate = RemovingTimer / RemovingTime;
                    var localScale = RemovingModelNull.transform.localScale;
                    localScale.y = rate;
                    RemovingModelNull.transform.localScale = localScale;
                }
            }
            else
            {
                // Once time runs out the old ModelNull is destroyed, and the timer is pinned to 0
                // so this block stops running.
                DestroyRemovingModel();
                RemovingTimer = 0;
            }
        }
    }

    public void Setup(Machikoro.Battle.BattleContext context, BattleResources resources, BattleStage stage, BattleActorManager actor, Machikoro.Battle.Location loc)
    {
        // Expected to run once. It fills in the context references, then builds a BuildingRoot
        // child that holds every visual part of the space.
        IsSetup = true;

        BattleContext = context;
        BattleResources = resources;
        BattleStage = stage;
        actorManager = actor;

        {
            // A kinematic, gravity-free Rigidbody lets the collider take part in physics queries
            // while physics never moves the space.
            var rigidbody = gameObject.AddComponent<Rigidbody>();
            rigidbody.useGravity = false;
            rigidbody.isKinematic = true;
        }

        {
            touchCollider = gameObject.AddComponent<BoxCollider>();
            touchCollider.size = new Vector3(5f, 5f, 5f);
        }

        RootObject = new GameObject("BuildingRoot");
        // Only RootObject itself is put on Ignore Raycast; the touch collider is on this object,
        // which Awake puts on Default.
        RootObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        RootObject.transform.SetParent(gameObject.transform, false);

        RootObject.transform.localPosition = new Vector3(0, 0, 0);
        RootObject.transform.localRotation = Quaternion.identity;
        RootObject.transform.localScale = Vector3.one;

        var basePlanePrefab = Engine.SceneBase.GetScenePrefab("CardBasePlane");
        {
            var instance = InstantiatePrefab(basePlanePrefab, RootObject, false);
            BaseColorPlane = instance.GetComponentInChildren<CardBasePlane>();
            BaseColorPlane.SetBattleResources(BattleResources);
            // The plane starts hidden; ShowBaseColorPlane and ShowLandmarkPlane decide later
            // whether it shows.
            BaseColorPlane.gameObject.SetActive(false);
        }

        BaseCube = InstantiatePrefab(BattleResources.BlockPrefab, RootObject, false);

        CardEffectParticlePrefab = Engine.SceneBase.GetScenePrefab("BattleCardEffect");
        cardEffectObject = InstantiatePrefab(CardEffectParticlePrefab, RootObject, false);
        playerCardEffect = cardEffectObject.GetComponent<BattleCardEffect>();

        Location = loc;

        // The effect is set up last, after Location is stored, with this space passed in as its
        // owner.
        playerCardEffect.Setup(resources, this);
    }

    public void AttachModelTo(GameObject parent)
    {
        if (!IsSetup)
        {
            return;
        }

        if (modelRoot == null)
        {
            return;
        }

        if (parent != null)
        {
            // SetParent with false keeps the model's local position, rotation and scale under the
            // new parent. Passing null puts the model back under ModelNull.
            modelRoot.transform.SetParent(parent.transform, false);
        }
        else
        {
            modelRoot.transform.SetParent(ModelNull.transform, false);
        }
    }

    public void PlayAppearAnim()
    {
        if (!IsSetup)
        {
            return;
        }

        if (modelRoot == null)
        {
            return;
        }

        var anim = modelRoot.GetComponent<Animation>();
        // Does nothing unless the model's Animation has both clips. appear plays at once and loop
        // is queued to start after it.
        if (anim != null && anim.GetClip("appear") != null && anim.GetClip("loop") != null)
        {
            anim.PlayQueued("appear", QueueMode.PlayNow);
            anim.PlayQueued("loop", QueueMode.CompleteOthers);
        }
    }

    public void PlayLoopAnim()
    {
        if (!IsSetup)
        {
            return;
        }

        if (modelRoot == null)
        {
            return;
        }

        var anim = modelRoot.GetComponent<Animation>();
        if (anim != null && anim.GetClip("loop") != null)
        {
            // Starts loop at once without appear; it needs only the loop clip.
            anim.PlayQueued("loop", QueueMode.PlayNow);
        }
    }

    public void EnableCollider(bool @set)
    {
        if (!IsSetup)
        {
            return;
        }

        touchCollider.enabled = @set;
    }

    /// <summary>
    /// Readies one space of an unbuilt landmark owned by BankOwnerPlayerIndex. sideMax is always
    /// even, so the integer division is exact: with Width 2, WidthIndex 0 gets offset 1 and
    /// WidthIndex 1 gets -1, and with Width 1 the offset is 0.
    /// </summary>
    public void PlaceLandmark(ulong battleCardId, int widthIndex)
    {
        if (!IsSetup)
        {
            return;
        }

        PlayerIndex = BankOwnerPlayerIndex;
        BattleCardId = battleCardId;
        Card = BattleContext.GetBattleCard(BattleCardId);
        Width = Card.Battle.Width;
        WidthIndex = widthIndex;
        var sideMax = (Width - 1) * 2;
        var landmarkOffset = (sideMax / 2) - (widthIndex * 2);

        // 常時配置空間:{
        RootObject.transform.localPosition = new Vector3(0, 0, 0);
        RootObject.transform.localRotation = Quaternion.identity;
        RootObject.transform.localScale = Vector3.one;

        ShowLandmarkPlane(true);

        // Only the first space creates ModelNull and the construction sign; the other spaces of
        // the landmark create nothing here.
        if (WidthIndex == 0)
        {
            {
                ModelNull = InstantiatePrefab(BattleResources.Prefabs[(int)BattlePrefabs.BuildingModelNull], RootObject, false);
                ModelNull.transform.localPosition = BaseColorPlane.WidthOffset * landmarkOffset + ModelHeightOffset;
                modelNullAnim = ModelNull.GetComponent<Animation>();

                var constructionSignModelName = "construction_sign";
                // Two-wide landmarks use a wider sign prefab, and every other width uses the
                // single one.
                if (Width == 2)
                {
                    constructionSignModelName = "construction_sign_2";
                }

                var constructionSignPrefab = Engine.SceneBase.GetScenePrefab(constructionSignModelName);
                var instance = InstantiatePrefab(constructionSignPrefab, ModelNull, false);
                // The icon is only set when the sign prefab instantiated.
                if (instance != null)
                {
                    constructionSign = instance.GetComponentInChildren<ConstructionSign>();
                    constructionSign.SetCardIcon(Card);
                }
            }
        }
        // }

        UpdateColliderSize();
    }

    /// <summary>
    /// Builds the landmark for playerIndex and expects PlaceLandmark to have set Card and, on the
    /// first space, ModelNull. Every space plays the build effect, while the model and the
    /// announcement come only from WidthIndex 0.
    /// </summary>
    public void ActivateLandmark(int playerIndex)
    {
        if (!IsSetup)
        {
            return;
        }

        PlayerIndex = playerIndex;
        IsModelActive = true;

        if (constructionSign != null)
        {
            constructionSign.gameObject.SetActive(false);
        }

        {
            if (WidthIndex == 0)
            {
                var modelPrefab = BattleResources.GetBattleCardPrefab(BattleCardId);
                var model = InstantiatePrefab(modelPrefab, ModelNull, false);
                modelRoot = model;
                modelControl = modelRoot.GetComponentInChildren<BuildingControl>();
                modelControl.SetBattleSettings();

                {
                    PlayAppearAnim();
                }
                // MeshRenderers are preferred; SkinnedMeshRenderers are used only when the model
                // has none.
                modelRenderers = modelRoot.GetComponentsInChildren<MeshRenderer>();
                if (modelRenderers == null || modelRenderers.Length == 0)
                {
                    modelRenderers = modelRoot.GetComponentsInChildren<SkinnedMeshRenderer>();
                }
            }

            UpdateColliderSize();

            // PlayerIndex is already the activating player here, so the effect gets that player's
            // color.
            playerCardEffect.SetBuildingData(PlayerIndex, PlayerColorIndex, WidthIndex, Card);
            playerCardEffect.PlayBuildEffect(0.15f);

            if (WidthIndex == 0)
            {
                PlayLandmarkEffect();
            }
        }
    }

    public void DeactivateLandmark()
    {
        if (!IsSetup)
        {
            return;
        }

        // Returns the space to the landmark owner value, which ShowLandmarkPlane below depends on.
        PlayerIndex = BankOwnerPlayerIndex;

        IsModelActive = false;

        if (constructionSign != null)
        {
            constructionSign.gameObject.SetActive(true);
        }

        {
            if (modelRoot != null)
            {
                DestroyObject(modelRoot);
                modelRoot = null;
                modelRenderers = null;
            }
        }

        // Order matters here: the color plane is hidden and the block shown, then
        // ShowLandmarkPlane hides the block again, and on WidthIndex 0 it shows the landmark base
        // with IsModelActive false.
        ShowBaseColorPlane(false);
        ShowLandmarkPlane(true);
    }

    void PlayLandmarkEffect()
    {
        var duration = 1.0f;
        var tt = ResourceManager.BattleTextTable;

        var effect = BattleResources.StatusEffectManager;

        // Width 1 uses EffectBankrupt and every other width uses EffectBankrupt_2, whatever the
        // landmark's effect.
        var effectNo = Width == 1 ? BattlePrefabs.EffectBankrupt : BattlePrefabs.EffectBankrupt_2;

        AudioManager.PlaySystemSound(546, 1.0f, false); // ランドマーク出現音

        // The card UI only opens when PlayerIndex passes this range check; ActivateLandmark has
        // just set it to the activating player.
        if (PlayerIndex >= 0 && PlayerIndex <= BattleContext.PlayerCount)
        {
            var cardUI = EngineSingleton<UIManager>.Instance.GetBattleCard();
            cardUI.SetCard(Card, false);
            cardUI.ShowCard(false);
            cardUI.ShowDeckInfo(false);
            cardUI.SetTargetScale(new Vector3(0.5f, 0.5f, 1), true);
            cardUI.SetTargetPos(new Vector3(400, 0, 0), true);
            cardUI.HideCard(2.5f);
        }

        // The text is picked by the card's landmark effect, and a kind not listed here gets no
        // status effect. Every branch uses the same prefab, position and one-second duration.
        switch (Card.Battle.Effect.LandmarkEffect)
        {
            case Machikoro.CardLandmarkEffect.Bunkrupt:
                {
                    var text = tt.GetFormatText("LandmarkEffBankrupt");
                    effect.StartEffectWorldPos(effectNo, ModelPosition, text, duration);
                    break;
                }
            case Machikoro.CardLandmarkEffect.TakeAnotherTurnIfMatchingDice:
                {
                    var text = tt.GetFormatText("LandmarkEffMatchDice");
                    effect.StartEffectWorldPos(effectNo, ModelPosition, text, duration);
                    break;
                }
            case Machikoro.CardLandmarkEffect.RestTurnAfterActivatingLandmark:
                {
                    var text = tt.GetFormatText("LandmarkEffRestAfterLandmark");
                    effect.StartEffectWorldPos(effectNo, ModelPosition, text, duration);
                    break;
                }
            case Machikoro.CardLandmarkEffect.SelectableDiceNum:
                {
                    // The three dice-related texts take the card's first effect parameter as a
                    // format argument; the other texts take none.
                    var text = tt.GetFormatText("LandmarkEffSelectDice", Card.Battle.EffectParam.Values[0]);
                    effect.StartEffectWorldPos(effectNo, ModelPosition, text, duration);
                    break;
                }
            case Machikoro.CardLandmarkEffect.ForceDiceNum:
                {
                    var text = tt.GetFormatText("LandmarkEffForceDice", Card.Battle.EffectParam.Values[0]);
                    effect.StartEffectWorldPos(effectNo, ModelPosition, text, duration);
                    break;
                }
            case Machikoro.CardLandmarkEffect.IncreaseDiceValue:
                {
                    var text = tt.GetFormatText("LandmarkEffIncreaseDiceValue", Card.Battle.EffectParam.Values[0]);
                    effect.StartEffectWorldPos(effectNo, ModelPosition, text, duration);
                    break;
                }
            case Machikoro.CardLandmarkEffect.InvalidateDiceValue:
                {
                    var text = tt.GetFormatText("LandmarkEffInvalidDiceValue");
                    effect.StartEffectWorldPos(effectNo, ModelPosition, text, duration);
                    break;
                }
            case Machikoro.CardLandmarkEffect.Rerollable:
                {
                    var text = tt.GetFormatText("LandmarkEffReroll");
                    effect.StartEffectWorldPos(effectNo, ModelPosition, text, duration);
                    break;
                }
            case Machikoro.CardLandmarkEffect.ActivatableCardNum:
                {
                    var text = tt.GetFormatText("LandmarkEffActivatableCard");
                    effect.StartEffectWorldPos(effectNo, ModelPosition, text, duration);
                    break;
                }
            case Machikoro.CardLandmarkEffect.NotActivatingBonus:
                {
                    var text = tt.GetFormatText("LandmarkEffNoActivateBonus");
                    effect.StartEffectWorldPos(effectNo, ModelPosition, text, duration);
                    break;
                }
            case Machikoro.CardLandmarkEffect.LimitIncome:
                {
                    var text = tt.GetFormatText("LandmarkEffLimitIncome");
                    effect.StartEffectWorldPos(effectNo, ModelPosition, text, duration);
                    break;
                }
            case Machikoro.CardLandmarkEffect.SystemRateBonus:
                {
                    var text = tt.GetFormatText("LandmarkEffSystemBonus");
                    effect.StartEffectWorldPos(effectNo, ModelPosition, text, duration);
                    break;
                }
            case Machikoro.CardLandmarkEffect.TurnIncomeBonus:
                {
                    var text = tt.GetFormatText("LandmarkEffIncomeBonus");
                    effect.StartEffectWorldPos(effectNo, ModelPosition, text, duration);
                    break;
                }
            // TurnIncomeBonus and IncomeBonus share the same text key.
            case Machikoro.CardLandmarkEffect.IncomeBonus:
                {
                    var text = tt.GetFormatText("LandmarkEffIncomeBonus");
                    effect.StartEffectWorldPos(effectNo, ModelPosition, text, duration);
                    break;
                }
            case Machikoro.CardLandmarkEffect.IncomeBonusOfCardType:
                {
                    var text = tt.GetFormatText("LandmarkEffIcomeBonusType");
                    effect.StartEffectWorldPos(effectNo, ModelPosition, text, duration);
                    break;
                }
            case Machikoro.CardLandmarkEffect.IncomeBonusOfCardCategory:
                {
                    var text = tt.GetFormatText("LandmarkEffIcomeBonusCat");
                    effect.StartEffectWorldPos(effectNo, ModelPosition, text, duration);
                    break;
                }
            case Machikoro.CardLandmarkEffect.PriceBonus:
                {
                    var text = tt.GetFormatText("LandmarkEffPriceBonus");
                    effect.StartEffectWorldPos(effectNo, ModelPosition, text, duration);
                    break;
                }
            case Machikoro.CardLandmarkEffect.PriceBonusOfCardType:
                {
                    var text = tt.GetFormatText("LandmarkEffPriceBonusType");
                    effect.StartEffectWorldPos(effectNo, ModelPosition, text, duration);
                    break;
                }
            case Machikoro.CardLandmarkEffect.PriceBonusOfCardCategory:
                {
                    var text = tt.GetFormatText("LandmarkEffPriceBonusCat");
                    effect.StartEffectWorldPos(effectNo, ModelPosition, text, duration);
                    break;
                }
            case Machikoro.CardLandmarkEffect.SuspendOnEffected:
                {
                    var text = tt.GetFormatText("LandmarkEffSuspend");
                    effect.StartEffectWorldPos(effectNo, ModelPosition, text, duration);
                    break;
                }
            case Machikoro.CardLandmarkEffect.SuspendOnEffectedOfCardType:
                {
                    var text = tt.GetFormatText("LandmarkEffSuspendType");
                    effect.StartEffectWorldPos(effectNo, ModelPosition, text, duration);
                    break;
                }
            case Machikoro.CardLandmarkEffect.SuspendOnEffectedOfCardCategory:
                {
                    var text = tt.GetFormatText("LandmarkEffSuspendTypeCat");
                    effect.StartEffectWorldPos(effectNo, ModelPosition, text, duration);
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// Works without Setup, since it only touches the sign when it exists.
    /// </summary>
    public void HideConstructionSign()
    {
        if (constructionSign != null)
        {
            constructionSign.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Places one space of a player's card. Every WidthIndex gets its own ModelNull and build
    /// effect, but only WidthIndex 0 gets the model. The offset works as in PlaceLandmark: with
    /// Width 2 it is 1 for the first space and -1 for the second.
    /// </summary>
    public void PlacePlayerCard(int playerIndex, ulong battleCardId, int widthIndex)
    {
        if (!IsSetup)
        {
            return;
        }

        PlayerIndex = playerIndex;
        BattleCardId = battleCardId;
        Card = BattleContext.GetBattleCard(BattleCardId);
        Width = Card.Battle.Width;
        WidthIndex = widthIndex;
        IsModelActive = true;
        var sideMax = (Width - 1) * 2;
        var landmarkOffset = ((float)sideMax / 2) - (widthIndex * 2);

        // 常時配置空間:{
        ModelNull = InstantiatePrefab(BattleResources.Prefabs[(int)BattlePrefabs.BuildingModelNull], RootObject, false);
        ModelNull.transform.localPosition = BaseColorPlane.WidthOffset * landmarkOffset + ModelHeightOffset;
        modelNullAnim = ModelNull.GetComponent<Animation>();
        // The model starts unanimated at scale one; BatchUpdate starts the active animation on its
        // next call, since IsModelActive is true.
        modelNullAnim.Stop();
        ModelNull.transform.localScale = new Vector3(1, 1, 1);

        playerCardEffect.SetBuildingData(PlayerIndex, PlayerColorIndex, WidthIndex, Card);
        playerCardEffect.PlayBuildEffect(0.15f);
        // }

        RootObject.transform.localPosition = new Vector3(0, 0, 0);
        RootObject.transform.localRotation = Quaternion.identity;
        RootObject.transform.localScale = Vector3.one;

        if (WidthIndex == 0)
        {
            var modelPrefab = BattleResources.GetBattleCardPrefab(BattleCardId);
            // The model is made without a parent and then attached with false, so its prefab local
            // transform becomes relative to ModelNull.
            var model = InstantiatePrefab(modelPrefab);
            model.transform.SetParent(ModelNull.transform, false);
            modelRoot = model;
            modelControl = modelRoot.GetComponentInChildren<BuildingControl>();
            modelControl.SetBattleSettings();
            modelRenderers = modelRoot.GetComponentsInChildren<MeshRenderer>();
            if (modelRenderers == null || modelRenderers.Length == 0)
            {
                modelRenderers = modelRoot.GetComponentsInChildren<SkinnedMeshRenderer>();
            }

            PlayAppearAnim();
        }

        UpdateColliderSize();
    }

    /// <summary>
    /// Clears the space at once and hands the old ModelNull to BatchUpdate, which flattens it over
    /// RemovingTime and then destroys it. The smoke effect plays only from the first space, sized
    /// by Width.
    /// </summary>
    public void RemovePlayerCard(bool playsEffect)
    {
        if (!IsSetup)
        {
            return;
        }

        if (playsEffect)
        {
            if (WidthIndex == 0)
            {
                var battleStageCard = BattleStage.GetBattleStageCard(BattleCardId);
                BattleStage.PlaySmokeEffect(battleStageCard, Width);
            }
        }

        {
            if (ModelNull != null)
            {
                modelNullAnim.Stop();
                ModelNull.transform.localScale = new Vector3(1, 1, 1);
            }

            // Captured before the fields are cleared below, so the removal animation still has the
            // object.
            GameObject removingObject = ModelNull;

            cardEffectObject.transform.localPosition = Vector3.zero;
            playerCardEffect.OnDeactivate();

            PlayerIndex = -1;
            BattleCardId = 0;
            Card = null;
            // Width and WidthIndex of -1 make UpdateColliderSize fall back to the one-wide 5 by 5
            // by 5 box.
            Width = -1;
            WidthIndex = -1;
            IsModelActive = false;
            ModelNull = null;
            modelRoot = null;
            modelRenderers = null;

            UpdateColliderSize();

            ShowBaseColorPlane(false);

            if (removingObject != null)
            {
                RemovingModelNull = removingObject;
                RemovingTimer = RemovingTime;
            }
        }
    }

    /// <summary>
    /// When Width is known, a space other than the first gets a zero-size box, so only the first
    /// space of a wide card takes touches. Width 2 uses a box 11.5 long centered at -3.25, spanning
    /// x from -9 to 2.5 against -2.5 to 2.5 for one wide. A width above 2 leaves the box as it was.
    /// </summary>
    void UpdateColliderSize()
    {
        if (Width >= 0 && WidthIndex != 0)
        {
            touchCollider.size = new Vector3(0, 0, 0);
            return;
        }

        if (Width <= 1)
        {
            touchCollider.center = new Vector3(0f, 0f, 0f);
            touchCollider.size = new Vector3(5f, 5f, 5f);
        }
        else if (Width == 2)
        {
            touchCollider.center = new Vector3(-3.25f, 0f, 0f);
            touchCollider.size = new Vector3(11.5f, 5f, 5f);
        }
    }

    void DestroyRemovingModel()
    {
        if (RemovingModelNull != null)
        {
            DestroyObject(RemovingModelNull);
            RemovingModelNull = null;
        }
    }

    /// <summary>
    /// Phases of RaiseSpace, stepped through in order by BatchUpdate and ending back at RAISE_NONE.
    /// </summary>
    enum ERAISE_STATUS
    {
        RAISE_NONE,
        RAISE_PREP,
        RAISE_UP,
        RAISE_HOLD,
        RAISE_DOWN,
    }

    /// <summary>
    /// Shows the owner-colored plane under a player's card; a landmark space or a false argument
    /// hides the plane. The block is shown exactly when the plane is not asked for, so the later
    /// spaces of a wide card hide both.
    /// </summary>
    public void ShowBaseColorPlane(bool @set)
    {
        if (!IsSetup)
        {
            return;
        }

        IsBasePlayerColorShowing = false;
        // A landmark space never gets the player-colored plane, even when set is true.
        var willShow = @set && PlayerIndex != BankOwnerPlayerIndex;
        if (BaseColorPlane != null)
        {
            if (willShow)
            {
                if (WidthIndex == 0)
                {
                    var player = BattleContext.Players[PlayerIndex];

                    BaseColorPlane.gameObject.SetActive(true);
                    BaseColorPlane.SetColor(player, Card, Width);
                    IsBasePlayerColorShowing = true;
                }
                else
                {
                    BaseColorPlane.gameObject.SetActive(false);
                }
            }
            else
            {
                BaseColorPlane.gameObject.SetActive(false);
            }
        }

        var willSetCubeActive = !willShow;
        ShowBaseCube(willSetCubeActive);
    }

    /// <summary>
    /// Counterpart for landmark spaces: with set true and a landmark owner, the first space shows
    /// the landmark base, styled by Width and IsModelActive, and every space hides the block.
    /// </summary>
    public void ShowLandmarkPlane(bool @set)
    {
        if (!IsSetup)
        {
            return;
        }

        IsBasePlayerColorShowing = false;
        var willShow = @set && PlayerIndex == BankOwnerPlayerIndex;
        if (BaseColorPlane != null)
        {
            if (willShow && WidthIndex == 0)
            {
                BaseColorPlane.gameObject.SetActive(true);
                BaseColorPlane.SetLandmarkBase(Width, IsModelActive);
            }
            else
            {
                BaseColorPlane.gameObject.SetActive(false);
            }
        }
        else
        {
            BaseColorPlane.gameObject.SetActive(false);
        }

        var willSetCubeActive = !willShow;
        ShowBaseCube(willSetCubeActive);
    }

    /// <summary>
    /// Turns the plane's flash on only for cards owned by playerIndex. Landmarks and empty spaces
    /// are left alone, and before Setup BaseColorPlane is still null, so the call does nothing.
    /// </summary>
    public void SetFlashEnable(int playerIndex)
    {
        if (BaseColorPlane == null || Card == null || Card.IsLandmarkCard)
        {
            return;
        }

        if (PlayerIndex == playerIndex)
        {
            BaseColorPlane.SetPlayerFlash(true);
        }
        else
        {
            BaseColorPlane.SetPlayerFlash(false);
        }
    }

    void ShowBaseCube(bool @set)
    {
        if (BaseCube != null)
        {
            BaseCube.SetActive(@set);
        }
    }

    public void PlayCardCoinEffect(int coin, float delay)
    {
        if (!IsSetup)
        {
            return;
        }

        if (playerCardEffect != null)
        {
            playerCardEffect.PlayCoinEffect(coin, delay);
        }
    }

    public void PlayCardEffectSub(float delay)
    {
        if (!IsSetup)
        {
            return;
        }

        if (playerCardEffect != null)
        {
            playerCardEffect.PlayPowerEffectSub(delay);
        }
    }

    public void PlayComboSetEffect()
    {
        if (!IsSetup)
        {
            return;
        }

        if (playerCardEffect != null)
        {
            playerCardEffect.PlayComboSetEffect();
        }
    }

    public void PlayComboOnEffect()
    {
        if (!IsSetup)
        {
            return;
        }

        if (playerCardEffect != null)
        {
            playerCardEffect.PlayComboOnEffect();
        }
    }

    public void PlayCardEffect(float delay)
    {
        if (!IsSetup)
        {
            return;
        }

        if (playerCardEffect != null)
        {
            playerCardEffect.PlayEffect(delay);
        }
    }

    public void PlayDiceValueEffect(float delay)
    {
        if (!IsSetup)
        {
            return;
        }

        if (playerCardEffect != null)
        {
            playerCardEffect.PlayDecideDiceEffect(delay);
        }
    }

    /// <summary>
    /// Returns false only before Setup. Otherwise the position is 3.5 units above the model, or
    /// above the base block when there is no ModelNull.
    /// </summary>
    public bool TryGetMedalEffectPos(out Vector3 pos)
    {
        pos = Vector3.zero;

        if (!IsSetup)
        {
            return false;
        }

        if (ModelNull != null)
        {
            pos = ModelPosition + MedalEffectPosOffset;
            return true;
        }
        else
        {
            pos = BasePosition + MedalEffectPosOffset;
            return true;
        }
    }

    public void ShowCardSuspendedIndicator(bool shows)
    {
        if (!IsSetup)
        {
            return;
        }

        playerCardEffect.ShowSuspendedIndicator(shows);
    }

    public void ShowSpaceDisabledIndicator(bool shows)
    {
        if (!IsSetup)
        {
            return;
        }

        playerCardEffect.ShowDisableIndicator(shows);
    }

    public bool IsSuspended()
    {
        if (!IsSetup)
        {
            return false;
        }

        return playerCardEffect.IsSuspendedCard;
    }

    public bool HasProtectionEffect()
    {
        // Empty spaces (-1) fail this check. So does BankOwnerPlayerIndex whenever PlayerCount is
        // no greater than that value.
        if (!IsSetup || PlayerIndex < 0 || PlayerIndex >= BattleContext.PlayerCount)
        {
            return false;
        }

        var player = BattleContext.Players[PlayerIndex];

        var cardId = Card.UniqueId;

        // Either kind of magic protection on the card's UniqueId counts.
        if (player.IsBarrieredCardByMagicEffect(cardId))
        {
            return true;
        }

        if (player.IsBlockOverwriteCardByMagicEffect(cardId))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Recomputes the look of this card for playerIndex's turn; landmark cards are skipped, so they
    /// keep the state ActivateLandmark or DeactivateLandmark gave them.
    /// </summary>
    public void SetCurrentPlayerIndex(int playerIndex)
    {
        if (!IsSetup)
        {
            return;
        }

        if (BattleContext.IsLandmarkCard(BattleCardId))
        {
            return;
        }

        IsModelActive = false;
        isModelSuspended = false;

        var placement = BattleContext.Stage.GetPlacementInfo(BattleCardId);

        // The checks run in order. A player who is not alive, or a landmark owner, leaves both
        // flags false; a suspended placement wins over being active; otherwise the model is active
        // only when the placement is active this turn.
        if (!BattleContext.IsPlayerAlive(playerIndex) || PlayerIndex == BankOwnerPlayerIndex)
        {
            // nop
        }
        else if (placement != null && placement.IsSuspended)
        {
            isModelSuspended = true;
        }
        else if (Card != null)
        {
            IsModelActive = placement != null && placement.IsActiveTurn;
        }

        playerCardEffect.ShowSuspendedIndicator(isModelSuspended);
    }

    /// <summary>
    /// 配置空間が浮き上がるアニメーション
    /// 待機後に浮き上がり、一定時間後に元の位置へ戻る。
    /// </summary>
    public void RaiseSpace(float duration, float delay)
    {
        if (!IsSetup)
        {
            return;
        }

        // delay feeds the PREP phase and duration the HOLD phase, so the whole raise takes delay +
        // 0.2 + duration + 0.2 seconds: a 0.5 s delay with a 1 s hold lasts 1.9 s.
        raiseTimer = delay;
        raiseDuration = duration;
        raiseStatus = ERAISE_STATUS.RAISE_PREP;
    }

    public void StopPlacementEffect(bool keepTouch)
    {
        if (!IsSetup)
        {
            return;
        }

        // With keepTouch true both the touch flag and the current collider shape stay as they are.
        if (!keepTouch)
        {
            touchEffectActive = false;
            UpdateColliderSize();
        }

        playerCardEffect.StopPlayerSelectEffect();
    }

    /// <summary>
    /// Reshapes the collider for a placement being offered to playerIndex. It uses the width and
    /// widthIndex passed in rather than the card here, and its boxes are 6 deep instead of 5.
    /// </summary>
    public void PlayPlacementEffect(int playerIndex, int width, int widthIndex)
    {
        if (!IsSetup)
        {
            return;
        }

        touchEffectActive = true;
        // UpdateColliderSize runs first, but every branch below replaces the size; its center is
        // kept only for the second space of a two-wide placement.
        UpdateColliderSize();

        if (width == 2)
        {
            if (widthIndex == 0)
            {
                touchCollider.center = new Vector3(-3.25f, 0f, 0f);
                touchCollider.size = new Vector3(11.5f, 6f, 6f);
            }
            else
            {
                touchCollider.size = new Vector3(0, 0, 0);
            }
        }
        else
        {
            touchCollider.center = new Vector3(0f, 0f, 0f);
            touchCollider.size = new Vector3(5f, 6f, 6f);

            //1*1の建物の削り切った当たり判定(Radiusにしか存在しないカードで発生する)
            if (WidthIndex >= 1 && widthIndex == 0)
            {
                // Applies when this space holds a later part of a wide card but is offered as the
                // first space of a one-wide placement; the box grows to 6.5.
                touchCollider.size = new Vector3(5f, 6.5f, 6.5f);
            }
        }

        // The selection effect starts only from the first space, sized by width.
        if (widthIndex == 0)
        {
            playerCardEffect.PlayPlayerSelectEffect(playerIndex, width);
        }
    }

    /// <summary>
    /// While on, a 5 by 5 by 8 box is used. Turning it off only restores the width-based shape
    /// through UpdateColliderSize and leaves TouchEffectActive as it was.
    /// </summary>
    public void SetDiceSelectCollider(bool @set)
    {
        if (@set)
        {
            touchCollider.center = new Vector3(0f, 0f, 0f);
            touchCollider.size = new Vector3(5f, 5f, 8f);
            TouchEffectActive = true;
        }
        else
        {
            UpdateColliderSize();
        }
    }
}
