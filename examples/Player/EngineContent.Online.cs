// The online part's engine content that is not shipped: the global menu's chat (its open button and its window,
// with the channel group tabs, the channel list and the conversation list with their rows, the message field
// and the send button), and its stamp window (the stamp type tabs, the list, the send button and the animator), which
// the battle's chat button opens.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class EngineContent
{
    static partial void LayOnlineContent()
    {
        // The battle menu's UI prefab is the menus' content: laid first, the friend room's content over it.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == AppScene.BattleMenu) { LayMenuContent(); LayFriendMatchContent(); }
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == AppScene.Battle) LayOnlineBattleContent();
        LayRankingContent();
        // The system UI's emergency window (an announcement) and Home's global chat line print the text they show.
        UI.EmergencyWindowMenu emergency = UIManager.IsInstanced && UIManager.Instance.GetSystemUi() != null ? UIManager.Instance.GetSystemUi().EmergencyWindowRoot : null;
        if (emergency != null && emergency.GetComponent<ShownTextLog>() == null) emergency.gameObject.AddComponent<ShownTextLog>();
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Home")
        {
            UI.HomeMenuUi home = Resources.Load<GameObject>("HomeSceneAssets").GetComponent<SceneAssets>().UiPrefabs
                .First(d => d.Prefab.name == "HomeMenuUi").Prefab.GetComponent<UI.HomeMenuUi>();
            UI.HomeGlobalChat ticker = home.FooterMenuPrefab.GetComponentInChildren<UI.HomeMenuRoot>(true)?.GlobalChat;
            if (ticker != null && ticker.GetComponent<ShownTextLog>() == null) ticker.gameObject.AddComponent<ShownTextLog>();
        }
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
        LayStampWindow(stampRoot, stampRow);
    }

    /// <summary>The stamp window: its root (hidden until it opens) holds a tab a stamp type, the list (a row's button picks
    /// a stamp) and the send button; the tabs' and the rows' select groups report to the window's root, and its animator
    /// plays the show and hide animations, whose ends the window waits for.</summary>
    static void LayStampWindow(UI.ChatStampRoot stampRoot, GameObject stampRow)
    {
        var window = (UI.ChatStampWindow)ChatField(stampRoot, "window");
        var root = (GameObject)ChatField(window, "root");
        foreach (string name in new[] { "stampList", "stampTypeButtonGroup", "sendButton", "emptyStampObject" })
        {
            object part = ChatField(window, name);
            (part is GameObject g ? g.transform : ((Component)part).transform).SetParent(root.transform, false);
        }
        var tabs = (UI.SelectButtonGroup)ChatField(window, "stampTypeButtonGroup");
        tabs.gameObject.AddComponent<StampSelectListener>();
        ChatField(window, "stampTypeButtons", Enum.GetValues(typeof(Machikoro.ChatStampType)).Cast<Machikoro.ChatStampType>().Skip(1).Select(type =>
        {
            var tab = Child(tabs.gameObject, "Stamp_" + type).AddComponent<UI.ChatStampTypeButton>();
            tab.ButtonID = UI.EButtonID.Stamp_Type;
            ChatField(tab, "Type", type);
            return SelectTab(tab);
        }).ToArray());
        // A row's button is on the object of its stamp's script, which the selected button is asked for.
        UI.ChatStampListButton stampButton = stampRow.GetComponent<UI.ChatStampListButtonRoot>().GetButton();
        UnityEngine.Object.DestroyImmediate(((UI.ButtonBase)ChatField(stampButton, "button")).gameObject);
        var row = (UI.ButtonBase)ChatField(stampButton, "button", stampButton.gameObject.AddComponent<UI.ButtonBase>());
        row.ButtonID = UI.EButtonID.Stamp_Item;
        row.ButtonType = UI.EButtonType.Button_Type_Select_Keep;
        stampButton.gameObject.AddComponent<StampRowName>();
        GameObject list = ((Component)ChatField(window, "stampList")).gameObject;
        list.AddComponent<UI.SelectButtonGroup>();
        list.AddComponent<StampSelectListener>().Stamps = true;
        ((UI.ButtonBase)ChatField(window, "sendButton")).ButtonID = UI.EButtonID.Stamp_Send;
        // The animation events reach the window's own object, which holds the animator.
        ChatField(window, "animator", window.gameObject.AddComponent<Animator>());
        window.gameObject.AddComponent<StampWindowAnimatorController>();
        root.SetActive(false);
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
            return SelectTab(tab);
        }).ToArray());
        ChatField(window, "GroupBadges", groups.Select(name => Child(root, name + "Badge")).ToArray());
        // The channel list: a row a channel, a button on its item.
        GameObject channelRow = GameObject.CreatePlaceholder("ChatChannelItem");
        var item = channelRow.AddComponent<UI.ChatChannelItemRoot>().GetItem();
        item.gameObject.AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.New_Chat_Channel_Item;
        item.gameObject.AddComponent<ChatChannelName>();
        ChatRowList((UI.BasicListBase)ChatField(window, "ChannelList"), channelRow);
        // The conversation list: a row a line, holding a message row and a day's separator row, one shown at a time.
        GameObject conversationRow = GameObject.CreatePlaceholder("ChatConversationItem");
        Child(conversationRow, "Message").AddComponent<UI.ChatConversationItemMessage>();
        Child(conversationRow, "Separator").AddComponent<UI.ChatConversationItemSeparator>();
        ChatRowList((UI.BasicListBase)ChatField(window, "ConversationList"), conversationRow);
        root.SetActive(false);
        return prefab;
    }

    /// <summary>A list of one column (one row, a side list) whose rows are copies of the row prefab.</summary>
    static void ChatRowList(UI.BasicListBase list, GameObject row)
    {
        list.ColumNum = list.RowNum = 1;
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

    /// <summary>The battle menu's screens on the way to a friend room, from the top's buttons to the room.</summary>
    static void LayFriendMatchContent()
    {
        GameObject prefab = Resources.Load<GameObject>("BattleMenuSceneAssets").GetComponents<SceneAssets>()
            .SelectMany(a => a.UiPrefabs).Select(d => d.Prefab).FirstOrDefault(p => p.name == "BattleMenuUi");
        if (prefab == null) return;
        var menu = prefab.GetComponents<UI.BattleMenuUi>().FirstOrDefault() ?? prefab.AddComponent<UI.BattleMenuUi>();
        var bg = menu.BGPrefab.GetComponents<UI.BattleMenuBG>().FirstOrDefault() ?? menu.BGPrefab.AddComponent<UI.BattleMenuBG>();
        if (bg.BGList[0] != null) return;
        bg.BGList = bg.ColorOverList = new[] { BlankSprite(), BlankSprite() };
        // The passcode input: a key a digit, the search (join) and create (invite) buttons.
        GameObject input = menu.RoomPasscodeInputPrefab;
        var passcode = input.GetComponents<UI.BattleMenuRoomPasscodeInput>().FirstOrDefault() ?? input.AddComponent<UI.BattleMenuRoomPasscodeInput>();
        for (UI.EButtonID id = UI.EButtonID.BattleMenuKeyNum0; id <= UI.EButtonID.BattleMenuKeyNum9; id++)
            Child(input, id.ToString()).AddComponent<UI.ButtonBase>().ButtonID = id;
        passcode.SearchRoomButton.ButtonID = UI.EButtonID.BattleMenuJoinRoom;
        passcode.CreateRoomButton.ButtonID = UI.EButtonID.BattleMenuRoomInvite;
        // The friend battle's quest groups: a row a group, a button on the row.
        GameObject groups = menu.QuestGroupSelectPrefab;
        var groupSelect = groups.GetComponents<UI.BattleMenuQuestGroupSelect>().FirstOrDefault() ?? groups.AddComponent<UI.BattleMenuQuestGroupSelect>();
        GameObject groupRow = GameObject.CreatePlaceholder("TopQuestButton");
        groupRow.AddComponent<UI.BattleMenuTopQuestButton>();
        groupRow.AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.BattleMenuQuestModeSelectIcon;
        ChatRowList(groupSelect.FriendBattleList, groupRow);
        // The group's quests: a button on each of the three places (before, current, after).
        var quests = (menu.QuestPrefab.GetComponents<UI.BattleMenuQuest>().FirstOrDefault() ?? menu.QuestPrefab.AddComponent<UI.BattleMenuQuest>()).QuestList;
        quests.QuestRoot = Enumerable.Range(0, 3).Select(i => Child(quests.gameObject, "Quest" + i)).ToArray();
        for (int i = 0; i < 3; i++) quests.QuestRoot[i].AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.BattleMenuQuest0 + i;
        var questButton = quests.QuestPrefab.AddComponent<UI.BattleMenuQuestButton>();
        // The button's title background, a sprite and an outline colour a difficulty (deeper than placeholders are filled).
        var titleBG = questButton.TitleBG = Child(quests.QuestPrefab, "TitleBG").AddComponent<UI.BattleMenuQuestMapTitleBG>();
        titleBG.BGSpriteList = new[] { BlankSprite(), BlankSprite(), BlankSprite() };
        titleBG.OutlineColorList = new[] { Color.white, Color.white, Color.white };
        // The room's entries: a layout a room kind (alone, two on two, two, three, four players), an image a seat.
        var entries = (menu.QuestInfoPrefab.GetComponents<UI.BattleMenuQuestInfo>().FirstOrDefault() ?? menu.QuestInfoPrefab.AddComponent<UI.BattleMenuQuestInfo>()).opponentInfo;
        entries.EntryPlayerInfoList = Enum.GetNames(typeof(UI.BattleMenuQuestInfoEntryCharactorInfo.EntryPlayerListType)).Select(name =>
        {
            var layout = Child(entries.gameObject, name).AddComponent<UI.BattleMenuQuestEntryPlayerInfoBase>();
            layout.PlayerImageList = Enumerable.Range(0, UI.BattleMenuQuestInfo.MaxPlayers).Select(i => Child(layout.gameObject, "Player" + i).AddComponent<UnityEngine.UI.Image>()).ToArray();
            return layout;
        }).ToArray();
        // The matching room: a player's panel a seat.
        GameObject matching = menu.QuestMatchingRoomPrefab;
        (matching.GetComponents<UI.BattleMenuQuestMatching>().FirstOrDefault() ?? matching.AddComponent<UI.BattleMenuQuestMatching>()).playerList =
            Seats<UI.BattleMenuMatchingPlayerInfo>(matching);
        // The rooms found: a row a room, a button on the row's content.
        GameObject rooms = menu.ConvergeFriendPerfab;
        var roomMenu = rooms.GetComponents<UI.BattleMenuFriendBattleRoomMenu>().FirstOrDefault() ?? rooms.AddComponent<UI.BattleMenuFriendBattleRoomMenu>();
        GameObject roomRow = GameObject.CreatePlaceholder("FriendBattleRoomListButton");
        roomRow.AddComponent<UI.BattleMenuFriendBattleRoomListButtonRoot>().ButtonScript.gameObject.AddComponent<UI.ButtonBase>().ButtonID =
            UI.EButtonID.BattleMenuConvergeFriendIcon;
        ChatRowList(roomMenu.List, roomRow);
    }

    /// <summary>The online battle's content: the auto-play button among the players' panels of its window (the battle
    /// scene takes their buttons), and the turn order's boxes that the room's players pick.</summary>
    static void LayOnlineBattleContent()
    {
        // The battle prints its notice while it waits for a player who comes back.
        BattleScene scene = UnityEngine.Object.FindObjectOfType<BattleScene>();
        if (scene != null && scene.GetComponent<ResumeWaitingLog>() == null) scene.gameObject.AddComponent<ResumeWaitingLog>();
        GameObject[] prefabs = Resources.Load<GameObject>("BattleSceneAssets").GetComponent<SceneAssets>().UiPrefabs.Select(d => d.Prefab).ToArray();
        GameObject window = prefabs.First(p => p.name == "BattleEnemyWindow");
        if (window.GetComponentsInChildren<UI.ButtonBase>(true).All(b => b.ButtonID != UI.EButtonID.Battle_Start_Auto_Play))
            Child(window, "AutoPlayButton").AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Battle_Start_Auto_Play;
        // A place a box in each layout (two, three, four players); a box's sprite a design, its material a player colour.
        var order = prefabs.First(p => p.name == "BattleOrderPosition").GetComponentInChildren<UI.BattleOrderRoot>(true);
        if (order.TwoPlayerRoots != null && order.TwoPlayerRoots.Length > 0) return;
        Func<int, GameObject[]> places = n => Enumerable.Range(0, n).Select(i => Child(order.gameObject, "Place" + n + "_" + i)).ToArray();
        order.TwoPlayerRoots = places(2);
        order.ThreePlayerRoots = places(3);
        order.FourPlayerRoots = places(4);
        var box = order.OrderCardPrefab.GetComponentInChildren<UI.BattleOrderCard>(true);
        box.BoxTopSprites = box.BoxBottomSprites = Enumerable.Range(0, 4).Select(i => BlankSprite()).ToArray();
        box.BGMaterials = new Material[Enum.GetNames(typeof(Machikoro.Battle.EPlayerColor)).Length];
    }

    static Sprite BlankSprite()
    {
        return (Sprite)Activator.CreateInstance(typeof(Sprite), true);
    }
}

