using Xunit;

public class WebApiTests
{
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
    public void TermsStatusFromTheServerBecomesSystem0007()
    {
        var login = new WebApi.Login();
        string reply = "{\"status\":\"SYSTEM_0007\",\"ticket\":null,\"time\":\"2020-01-01T00:00:00+00:00\",\"body\":null}";
        Assert.False(login.OnReceived(WebApiErrorCode.OK, reply, null, "1"));
        Assert.Equal(WebApiErrorCode.SYSTEM_0007, login.Error);

        var route = new WebApi.Login();
        route.OnReceived(WebApiErrorCode.OK, "{\"status\":\"ROUTE_ERROR\"}", null, "1");
        Assert.Equal(WebApiErrorCode.RouteError, route.Error);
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
