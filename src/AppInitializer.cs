/*
 * Starts the app in two stages. Initialize runs synchronously: it sets up the web API, creates the
 * client and asset-bundle managers, loads saved data, applies the stored audio volumes and queues
 * the Home scene. CoSetupResourceManagerDepended is a coroutine that then loads common assets, UI
 * prefabs and audio assets before creating the Photon singletons. It sets
 * HasResourceManagerDependedSetup only at its very end, so callers can poll that flag.
 */
using AssetBundles;
using System.Collections;
using System.Collections.Generic;
using Machikoro;
using UI;
using UnityEngine;
using WebApi;


public static class AppInitializer {

	/// <summary>
	/// This becomes true only after the coroutine has finished every step, and nothing in the shown
	/// code sets it back to false.
	/// </summary>
	public static bool HasResourceManagerDependedSetup { get; private set; }

	/// <summary>
	/// The MachikoroClient singleton must exist before Load is called and before GameOption is read
	/// for the volumes. The method returns true whatever Load reports.
	/// </summary>
	public static bool Initialize() {
		WebApiManager.Setup(BuildConfig.HostAp, BuildConfig.TimeOutTime);

		EngineSingleton<MachikoroClient>.CreateInstance();
		AssetBundleManager.InitializeManager();
		BattleMedalEffect.Initialize();

		if (!EngineSingleton<MachikoroClient>.Instance.Load()) {
			// 復旧できるセーブデータの場合
		}
		AudioManager.MusicVolume = MachikoroClient.GameOption.MusicVolume;
		AudioManager.SoundVolume = MachikoroClient.GameOption.SoundVolume;
		AudioManager.VoiceVolume = MachikoroClient.GameOption.VoiceVolume;

		// シーン可視化遅延問題対策
		EngineSingleton<UiSceneManager>.Instance.HomeLevel = AppScene.Home;
		EngineSingleton<UiSceneManager>.Instance.TitleLevel = AppScene.Title;
		EngineSingleton<UiSceneManager>.Instance.SetNextLevel(EngineSingleton<UiSceneManager>.Instance.HomeLevel);
		AppUiSceneInitializer.Initialize();

		return true;
	}

	public static IEnumerator CoSetupResourceManagerDepended() {
		// UI prefabs are initialized only after the common assets have finished loading.
		yield return EngineSingleton<ResourceManager>.Instance.CoSetupCommonAssets(false);
		EngineSingleton<UIManager>.Instance.InitializeUIPrefabs();

		// Waits one frame before the audio assets start loading.
		yield return null;

		yield return EngineSingleton<AudioManager>.Instance.InitializeAudioAssets();

		// The networking singletons are created only once the assets they may depend on are ready.
		EngineSingleton<PhotonManager>.CreateInstance();
		EngineSingleton<PhotonRoom>.CreateInstance();

		HasResourceManagerDependedSetup = true;
	}
}
