// The engine content of the first scene that is not shipped (scenes and prefabs are engine data): the
// Engine object with its manager prefabs (transitions, audio, input, UI, analytics), the tagged cameras, the transition canvas, an event
// system, the analytics' session object, and the transitions' animator controller.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

public static partial class EngineContent
{
    /// <summary>The UI prefabs that each scene's assets prefab ("&lt;scene&gt;SceneAssets") lists by name, as
    /// the scenes' code asks for them; "Common" is the prefab shared by all scenes. The menu prefabs are
    /// named after the UIManager's fields (TitleMenuUiPrefab: "TitleMenuUi").</summary>
    static readonly Dictionary<string, string[]> SceneUiPrefabs = new Dictionary<string, string[]>
    {
        { "Common", new[] { "GlobalMenuUi", "CommonMenuUi", "PopUpInputWindowSingle", "PopUpInputWindowMulti",
            "BuildingDetailWindow", "BattleCardCanvas", "BattleCard", "TownUICanvas" } },
        { "SplashScreen", new[] { "SplashScreenCanvas" } },
        { "Title", new[] { "VersionCanvas", "TitleMenuUi" } },
        { "Home", new[] { "HomeMenuUi", "TownCoinIcon", "TownPlayerName" } },
    };

    /// <summary>The scene's engine content: the Engine object, the main and UI cameras, the transition
    /// canvas and an event system beside it.</summary>
    public static void Lay()
    {
        LaySceneObjects();
        LaySceneAssets("Common");
        LaySceneAssets(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        if (UnityEngine.Object.FindObjectOfType<Engine>() == null)
        {
            var engine = new GameObject("Engine").AddComponent<Engine>();
            GameObject ui = ManagerPrefab<UIManager>();
            var uiManager = ui.GetComponent<UIManager>();
            uiManager.SystemUiPrefab = SystemUiPrefab();
            foreach (FieldInfo f in typeof(UIManager).GetFields().Where(f => f.FieldType == typeof(string) && f.Name.EndsWith("Prefab")))
                f.SetValue(uiManager, f.Name.Substring(0, f.Name.Length - "Prefab".Length));
            engine.ManagerPrefabs = new[] { TransitionManagerPrefab(), ManagerPrefab<AudioManager>(), ManagerPrefab<InputManager>(), ui, ManagerPrefab<AnalysisManager>() };
            UnityEngine.Object.DontDestroyOnLoad(engine.gameObject);
        }
        if (GameObject.FindGameObjectWithTag(Tag.MainCamera) == null)
        {
            var main = new GameObject("MainCamera", typeof(Camera)) { tag = Tag.MainCamera };
            main.AddComponent<MainCamera>();
            // The environment under the camera: the town clock that the town's sky and buildings follow, and its light.
            var town = new GameObject("TownTimeManager");
            town.transform.SetParent(main.transform, false);
            var environment = main.AddComponent<EnvironmentController>();
            environment.TownTimeManager = town.AddComponent<TownTimeManager>();
            environment.TownLight = town.AddComponent<Mk.View.TownLight>();
            UnityEngine.Object.DontDestroyOnLoad(main);
        }
        if (GameObject.FindGameObjectWithTag(Tag.UiCamera) == null)
        {
            var ui = new GameObject("UiCamera", typeof(Camera)) { tag = Tag.UiCamera };
            UnityEngine.Object.DontDestroyOnLoad(ui);
        }
        if (GameObject.FindGameObjectWithTag(Tag.TransitionCanvas) == null)
        {
            var canvas = new GameObject("TransitionCanvas", typeof(Canvas)) { tag = Tag.TransitionCanvas };
            UnityEngine.Object.DontDestroyOnLoad(canvas);
            var eventSystem = new GameObject("EventSystem", typeof(EventSystem));
            UnityEngine.Object.DontDestroyOnLoad(eventSystem);
            new GameObject("FOXAnalytics", typeof(FOXAnalytics)); // the analytics' session, kept over the scenes
        }
        LayBattleContent();
        LayTownContent();
        LayOnlineContent();
        LaySdkContent();
        LayTutorialContent();
        LayMenuContent();
        LayBattleMenuContent();
        LayHomeContent();
    }

    // The content of each part's screens, laid in that part's file (EngineContent.<part>.cs).
    static partial void LayMenuContent();
    static partial void LayTownContent();
    static partial void LayOnlineContent();
    static partial void LaySdkContent();
    static partial void LayTutorialContent();
    static partial void LayBattleMenuContent();
    static partial void LayHomeContent();

    /// <summary>The objects of the scene that its scene component holds (the splash's setup camera ...), as
    /// blank placeholders under the scene root.</summary>
    static void LaySceneObjects()
    {
        SceneBase scene = UnityEngine.Object.FindObjectOfType<SceneBase>();
        if (scene == null) return;
        foreach (FieldInfo f in scene.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            Type t = f.FieldType;
            if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || t.IsAbstract || f.GetValue(scene) != null) continue;
            if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t)) continue;
            GameObject obj = UnityEngine.Object.Instantiate(GameObject.CreatePlaceholder(f.Name), scene.transform);
            obj.name = f.Name;
            f.SetValue(scene, t == typeof(GameObject) ? (object)obj : obj.GetComponent(t));
        }
    }

    /// <summary>The scene's assets prefab with its UI prefabs, blank placeholders of those names.</summary>
    static void LaySceneAssets(string scene)
    {
        if (!SceneUiPrefabs.TryGetValue(scene, out string[] names)) return;
        GameObject prefab = Resources.Load<GameObject>(scene + "SceneAssets");
        if (prefab.GetComponents<SceneAssets>().Length > 0) return;
        var assets = prefab.AddComponent<SceneAssets>();
        assets.UiPrefabs = names.Select(name => new PrefabData { Prefab = UiPrefab(name) }).ToArray();
        if (scene == "Home")
        {
            // The town editor, made when the home is set up, and the town camera that the scene holds.
            GameObject editor = GameObject.CreatePlaceholder("TownEditor");
            // The town, with one (disabled) effect a kind of weather.
            GameObject town = editor.AddComponent<TownEditor>().TownPrefab;
            // The ground that the editor's taps hit: the grid's cells of 2.5 around the origin.
            editor.AddComponent<BoxCollider>().size = new Vector3(TownEditor.GridWidthNum * 2.5f, 0.1f, TownEditor.GridHeightNum * 2.5f);
            town.GetComponent<TownBase>().enviromentEffectList = Enum.GetNames(typeof(TownBase.EEnvironment)).Skip(1)
                .Select(effect => new TownBase.SEnviromentEffect()).ToArray();
            GameObject camera = GameObject.CreatePlaceholder("TownCamera");
            camera.AddComponent<CreateTownCameraController>();
            // The locator that marks a building's place on the editor's grid.
            assets.ScenePrefabs = new[] { new PrefabData { Prefab = editor }, new PrefabData { Prefab = camera, InstantiatesAuto = true },
                new PrefabData { Prefab = GameObject.CreatePlaceholder("BLD_locator01") } };
        }
    }

    /// <summary>A UI prefab: a blank placeholder, with what the code reads from it laid where it has to be.</summary>
    static GameObject UiPrefab(string name)
    {
        GameObject prefab = GameObject.CreatePlaceholder(name);
        switch (name)
        {
        case "SplashScreenCanvas":
            // The splash canvas's animator plays the logo clip from its default state.
            prefab.AddComponent<Animator>();
            prefab.AddComponent<ClipChainAnimatorController>().Entry = "default";
            break;
        case "HomeMenuUi":
            // The town clock's sprites: noon, evening.
            var home = prefab.AddComponent<UI.HomeMenuUi>();
            home.TownClockPrefab.GetComponent<UI.TownClockMenu>().TimeSlotTexture = new Sprite[2];
            // The footer menu: a root a sub-menu kind, a badged button a bottom button.
            var footer = home.FooterMenuPrefab.GetComponent<UI.HomeMenuRoot>();
            footer.SubMenuRoot = Enum.GetNames(typeof(UI.HomeMenuRoot.SubMenuType)).Where(kind => kind != "None").Select(kind => Child(footer.gameObject, kind)).ToArray();
            footer.BottomButtonList = Enum.GetNames(typeof(UI.HomeMenuRoot.BottomButtonType)).Where(kind => kind != "None")
                .Select(kind => Child(footer.gameObject, kind).AddComponent<UI.HomeButtonBadge>()).ToArray();
            break;
        case "TitleMenuUi":
            // The title's start button.
            prefab.AddComponent<UI.TitleMenuUi>().StartButtonPrefab.GetComponent<PressStart>().Button.ButtonID = UI.EButtonID.Title_Start;
            // The terms of service screen's agree and decline buttons.
            Child(prefab.GetComponent<UI.TitleMenuUi>().TermsOfServicePrefab, "Agree").AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.TermsOfService_Agree;
            Child(prefab.GetComponent<UI.TitleMenuUi>().TermsOfServicePrefab, "DisAgree").AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.TermsOfService_DisAgree;
            break;
        }
        return prefab;
    }

    /// <summary>A manager prefab whose serialized objects (the audio mixer, the tap particle, the system UI
    /// ...) are blank placeholders.</summary>
    static GameObject ManagerPrefab<T>() where T : Component
    {
        GameObject prefab = GameObject.CreatePlaceholder(typeof(T).Name);
        prefab.AddComponent<T>();
        return prefab;
    }

    /// <summary>The system UI prefab (a prefab of its own), with its pop-up windows: their text list holds
    /// one text block a column.</summary>
    static GameObject SystemUiPrefab()
    {
        GameObject prefab = GameObject.CreatePlaceholder("SystemUi");
        var systemUi = prefab.AddComponent<UI.SystemUi>();
        // The connecting screen's animator: in, then loop; out, then none.
        systemUi.ConnectingUiPrefab = GameObject.CreatePlaceholder("ConnectingUi");
        systemUi.ConnectingUiPrefab.AddComponent<UI.ConnectingUi>().Animator.gameObject
            .AddComponent<ClipChainAnimatorController>().Next = new[] { "in", "loop", "loop", "loop", "out", "none", "none", "none" };
        systemUi.PopUpWindowPrefab = PopUpWindowPrefab("PopUpWindow");
        systemUi.ErrorPopUpWindowPrefab = PopUpWindowPrefab("ErrorPopUpWindow");
        return prefab;
    }

    static GameObject PopUpWindowPrefab(string name)
    {
        GameObject prefab = GameObject.CreatePlaceholder(name);
        var popUp = prefab.AddComponent<UI.PopUpRoot>();
        popUp.TextListRoot.ColumNum = 1;
        // One button group a layout (Button1 .. Button4, in that order) with as many buttons; a blank
        // sprite a button colour.
        popUp.ButtonGroupList = Enumerable.Range(1, 4).Select(count =>
        {
            var group = Child(popUp.WindowRoot, "ButtonGroup" + count).AddComponent<UI.PopuUpButtonGroup>();
            group.ButtonList = Enumerable.Range(0, count)
                .Select(i => Child(group.gameObject, "Button" + i).AddComponent<UI.PopuUpButton>()).ToArray();
            return group;
        }).ToArray();
        popUp.ButtonColors = new Sprite[Enum.GetNames(typeof(UI.EButtonColor)).Length];
        return prefab;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = GameObject.CreatePlaceholder(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    /// <summary>The transition manager prefab: one transition per TransitionManager.Type (none for None),
    /// each with its animator and the animator controller below.</summary>
    static GameObject TransitionManagerPrefab()
    {
        GameObject prefab = GameObject.CreatePlaceholder("TransitionManager");
        var manager = prefab.AddComponent<TransitionManager>();
        manager.TransitionPrefabs = new GameObject[Enum.GetNames(typeof(TransitionManager.Type)).Length];
        for (int i = 1; i < manager.TransitionPrefabs.Length; i++)
        {
            GameObject transition = GameObject.CreatePlaceholder("Transition" + (TransitionManager.Type)i);
            transition.AddComponent<Animator>();
            transition.AddComponent<TransitionAnimatorController>();
            transition.AddComponent<Transition>();
            manager.TransitionPrefabs[i] = transition;
        }
        return prefab;
    }

    /// <summary>A child of the prefab for each seat, carrying T.</summary>
    static T[] Seats<T>(GameObject prefab) where T : Component
    {
        var seats = new T[Machikoro.Battle.Constant.MaxPlayers];
        for (int i = 0; i < seats.Length; i++)
        {
            GameObject seat = GameObject.CreatePlaceholder(typeof(T).Name + i);
            seat.transform.SetParent(prefab.transform, false);
            seats[i] = seat.AddComponent<T>();
        }
        return seats;
    }
}

/// <summary>An animator controller whose base-layer states each lead to the next when their clip ends: Next
/// holds pairs (state, next state); Entry, if set, is the state entered when the animator starts.</summary>
class ClipChainAnimatorController : MonoBehaviour
{
    public string Entry;
    public string[] Next;
    Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
        if (!string.IsNullOrEmpty(Entry)) animator.Play("Base Layer." + Entry);
    }

    void Update()
    {
        AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
        if (state.normalizedTime < 1f) return;
        for (int i = 0; i + 1 < Next.Length; i += 2)
            if (state.fullPathHash == Animator.StringToHash("Base Layer." + Next[i])) { animator.Play("Base Layer." + Next[i + 1]); return; }
    }
}

