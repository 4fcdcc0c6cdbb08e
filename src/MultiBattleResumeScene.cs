/*
 * Runs a three-state scene that shows the multi-battle resume UI and then leaves for either the
 * battle scene or the home scene. PostInit registers Setup, Main and End. Setup builds the menu
 * object and the UI scene. Main waits until the UI scene manager reports that it has finished. End
 * finishes a wipe transition and reads the resume view model to choose the next level, so the
 * choice depends on what the UI left in that view model.
 */
using System;

using UnityEngine;

using UI;

using UiScene;

using Machikoro.Battle;



public class MultiBattleResumeScene : SceneBase {

    public enum State {
        Setup = 0,
        Main,
        End,
    }

    public void Setup_Enter(StateMachine sm) {

        UI.MultiBattleResumeMenu ui = EngineSingleton<UIManager>.Instance.GetMultiBattleResumeMenu();

        if (ui != null) {

            ui.CreateObject();
        }

        // UI生成
        int sceneId = (int)UiSceneId.MULTI_BATTLE_RESUME;
        // Setup must run on the view model before CreateScene builds the scene for the same id,
        // and the next level is cleared afterwards so no earlier target carries over.
        var vm = EngineSingleton<UiSceneManager>.Instance.GetViewModel<MultiBattleResumeViewModel>(sceneId);

        vm.Setup();

        EngineSingleton<UiSceneManager>.Instance.CreateScene(sceneId);
        EngineSingleton<UiSceneManager>.Instance.SetNextLevel(null);
    }

    public void Setup_Tick(StateMachine sm) {

        sm.ReserveState((int)State.Main);
    }

    public void Setup_Exit(StateMachine sm) {

        SetUpComplete();
    }


    public void Main_Enter(StateMachine sm) {

    }

    public void Main_Tick(StateMachine sm) {


        if(EngineSingleton<UiSceneManager>.Instance.IsFinished) {

            sm.ReserveState((int)State.End);
        }
    }

    public void Main_Exit(StateMachine sm) {

    }

    public void EndScene_Enter(StateMachine sm) {

        if (!Engine.TransitionManager.IsCompleted) {

            Engine.TransitionManager.SetCurrentType(TransitionManager.Type.WipeH);
            Engine.TransitionManager.StartTransition();

            Engine.TransitionManager.SetCompletedForce();
        }
    }

    public void EndScene_Tick(StateMachine sm) {

        if (Engine.TransitionManager.IsCompleted) {

            Engine.TransitionManager.SetCurrentType(TransitionManager.Type.WipeH);
            Engine.TransitionManager.SetCompletedForce();

            bool existsData = false;


            int sceneId = (int)UiSceneId.MULTI_BATTLE_RESUME;
            var vm = EngineSingleton<UiSceneManager>.Instance.GetViewModel<MultiBattleResumeViewModel>(sceneId);

            // A missing view model counts as no resume, so the scene falls back to Home.
            existsData = (vm != null && vm.Resumes);

            if (existsData) {

                LoadLevel("Battle");


            } else {

                LoadLevel("Home");
            }

        }
    }

    public void EndScene_Exit(StateMachine sm) {

    }

    protected override void PostInit() {
        TraceLog();

        stateMachine = gameObject.AddComponent<StateMachine>() as StateMachine;
        // The state machine is sized from the enum member count, three here, which matches the ids
        // 0 to 2 registered below.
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
            (int)State.Main,
            State.Main.ToString(),
            Main_Enter,
            Main_Tick,
            Main_Exit);

        //退場演出
        stateMachine.RegisterState(
            (int)State.End,
            "EndScene",
            EndScene_Enter,
            EndScene_Tick,
            EndScene_Exit);
    }
}
