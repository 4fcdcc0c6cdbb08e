// The engine content of the SDK part's screens that is not shipped: Home's footer tabs and sub-menus
// (the menu and shop lists), the etc menu's "another" list (takeover, inquiry), the shop's top menu and
// the diamond shop's products, the title's takeover restore button and its cache clear button. A list's buttons are named after the item they show, so that a press can name them.
using System;
using System.Linq;
using UnityEngine;

public static partial class EngineContent
{
    static partial void LaySdkContent()
    {
        string scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        if (scene == "Title") LayTitleMenu(Resources.Load<GameObject>("TitleSceneAssets").GetComponent<SceneAssets>()
            .UiPrefabs.First(d => d.Prefab.name == "TitleMenuUi").Prefab.GetComponent<UI.TitleMenuUi>());
        LayDiamondMenu(Resources.Load<GameObject>("CommonSceneAssets").GetComponent<SceneAssets>()
            .UiPrefabs.First(d => d.Prefab.name == "CommonMenuUi").Prefab.GetComponent<UI.CommonMenuUi>());
        if (scene != "Home") return;
        SceneAssets assets = Resources.Load<GameObject>("HomeSceneAssets").GetComponent<SceneAssets>();
        GameObject home = assets.UiPrefabs.First(d => d.Prefab.name == "HomeMenuUi").Prefab;
        LayHomeFooter(home.GetComponent<UI.HomeMenuUi>().FooterMenuPrefab.GetComponent<UI.HomeMenuRoot>());
        if (assets.UiPrefabs.Any(d => d.Prefab.name == "EtcMenuUi")) return;
        assets.UiPrefabs = assets.UiPrefabs.Concat(new[] { new PrefabData { Prefab = EtcMenuUiPrefab() } }).ToArray();
    }

    /// <summary>The diamond shop's menu (common to the scenes): its list of products, a button a product.</summary>
    static void LayDiamondMenu(UI.CommonMenuUi common)
    {
        if (common.DiamondMenuPrefab.GetComponents<UI.ShopProductMenuRoot>().Length > 0) return;
        GameObject item = GameObject.CreatePlaceholder("ProductItem");
        item.AddComponent<UI.ShopProductListButtonBase>();
        item.AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Shop_ContentItem;
        item.AddComponent<ItemName>();
        var menu = GameObject.CreatePlaceholder("DiamondMenu").AddComponent<UI.ShopProductMenuRoot>();
        menu.List.ObjectPrefab = item;
        menu.List.RowNum = 1;
        menu.List.GetComponent<RectTransform>().sizeDelta = new Vector2(1000f, 100f);
        laidMenuObjects.Add(menu.List); // its row is the product item above, not the menus' content's
        common.DiamondMenuPrefab = menu.gameObject;
    }

    /// <summary>The title's menu: the menu, hidden at the start, and beside it the takeover restore button
    /// that the menu shows while the player is unregistered.</summary>
    static void LayTitleMenu(UI.TitleMenuUi title)
    {
        if (title.TitleMenuPrefab.GetComponentsInChildren<TitleMenu>(true).Length > 0) return;
        // The title's prefabs are assets of their own, not parts of the title's UI: no copy of their buttons
        // is made with the UI.
        foreach (var f in typeof(UI.TitleMenuUi).GetFields().Where(f => f.FieldType == typeof(GameObject) && f.Name.EndsWith("Prefab")))
            ((GameObject)f.GetValue(title)).transform.SetParent(null, false);
        GameObject prefab = GameObject.CreatePlaceholder("TitleMenu");
        var menu = Child(prefab, "Menu").AddComponent<TitleMenu>();
        menu.InputCodeButton = Child(prefab, "InputCodeButton").AddComponent<UI.ButtonBase>();
        menu.InputCodeButton.ButtonID = UI.EButtonID.Title_InputCode;
        Child(menu.gameObject, "ClearCashButton").AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Title_ClearCash;
        title.TitleMenuPrefab = prefab;
    }

