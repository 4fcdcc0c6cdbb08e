/*
 * Plays a splash animation and then loads the title scene. Setup forces the fade transition
 * complete, hides the setup camera and instantiates the splash canvas. Main waits until layer 0 of
 * the canvas Animator has played through once, and destroys the canvas when it exits. End forces a
 * wipe transition complete and loads Title once the transition reports completed.
 */
using System;
using UnityEngine;

using Machikoro.Event;
using UiScene;
using UI;
using Machikoro;

public class SplashScreenScene : SceneBase {

    public Camera SetupCamera;
    private GameObject splashScreen;
    private Animator animator;

    public enum State {

        Setup = 0,
        Main,
        CheckVersion,
        End,
    }

    public void Setup_Enter(StateMachine sm) {

        //強制非アクティブ化
        Engine.TransitionManager.SetCurrentType(TransitionManager.Type.Fade);
        Engine.TransitionManager.Current.SetCompletedForce();
        SetupCamera.gameObject.SetActive(false);

        //アセットの用意
        GameObject prefab = GetUiPrefab("SplashScreenCanvas");
        splashScreen = InstantiateUiPrefab(prefab);
        // The canvas root must carry an Animator, because Main_Tick reads it on every tick without
        // a null check.
        animator = splashScreen.GetComponent<Animator>();
    }

    public void Setup_Tick(StateMachine sm) {

        sm.ReserveState((int)State.Main);
    }

    public void Setup_Exit(StateMachine sm) {

        SetUpComplete();
    }


    //スプラッシュイン開始
    public void Main_Enter(StateMachine sm) {

    }


    public void Main_Tick(StateMachine sm) {

        var currentState = sm.CurrentState;

        // Step counts ticks in Main, and only the tick where Step equals 1 forces the transition
        // ready.
        if (1 == currentState.Step) {

            Engine.TransitionManager.SetReadyForce();
        }
        currentState.Step += 1;

        var stateInfo = animator.GetCurrentAnimatorStateInfo(0);
        // A normalized time of 1.0 means the current state has played once; at 0.5, for example,
        // it is halfway and the scene stays in Main.
        if (stateInfo.normalizedTime >= 1.0f) {

            sm.ReserveState((int)State.End);
        }
    }

    //スプラッシュイン完了
    public void Main_Exit(StateMachine sm) {

        Destroy(splashScreen);
    }

    public void End_Enter(StateMachine sm) {

        //タイトルシーンの前にマルチプラットフォーム用のインジケーターを消しておく
        Engine.TransitionManager.SetCurrentType(TransitionManager.Type.WipeH);
        Engine.TransitionManager.SetCompletedForce();
    }

    //トランジション終了でシーン推移
    public void End_Tick(StateMachine sm) {

        if (Engine.TransitionManager.IsCompleted) {

            LoadLevel("Title");
        }
    }

    public void End_Exit(StateMachine sm) {

    }

    protected override void PostInit() {

        TraceLog();

        stateMachine = gameObject.AddComponent<StateMachine>() as StateMachine;
        stateMachine.Reset(Enum.GetNames(typeof(State)).Length);

        //前処理
        stateMachine.RegisterState(
            (int)State.Setup,
            State.Setup.ToString(),
            Setup_Enter,
            Setup_Tick,
            Setup_Exit);

        //アニメーション再生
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
