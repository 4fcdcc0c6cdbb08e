// The engine content of the town and gacha screens that is not shipped (prefab content): the home menu's
// town buttons, the shop menu's gacha screen, and the way to another player's town: the friend search, its
// result list and the player profile's sub menu.
using System.Linq;
using UnityEngine;

public static partial class EngineContent
{
    static partial void LayTownContent()
    {
        // The cards' rarity frames (a sprite a rarity, in each view) and category icons (a sprite a category),
        // as the gacha's result cards show them, the leagues' icons and the town backgrounds' (a sprite a town base id).
        int rarities = System.Enum.GetNames(typeof(Machikoro.RarityImageType)).Length;
        foreach (var set in new[] { ("RarityIconsRight", rarities), ("RarityIconsCenter", rarities), ("RarityIconsLeft", rarities),
            ("CategoryIcons", System.Enum.GetNames(typeof(Machikoro.CardCategory)).Length), ("TownDeckBgIcons", 4),
            // The ranking leagues' icons (a sprite a league), in the lists and in the ranking result.
            ("RankingLeagueIcons", 8), ("RankingLeagueIconsResult", 8), ("RankingLeagueIconsLong", 8) })
        {
            GameObject sprites = Resources.Load<GameObject>(set.Item1);
            if (sprites.GetComponents<SpriteSet>().Length == 0) sprites.AddComponent<SpriteSet>().Sprites = new Sprite[set.Item2];
        }
        // The image font of the cards' dice values: digits 0 to 9, plus and minus.
        if (!UI.ImageFontValueTextures.IsInstanced)
        {
            var font = new GameObject("ImageFontValueTextures").AddComponent<UI.ImageFontValueTextures>();
            font.SpriteLists = new[] { new UI.ImageFontValueTextures.SpriteList {
                Sprites = Enumerable.Range(0, 12).Select(i => Resources.Load<Sprite>("font_digit_" + i)).ToArray() } };
            Object.DontDestroyOnLoad(font.gameObject);
        }
        // The header's back button (the town edit's way back).
        SceneAssets common = Resources.Load<GameObject>("CommonSceneAssets").GetComponent<SceneAssets>();
        GameObject header = common.UiPrefabs.First(d => d.Prefab.name == "GlobalMenuUi").Prefab.GetComponent<UI.GlobalMenuUi>().HeaderMenuPrefab;
        if (header.GetComponents<UI.HeaderMenuRoot>().Length == 0) header.AddComponent<UI.HeaderMenuRoot>().BackButton.ButtonID = UI.EButtonID.Common_Back;
        // The card shown over the town (a building picked in the town edit).
        GameObject card = common.UiPrefabs.First(d => d.Prefab.name == "BattleCard").Prefab;
        if (card.GetComponents<UI.BattleCard>().Length == 0) LayBattleCard(card);
        LayProfileMenu(common.UiPrefabs.First(d => d.Prefab.name == "GlobalMenuUi").Prefab.GetComponent<UI.GlobalMenuUi>());
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Gacha") LayGachaSceneAssets();
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Home") return;
        LayHomeEntryContent();
        SceneAssets home = Resources.Load<GameObject>("HomeSceneAssets").GetComponent<SceneAssets>();
        if (home.UiPrefabs.Any(d => d.Prefab.name == "ShopMenuUi")) return;
        GameObject menu = home.UiPrefabs.First(d => d.Prefab.name == "HomeMenuUi").Prefab;
        // The town's gacha button on the footer's gacha button, the town edit button on the footer.
        GameObject footer = menu.GetComponent<UI.HomeMenuUi>().FooterMenuPrefab;
        Child(footer.transform.Find("Gacha").gameObject, "Machi_Gacha").AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Machi_Gacha;
        Child(footer, "Machi_Town").AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Machi_Town;
        LayFriendSearch(menu.GetComponent<UI.HomeMenuUi>());
        LayTownEditMenu(menu.GetComponent<UI.HomeMenuUi>().MachiEditPrefab.GetComponent<UI.MachiEditMenu>());
        // The town editor's building cursor: an arrow a direction (top, left, right, bottom).
        TownEditor editor = home.ScenePrefabs.First(d => d.Prefab.name == "TownEditor").Prefab.GetComponent<TownEditor>();
        var cursor = editor.CursorPrefab.AddComponent<TownEditorBuildingCursor>();
        cursor.Cursors = new[] { UI.EButtonID.CreateTown_CursorTop, UI.EButtonID.CreateTown_CursorLeft, UI.EButtonID.CreateTown_CursorRight,
            UI.EButtonID.CreateTown_CursorBottom }.Select(id =>
        {
            GameObject arrow = Child(cursor.CursorRoot, id.ToString());
            arrow.AddComponent<UI.ButtonBase>().ButtonID = id;
            return arrow;
        }).ToArray();
        // The sign of a team town's building not built yet.
        home.ScenePrefabs = home.ScenePrefabs.Append(new PrefabData { Prefab = GameObject.CreatePlaceholder("construction_sign") }).ToArray();
        // The shop menu and the team menu (hidden while another player's town is shown).
        home.UiPrefabs = home.UiPrefabs.Concat(new[] { ShopMenuUiPrefab(), GameObject.CreatePlaceholder("TeamMenuUi") }
            .Select(p => new PrefabData { Prefab = p })).ToArray();
        // The gacha of the server stand-in's catalog: its draw button.
        var material = Resources.Load<GameObject>("GachaResource_20001").GetComponent<UI.GachaMenuMaterialData>();
        material.GachaButtonPrefab.GetComponent<UI.GachaMenuDeicedButtonManager>().SingleButton.Button.ButtonID = UI.EButtonID.Shop_Gacha_Button;
    }

