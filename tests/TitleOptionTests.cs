using Machikoro;
using UnityEngine;
using Xunit;

// The title's forced update and the option screen's settings as the program joins them.
public class TitleOptionTests : IClassFixture<LinkServerFixture>, System.IDisposable
{
    private readonly LinkServerFixture server;

    public TitleOptionTests(LinkServerFixture server)
    {
        this.server = server;
    }

    public void Dispose()
    {
        TestData.EndProgram();
    }

    /// <summary>The title, its menu shown, as the Player's Title_Start@300.</summary>
    private static void StartAtTitle()
    {
        TestData.StartProgram();
        Assert.True(TestData.Frames(() => UiSceneManager.IsInstanced && UiSceneManager.Instance.TopSceneId == (int)UiSceneId.TitleMenuMain));
        for (int i = 0; i < 300; i++) PlayerLoop.Frame();
    }

    // A client below the server's lowest app version is told at Start that its app is out of date; the error's
    // OK opens the store page.
    [Fact]
    public void AnAppBelowTheServersLowestVersionIsSentToTheStore()
    {
        server.SetCatalog("MinAppVersion", "9.0.0");
        string opened = null;
        Application.LogCallback onLog = (message, stack, type) => { if (message.StartsWith("[OpenURL] ")) opened = message; };
        Application.logMessageReceived += onLog;
        try {
            StartAtTitle();
            Assert.True(TestData.Press(UI.EButtonID.Title_Start));
            Assert.True(TestData.Frames(() => UiSceneManager.Instance.TopSceneView is UiScene.SystemWebApiErrorView));
            Assert.True(MachikoroClient.ViewModel.IsAppVersionExpired);
            for (int i = 0; i < 10; i++) PlayerLoop.Frame(); // the pop-up opens
            Assert.True(TestData.Press(UI.EButtonID.Common_Window_Yes));
            Assert.True(TestData.Frames(() => opened != null));
            Assert.Equal("[OpenURL] " + ResourceManager.UrlTextTable.GetText("STORE_URL"), opened);
        } finally {
            Application.logMessageReceived -= onLog;
            server.SetCatalog("MinAppVersion", "1.0.0");
        }
    }
}
