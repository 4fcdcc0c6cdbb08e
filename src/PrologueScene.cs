/*
 * Drives the prologue scene as a state machine. Setup builds the prologue menu in a coroutine,
 * FadeIn shows the background and ends the transition, PlayerMaking runs the player-making UI
 * scene, and Main plays an opening talk that uses the player's name. TutorialApi then reports the
 * tutorial step to the server before End. End and GotoBattle use handlers inherited from the title
 * base class, which pick the next scene, and each Tick moves on only when its wait condition holds
 * by reserving the next state.
 */
using System;
using System.Collections;

using UnityEngine;

using Machikoro;
using Machikoro.Model;

using UI;
using UiScene;



public class PrologueScene : TitleSceneBase {

    public enum State {

        Setup = 0,
        FadeIn,
        PlayerMaking,
        Main,
        TutorialApi,
        End,

        GotoBattle,
    }

    /// <summary>
    /// Tells the shared end sequence which state id sends the battle-start request for this scene.
    /// </summary>
    protected override int BattleStateId {


        get {

            return (int)State.GotoBattle;
        }
    }

    private UI.PrologueMenuUi topMenu;


    /// <summary>
    /// Called from the shared end sequence once the transition has completed, and does nothing if
    /// Setup never found a menu.
    /// </summary>
    protected override void HideMenu() {

        if (topMenu != null) {

            topMenu.Hide();
        }
    }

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

    /// <summary>
    /// Ticks see setupComplete only after the menu object routine has finished, so Setup waits
    /// across frames.
    /// </summary>
    private IEnumerator SetupCoroutine() {
        topMenu = EngineSingleton<UIManager>.Instance.GetPrologueMenuUi();
        if (topMenu != null) {
            yield return topMenu.CreateObjectRoutine();
        }

        setupComplete = true;
    }

    public void Setup_Exit(StateMachine sm) {

        SetUpComplete();
        // Re-enables the announce UI that PostInit and Setup_Enter disabled.
        ResetDisableAnnounce();
    }


    public void Setup_Tick(StateMachine sm) {

        if (!setupComplete) {

            return;
        }

        sm.ReserveState((int)State.FadeIn);
    }



    public void FadeIn_Enter(StateMachine sm) {

        if (topMenu != null && topMenu.PrologueBgRoot != null) {

            topMenu.PrologueBgRoot.SetActive(true);
        }

        Engine.TransitionManager.EndTransition();
    }

    public void FadeIn_Exit(StateMachine sm) {

    }

    public void FadeIn_Tick(StateMachine sm) {

        // Stays in FadeIn until the transition manager reports ready after EndTransition.
        if (Engine.TransitionManager.IsReady) {

            sm.ReserveState((int)State.PlayerMaking);
        }
    }


    public void PlayerMaking_Enter(StateMachine sm) {
        //BGM
        AudioManager.PlayBgm(1, 0.5f, false);

        // UI生成
        int sceneId = (int)UiSceneId.PROLOGUE_MENU_MAIN;
        var vm = EngineSingleton<UiSceneManager>.Instance.GetViewModel<PrologueMenuMainViewModel>(sceneId);

        // The view model is set up before CreateScene builds the scene for the same id.
        vm.Setup();

        EngineSingleton<UiSceneManager>.Instance.CreateScene(sceneId);
        EngineSingleton<UiSceneManager>.Instance.SetNextLevel(null);
    }

    public void PlayerMaking_Exit(StateMachine sm) {

    }

    public void PlayerMaking_Tick(StateMachine sm) {

        // Advances when the UI scene manager reports that the player-making scene has finished.
        if (EngineSingleton<UiSceneManager>.Instance.IsFinished) {

            stateMachine.ReserveState((int)State.Main);
        }

    }