/// <summary>Names a chat channel row's button after its channel's type ("Channel_Team", "Channel_OneToOne" ...), so that
/// a press can name it.</summary>
class ChatChannelName : MonoBehaviour
{
    void LateUpdate()
    {
        UI.ChatChannelItem.DispData data = GetComponent<UI.ChatChannelItem>().GetDispData();
        if (data != null) name = "Channel_" + data.Channeltype;
    }
}

/// <summary>The stamp window's animator controller (content that is not shipped): a trigger (Show, Hide) plays its state,
/// whose clip's end sends the clip's animation event (OnShowingAnimEnd, OnHidingAnimEnd) to the animator's object.</summary>
class StampWindowAnimatorController : MonoBehaviour
{
    static readonly string[][] States = { new[] { "Show", "OnShowingAnimEnd" }, new[] { "Hide", "OnHidingAnimEnd" } };
    Animator animator;
    string playing;

    void Awake() { animator = GetComponent<Animator>(); }

    void Update()
    {
        foreach (string[] state in States)
        {
            if (!animator.GetBool(state[0])) continue;
            animator.SetBool(state[0], false);
            animator.Play("Base Layer." + state[0]);
            playing = state[1];
            return;
        }
        if (playing == null || animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f) return;
        string animationEvent = playing;
        playing = null;
        SendMessage(animationEvent);
    }
}