    /// <summary>The town edit menu: a button a mode (road, building, remove, preview and its end, reset, background,
    /// the buildings' show and hide), the road list (a road a row, one selected in its group, each row named
    /// Road_Type_...) and the background list (a background a row, one selected in its group).</summary>
    static void LayTownEditMenu(UI.MachiEditMenu edit)
    {
        foreach (var (button, id) in new[] { (edit.RoadButton, UI.EButtonID.CreateTown_Road), (edit.BuildingButton, UI.EButtonID.CreateTown_Building),
            (edit.RemoveButton, UI.EButtonID.CreateTown_Remove), (edit.PreviewButton, UI.EButtonID.CreateTown_Preview),
            (edit.PreviewEndButton, UI.EButtonID.CreateTown_PreviewEnd), (edit.ResetButton, UI.EButtonID.CreateTown_Reset),
            (edit.TownBGButton, UI.EButtonID.CreateTown_SelectBG), (edit.ShowBuildingButton, UI.EButtonID.CreateTown_ShowBuilding),
            (edit.HideBuildingButton, UI.EButtonID.CreateTown_HideBuilding) })
            button.AddComponent<UI.ButtonBase>().ButtonID = id;
        UI.RoadList roads = edit.RoadList.roadList;
        roads.gameObject.AddComponent<UI.SelectButtonGroup>();
        roads.ObjectPrefab = GameObject.CreatePlaceholder("RoadListRow");
        GameObject road = Child(roads.ObjectPrefab, "RoadListButton");
        road.AddComponent<UI.RoadListButton>();
        road.AddComponent<RoadButtonName>();
        var select = road.AddComponent<UI.ButtonBase>();
        select.ButtonID = UI.EButtonID.CreateTown_Road;
        select.ButtonType = UI.EButtonType.Button_Type_Select_Keep;
        UI.TownBGList bgs = edit.TownBGList.GetComponentInChildren<UI.TownBGList>(true);
        bgs.gameObject.AddComponent<UI.SelectButtonGroup>();
        bgs.ObjectPrefab = GameObject.CreatePlaceholder("TownBGListRow");
        GameObject bg = Child(bgs.ObjectPrefab, "TownBGButton");
        bg.AddComponent<UI.TownBGButton>();
        var pick = bg.AddComponent<UI.ButtonBase>();
        pick.ButtonID = UI.EButtonID.Select_TownBG;
        pick.ButtonType = UI.EButtonType.Button_Type_Select_Keep;
    }

