using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class WebApiTests : IClassFixture<LinkServerFixture>, System.IDisposable
{
    private readonly LinkServerFixture server;

    public WebApiTests(LinkServerFixture server)
    {
        this.server = server;
    }

    [Fact]
    public void BattleCommandRoundTripsThroughJsonWithoutItsIgnoredProperties()
    {
        var command = new Machikoro.Battle.BattleCommand((Machikoro.Battle.BattleCommandType)3, -1, 2, 7, 1);
        command.option0 = 12;
        string json = JsonMapper.ToJson(command);
        Assert.DoesNotContain("\"Type\"", json);
        Assert.DoesNotContain("\"Broadcasts\"", json);
        var back = JsonMapper.ToObject<Machikoro.Battle.BattleCommand>(json);
        Assert.Equal(command.type, back.type);
        Assert.Equal(-1, back.ClientIndex);
        Assert.Equal(2, back.PlayerIndex);
        Assert.Equal(7, back.Round);
        Assert.Equal(12, back.option0);
        Assert.True(back.IsInternal);
    }

    [Fact]
    public void SafeGettersTellWholeFromFractionalNumbers()
    {
        var data = JsonMapper.ToObject("{\"whole\":3,\"real\":1.5,\"text\":\"4\"}");
        Assert.True(data["whole"].IsNatural);
        Assert.True(data["real"].IsReal);
        Assert.Equal(3, JsonUtils.GetSafeInt(data, "whole", -1));
        Assert.Equal(-1, JsonUtils.GetSafeInt(data, "real", -1));
        Assert.Equal(-1, JsonUtils.GetSafeInt(data, "text", -1));
        Assert.Equal(1.5f, JsonUtils.GetSafeFloat(data, "real", 0f));
        Assert.Equal(0f, JsonUtils.GetSafeFloat(data, "whole", 0f));
        Assert.Equal(0, JsonUtils.GetSafeJsonArrayCount(data));
    }

    [Fact]
    public void NonAsciiIsEscapedUnlessNoStringHex()
    {
        var obj = new System.Collections.Generic.Dictionary<string, string> { { "name", "まち" } };
        Assert.Equal("{\"name\":\"\\u307E\\u3061\"}", JsonMapper.ToJson(obj));
        Assert.Contains("\"name\": \"まち\"", JsonMapper.ToJsonPretty(obj));
    }

    [Fact]
    public void RouteStatusFromTheServerBecomesRouteError()
    {
        var route = new WebApi.Login();
        route.OnReceived(WebApiErrorCode.OK, "{\"status\":\"ROUTE_ERROR\"}", null, "1");
        Assert.Equal(WebApiErrorCode.RouteError, route.Error);
    }

    [Fact]
    public void NewTermsOnTheServerOpenTheTermsScreenWhoseAgreementLogsIn()
    {
        StartUntilLoggedIn(); // a player under the terms in force

        // The terms are raised: the server's catalog names a new contract hash, read when it starts.
        string catalogPath = Path.Combine(server.DataDir, "catalog.json");
        JsonNode catalog = JsonNode.Parse(File.ReadAllText(catalogPath));
        catalog["ContractHash"] = "terms-2";
        File.WriteAllText(catalogPath, catalog.ToJsonString());
        server.Restart();

        // The login answers SYSTEM_0007: its error screen passes it on (no pop-up) and the title opens the terms
        // screen; agreeing logs in again with the new terms.
        List<string> shown = StartUntilLoggedIn();
        Assert.Equal(WebApiErrorCode.SYSTEM_0007, loginErrorAtTerms);
        Assert.Equal(new[] { "TitleMenuMainView", "SystemWebApiErrorView", "TitleMenuMainView", "TermsOfServiceView", "TitleMenuMainView" }, shown);
        Assert.True(TitleLogin().AgreesTos);
    }

    private WebApiErrorCode loginErrorAtTerms;

    private static WebApi.LoginApiTask TitleLogin()
    {
        return UiSceneView.GetViewModel<UiScene.TitleMenuMainViewModel>((int)UiSceneId.TitleMenuMain).LoginWebApiTask;
    }

    /// <summary>Starts the program and, as a player does, taps Start on the title, OK on an error pop-up (the first
    /// login's download) and Agree on the terms screen, until the title's login succeeds; returns the menu screens
    /// shown (less the connecting screen).</summary>
    private List<string> StartUntilLoggedIn()
    {
        TestData.StartProgram();
        var shown = new List<string>();
        UiSceneView top = null;
        for (int frame = 0, since = 0; frame < 20000 && !(top is UiScene.TitleMenuMainView && TitleLogin() != null && TitleLogin().IsSucceeded); frame++) {
            PlayerLoop.Frame();
            UiSceneView now = UiSceneManager.IsInstanced ? UiSceneManager.Instance.TopSceneView : null;
            if (now != top && now != null && !(now is UiScene.SystemConnectingView) && now.GetType().Name != shown.LastOrDefault()) {
                shown.Add(now.GetType().Name);
                if (now is UiScene.TermsOfServiceView) loginErrorAtTerms = TitleLogin().Error;
            }
            if (now != top) { top = now; since = frame; }
            if (frame - since == 100)
                TestData.Press(top is UiScene.SystemWebApiErrorView ? UI.EButtonID.Common_Window_Yes : top is UiScene.TermsOfServiceView ? UI.EButtonID.TermsOfService_Agree : UI.EButtonID.Title_Start);
        }
        Assert.True(TitleLogin().IsSucceeded);
        return shown;
    }

    // The program ends with the test; the next test starts with no bundles saved.
    public void Dispose()
    {
        PlayerLoop.Reset();
        AssetBundles.AssetBundleManager.ResetAssetBundles(true);
    }

    [Fact]
    public void UrlOfAnApiFollowsItsIdName()
    {
        Assert.Equal("decks/others/{0}/decks/{1}", WebApi.AppWebApi.PathOf(WebApi.ApiId.DecksOthersPlayerIdDecksDeckId));
        Assert.Equal("{RESOLVER_SERVER}api/version/check{0}", WebApi.AppWebApi.UrlFormatOf(WebApi.ApiId.VersionCheck));
        // A path with values is formatted twice: once by the API, once by WebApiManager.
        string once = string.Format(WebApi.AppWebApi.UrlFormatOf(WebApi.ApiId.PlayerPlayerId), 5);
        Assert.Equal("{ASSETS_HOME}api/player/5{0}", once);
        Assert.Equal(string.Empty, WebApi.AppWebApi.UrlFormatOf(WebApi.ApiId.CoLinkPurchaseInit));
        Assert.False(WebApi.AppWebApi.IsPostOf(WebApi.ApiId.Token));
        Assert.True(WebApi.AppWebApi.IsPostOf(WebApi.ApiId.Login));
    }
}
