/*
 * Keeps a stack of UI screens over a table of registered scene entries and drives them each frame.
 * Setup sizes the table, and Register fills a slot with a view model and either a fixed view or a
 * factory. CreateScene builds or reuses that view, starts it and pushes its ID. Update ticks every
 * stacked view in order; when one finishes, it pops the view and pushes the back target, the
 * reserved target or nothing, as the view requested, or stops for a level change. Button events go
 * only to the top view, and the shared home background shows whenever any stacked view asks for
 * it.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

/// <summary>
/// One registered scene. A View given directly at registration persists across pops, while one made
/// by ViewCreator is rebuilt by each CreateScene and dropped once popped.
/// </summary>
public class UiSceneInfo
{
    public int SceneId;
    public UiSceneViewModel ViewModel;
    public ViewCreator ViewCreator;
    public UiSceneView View;
}

public class UiSceneManager : EngineSingleton<UiSceneManager>
{
    /// <summary>
    /// Returned by TopSceneId and LastSceneId when the stack is too short; TopSceneInfo treats any
    /// negative ID as no scene.
    /// </summary>
    public const int InvalidSceneId = -1;

    //-------------------------------
    // フィールド
    //-------------------------------       
    List<UiSceneInfo> uiSceneDelegateMap;
    /// <summary>
    /// Scene IDs in push order, with the last entry as the top. CreateScene does not check for an
    /// ID already present. Both lists exist only after Setup has run.
    /// </summary>
    List<int> sceneStack;
    //-------------------------------
    // プロパティ
    //-------------------------------
    public string HomeLevel{
        get;
        set;
    }
    public string TitleLevel
    {
        get;
        set;
    }
    /// <summary>
    /// Set when a view requests a level change, or goes back with no target and nothing left
    /// stacked. Reset, and the next Update that finds scenes stacked, clear it.
    /// </summary>
    public bool IsFinished
    {
        get;
        private set;
    }
    /// <summary>
    /// Defaults to HomeLevel after each level load; views set it through SetNextLevel when they
    /// finish with a level change.
    /// </summary>
    public string NextLevel
    {
        get;
        private set;
    }

    public int SceneCount
    {
        get
        {
            return (sceneStack != null) ? sceneStack.Count : 0;
        }
    }
    public int TopSceneId
    {
        get
        {
            if(sceneStack.Count > 0)
            {
                int tmp = sceneStack[sceneStack.Count - 1];
                return tmp;
            }
            return InvalidSceneId;
        }
    }
    /// <summary>
    /// Returns the entry just below the top: stack [3, 5, 8] gives 5, and fewer than two entries
    /// gives InvalidSceneId.
    /// </summary>
    public int LastSceneId
    {
        get
        {
            if(sceneStack.Count > 1)
            {
                int tmp = sceneStack[sceneStack.Count - 2];
                return tmp;
            }
            return InvalidSceneId;
        }
    }
    public UiSceneInfo TopSceneInfo
    {
        get
        {
            var sceneId = TopSceneId;
            return (sceneId >= 0) ? GetSceneInfo(sceneId) : null;
        }
    }
    public UiSceneView TopSceneView
    {
        get
        {
            var info = TopSceneInfo;
            return (info != null) ? info.View : null;
        }
    }
    public UiSceneViewModel TopSceneViewModel
    {
        get
        {
            var info = TopSceneInfo;
            return (info != null) ? info.ViewModel : null;
        }
    }
    // @@@ 戻る用、評価用、それぞれ取得方法を分けたほうがいいかも
    public bool IsWebApiOfChatEnabled
    {
        get
        {
            // With no top view, this reports the chat web API as enabled.
            var view = TopSceneView;
            return (view != null) ? view.IsWebApiOfChatEnabled : true;
        }
    }
    //-------------------------------
    // メソッド
    //-------------------------------
    // 未Createも含める
    public bool IsSceneStacked(int sceneId)
    {
        // Linear scan of the stack; the views use it to check whether scene 1 is open.
        bool isExist = false;
        for (int i = 0; i < sceneStack.Count; i++) {
            if (sceneId == sceneStack[i]) {
                isExist = true;
                break;
            }
        }
        return isExist;
    }
    // @@@ よく間違えそうだからスタックのトップだけにしたほうがいいかも
    public UiSceneInfo GetSceneInfo(int sceneId)
    {
        // The ID is a direct index into the table built by Setup, so it must lie in 0 to
        // sceneCapacity - 1, or the List indexer throws. An unregistered slot yields null.
        UiSceneInfo info = uiSceneDelegateMap[sceneId];
        return info;
    }
    public T GetView<T>(int sceneId) where T : UiSceneView
    {
        UiSceneInfo info = GetSceneInfo(sceneId);
        if (info == null) {
            return null;
        }
        // The explicit cast throws InvalidCastException if the registered view is not a T;
        // GetViewModel behaves the same way.
        return (T)info.View;
    }
    public T GetViewModel<T>(int sceneId) where T : UiSceneViewModel
    {
        UiSceneInfo info = GetSceneInfo(sceneId);
        if (info == null) {
            return null;
        }
        return (T)info.ViewModel;

    }

    void OnLevelWasLoaded(int level)
    {
        // Unity calls this after a level loads. The next level falls back to HomeLevel and every
        // stacked scene is torn down.
        NextLevel = HomeLevel;
        Reset();
    }

    public void SetNextLevel(string nextLevel)
    {
        NextLevel = nextLevel;
    }

    public void Setup(int sceneCapacity, int sceneStackCapacity)
    {

        // Must run before any member that touches the lists. Every slot starts null, so Register
        // can assign by index.
        uiSceneDelegateMap = new List<UiSceneInfo>(sceneCapacity);
        sceneStack = new List<int>(sceneStackCapacity);

        for (int i = 0; i < sceneCapacity; i++) {
            uiSceneDelegateMap.Add(null);
        }
    }
    public void Reset()
    {
        IsFinished = false;

        Clear();

        ShowUiBg(false);
    }

    public void Clear()
    {
        // Pops from the top down, calling Uninit on each view so later scenes close before earlier
        // ones. Factory-made views are released; directly registered views are kept for reuse.
        while (sceneStack.Count > 0) {
            int lastIndex = sceneStack.Count - 1;
            int sceneId = sceneStack[lastIndex];

            UiSceneInfo info = GetSceneInfo(sceneId);

            UiSceneView view = info.View;
            view.Uninit();

            sceneStack.RemoveAt(lastIndex);

            if (info.ViewCreator != null) {
                info.View = null;
            }
        }
    }

    public void Register(int sceneId, ViewCreator viewCreator, UiSceneViewModel viewModel)
    {
        Register(sceneId, viewCreator, null, viewModel);
    }
    public void Register(int sceneId, UiSceneView view, UiSceneViewModel viewModel)
    {
        Register(sceneId, null, view, viewModel);
    }
    void Register(int sceneId, ViewCreator viewCreator, UiSceneView view, UiSceneViewModel viewModel)
    {
        UiSceneInfo info = new UiSceneInfo();
        info.SceneId = sceneId;
        info.ViewCreator = viewCreator;
        info.ViewModel = viewModel;
        info.View = view;

        // A later Register for the same ID replaces the whole entry.
        uiSceneDelegateMap[sceneId] = info;
    }

    // シーンの最初の画面（遷移元なし）
    public bool CreateScene(int sceneId)
    {
        return CreateScene(sceneId, -1, false);
    }

    // Simgle用
    public bool CreateScene(int sceneId, int fromSceneId, bool isBacked = false)
    {
        // Returns false only for an unregistered slot. A directly registered view is the same
        // instance each time, and OnCreate resets it to PreInit.
        UiSceneInfo info = GetSceneInfo(sceneId);
        if (info == null) {
            return false;
        }

        if (info.ViewCreator != null) {
            info.View = info.ViewCreator();
        }

        info.View.OnCreate(this, info.ViewModel, sceneId, fromSceneId, isBacked);

        sceneStack.Add(sceneId);

        return true;
    }

    void Start()
    {
    }

    void Update()
    {
        // Clears a level-change flag left from an earlier frame, so ticking resumes whenever
        // scenes are stacked.
        if (sceneStack.Count > 0) {
            IsFinished = false;
        }

        // i advances only past views that have not finished. After a removal or push, the same
        // index is examined again, so the scene that slides into that slot, or one pushed onto the
        // end, is ticked in this same frame.
        int i = 0;
        while (i < sceneStack.Count && !IsFinished) {
            int sceneId = sceneStack[i];

            UiSceneInfo info = GetSceneInfo(sceneId);
            UiSceneView view = info.View;
            UiSceneViewModel vm = info.ViewModel;

            view.InternalTick();

            if (view.IsFinished) {
                int sId = view.SceneId;
                int revSId = view.ReservedSceneId;
                int backSId = view.PrevSceneId;
                bool isBack = view.GoesBack;
                bool isChangLevel = view.ChangesLevel;
                bool isClears = view.ClearsScenes;

                // ここでシーンスタックを終了
                if (!isChangLevel) {
                    // Removes the finished scene, or the top if that ID is no longer stacked. With
                    // ClearsScenes set, the loop keeps going and, once the finished ID is gone,
                    // pops from the top until the stack is empty. For example, [2, 4, 6] with 4
                    // finishing and clearing removes 4, then 6, then 2.
                    while (sceneStack.Count > 0) {
                        int removeIndex = sceneStack.Count - 1;
                        for (int j = 0; j < sceneStack.Count; j++) {
                            if (sceneStack[j] == sceneId) {
                                removeIndex = j;
                                break;
                            }
                        }

                        int lastSceneId = sceneStack[removeIndex];
                        UiSceneInfo lastSceneInfo = GetSceneInfo(lastSceneId);

                        UiSceneView lastView = lastSceneInfo.View;
                        lastView.Uninit();

                        sceneStack.RemoveAt(removeIndex);

                        if (lastSceneInfo.ViewCreator != null) {
                            lastSceneInfo.View = null;
                        }

                        if (!isClears) {
                            break;
                        }
                    }
                }
                // A level change ends the loop for this frame and leaves the finished view
                // stacked. Going back pushes a positive PrevSceneId with isBacked true; otherwise
                // a positive ReservedSceneId is pushed. A back request with no target while scenes
                // remain just leaves the one below on top.
                if (isChangLevel) {
                    IsFinished = true;
                } else if (isBack) {
                    if (backSId > 0) {
                        CreateScene(backSId, sId, true);
                    } else if (sceneStack.Count == 0) {
                        // 戻ると命令されて、シーンスタックが空で、戻り先もない：終了
                        IsFinished = true;
                    }
                    // スタックが空じゃないので戻る
                } else if (revSId > 0) {
                    // 次行く予定があるなら行く
                    CreateScene(revSId, sId, false);
                }
            } else {
                // 終了フラグがたってないときだけ
                i++;
            }
        }

        // The background is on if any stacked view has ShowsBg set; the scan stops at the first
        // such view.
        bool showUiBg = false;
        for (int k = 0; k < sceneStack.Count; k++) {
            int sceneId = sceneStack[k];

            UiSceneInfo info = GetSceneInfo(sceneId);
            UiSceneView view = info.View;

            showUiBg |= view.ShowsBg;
            if (showUiBg) {
                break;
            }
        }

        ShowUiBg(showUiBg);
    }

    // CommonUi関連
    public override bool ButtonClicked(ButtonBase buttonPressed)
    {
        // Returns true when the click is taken. While the top view is outside PreTick and Tick, or
        // a button was already handled this frame, further clicks are absorbed. An Escape back
        // press while a normal, tutorial or error popup is open marks the frame as handled but
        // returns false. The view's InternalTick clears the per-frame flag.
        var view = TopSceneView;
        if (view != null)
        {
            if (view.IsBack())
            {
                if (UIManager.Instance.IsShowingToUiPopUpWindow(PopUpWindowType.Normal) ||
                    UIManager.Instance.IsShowingToUiPopUpWindow(PopUpWindowType.Tutorial) ||
                    UIManager.Instance.IsShowingToUiPopUpWindow(PopUpWindowType.Error))
                {
                    view.IsPushedButtonCurrentFrame = true;
                    return false;
                }
            }

            if (!view.IsStateTick)
            {
                return true;
            }
            if (view.IsPushedButtonCurrentFrame)
            {
                return true;
            }
            if (view.OnButtonClicked(buttonPressed))
            {
                view.IsPushedButtonCurrentFrame = true;
                return true;
            }
            return false;
        }
        return false;
    }
    public override bool ButtonHeld(ButtonBase buttonPressed)
    {
        // The remaining button events go only to the top view; with an empty stack they report the
        // event as unhandled.
        var view = TopSceneView;
        return (view != null) ? view.OnButtonHeld(buttonPressed) : false;
    }
    public virtual bool ButtonEntered(ButtonBase buttonPressed)
    {
        var view = TopSceneView;
        return (view != null) ? view.OnButtonEntered(buttonPressed) : false;
    }
    public virtual bool ButtonExited(ButtonBase buttonPressed)
    {
        var view = TopSceneView;
        return (view != null) ? view.OnButtonExited(buttonPressed) : false;
    }
    public virtual bool ButtonPressed(ButtonBase buttonPressed)
    {
        var view = TopSceneView;
        return (view != null) ? view.OnButtonPressed(buttonPressed) : false;
    }
    public virtual bool ButtonCanceled(ButtonBase buttonPressed)
    {
        var view = TopSceneView;
        return (view != null) ? view.OnButtonCanceled(buttonPressed) : false;
    }

    void ShowUiBg(bool shows)
    {
        // Does nothing until common assets and the common menu UI are loaded, and the requested
        // state is not stored for later.
        if (!ResourceManager.IsCommonAssetReady) {
            return;
        }

        var commonUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi();
        if (commonUi != null && commonUi.Loaded) {
            commonUi.HomeUiBGRoot.SetActive(shows);
        }
    }
}
