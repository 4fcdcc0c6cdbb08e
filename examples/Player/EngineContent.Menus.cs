// The menus' engine content that is not shipped: the menu prefabs that the scenes' UI prefabs
// (GlobalMenuUi, CommonMenuUi, HomeMenuUi ...) instantiate, laid with the root component the code takes
// from each, the objects their windows hold however deep, and each list's layout: one column (or row),
// a row prefab carrying the row components the list reads, and its container.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class EngineContent
{
    /// <summary>The root component that the code takes from each menu prefab, by the prefab field's name
    /// (as the code instantiates it: obj.GetComponentInChildren&lt;T&gt;(), Create&lt;T&gt;(prefab)).</summary>
    static readonly Dictionary<string, string> MenuPrefabRoots = (
        "HeaderMenuPrefab:HeaderMenuRoot PlayerStatusPrefab:PlayerStatusRoot ChatPrefab:ChatRoot ChatStampPrefab:ChatStampRoot " +
        "TalkMessageWindowPrefab:TalkMessageWindowRoot MissionInfoPrefab:MissionInfoRoot ListBalloonPrefab:ListBalloon " +
        "ItemDetaileWindowPrefab:ItemDetaileWiondow PlayerProfilePrefab:PlayerProfileMenuRoot PlayerTitleDetailWindowPrefab:PlayerTitleDetailWindowMenu " +
        "CardListWindowPrefab:CardListRoot DiceSelectMenuPrefab:DiceSelectMenuRoot SortWindowPrefab:SortWindow TeamCardWindowPrefab:TeamBuildingWindow " +
        "TeamBuildingListWindowPrefab:TeamBuildingListWindow HeartMenuPrefab:ShopProductMenuRoot DiamondMenuPrefab:ShopProductMenuRoot " +
        "GoldMenuPrefab:GoldMenuRoot TutorialPresentCardUIPrefab:TutorialPresentCardUI FooterMenuPrefab:HomeMenuRoot SubMenuPrefab:HomeSubMenuRoot " +
        "MailMenuPrefab:MailMenuRoot MailContentsPrefab:MailContents MailPresentPrefab:MailPresent MissionMenuPrefab:MissionMenuRoot " +
        "EditCommentPrefab:EditCommentMenu OverMaxCardNumMenuPrefab:OverMaxCardNumMenu InOtherTownMenuPrefab:InOtherTownMenuRoot " +
        "RankingResultPrefab:RankingResultMenuRoot AvatarGetInfoPrefab:AvatarGetInfo AvatarWindowPrefab:AvatarWindow MachiEditPrefab:MachiEditMenu " +
        "FriendMenuPrefeb:FriendMenuRoot FriendSearchMenuPrefab:FriendSearchMenuRoot TownCommentPlatePrefeb:TownCommentPlate " +
        "RankingResultProductionPrefab:RankingResultRoot RankingPromotionDemotionPrefab:RankingPromotionDemotionRoot HelpCardSelectBGPrefab:HelpCardSelectRoot " +
        "GachaListWindowPrefab:GachaListRoot BoxGachaListWindowPrefab:BoxGachaListRoot RankingMenuRootPrefab:HomeRankingMenu " +
        "PassportStatusPrefab:PassportStatusWindowRoot PassportDetailWindowPrefab:PassportDetailWindowRoot PlayerTitleSelectPrefab:PlayerTitleSelectMenu " +
        "ViolationReportWindowPrefab:ViolationReportWindow RankingRewardPurefab:RankingRewardMenuRoot ItemBoxMenuPrefab:ItemBoxRoot " +
        "PresentListMenuPrefab:PresentListMenuRoot ShopBoxExtensionWindowPrefab:ShopBoxExtensionWindowRoot CardPrefab:BuildingListButtonRoot " +
        "BuildingListPrefab:BuildingListButtonRoot cardIconPrefab:BuildingListButtonRoot BuildingIconPrefab:BuildingIconBase CardDetailPrefab:CardDetailBase PresentIconPrefab:MailPresentIcon ItemIconPrefab:RankingRewardListItemIcon")
        .Split(' ').Select(p => p.Split(':')).ToDictionary(p => p[0], p => p[1]);

    /// <summary>The game's component types by name, those of the UI namespace first.</summary>
    static readonly Dictionary<string, Type> menuTypes = typeof(UI.BasicListBase).Assembly.GetTypes()
        .Where(t => typeof(Component).IsAssignableFrom(t)).OrderBy(t => t.Namespace == "UI" ? 0 : 1)
        .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());

    static readonly HashSet<GameObject> laidMenuPrefabs = new HashSet<GameObject>();

    static partial void LayMenuContent()
    {
        string scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        foreach (string assets in new[] { "CommonSceneAssets", scene + "SceneAssets" })
        {
            GameObject prefab = Resources.Load<GameObject>(assets);
            if (prefab == null || prefab.GetComponents<SceneAssets>().Length == 0) continue;
            foreach (PrefabData data in prefab.GetComponent<SceneAssets>().UiPrefabs)
            {
                if (!laidMenuPrefabs.Add(data.Prefab)) continue;
                if (menuTypes.TryGetValue(data.Prefab.name, out Type root)) data.Prefab.GetComponent(root);
                foreach (MonoBehaviour c in data.Prefab.GetComponentsInChildren<MonoBehaviour>(true)) LayMenuObjects(c, 0);
            }
        }
    }

    /// <summary>Lays what the component holds: the menu prefabs it instantiates with their root component,
    /// the objects of its other fields where the placeholder left none, and each list's layout.</summary>
    static void LayMenuObjects(Component c, int depth)
    {
        if (depth > 8) return;
        if (c is UI.BasicListBase list) LayList(list);
        switch (c)
        {
        case UI.ImageFontValueDigit digit:
            // A digit's image shows the sprite whose name picks the digit font.
            digit.GetComponentInChildren<UnityEngine.UI.Image>(true).overrideSprite = (Sprite)Activator.CreateInstance(typeof(Sprite), true);
            break;
        case UI.RankingRewardListButtonRoot reward:
            // A place for each of the six reward icons.
            reward.ItemIconPos = Enumerable.Range(0, 6).Select(i => Child(reward.gameObject, "ItemIconPos" + i)).ToArray();
            break;
        case UI.ChatWindow window:
            // The window's lists are under its root, closed until the chat window opens.
            var root = (GameObject)typeof(UI.ChatWindow).GetField("Root", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
            root.SetActive(false);
            foreach (string name in new[] { "ChannelList", "ConversationList" })
                ((Component)typeof(UI.ChatWindow).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window)).transform.SetParent(root.transform, false);
            break;
        }
        for (Type t = c.GetType(); t != null && t.Assembly == typeof(UI.BasicListBase).Assembly; t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                Type ft = f.FieldType;
                if (f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))) continue;
                if (ft != typeof(GameObject) && (!typeof(MonoBehaviour).IsAssignableFrom(ft) || ft.IsAbstract)) continue;
                var value = f.GetValue(c) as UnityEngine.Object;
                // A field of a type that the object or its parents carry refers to them (a row's button to its row).
                Component parent = ft.Assembly != c.GetType().Assembly || c.transform.parent == null ? null : c.transform.parent.gameObject.GetComponentInParent(ft);
                if (parent != null && (!(value is Component own) || own.gameObject.transform.parent == c.transform))
                {
                    if (value is Component made) UnityEngine.Object.DestroyImmediate(made.gameObject);
                    f.SetValue(c, parent);
                    continue;
                }
                if (value == null)
                {
                    GameObject child = Child(c.gameObject, f.Name);
                    f.SetValue(c, ft == typeof(GameObject) ? (object)child : child.AddComponent(ft));
                    value = (UnityEngine.Object)f.GetValue(c);
                }
                if (value is Component field) LayMenuObjects(field, depth + 1);
                else if (MenuPrefabRoots.TryGetValue(f.Name, out string root))
                {
                    // A prefab of its own, not a child: instantiating the window does not make it.
                    ((GameObject)value).transform.SetParent(null, false);
                    LayMenuObjects(((GameObject)value).GetComponent(menuTypes[root]), depth + 1);
                }
            }
        }
    }

    /// <summary>A list's layout: one column (one row sideways), its container, and a row prefab carrying
    /// the row components the list keeps (its arrays of them), each on a child of the row.</summary>
    static void LayList(UI.BasicListBase list)
    {
        if (list.ColumNum <= 0) list.ColumNum = 1;
        if (list.RowNum <= 0) list.RowNum = 1;
        if (list.ListContainer == null) list.ListContainer = Child(list.gameObject, "ListContainer");
        if (list.ObjectPrefab != null && list.ObjectPrefab.transform.childCount > 0) return;
        list.ObjectPrefab = GameObject.CreatePlaceholder(list.GetType().Name + "Row");
        for (Type t = list.GetType(); t != typeof(UI.BasicList) && t != typeof(UI.BasicListBase); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                if (f.FieldType.IsArray && typeof(MonoBehaviour).IsAssignableFrom(f.FieldType.GetElementType()))
                    LayMenuObjects(Child(list.ObjectPrefab, f.FieldType.GetElementType().Name).AddComponent(f.FieldType.GetElementType()), 1);
    }
}
