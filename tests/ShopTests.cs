using System.Collections.Generic;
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
        int size = vm.MaxCardCount, diamonds = vm.PlayerInfo.Diamond;
        Assert.Equal((size, size + 10, 10), (levelUp.CurrentBoxSize, levelUp.NextBoxSize, levelUp.Price.Num));

        Assert.Equal(WebApiErrorCode.OK, MenuTests.Call(new ShopBoxBuy()).Error);
        levelUp.UpdateBoxData();
        Assert.Equal((size + 10, size + 20), (levelUp.CurrentBoxSize, levelUp.NextBoxSize));
        Assert.Equal((size + 10, diamonds - 10), (vm.MaxCardCount, vm.PlayerInfo.Diamond));
        Assert.False(vm.IsCardOverflow);
    }

    [Fact]
    public void AGachaLineupOfSeveralGachasTitlesEachAndListsTheCardsOfThoseOnSale()
    {
        MachikoroViewModel vm = MenuTests.LogIn();
        Assert.Equal(WebApiErrorCode.OK, MenuTests.Call(new GachaList()).Error);
        // A parking gacha's lineup holds its next rates' gachas too (20021, 20011), which the shop may not sell.
        var lineup = new UiScene.ShopMenuGachaListViewModel();
        lineup.Setup("Lineup", new List<int> { 20021, 20011, 20001 });
        var titles = lineup.LinenupList.Where(row => row.ViewType == UI.GachaMenuLinenupList.IconViewType.Title).Select(row => row.Title).ToList();
        Assert.Equal(3, titles.Count);
        Assert.Equal(vm.GetGachaProduct(20001).Title + ": lineup", titles[2]);
    }

    [Fact]
    public void ATitleReceivedIsListedForSelectionAndOnlyTitlesWonAreShown()
    {
        MachikoroViewModel vm = MenuTests.LogIn();
        // The administration's presents include a title: received (the other presents are left to MenuTests' player,
        // the same account; a title it received first is the player's already).
        Assert.Equal(WebApiErrorCode.OK, MenuTests.Call(new PresentList()).Error);
        var title = vm.AdminPresentList.Where(p => p.Item.Type == ItemType.Flag).Select(p => p.Id).ToList();
        Assert.Equal(WebApiErrorCode.OK, MenuTests.Call(new PresentOpen(title)).Error);
        var select = new UiScene.PlayerTitleSelectMenuViewModel();
        select.Setup(ESortSet.PlayerTitle_Default);
        Assert.Equal(("Novice Mayor", false), (select.TitleList.Single().TitleName, select.TitleList[0].IsSelect));

        Assert.Equal(WebApiErrorCode.OK, MenuTests.Call(new PlayerTitle(1)).Error);
        select.Setup(ESortSet.PlayerTitle_Default);
        Assert.Equal((1, true), (vm.PlayerInfo.PlayerTitleId, select.TitleList.Single().IsSelect));
        // A title the player has not won is refused; the one shown stays.
        Assert.NotEqual(WebApiErrorCode.OK, MenuTests.Call(new PlayerTitle(2)).Error);
        Assert.Equal(1, vm.PlayerInfo.PlayerTitleId);
    }

    [Fact]
    public void AGachaPaidWithCardsKeepsBackOnlyTheFavoritesOfThatCard()
    {
        TownEditTests.GoHome();
        MachikoroViewModel vm = MachikoroClient.ViewModel;
        // The player's starter cards are one 101 and one 103; the 103 is made a favorite.
        CardViewModel other = Enumerable.Range(0, vm.CardCount).Select(vm.GetCardByIndex).First(c => c.Id != 101);
        TownEditTests.Run(new CardsCardIdProtectOn(other.UniqueId));
        Assert.True(TownEditTests.Press(UI.EButtonID.Machi_Gacha));
        Assert.True(TownEditTests.Frames(() => UiSceneManager.Instance.TopSceneView is UiScene.ShopMenuGachaView && TestData.Button(UI.EButtonID.Shop_Gacha_Button) != null));
        // The server stand-in prices its gachas in gold: this one is priced a card 101 a draw, as a card-priced gacha is.
        PriceInfo price = vm.GetGachaProduct(20001).Price;
        (price.Type, price.Id, price.Num) = (ItemType.Card, 101, 1);
        Assert.True(TownEditTests.Press(UI.EButtonID.Shop_Gacha_Button));
        Assert.True(TownEditTests.Frames(() => UIManager.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Normal) || UIManager.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Error)));
        // The draw is asked for (the shop's question), not refused as unaffordable (an error window).
        Assert.False(UIManager.Instance.IsShowingPopUpWindow(UI.PopUpWindowType.Error));
        Assert.StartsWith("Use 1 " + ResourceManager.CardDatabase.GetCardData(101).FullName, UIManager.Instance.GetPopUpWindowInstance().TextField.text);
    }
}
