/*
 * Base for one stacked UI screen: a per-frame state machine that the manager advances through
 * InternalTick, running Init, FadeIn, Tick and FadeOut in order until Finished, with overridable
 * hooks for each phase. A view never pops itself. Instead it sets End, GoesBack, ReservedSceneId,
 * ClearsScenes or ChangesLevel, and the manager reads these once IsFinished is true. OnCreate must
 * run first, because state None ignores ticks; it also resets every request flag, so a reused view
 * starts clean. Shared Escape, back, home and title handling, plus popup helpers, live here too.
 */
using UnityEngine;
using UI;

public abstract class UiSceneView
{
    /// <summary>
    /// Each phase has a Pre value marking its first frame. InternalTick turns it into the main
    /// value and passes isFirstFrame true only once. Phases can chain within one call, so a view
    /// whose Init and FadeIn both return true first ticks in the same frame.
    /// </summary>
    enum State : int
    {
        None = 0,
        PreInit,
        Init,
        PreFadeIn,
        FadeIn,
        PreTick,
        Tick,
        PreFadeOut,
        FadeOut,
        PreLogoutFadeOut,
        LogoutFadeOut,
        Finished,
    }
    private State state;
    /// <summary>
    /// Top-scene status seen at the last Tick. It starts false, so being top on the first Tick
    /// raises OnTopSceneChanged(true), while starting below raises nothing.
    /// </summary>
    private bool isLastTopScene;
    /// <summary>
    /// Set by End but read only in the Tick phase, so an End during Init or FadeIn takes effect at
    /// the first Tick.
    /// </summary>
    private bool ends;
    /// <summary>
    /// Cleared each InternalTick. It is set when an Escape release was used to close chat or the
    /// list balloon, or was consumed during a tutorial.
    /// </summary>
    protected bool isOnTerminalButton;

    protected enum MessageButtonType
    {
        OneButton,
        YesNo,
    }
    protected enum MessageErrorType
    {
        None,
        Error,
    }

    //-------------------------------
    // Property
    //-------------------------------
    public bool ShowsBg {
        get;
        protected set;
    }

    public UiSceneManager Manager {
        get;
        private set;
    }
    public UiSceneViewModel ViewModel {
        get;
        private set;
    }
    public int SceneId {
        get;
        private set;
    }
    public int FromSceneId {
        get;
        private set;
    }
    public bool IsBacked {
        get;
        private set;
    }

    // 通常は0以下、戻るの時はスコアログ等で具体的な数値が入る
    public int PrevSceneId {
        // Only positive values count: both CanBack and the manager test for a value above 0.
        get;
        protected set;
    }
    // 0以下だとない
    public int ReservedSceneId
    {
        get;
        private set;
    }
    public bool ClearsScenes {
        get;
        private set;
    }
    public bool GoesBack {
        get;
        private set;
    }
    public bool ChangesLevel{
        get;
        private set;
    }

    public bool IsTopScene
    {
        get
        {
            return (Manager.TopSceneId == SceneId);
        }
    }

    public bool IsFinished
    {
        get
        {
            return state == State.Finished;
        }
    }
    public bool IsAutoClosing
    {
        get;
        private set;
    }
    public virtual void SetAutoClosing()
    {
        // Setting -1 disables CanBack, so a following OnBack ends the view without pushing a
        // previous scene.
        PrevSceneId = -1;
        IsAutoClosing = true;
    }
    public bool IsPlaying
    {
        get
        {
            return state != State.None && state != State.Finished;
        }
    }

