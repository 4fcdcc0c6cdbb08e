/*
 * Runs a minimal three-state scene in which Setup passes straight to Main, whose entry ends the
 * transition and starts background music. Main_Tick reserves nothing, so the scene stays in Main
 * until something else reserves End. End then starts a wipe transition and fades the music out
 * over 1.5.
 */
using System;
using UnityEngine;


public class TestScene : SceneBase {

    public enum State {

        Setup = 0,
        Main,
        End,
    }

    public void Setup_Enter(StateMachine sm) {

    }

    public void Setup_Exit(StateMachine sm) {

    }

    public void Setup_Tick(StateMachine sm) {

        sm.ReserveState((int)State.Main);
    }

    public void Main_Enter(StateMachine sm) {

        Engine.TransitionManager.EndTransition();

        AudioManager.PlayBgm(2, 0.0f, false);
    }

    public void Main_Exit(StateMachine sm) {

    }

    public void Main_Tick(StateMachine sm) {


    }

    public void End_Enter(StateMachine sm) {

        Engine.TransitionManager.SetCurrentType(TransitionManager.Type.WipeH);
        Engine.TransitionManager.StartTransition();

        // The music stop runs alongside the outgoing wipe, so both happen during the exit.
        AudioManager.StopBgm(1.5f);
    }

    public void End_Exit(StateMachine sm) {

    }

    public void End_Tick(StateMachine sm) {

    }

    protected override void PostInit() {

        TraceLog();

        stateMachine = gameObject.AddComponent<StateMachine>() as StateMachine;
        // Sized from the three enum members, which matches the ids registered below.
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
    }
}