    /// <summary>Home's entry screens: the login bonus's card (ten day slots with a stamp each, a reward a slot with its
    /// day's digits, its OK and page buttons), the ranking result and the league's promotion.</summary>
    static void LayHomeEntryContent()
    {
        // Each login bonus has a card of its own: those of the bonuses 1 and 2.
        GameObject bonus = Resources.Load<GameObject>("LoginBonus_0001");
        if (bonus.GetComponents<UI.LogInBonusMenu>().Length > 0) return;
        LayLoginBonusCard(bonus);
        LayLoginBonusCard(Resources.Load<GameObject>("LoginBonus_0002"));
        // The ranking result's OK button, and its production: a place a group of ranks, a title a ranking type, the
        // digits of the rank, and its close button.
        var home = Resources.Load<GameObject>("HomeSceneAssets").GetComponent<SceneAssets>().UiPrefabs.First(d => d.Prefab.name == "HomeMenuUi").Prefab.GetComponent<UI.HomeMenuUi>();
        home.RankingResultPrefab.GetComponent<UI.RankingResultMenuRoot>().OkButton.ButtonID = UI.EButtonID.Ranking_Result_OK;
        var production = home.RankingResultProductionPrefab.GetComponent<UI.RankingResultRoot>();
        production.RankingRoot = Enumerable.Range(0, 5).Select(i => Child(production.gameObject, "Place" + i)).ToArray();
        production.RankingTitleRoot = new[] { Child(production.gameObject, "Individual"), Child(production.gameObject, "Team") };
        production.NumImage = new Sprite[10];
        production.RankingNumSpriteTwoCulumn = new[] { "Ones", "Tens" }.Select(n => Child(production.gameObject, n).AddComponent<UnityEngine.UI.Image>()).ToArray();
        Child(production.gameObject, "RankingResultClose").AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.RankingResult_Close;
        // The league promotion's or demotion's close button.
        Child(home.RankingPromotionDemotionPrefab, "RankingPromotionClose").AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.RankingPromotion_Close;
    }

    /// <summary>A login bonus's card.</summary>
    static void LayLoginBonusCard(GameObject bonus)
    {
        var menu = bonus.AddComponent<UI.LogInBonusMenu>();
        menu.PosMarker = Enumerable.Range(0, 10).Select(i => Child(bonus, "Day" + i)).ToArray();
        menu.StampMaker = Enumerable.Range(0, 10).Select(i => Child(bonus, "Stamp" + i)).ToArray();
        var item = menu.logInBonusMenuItemPrefab.AddComponent<UI.LogInBonusMenuItem>();
        item.DayNumString = new[] { Child(item.gameObject, "OneDigit"), Child(item.gameObject, "TwoDigits") };
        item.NumImage = new Sprite[11];
        // A card reward's button (the card's detail).
        var card = item.BuildingListPrefab.AddComponent<UI.BuildingListButtonRoot>();
        card.ButtonScript.Button = Child(card.ButtonScript.gameObject, "Card").AddComponent<UI.ButtonBase>();
        card.ButtonScript.Button.ButtonID = UI.EButtonID.Building_Type;
        card.BuildingIconPrefab.AddComponent<UI.BuildingIconBase>();
        menu.OkButton.AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Login_Bonus_Close;
        menu.NextButton.AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Login_Bonus_NextCard;
    }