    public bool IsStateTick
    {
        get
        {
            return state == State.Tick || state == State.PreTick;
        }
    }
    public virtual bool IsWebApiOfChatEnabled
    {
        get
        {
            return true;    // 暫定。Dialog系は作りきれてない
        }
    }
    /// <summary>
    /// Reset at the start of every InternalTick; the manager sets it to absorb further clicks in
    /// the same frame.
    /// </summary>
    public bool IsPushedButtonCurrentFrame
    {
        get;
        set;
    }
    //-------------------------------
    // Method
    //-------------------------------
    public T GetViewModel<T>() where T : UiSceneViewModel
    {
        return (T)ViewModel;
    }
    public static T GetViewModel<T>(int sceneId) where T : UiSceneViewModel
    {
        return EngineSingleton<UiSceneManager>.Instance.GetViewModel<T>(sceneId);
    }
    public static int GetSceneId(UiSceneId sceneId)
    {
        return (int)sceneId;
    }
    // Creatorが使う
    public void OnCreate(UiSceneManager manager, UiSceneViewModel viewModel, int sceneId, int fromSceneId, bool isBacked)
    {
        // Resets the state to PreInit and clears every request flag. A value of 0 for PrevSceneId
        // and ReservedSceneId means no target, since the manager acts only on positive IDs.
        state = State.PreInit;
        isLastTopScene = false;
        ends = false;

        Manager = manager;
        ViewModel = viewModel;
        SceneId = sceneId;
        FromSceneId = fromSceneId;
        IsBacked = isBacked;

        PrevSceneId = 0;
        ReservedSceneId = 0;
        ClearsScenes = false;
        GoesBack = false;
        ChangesLevel = false;
        IsAutoClosing = false;
    }

    public void End()
    {
        ends = true;
    }

    public void ReserveNextScene(int nextSceneId, bool resetsScenes = false)
    {
        // Only records the target. The manager pushes it after this view finishes, and with
        // resetsScenes true it first empties the whole stack.
        ReservedSceneId = nextSceneId;
        ClearsScenes = resetsScenes;
    }
    // 本当に遷移先があればtrue
    public bool ChangeNextScene(int nextSceneId, bool resetsScene = false)
    {
        // Returns false and leaves the flags unchanged when asked for its own ID. Otherwise it
        // reserves and ends: scene 4 calling ChangeNextScene(9) finishes after FadeOut, and the
        // manager then pushes 9 with fromSceneId 4.
        if (SceneId == nextSceneId) {
            return false;
        }
        ReserveNextScene(nextSceneId, resetsScene);
        End();
        return true;
    }
    //-------------------------------
    // 自己処理
    //-------------------------------
    protected virtual bool Init(bool isFirstFrame)
    {
        return true;
    }
    protected virtual void PreTick()
    {
    }
    protected virtual bool FadeIn(bool isFirstFrame)
    {
        return true;
    }
    protected virtual void OnTopSceneChanged(bool isTopScene)
    {
    }
    protected virtual void Tick(bool isFirstFrame)
    {
    }
    protected virtual bool FadeOut(bool isFirstFrame)
    {
        return true;
    }

    protected virtual bool LogoutFadeOut( bool isFirstFrame )
    {
        // The first frame starts a WipeH transition, and later frames wait for it to complete.
        // Once it has, the home scene's automatic button update and the preventable menu are
        // turned off before the title level loads.
        if(isFirstFrame)
        {
            EngineSingleton<TransitionManager>.Instance.SetCurrentType( TransitionManager.Type.WipeH );
            EngineSingleton<TransitionManager>.Instance.StartTransition();
            return false;
        }
        if(!EngineSingleton<TransitionManager>.Instance.IsCompleted)
        {
            return false;
        }
        
        var home = Engine.SceneBase as HomeScene;
        if (home != null)
        {
            home.IsAutoUpdateEnbaleButton = false;
            var system = EngineSingleton<UIManager>.Instance.GetSystemUi();
            var pb = (system == null) ? null : system.PreventableButtonBG;
            if(pb != null)
            {
                pb.HideMenu();
            }
        }

        ForceLogoutProc();
        
        return true;
    }
    public virtual void Uninit()
    {
    }

    public virtual bool CanBack()
    {
        // CanBack is true only for a PrevSceneId above 0.
        return PrevSceneId > 0;
    }
    public virtual bool OnButtonClicked(ButtonBase buttonPressed)
    {
        //ダイアログが表示されていれば抜ける
        if (Terminalback())
        {
            //チュートリアルで終了できないとき
            if (TutorialEnd())
            {
                isOnTerminalButton = true;
                return true;
            }

            if (SceneId != 7 && EngineSingleton<UIManager>.Instance.GetGlobalMenuUi() != null)
            {
                //チャットウインドウを閉じるて終了
                isOnTerminalButton = isOnTerminalButton || EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().Chat.HideChatWindow();
                isOnTerminalButton = isOnTerminalButton || EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().ListBalloon.CloseMenu();
            }

            if (isOnTerminalButton)
            {
                return true;
            }
        }

        switch (buttonPressed.ButtonID)
        {
            case EButtonID.Common_Back:             // ☆は全シーンで共通
                // Back and Home play system sound 5 before acting; Title plays none.
                AudioManager.PlaySystemSound(5);

                return OnBack();
            case EButtonID.Common_Home:
                AudioManager.PlaySystemSound(5);

                return OnHome();
            case EButtonID.Common_Title:
                return OnTitle();
        }

        return false;
    }

