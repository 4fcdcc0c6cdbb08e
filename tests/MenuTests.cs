using System.Collections.Generic;
using System.Linq;
using Machikoro;
using Machikoro.Model;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : IClassFixture<LinkServerFixture>, System.IDisposable
{

    public void Dispose()
    {
        TestData.EndProgram();
    }

    /// <summary>Taps the button of that ID, as the Player's --press does, and runs frames until the top menu
    /// screen is a T that has faded in.</summary>
    static T Open<T>(UI.EButtonID id) where T : UiSceneView
    {
        return Open<T>(TestData.Button(id));
    }

    static T Open<T>(UI.ButtonBase button, int frames = 600) where T : UiSceneView
    {
        Assert.NotNull(button);
        button.onReleased.Invoke();
        Assert.True(PlayerLoop.RunUntil(() => UiSceneManager.Instance.TopSceneView is T, frames), UiSceneManager.Instance.TopSceneView.GetType().Name);
        var view = (T)UiSceneManager.Instance.TopSceneView;
        PlayerLoop.RunUntil(() => false, 100); // the screen fades in with its content
        return view;
    }

    [Fact]
    public void HomeMenusOpenTheirScreensOnThePlayersData()
    {
        // The program started and logged in as StartTests' title login does: Start, OK on the first login's
        // pop-up (the download), Start again, and Home.
        AssetBundles.AssetBundleManager.CleanCache();
        TestData.StartProgram();
        for (int frame = 0; frame < 20000 && !(UiSceneManager.IsInstanced && UiSceneManager.Instance.TopSceneView is UiScene.HomeMenuMainView); frame++)
        {
            PlayerLoop.Frame(); System.Threading.Thread.Sleep(1); // the server answers in real time
            if (frame % 300 == 299)
            {
                var top = UiSceneManager.IsInstanced ? UiSceneManager.Instance.TopSceneView : null;
                UI.EButtonID id = top is UiScene.SystemWebApiErrorView ? UI.EButtonID.Common_Window_Yes : UI.EButtonID.Title_Start;
                TestData.Press(id);
            }
        }
        Assert.IsType<UiScene.HomeMenuMainView>(UiSceneManager.Instance.TopSceneView);
        PlayerLoop.RunUntil(() => false, 300); // the home's menus are made, a window a frame
        // Home past the tutorial opens its information page first: closed, as a player does.
        Assert.True(PlayerLoop.RunUntil(() => UiSceneManager.Instance.TopSceneView is UiScene.InformationView, 600));
        Open<UiScene.HomeMenuMainView>(UI.EButtonID.Common_Window_Close);
        var vm = MachikoroClient.ViewModel;

        // The deck editor opens on the player's current deck; back, Home loads again.
        Open<UiScene.UiSceneDeckEdit>(UI.EButtonID.Machi_Deck_Edit);
        Assert.Equal(vm.CurrentDeckIndex, UiSceneManager.Instance.GetViewModel<UiScene.UiSceneDeckEditViewModel>((int)UiSceneId.DeckEdit).DeckIndex);
        Open<UiScene.HomeMenuMainView>(UI.EButtonID.Common_Back);

        // The card menu's combiner lists the battle cards the server gave the player (its characters under their own tab).
        Open<UiScene.HomeMenuMainView>(UI.EButtonID.HomeTab_Card);
        PlayerLoop.RunUntil(() => false, 100); // the sub-menu opens
        UI.HomeSubMenuRoot cardMenu = UIManager.Instance.GetHomeMenuUi().FooterMenuRoot.GetSubMenu(UI.HomeMenuRoot.SubMenuType.Card);
        Open<UiScene.UiSceneCombinerListView>(cardMenu.GetComponentsInChildren<UI.HomeSubMenuListButton>()
            .First(item => item.ItemId == (int)UiScene.CardMenuItemType.Combine).ButtonRoot);
        List<CardViewModel> shown = UIManager.Instance.GetCommonMenuUi().CardListWindow.BuyList.GetCardsInOrder();
        Assert.Equal(vm.ServerModel.player_cards.Select(c => vm.GetCard(c.id)).Where(c => c.CharaID == 0).Select(c => c.UniqueId).OrderBy(id => id), shown.Select(c => c.UniqueId).OrderBy(id => id));
        Open<UiScene.HomeMenuMainView>(UI.EButtonID.Common_Back);

        // The player's dice: the default dice, in unlimited stock.
        var dice = UiSceneManager.Instance.GetViewModel<UiScene.DiceSelectMenuMainViewModel>((int)UiSceneId.DiceSelectMenuMain);
        Open<UiScene.DiceSelectMenuMainView>(UI.EButtonID.Home_Dice);
        Assert.Equal(0, dice.DiceList.Single().diceId);
        Assert.True(dice.DiceList[0].infStock);
        Open<UiScene.HomeMenuMainView>(UI.EButtonID.Common_Back);

        // The mission list shows the player's active missions from the server, each under its tab; back, Home
        // looks at the mission counters again.
        var missions = UiSceneManager.Instance.GetViewModel<UiScene.MissionListViewModel>((int)UiSceneId.MissionMenuMain);
        Open<UiScene.MissionListView>(UI.EButtonID.Home_Mission);
        IEnumerable<int> listed = new[] { UiScene.MissionTabType.Main, UiScene.MissionTabType.Daily, UiScene.MissionTabType.HasLimite }
            .SelectMany(tab => missions.GetList(tab)).Select(m => m.missionId);
        Assert.NotEmpty(listed);
        Assert.Equal(vm.Missions.Where(m => m.IsActive).Select(m => m.Id).OrderBy(id => id), listed.OrderBy(id => id));
        Open<UiScene.HomeMenuMainView>(UI.EButtonID.Common_Back);
    }

    [Fact]
    public void DeckRulesSumCostsAndFindDuplicateCharactersAndTheBannedMagicCard()
    {
        ResourceManager.Instance.StartCoroutine(ResourceManager.Instance.CoSetupMasterData());
        Assert.True(PlayerLoop.RunUntil(() => ResourceManager.IsMasterDataReady, 1000));
        // Thief (magic, the banned character 4, cost 3), two Charmers (magic, character 7, cost 2), Cheer (boost, character 7, cost 1).
        var cards = new[] { new CardModel { id = 1, card_id = 302 }, new CardModel { id = 2, card_id = 303 },
            new CardModel { id = 3, card_id = 303 }, new CardModel { id = 4, card_id = 401 } };
        var vm = new MachikoroViewModel { ServerModel = new MachikoroModel { player_cards = cards } };
        var deck = new DeckViewModel { Cards = new List<CardModel> { cards[1], cards[3] } };

        Assert.Equal(2 + 1, vm.GetDeckCost(deck));
        // A second magic card of a character the deck holds is a duplicate; another character's is not.
        Assert.True(vm.CheckCharaCardDuplicate(deck, vm.GetCard(3)));
        Assert.False(vm.CheckCharaCardDuplicate(deck, vm.GetCard(1)));
        // A boost card is checked against the deck's boost cards only.
        Assert.True(vm.CheckSupportCardDuplicate(deck, vm.GetCard(4)));
        Assert.False(vm.CheckSupportCardDuplicate(new DeckViewModel { Cards = new List<CardModel> { cards[1] } }, vm.GetCard(4)));
        Assert.True(vm.CheckBanMagicCard(vm.GetCard(1)));
        Assert.False(vm.CheckBanMagicCard(vm.GetCard(2)));
    }

    static T Make<T>() where T : Component
    {
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }

    [Fact]
    public void ChatButtonAppearsAfterItsWaitAndItsPressOpensTheChat()
    {
        var chat = Make<UI.ChatRoot>();
        chat.OpenButtonRoot = new GameObject("open");

        chat.ShowChat(0.1f);
        PlayerLoop.Frame();
        Assert.False(chat.OpenButtonRoot.activeSelf);
        Assert.True(PlayerLoop.RunUntil(() => chat.OpenButtonRoot.activeSelf, 10));

        // With no window to open, the press is taken and a back press finds nothing to close.
        var open = Make<UI.ButtonBase>();
        open.ButtonID = UI.EButtonID.Chat_Open;
        Assert.True(chat.ButtonClicked(open));
        Assert.False(chat.HideChatWindow());
    }

    [Fact]
    public void TutorialGivesBackOnlyAChatThatWasShowing()
    {
        var chat = Make<UI.ChatRoot>();
        chat.OpenButtonRoot = new GameObject("open");

        chat.ShowChat(0f);
        chat.HideForTutorial();
        Assert.False(chat.OpenButtonRoot.activeSelf);
        chat.ShowPostTutorial();
        Assert.True(chat.OpenButtonRoot.activeSelf);

        chat.HideChat();
        chat.HideForTutorial();
        chat.ShowPostTutorial();
        Assert.False(chat.OpenButtonRoot.activeSelf);
    }

    [Fact]
    public void TitleReachesItsLabelsWhenShownAndHidingDropsTheSubTitle()
    {
        var title = Make<UI.TitleMenuRoot>();
        title.TitleText = Make<UnityEngine.UI.Text>();
        title.SubTitleText = Make<UnityEngine.UI.Text>();

        title.SetTitle("Shop");
        title.SetSubTitle("Gold");
        Assert.Equal("", title.TitleText.text);
        title.ShowMenu(false);
        Assert.Equal("Shop", title.TitleText.text);
        Assert.Equal("Gold", title.SubTitleText.text);
        Assert.False(title.IsClosed());

        title.HideMenu(true);
        Assert.True(title.IsClosed());
        title.SetTitle("Mission");
        title.ShowMenu(true);
        Assert.Equal("Mission", title.TitleText.text);
        Assert.False(title.SubTitleText.gameObject.activeSelf);
    }

    [Fact]
    public void TeamStyleFilterKeepsOneStyleOrAll()
    {
        Assert.Equal(Machikoro.TeamStyle.none, UiScene.TeamListViewModel.GetFilterStyle(ESortSet.TeamStyle_All));
        Assert.Equal(Machikoro.TeamStyle.easy, UiScene.TeamListViewModel.GetFilterStyle(ESortSet.TeamStyle_NotSerious));
        Assert.Equal(Machikoro.TeamStyle.super_hard, UiScene.TeamListViewModel.GetFilterStyle(ESortSet.TeamStyle_UltraSerious));
        // A sort of another group filters nothing out.
        Assert.Equal(Machikoro.TeamStyle.none, UiScene.TeamListViewModel.GetFilterStyle(ESortSet.TeamMember_Level));
    }

    /// <summary>Logs in through the web API as the title does (the first login sends it to the bundles' download).</summary>
    internal static MachikoroViewModel LogIn()
    {
        AppInitializer.Initialize();
        ResourceManager.Instance.StartCoroutine(ResourceManager.Instance.CoSetupMasterData());
        Assert.True(PlayerLoop.RunUntil(() => ResourceManager.IsMasterDataReady, 1000));
        foreach (WebApi.WebApiTask task in new WebApi.WebApiTask[] { new WebApi.LoginApiTask(true), new WebApi.AssetBundleDownloadManifestTask(),
            new WebApi.AssetBundleDownloadAllTask(), new WebApi.LoginApiTask(true) })
        {
            ChatTests.RunTask(task);
        }
        return MachikoroClient.ViewModel;
    }

    internal static T Call<T>(T api) where T : WebApi.WebApiBase
    {
        WebApi.WebApiManager.Start(api);
        Assert.True(TestData.Frames(() => api.IsFinished));
        return api;
    }

    [Fact]
    public void PresentsReceivedGoIntoTheItemBoxOnlyOnce()
    {
        MachikoroViewModel vm = LogIn();
        Assert.Equal(WebApiErrorCode.OK, Call(new WebApi.PresentList()).Error);
        List<ulong> ids = vm.AdminPresentList.Select(p => p.Id).ToList();
        int gold = vm.ServerModel.player.gold;

        WebApi.PresentOpen open = Call(new WebApi.PresentOpen(ids));
        Assert.Equal(ids.Count, open.SuccessCount);
        Assert.Empty(vm.AdminPresentList);
        Assert.Equal(gold + 500, vm.ServerModel.player.gold);
        // The two heart restores are in the item box's heart list, usable.
        var box = new UiScene.ItemBoxViewModel();
        box.Setup(UiScene.ItemBoxViewModel.ShowItemCategory.Heart);
        Assert.Equal(2, box.ItemList.Single(item => item.ItemType == MiscItemType.HeartRestore).ItemNum);
        Assert.True(box.ItemList.Single().CanUseItem);

        // Received presents are not given again.
        open = Call(new WebApi.PresentOpen(ids));
        Assert.Equal(0, open.SuccessCount);
        Assert.Equal(ids.Count, open.FilterCount);
        Assert.Equal(gold + 500, vm.ServerModel.player.gold);
    }

    [Fact]
    public void TheReceivedPresentsListNamesEachItemAndLeavesATitleWithNoDataUnnamed()
    {
        LogIn();
        var received = new UiScene.UiScenePresentListViewModel();
        // A title the client's master data does not hold (flag 1000002), then 500 gold.
        received.Setup(UiScene.PresentListType.MailPresent, "", (ref List<ItemViewModel> items) =>
        {
            items.Clear();
            items.Add(new ItemViewModel());
            items[0].Setup(ItemType.Flag, 1000002, 1);
            items.Add(new ItemViewModel());
            items[1].Setup(ItemType.Gold, 0, 500);
        });
        Assert.Equal(new[] { null, ResourceManager.CommonTextTable.GetText("PriceTypeGold") }, received.PresentList.Select(p => p.ItemName));
    }

    [Fact]
    public void AGoldPriceThePlayerCannotPayIsRefusedAndGivesNothing()
    {
        MachikoroViewModel vm = LogIn();
        Assert.Equal(WebApiErrorCode.OK, Call(new WebApi.ShopList(ShopType.TownBase)).Error);
        ShopProductViewModel town = vm.GetShopProducts(ShopType.TownBase).Single();
        Assert.Equal(ItemType.Gold, town.Price.Type);
        int gold = vm.ServerModel.player.gold;
        Assert.True(gold < town.Price.Num);

        Assert.Equal(WebApiErrorCode.SHOP_0003, Call(new WebApi.ShopBuy(town.ProductId)).Error);
        Assert.Equal(WebApiErrorCode.OK, Call(new WebApi.Player()).Error);
        Assert.Equal(gold, vm.ServerModel.player.gold);
        Assert.DoesNotContain(vm.GetMiscItem(MiscItemType.Town), item => item.Num > 0);
    }

    [Fact]
    public void TeamMadeIsAskedToJoinByASecondPlayerAndItsLeaderAcceptsThem()
    {
        MachikoroViewModel vm = LogIn();
        // The team made is fetched again after it is made: the player leads it.
        Assert.True(Call(new WebApi.TeamCreate(new WebApi.TeamCreate.Param { name = "Alpha", comment = "", style = TeamStyle.easy })).IsSucceeded);
        Assert.Equal("Alpha", vm.MyTeam.Name);
        Assert.Equal(TeamMemberStatus.Leader, vm.MyTeam.MyMemberStatus);
        // A second player asks to join it; the leader sees the request and accepts it.
        SecondPlayer("second", out _)("team/" + vm.MyTeamId + "/request", "{}");
        Assert.True(Call(new WebApi.Team()).IsSucceeded);
        PlayerListItemViewModel second = vm.MyTeam.RequestedPlayers.Single();
        Assert.True(Call(new WebApi.TeamTeamIdAccept(vm.MyTeamId, second.Id)).IsSucceeded);
        Assert.Empty(vm.MyTeam.RequestedPlayers);
        Assert.Equal(new[] { TeamMemberStatus.Leader, TeamMemberStatus.Member }, vm.MyTeam.Members.Select(m => m.TeamMemberStatus).OrderByDescending(m => m));
        // A player in a team makes no other.
        Assert.False(Call(new WebApi.TeamCreate(new WebApi.TeamCreate.Param { name = "Beta", comment = "", style = TeamStyle.easy })).IsSucceeded);
    }

    /// <summary>A second player made and logged in over the web API beside the client's; its posts answer their body.</summary>
    internal static System.Func<string, string, System.Text.Json.JsonElement> SecondPlayer(string dId, out ulong id)
    {
        var http = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { CookieContainer = new System.Net.CookieContainer() })
            { BaseAddress = new System.Uri(System.Environment.GetEnvironmentVariable("GAMESERVER_URL") + "api/") };
        System.Func<string, string, System.Text.Json.JsonElement> post = (path, body) => System.Text.Json.JsonDocument.Parse(http.PostAsync(path,
            new System.Net.Http.StringContent(body)).Result.Content.ReadAsStringAsync().Result).RootElement.GetProperty("body");
        string sid = post("player/new", "{\"d_id\":\"" + dId + "\"}").GetProperty("s_id").GetString();
        http.GetAsync("token?d_id=" + dId + "&s_id=" + sid).Wait();
        id = post("player", "{}").GetProperty("player").GetProperty("id").GetUInt64();
        return post;
    }

    [Fact]
    public void AFriendRequestAskedBackMakesFriendsAndARejectionEndsIt()
    {
        MachikoroViewModel vm = LogIn();
        var second = SecondPlayer("friend", out ulong id);
        // Asked: on the asker's requesting list, and on the other's requested list.
        Assert.True(Call(new WebApi.FriendsAll()).IsSucceeded); // the lists, as the updates after a login fetch them
        Assert.True(Call(new WebApi.FriendsRequest(id)).IsSucceeded);
        Assert.Equal(id, vm.FriendRequestingList.Single().Id);
        Assert.Equal(vm.PlayerInfo.PlayerId, second("friends/requested", "{}").GetProperty("friends")[0].GetProperty("id").GetUInt64());
        // Asked back: friends on both sides, as the client's list of all sorts them.
        second("friends/request", "{\"target_id\":" + vm.PlayerInfo.PlayerId + "}");
        Assert.True(Call(new WebApi.FriendsAll()).IsSucceeded);
        Assert.Equal(id, vm.FriendList.Single().Id);
        Assert.Empty(vm.FriendRequestingList);
        // Ended: neither is on a list.
        Assert.True(Call(new WebApi.FriendsReject(id)).IsSucceeded);
        Assert.True(Call(new WebApi.FriendsAll()).IsSucceeded);
        Assert.Empty(vm.FriendList);
        Assert.Equal(0, second("friends/all", "{}").GetProperty("friends").GetArrayLength());
    }

    [Fact]
    public void HomesSubMenuListsTakeNoScrollWhileAScreenStandsOverHome()
    {
        // Home, logged in as the first test does, with its information page over it.
        AssetBundles.AssetBundleManager.CleanCache();
        TestData.StartProgram();
        for (int frame = 0; frame < 20000 && !(UiSceneManager.IsInstanced && UiSceneManager.Instance.TopSceneView is UiScene.InformationView); frame++)
        {
            PlayerLoop.Frame(); System.Threading.Thread.Sleep(1);
            if (frame % 300 == 299) TestData.Press(UiSceneManager.IsInstanced && UiSceneManager.Instance.TopSceneView is UiScene.SystemWebApiErrorView ? UI.EButtonID.Common_Window_Yes : UI.EButtonID.Title_Start);
        }
        PlayerLoop.RunUntil(() => false, 100);
        UI.HomeSubMenuRoot cardMenu = UIManager.Instance.GetHomeMenuUi().FooterMenuRoot.GetSubMenu(UI.HomeMenuRoot.SubMenuType.Card);
        Assert.False(cardMenu.MenuList.AllowInput);
        // Closed, Home's sub-menu lists take drags again.
        Open<UiScene.HomeMenuMainView>(UI.EButtonID.Common_Window_Close);
        Assert.True(cardMenu.MenuList.AllowInput);
    }
}
