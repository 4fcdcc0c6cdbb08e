using UnityEngine;
using Xunit;

public class MenuTests
{
    static T Make<T>() where T : Component
    {
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }

    [Fact]
    public void ChatButtonAppearsAfterItsWaitAndItsPressOpensTheChat()
    {
        var chat = Make<UI.ChatRoot>();
        chat.OpenButtonRoot = new GameObject("open");

        chat.ShowChat(0.1f);
        PlayerLoop.Frame();
        Assert.False(chat.OpenButtonRoot.activeSelf);
        Assert.True(PlayerLoop.RunUntil(() => chat.OpenButtonRoot.activeSelf, 10));

        // With no window to open, the press is taken and a back press finds nothing to close.
        var open = Make<UI.ButtonBase>();
        open.ButtonID = UI.EButtonID.Chat_Open;
        Assert.True(chat.ButtonClicked(open));
        Assert.False(chat.HideChatWindow());
    }

    [Fact]
    public void TutorialGivesBackOnlyAChatThatWasShowing()
    {
        var chat = Make<UI.ChatRoot>();
        chat.OpenButtonRoot = new GameObject("open");

        chat.ShowChat(0f);
        chat.HideForTutorial();
        Assert.False(chat.OpenButtonRoot.activeSelf);
        chat.ShowPostTutorial();
        Assert.True(chat.OpenButtonRoot.activeSelf);

        chat.HideChat();
        chat.HideForTutorial();
        chat.ShowPostTutorial();
        Assert.False(chat.OpenButtonRoot.activeSelf);
    }

    [Fact]
    public void TitleReachesItsLabelsWhenShownAndHidingDropsTheSubTitle()
    {
        var title = Make<UI.TitleMenuRoot>();
        title.TitleText = Make<UnityEngine.UI.Text>();
        title.SubTitleText = Make<UnityEngine.UI.Text>();

        title.SetTitle("Shop");
        title.SetSubTitle("Gold");
        Assert.Equal("", title.TitleText.text);
        title.ShowMenu(false);
        Assert.Equal("Shop", title.TitleText.text);
        Assert.Equal("Gold", title.SubTitleText.text);
        Assert.False(title.IsClosed());

        title.HideMenu(true);
        Assert.True(title.IsClosed());
        title.SetTitle("Mission");
        title.ShowMenu(true);
        Assert.Equal("Mission", title.TitleText.text);
        Assert.False(title.SubTitleText.gameObject.activeSelf);
    }

    [Fact]
    public void TeamStyleFilterKeepsOneStyleOrAll()
    {
        Assert.Equal(Machikoro.TeamStyle.none, UiScene.TeamListViewModel.GetFilterStyle(ESortSet.TeamStyle_All));
        Assert.Equal(Machikoro.TeamStyle.easy, UiScene.TeamListViewModel.GetFilterStyle(ESortSet.TeamStyle_NotSerious));
        Assert.Equal(Machikoro.TeamStyle.super_hard, UiScene.TeamListViewModel.GetFilterStyle(ESortSet.TeamStyle_UltraSerious));
        // A sort of another group filters nothing out.
        Assert.Equal(Machikoro.TeamStyle.none, UiScene.TeamListViewModel.GetFilterStyle(ESortSet.TeamMember_Level));
    }
}
