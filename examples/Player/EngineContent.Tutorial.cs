// The tutorial part's engine content that is not shipped: the prologue scene's menu prefab (the avatar choice with a
// button a first avatar and the decide button, the name input with its field, its text and its button), and the close
// button of the information web view that Home past the tutorial opens.
using System.Linq;
using UnityEngine;

public static partial class EngineContent
{
    static partial void LayTutorialContent()
    {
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
