using System.Linq;
using Machikoro;
using UnityEngine;
using Xunit;

public class TownModeTests : IClassFixture<LinkServerFixture>, System.IDisposable
{
    public void Dispose()
    {
        TestData.EndProgram();
    }

    [Fact]
    public void ARoadLaidAndABuildingRemovedInTownEditAreSavedWithTheTown()
    {
        HomeScene home = TownEditTests.GoHome();
        TownEditor editor = home.TownEditor;
        TownBase town = editor.GetTownBase();
        MachikoroViewModel vm = MachikoroClient.ViewModel;
        ulong deckId = vm.GetDeckId(vm.GetTownDeckIndex());
        string saved = LitJson.JsonMapper.ToJson(MachikoroViewModel.CreateDeckModel(vm.GetTownDeck()));
        Assert.True(TownEditTests.Press(UI.EButtonID.Machi_Town));
        Assert.True(TownEditTests.Frames(() => UiSceneManager.Instance.TopSceneView is UiScene.UiSceneHomeEdit));

        // A tap picks the first building, the edit menu's remove button takes it out of the town.
        ulong removed = editor.GetBuildingInfo(0).UniqueId;
        int count = editor.GetBuildingCount();
        Input.Tap(Engine.MainCamera.Camera.WorldToScreenPoint(town.GetBuildingPos(0)));
        Assert.True(TownEditTests.Frames(() => editor.IsBuildingSelected()));
        Assert.True(TownEditTests.Press(UI.EButtonID.CreateTown_Remove));
        Assert.Equal(count - 1, editor.GetBuildingCount());

        // The menu's road button starts the road mode; a finger held on an empty cell lays a road there.
        TownEditTests.Frames(() => false, 100);
        Object.FindObjectsOfType<UI.ButtonBase>().Last(b => b.name == "RoadButton").onReleased.Invoke();
        Assert.True(editor.IsRoadMode());
        Vector2 cell = Engine.MainCamera.Camera.WorldToScreenPoint(town.GridCenterPos(7, 9));
        Input.QueueTouch(1, 0, cell, TouchPhase.Began);
        for (int f = 2; f <= 30; f++) Input.QueueTouch(f, 0, cell, TouchPhase.Stationary);
        Input.QueueTouch(31, 0, cell, TouchPhase.Ended);
        Assert.True(TownEditTests.Frames(() => Roads(town.GetGridFileID) == 1));

        // Back saves the town; the next login brings the town deck without the card and with the road.
        Assert.True(TownEditTests.Press(UI.EButtonID.Common_Back));
        Assert.True(TownEditTests.Frames(() => UiSceneManager.Instance.TopSceneView is UiScene.HomeMenuMainView));
        var login = new WebApi.LoginApiTask(true);
        WebApi.WebApiManager.StartTask(login);
        Assert.True(TownEditTests.Frames(() => login.IsFinished));
        DeckViewModel deck = MachikoroClient.ViewModel.GetTownDeck();
        Assert.Equal(count - 1, deck.Cards.Count);
        Assert.DoesNotContain(deck.Cards, c => c.id == removed);
        Assert.Equal(1, Roads((x, y) => (ERoadType)deck.Tiles[y][x].RoadType));
        // The town as it was, for the tests that log in as this player after this one.
        TownEditTests.Run(new WebApi.DecksDeckIdPost(deckId, LitJson.JsonMapper.ToObject<Machikoro.Model.DeckModel>(saved)));
    }

    [Fact]
    public void ARouteIsFoundWhenSomeRoadIsCutOffFromTheOthers()
    {
        TownBase town = TownEditTests.GoHome().TownEditor.GetTownBase();
        // Two roads in opposite corners: the steps from the first never reach the second, and the count still ends.
        var roads = new RoadData();
        roads.AddRoadInfo(0, 0, ref town);
        roads.AddRoadInfo(11, 14, ref town);
        var points = new int[TownEditor.GridHeightNum, TownEditor.GridWidthNum];
        var route = System.Threading.Tasks.Task.Run(() => roads.GetRootPointListFromPos(roads.GetPos(0), ref points, TownEditor.GridHeightNum, TownEditor.GridWidthNum));
        Assert.True(route.Wait(5000));
        Assert.Equal(1, points[0, 1]);
        Assert.Equal(-1, points[11, 14]);
    }

    static int Roads(System.Func<int, int, ERoadType> tile)
    {
        return Enumerable.Range(0, TownEditor.GridWidthNum).Sum(x => Enumerable.Range(0, TownEditor.GridHeightNum).Count(y => tile(x, y) == ERoadType.Type_Road));
    }
}
