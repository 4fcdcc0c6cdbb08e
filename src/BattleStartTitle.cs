using Machikoro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The title shown as a battle opens: the quest's group, title and first NPC, or the quest's
/// description.
/// </summary>
public class BattleStartTitle : EngineBehaviour
{
    public GameObject Root;
    public Text GroupText;
    public Text TitleText;
    public Text ContentText;
    public GameObject NpcRoot;

    private bool isShowing;
    public bool IsShowing { get { return isShowing; } }
    public int NpcImageId { get; private set; }

    public void SetInfo(QuestGroup group, string title, int npcImageId)
    {
        GroupText.text = group.ToString();
        TitleText.text = title;
        ContentText.text = string.Empty;
        // -1 means the quest has no NPC to show.
        NpcImageId = npcImageId;
        NpcRoot.SetActive(npcImageId >= 0);
    }

    public void SetInfo(string content)
    {
        GroupText.text = string.Empty;
        TitleText.text = string.Empty;
        ContentText.text = content;
        NpcImageId = -1;
        NpcRoot.SetActive(false);
    }

    public void ShowMenu()
    {
        gameObject.SetActive(true);
        Root.SetActive(true);
        isShowing = true;
    }

    public void HideMenu()
    {
        Root.SetActive(false);
        isShowing = false;
    }
}