/// <summary>
/// The transition's animator controller (content that is not shipped): states "zero", "in", "one" and
/// "out" on the base layer; the IsActive bool leads zero to in to one and one to out to zero, each
/// in/out clip lasting one clip length; the ForceOne and ForceZero triggers jump to one and zero.
/// </summary>
class TransitionAnimatorController : MonoBehaviour
{
    static readonly int IsActive = Animator.StringToHash("IsActive");
    static readonly int ForceOne = Animator.StringToHash("ForceOne");
    static readonly int ForceZero = Animator.StringToHash("ForceZero");
    static readonly int Zero = Animator.StringToHash("Base Layer.zero");
    static readonly int In = Animator.StringToHash("Base Layer.in");
    static readonly int One = Animator.StringToHash("Base Layer.one");
    static readonly int Out = Animator.StringToHash("Base Layer.out");

    Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
        animator.Play(Zero);
    }

    void Update()
    {
        AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
        int current = state.fullPathHash;
        int next = current;
        if (animator.GetBool(ForceOne)) { animator.SetBool(ForceOne, false); next = One; }
        else if (animator.GetBool(ForceZero)) { animator.SetBool(ForceZero, false); next = Zero; }
        else if (current == Zero && animator.GetBool(IsActive)) next = In;
        else if (current == One && !animator.GetBool(IsActive)) next = Out;
        else if (current == In && state.normalizedTime >= 1f) next = One;
        else if (current == Out && state.normalizedTime >= 1f) next = Zero;
        // zero and one loop, so they are played again at the end of each clip.
        if (next != current || state.normalizedTime >= 1f) animator.Play(next);
    }
}
