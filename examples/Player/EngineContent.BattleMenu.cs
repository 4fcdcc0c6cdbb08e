// The battle menu's engine content that is not shipped, beyond the friend room's (EngineContent.Online.cs): the
// quest groups' rows (ranking, friend) with their detail buttons, the quest buttons' texts, the map detail's quest,
// the matching choice's buttons, the friend sub-menu's buttons, the helper select's rows, the event and raid groups' rows, and the quest room's item buttons.
using System.Linq;
using UnityEngine;

public static partial class EngineContent
{
    static partial void LayBattleMenuContent()
    {
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != AppScene.BattleMenu) return;
        GameObject prefab = Resources.Load<GameObject>("BattleMenuSceneAssets").GetComponents<SceneAssets>()
            .SelectMany(a => a.UiPrefabs).Select(d => d.Prefab).FirstOrDefault(p => p.name == "BattleMenuUi");
        if (prefab == null) return;
        var menu = prefab.GetComponent<UI.BattleMenuUi>();
        var groups = menu.QuestGroupSelectPrefab.GetComponent<UI.BattleMenuQuestGroupSelect>();
        if (groups.RankingBattleList.ObjectPrefab != null && groups.RankingBattleList.ObjectPrefab.GetComponents<UI.BattleMenuTopQuestButton>().Length > 0) return;
        // The ranking battles' rows as the friend battles' (a button on the row), two a page (one, doubles), and the event and
        // raid groups' rows (the event button's list), named the same way; on each ranking row its detail button (the map detail).
        foreach (UI.BattleMenuTopQuestList list in new[] { groups.RankingBattleList, groups.QuestBattleList })
        {
            GameObject row = GameObject.CreatePlaceholder("TopQuestButton");
            row.AddComponent<UI.BattleMenuTopQuestButton>();
            row.AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.BattleMenuQuestModeSelectIcon;
            row.AddComponent<QuestGroupName>();
            ChatRowList(list, row);
            list.RowNum = 2;
        }
        // The event or raid quest's detail (the quest select for one): its quest button's title shows no art by difficulty;
        // a raid's two buttons make a room (Common_Window_Ok, the leader's) or join one (BattleMenuBattleStart).
        var soloDetail = menu.QuestSoloPrefab.GetComponent<UI.BattleMenuQuestSelectForSingle>().QuestPrefab.GetComponent<UI.BattleMenuQuestSelectForSingleDetaile>();
        MenuButton(soloDetail.RaidButtonRoot, UI.EButtonID.Common_Window_Ok);
        MenuButton(soloDetail.RaidButtonRoot, UI.EButtonID.BattleMenuBattleStart);
        var soloTitle = soloDetail.QuestDetaile.TitleBG;
        soloTitle.BGSpriteList = null;
        soloTitle.OutlineColorList = null;
        // The quest list's arrows: the previous and the next quest of the group.
        var soloList = menu.QuestSoloPrefab.GetComponent<UI.BattleMenuQuestSelectForSingle>().QuesetList;
        soloList.PrevButton.ButtonID = UI.EButtonID.BattleMenuPrevQuest;
        soloList.NextButton.ButtonID = UI.EButtonID.BattleMenuNextQuest;
        foreach (GameObject row in new[] { groups.RankingBattleList.ObjectPrefab, groups.FriendBattleList.ObjectPrefab })
            MenuButton(row, UI.EButtonID.BattleMenuQuestDetail);
        // A quest button's texts and marks (the friend quests' and the map detail's quest), deeper than placeholders are filled.
        LayMenuObjects(menu.QuestPrefab.GetComponent<UI.BattleMenuQuest>().QuestList.QuestPrefab.GetComponent<UI.BattleMenuQuestButton>(), 1);
        var detail = menu.MapDetailePrefab.GetComponent<UI.BattleMenuMapDetail>();
        LayMenuObjects(detail.QuestPrefab.GetComponent<UI.BattleMenuQuestButton>(), 1);
        MenuButton(detail.gameObject, UI.EButtonID.Common_Back);
        // The quest room's item buttons (BattleMenuSelectItemButton00 ..), one an item of the room's list.
        var info = menu.QuestInfoPrefab.GetComponents<UI.BattleMenuQuestInfo>().FirstOrDefault() ?? menu.QuestInfoPrefab.AddComponent<UI.BattleMenuQuestInfo>();
        MenuArray(info, "ItemList", Enumerable.Range(0, 5).Select(i => "Item" + i).ToArray());
        for (int i = 0; i < info.ItemList.Length; i++) info.ItemList[i].ButtonBase.ButtonID = UI.EButtonID.BattleMenuSelectItemButton00 + i;
    }
}

/// <summary>Names a ranking, event or raid battle's row after its quest group's label ("ranking_group_1", "raid_group_1" ...),
/// so that a press can name it: a ranking row holds its place in the ranking groups, an event or raid row its group id.</summary>
class QuestGroupName : MonoBehaviour
{
    void LateUpdate()
    {
        var ids = Machikoro.MachikoroClient.ViewModel.GetQuestGroupIdListInCategory(Machikoro.QuestCategory.Ranking);
        int index = GetComponent<UI.BattleMenuTopQuestButton>().QuestId;
        if (index >= (int)Machikoro.QuestGroup.Quest) name = ResourceManager.QuestDatabase.GetQuestGroup(index).Label;
        else if (ids != null && index >= 0 && index < ids.Count) name = ResourceManager.QuestDatabase.GetQuestGroup(ids[index]).Label;
    }
}