/// <summary>Names a stamp row's button after its stamp ("stamp_001" ...), so that a press can name it.</summary>
class StampRowName : MonoBehaviour
{
    void LateUpdate()
    {
        Machikoro.ChatStampData data = GetComponent<UI.ChatStampListButton>().GetStampData();
        if (data != null) name = data.Id2;
    }
}

/// <summary>The stamp window's serialized listeners: a select group's change goes to the window's root, the type tabs' to
/// its type change, the list's rows' (Stamps) to its stamp change.</summary>
class StampSelectListener : MonoBehaviour
{
    public bool Stamps;

    void Awake()
    {
        var root = GetComponentInParent<UI.ChatStampRoot>();
        GetComponent<UI.SelectButtonGroup>().onSelectChange.AddListener(Stamps ? root.SelectedStampChanged : root.SelectedTypeChanged);
    }
}

/// <summary>Prints the stamp that a battle seat's chat balloon shows ("battle chat: seat N label"; seat 0 is the player's
/// own), each time it is shown.</summary>
class StampBalloonLog : MonoBehaviour
{
    Machikoro.ChatStampData shown;

    void LateUpdate()
    {
        UI.ChatStampListButton stamp = GetComponentInChildren<UI.ChatStampListButton>(true);
        Machikoro.ChatStampData data = GetComponent<UI.BattleChatBalloon>().IsVisible && stamp != null ? stamp.GetStampData() : null;
        if (data != null && data != shown)
        {
            int seat = Array.IndexOf(GetComponentInParent<UI.BattleEnemyInfoRoot>().EnemyList, GetComponentInParent<UI.BattleEnemyInfo>());
            Console.WriteLine("battle chat: seat " + seat + " " + data.Label);
        }
        shown = data;
    }
}

