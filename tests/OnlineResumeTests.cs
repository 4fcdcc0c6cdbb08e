using System;
using System.Collections.Generic;
using Machikoro;
using Machikoro.Battle;
using Machikoro.Model;
using Xunit;

// An online battle whose master leaves mid-battle and comes back, as the program joins it: the friend's battle plays
// the absent seat, the master rejoins its seat, the friend's battle (the room's master now) has it resume at a turn's
// start and shows the waiting notice until it is back; it goes on from the room's model and commands, both battles end
// alike and the master's result is posted.
public class OnlineResumeTests : IClassFixture<LinkServerFixture>
{
    /// <summary>The resume waiting notices that the battles showed, in order.</summary>
    static readonly List<BattleMessageType> notices = new List<BattleMessageType>();

    /// <summary>Runs the devices' battles as their scenes do: each shows its messages and plays its own seat as auto-play does.</summary>
    static void Play(Func<bool> done, params (BattleContext battle, PhotonClient client)[] devices)
    {
        var sent = new Dictionary<BattleContext, string>();
        for (int i = 0; i < 20000 && !done(); i++) {
            UnityEngine.PlayerLoop.Frame();
            foreach (var (b, client) in devices) {
                client.Service();
                b.UpdateConnection();
                b.HandlePlayerStateCommand();
                b.HandleCommand();
                b.UpdateState();
                for (var m = b.GetMessage(); m.Type != BattleMessageType.None; m = b.GetMessage()) {
                    if (m.Type == BattleMessageType.StartPlayerResumeWaiting || m.Type == BattleMessageType.EndPlayerResumeWaiting) notices.Add(m.Type);
                }
                string step = b.State + "/" + b.Round + "/" + b.CurrentPlayerIndex + "/" + b.CommandHistory.Count;
                if (sent.TryGetValue(b, out string last) && last == step) continue;
                sent[b] = step;
                if (b.State == BattleState.DecideStartPlayer) b.CommandClientDecideStartPlayer();
                if (b.CurrentPlayerIndex != b.LocalPlayerIndex) continue;
                if (b.State == BattleState.RollDiceWaiting) b.CommandAutoRollDice(b.LocalPlayerIndex);
                if (b.State == BattleState.TurnCardWaiting) b.CommandAutoActivateTurnCard(b.LocalPlayerIndex);
                if (b.State == BattleState.DiscardWaiting) b.CommandAutoDiscardCard(b.LocalPlayerIndex);
            }
            System.Threading.Thread.Sleep(2);
        }
        Assert.True(done());
    }

    [Fact]
    public void TheMasterWhoLeftMidBattleComesBackAndBothBattlesEndAlikeWithItsResultPosted()
    {
        var (host, guest, settings) = OnlineTests.StartFriendBattle();
        // The friend's seat starts: its turn comes first once the master is back, its commands reaching the battle started again.
        settings.StartPlayerIndex = 1;
        ulong battleId = MachikoroClient.ViewModel.CurrentMultiBattle.id;
        var first = OnlineTests.NewBattle(settings, host);
        var friend = OnlineTests.NewBattle(settings, guest);
        first.CommandClientReady();
        friend.CommandClientReady();
        Play(() => first.Round >= 2, (friend, guest), (first, host));

        // The master's program stops (the room keeps its seat); the friend's battle plays the absent seat.
        host.Disconnect();
        int round = friend.Round;
        Play(() => friend.Round >= round + 2, (friend, guest));

        // Started again, it rejoins its seat and, once the room resumes the battle, goes on from the room's model and commands.
        WebApi.AppWebApi.UpdatePlayerModel(new PlayerStatus { id = settings.PlayerSettings[first.LocalPlayerIndex].PlayerId, safe_name = "host" });
        PhotonRoom.Instance.RejoinDisconnectedRoom(settings.AppId, settings.Region, settings.RoomName, settings);
        OnlineTests.Run(() => { UnityEngine.PlayerLoop.Frame(); return PhotonRoom.Instance.LastError == WebApiErrorCode.OK && host.RoomPlayerSettings != null; }, guest);
        // The friend's battle, the room's master now, has it resume at the next turn's start and shows the waiting notice.
        bool resumed = false;
        host.OnPlayerStateCommandAction += c => resumed |= c.Type == PlayerStateCommandType.StartResume;
        Play(() => { host.Service(); return resumed; }, (friend, guest));
        Assert.Equal(new[] { BattleMessageType.StartPlayerResumeWaiting }, notices);
        // The server recalls the settings as they were sent, cut of the cards.
        BattleSettings recalled = LitJson.JsonMapper.ToObject<BattleSettings>(LitJson.JsonMapper.ToJson(settings));
        MachikoroClient.CutUnnecessaryPlayerSetting(ref recalled);
        MachikoroClient.Instance.SetupBattleForResume(battleId, new BattleResume {
            Settings = recalled, Model = host.RoomBattleModel, Commands = BattleCommand.DecompressCommandArray(host.RoomBattleCommandHistry) });
        var back = OnlineTests.NewBattle(MachikoroClient.BattleParams.BattleSettings, host, MachikoroClient.BattleParams.BattleResume);
        back.AdjustRandomToRandCount();
        back.CommandPlayerStateReady(true, back.LocalPlayerIndex);
        // Its own ready comes back to it first (the two devices' battles share one queue of player state commands here).
        OnlineTests.Run(() => { UnityEngine.PlayerLoop.Frame(); back.HandlePlayerStateCommand(); return back.Players[back.LocalPlayerIndex].IsReady; }, host);
        Play(() => back.IsEnd && friend.IsEnd, (friend, guest), (back, host));
        Assert.Equal(new[] { BattleMessageType.StartPlayerResumeWaiting, BattleMessageType.EndPlayerResumeWaiting }, notices);
        Assert.Equal(friend.WinnerPlayerIndex, back.WinnerPlayerIndex);
        Assert.Equal(Array.ConvertAll(friend.Players, p => p.Coin), Array.ConvertAll(back.Players, p => p.Coin));

        Assert.Equal(WebApiErrorCode.OK, ChatTests.RunTask(new WebApi.BattleResultTask(battleId, back, back.LocalPlayerIndex, new int[0])).Error);
        guest.Disconnect();
        host.Disconnect();
        UnityEngine.PlayerLoop.Reset();
    }
}
