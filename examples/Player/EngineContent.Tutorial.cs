// The tutorial part's engine content that is not shipped: the prologue scene's menu prefab (the avatar choice with a
// button a first avatar and the decide button, the name input with its field, its text and its button), and the close
// button of the information web view that Home past the tutorial opens.
using System.Linq;
using UnityEngine;

public static partial class EngineContent
{
    static partial void LayDeckEditContent();

    static partial void LayTutorialContent()
    {
        LayDeckEditContent();
        // Home past the tutorial opens the information (a web view, a prefab of its own) once: its close button.
        var system = Object.FindObjectOfType<Engine>().ManagerPrefabs.First(p => p.name == "UIManager").GetComponent<UIManager>().SystemUiPrefab.GetComponent<UI.SystemUi>();
        if (system.WebViewMenuPrefab.GetComponentsInChildren<UI.ButtonBase>(true).Length == 0)
        {
            system.WebViewMenuPrefab.transform.SetParent(null, false);
            Child(system.WebViewMenuPrefab, "Close").AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Common_Window_Close;
        }
        // The card pop-up's rarity backgrounds, which the tutorial battles' guide shows (one a rarity, the landmark's fourth).
        SceneAssets common = Resources.Load<GameObject>("CommonSceneAssets").GetComponent<SceneAssets>();
        foreach (PrefabData data in common.UiPrefabs.Where(d => d.Prefab.name == "BuildingDetailWindow"))
            foreach (UI.CardDetailPopup popup in data.Prefab.GetComponentsInChildren<UI.CardDetailPopup>(true))
            {
                UI.DetailRarityBG rarity = popup.CardDetailPrefab.GetComponent<UI.CardDetailBase>()?.BGRarity;
                if (rarity != null && rarity.RaritySprites.Length == 0) rarity.RaritySprites = BlankSprites(5);
                // Its close button (the back button's id: a tap beside the card closes it).
                if (popup.CloseButtonBG != null) popup.CloseButtonBG.ButtonID = UI.EButtonID.Common_Back;
            }
        // The dice gauge's button (a tap rolls), which the first tutorial battle's guide points at.
        SceneAssets battle = Resources.Load<GameObject>("BattleSceneAssets").GetComponents<SceneAssets>().FirstOrDefault();
        GameObject gauge = battle == null ? null : battle.UiPrefabs.First(d => d.Prefab.name == "BattleDiceGauge").Prefab;
        if (gauge != null && gauge.GetComponentsInChildren<UI.ButtonBase>(true).Length == 0)
        {
            Child(gauge, "DiceButton").AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Battle_Dice_Gauge;
            // The turn's buttons: end the turn, and a placement's confirm and cancel.
            var turn = battle.UiPrefabs.First(d => d.Prefab.name == "BattleMyTurnButton").Prefab.AddComponent<UI.BattleTurnButtons>();
            turn.EndTurnButton.ButtonID = UI.EButtonID.Battle_EndTurn;
            turn.ChangeCardsButton.ButtonID = UI.EButtonID.Battle_SwitchCards;
            Child(turn.ConfirmBtns, "Confirm").AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Battle_Confirm;
            Child(turn.CancelButton, "Cancel").AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Battle_Cancel;
            // A replay's controls: show them, change the speed, end the replay.
            foreach (UI.EButtonID id in new[] { UI.EButtonID.Battle_Replay_Toggle, UI.EButtonID.Battle_Replay_Change, UI.EButtonID.Battle_Replay_End }) MenuButton(turn.ReplayRoot, id);
            // A card's button takes the card's name (its bid), so that a press picks the card the guide asks for.
            battle.UiPrefabs[0].Prefab.GetComponent<UI.BattleEnemyInfoRoot>().DrawCards.BattleCardPrefab.AddComponent<BattleCardButtonName>();
            // The result's next button, which the guide points at (by the next button's id) at the battle's end.
            battle.UiPrefabs.First(d => d.Prefab.name == "BattleResult").Prefab.GetComponent<UI.BattleResult>().BottomMenu.ButtonNext.ButtonID = UI.EButtonID.Common_Next;
        }
        // The boards' card places each at a place of their own (a grid before the camera), so that a tap picks one.
        foreach (string stage in new[] { "battle_stage", "battle_stage_half", "battle_stage_half_1" })
        {
            BattleStageCard[] places = Resources.Load<GameObject>(stage).GetComponentsInChildren<BattleStageCard>(true);
            if (places.All(p => p.transform.localPosition == Vector3.zero))
                for (int i = 0; i < places.Length; i++) places[i].transform.localPosition = new Vector3(i % 12 * 10 - 55, i / 12 * 10 - 20, 100);
        }
        // The tutorial's gachas (products 1 and 2): their draw button, which the guide points at.
        foreach (int gacha in new[] { 1, 2 })
            Resources.Load<GameObject>("GachaResource_" + gacha).GetComponent<UI.GachaMenuMaterialData>().GachaButtonPrefab
                .GetComponent<UI.GachaMenuDeicedButtonManager>().SingleButton.Button.ButtonID = UI.EButtonID.Shop_Single_Gacha;
        // The quest list's decide button as the battle menu's guide names it (beside the one the menus lay).
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "BattleMenu") new GameObject("QuestButtons").AddComponent<QuestDecideButton>();
        // The card present's reveal (the common menu's): its card, an effect a rarity (silver, gold, rainbow), and its close (the back button's id, which ends the reveal).
        foreach (PrefabData data in common.UiPrefabs.Where(d => d.Prefab.name == "CommonMenuUi"))
        {
            UI.TutorialPresentCardUI present = data.Prefab.GetComponent<UI.CommonMenuUi>().TutorialPresentCardUIPrefab.GetComponent<UI.TutorialPresentCardUI>();
            if (present.BattleCardPrefab.name == "PresentCard") continue;
            LayBattleCard(present.BattleCardPrefab = GameObject.CreatePlaceholder("PresentCard"));
            present.EffectList = new[] { "Silver", "Gold", "Rainbow" }.Select(name => Child(present.gameObject, name).AddComponent<ParticleSystem>()).ToArray();
            Child(present.gameObject, "PresentCardClose").AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Common_Back;
            // Inactive: it wakes at its first show, making its card and taking its buttons from the menu that built it.
            present.gameObject.SetActive(false);
        }
        GameObject assets = Resources.Load<GameObject>("PrologueSceneAssets");
        if (assets.GetComponents<SceneAssets>().Length > 0) return;
        assets.AddComponent<SceneAssets>().UiPrefabs = new[] { new PrefabData { Prefab = PrologueMenuUiPrefab() } };
    }

    static GameObject PrologueMenuUiPrefab()
    {
        GameObject prefab = GameObject.CreatePlaceholder("PrologueMenuUi");
        var menu = prefab.AddComponent<UI.PrologueMenuUi>();
        // The avatar choice and the name input are prefabs of their own, not children of the menu's prefab.
        menu.AvatarSelectMenuPrefab.transform.SetParent(null, false);
        menu.InputNamePrefab.transform.SetParent(null, false);
        var avatars = menu.AvatarSelectMenuPrefab.AddComponent<UI.AvatarSelectMenuRoot>();
        avatars.AvatarRootList = Machikoro.GameConfig.CardId.FirstSelectAvatarList.Select((id, i) =>
        {
            GameObject button = Child(avatars.gameObject, "Avatar" + i);
            button.AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.AvatarListButtonId;
            return button.AddComponent<UI.AvatarButtonRoot>();
        }).ToArray();
        Child(avatars.DecideButtonRoot, "Decide").AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Common_Window_Ok;
        var input = menu.InputNamePrefab.AddComponent<InputNameMenu>();
        input.InputField.textComponent = Child(input.InputField.gameObject, "Text").AddComponent<UnityEngine.UI.Text>();
        Child(input.gameObject, "Rename").AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.InputNameRename;
        return prefab;
    }
}

