using System.IO;
using System.Linq;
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

    /// <summary>Taps the active game button of that name (a list row, a quality switch), as the Player's --press does.</summary>
    private static bool PressNamed(string name)
    {
        for (int i = 0; i < 100; i++) PlayerLoop.Frame(); // the screen settles first
        UI.ButtonBase button = Object.FindObjectsOfType<UI.ButtonBase>().LastOrDefault(b => b.name == name && b.interactable);
        if (button != null) button.onReleased.Invoke();
        return button != null;
    }

    // The option screen's switches and volume bar are saved as the screen closes, and the next start applies them.
    [Fact]
    public void OptionsSavedOnLeavingTheScreenAreAppliedAtTheNextStart()
    {
        try {
            TownEditTests.GoHome();
            Assert.True(TestData.Press(UI.EButtonID.HomeTab_Menu));
            Assert.True(PressNamed("Option"));
            Assert.True(TestData.Frames(() => UiSceneManager.Instance.TopSceneView is UiScene.EtcMenuOptionView));
            for (int i = 0; i < 100; i++) PlayerLoop.Frame();
            UI.OptionListButtonRoot bgm = Object.FindObjectsOfType<UI.OptionListButtonRoot>().Single(row => row.GetDataIndex() == EOptionItem.BGM);
            bgm.GetComponentInChildren<UnityEngine.UI.Slider>().value = 0.25f;
            Assert.True(TestData.Press(UI.EButtonID.Option_Off)); // the push notices off
            Assert.True(PressNamed("Quality1"));
            for (int i = 0; i < 100; i++) PlayerLoop.Frame();
            Assert.True(TestData.Press(UI.EButtonID.Common_Back));
            Assert.True(TestData.Frames(() => UiSceneManager.Instance.TopSceneView is UiScene.HomeMenuMainView));

            TestData.StartProgram(); // a second start, its bundles kept
            Assert.True(TestData.Frames(() => UiSceneManager.IsInstanced && UiSceneManager.Instance.TopSceneId == (int)UiSceneId.TitleMenuMain));
            Assert.Equal(0.25f, AudioManager.MusicVolume);
            Assert.False(MachikoroClient.GameOption.IsNotificationEnabled);
            Assert.Equal(1, MachikoroClient.GameOption.QualityId);
        } finally {
            File.Delete(Path.Combine(Application.persistentDataPath, "option.json"));
        }
    }
}
