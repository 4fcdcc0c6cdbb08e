using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json.Nodes;
using Machikoro;
using Machikoro.Model;
using TownCreation;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TownEditTests : IClassFixture<LinkServerFixture>, System.IDisposable
{
    public void Dispose()
    {
        TestData.EndProgram();
    }

    internal static bool Frames(System.Func<bool> done, int max = 4000)
    {
        for (int i = 0; i < max && !done(); i++)
        {
            PlayerLoop.Frame();
            System.Threading.Thread.Sleep(2);
        }
        return done();
    }

    /// <summary>Taps the active game button of that ID, as the Player's --press does.</summary>
    internal static bool Press(UI.EButtonID id)
    {
        Frames(() => false, 100); // the screen settles first
        return TestData.Press(id);
    }

    /// <summary>Goes Home as a first start does (Start, OK on the pop-up: the download, Start) and waits for the town.</summary>
    internal static HomeScene GoHome()
    {
        AssetBundles.AssetBundleManager.CleanCache();
        TestData.StartProgram();
        Assert.True(Frames(() => UiSceneManager.IsInstanced && UiSceneManager.Instance.TopSceneView is UiScene.TitleMenuMainView));
        Assert.True(Press(UI.EButtonID.Title_Start));
        Assert.True(Frames(() => UiSceneManager.Instance.TopSceneView is UiScene.SystemWebApiErrorView));
        Assert.True(Press(UI.EButtonID.Common_Window_Yes));
        Assert.True(Frames(() => SceneManager.GetActiveScene().name == AppScene.Download));
        Assert.True(Frames(() => UiSceneManager.Instance.TopSceneView is UiScene.TitleMenuMainView && SceneManager.GetActiveScene().name == AppScene.Title));
        Assert.True(Press(UI.EButtonID.Title_Start));
        HomeScene home = null;
        Assert.True(Frames(() => UiSceneManager.Instance.TopSceneView is UiScene.HomeMenuMainView && (home = Engine.SceneBase as HomeScene) != null
            && home.TownEditor != null && home.TownEditor.GetTownBase() != null && home.TownEditor.GetBuildingCount() > 0));
        // Home past the tutorial opens the information (a web view) first: its close button.
        Assert.True(Frames(() => UiSceneManager.Instance.TopSceneView is UiScene.InformationView) && Press(UI.EButtonID.Common_Window_Close));
        Assert.True(Frames(() => UiSceneManager.Instance.TopSceneView is UiScene.HomeMenuMainView));
        return home;
    }

    /// <summary>Runs a client API on the web API manager until it ends, answered OK.</summary>
    internal static void Run(WebApi.WebApiBase api)
    {
        WebApi.WebApiManager.Start(api);
        Assert.True(Frames(() => api.IsFinished));
        Assert.Equal(WebApiErrorCode.OK, api.Error);
    }

    [Fact]
    public void ABuildingMovedInTownEditIsSavedAndIsThereAfterTheNextLogin()
    {
        HomeScene home = GoHome();
        TownEditor editor = home.TownEditor;
        TownBase town = editor.GetTownBase();
        DeckViewModel deck = MachikoroClient.ViewModel.GetTownDeck();
        Assert.Equal(deck.Cards.Count, editor.GetBuildingCount());

        // The editor's placement rule: a building stays where it is, or beside another, but not on it.
        Assert.True(editor.CanPutOnBuildingCurrentPos(0));
        Assert.False(editor.CanPutOnBuilding(0, town.GetBuildingPos(1)));
        Assert.True(editor.CanPutOnBuilding(0, town.GetBuildingPos(1) + new Vector3(2.5f, 0, 0)));

        // The town edit: a tap on the first building picks it, its cursor's bottom arrow moves it a row down.
        Assert.True(Press(UI.EButtonID.Machi_Town));
        Assert.True(Frames(() => UiSceneManager.Instance.TopSceneView is UiScene.UiSceneHomeEdit));
        ulong moved = editor.GetBuildingInfo(0).UniqueId;
        int row = deck.Cards.First(c => c.id == moved).y;
        Input.Tap(Engine.MainCamera.Camera.WorldToScreenPoint(town.GetBuildingPos(0)));
        Assert.True(Frames(() => editor.IsBuildingSelected()));
        Assert.True(Press(UI.EButtonID.CreateTown_CursorBottom));
        Assert.True(Press(UI.EButtonID.Common_Back));
        Assert.True(Frames(() => UiSceneManager.Instance.TopSceneView is UiScene.HomeMenuMainView));

        // The next login brings the town deck from the server with the building a row down.
        var login = new WebApi.LoginApiTask(true);
        WebApi.WebApiManager.StartTask(login);
        Assert.True(Frames(() => login.IsFinished));
        Assert.Equal(row + 1, MachikoroClient.ViewModel.GetTownDeck().Cards.First(c => c.id == moved).y);
    }

    [Fact]
    public void ABuildingMovedOntoAnotherStaysPickedAndBackStaysInTheEditTillItIsMovedOff()
    {
        HomeScene home = GoHome();
        TownEditor editor = home.TownEditor;
        TownBase town = editor.GetTownBase();
        Assert.True(Press(UI.EButtonID.Machi_Town));
        Assert.True(Frames(() => UiSceneManager.Instance.TopSceneView is UiScene.UiSceneHomeEdit));
        // The first building, picked and moved right onto the second: back stays in the edit, the building picked.
        Input.Tap(Engine.MainCamera.Camera.WorldToScreenPoint(town.GetBuildingPos(0)));
        Assert.True(Frames(() => editor.IsBuildingSelected()));
        Assert.True(Press(UI.EButtonID.CreateTown_CursorRight));
        Assert.True(Press(UI.EButtonID.Common_Back));
        Frames(() => false, 200);
        Assert.True(UiSceneManager.Instance.TopSceneView is UiScene.UiSceneHomeEdit && editor.IsBuildingSelected() && editor.IsBuildingOverlap());

        // A touch on the ground moves it there, off the other (it is not let go where it stood); back saves the town.
        Input.Tap(Engine.MainCamera.Camera.WorldToScreenPoint(town.GetBuildingPos(1) + new Vector3(0, 0, -7.5f)));
        Assert.True(Frames(() => !editor.IsBuildingOverlap(), 200));
        Assert.True(Press(UI.EButtonID.Common_Back));
        Assert.True(Frames(() => UiSceneManager.Instance.TopSceneView is UiScene.HomeMenuMainView));
        var tiles = MachikoroClient.ViewModel.GetTownDeck().Cards.Select(c => (c.x, c.y)).ToList();
        Assert.Equal(tiles.Count, tiles.Distinct().Count());
    }

    [Fact]
    public void ASecondBackgroundBoughtIsChosenInTownEditAndStandsAtTheNextStart()
    {
        HomeScene home = GoHome();
        MachikoroViewModel vm = MachikoroClient.ViewModel;
        // Gold bought twice pays for the town shop's seaside, which the server keeps beside the default fields.
        Run(new WebApi.ShopList(ShopType.Gold));
        Run(new WebApi.ShopBuy(vm.GetShopProducts(ShopType.Gold).Single().ProductId));
        Run(new WebApi.ShopBuy(vm.GetShopProducts(ShopType.Gold).Single().ProductId));
        Run(new WebApi.ShopList(ShopType.TownBase));
        Run(new WebApi.ShopBuy(vm.GetShopProducts(ShopType.TownBase).Single().ProductId));
        Assert.Equal(new[] { 1, 2 }, vm.AvailableTownBgList);

        // The town edit's background list: its last row picks the seaside; back saves it with the town.
        Assert.True(Press(UI.EButtonID.Machi_Town));
        Assert.True(Frames(() => UiSceneManager.Instance.TopSceneView is UiScene.UiSceneHomeEdit));
        Assert.True(Press(UI.EButtonID.CreateTown_SelectBG));
        Assert.True(Press(UI.EButtonID.Select_TownBG));
        Assert.Equal(2, home.TownEditor.MapType);
        Assert.True(Press(UI.EButtonID.Common_Back));
        Assert.True(Frames(() => UiSceneManager.Instance.TopSceneView is UiScene.HomeMenuMainView));
        TestData.EndProgram();
        Assert.Equal(2, GoHome().TownEditor.MapType);
    }

    [Fact]
    public void AnotherPlayersTownOpensFromTheirProfile()
    {
        // Another player, made as a second device makes one: its starter cards stand in its town.
        var http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() })
            { BaseAddress = new System.Uri(System.Environment.GetEnvironmentVariable("GAMESERVER_URL") + "api/") };
        JsonNode Post(string path, string json) => JsonNode.Parse(http.PostAsync(path, new StringContent(json)).Result.Content.ReadAsStringAsync().Result)["body"];
        Post("token", Post("player/new", "{\"d_id\":\"" + System.Guid.NewGuid() + "\",\"platform\":\"android\"}").ToJsonString());
        ulong other = (ulong)Post("player", "{}")["player"]["id"];
        HomeScene home = GoHome();

        // That player's profile, opened as a list of players opens it; its sub menu's town button visits the town.
        Run(new WebApi.PlayerPlayerId(other));
        UiSceneView.GetViewModel<UiScene.PlayerProfileViewModel>((int)UiSceneId.PlayerProfile).Setup(MachikoroClient.ViewModel.PlayerProfile, UiScene.ProfileType.HomeProfile, true, true, null);
        UiSceneManager.Instance.CreateScene((int)UiSceneId.PlayerProfile, UiSceneManager.Instance.TopSceneId, false);
        Assert.True(Frames(() => UiSceneManager.Instance.TopSceneView is UiScene.PlayerProfileView));
        Frames(() => false, 100);
        Object.FindObjectsOfType<UI.ButtonBase>().Last(b => b.name == "GotoTown").onReleased.Invoke();
        // The visited town stands the other player's buildings, not the visitor's.
        Assert.True(Frames(() => UiSceneManager.Instance.TopSceneView is UiScene.InOtherTownMenuView && home.TownEditor.GetTownBase().IsOthersTown));
        List<int> kinds = MachikoroClient.ViewModel.GetFriendDeck().Cards.Select(c => c.card_id).ToList();
        Assert.Equal(kinds, Enumerable.Range(0, home.TownEditor.GetBuildingCount()).Select(i => home.TownEditor.GetBuildingInfo(i).Id));
        Assert.Equal(new ulong[] { 0, 0 }, Enumerable.Range(0, home.TownEditor.GetBuildingCount()).Select(i => home.TownEditor.GetBuildingInfo(i).UniqueId));
    }

    static DeckViewModel TownDeck(params CardModel[] cards)
    {
        var deck = new DeckViewModel { MapType = 1, Cards = new List<CardModel>(cards), Tiles = new MapTile[12][] };
        for (int y = 0; y < deck.Tiles.Length; y++)
        {
            deck.Tiles[y] = new MapTile[15];
            for (int x = 0; x < 15; x++) deck.Tiles[y][x] = new MapTile();
        }
        return deck;
    }

    [Fact]
    public void EditedTownIsSavedBackToItsDeckAndLoadsAgain()
    {
        var deck = TownDeck(new CardModel { id = 11, card_id = 103, x = 0, y = 0 }, new CardModel { id = 12, card_id = 101, x = 4, y = 4 });
        deck.Tiles[3][5].RoadType = (int)ERoadType.Type_Road;
        var town = new TownData();
        town.SetToDeck(deck, false);
        Assert.Equal(ERoadType.Type_Road, town.GetTileData(5, 3).RoadType);

        // What the editor hands back: the moved bakery and a building the deck does not hold.
        town.BuildingList = new List<CardModel> { new CardModel { id = 11, x = 6, y = 1 }, new CardModel { id = 99, x = 9, y = 9 } };
        town.SetTileData(7, 2, new STileData(ERoadType.Type_Rail, EConnectType.N1S1E0W0, ERotation.Deg90));
        town.MapType = 2;
        town.SaveToDeck();

        Assert.Equal(2, deck.MapType);
        Assert.Equal(2, deck.Cards.Count);
        Assert.Equal(6, deck.Cards[0].x);
        Assert.Equal(1, deck.Cards[0].y);
        Assert.Equal(4, deck.Cards[1].x);
        var again = new TownData();
        again.SetToDeck(deck, false);
        Assert.Equal(ERoadType.Type_Rail, again.GetTileData(7, 2).RoadType);
        Assert.Equal(EConnectType.N1S1E0W0, again.GetTileData(7, 2).ConnectType);
        Assert.Equal(ERotation.Deg0, again.GetTileData(7, 2).Rotation);
    }

    [Fact]
    public void ATownTurnedIntoTheTeamTownSavesNothingIntoTheDeckItHeld()
    {
        var deck = TownDeck(new CardModel { id = 11, card_id = 103, x = 0, y = 0 });
        // The same town data, loaded from the deck, then laid out as the team town: saving writes none of its layout back.
        var town = new TownData();
        town.SetToDeck(deck, false);
        town.SetTeamData(new List<TeamCardViewModel>());
        town.SaveToDeck();
        Assert.Equal(1, deck.MapType);
        Assert.All(deck.Tiles.SelectMany(row => row), tile => Assert.Equal(0, tile.RoadType));
    }

    [Fact]
    public void TownGoldHashChangesWithEachValueTheServerChecks()
    {
        string hash = MachikoroClient.GetTownGoldHash(5UL, 120, 3, "ticket-a");
        Assert.Equal(hash, MachikoroClient.GetTownGoldHash(5UL, 120, 3, "ticket-a"));
        Assert.NotEqual(hash, MachikoroClient.GetTownGoldHash(6UL, 120, 3, "ticket-a"));
        Assert.NotEqual(hash, MachikoroClient.GetTownGoldHash(5UL, 121, 3, "ticket-a"));
        Assert.NotEqual(hash, MachikoroClient.GetTownGoldHash(5UL, 120, 4, "ticket-a"));
        Assert.NotEqual(hash, MachikoroClient.GetTownGoldHash(5UL, 120, 3, "ticket-b"));
    }

    [Fact]
    public void ADoubleTapInTownEditSwitchesTheCameraBetweenTheViewAndTheEdit()
    {
        HomeScene home = GoHome();
        CreateTownCameraController camera = home.TownCamera;
        Assert.True(Press(UI.EButtonID.Machi_Town));
        Assert.True(Frames(() => UiSceneManager.Instance.TopSceneView is UiScene.UiSceneHomeEdit));
        Frames(() => false, 20);
        // Home's town is seen in the view; two taps on the ground within a quarter second switch to the edit, two more back.
        Assert.Equal(CreateTownCameraController.EViewTypw.Preview, camera.ViewType);
        Vector2 ground = Engine.MainCamera.Camera.WorldToScreenPoint(home.TownEditor.GetTownBase().GridCenterPos(7, 9));
        foreach (var next in new[] { CreateTownCameraController.EViewTypw.Edit, CreateTownCameraController.EViewTypw.Preview })
        {
            Input.Tap(ground);
            Frames(() => false, 3);
            Input.Tap(ground);
            Assert.True(Frames(() => camera.ViewType == next, 30));
            Frames(() => false, 30);
        }
    }
}
