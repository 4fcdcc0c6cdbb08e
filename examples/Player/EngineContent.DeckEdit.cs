// The deck editor's engine content that is not shipped (the Home scene's deck edit objects): the deck top with its two deck
// views (a space a character, a building place (twelve dice of five rows) and a support card, each with its card button)
// and its buttons, the edit and select menus, and the card list's row button (a card's name, "_in_deck" when the deck holds it).
using System.Linq;
using UnityEngine;

public static partial class EngineContent
{
    static partial void LayDeckEditContent()
    {
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Home" || Object.FindObjectOfType<UI.DeckEditTop>() != null) return;
        // The list's dice separators' font colours (none set: the labels keep theirs).
        UI.ImageFontValueMaterials materials = EngineSingleton<UI.ImageFontValueMaterials>.Instance;
        if (materials != null && materials.Materials.Length == 0) materials.Materials = new Material[System.Enum.GetNames(typeof(UI.EFontValueColor)).Length];
        GameObject prefab = GameObject.CreatePlaceholder("DeckEdit");
        prefab.AddComponent<CardListRows>();
        var top = Child(prefab, "DeckEditTop").AddComponent<UI.DeckEditTop>();
        (UI.ButtonBase button, UI.EButtonID id)[] ids = { (top.ButtonRemoveAll, UI.EButtonID.Deck_Reset), (top.ButtonAuto, UI.EButtonID.Deck_Auto),
            (top.ButtonAddFromAll, UI.EButtonID.Deck_EditFromAll), (top.ButtonCopy, UI.EButtonID.Deck_Copy) };
        foreach (var (button, id) in ids) button.ButtonID = id;
        top.ButtonEnd.name = "Deck_End_Edit";
        foreach (UI.EButtonID id in new[] { UI.EButtonID.Deck_Start_Edit, UI.EButtonID.Deck_Set_Main, UI.EButtonID.Deck_Select })
            MenuButton(top.DeckSelectBtnRoot, id);
        MenuButton(top.DeckArrowBtnRoot, UI.EButtonID.Deck_ArrowL);
        MenuButton(top.DeckArrowBtnRoot, UI.EButtonID.Deck_ArrowR);
        top.DeckIcons = Enumerable.Range(0, 5).Select(i => Child(top.gameObject, "DeckIcon" + i)).ToArray();
        top.DeckOnIcons = Enumerable.Range(0, 5).Select(i => Child(top.gameObject, "DeckOnIcon" + i)).ToArray();
        // The deck's card button: a card icon whose button picks the card.
        GameObject icon = GameObject.CreatePlaceholder("DeckCard");
        LayCardIcon(icon, UI.EButtonID.Building_Type);
        top.DeckViewList = Enumerable.Range(0, 2).Select(v =>
        {
            var view = Child(top.gameObject, "DeckView" + v).AddComponent<UI.DeckEditView>();
            view.BuildingIconPrefab = icon;
            MenuButton(view.DeckNameChangeBtn, UI.EButtonID.Deck_Change_Name);
            view.DiceCardsLocation = new Vector3[2];
            view.BuildingFocusLocations = new Vector3[12];
            view.OtherFocusLocations = new Vector3[2];
            UI.DeckEditSpace[] Spaces(string kind, int n) => Enumerable.Range(0, n).Select(i =>
            {
                GameObject space = Child(view.gameObject, kind + i);
                space.AddComponent<UnityEngine.UI.Image>();
                return space.AddComponent<UI.DeckEditSpace>();
            }).ToArray();
            view.charaCards = Spaces("Chara", 5);
            view.buildingCards = Spaces("Building", 12 * Machikoro.Define.DECK_BUILDING_LINE);
            view.supportCards = Spaces("Support", 5);
            return view;
        }).ToArray();
        var menu = Child(prefab, "DeckEditMenu").AddComponent<UI.DeckEditMenuRoot>();
        menu.EditMenu = Child(menu.gameObject, "EditMenu").AddComponent<UI.DeckEditMenu>();
        menu.EditMenu.AddBuildingButton.ButtonID = UI.EButtonID.Deck_Add_Building;
        menu.EditMenu.RemoveBuildingButton.ButtonID = UI.EButtonID.Deck_Remove_Building;
        menu.SelectMenu = Child(menu.gameObject, "SelectMenu").AddComponent<UI.DeckSelectMenu>();
        menu.SelectMenu.BackButton.ButtonID = UI.EButtonID.Common_Back;
        Object.Instantiate(prefab);
    }

    /// <summary>Lays the common menu's card list (made once, when the common menu is first shown) before the deck editor lists the
    /// cards: twelve rows, all in its view, a row's button picking its card, and its tabs (three a screen at most).</summary>
    class CardListRows : MonoBehaviour
    {
        void Update()
        {
            UI.CommonMenuUi common = UIManager.Instance.GetCommonMenuUi();
            UI.CardListRoot window = common == null ? null : common.CardListWindow;
            if (window == null || window.TabGroup.ButtonList.Length > 0 || !(UiSceneManager.Instance.TopSceneView is UiScene.UiSceneDeckEdit)) return;
            UI.BuildingListButtonRoot row = window.BuyList.ObjectPrefab.GetComponentInChildren<UI.BuildingListButtonRoot>(true);
            // The card growth content may have laid the rows already (their buttons named by card id there).
            if (row.GetComponents<CardName>().Length == 0) LayCardButton(row, UI.EButtonID.Building_Type);
            row.gameObject.AddComponent<CardRowName>();
            if (window.BuyList.MaxIconsCreated == 0) window.BuyList.MaxIconsCreated = 12;
            ((RectTransform)window.BuyList.transform).sizeDelta = new Vector2(100f, 2000f);
            // The list made its rows when the common menu was made (shown): they are named as the laid row is.
            foreach (UI.BuildingListButtonRoot live in window.BuyList.GetComponentsInChildren<UI.BuildingListButtonRoot>(true)) live.gameObject.AddComponent<CardRowName>();
            UI.CardListTabButtonGroup tabs = window.TabGroup;
            tabs.ButtonList = Enumerable.Range(0, 3).Select(i => LiveChild(tabs.gameObject, "Tab" + i).AddComponent<UI.ButtonBase>()).ToArray();
            tabs.ButtonTextList = tabs.ButtonList.Select(b => LiveChild(b.gameObject, "Text").AddComponent<UnityEngine.UI.Text>()).ToArray();
        }

        static GameObject LiveChild(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }

    /// <summary>Names a card list row's button after the card it shows (its bid, "thief" ...; "thief_in_deck" when marked as in the
    /// deck), so that a press can name it.</summary>
    class CardRowName : MonoBehaviour
    {
        void LateUpdate()
        {
            var root = GetComponent<UI.BuildingListButtonRoot>();
            Machikoro.CardViewModel card = root.GetCard();
            if (card != null && UiSceneManager.Instance.TopSceneView is UiScene.UiSceneDeckEdit) root.ButtonScript.Button.name = card.Bid + (root.AddedLabel != null && root.AddedLabel.activeSelf ? "_in_deck" : "");
        }
    }
}