/// <summary>Names a battle card's button (in a hand or the landmark row) after the card it shows (its bid, "model_wheat_field" ...), so that a press can
/// name it.</summary>
class BattleCardButtonName : MonoBehaviour
{
    void LateUpdate()
    {
        UI.BattleCard card = GetComponent<UI.BattleCard>();
        // The draw's flying copies are left unnamed: the hand and the landmark row hold the cards a press picks.
        if (card.Card != null && card.Card.Card != null && GetComponentInParent<UI.CardDrawManager>() == null) card.CardButton.name = card.Card.Card.Bid;
    }
}

/// <summary>Gives the quest list's detail a decide button of the id the tutorial's guide points at (Common_Window_Ok, which the
/// quest list takes as its decide), registered with the scene.</summary>
class QuestDecideButton : MonoBehaviour
{
    void Update()
    {
        foreach (UI.BattleMenuQuestSelectForSingleDetaile detail in Object.FindObjectsOfType<UI.BattleMenuQuestSelectForSingleDetaile>())
        {
            if (detail.DecideButton == null || detail.DecideButton.GetComponentsInChildren<UI.ButtonBase>(true).Any(b => b.ButtonID == UI.EButtonID.Common_Window_Ok)) continue;
            var decide = new GameObject("QuestDecide");
            decide.transform.SetParent(detail.DecideButton.transform, false);
            var button = decide.AddComponent<UI.ButtonBase>();
            button.ButtonID = UI.EButtonID.Common_Window_Ok;
            Engine.SceneBase.RegisterButton(button);
        }
    }
}
