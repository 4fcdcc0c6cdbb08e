// The engine content of Home's ranking tab and banner that is not shipped (prefab content): the tab's animator, its
// list's tabs (the players' and the teams'), the view tabs (this period's and the last one's), its reward button, a
// print of each row the list shows ("ranking LIST: name league point"), and the banner's button.
using System.Linq;
using UnityEngine;

public static partial class EngineContent
{
    static void LayRankingContent()
    {
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Home") return;
        UI.HomeMenuUi home = Resources.Load<GameObject>("HomeSceneAssets").GetComponent<SceneAssets>().UiPrefabs
            .First(d => d.Prefab.name == "HomeMenuUi").Prefab.GetComponent<UI.HomeMenuUi>();
        // The banner: a button on it (its press follows the banner's shortcut).
        UI.HomeMenuBannerRoot banner = home.FooterMenuPrefab.GetComponentInChildren<UI.HomeMenuRoot>(true).EventBannerControl.Banner;
        (banner.GetComponent<UI.ButtonBase>() ?? banner.gameObject.AddComponent<UI.ButtonBase>()).ButtonID = UI.EButtonID.Home_EventBanner;
        UI.HomeRankingMenu menu = home.RankingMenuRootPrefab.GetComponentInChildren<UI.HomeRankingMenu>(true);
        UI.RankingMenuRoot root = menu.RankingRoot;
        if (root.rankingTagList.TagList != null && root.rankingTagList.TagList.Length > 0) return;
        if (menu.TabMenuAnimator == null) menu.TabMenuAnimator = Child(menu.gameObject, "TabMenu").AddComponent<Animator>();
        // A list tab a slot: the players' (Ranking_Tag_Player) and the teams' (Ranking_Tag_Team), this period's or the last one's.
        root.rankingTagList.TagList = new[] { Machikoro.RankingInfoListType.Individual, Machikoro.RankingInfoListType.Team }.Select((type, i) =>
        {
            var tag = Child(root.rankingTagList.gameObject, i == 0 ? "Ranking_Tag_Player" : "Ranking_Tag_Team").AddComponent<UI.RankingTag>();
            tag.ButtonID = UI.EButtonID.Ranking_Tab;
            tag.myTag = type;
            return SelectTab(tag);
        }).ToArray();
        // The view tabs, in the order of RankingMenuRoot.EViewType.
        root.TagControl.TagList = new[] { UI.EButtonID.Ranking_ViewType_Ranking, UI.EButtonID.Ranking_ViewType_OldRanking }.Select(id =>
        {
            var tag = Child(root.TagControl.gameObject, id.ToString()).AddComponent<UI.ButtonBase>();
            tag.ButtonID = id;
            return SelectTab(tag);
        }).ToArray();
        if (root.RankingRewardButton == null) root.RankingRewardButton = Child(root.gameObject, "RankingReward").AddComponent<UI.ButtonBase>();
        root.RankingRewardButton.ButtonID = UI.EButtonID.Home_Reward;
        root.rankingList.gameObject.AddComponent<RankingRowLog>();
    }

    /// <summary>A tab of a group: it stays selected (an animator shows it) until another of its group is pressed.</summary>
    static T SelectTab<T>(T tab) where T : UI.ButtonBase
    {
        if (tab.GetComponentInParent<UI.SelectButtonGroup>() == null) tab.transform.parent.gameObject.AddComponent<UI.SelectButtonGroup>();
        tab.ButtonType = UI.EButtonType.Button_Type_Select_Keep;
        tab.gameObject.AddComponent<Animator>();
        return tab;
    }
}

/// <summary>Prints the rows the ranking list shows each time it is set up for another list: "ranking LIST: name league
/// points" a row (the list's rows are those of its view model).</summary>
class RankingRowLog : MonoBehaviour
{
    static readonly System.Reflection.FieldInfo ListType = typeof(UI.RankingInfoList).GetField("listType", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
    static string shown;

    void LateUpdate()
    {
        if (!UIManager.IsInstanced || UIManager.Instance.GetHomeMenuUi() == null || GetComponent<UI.RankingInfoList>() != UIManager.Instance.GetHomeMenuUi().RankingMenuRoot.rankingList) return;
        var type = (Machikoro.RankingInfoListType)ListType.GetValue(GetComponent<UI.RankingInfoList>());
        var vm = Machikoro.MachikoroClient.ViewModel;
        var rows = type == Machikoro.RankingInfoListType.Individual ? vm.RankingIndividual?.Rankers.Select(r => (r.Name, r.Ranking))
            : type == Machikoro.RankingInfoListType.IndividualLast ? vm.RankingIndividualLast?.Rankers.Select(r => (r.Name, r.Ranking))
            : type == Machikoro.RankingInfoListType.Team ? vm.RankingTeam?.Rankers.Select(r => (r.Name, r.Ranking))
            : vm.RankingTeamLast?.Rankers.Select(r => (r.Name, r.Ranking));
        if (rows == null) return;
        string text = string.Join("\n", rows.Select(r => "ranking " + type + ": " + r.Name + " " + r.Ranking.League + " " + r.Ranking.Point));
        if (text.Length == 0 || text == shown) return;
        shown = text;
        System.Console.WriteLine(text);
    }
}