/// <summary>Prints the text that the emergency window (an announcement, "announcement: ...") or Home's global chat line
/// ("home chat: ...") shows, each time it changes, as the Player prints chat lines.</summary>
class ShownTextLog : MonoBehaviour
{
    string announcement, chat;

    void LateUpdate()
    {
        Print("announcement: ", GetComponent<UI.EmergencyWindowMenu>()?.MessageText, ref announcement);
        Print("home chat: ", GetComponent<UI.HomeGlobalChat>()?.ChatText, ref chat);
    }

    static void Print(string prefix, UnityEngine.UI.Text text, ref string shown)
    {
        if (text == null || string.IsNullOrEmpty(text.text) || text.text == shown) return;
        shown = text.text;
        Console.WriteLine(prefix + shown);
    }
}

/// <summary>Prints the battle's notice while it waits for a player who left and comes back ("battle notice: TEXT", the
/// log bubble's text) and its closing ("battle notice closed").</summary>
class ResumeWaitingLog : MonoBehaviour
{
    bool shown;

    void LateUpdate()
    {
        bool waiting = GetComponent<BattleScene>().GetCurrentState() == BattleScene.State.OnPlayerResumeWaiting;
        if (waiting == shown) return;
        if (!waiting) { shown = false; Console.WriteLine("battle notice closed"); return; }
        KludgyBattlePlayerLog bubble = FindObjectsOfType<KludgyBattlePlayerLog>().FirstOrDefault(l => l.IsPlaying);
        if (bubble == null) return;
        shown = true;
        Console.WriteLine("battle notice: " + bubble.TargetLogText.text);
    }
}
