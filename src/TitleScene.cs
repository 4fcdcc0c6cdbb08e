/*
 * Drives the title screen as a state machine. Setup builds the version canvas, the title menu and
 * the title UI scene in a coroutine, and Main ends the transition and waits for the UI scene
 * manager to finish. End and GotoBattle use handlers inherited from the title base class to pick
 * the next scene. A flag set by the coroutine lets Setup_Tick wait across frames until loading is
 * done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Machikoro;
using Machikoro.Event;

using WebApi;
using UI;
using UiScene;

public class TitleScene : TitleSceneBase {

    public enum State {

        Setup = 0,
        Main,
        End,

        GotoBattle,
    }

    /// <summary>
    /// Gives the shared end sequence the id of the battle-start state.
    /// </summary>
    protected override int BattleStateId {


        get {

            return (int)State.GotoBattle;
        }
    }

    private GameObject versionCanvas;
    private UI.TitleMenuUi topMenu;

    protected override void HideMenu() {

        if (topMenu != null) {

            topMenu.Hide();
        }
    }

    //ボタンクリック分岐
    public override bool ButtonClicked(UI.ButtonBase buttonPressed) {

        if (base.ButtonClicked(buttonPressed)) {

            return true;
        }
        return false;
    }

    private bool setupComplete = false;

    public void Setup_Enter(StateMachine sm) {
        //アナウンスUIの表示無効化
        SetDisableAnnounce();

        StartCoroutine(SetupCoroutine());
    }

    private IEnumerator SetupCoroutine() {
        versionCanvas = InstantiateUiPrefab(GetUiPrefab("VersionCanvas"));

        // Yields a frame after creating the version canvas and again after creating the UI scene,
        // so setup spreads over several frames.
        yield return null;

        UI.TitleMenuUi menu = EngineSingleton<UIManager>.Instance.GetTitleMenuUi();
        if (menu != null) {
            //ローディングスクリーン中に呼びたいのでコルーチンで
            yield return menu.CreateObjectRoutine();
        }

        // UI生成
        int sceneId = (int)UiSceneId.TITLE_MENU_MAIN;
        var vm = EngineSingleton<UiSceneManager>.Instance.GetViewModel<TitleMenuMainViewModel>(sceneId);

        // The view model is set up before CreateScene builds the scene with the same id, and the
        // next level is cleared afterwards.
        vm.Setup();

        EngineSingleton<UiSceneManager>.Instance.CreateScene(sceneId);
        EngineSingleton<UiSceneManager>.Instance.SetNextLevel(null);

        yield return null;

        // Raising the flag here lets Setup_Tick move to Main, and the singleton initialisation
        // below still runs before the coroutine ends.
        setupComplete = true;

        // ユーザー情報取得(ロード)後
        EngineSingleton<GrowthBeatManager>.Instance.Init();
    }

    public void Setup_Exit(StateMachine sm) {
        SetUpComplete();
        ResetDisableAnnounce();

        UI.SystemUi systemui = EngineSingleton<UIManager>.Instance.GetSystemUi();
        if (systemui != null && systemui.TipsMenuRoot != null) {

            // Hides the tips menu when leaving Setup, if the system UI has one.
            systemui.TipsMenuRoot.HideMenu();
        }
    }


    public void Setup_Tick(StateMachine sm) {

        if (!setupComplete) {

            return;
        }

        sm.ReserveState((int)State.Main);
    }

    public void Main_Enter(StateMachine sm) {

        SetDisableAnnounce();

        Engine.TransitionManager.EndTransition();

        // The main camera stays off during the title, and End_Enter turns it back on when the
        // transition has not yet completed.
        Engine.SetEnbaleMainCamera(false);

        //初期構築
        FoxPlugin.sendConversion("default");
        //BGM
        AudioManager.PlayBgm(1, 1.5f);
    }

    public void Main_Exit(StateMachine sm) {
        if (topMenu != null) {
            topMenu.StartButtonRoot.HideMenu();
        }
    }

    public void Main_Tick(StateMachine sm) {

        //終了を知らせるキーイベントが発火したらシーン遷移へ
        if (EngineSingleton<UiSceneManager>.Instance.IsFinished) {

            stateMachine.ReserveState((int)State.End);
        }
    }


    protected override void PostInit() {

        TraceLog();

        ///フォントキャッシュによるエラー回避
        Engine.EnvController.SetEnvMode(EnvMode.Title, false);
        if (Engine.MainCamera != null) {

            Engine.MainCamera.CameraPivotY = 0.5f;
        }

        stateMachine = gameObject.AddComponent<StateMachine>() as StateMachine;
        // Four enum members size the state machine for ids 0 to 3.
        stateMachine.Reset(Enum.GetNames(typeof(State)).Length);

        //前処理
        stateMachine.RegisterState(
            (int)State.Setup,
            State.Setup.ToString(),
            Setup_Enter,
            Setup_Tick,
            Setup_Exit);

        //見た目初期化
        stateMachine.RegisterState(
            (int)State.Main,
            State.Main.ToString(),
            Main_Enter,
            Main_Tick,
            Main_Exit);

        //退場演出
        stateMachine.RegisterState(
            (int)State.End,
            State.End.ToString(),
            End_Enter,
            End_Tick,
            End_Exit);

        //バトル開始
        stateMachine.RegisterState(
            (int)State.GotoBattle,
            State.GotoBattle.ToString(),
            GotoBattle_Enter,
            GotoBattle_Tick,
            GotoBattle_Exit);
    }

}