    public void Main_Enter(StateMachine sm) {

        //BGM
        AudioManager.PlayBgm(17, 0.0f, false);

        // 初回はマシ子からのメッセージを表示
        var menu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().TalkMessageWindowRoot;

        if (menu != null) {
            menu.SetInfoToTalkMode(MachikoroClient.GameConfig.MachikoAvatarId, Machikoro.MachikoroClient.MachikoName);

            menu.ClearText();

            var name = MachikoroClient.ViewModel.PlayerInfo.Name;

            var talkMessageWindowRoot = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().TalkMessageWindowRoot;
            talkMessageWindowRoot.ResetAssigmentText();
            // Fills assignment slot 0 with the player's name before the talk data starts playing.
            talkMessageWindowRoot.SetAssigmentText(name, 0);

            menu.ShowMenu();
            menu.StartPlayTalkData("StartGameTalk_001", true, false, true);
        }
    }

    public void Main_Exit(StateMachine sm) {

        AnalysisManager.Machiko();
    }

    public void Main_Tick(StateMachine sm) {

        var menu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().TalkMessageWindowRoot;
        if (menu != null) {

            // Waits for the talk to finish before hiding the window, and when the window is
            // missing the scene goes straight to TutorialApi.
            if (menu.IsPlaying()) {

                return;
            }

            menu.HideMenu();
        }

        stateMachine.ReserveState((int)State.TutorialApi);
    }

    public void TutorialApi_Enter(StateMachine sm) {

        WebApi.TutorialNextStep step = null;

        step = new WebApi.TutorialNextStep(GameProgress.PlayerMakingDone);

        // Resets the UI scene manager before the request, and TutorialApi_Tick waits for its
        // SceneCount to return to zero.
        EngineSingleton<UiSceneManager>.Instance.Reset();
        UiScene.AppUiSceneView.ExecWebApi(step);
    }

    public void TutorialApi_Exit(StateMachine sm) {

    }


    public void TutorialApi_Tick(StateMachine sm) {

        if (EngineSingleton<UiSceneManager>.Instance.SceneCount == 0) {

            var webApi = WebApi.WebApiManager.WebApi;

            // Success moves to End, while a failed or missing result reserves TutorialApi again
            // instead of advancing.
            if (webApi != null && webApi.IsSucceeded) {

                stateMachine.ReserveState((int)State.End);

            } else {

                stateMachine.ReserveState((int)State.TutorialApi);
            }
        }
    }


    protected override void PostInit() {

        TraceLog();

        // The announce UI stays disabled from initialisation until Setup_Exit.
        SetDisableAnnounce();

        ///フォントキャッシュによるエラー回避
        Engine.EnvController.SetEnvMode(EnvMode.Title, false);
        if (Engine.MainCamera != null) {

            Engine.MainCamera.CameraPivotY = 0.5f;
        }

        stateMachine = gameObject.AddComponent<StateMachine>() as StateMachine;
        // Seven enum members size the state machine for ids 0 to 6, including GotoBattle, which is
        // reached through the inherited end sequence.
        stateMachine.Reset(Enum.GetNames(typeof(State)).Length);

        //前処理
        stateMachine.RegisterState(
            (int)State.Setup,
            State.Setup.ToString(),
            Setup_Enter,
            Setup_Tick,
            Setup_Exit);

        //入場演出
        stateMachine.RegisterState(
            (int)State.FadeIn,
            State.FadeIn.ToString(),
            FadeIn_Enter,
            FadeIn_Tick,
            FadeIn_Exit);

        //プレイヤー作成
        stateMachine.RegisterState(
            (int)State.PlayerMaking,
            State.PlayerMaking.ToString(),
            PlayerMaking_Enter,
            PlayerMaking_Tick,
            PlayerMaking_Exit);

        //タイトルメインメニュー
        stateMachine.RegisterState(
            (int)State.Main,
            State.Main.ToString(),
            Main_Enter,
            Main_Tick,
            Main_Exit
        );

        //チュートリアルAPI
        stateMachine.RegisterState(
            (int)State.TutorialApi,
            State.TutorialApi.ToString(),
            TutorialApi_Enter,
            TutorialApi_Tick,
            TutorialApi_Exit
        );

        //退場演出
        stateMachine.RegisterState(
            (int)State.End,
            State.End.ToString(),
            End_Enter,
            End_Tick,
            End_Exit
        );


        //バトル開始
        stateMachine.RegisterState(
            (int)State.GotoBattle,
            State.GotoBattle.ToString(),
            GotoBattle_Enter,
            GotoBattle_Tick,
            GotoBattle_Exit);
    }



}
