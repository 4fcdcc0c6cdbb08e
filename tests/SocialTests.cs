/*
 * Checks muting two other players and releasing them with one remove-all call, as seen through the
 * view model's mute list and per-player check.
 */
using Machikoro;
using Xunit;

public class SocialTests : IClassFixture<LinkServerFixture>, System.IDisposable
{
    public void Dispose()
    {
        // xUnit disposes the class instance after every test, so the program is ended after each
        // one.
        TestData.EndProgram();
    }

    [Fact]
    public void TwoPlayersMutedAreReleasedAllAtOnce()
    {
        MachikoroViewModel vm = MenuTests.LogIn();
        // Fresh GUID names keep the two players distinct from each other and from earlier runs.
        MenuTests.SecondPlayer("muted-" + System.Guid.NewGuid(), out ulong first);
        MenuTests.SecondPlayer("muted-" + System.Guid.NewGuid(), out ulong second);
        // Each mute answers the whole list, which the profile's mute state reads.
        Assert.True(MenuTests.Call(new WebApi.MutesPlayerIdAdd(first)).IsSucceeded);
        Assert.True(MenuTests.Call(new WebApi.MutesPlayerIdAdd(second)).IsSucceeded);
        Assert.True(vm.IsMutedPlayer(first) && vm.IsMutedPlayer(second));
        Assert.True(MenuTests.Call(new WebApi.Mutes()).IsSucceeded);
        // The full list fetched afterwards holds exactly the two mutes.
        Assert.Equal(2, vm.MuteList.Count);
        Assert.True(MenuTests.Call(new WebApi.MutesRemoveAll()).IsSucceeded);
        Assert.Empty(vm.MuteList);
        Assert.False(vm.IsMutedPlayer(first));
    }
}
