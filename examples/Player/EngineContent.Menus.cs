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
    /// (owner.field where two owners differ), as the code instantiates it: obj.GetComponentInChildren&lt;T&gt;(),
    /// Create&lt;T&gt;(prefab).</summary>
    static readonly Dictionary<string, string> MenuPrefabRoots = (
        "AnotherMenuPrefab:EtcMenuAnotherRoot AvatarGetInfoPrefab:AvatarGetInfo AvatarSelectMenuPrefab:AvatarSelectMenuRoot " +
        "AvatarWindowPrefab:AvatarWindow BalloonImageManagerPrefab:BattleMenuBalloonImageManager " +
        "BoxGachaListWindowPrefab:BoxGachaListRoot BuildingListPrefab:BuildingListButtonRoot " +
        "ButtonPrefab:BattleMenuSingleQuestButton CardDetailPrefab:CardDetailBase CardListWindowPrefab:CardListRoot " +
        "CardPrefab:BuildingListButtonRoot ChallengeTopicPrefab:BattleMenuChallengeTopic ChatPrefab:ChatRoot " +
        "CombinerBGPrefab:BuildingCombinerBG CombinerListPrefab:BuildingCombinerList CoroTicketAvatarPrefab:ShopContentImageList " +
        "CoroTicketDecoPrefab:ShopContentImageList CoroTicketDicePrefab:ShopContentImageList " +
        "CoroTicketFacilityPrefab:ShopContentImageList CoroTicketMenuPrefab:ShopTicketProductMenuRoot " +
        "DiamondBalancePrefab:DiamondBalance DiamondGetEffectPrefab:BattleMedalEffect DiamondMenuPrefab:ShopProductMenuRoot " +
        "DiceSelectMenuPrefab:DiceSelectMenuRoot EditCommentPrefab:EditCommentMenu EmergencyWindowPrefab:EmergencyWindowMenu " +
        "EventContentMenuPrefab:ShopProductMenuRoot FooterMenuPrefab:HomeMenuRoot FriendMenuPrefeb:FriendMenuRoot " +
        "FriendSearchMenuPrefab:FriendSearchMenuRoot FriendSubPrefab:BattleMenuFriendSubMenu GachaListWindowPrefab:GachaListRoot " +
        "GachaMenuPrefab:GachaMenuRoot GoldGetEffectPrefab:BattleMedalEffect GoldMenuPrefab:GoldMenuRoot " +
        "HeaderMenuPrefab:HeaderMenuRoot HeartMenuPrefab:ShopProductMenuRoot HelpCardSelectBGPrefab:HelpCardSelectRoot " +
        "HelperSelectPrefab:BattleMenuHelperSelect InOtherTownMenuPrefab:InOtherTownMenuRoot InputCodePrefab:InputCodeMenu " +
        "InputNamePrefab:InputNameMenu ItemBoxMenuPrefab:ItemBoxRoot ItemDetaileWindowPrefab:ItemDetaileWiondow " +
        "ItemIconPrefab:RankingRewardListItemIcon ListBalloonPrefab:ListBalloon LoadingDataPrefab:LoadingDataMenu " +
        "LogoPrefab:TitleLogo MachiEditPrefab:MachiEditMenu MailContentsPrefab:MailContents MailMenuPrefab:MailMenuRoot " +
        "MailPresentPrefab:MailPresent MapDetailePrefab:BattleMenuMapDetail MemberManagementMenuPrefab:MemberManagementMenu " +
        "MissionInfoPrefab:MissionInfoRoot MissionMenuPrefab:MissionMenuRoot OverMaxCardNumMenuPrefab:OverMaxCardNumMenu " +
        "PassportDetailWindowPrefab:PassportDetailWindowRoot PassportMenuPrefab:ShopProductPassportMenuRoot " +
        "PassportStatusPrefab:PassportStatusWindowRoot PictureBookDetaileWindowPrefab:PictureBookDetailWindowMenu " +
        "PictureBookMenuPrefab:PictureBookMainMenu PlayerProfilePrefab:PlayerProfileMenuRoot PlayerStatusPrefab:PlayerStatusRoot " +
        "PlayerTitleDetailWindowPrefab:PlayerTitleDetailWindowMenu PlayerTitleSelectPrefab:PlayerTitleSelectMenu " +
        "PresentIconPrefab:MailPresentIcon PresentListMenuPrefab:PresentListMenuRoot " +
        "PreventableButtonBGPrefab:PreventableButtonBGMenu QuestInfoDetailPrefub:BattleMenuQuestInfoDetail " +
        "QuestInfoPrefab:BattleMenuQuestInfo QuestMapMenuPrefab:BattleMenuQuestMapMenu RankingMenuRootPrefab:HomeRankingMenu " +
        "RankingPromotionDemotionPrefab:RankingPromotionDemotionRoot RankingResultPrefab:RankingResultMenuRoot " +
        "RankingResultProductionPrefab:RankingResultRoot ReplayPrefab:ReplayListButton " +
        "ResumeProgressDispPrefab:ResumeProgressDisp RewardInfoPrefab:BattleMenuRewardInfo RewardItemPrefab:MissionListReward " +
        "SelectMatchingPrefab:BattleMenuSelectMatching SeperatorPrefab:ListSeperator ShopBGPrefab:ShopMenuBG " +
        "ShopBoxExtensionWindowPrefab:ShopBoxExtensionWindowRoot SortWindowPrefab:SortWindow StampPrefab:LogInBonusMenuStamp " +
        "TalkMessageWindowPrefab:TalkMessageWindowRoot TeamBoardCreatePrefab:TeamBoardCreateMenuRoot " +
        "TeamBoardDetailPrefab:TeamBoardDetailRoot TeamBoardTopMenuPrefab:TeamBoardListMenuRoot " +
        "TeamBuildingListWindowPrefab:TeamBuildingListWindow TeamCardWindowPrefab:TeamBuildingWindow " +
        "TeamCreateMenuPrefab:TeamCreateMenuRoot TeamDonationWindowPrefab:TeamDonationWindow TeamEmblemPrefab:TeamEmblem " +
        "TeamEmblemSelectPrefab:TeamEmblemSelectMenu TeamHomeRootPrefab:TeamHomeRoot TeamListPrefab:TeamListRoot " +
        "TeamMemberListPrefab:TeamMemberListRoot TeamProfileWindowPrefab:TeamProfileWindowRoot " +
        "TeamSettingMenuPrefab:TeamSettingMenuRoot TermsOfServicePrefab:TermsOfServiceRoot " +
        "TicketGetEffectPrefab:BattleMedalEffect TopMenuMemberPrefab:TeamMainMenuRoot TopMenuPrefab:ShopMenuRoot " +
        "TopPrefab:BattleMenuTop TownClockPrefab:TownClockMenu TownCommentPlatePrefeb:TownCommentPlate " +
        "TownImangeListPrefab:ShopContentImageList TownMenuPrefab:ShopTownMenuRoot " +
        "TutorialPresentCardUIPrefab:TutorialPresentCardUI TypeIconBGControlPrefab:CardCategoryBGControl " +
        "ViolationReportWindowPrefab:ViolationReportWindow WebViewMenuPrefab:WebViewMenu " +
        "buildingIconPrefab:BuildingListButtonRoot logInBonusMenuItemPrefab:LogInBonusMenuItem " +
        "RankingRewardPurefab:RankingRewardMenuRoot SubMenuPrefab:HomeSubMenuRoot BuildingIconPrefab:BuildingIconBase " +
        "cardIconPrefab:BuildingListButtonRoot BuildingCombinerPrefab:BuildingCombinerUI " +
        "MultiBattleResumePrefab:MultiBattleResumeMenu StartButtonPrefab:PressStart HelperCardIconPrefab:BuildingListButtonRoot CommonMenuUi.TitleMenuPrefab:TitleMenuRoot " +
        "TitleMenuUi.TitleMenuPrefab:TitleMenu GlobalMenuUi.ChatStampPrefab:ChatStampRoot " +
        "QuestGroupSelectPrefab:BattleMenuQuestGroupSelect BattleMenuUi.QuestPrefab:BattleMenuQuest QuestSoloPrefab:BattleMenuQuestSelectForSingle " +
        "RoomPasscodeInputPrefab:BattleMenuRoomPasscodeInput ConvergeFriendPerfab:BattleMenuFriendBattleRoomMenu BGPrefab:BattleMenuBG " +
        "QuestMatchingRoomPrefab:BattleMenuQuestMatching MapIconPrefab:BattleMenuQuestMapButton QuestPrefab:BattleMenuQuestSelectForSingleDetaile " +
        "PopUpInputWindowSinglePrefab:PopUpInputRoot PopUpInputWindowMultiPrefab:PopUpInputRoot " +
        "OptionMenuPrefab:OptionMenuRoot GrantCodeMenuPrefab:GrantCodeMenu")
        .Split(' ').Select(p => p.Split(':')).ToDictionary(p => p[0], p => p[1]);

    /// <summary>The game's component types by name, those of the UI namespace first.</summary>
    static readonly Dictionary<string, Type> menuTypes = typeof(UI.BasicListBase).Assembly.GetTypes()
        .Where(t => typeof(Component).IsAssignableFrom(t)).OrderBy(t => t.Namespace == "UI" ? 0 : 1)
        .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());

    static readonly HashSet<GameObject> laidMenuPrefabs = new HashSet<GameObject>();
    static readonly HashSet<Component> laidMenuObjects = new HashSet<Component>();

    /// <summary>The menu UI prefabs that a scene's screens load (UIManager's Get...MenuUi()) beyond those
    /// EngineContent lays.</summary>
    static readonly Dictionary<string, string[]> MenuScenePrefabs = new Dictionary<string, string[]>
    {
        { "Home", new[] { "EtcMenuUi", "TeamMenuUi", "BuildingCombiner", "MultiBattleResume" } },
        { "BattleMenu", new[] { "BattleMenuUi" } },
        { "MultiBattleResume", new[] { "MultiBattleResume" } },
        { "Common", new[] { "ImageFontValueMaterials" } },
    };

    static partial void LayMenuContent()
    {
        string scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        foreach (string key in new[] { "Common", scene })
        {
            if (!MenuScenePrefabs.TryGetValue(key, out string[] names)) continue;
            GameObject prefab = Resources.Load<GameObject>(key + "SceneAssets");
            SceneAssets assets = prefab.GetComponents<SceneAssets>().FirstOrDefault() ?? prefab.AddComponent<SceneAssets>();
            assets.UiPrefabs = assets.UiPrefabs.Concat(names.Where(name => assets.UiPrefabs.All(d => d.Prefab.name != name))
                .Select(name => new PrefabData { Prefab = UiPrefab(name) })).ToArray();
        }
        // The system UI's windows (pop-ups, connecting screen ...) are prefabs of their own, not its children.
        UI.SystemUi systemUi = UnityEngine.Object.FindObjectOfType<Engine>().ManagerPrefabs.SelectMany(p => p.GetComponents<UIManager>())
            .First().SystemUiPrefab.GetComponents<UI.SystemUi>().First();
        foreach (FieldInfo f in typeof(UI.SystemUi).GetFields().Where(f => f.FieldType == typeof(GameObject) && f.Name.EndsWith("Prefab")))
            ((GameObject)f.GetValue(systemUi))?.transform.SetParent(null, false);
        // A pop-up's buttons are in its window: hidden with it.
        foreach (UI.PopUpRoot popUp in new[] { systemUi.PopUpWindowPrefab, systemUi.ErrorPopUpWindowPrefab }.SelectMany(p => p.GetComponents<UI.PopUpRoot>()))
            foreach (UI.PopuUpButtonGroup group in popUp.ButtonGroupList) group.transform.SetParent(popUp.WindowRoot.transform, false);
        foreach (string assets in new[] { "CommonSceneAssets", scene + "SceneAssets" })
        {
            GameObject prefab = Resources.Load<GameObject>(assets);
            if (prefab == null || prefab.GetComponents<SceneAssets>().Length == 0) continue;
            foreach (PrefabData data in prefab.GetComponent<SceneAssets>().UiPrefabs)
            {
                if (!laidMenuPrefabs.Add(data.Prefab)) continue;
                if (menuTypes.TryGetValue(data.Prefab.name, out Type root) || MenuPrefabRoots.TryGetValue(data.Prefab.name + "Prefab", out string rootName) && menuTypes.TryGetValue(rootName, out root))
                    data.Prefab.GetComponent(root);
                foreach (MonoBehaviour c in data.Prefab.GetComponentsInChildren<MonoBehaviour>(true)) LayMenuObjects(c, 0);
            }
        }
    }

    /// <summary>Lays what the component holds: the menu prefabs it instantiates with their root component,
    /// the objects of its other fields where the placeholder left none, and each list's layout.</summary>
    static void LayMenuObjects(Component c, int depth)
    {
        if (depth > 8 || !laidMenuObjects.Add(c)) return;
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
        case UI.HomeSubMenuListButton item:
            item.ButtonRoot.ButtonID = UI.EButtonID.Home_SubMenuItem;
            break;
        case UI.HeaderMenuRoot header:
            header.HomeButton.ButtonID = UI.EButtonID.Common_Home;
            break;
        case UI.HomeMenuRoot footer:
            // The footer's tabs (a bottom button a BottomButtonType; the town's content lays the gacha's), its
            // ranking, back and mission buttons, and the home's battle button.
            UI.EButtonID[] tabs = { UI.EButtonID.HomeTab_Menu, UI.EButtonID.HomeTab_Card, UI.EButtonID.HomeTab_Team,
                UI.EButtonID.HomeTab_Shop, UI.EButtonID.None, UI.EButtonID.Machi_Deck_Edit };
            for (int i = 0; i < footer.BottomButtonList.Length && i < tabs.Length; i++)
                if (tabs[i] != UI.EButtonID.None) MenuButton(footer.BottomButtonList[i].gameObject, tabs[i]);
            footer.RankingButton.ButtonID = UI.EButtonID.HomeTab_Ranking;
            MenuButton(footer.SubMenuBackButtonRoot, UI.EButtonID.Home_SubMenuBackButton);
            MenuButton(footer.MissionBadge.gameObject, UI.EButtonID.Home_Mission);
            MenuButton(footer.gameObject, UI.EButtonID.Machi_Battle);
            break;
        case UI.PlayerStatusRoot status:
            // The player's icon, dice and profile buttons.
            foreach (UI.EButtonID id in new[] { UI.EButtonID.Home_Avatar, UI.EButtonID.Home_Dice, UI.EButtonID.Home_Profile })
                MenuButton(status.gameObject, id);
            break;
        case UI.TeamSettingMenuRoot setting:
            // An item a SettingItem.
            typeof(UI.TeamSettingMenuRoot).GetField("settingItemArray", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(setting,
                Enum.GetNames(typeof(UI.TeamSettingMenuRoot.SettingItem)).Select(name => Child(setting.gameObject, name)).ToArray());
            TeamSettingButtons(setting);
            break;
        case UI.ImageFontValueMaterials materials:
            // A material a font colour (none set: the labels keep theirs).
            materials.Materials = new Material[Enum.GetNames(typeof(UI.EFontValueColor)).Length];
            break;
        case UI.BattleMenuQuestMapDifficultyButton difficulty:
            // A sprite and a colour a quest difficulty.
            difficulty.ImageList = new Sprite[Machikoro.MachikoroClient.GameConfig.QuestDifficultyNum];
            difficulty.TextColorList = new Color[difficulty.ImageList.Length];
            break;
        case UI.BattleMenuTop top:
            // A button a way to play: ranking, quest, event, friend battle, a friend's room.
            top.RankingButton.ButtonID = UI.EButtonID.BattleMenuRankingBattle;
            foreach (UI.EButtonID id in new[] { UI.EButtonID.BattleMenuQuest, UI.EButtonID.BattleMenuEvent, UI.EButtonID.BattleMenuFriendBattle, UI.EButtonID.BattleMenuConvergeFriend })
                MenuButton(top.gameObject, id);
            break;
        case UI.BattleMenuQuestMapPointManager map:
            // The map's first section: eleven points with their names, a lock icon a section boundary.
            Func<string, int, GameObject[]> points = (name, n) => Enumerable.Range(0, n).Select(i => Child(map.gameObject, name + i)).ToArray();
            map.MapPointRoot = points("MapPoint", 11);
            map.MapNameRoot = points("MapName", 11);
            map.MapNameText = map.MapNameRoot.Select(o => o.AddComponent<UnityEngine.UI.Text>()).ToArray();
            map.MapLockIcon = points("MapLockIcon", 5).Select(o => o.AddComponent<UI.BattleMenuQuestMapLockIcon>()).ToArray();
            map.MapBGList = points("MapBG", 1);
            break;
        case UI.BattleMenuQuestMapButton icon:
            icon.BaseRect = (RectTransform)icon.transform; // its size: shown while on the map's view
            break;
        case UI.OptionListButtonRoot option:
            // A row's bar with its slider, its off and on buttons and its three-way buttons (the quality ids 1 to 3,
            // named Quality1 .. Quality3).
            option.TypeBar = Child(option.gameObject, "TypeBar");
            Child(option.TypeBar, "Slider").AddComponent<UnityEngine.UI.Slider>();
            LayMenuObjects(option.TypeBar.AddComponent<UI.OptionListBar>(), depth + 1);
            option.TypeYesNo = Child(option.gameObject, "TypeYesNo");
            option.TypeChangeButton = Child(option.gameObject, "TypeChangeButton");
            UI.EButtonID[] switches = { UI.EButtonID.Option_Off, UI.EButtonID.Option_On, UI.EButtonID.Option_Switch, UI.EButtonID.Option_Switch, UI.EButtonID.Option_Switch };
            for (int i = 0; i < switches.Length; i++)
            {
                var optionButton = Child(i < 2 ? option.TypeYesNo : option.TypeChangeButton, "OptionButton").AddComponent<UI.OptionListButton>();
                LayMenuObjects(optionButton, depth + 1);
                optionButton.Button.ButtonID = switches[i];
                if (i >= 2) optionButton.Button.name = "Quality" + (optionButton.ButtonId = i - 1);
            }
            break;
        case UI.OptionList optionList:
            optionList.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 1000f); // its five rows shown, the quality's last
            break;
        case UI.MissionListButton mission:
            // A look for a mission and a passport mission; places for three rewards.
            mission.BGImageList = mission.RewardImageList = new Sprite[2];
            mission.AvatarColorList = mission.InfoColorList = mission.TimeTextColorList = mission.ProcressTextColorList = new Color[2];
            mission.RewardList = Enumerable.Range(0, 3).Select(i => Child(mission.gameObject, "Reward" + i)).Select(o =>
                { o.SetActive(false); var reward = o.AddComponent<UI.MissionListReward>(); LayMenuObjects(reward, depth + 1); o.SetActive(true); return reward; }).ToArray();
            break;
        case UI.MissionMenuRoot missions:
            // A badge a mission tab (main, daily, limited).
            missions.Badge = Enum.GetNames(typeof(UiScene.MissionTabType)).Select(name => Child(missions.gameObject, name + "Badge").AddComponent<UI.HomeButtonBadge>()).ToArray();
            break;
        case UI.BattleMenuSingleQuestButton quest:
            // A root a number of opponents (one, two, three, two on two, three on one).
            quest.CharacterRoot = Enumerable.Range(0, 5).Select(i => Child(quest.gameObject, "CharacterRoot" + i)).ToArray();
            break;
        case UI.BattleMenuQuestMapButtonLevel level:
            level.Button.ButtonID = UI.EButtonID.BattleMenuQuestModeSelectIcon;
            level.SpriteList = new Sprite[Machikoro.MachikoroClient.GameConfig.QuestDifficultyNum]; // a sprite a difficulty
            break;
        case UI.BattleMenuBG bg:
            // A sprite a background type (normal, ranking).
            bg.BGList = new Sprite[2];
            bg.ColorOverList = new Sprite[2];
            break;
        case UI.BattleMenuQuestSelectForSingleDetaile detail:
            // The quest's start (to its info) and its rewards.
            (detail.DecideButton = Child(detail.gameObject, "DecideButton").AddComponent<UI.ButtonBase>()).ButtonID = UI.EButtonID.BattleMenuBattleStart;
            break;
        case UI.BattleMenuQuestButton questButton:
            (questButton.RewardButton = Child(questButton.gameObject, "RewardButton").AddComponent<UI.ButtonBase>()).ButtonID = UI.EButtonID.BattleMenuQuestDetail;
            break;
        case UI.BattleMenuQuestMapTitleBG titleBG:
            // A sprite and an outline colour a quest difficulty.
            titleBG.BGSpriteList = new Sprite[Machikoro.MachikoroClient.GameConfig.QuestDifficultyNum];
            titleBG.OutlineColorList = new Color[titleBG.BGSpriteList.Length];
            break;
        case UI.ChatWindow window:
            // The window's lists are under its root, closed until the chat window opens.
            var root = (GameObject)typeof(UI.ChatWindow).GetField("Root", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
            root.SetActive(false);
            foreach (string name in new[] { "ChannelList", "ConversationList" })
                ((Component)typeof(UI.ChatWindow).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window)).transform.SetParent(root.transform, false);
            break;
        case UI.ShopMenuUi shop:
            // The shop's top menu: a button a shop beside the diamonds'.
            foreach (UI.EButtonID id in new[] { UI.EButtonID.Shop_Gold, UI.EButtonID.Shop_Heart, UI.EButtonID.Shop_Stamina, UI.EButtonID.Shop_Passport,
                UI.EButtonID.Shop_AddTown, UI.EButtonID.Shop_EventContent, UI.EButtonID.Shop_Extension })
                MenuButton(shop.TopMenuPrefab, id);
            break;
        case UI.ShopMenuRootBase products when !(products is UI.ShopMenuRoot):
            // A shop's window of products closes with its back button; its agreement shows the law's notices (money,
            // the shop's); the passport's window shows the passport's detail.
            MenuButton(products.gameObject, UI.EButtonID.Common_Back);
            if (products.Agreement == null) products.Agreement = Child(products.gameObject, "Agreement");
            MenuButton(products.Agreement, UI.EButtonID.Shop_AgreementMoney);
            MenuButton(products.Agreement, UI.EButtonID.Shop_AgreementShop);
            if (products is UI.ShopProductPassportMenuRoot) MenuButton(products.gameObject, UI.EButtonID.Shop_PassportDetail);
            break;
        case UI.ShopProductListButtonBase productRow when productRow.GetComponents<UI.ButtonBase>().Length == 0:
            // A product's row buys it; its info button shows what it gives.
            productRow.gameObject.AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Shop_ContentItem;
            MenuButton(productRow.gameObject, UI.EButtonID.Shop_ItemInfo);
            break;
        case UI.ShopTicketProductTagList ticketTabs:
            // A tab a ticket shop: avatars, facilities, decorations, dice.
            (ticketTabs.TagAvatar = Child(ticketTabs.gameObject, "TagAvatar").AddComponent<UI.ButtonBase>()).ButtonID = UI.EButtonID.Shop_Tab_Avatar;
            (ticketTabs.TagFacility = Child(ticketTabs.gameObject, "TagFacility").AddComponent<UI.ButtonBase>()).ButtonID = UI.EButtonID.Shop_Tab_Facility;
            (ticketTabs.TagDecoration = Child(ticketTabs.gameObject, "TagDecoration").AddComponent<UI.ButtonBase>()).ButtonID = UI.EButtonID.Shop_Tab_Decoration;
            (ticketTabs.TagDice = Child(ticketTabs.gameObject, "TagDice").AddComponent<UI.ButtonBase>()).ButtonID = UI.EButtonID.Shop_Tab_Dice;
            break;
        case UI.ShopBoxExtensionWindowRoot boxExtension:
            // The card box's extension: buy it, or not.
            MenuButton(boxExtension.gameObject, UI.EButtonID.Common_Window_Ok);
            MenuButton(boxExtension.gameObject, UI.EButtonID.Common_Window_Cancel);
            break;
        case UI.PassportDetailWindowRoot passportDetail:
            MenuButton(passportDetail.gameObject, UI.EButtonID.Common_Back);
            break;
        case UI.GachaMenuRoot gachaMenu:
            // The gacha's lineup (its rates) and the box gacha's contents.
            MenuButton(gachaMenu.gameObject, UI.EButtonID.Shop_Gacha_Detail);
            MenuButton(gachaMenu.gameObject, UI.EButtonID.Shop_Gacha_BoxGachaDetail);
            break;
        case UI.EtcMenuAnotherRoot another:
            // The "another" list hangs from the screen's top (its rows off the screen are hidden): its six rows shown.
            another.List.transform.localPosition = new Vector3(0f, 300f, 0f);
            MenuButton(another.gameObject, UI.EButtonID.Option_InputCode); // the present code's entry
            break;
        case UI.DiamondBalance balance:
            MenuButton(balance.gameObject, UI.EButtonID.Common_Back);
            break;
        case UI.GachaListRoot _:
            MenuButton(c.gameObject, UI.EButtonID.Common_Window_Close);
            break;
        case UI.ItemBoxRoot itemBox:
            MenuButton(itemBox.gameObject, UI.EButtonID.Common_Back);
            break;
        case UI.ItemBoxListIcon itemIcon:
            // An item's row opens its detail; its use button (shown for a usable item) uses one.
            itemIcon.gameObject.AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.ItemBoxItemList;
            (itemIcon.UseButton = Child(itemIcon.gameObject, "UseButton")).AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.ItemBoxItemUse;
            break;
        case UI.MailTagList tags:
            // A tab a list: the administration's presents, the mail, the friends' presents.
            (tags.TagPresent = Child(tags.gameObject, "TagPresent").AddComponent<UI.ButtonBase>()).ButtonID = UI.EButtonID.Mail_Tab_Present;
            (tags.TagReception = Child(tags.gameObject, "TagReception").AddComponent<UI.ButtonBase>()).ButtonID = UI.EButtonID.Mail_Tab_Reception;
            (tags.TagFriend = Child(tags.gameObject, "TagFriend").AddComponent<UI.ButtonBase>()).ButtonID = UI.EButtonID.Mail_Tab_Frend;
            break;
        case UI.MailListButton mailRow:
            mailRow.gameObject.AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Mail_ListButtonId;
            break;
        case UI.MailMenuRoot mailMenu:
            // Its bottom buttons: all presents received (all mail deleted), those without cards.
            (mailMenu.BottomButtonRoot = Child(mailMenu.gameObject, "BottomButtonRoot")).AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Mail_Bundle;
            (mailMenu.WithoutBuildingButton = Child(mailMenu.gameObject, "WithoutBuildingButton").AddComponent<UI.ButtonBase>()).ButtonID = UI.EButtonID.Mail_WithoutCard;
            break;
        case UI.MailPresent present:
            // A present's window: receive it, or not.
            MenuButton(present.gameObject, UI.EButtonID.Common_Window_Yes);
            MenuButton(present.gameObject, UI.EButtonID.Common_Window_No);
            break;
        case UI.MailContents _:
            // A read mail's and the received presents' windows close with OK.
            MenuButton(c.gameObject, UI.EButtonID.Common_Window_Ok);
            break;
        case UI.PresentListMenuRoot presentList:
            if (presentList.WindowRoot == null) presentList.WindowRoot = Child(presentList.gameObject, "WindowRoot");
            MenuButton(presentList.WindowRoot, UI.EButtonID.Common_Window_Ok);
            break;
        // The team, profile, etc and battle sub-screens' buttons (a field's button its id) and lists.
        case UI.TeamMainMenuRoot teamTop:
            MenuButton(teamTop.gameObject, UI.EButtonID.Team_Create);
            MenuButton(teamTop.gameObject, UI.EButtonID.Team_Search);
            MenuIds(teamTop, "invitedTeamButton", UI.EButtonID.Team_Invite);
            break;
        case UI.TeamCreateMenuRoot teamCreate:
            MenuIds(teamCreate, "buttonDecide", UI.EButtonID.Team_Create_Decide, "buttonRecruiting", UI.EButtonID.Team_Create_Member);
            MenuArray(teamCreate, "styleButtons", Enum.GetNames(typeof(Machikoro.TeamStyle)).Where(n => n != "none").ToArray(), UI.EButtonID.Team_Create_Style);
            MenuButton(teamCreate.gameObject, UI.EButtonID.Team_Change_Emblem);
            break;
        case UI.TeamHomeRoot teamHome:
            foreach (UI.EButtonID id in new[] { UI.EButtonID.Team_Home_Setting, UI.EButtonID.Team_Home_Note, UI.EButtonID.Team_Home_Member,
                UI.EButtonID.Team_Home_Donation, UI.EButtonID.Team_Home_Building, UI.EButtonID.Team_Change_Emblem })
                MenuButton(teamHome.gameObject, id);
            break;
        case UI.TeamBoardListMenuRoot boardList:
            MenuIds(boardList, "BoardCreateButton", UI.EButtonID.Team_BoardList_Create);
            MenuArray(boardList, "BoardItemList", new[] { "Board0", "Board1", "Board2" });
            break;
        case UI.TeamBoardItemRoot board:
            MenuIds(board, "DeleteButtonObj", UI.EButtonID.Team_BoardList_Delete, "NameEditbuttonObj", UI.EButtonID.Team_BoardList_Edit,
                "ViewButtonObj", UI.EButtonID.Team_BoardList_View);
            MenuTexts(board, "BoardNameObj", "MessageNumTextObj", "UpdateTimeTextObj");
            break;
        case UI.TeamBoardCreateMenuRoot boardCreate:
            MenuIds(boardCreate, "buttonDecide", UI.EButtonID.Team_BoardCreate_Decide);
            break;
        case UI.TeamBoardDetailRoot boardDetail:
            MenuIds(boardDetail, "sendButton", UI.EButtonID.Team_BoardDetail_Send);
            break;
        case UI.TeamDonationWindow donation:
            // A button an amount, the button on the row the view reads its amount from.
            MenuArray(donation, "Buttons", new[] { "Donate1000", "Donate5000", "Donate10000", "Donate50000" });
            break;
        case UI.TeamDonationButton donate:
            (donate.Button = donate.gameObject.AddComponent<UI.ButtonBase>()).ButtonID = UI.EButtonID.Team_Donation;
            break;
        case UI.TeamBuildingList buildings:
            // A row a team card: its icon on its button.
            GameObject cardIcon = Child(buildings.ObjectPrefab, "Team_Building_Icon");
            cardIcon.AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Team_Building_Icon;
            LayMenuObjects(cardIcon.AddComponent<UI.TeamBuildingIcon>(), depth + 1);
            break;
        case UI.TeamBuildingWindow teamCard:
            teamCard.ConfirmButton.ButtonID = UI.EButtonID.Common_Window_Ok;
            MenuButton(teamCard.gameObject, UI.EButtonID.Common_Window_Close);
            LayMenuObjects(teamCard.BattleCardPrefab.GetComponents<UI.BattleCard>().FirstOrDefault() ?? teamCard.BattleCardPrefab.AddComponent<UI.BattleCard>(), depth + 1);
            break;
        case UI.PopUpInputRoot input:
            MenuButton(input.WindowRoot, UI.EButtonID.Common_Window_Ok);
            MenuButton(input.WindowRoot, UI.EButtonID.Common_Window_Cancel);
            input.TextInput.transform.SetParent(input.WindowRoot.transform, false); // its field is in its window, shut till shown
            input.WindowRoot.SetActive(false);
            break;
        case UI.FriendMenuRoot friendMenu:
            // The list's tabs: friends, those asked, those asking.
            MenuIds(friendMenu, "friendButton", UI.EButtonID.Friend_Friend, "requestingButton", UI.EButtonID.Friend_Requesting,
                "requestedButton", UI.EButtonID.Friend_Requested);
            break;
        case UI.TeamListItemRoot teamRow:
            MenuButton(teamRow.GetItem().gameObject, UI.EButtonID.Team_List_Item); // the view reads the team from the row item above the button
            break;
        case UI.TeamProfileWindowRoot teamProfile:
            MenuIds(teamProfile, "RequestButton", UI.EButtonID.Team_Profile_Request_Join, "WithdrawButton", UI.EButtonID.Team_Profile_Withdraw_Request,
                "PermitButton", UI.EButtonID.Team_Profile_Permit_Invite, "RejectButton", UI.EButtonID.Team_Profile_Reject_Invite);
            break;
        case UI.TeamMemberListItemRoot memberRow:
            MenuButton(memberRow.GetItem().gameObject, UI.EButtonID.Team_MemberList_Item);
            break;
        case UI.TeamMemberListRoot members:
            foreach (UI.EButtonID id in new[] { UI.EButtonID.Team_MemberList_Member, UI.EButtonID.Team_MemberList_Requested, UI.EButtonID.Team_MemberList_Invited })
                MenuButton(members.gameObject, id);
            break;
        case UI.ListBalloon balloon:
            ListBalloonButtons(balloon);
            break;
        case UI.MemberManagementMenu management:
            // The sub-leader (or member) button, then the leader and kick buttons.
            MenuArray(management, "ButtonList", new[] { "Member_ChangeSubLeader", "Member_ChangeLeader", "Member_Kick" });
            management.ButtonList[1].ButtonID = UI.EButtonID.Member_ChangeLeader;
            management.ButtonList[2].ButtonID = UI.EButtonID.Member_Kick;
            break;
        case UI.PlayerProfileMenu profile:
            // The own profile's edit buttons: name, comment, title (the fourth, the avatar's, is its button).
            profile.ChangeButton = new[] { UI.EButtonID.InputNameRename, UI.EButtonID.ChangeComment, UI.EButtonID.ChangePlayerTitle, UI.EButtonID.None }
                .Select(id => Child(profile.gameObject, "Change" + id)).ToArray();
            for (int i = 0; i < 3; i++) MenuButton(profile.ChangeButton[i], new[] { UI.EButtonID.InputNameRename, UI.EButtonID.ChangeComment, UI.EButtonID.ChangePlayerTitle }[i]);
            break;
        case UI.PlayerProfileMenuRoot profileRoot when profileRoot.TagControl.TagList == null || profileRoot.TagControl.TagList.Length == 0:
            // The profile's tabs, in the order of PlayerProfileMenuRoot.TabType: profile, battle score, replays.
            profileRoot.TagControl.TagList = new[] { UI.EButtonID.ProfileTabProfile, UI.EButtonID.ProfileTabBattleScore, UI.EButtonID.ProfileTabReplay }
                .Select(id => { var tag = Child(profileRoot.TagControl.gameObject, id.ToString()).AddComponent<UI.ButtonBase>(); tag.ButtonID = id; return SelectTab(tag); }).ToArray();
            break;
        case UI.ReplayListButton replayRow:
            // A replay's row: its play and protect buttons (named after the row's replay, ReplayRowLog), a sprite a rank.
            (replayRow.PlayStartButton = Child(replayRow.gameObject, "ReplayPlayStart")).AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.ReplayPlayStart;
            (replayRow.FavoriteButton = Child(replayRow.gameObject, "ReplayFavorite")).AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.ReplayFavorite;
            replayRow.RankSprites = BlankSprites(Machikoro.Battle.Constant.MaxPlayers);
            replayRow.gameObject.AddComponent<ReplayRowLog>();
            break;
        case UI.EditCommentMenu comment:
            MenuButton(comment.gameObject, UI.EButtonID.Common_Window_Ok);
            MenuButton(comment.gameObject, UI.EButtonID.Common_Window_No);
            comment.InputField.name = "CommentField";
            break;
        case InputNameMenu nameInput when nameInput.GetComponentsInChildren<UI.ButtonBase>(true).All(b => b.ButtonID != UI.EButtonID.InputNameRename):
            MenuButton(nameInput.gameObject, UI.EButtonID.InputNameRename);
            nameInput.InputField.textComponent = Child(nameInput.InputField.gameObject, "Text").AddComponent<UnityEngine.UI.Text>();
            break;
        case ViolationReportWindow report:
            report.ReportButton.ButtonID = UI.EButtonID.Common_Window_Yes;
            report.InputField.name = "ReportField";
            report.InputField.gameObject.AddComponent<EndEditOnChange>();
            report.ReportButton.gameObject.AddComponent<UnderPopUp>();

            MenuButton(report.gameObject, UI.EButtonID.Common_Window_No);
            break;
        case UI.InputCodeMenu code:
            code.OKButton.ButtonID = UI.EButtonID.Common_Window_Ok;
            break;
        case UI.MissionListButtonRoot missionRow:
            MenuButton(missionRow.ButtonScript.gameObject, UI.EButtonID.Mission_ListButtonId); // the view reads the row above the button
            break;
        case UI.MissionInfoRoot missionInfo:
            // A look for a mission and a passport mission; places for three rewards.
            missionInfo.BGImageList = missionInfo.TitleImageList = new Sprite[2];
            MenuArray(missionInfo, "RewardList", new[] { "Reward0", "Reward1", "Reward2" });
            break;
        case UI.BattleMenuRewardInfo rewards:
            // The gold and first-drop titles, a row a rank (four players), places for three drops and two first drops.
            MenuArray(rewards, "RewardTitle", new[] { "GoldTitle", "FirstItemTitle" });
            MenuArray(rewards, "RankList", new[] { "Rank1", "Rank2", "Rank3", "Rank4" });
            MenuArray(rewards, "DropRootList", new[] { "Drop0", "Drop1", "Drop2" });
            MenuArray(rewards, "FirstDropRewardRoot", new[] { "FirstDrop0", "FirstDrop1" });
            MenuButton(rewards.gameObject, UI.EButtonID.Common_Back); // the window's own close
            break;
        case UI.BattleMenuPlayerInfo playerInfo:
            playerInfo.HelperChangeButton.ButtonID = UI.EButtonID.BattleMenuHelperSelect;
            break;
        case UI.BuildingIconBase icon when icon.ImageTransform == null:
            icon.ImageTransform = (RectTransform)Child(icon.gameObject, "ImageTransform").transform; // the card image's place and size
            break;
        case UI.BattleMenuHelperSelectListItem helper:
            ((UI.ButtonBase)ChatField(helper, "decideButton", Child(helper.gameObject, "Decide").AddComponent<UI.ButtonBase>())).ButtonID = UI.EButtonID.BattleMenuHelperSelectDecide;
            break;
        case UI.BattleMenuSelectMatching matching:
            // The ways to find a partner: at random, by a passcode, in the team.
            foreach (UI.EButtonID id in new[] { UI.EButtonID.BattleMenuRandomMatching, UI.EButtonID.BattleMenuPasswordMatching })
                MenuButton(matching.gameObject, id);
            (matching.TeamMatchingButton = Child(matching.gameObject, "TeamMatching").AddComponent<UI.ButtonBase>()).ButtonID = UI.EButtonID.BattleMenuTeamMatching;
            break;
        case UI.BattleMenuHelperSelect helperSelect:
            MenuButton(helperSelect.gameObject, UI.EButtonID.BattleMenuHelperSelectSort);
            break;
        case UI.SortWindow sort when sort.SortButtonList.Length == 0:
            // A button a way to sort (as many as the longest group has), and the window's back.
            MenuArray(sort, "SortButtonList", Enumerable.Range(0, UI.SortWindow.sortGroups.Max(g => g.Length)).Select(i => "Sort" + i).ToArray());
            foreach (SortButton button in sort.SortButtonList) button.gameObject.AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Sort_Select;
            MenuButton(sort.gameObject, UI.EButtonID.Common_Back);
            break;
        case UI.BattleMenuFriendSubMenu friendSub:
            foreach (UI.EButtonID id in new[] { UI.EButtonID.BattleMenuRoomInvite, UI.EButtonID.BattleMenuFriendRoomJoin })
                MenuButton(friendSub.gameObject, id);
            break;
        case UI.TeamEmblemSelectMenu emblems:
            MenuButton(emblems.gameObject, UI.EButtonID.Common_Back); // the header is hidden: the window's own back
            break;
        case UI.TeamEmblemListButton emblem:
            // The row's own button: the view reads the emblem from the button pressed.
            (emblem.Button = emblem.gameObject.AddComponent<UI.ButtonBase>()).ButtonID = UI.EButtonID.Team_Change_Emblem;
            break;
        case UI.DetailRarityBG rarity:
            rarity.RaritySprites = new Sprite[5]; // a sprite a rarity (1 to 4) and the landmarks'
            break;
        case UI.BoxGachaListRoot boxGacha:
            // The box gacha's lineup: its close and its reset.
            MenuButton(boxGacha.gameObject, UI.EButtonID.Common_Window_Close);
            MenuButton(boxGacha.gameObject, UI.EButtonID.Shop_Gacha_BoxGachaReset);
            break;
        case UI.MailPresentBaseIcon presentIcon:
            // A present's icon opens its detail (a title's, an item's).
            (presentIcon.gameObject.GetComponent<UI.ButtonBase>() ?? presentIcon.gameObject.AddComponent<UI.ButtonBase>()).ButtonID = UI.EButtonID.Mission_ItemIcon;
            break;
        case UI.PlayerTitleListButton titleRow:
            // A title's row selects it (the view reads the row from the button).
            titleRow.gameObject.AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.PlayerTitleSelectListButton;
            break;
        case UI.DiceSelectList diceList:
            diceList.RowNum = 4; // the player's dice shown at once
            break;
        case UI.DiceListButton diceRow:
            // A die's row selects it; named by its die (Dice0, Dice1 ...).
            diceRow.ButtonID = UI.EButtonID.DiceListButtonId;
            diceRow.gameObject.AddComponent<DiceRowName>();
            break;
        case UI.PlayerTitleDetailWindowMenu titleDetail:
            MenuButton(titleDetail.gameObject, UI.EButtonID.Common_Back); // the window's own close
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
                // A window's back button goes back, as the header's does.
                if (f.Name == "BackButton" && value is UI.ButtonBase back) back.ButtonID = UI.EButtonID.Common_Back;
                else if (f.Name == "BackButton" && value is GameObject backRoot) MenuButton(backRoot, UI.EButtonID.Common_Back);
                if (value is Component field) LayMenuObjects(field, depth + 1);
                else if (f.Name.EndsWith("Prefab") || MenuPrefabRoots.ContainsKey(f.Name))
                {
                    // A prefab of its own, not a child: instantiating the window does not make it.
                    ((GameObject)value).transform.SetParent(null, false);
                    if (MenuPrefabRoots.TryGetValue(t.Name + "." + f.Name, out string root) || MenuPrefabRoots.TryGetValue(f.Name, out root))
                        LayMenuObjects(((GameObject)value).GetComponent(menuTypes[root]), depth + 1);
                }
            }
        }
    }

    static void MenuButton(GameObject obj, UI.EButtonID id)
    {
        Child(obj, id.ToString()).AddComponent<UI.ButtonBase>().ButtonID = id;
    }

    /// <summary>A list balloon's six buttons (List_Balloon_1 .. 6), each with its root and text.</summary>
    static void ListBalloonButtons(UI.ListBalloon balloon)
    {
        FieldInfo buttons = typeof(UI.ListBalloon).GetField("Buttons", BindingFlags.Instance | BindingFlags.NonPublic);
        Type type = buttons.FieldType.GetElementType();
        Array items = Array.CreateInstance(type, 6);
        for (int i = 0; i < items.Length; i++)
        {
            object item = Activator.CreateInstance(type, true);
            GameObject root = Child(balloon.gameObject, "Balloon" + (i + 1));
            type.GetField("RootObject").SetValue(item, root);
            type.GetField("Text").SetValue(item, root.AddComponent<UnityEngine.UI.Text>());
            var button = Child(root, "List_Balloon_" + (i + 1)).AddComponent<UI.ButtonBase>();
            button.ButtonID = (UI.EButtonID)Enum.Parse(typeof(UI.EButtonID), "List_Balloon_" + (i + 1));
            type.GetField("Button").SetValue(item, button);
            items.SetValue(item, i);
        }
        buttons.SetValue(balloon, items);
    }

    /// <summary>A button on each team setting item (name, emblem, recruiting, style, comment, leave).</summary>
    static void TeamSettingButtons(UI.TeamSettingMenuRoot setting)
    {
        var items = (GameObject[])typeof(UI.TeamSettingMenuRoot).GetField("settingItemArray", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(setting);
        UI.EButtonID[] ids = { UI.EButtonID.Team_Setting_Name, UI.EButtonID.Team_Change_Emblem, UI.EButtonID.Team_Setting_Recruit,
            UI.EButtonID.Team_Setting_Style, UI.EButtonID.Team_Setting_Comment, UI.EButtonID.Team_Setting_Leave };
        for (int i = 0; i < ids.Length; i++) MenuButton(items[i], ids[i]);
    }

    /// <summary>Gives the buttons of the component's fields (name, id, name, id ...) their ids.</summary>
    static void MenuIds(Component c, params object[] fieldIds)
    {
        for (int i = 0; i + 1 < fieldIds.Length; i += 2)
        {
            FieldInfo f = c.GetType().GetField((string)fieldIds[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            GameObject obj = f.GetValue(c) as GameObject ?? ((Component)f.GetValue(c)).gameObject;
            (obj.GetComponent<UI.ButtonBase>() ?? obj.AddComponent<UI.ButtonBase>()).ButtonID = (UI.EButtonID)fieldIds[i + 1];
        }
    }

    /// <summary>Gives the objects of the component's fields a text.</summary>
    static void MenuTexts(Component c, params string[] fields)
    {
        foreach (string field in fields)
            ((GameObject)c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(c)).AddComponent<UnityEngine.UI.Text>();
    }

    /// <summary>Fills the component's array field with one child a name, carrying the array's element type
    /// (a button given the id).</summary>
    static void MenuArray(Component c, string field, string[] names, UI.EButtonID id = UI.EButtonID.None)
    {
        FieldInfo f = c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        Type element = f.FieldType.GetElementType();
        Array items = Array.CreateInstance(element, names.Length);
        for (int i = 0; i < names.Length; i++)
        {
            GameObject child = Child(c.gameObject, names[i]);
            object item = element == typeof(GameObject) ? child : (object)child.AddComponent(element);
            if (item is UI.ButtonBase button) button.ButtonID = id;
            else if (item is Component component) LayMenuObjects(component, 1);
            items.SetValue(item, i);
        }
        f.SetValue(c, items);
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

/// <summary>Ends a report window's text edit on each change of its field (the stand-in's field has no end of edit).</summary>
class EndEditOnChange : MonoBehaviour
{
    void Start()
    {
        GetComponent<UnityEngine.UI.InputField>().onValueChanged.AddListener(text => GetComponentInParent<ViolationReportWindow>().EndEditText());
    }
}

/// <summary>A window's button under an open pop-up takes no tap (the pop-up's canvas covers it), so that a
/// press of the pop-up's Yes reaches the pop-up.</summary>
class UnderPopUp : MonoBehaviour
{
    bool covered, was;

    void Update()
    {
        var button = GetComponent<UI.ButtonBase>();
        bool popUp = UIManager.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal);
        if (popUp && !covered) { was = button.interactable; button.interactable = false; }
        else if (!popUp && covered) button.interactable = was;
        covered = popUp;
    }
}

/// <summary>Names a dice select's row after the die it shows, so that a press can name it.</summary>
class DiceRowName : MonoBehaviour
{
    void LateUpdate()
    {
        name = "Dice" + GetComponent<UI.DiceListButton>().DiceId;
    }
}
