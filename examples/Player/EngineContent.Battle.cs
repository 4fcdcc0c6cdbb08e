// The engine content of the Battle scene that is not shipped: its scene and UI prefabs, as placeholders
// with what its code reads laid where it has to be.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class EngineContent
{
    //------------------------------------------------------------------ the battle scene's content

    /// <summary>The prefabs that the battle scene's code asks for by name: the scene prefabs (stage, lights,
    /// card planes, and one a BattlePrefabs name) and the UI prefabs (windows, effects, buttons).</summary>
    static readonly string[] BattleScenePrefabs = { "BattleStage", "BattleLights", "CardBasePlane", "BattleCardEffect", "StageDiceValue",
        "BattleCrowdAvatarPrefab", "BattleAvatar" };
    static readonly string[] BattleUiPrefabs = { "BattleEnemyWindow", "BattleResult", "Miracle", "BattleInfoWindow", "BattleCombo",
        "BattlePlayerSelect", "BattleDiceGauge", "BattleNumTurn", "BattleStartTitle", "BattleAutoPlay", "BattleMyTurnButton",
        "CharacterCardUse", "BattleStatusEffectRoot", "BattleOrderPosition", "BattleRentalFriendCardCutIn", "BattleDiceRollNavigate" };

    static readonly string[] BattleSceneAssignedFields = { "autoPlayWindow", "battleDiceValue", "battleInfoWindow", "battleLight",
        "battleLog", "battleRerollDice", "battleResult", "battleStage", "comboEffect", "diceGauge", "diceRollNavigate", "enemyInfo",
        "magicCardScene", "miracleEffect", "orderWindow", "playerSelectWindow", "rentalCardCutIn", "startTitle", "statusEffect",
        "turnButtons", "turnIncomeEffect", "turnIncomeMedalEffect", "turnPlayerList", "chatList" };

    /// <summary>What the battle scene reads beyond blank placeholders: the building window's card pop-up
    /// (common to the scenes past the title), and the battle's scene assets prefab.</summary>
    static void LayBattleContent()
    {
        SceneAssets common = Resources.Load<GameObject>("CommonSceneAssets").GetComponent<SceneAssets>();
        foreach (PrefabData data in common.UiPrefabs.Where(d => d.Prefab.name == "BuildingDetailWindow"))
        {
            if (data.Prefab.GetComponentsInChildren<UI.CardDetailPopup>(true).Length > 0) continue;
            GameObject popup = GameObject.CreatePlaceholder("CardDetailPopup");
            popup.transform.SetParent(data.Prefab.transform, false);
            popup.AddComponent<UI.CardDetailPopup>();
        }
        // The digits of the image font that no content lays show a placeholder's blank sprite: a blank font
        // of that sprite's name (the town's content makes the font).
        if (UnityEngine.Object.FindObjectOfType<UI.ImageFontValueTextures>() != null && UI.ImageFontValueTextures.Instance.SpriteLists.All(l => l.Sprites[0].name != ""))
            UI.ImageFontValueTextures.Instance.SpriteLists = UI.ImageFontValueTextures.Instance.SpriteLists
                .Append(new UI.ImageFontValueTextures.SpriteList { Sprites = BlankSprites(12) }).ToArray();
        string sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        if (sceneName != AppScene.Battle) return;
        // The avatar manager's avatar prefab, among the scene's prefabs.
        if (string.IsNullOrEmpty(AvatarManager.Instance.AvatarPrefabName)) AvatarManager.Instance.AvatarPrefabName = "BattleAvatar";
        // The battle scene holds none of the objects its code takes from the prefabs it instantiates.
        BattleScene scene = UnityEngine.Object.FindObjectOfType<BattleScene>();
        scene.gameObject.AddComponent<BattleEndLog>();
        foreach (string name in BattleSceneAssignedFields)
        {
            FieldInfo f = typeof(BattleScene).GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f.GetValue(scene) is Component c && c != null) { UnityEngine.Object.DestroyImmediate(c.gameObject); f.SetValue(scene, null); }
        }
        GameObject prefab = Resources.Load<GameObject>("BattleSceneAssets");
        if (prefab.GetComponents<SceneAssets>().Length > 0) return;
        var assets = prefab.AddComponent<SceneAssets>();
        assets.ScenePrefabs = BattleScenePrefabs.Concat(Enum.GetNames(typeof(BattlePrefabs)))
            .Select(name => new PrefabData { Prefab = GameObject.CreatePlaceholder(name) }).ToArray();
        assets.UiPrefabs = BattleUiPrefabs.Select(name => new PrefabData { Prefab = GameObject.CreatePlaceholder(name) }).ToArray();
        foreach (string name in new[] { "BattleStartCanvas", "BattleWinCanvas", "BattleLoseCanvas" })
        {
            GameObject anim = GameObject.CreatePlaceholder(name == "BattleStartCanvas" ? "Anim" : "GameEndAnim");
            anim.transform.SetParent(assets.ScenePrefabs.First(d => d.Prefab.name == name).Prefab.transform, false);
            anim.AddComponent<LoopAnimController>();
            anim.AddComponent<LoopAnimatorController>();
            // The game end's win or lose animation is shown when the game ends.
            if (name != "BattleStartCanvas") anim.SetActive(false);
        }
        // The enemy window and the target selection: a panel and a button a seat.
        var enemyRoot = assets.UiPrefabs[0].Prefab.AddComponent<UI.BattleEnemyInfoRoot>();
        enemyRoot.EnemyList = Seats<UI.BattleEnemyInfo>(assets.UiPrefabs[0].Prefab);
        enemyRoot.ChangeCoins = Seats<UI.ChangeCoinList>(assets.UiPrefabs[0].Prefab);
        // The player's own panel's button that hands the player's turns to the auto-play.
        Child(assets.UiPrefabs[0].Prefab, "AutoPlayButton").AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Battle_Start_Auto_Play;
        // The button that opens the stamp window, shown once the battle's turns are decided.
        enemyRoot.ChatButton.ButtonID = UI.EButtonID.Chat_Open;
        enemyRoot.ChatButton.gameObject.SetActive(false);
        // A seat's panel: a placement badge a place, a deck picture a count of cards (none, few, many).
        foreach (UI.BattleEnemyInfo seat in enemyRoot.EnemyList)
        {
            seat.PlacementTextures = BlankSprites(2 * Machikoro.Battle.Constant.MaxPlayers);
            seat.DeckSprites = BlankSprites(3);
            // Its coins: a digit a place (three places), each an image of the image font.
            seat.MoneyLabel.DigitList = Enumerable.Range(0, 3).Select(i =>
            {
                GameObject digit = Child(seat.MoneyLabel.gameObject, "Digit" + i);
                digit.AddComponent<UnityEngine.UI.Image>().overrideSprite = BlankSprites(1)[0];
                return digit.AddComponent<UI.ImageFontValueDigit>();
            }).ToArray();
            // Its chat balloon shows a stamp in a stamp list's button.
            (seat.ChatBallon.ChatStampPrefab = GameObject.CreatePlaceholder("ChatStampListButton")).AddComponent<UI.ChatStampListButtonRoot>();
            seat.ChatBallon.gameObject.AddComponent<StampBalloonLog>();
        }
        // The battle log: a speech bubble a seat.
        GameObject log = assets.ScenePrefabs.First(d => d.Prefab.name == BattlePrefabs.KludgyBattleLogCanvas.ToString()).Prefab;
        log.AddComponent<KludgyBattleLog>().BattlePlayerLogs = Seats<KludgyBattlePlayerLog>(log);
        foreach (KludgyBattlePlayerLog bubble in log.GetComponent<KludgyBattleLog>().BattlePlayerLogs)
            bubble.LoopAnimController.gameObject.AddComponent<LoopAnimatorController>();
        // Its card draws: a hand a seat, and a spot (a place in the window) for each place a card is drawn from or to.
        enemyRoot.DrawCards.PlayerCards = Seats<UI.CardHandManager>(enemyRoot.DrawCards.gameObject);
        // The drawn and held cards are made from one card prefab.
        GameObject card = GameObject.CreatePlaceholder("BattleCard");
        LayBattleCard(card);
        // A card bought shows its buyer's colour: a colour a seat, then the two teams'.
        card.GetComponent<UI.BattleCard>().AvatarColors = new[] { Color.red, Color.blue, Color.green, Color.yellow, Color.red, Color.blue };
        enemyRoot.DrawCards.BattleCardPrefab = card;
        foreach (UI.CardHandManager hand in enemyRoot.DrawCards.PlayerCards.Append(enemyRoot.LandMarkCards).Concat(enemyRoot.EnemyList.Select(e => e.CardManager)))
        {
            hand.BattleCardPrefab = card;
            // A hand's card shown large when a board card is touched has the card's detail too.
            if (hand.MapDetailCard != null) hand.MapDetailCard.CardDetailPrefab = card.GetComponent<UI.BattleCard>().CardDetailPrefab;
        }
        enemyRoot.DrawCards.PosParams = Enum.GetNames(typeof(UI.CardDrawManager.EDrawCardPos)).Skip(1)
            .Select(name => new UI.CardDrawManager.SStateParams { rootPos = Child(enemyRoot.DrawCards.gameObject, name), scale = 1f }).ToArray();
        // The card cut-in: its animator plays a seat's cut-in on that seat's trigger, then idles.
        assets.UiPrefabs.First(d => d.Prefab.name == "CharacterCardUse").Prefab.AddComponent<UI.BattleMagicCardScene>()
            .Animator.gameObject.AddComponent<CardCutInAnimatorController>();
        // The result screen: its bottom menu, with the next button, is shown with a page of the result.
        assets.UiPrefabs[1].Prefab.AddComponent<UI.BattleResult>().BottomMenu.gameObject.SetActive(false);
        assets.UiPrefabs[5].Prefab.AddComponent<UI.BattlePlayerSelect>().ButtonList = Seats<UI.PlayerSelectButton>(assets.UiPrefabs[5].Prefab);
        // A card's base plane: a plane of each rarity and width a player colour (blocks of eight), the
        // landmark's unbuilt and built planes of each width, and a colour plane of each width of five kinds.
        var plane = assets.ScenePrefabs[2].Prefab.AddComponent<CardBasePlane>();
        plane.ColorPrefabs = Placeholders("ColorPlane", 8 * Machikoro.Battle.Constant.MaxPlayers);
        plane.LandMarkPrefabs = Placeholders("LandmarkPlane", 4);
        plane.CardColorPrefabs = Placeholders("CardColorPlane", 10);
        // The enemy window's draws are laid out from its view spot.
        enemyRoot.DrawCards.ViewParam = new UI.CardDrawManager.SStateParams { rootPos = Child(enemyRoot.DrawCards.gameObject, "View"), scale = 1f };
        // The rolled dice's value: a place a seat, a die face (one die; two dice) with an image a pip, its loop.
        GameObject rolled = assets.ScenePrefabs.First(d => d.Prefab.name == BattlePrefabs.BattleRollDiceValue.ToString()).Prefab;
        var diceValue = rolled.AddComponent<BattleDiceValue>();
        diceValue.Positions = Seats<Transform>(rolled).Select(t => t.gameObject).ToArray();
        diceValue.DiceValueSetters = Enumerable.Range(0, 3).Select(i => Child(rolled, "Dice" + i).AddComponent<BattleDiceValueSetter>()).ToArray();
        foreach (BattleDiceValueSetter die in diceValue.DiceValueSetters)
            die.Images = Enumerable.Range(0, 8).Select(i => Child(die.gameObject, "Pip" + i).AddComponent<UnityEngine.UI.Image>()).ToArray();
        diceValue.LoopAnimController.gameObject.AddComponent<LoopAnimatorController>();
        // A building's build effect (one and two wide): a smoke material a player colour, an effect a rarity.
        foreach (BattlePrefabs effect in new[] { BattlePrefabs.EffOneBuilding, BattlePrefabs.EffTwoBuilding })
        {
            var build = assets.ScenePrefabs.First(d => d.Prefab.name == effect.ToString()).Prefab.AddComponent<BuildEffect>();
            build.SmokeMaterials = Enumerable.Range(0, Machikoro.Battle.Constant.MaxPlayers).Select(i => Resources.Load<Material>("Smoke" + i)).ToArray();
            build.RarityList = Placeholders("Rarity", 4);
        }
        // The turn order list: a place a seat; a player's info with a badge a placement, a built landmark's icon.
        GameObject turns = assets.UiPrefabs.First(d => d.Prefab.name == "BattleNumTurn").Prefab;
        var turnList = turns.AddComponent<UI.BattleTurnPlayerList>();
        turnList.PlayerInfoNulls = Seats<Transform>(turns).Select(t => t.gameObject).ToArray();
        var turnInfo = turnList.PlayerInfoPrefab.AddComponent<UI.BattleTurnPlayerInfo>();
        turnInfo.PlacementTextures = BlankSprites(2 * Machikoro.Battle.Constant.MaxPlayers);
        turnInfo.LandMarks = Enumerable.Range(0, 8).Select(i => Child(turnInfo.gameObject, "Landmark" + i).AddComponent<UnityEngine.UI.Image>()).ToArray();
        // The crowd: an avatar.
        assets.ScenePrefabs.First(d => d.Prefab.name == "BattleCrowdAvatarPrefab").Prefab.AddComponent<BattleCrowdAvatar>();
        // The stage overlay's card info: an income a seat.
        var overlay = assets.ScenePrefabs.First(d => d.Prefab.name == BattlePrefabs.BattleStageOverlayCanvas.ToString()).Prefab.AddComponent<BattleStageOverlay>();
        var item = (GameObject)typeof(BattleStageOverlay).GetField("ItemPrefab", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(overlay);
        item.AddComponent<BattleStageCardInfo>().IncomeList = Seats<BattleStageCardInfoIncome>(item);
        LayDiceGauge(assets.UiPrefabs.First(d => d.Prefab.name == "BattleDiceGauge").Prefab);
        // The stage's camera controller, with its camera for each dice value's area.
        var camera = Child(assets.ScenePrefabs[0].Prefab, "BattleCamera").AddComponent<BattleCameraController>();
        for (int i = 0; i < camera.DiceAreaCamera.Length; i++) camera.DiceAreaCamera[i] = new BattleCameraController.CameraParams();
        // The lights: one setting a map time.
        assets.ScenePrefabs[1].Prefab.AddComponent<Machikoro.BattleLights>().LightSettings =
            new Machikoro.BattleLights.SLightSettings[Enum.GetNames(typeof(Machikoro.MapTime)).Length];
        // The stages (full, half and one-row boards): a card place for each dice value of each row.
        foreach (string stage in new[] { "battle_stage", "battle_stage_half", "battle_stage_half_1" })
        {
            GameObject board = Resources.Load<GameObject>(stage);
            for (int i = board.GetComponentsInChildren<BattleStageCard>(true).Length; i < 12 * Machikoro.Battle.Constant.MaxStageRowCount; i++)
            {
                GameObject place = GameObject.CreatePlaceholder("card" + i);
                place.transform.SetParent(board.transform, false);
                place.AddComponent<BattleStageCard>();
            }
        }
    }

    static Sprite[] BlankSprites(int count)
    {
        return Enumerable.Range(0, count).Select(i => (Sprite)Activator.CreateInstance(typeof(Sprite), true)).ToArray();
    }

    static GameObject[] Placeholders(string name, int count)
    {
        return Enumerable.Range(0, count).Select(i => GameObject.CreatePlaceholder(name + i)).ToArray();
    }

    /// <summary>The dice gauge: the player's gauges (six and twelve columns) and one a seat for the others'
    /// incomes, each with a tab a dice value; its icons, and a blank material a player colour.</summary>
    static void LayDiceGauge(GameObject prefab)
    {
        var gauge = prefab.AddComponent<UI.BattleDiceGauge>();
        gauge.DiceGauges = new[] { Child(prefab, "Gauge6").AddComponent<UI.DiceGaugeComponent>(), Child(prefab, "Gauge12").AddComponent<UI.DiceGaugeComponent>() };
        gauge.OtherGauges = Seats<UI.DiceGaugeComponent>(prefab);
        foreach (UI.DiceGaugeComponent g in gauge.DiceGauges.Concat(gauge.OtherGauges))
        {
            g.ParentDiceGauge = gauge;
            // The marker's sweep: x from -300 to 300 (a tab 50 wide), 600 a second (twice that for two dice).
            g.GaugeSize = 300; g.GaugeSpeed = 600; g.GaugeSpeedTwo = 1200;
            g.TabList = Enumerable.Range(1, 12).Select(i => Child(g.gameObject, "Tab" + i).AddComponent<UI.DiceGaugeTab>()).ToArray();
            foreach (UI.DiceGaugeTab tab in g.TabList) tab.ParentDiceGauge = gauge;
        }
        gauge.SpriteList = BlankSprites(Enum.GetNames(typeof(UI.BattleDiceGauge.Sprites)).Length);
        gauge.MaterialList = Enum.GetValues(typeof(Machikoro.Battle.EPlayerColor)).Cast<int>().Where(c => c >= 0)
            .Select(c => Resources.Load<Material>("DiceGaugeColor" + c)).ToArray();
        prefab.AddComponent<DiceButtonShown>();
    }
}

