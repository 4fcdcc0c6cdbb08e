using System.Linq;
using Machikoro;
using WebApi;
using Xunit;

/// <summary>The shop's card box and the player's titles, through the web API on the server stand-in.</summary>
public class ShopTests : IClassFixture<LinkServerFixture>, System.IDisposable
{
    public void Dispose()
    {
        TestData.EndProgram();
    }

    [Fact]
    public void TheCardBoxExtensionIsPricedFromTheShopAndRaisesTheBox()
    {
        MachikoroViewModel vm = MenuTests.LogIn();
        var levelUp = new UiScene.CardBoxLevelUpMenuViewModel();
        // Before the shop's list is loaded there is no product: the box cannot be extended.
        levelUp.Setup();
        Assert.False(levelUp.CanExtendBox);
        Assert.Equal(WebApiErrorCode.OK, MenuTests.Call(new ShopList(ShopType.None)).Error);
        levelUp.Setup();
        Assert.True(levelUp.CanExtendBox);
        Assert.Equal((200, 210, 10), (levelUp.CurrentBoxSize, levelUp.NextBoxSize, levelUp.Price.Num));
        int diamonds = vm.PlayerInfo.Diamond;

        Assert.Equal(WebApiErrorCode.OK, MenuTests.Call(new ShopBoxBuy()).Error);
        levelUp.UpdateBoxData();
        Assert.Equal((210, 220), (levelUp.CurrentBoxSize, levelUp.NextBoxSize));
        Assert.Equal((210, diamonds - 10), (vm.MaxCardCount, vm.PlayerInfo.Diamond));
        Assert.False(vm.IsCardOverflow);
    }

    [Fact]
    public void ATitleReceivedIsListedForSelectionAndOnlyTitlesWonAreShown()
    {
        MachikoroViewModel vm = MenuTests.LogIn();
        var select = new UiScene.PlayerTitleSelectMenuViewModel();
        select.Setup(ESortSet.PlayerTitle_Default);
        Assert.Empty(select.TitleList);
        // The administration's presents include a title.
        Assert.Equal(WebApiErrorCode.OK, MenuTests.Call(new PresentList()).Error);
        Assert.Equal(WebApiErrorCode.OK, MenuTests.Call(new PresentOpen(vm.AdminPresentList.Select(p => p.Id).ToList())).Error);
        select.Setup(ESortSet.PlayerTitle_Default);
        Assert.Equal(("Novice Mayor", false), (select.TitleList.Single().TitleName, select.TitleList[0].IsSelect));

        Assert.Equal(WebApiErrorCode.OK, MenuTests.Call(new PlayerTitle(1)).Error);
        select.Setup(ESortSet.PlayerTitle_Default);
        Assert.Equal((1, true), (vm.PlayerInfo.PlayerTitleId, select.TitleList.Single().IsSelect));
        // A title the player has not won is refused; the one shown stays.
        Assert.NotEqual(WebApiErrorCode.OK, MenuTests.Call(new PlayerTitle(2)).Error);
        Assert.Equal(1, vm.PlayerInfo.PlayerTitleId);
    }
}
