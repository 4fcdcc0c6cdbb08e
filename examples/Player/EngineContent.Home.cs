// The engine content of Home's card, ranking and mission screens that is not shipped (prefab content): the picture
// book's list (its rows, a card's button) and detail button, the mission info's shortcut button, the ranking rewards'
// tabs, and the card icons of the friend list's and the battle menu's helper select's rows.
using System.Linq;
using UnityEngine;

public static partial class EngineContent
{
    static partial void LayHomeContent()
    {
        LayCardContent();
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "BattleMenu")
        {
            // The helper select's rows: a helper's card.
            UI.BattleMenuUi battleMenu = Resources.Load<GameObject>("BattleMenuSceneAssets").GetComponent<SceneAssets>().UiPrefabs
                .First(d => d.Prefab.name == "BattleMenuUi").Prefab.GetComponent<UI.BattleMenuUi>();
            var helpers = (UI.BasicListBase)ChatField(battleMenu.HelperSelectPrefab.GetComponent<UI.BattleMenuHelperSelect>(), "helperList");
            LayCardIcon((GameObject)ChatField(helpers.ObjectPrefab.GetComponentInChildren<UI.BattleMenuHelperSelectListItem>(true), "cardIconPrefab"), UI.EButtonID.None);
        }
        // The mission info's shortcut button (to where the mission is done).
        UI.GlobalMenuUi global = Resources.Load<GameObject>("CommonSceneAssets").GetComponent<SceneAssets>().UiPrefabs
            .First(d => d.Prefab.name == "GlobalMenuUi").Prefab.GetComponent<UI.GlobalMenuUi>();
        GameObject shortcut = global.MissionInfoPrefab.GetComponent<UI.MissionInfoRoot>().ShortcutButton;
        if (shortcut.transform.childCount == 0) MenuButton(shortcut, UI.EButtonID.Mission_Shortcut);
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Home") return;
        UI.EtcMenuUi etc = Resources.Load<GameObject>("HomeSceneAssets").GetComponent<SceneAssets>().UiPrefabs
            .First(d => d.Prefab.name == "EtcMenuUi").Prefab.GetComponent<UI.EtcMenuUi>();
        // The character book's detail button (the selected character's detail window).
        var book = etc.PictureBookMenuPrefab.GetComponent<UI.PictureBookMainMenu>();
        if (book.DetaileButtonRoot.transform.childCount == 0) MenuButton(book.DetaileButtonRoot, UI.EButtonID.Book_Avatar_Detaile);
        // The book's list shows eight rows (the three characters at once).
        ((RectTransform)book.list.transform).sizeDelta = new Vector2(100f, 800f);
        // A card's button in the book's rows picks the card.
        UI.PictureBookListItem item = book.list.ObjectPrefab.GetComponentInChildren<UI.PictureBookListItem>(true);
        LayCardButton(item.buildingIconPrefab.GetComponent<UI.BuildingListButtonRoot>(), UI.EButtonID.Building_Type);
        // The friend list's rows: a friend's helper card.
        UI.HomeMenuUi home = Resources.Load<GameObject>("HomeSceneAssets").GetComponent<SceneAssets>().UiPrefabs
            .First(d => d.Prefab.name == "HomeMenuUi").Prefab.GetComponent<UI.HomeMenuUi>();
        var friends = (UI.BasicListBase)ChatField(home.FriendMenuPrefeb.GetComponent<UI.FriendMenuRoot>(), "friendList");
        LayCardIcon((GameObject)ChatField(friends.ObjectPrefab.GetComponentInChildren<UI.FriendListItem>(true), "cardIconPrefab"), UI.EButtonID.None);
        // The ranking rewards: the tabs of the players' and the teams' rewards, and a set of league tabs a highest
        // league shown (S, SS, SSS), each from league D up.
        var rewards = home.RankingRewardPurefab.GetComponent<UI.RankingRewardMenuRoot>();
        if (rewards.PlayerRankTabControl.Length > 0) return;
        rewards.RewardListTypeControl.TagList = new[] { UI.EButtonID.RewardList_Player, UI.EButtonID.RewardList_Team }
            .Select(id => { var tag = Child(rewards.RewardListTypeControl.gameObject, id.ToString()).AddComponent<UI.ButtonBase>(); tag.ButtonID = id; return tag; }).ToArray();
        UI.EButtonID[] leagues = { UI.EButtonID.RewardList_LeagueD, UI.EButtonID.RewardList_LeagueC, UI.EButtonID.RewardList_LeagueB,
            UI.EButtonID.RewardList_LeagueA, UI.EButtonID.RewardList_LeagueS, UI.EButtonID.RewardList_LeagueSS, UI.EButtonID.RewardList_LeagueSSS };
        rewards.PlayerRankTabControl = new[] { "S", "SS", "SSS" }.Select((top, i) =>
        {
            var tabs = Child(rewards.gameObject, "LeagueTabsTo" + top).AddComponent<UI.ButtonTagControl>();
            tabs.TagList = leagues.Take(5 + i).Select(id => { var tag = Child(tabs.gameObject, id.ToString()).AddComponent<UI.ButtonBase>(); tag.ButtonID = id; return tag; }).ToArray();
            return tabs;
        }).ToArray();
    }

    /// <summary>A card icon (a list's card: BuildingListButtonRoot) laid however deep its placeholder is: its parts,
    /// its button, and the building icon it makes (a prefab of its own, with the image's transform it moves).</summary>
    static void LayCardIcon(GameObject icon, UI.EButtonID id)
    {
        icon.transform.SetParent(null, false); // a prefab of its own, not a child of the row that makes it (whose objects its button would take)
        var card = icon.GetComponents<UI.BuildingListButtonRoot>().FirstOrDefault() ?? icon.AddComponent<UI.BuildingListButtonRoot>();
        if (card.ButtonScript == null) card.ButtonScript = Child(icon, "ButtonScript").AddComponent<UI.BuildingListButton>();
        UI.BuildingIconBase building = card.BuildingIconPrefab == null ? null : card.BuildingIconPrefab.GetComponents<UI.BuildingIconBase>().FirstOrDefault();
        if (building == null || building.ImageTransform == null)
        {
            if (card.BuildingIconPrefab != null && card.BuildingIconPrefab.transform.parent == icon.transform) Object.DestroyImmediate(card.BuildingIconPrefab);
            card.BuildingIconPrefab = GameObject.CreatePlaceholder("BuildingIconPrefab");
            LayMenuObjects(card.BuildingIconPrefab.AddComponent<UI.BuildingIconBase>(), 1);
        }
        LayMenuObjects(card, 0);
        LayCardButton(card, id);
    }

    /// <summary>A card icon's button (BuildingListButtonRoot): the button is on the object of its BuildingListButton,
    /// which the screens read from the button pressed.</summary>
    static void LayCardButton(UI.BuildingListButtonRoot card, UI.EButtonID id)
    {
        UI.BuildingListButton script = card.ButtonScript;
        if (script.Button != null && script.Button.gameObject != script.gameObject) Object.DestroyImmediate(script.Button.gameObject);
        script.Button = script.GetComponents<UI.ButtonBase>().FirstOrDefault() ?? script.gameObject.AddComponent<UI.ButtonBase>();
        script.Button.ButtonID = id;
    }
}