    protected bool Terminalback()
    {
        // Unlike IsBack, this ignores tutorial-only mode and whether chat is open.
        if (EngineSingleton<UiSceneManager>.Instance.IsSceneStacked(1))
        {
            return false;   //ダイアログがあれば抜ける
        }
        return InputManager.GetKeyUp(KeyCode.Escape);
    }

    protected void CloseChat()
    {
        if (EngineSingleton<UIManager>.Instance.GetGlobalMenuUi() != null)
        {
            //チャットウインドウを閉じる
            EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().Chat.HideChatWindow();
            EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().ListBalloon.CloseMenu();
        }
    }

    protected bool TutorialEnd()
    {
        //チュートリアル中の終了（最初のチュートリアルはスキップ）
        if (EngineSingleton<Machikoro.TutorialManager>.Instance.IsPlaying)
        {
            return true;
        }
        return false;
    }

    public bool IsBack()
    {
        // The manager uses this to spot an Escape back press. With chat open, the press is not
        // treated as a back press, which leaves OnButtonClicked to close the chat.
        if (EngineSingleton<UiSceneManager>.Instance.IsSceneStacked(1))
        {
            return false;   //ダイアログがあれば抜ける
        }
        if (InputManager.GetKeyUp(KeyCode.Escape) && EngineSingleton<Machikoro.TutorialManager>.Instance.IsPlayingTutorialOnly)
        {
            return false;   //最初のチュートリアルでは無効
        }
        var g = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
        var chat = (g == null) ? null : g.Chat;
        if (chat != null && chat.IsShowWindow)
        {
            return false;   //チャットが開いてる途中はもう一度押すと閉じれる
        }
        return InputManager.GetKeyUp(KeyCode.Escape);
    }
    public virtual bool OnButtonHeld(ButtonBase buttonPressed)
    {
        return false;
    }
    public virtual bool OnButtonEntered(ButtonBase buttonPressed)
    {
        return false;
    }
    public virtual bool OnButtonExited(ButtonBase buttonPressed)
    {
        return false;
    }
    public virtual bool OnButtonPressed(ButtonBase buttonPressed)
    {
        return false;
    }
    public virtual bool OnButtonCanceled(ButtonBase buttonPressed)
    {
        return false;
    }

    // Sceneからのback要求。すべてのViewの共通処理。継承してもOK
    public virtual bool OnBack()
    {
        // Has three outcomes. With a positive PrevSceneId, the manager pops this view and pushes
        // that scene as backed. With other scenes stacked, it only pops this one and pushes
        // nothing unless a scene was reserved. Otherwise the UI changes level to HomeLevel.
        if (CanBack()) {    // 前がある
            GoesBack = true;
            End();
            return true;
        }
        if (Manager.SceneCount > 1) {
            // 前のSceneはあるのにPrevSceneがなかった
            End();
            return true;            
        }
        return OnHome(); // ない場合ホーム
    }

    //ホームに戻る
    public virtual bool OnHome()
    {
        return ChangeHomeLevel();
    }

    //タイトルに戻る
    public virtual bool OnTitle()
    {
        return ChangeLevel(Manager.TitleLevel);
    }

    //終了前処理
    public virtual bool OnEnd()
    {
        // Auto-closing clears the back target first, so the view either just closes, when other
        // scenes are stacked, or goes home.
        SetAutoClosing();
        return OnBack();
    }

    protected bool ChangeLevel(string level)
    {
        // Jumps straight to Finished and skips FadeOut. The manager sees ChangesLevel and stops
        // ticking instead of popping the view.
        Manager.SetNextLevel(level);
        ChangesLevel = true;
        state = State.Finished;
        return true;
    }

