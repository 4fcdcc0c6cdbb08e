/*
 * Runs the download screen as a three-state machine. Setup ends the incoming transition, builds
 * the download UI and view model, and resets asset bundles. Main plays music, keeps the screen
 * awake and polls the view model each tick until its asset bundle state reaches the finished
 * value. End wipes out and loads the Title level. Each state reserves the next one from its Tick,
 * so every change of state goes through the StateMachine.
 */
using System;
using UnityEngine;
using AssetBundles;
using UiScene;
using UI;
using Machikoro;

public class DownloadScene : SceneBase
{
	public enum State
	{
		Setup,
		Main,
		End,
	}

	private const int DownloadSceneId = 4;
	private const int DownloadBgmId = 1;
	private const int AssetBundleStateFinished = 6;

	private System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();

	public void Setup_Enter(StateMachine sm)
	{
		Engine.TransitionManager.EndTransition();
		DownloadMenu menu = EngineSingleton<UIManager>.Instance.GetDownloadMenuUI();
		if(menu != null)
		{
			menu.CreateObject();
		}

		int sceneId = DownloadSceneId;
		DownloadViewModel viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<DownloadViewModel>(sceneId);
		viewModel.Setup();
		EngineSingleton<UiSceneManager>.Instance.CreateScene(sceneId, -1, false);
		EngineSingleton<UiSceneManager>.Instance.SetNextLevel(null);
		MachikoroClient.ViewModel.IsAssetBundleExpired = false;
		AssetBundleManager.ResetAssetBundles(true);
	}

	public void Setup_Tick(StateMachine sm)
	{
		if(!Engine.TransitionManager.IsReady)
		{
			return;
		}

		// Main is reserved only once the transition manager reports ready, so the music and wake
		// lock start after the opening transition settles.
		sm.ReserveState((int)State.Main);
	}

	public void Setup_Exit(StateMachine sm)
	{
		SetUpComplete();
	}

	public void Main_Enter(StateMachine sm)
	{
		AudioManager.PlayBgm(DownloadBgmId, 1, false);
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		watch.Start();
	}

	public void Main_Tick(StateMachine sm)
	{
		int sceneId = DownloadSceneId;
		DownloadViewModel viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<DownloadViewModel>(sceneId);
		// Because the check is >=, any state value at or past AssetBundleStateFinished ends the
		// download phase, not just that exact value.
		if((int)viewModel.AssetBundleState >= AssetBundleStateFinished)
		{
			watch.Stop();
			sm.ReserveState((int)State.End);
		}
	}

	public void Main_Exit(StateMachine sm)
	{
		// Restores the system sleep setting that Main_Enter overrode.
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}

	public void EndScene_Enter(StateMachine sm)
	{
		Engine.TransitionManager.SetCurrentType( TransitionManager.Type.WipeH );
		Engine.TransitionManager.StartTransition();
		AudioManager.StopBgm( 1.5f );
	}

	public void EndScene_Tick(StateMachine sm)
	{
		if( Engine.TransitionManager.IsCompleted == true )
		{
			LoadLevel("Title");
		}
	}

	public void EndScene_Exit(StateMachine sm)
	{
	}

	protected override void PostInit()
	{
		TraceLog();

		stateMachine = gameObject.AddComponent<StateMachine>();
		// The state count comes from the enum, so each State member needs a matching RegisterState
		// call below.
		stateMachine.Reset(Enum.GetNames(typeof(State)).Length);

		stateMachine.RegisterState((int)State.Setup, "Setup", Setup_Enter, Setup_Tick, Setup_Exit);
		stateMachine.RegisterState((int)State.Main, "Main", Main_Enter, Main_Tick, Main_Exit);
		stateMachine.RegisterState((int)State.End, "EndScene", EndScene_Enter, EndScene_Tick, EndScene_Exit);
	}
}
