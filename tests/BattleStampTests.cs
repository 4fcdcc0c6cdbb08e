using System.Linq;
using UnityEngine;
using Xunit;

// Stamps in battle: the battle's chat button opens the stamp window, a stamp picked and sent goes out once the window
// has closed and shows in the sender's seat's chat balloon.
public class BattleStampTests : IClassFixture<LinkServerFixture>, System.IDisposable
{
    public void Dispose()
    {
        TestData.EndProgram();
    }

    [Fact]
    public void AStampSentShowsInTheSendersChatBalloon()
    {
        BattleScene scene = BattleTurnTests.StartQuestBattle(0);
        UI.ChatStampRoot window = UIManager.Instance.GetGlobalMenuUi().ChatStamp;
        Assert.True(TestData.Frames(() => BattleTurnTests.Tap(TestData.Button(UI.EButtonID.Chat_Open)) && window.IsShowing));
        Assert.True(TestData.Frames(() => BattleTurnTests.Tap(TestData.Button(UI.EButtonID.Stamp_Item))));
        Machikoro.ChatStampData stamp = TestData.Button(UI.EButtonID.Stamp_Item).GetComponent<UI.ChatStampListButton>().GetStampData();
        // The send closes the window once its show animation has ended.
        PlayerLoop.RunUntil(() => false, 40);
        Assert.True(TestData.Press(UI.EButtonID.Stamp_Send));
        UI.BattleEnemyInfo seat = null;
        Assert.True(TestData.Frames(() => (seat = scene.enemyInfo.EnemyList.FirstOrDefault(e => e.IsChatVisbile)) != null));
        Assert.Same(stamp, seat.ChatBallon.GetComponentInChildren<UI.ChatStampListButton>(true).GetStampData());
        Assert.False(window.IsShowing);
        MenuTests.Call(new WebApi.BattleComFailResult(Machikoro.MachikoroClient.BattleParams.BattleId));
    }
}
