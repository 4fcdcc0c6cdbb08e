// The online part's engine content that is not shipped: the global menu's chat (its open button and its window,
// with the channel group tabs, the channel list and the conversation list with their rows, the message field
// and the send button), and its stamp window's list.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class EngineContent
{
    static partial void LayOnlineContent()
    {
        SceneAssets common = Resources.Load<GameObject>("CommonSceneAssets").GetComponent<SceneAssets>();
        GameObject global = common.UiPrefabs.Select(d => d.Prefab).First(p => p.name == "GlobalMenuUi");
        var menu = global.GetComponents<UI.GlobalMenuUi>().FirstOrDefault() ?? global.AddComponent<UI.GlobalMenuUi>();
        if (menu.ChatPrefab.GetComponentsInChildren<UI.ButtonBase>(true).Any(b => b.ButtonID == UI.EButtonID.New_Chat_Send)) return;
        // The chat and its stamp window are prefabs of their own, not children of the menu's prefab.
        menu.ChatPrefab.transform.SetParent(null, false);
        menu.ChatStampPrefab.transform.SetParent(null, false);
        menu.ChatPrefab = ChatPrefab();
        // The stamp window's list: a row a stamp.
        var stampRoot = menu.ChatStampPrefab.GetComponents<UI.ChatStampRoot>().FirstOrDefault() ?? menu.ChatStampPrefab.AddComponent<UI.ChatStampRoot>();
        var stamps = (UI.BasicListBase)ChatField(ChatField(stampRoot, "window"), "stampList");
        if (stamps.ObjectPrefab != null && stamps.ObjectPrefab.GetComponentsInChildren<UI.ChatStampListButtonRoot>(true).Length > 0) return;
        GameObject stampRow = GameObject.CreatePlaceholder("ChatStampListButton");
        stampRow.AddComponent<UI.ChatStampListButtonRoot>();
        ChatRowList(stamps, stampRow);
    }

    /// <summary>The chat: the open button, and the window whose root (hidden until it opens) holds the tabs, the lists,
    /// the channel name, the message field and the buttons.</summary>
    static GameObject ChatPrefab()
    {
        GameObject prefab = GameObject.CreatePlaceholder("ChatRoot");
        var chat = prefab.AddComponent<UI.ChatRoot>();
        Child(chat.OpenButtonRoot, "OpenButton").AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.New_Chat_Open;
        UI.ChatWindow window = chat.Window;
        var root = (GameObject)ChatField(window, "Root");
        foreach (string name in new[] { "ChannelList", "ChannelGroupButtonGroup", "ConversationList", "ChannelName", "MessageField", "SendButton", "StampButton", "CloseButton" })
            ((Component)ChatField(window, name)).transform.SetParent(root.transform, false);
        ((UI.ButtonBase)ChatField(window, "SendButton")).ButtonID = UI.EButtonID.New_Chat_Send;
        ((UI.ButtonBase)ChatField(window, "CloseButton")).ButtonID = UI.EButtonID.New_Chat_Close;
        // A tab and its badge a channel group, in the groups' order.
        var tabs = (Component)ChatField(window, "ChannelGroupButtonGroup");
        string[] groups = Enum.GetNames(typeof(UI.ChatRoot.ChannelGroupKind));
        ChatField(window, "GroupButtons", groups.Select((name, i) =>
        {
            var tab = Child(tabs.gameObject, name).AddComponent<UI.ChatChannelGroupButton>();
            tab.ButtonID = UI.EButtonID.New_Chat_Channel_Group;
            ChatField(tab, "Group", (UI.ChatRoot.ChannelGroupKind)i);
            return tab;
        }).ToArray());
        ChatField(window, "GroupBadges", groups.Select(name => Child(root, name + "Badge")).ToArray());
        // The channel list: a row a channel, a button on its item.
        GameObject channelRow = GameObject.CreatePlaceholder("ChatChannelItem");
        var item = channelRow.AddComponent<UI.ChatChannelItemRoot>().GetItem();
        item.gameObject.AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.New_Chat_Channel_Item;
        ChatRowList((UI.BasicListBase)ChatField(window, "ChannelList"), channelRow);
        // The conversation list: a row a line, holding a message row and a day's separator row, one shown at a time.
        GameObject conversationRow = GameObject.CreatePlaceholder("ChatConversationItem");
        Child(conversationRow, "Message").AddComponent<UI.ChatConversationItemMessage>();
        Child(conversationRow, "Separator").AddComponent<UI.ChatConversationItemSeparator>();
        ChatRowList((UI.BasicListBase)ChatField(window, "ConversationList"), conversationRow);
        root.SetActive(false);
        return prefab;
    }

    /// <summary>A vertical list of one column whose rows are copies of the row prefab.</summary>
    static void ChatRowList(UI.BasicListBase list, GameObject row)
    {
        list.ColumNum = 1;
        list.ObjectPrefab = row;
        if (list.ListContainer == null) list.ListContainer = Child(list.gameObject, "ListContainer");
    }

    /// <summary>A serialized field that the component keeps private; with a value, sets it.</summary>
    static object ChatField(object component, string name, object value = null)
    {
        FieldInfo f = component.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        if (value != null) f.SetValue(component, value);
        return f.GetValue(component);
    }
}