    /// <summary>Home's footer: a tab button a sub-menu kind, and the sub-menu prefab with its list of items.</summary>
    static void LayHomeFooter(UI.HomeMenuRoot footer)
    {
        if (footer.SubMenuPrefab.GetComponents<UI.HomeSubMenuRoot>().Length > 0) return;
        var tabs = new[] { UI.EButtonID.HomeTab_Menu, UI.EButtonID.HomeTab_Card, UI.EButtonID.HomeTab_Team, UI.EButtonID.HomeTab_Shop };
        for (int i = 0; i < tabs.Length; i++)
            Child(footer.BottomButtonList[i].gameObject, tabs[i].ToString()).AddComponent<UI.ButtonBase>().ButtonID = tabs[i];
        GameObject item = GameObject.CreatePlaceholder("SubMenuItem");
        item.AddComponent<UI.HomeSubMenuListButtonRoot>().ButtonScript.ButtonRoot.ButtonID = UI.EButtonID.Home_SubMenuItem;
        item.AddComponent<ItemName>();
        var subMenu = GameObject.CreatePlaceholder("SubMenu").AddComponent<UI.HomeSubMenuRoot>();
        subMenu.Animator.gameObject.AddComponent<Animator>();
        ListOf(subMenu.MenuList, item);
        footer.SubMenuPrefab = subMenu.gameObject;
    }

    /// <summary>A list a column wide, tall enough for ten items of the item prefab.</summary>
    static void ListOf(UI.BasicListBase list, GameObject item)
    {
        list.ObjectPrefab = item;
        list.ColumNum = 1;
        list.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 1000f);
    }

    /// <summary>The etc menu's UI: its "another" list, a button an entry.</summary>
    static GameObject EtcMenuUiPrefab()
    {
        GameObject prefab = GameObject.CreatePlaceholder("EtcMenuUi");
        var etc = prefab.AddComponent<UI.EtcMenuUi>();
        GameObject item = GameObject.CreatePlaceholder("EtcAnotherItem");
        var root = item.AddComponent<UI.EtcAnotherListButtonRoot>();
        root.ButtonScript = root.ButtonRoot.AddComponent<UI.EtcAnotherListButton>();
        root.ButtonRoot.AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Option_OptionListId;
        item.AddComponent<ItemName>();
        var another = GameObject.CreatePlaceholder("AnotherMenu").AddComponent<UI.EtcMenuAnotherRoot>();
        ListOf(another.List, item);
        etc.AnotherMenuPrefab = another.gameObject;
        return prefab;
    }
}

/// <summary>Names a list item's button after the item it shows (the enum name of its id), so that a
/// press can name it: "AnotherMenu", "Shop", "DataTakeOver", "Inquiry" ..., a product "Product&lt;id&gt;".</summary>
class ItemName : MonoBehaviour
{
    // The item enums of the footer's sub-menus, in SubMenuType order (Menu, Card, Social, Shop).
    static readonly Type[] SubMenuItems = { typeof(UiScene.SubMenuItemType), typeof(UiScene.CardMenuItemType),
        typeof(UiScene.SocialMenuItemType), typeof(UiScene.ShopMenuItemType) };

    void LateUpdate()
    {
        var subMenuItem = GetComponents<UI.HomeSubMenuListButtonRoot>().FirstOrDefault();
        if (subMenuItem != null)
        {
            UI.HomeMenuRoot footer = GetComponentInParent<UI.HomeMenuRoot>();
            Transform root = transform;
            while (root.parent != null && Array.IndexOf(footer.SubMenuRoot, root.gameObject) < 0) root = root.parent;
            int kind = Array.IndexOf(footer.SubMenuRoot, root.gameObject);
            subMenuItem.ButtonScript.ButtonRoot.name = Enum.GetName(SubMenuItems[kind], subMenuItem.ButtonScript.ItemId);
            return;
        }
        var product = GetComponents<UI.ShopProductListButtonBase>().FirstOrDefault();
        if (product != null) name = "Product" + product.ProuctId;
        var etcItem = GetComponents<UI.EtcAnotherListButtonRoot>().FirstOrDefault();
        if (etcItem != null) etcItem.ButtonRoot.name = ((Machikoro.EEtcItem)etcItem.ButtonScript.GetDataIndex()).ToString();
    }
}
