using System;
using System.Collections;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading;
using Machikoro;
using UnityEngine;
using WebApi;
using Xunit;

public class ChatTests : IClassFixture<LinkServerFixture>, IDisposable
{
    public void Dispose() { PlayerLoop.Reset(); }

    private static readonly string Server = Resources.Load<TextAsset>("hostap").text.Trim() + "api/";

    /// <summary>The login's web API steps without the asset bundle check.</summary>
    internal class LoginSteps : AppWebApiTask
    {
        public override IEnumerator TaskCoroutine()
        {
            var vm = MachikoroClient.ViewModel;
            return RunSteps(new Func<WebApiBase>[] {
                () => new VersionCheck(),
                () => new PlayerNew(MachikoroClient.GenerateUdid()),
                () => { var p = (PlayerNew)PrevWebApi; vm.OnNewGame(p.response.d_id, p.response.s_id); return new Token(); },
                () => new Login(vm.VersionModel.contract_hash),
            });
        }
    }

    internal static T RunTask<T>(T task) where T : WebApiTask
    {
        WebApiManager.StartTask(task);
        Assert.True(TestData.Frames(() => task.IsFinished));
        return task;
    }


    /// <summary>Another player on another device: made, logged in, given its chat token by the web API.</summary>
    private static (ulong id, string chatToken) OtherPlayer()
    {
        using (var http = new HttpClient()) {
            Func<HttpResponseMessage, JsonNode> body = r => JsonNode.Parse(r.Content.ReadAsStringAsync().Result)["body"];
            var made = body(http.PostAsync(Server + "player/new", new StringContent("{\"d_id\":\"" + Guid.NewGuid() + "\",\"platform\":\"test\"}")).Result);
            var session = http.GetAsync(Server + "token?d_id=" + made["d_id"] + "&s_id=" + made["s_id"]).Result;
            http.DefaultRequestHeaders.Add("Cookie", session.Headers.GetValues("Set-Cookie").First().Split(';')[0]);
            ulong id = (ulong)body(http.GetAsync(Server + "player").Result)["player"]["id"];
            return (id, (string)body(http.GetAsync(Server + "firebase/token").Result)["token"]);
        }
    }

    /// <summary>Started (the Engine object with its managers) and logged in; the update after the login starts the chat.</summary>
    private static void StartAndLogIn()
    {
        PlayerLoop.Reset();
        EngineContent.Lay();
        PlayerLoop.Frame();
        var resources = ResourceManager.Instance;
        resources.StartCoroutine(resources.CoSetupMasterData());
        resources.StartCoroutine(resources.CoSetupCommonAssets());
        Assert.True(PlayerLoop.RunUntil(() => ResourceManager.IsMasterDataReady && ResourceManager.IsCommonAssetReady, 1000));
        Assert.Equal(WebApiErrorCode.OK, RunTask(new LoginSteps()).Error);
        MachikoroClient.ViewModel.OnLogin();
        Assert.Equal(WebApiErrorCode.OK, RunTask(new VariousInfoUpdateApiTask(true)).Error);
    }

    [Fact]
    public void AMessageSentByAnotherPlayerShowsInTheOpenChatWindow()
    {
        // Started (the Engine object with its managers) and logged in; the update after the login starts the chat
        // on the global channel.
        StartAndLogIn();
        Assert.True(ChatManager.Instance.IsAuthed);
        Assert.Equal(ChatChannelType.Global, ChatManager.Instance.CurrentChannel.ChannelType);

        var chat = UIManager.Instance.GetGlobalMenuUi().Chat;
        chat.ShowChatWindow(UI.ChatRoot.ChannelGroupKind.Global);
        Func<System.Collections.Generic.List<string>> texts = () => chat.Window.GetComponentsInChildren<UnityEngine.UI.Text>(false).Select(t => t.text).ToList();
        string body = "hello town " + Guid.NewGuid().ToString("N").Substring(0, 6);
        Assert.DoesNotContain(body, texts());

        // The other player's client sends to the same global channel.
        var other = OtherPlayer();
        var sender = new ChatClient();
        sender.Init(MachikoroClient.ViewModel.HostFirebase, other.chatToken);
        Assert.True(sender.IsAuthed);
        var me = MachikoroClient.ViewModel.ServerModel.player;
        AppWebApi.UpdatePlayerModel(new Machikoro.Model.PlayerStatus { id = other.id, name = "neighbour" });
        sender.Send(ChatChannelType.Global, ChatManager.Instance.CurrentChannel.Id, body, 0);
        AppWebApi.UpdatePlayerModel(me);

        // The message shows as the window's last line, with its sender.
        Assert.True(TestData.Frames(() => texts().Contains(body)));
        Assert.Contains("neighbour", texts());
    }

    /// <summary>A one-to-one message to a player of a nine-digit id (as a server of many players gives) tells that
    /// player of it: the room's name holds both ids whole.</summary>
    [Fact]
    public void AOneToOneMessageTellsAReceiverOfANineDigitId()
    {
        StartAndLogIn();

        // The receiver's client listens for the players who talk to it.
        const ulong receiverId = 123456789;
        ChatClient.Notification told = null;
        var receiver = new ChatClient();
        receiver.Init(MachikoroClient.ViewModel.HostFirebase, OtherPlayer().chatToken);
        var me = MachikoroClient.ViewModel.ServerModel.player;
        AppWebApi.UpdatePlayerModel(new Machikoro.Model.PlayerStatus { id = receiverId });
        receiver.SetNotificationReceiver(n => told = n);
        AppWebApi.UpdatePlayerModel(me);

        ChatManager.Instance.BeginOneToOneChat(receiverId, "neighbour", 0);
        ChatManager.Instance.SendChatMessage("hello");
        Assert.True(TestData.Frames(() => told != null));
        Assert.Equal(me.id, told.playerId);
    }
}