    protected virtual bool ChangeHomeLevel()
    {
        return ChangeLevel(Manager.HomeLevel);
    }
    protected bool ChangeTitleLevel()
    {
        return ChangeLevel(Manager.TitleLevel);
    }
    protected void ForceLogout()
    {
        // Overrides the current phase, even None. When called from a hook, the logout phase takes
        // over later in the same InternalTick call; otherwise it starts on the next call.
        state = State.PreLogoutFadeOut;
    }
    private void ForceLogoutProc()
    {
        Engine.SceneBase.LoadLevel(Manager.TitleLevel);
    }
    //-------------------------------
    // Engine連携
    //-------------------------------
    public void InternalTick()
    {
        // The manager's Update calls this every frame for each stacked view, top or not. The
        // per-frame button flags are cleared first, even in state None.
        IsPushedButtonCurrentFrame = false;
        isOnTerminalButton = false;
        if (state == State.None) {
            return;
        }
        //-------------------------------
        // 初期化
        //-------------------------------
        if (state == State.PreInit || state == State.Init) {
            bool isFirstFrame = (state == State.PreInit);

            state = State.Init;
            if (Init(isFirstFrame)) {
                state = State.PreFadeIn;
            }
        }
        if (state == State.None) {
            return;
        }
        // Runs on every call once the view is created, whatever the phase, including while Init is
        // still pending and after Finished.
        PreTick();
        //-------------------------------
        // フェードイン
        //-------------------------------
        if (state == State.PreFadeIn || state == State.FadeIn) {
            bool isFirstFrame = (state == State.PreFadeIn);

            state = State.FadeIn;
            if (FadeIn(isFirstFrame)) {
                state = State.PreTick;
            }
        }
        //-------------------------------
        // 毎フレーム
        //-------------------------------
        if (state == State.PreTick || state == State.Tick) {
            bool isFirstFrame = (state == State.PreTick);

            state = State.Tick;
            // @@@ Tick中にシーンが末尾にプッシュされたらもう正しく動かないかもしれない。ボタンが押されてないすべてのシーンのTickを呼ばないとだめだから
            if (isLastTopScene != IsTopScene) {
                isLastTopScene = IsTopScene;
                OnTopSceneChanged(isLastTopScene);
            }

            Tick(isFirstFrame);
            // A view that called End starts FadeOut in this same call.
            if (ends) {
                state = State.PreFadeOut;
            }
        }

        //-------------------------------
        // フェードアウト
        //-------------------------------
        if (state == State.PreFadeOut || state == State.FadeOut) {
            bool isFirstFrame = (state == State.PreFadeOut);

            state = State.FadeOut;
            // When FadeOut returns true, the manager sees IsFinished in this frame's loop and acts
            // on the view's requests.
            if (FadeOut(isFirstFrame)) {
                state = State.Finished;
            }
        }
        //-------------------------------
        // ログアウトフェードアウト
        //-------------------------------
        if( state == State.PreLogoutFadeOut || state == State.LogoutFadeOut)
        {
            bool isFirstFrame = (state == State.PreLogoutFadeOut);

            state = State.LogoutFadeOut;            
            // The return value is not used, so this phase never reaches Finished on its own.
            LogoutFadeOut(isFirstFrame);
        }
    }
    //-------------------------------
    // 流用予定なので一時的にここに置いておく
    //-------------------------------
    protected void StartMessage(string text, MessageButtonType buttonType, MessageErrorType errorType = MessageErrorType.None)
    {
        // YesNo selects the two-button layout and anything else one button; the Error type sends
        // the popup through the error path.
        var info = (buttonType == MessageButtonType.YesNo)
                 ? new PopUpInfo(EPopUpLayout.Button2, text)
                 : new PopUpInfo(EPopUpLayout.Button1, text);
        if(errorType == MessageErrorType.Error)
        {
            EngineSingleton<UIManager>.Instance.ShowPopUpWindowForError(info);
        }
        else
        {
            EngineSingleton<UIManager>.Instance.ShowPopUpWindow(info);
        }
    }
    public void StartMessage(string text)
    {
        // The public form always shows a one-button error popup.
        StartMessage(text, MessageButtonType.OneButton, MessageErrorType.Error);
    }
}