    /// <summary>The friend search (its field tells the menu of each change, its search and ID buttons), the friend
    /// menu's list of players (a row a player, the row's button on its item) and the visit's back button.</summary>
    static void LayFriendSearch(UI.HomeMenuUi menu)
    {
        // Prefabs of their own, not children of the menu's prefab.
        menu.FriendSearchMenuPrefab.transform.SetParent(null, false);
        menu.FriendMenuPrefeb.transform.SetParent(null, false);
        var search = menu.FriendSearchMenuPrefab.AddComponent<UI.FriendSearchMenuRoot>();
        ((UnityEngine.UI.InputField)ChatField(search, "inputField")).gameObject.AddComponent<SearchFieldListener>();
        ((UI.ButtonBase)ChatField(search, "searchButton")).ButtonID = UI.EButtonID.Friend_Search_Search;
        ((UI.ButtonBase)ChatField(search, "topButtonSearchName")).ButtonID = UI.EButtonID.Friend_Search_Name;
        ((UI.ButtonBase)ChatField(search, "topButtonSearchId")).ButtonID = UI.EButtonID.Friend_Search_Id;
        // The visit's header: its way back home (the global header is hidden in another player's town).
        Child(menu.InOtherTownMenuPrefab, "InOtherTownBack").AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Common_Back;
        var friends = menu.FriendMenuPrefeb.AddComponent<UI.FriendMenuRoot>();
        GameObject row = GameObject.CreatePlaceholder("FriendListItem");
        UI.FriendListItem item = row.AddComponent<UI.FriendListItemRoot>().GetItem();
        item.gameObject.AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Friend_List_Item;
        // A friend's cheer button on its row, and the mute list's release of all.
        ((UI.ButtonBase)ChatField(ChatField(item, "assistButton"), "button")).ButtonID = UI.EButtonID.Friend_Assist;
        Child((GameObject)ChatField(friends, "topMuteObject"), "MuteAllRelease").AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Friend_Mute_All_Release;
        ChatRowList((UI.BasicListBase)ChatField(friends, "friendList"), row);
    }

    /// <summary>The player profile: its sub menu's list (a row a button, as many as it lists) and the profile tab's
    /// card (a button); no open animation (the menu shows at once).</summary>
    static void LayProfileMenu(UI.GlobalMenuUi global)
    {
        if (global.PlayerProfilePrefab.GetComponents<UI.PlayerProfileMenuRoot>().Length > 0) return;
        global.PlayerProfilePrefab.transform.SetParent(null, false);
        var profile = global.PlayerProfilePrefab.AddComponent<UI.PlayerProfileMenuRoot>();
        profile.Animator = null;
        Child(profile.Profile.CardPrefab, "Card").AddComponent<UI.ButtonBase>();
        profile.ProfileList.ColumNum = 1; // the shown tab, one column
        GameObject row = GameObject.CreatePlaceholder("ProfileSubButton");
        ((RectTransform)row.transform).sizeDelta = new Vector2(100f, 10f); // rows a tenth of the list high: all shown
        row.AddComponent<UI.PlayerProfileSubMenuButton>();
        row.AddComponent<ProfileButtonName>();
        row.AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.ProfileSubButton;
        ChatRowList(profile.SubMenuList, row);
    }

    /// <summary>The shop menu: its gacha screen, and its top menu (no list of products) with the diamond shop's button.</summary>
    static GameObject ShopMenuUiPrefab()
    {
        GameObject prefab = GameObject.CreatePlaceholder("ShopMenuUi");
        var shop = prefab.AddComponent<UI.ShopMenuUi>();
        // The gacha list: one gacha a row.
        UI.GachaShopGachaList list = shop.GachaMenuPrefab.AddComponent<UI.GachaMenuRoot>().GachaList;
        list.ColumNum = list.RowNum = 1;
        var top = GameObject.CreatePlaceholder("ShopTopMenu").AddComponent<UI.ShopMenuRoot>();
        Object.DestroyImmediate(top.List.gameObject);
        laidMenuObjects.Add(top); // laid here: the menus' content gives it no list again
        Child(top.gameObject, "Diamond").AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Shop_Diamond;
        shop.TopMenuPrefab = top.gameObject;
        return prefab;
    }

