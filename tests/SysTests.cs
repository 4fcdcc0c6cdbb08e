using System.IO;
using Machikoro;
using UnityEngine;
using Xunit;

// The title under maintenance as the program joins it: while the server stand-in's data folder holds maintenance.txt,
// the title's Start is answered with the maintenance status; the web API error screen hands on to the maintenance
// screen with the server's message, and its information button opens the information.
public class SysTests : IClassFixture<LinkServerFixture>, System.IDisposable
{
    private readonly string maintenance;

    public SysTests(LinkServerFixture server)
    {
        maintenance = Path.Combine(server.DataDir, "maintenance.txt");
    }

    public void Dispose()
    {
        File.Delete(maintenance);
        TestData.EndProgram();
    }

    [Fact]
    public void TheTitleUnderMaintenanceShowsTheServersMessageAndOpensTheInformation()
    {
        File.WriteAllText(maintenance, "Back at 15:00.");
        TestData.StartProgram();
        Assert.True(TestData.Frames(() => UiSceneManager.IsInstanced && UiSceneManager.Instance.TopSceneId == (int)UiSceneId.TitleMenuMain));
        for (int i = 0; i < 300; i++) PlayerLoop.Frame(); // the title's logo and menu, as the Player's Title_Start@300
        Assert.True(TestData.Press(UI.EButtonID.Title_Start));
        Assert.True(TestData.Frames(() => UiSceneManager.Instance.TopSceneView is UiScene.UnderMaintenanceView && TestData.Button(UI.EButtonID.UnderMaintenance_Info) != null));
        Assert.True(MachikoroClient.ViewModel.IsServerMaintenance);
        Assert.Equal("Back at 15:00.", MachikoroClient.ViewModel.MaintenanceMessage);

        for (int i = 0; i < 10; i++) PlayerLoop.Frame(); // the pop-up opens
        Assert.True(TestData.Press(UI.EButtonID.UnderMaintenance_Info));
        Assert.True(TestData.Frames(() => UiSceneManager.Instance.TopSceneView is UiScene.InformationView));
    }
}