/// <summary>The gauge's in and out animations (content that is not shipped) show its dice button only while the
/// gauge is shown for the player's own roll.</summary>
class DiceButtonShown : MonoBehaviour
{
    void Update()
    {
        var gauge = GetComponent<UI.BattleDiceGauge>();
        bool shown = gauge.IsVisible && gauge.ToggleObjects.All(o => o == null || o.activeSelf);
        foreach (UI.ButtonBase button in GetComponentsInChildren<UI.ButtonBase>(true))
            if (button.ButtonID == UI.EButtonID.Battle_Dice_Gauge && button.gameObject.activeSelf != shown) button.gameObject.SetActive(shown);
    }
}

/// <summary>The animator controller of a looping animation (content that is not shipped): states "None" and
/// "Loop" on the base layer; the Play bool leads None to Loop and back.</summary>
class LoopAnimatorController : MonoBehaviour
{
    static readonly int Play = Animator.StringToHash("Play");
    Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
        animator.Play(LoopAnimController.DefaultNotPlayingNameHash);
    }

    void Update()
    {
        AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
        int next = animator.GetBool(Play) ? LoopAnimController.DefaultLoopNameHash : LoopAnimController.DefaultNotPlayingNameHash;
        // Both states loop, so they are played again at the end of each clip.
        if (state.fullPathHash != next || state.normalizedTime >= 1f) animator.Play(next);
    }
}

/// <summary>The animator controller of the card cut-in (content that is not shipped): the idle state, and a state a
/// seat named after its trigger, which the trigger plays and which goes back to idle at its clip's end.</summary>
class CardCutInAnimatorController : MonoBehaviour
{
    static readonly int Idle = Animator.StringToHash("Base Layer.CharacterCardIdle");
    Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
        animator.Play(Idle);
    }

    void Update()
    {
        foreach (string trigger in GetComponentInParent<UI.BattleMagicCardScene>().AnimTriggerNames)
        {
            if (!animator.GetBool(trigger)) continue;
            animator.SetBool(trigger, false);
            animator.Play("Base Layer." + trigger);
            return;
        }
        AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
        // Enabled again, the animator starts from its default state, idle.
        if (state.fullPathHash == 0 || (state.fullPathHash != Idle && state.normalizedTime >= 1f)) animator.Play(Idle);
    }
}