    /// <summary>The gacha scene's prefabs: the camera, the bingo machine with a die a card of a ten-draw,
    /// the dice and their particles a rarity, the result list (a card place a slot, the back button) and
    /// the rarity banner (a mark a rarity).</summary>
    static void LayGachaSceneAssets()
    {
        GameObject prefab = Resources.Load<GameObject>("GachaSceneAssets");
        if (prefab.GetComponents<SceneAssets>().Length > 0) return;
        var assets = prefab.AddComponent<SceneAssets>();
        GameObject camera = GameObject.CreatePlaceholder("GachaCam");
        camera.AddComponent<Animator>();
        camera.AddComponent<GachaCameraAnimatorManager>();
        GameObject bingo = GameObject.CreatePlaceholder("GachaBingoSystem");
        bingo.AddComponent<GachaBingoMachine>().DiceList = Enumerable.Range(0, 10)
            .Select(i => Child(bingo, "Dice" + i).AddComponent<GachaDice>()).ToArray();
        assets.ScenePrefabs = new[] { camera, bingo }.Concat(new[] { "DiceGacha001B", "DiceGacha002A", "DiceGacha003S",
            "ParticleDiceGachaB", "ParticleDiceGachaA", "ParticleDiceGachaS" }.Select(GameObject.CreatePlaceholder))
            .Select(p => new PrefabData { Prefab = p }).ToArray();
        GameObject results = GameObject.CreatePlaceholder("GachaResultPos");
        var root = results.AddComponent<UI.GachaResultRoot>();
        root.GachaPosList = Enumerable.Range(0, 11).Select(i => Child(results, "Pos" + i)).ToArray();
        root.GachaPrefab = GameObject.CreatePlaceholder("GachaCard");
        LayBattleCard(root.GachaPrefab);
        root.CloseButton.AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Common_Back;
        root.CloseButton.name = "GachaResultClose";
        GameObject rarity = GameObject.CreatePlaceholder("GachaRarerity");
        rarity.AddComponent<GachaRarity>().Rarity = System.Enum.GetNames(typeof(Machikoro.CardRarity)).Skip(1)
            .Select(name => Child(rarity, name)).ToArray();
        assets.UiPrefabs = new[] { results, rarity }.Select(p => new PrefabData { Prefab = p }).ToArray();
    }

    /// <summary>A card (a building's card): its detail view with a background a rarity and its dice values
    /// in the image font.</summary>
    static void LayBattleCard(GameObject card)
    {
        GameObject detail = card.AddComponent<UI.BattleCard>().CardDetailPrefab = GameObject.CreatePlaceholder("CardDetail");
        var cardDetail = detail.AddComponent<UI.CardDetailBase>();
        cardDetail.BGRarity.RaritySprites = new Sprite[System.Enum.GetNames(typeof(Machikoro.CardRarity)).Length - 1];
        foreach (UI.ImageFontValueDigit digit in new[] { cardDetail.DiceSingleValue, cardDetail.DiceWideLeftValue, cardDetail.DiceWideRightValue })
            digit.gameObject.AddComponent<UnityEngine.UI.Image>().overrideSprite = UI.ImageFontValueTextures.Instance.SpriteLists[0].Sprites[0];
    }
}

/// <summary>The friend search field's serialized listener: each change of its text goes to the search menu (which
/// lets the search button be pressed once an ID's nine digits are in).</summary>
class SearchFieldListener : MonoBehaviour
{
    void Awake()
    {
        GetComponent<UnityEngine.UI.InputField>().onValueChanged.AddListener(GetComponentInParent<UI.FriendSearchMenuRoot>().OnInputFieldTextChange);
    }
}

/// <summary>Names a road list's button after its road ("Road_Type_Gravel" ...), so that a press can name it.</summary>
class RoadButtonName : MonoBehaviour
{
    void LateUpdate()
    {
        name = "Road_" + GetComponent<UI.RoadListButton>().RoadType;
    }
}

/// <summary>Names a profile sub menu's button after the action it shows ("GotoTown", "ApplyFriend" ...), so that a
/// press can name it.</summary>
class ProfileButtonName : MonoBehaviour
{
    void LateUpdate()
    {
        name = GetComponent<UI.PlayerProfileSubMenuButton>().ButtonType.ToString();
    }
}
