/*
 * Base class for a scene's root object that drives scene startup as a coroutine and then runs
 * per-frame scene logic. Start waits for engine setup, prepares shared resources and master data,
 * derives the scene name from the GameObject name and preloads that scene's assets;
 * WaitLoadCoroutine then builds key-to-prefab maps from the scene's SceneAssets prefab and
 * instantiates the ones flagged for automatic creation. HasPreLoaded and HasStarted mark those two
 * stages, and Update does nothing until HasStarted is true. LoadLevel records the next scene so
 * LateUpdate can unload bundles and clear scene UI, and a two-state loop in Update shows queued
 * global announcements one at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UI;
using Machikoro;

/// <summary>
/// シーンのロード終了を基準に処理を行う機能を持つ基底クラス.
/// </summary>
/// <remarks>
/// 【使用方法】HierarchyのRootに作成されている空のオブジェクト(SceneRoot)にアタッチしてください.
/// </remarks>
public class SceneBase : EngineBehaviour
{
// Const
    private const string DefaultScenePrefabKeyName = "ScenePrefab";
    private const string DefaultUiPrefabKeyName = "UiPrefab";

	//####################################################################################################################

	// Serialize

	public struct ScenePrefab
	{
		/// <summary>
		/// Wrapped prefab plus whether WaitLoadCoroutine should instantiate it once loading
		/// finishes.
		/// </summary>
		public GameObject Prefab;
		public bool InstantiatesAuto;
		public ScenePrefab(GameObject prefab, bool initiatesAuto)
		{
			Prefab = prefab;
			InstantiatesAuto = initiatesAuto;
		}
	}

	/// <summary>
	/// Left null here; when a subclass sets it, Update ticks it once per frame after startup.
	/// </summary>
	protected StateMachine stateMachine = null;

	//####################################################################################################################

	private Dictionary<string, ScenePrefab> scenePrefabMap = new Dictionary<string, ScenePrefab>();
	private Dictionary<string, ScenePrefab> uiPrefabMap = new Dictionary<string, ScenePrefab>();

	private string sceneName = string.Empty;

	/// <summary>
	/// These three fields are set by LoadLevel and consumed by LateUpdate in the same frame.
	/// </summary>
	private string nextSceneName = string.Empty;
	private bool unloadAssets = false;
	private bool unloadAll = false;

	/// <summary>
	/// シーンのロードが終了したか.
	/// </summary>
	/// <value><c>true</c> if シーンのロードが終了している; otherwise, <c>false</c>.</value>
	public bool HasPreLoaded
	{
		get; private set;
	}

	/// <summary>
	/// シーンのセットアップが終了したか.
	/// </summary>
	/// <value><c>true</c> if シーンのセットアップが終了している; otherwise, <c>false</c>.</value>
	public bool HasStarted
	{
		get; private set;
	}

	//####################################################################################################################

	private void createScenePrefabMap (Dictionary<string, ScenePrefab> destMap, PrefabData[] srcList, string defaultKeyName)
	{
		// The loop index, not a count of accepted entries, forms the default key, so a keyless
		// third element becomes "ScenePrefab2" even if earlier slots were null.
		for (int i = 0; i < srcList.Length; i++)
		{
			PrefabData item = srcList[i];
			if (item == null)
				continue;

			var key = item.Key;
			if (string.IsNullOrEmpty(key))
				key = defaultKeyName + i;

			try
			{
				// Dictionary.Add throws on a duplicate key and the exception is swallowed, so the
				// first entry with a given key wins.
				destMap.Add(key, new ScenePrefab(item.Prefab, item.InstantiatesAuto));
			}
			catch (System.Exception)
			{
			}
		}
	}

    /// <summary>
    /// ScenePrefabを取得する.
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public GameObject GetScenePrefab( string key )
    {
		try
		{
			// A missing or null key throws inside the try, so callers get null for both.
			ScenePrefab prefab = this.scenePrefabMap[key];
			return prefab.Prefab;
		}
		catch ( System.Exception )
		{
			return null;
		}
	}

	/// <summary>
	/// UIのビュー用prefabを取得する.
	/// </summary>
	/// <param name="key"></param>
	/// <returns></returns>
	public GameObject GetUiPrefab(string key)
	{
		try
		{
			ScenePrefab prefab = this.uiPrefabMap[key];
			return prefab.Prefab;
		}
		catch (System.Exception)
		{
			return null;
		}
	}

    public void LoadLevel(string sceneName)
    {
		// Unity's LoadScene switches scenes on the next frame, so LateUpdate still runs on this
		// object and performs the unload using both the old and the new scene names.
		this.unloadAssets = true;
        this.unloadAll = false;
        this.nextSceneName = sceneName;

		// A full unload is requested whenever entering or leaving the "Battle" scene.
		if (sceneName == "Battle" || SceneManager.GetActiveScene().name == "Battle")
		{
            this.unloadAll = true;
        }

        // The shortcut reset is skipped only when leaving the "SplashScreen" scene.
        if( SceneManager.GetActiveScene().name != "SplashScreen" )
        {
            ShortcutManager.Instance.ResetShortcutNextLevel();
        }

		ClearPrefabTimes();

        SceneManager.LoadScene(sceneName);
    }

	private IEnumerator Start()
	{
        // エンジンのセットアップ待ち.
        if (!Engine.IsInstanced)
        {
            // Two frames are yielded before calling Engine.Setup when no engine instance exists
            // yet.
            yield return null;
            yield return null;

			// エンジンをセットアップします.
			Engine.Setup ();
		}

		yield return new WaitUntil( () => Engine.HasSetup );

		// Memory Free
		ResourceManager.ClearCache();
		System.GC.Collect();
		yield return null;

		Engine.SetSceneBase( this );

		// シーン名を取得します.
		this.sceneName = gameObject.name;
			// The "SceneRoot" suffix is cut from the object name, so "TitleSceneRoot" yields
			// "Title".
			this.sceneName = this.sceneName.Substring( 0, this.sceneName.Length - "SceneRoot".Length );

		// ビルトインリソースのセットアップ
		yield return StartCoroutine( ResourceManager.Instance.CoSetupBuiltIn() );

		// ダウンロード済みAssetBundleの設定
		yield return AssetBundles.AssetBundleManager.SetupDownloadedBundles();

		// マスターデータのセットアップ
		if (!AppScene.NeedsCommonResourcesScene(sceneName))
		{
			// Scenes that need the common resources scene skip the master data setup here.
			yield return StartCoroutine(ResourceManager.Instance.CoSetupMasterData(false));
		}

		// マスターデータに依存するリソースのセットアップ
		if (ResourceManager.IsMasterDataReady && !AppInitializer.HasResourceManagerDependedSetup)
		{
			// The master-data-dependent setup runs at most once per app run, gated by the
			// AppInitializer flag, and only after master data is ready.
			yield return StartCoroutine(AppInitializer.CoSetupResourceManagerDepended());
		}

        // カメラのピボット位置を設定.
        MainCamera mainCamera = Engine.MainCamera;
        if (mainCamera != null)
        {
            mainCamera.CameraPivotY = 0.5f;
            mainCamera.InterpRate = 1.0f / 40;
        }

		Engine.EnvController.SetEnvMode(EnvMode.Default, true);

		yield return Resources.UnloadUnusedAssets();

		// シーン固有のリソースを先読みします.
		HasPreLoaded = false;
		// HasPreLoaded is cleared before the preload starts and set again at the end of the asset
		// map building in WaitLoadCoroutine.
		ResourceManager.PreLoadSceneAssets(this.sceneName);

		yield return StartCoroutine (WaitLoadCoroutine ());

        // Runs after every startup step, including automatic prefab creation, has finished.
        PostInit();
	}
    protected virtual void PostInit()
    {
    }

	private IEnumerator WaitLoadCoroutine ()
	{
		// リソースの読み込み待ち.
        yield return new WaitWhile( () => ResourceManager.GetBundleLoadingCount() > 0 );

        // Common UIを出力
        bool isBuiltInScene = AppScene.NeedsCommonResourcesScene(sceneName);
        if (!isBuiltInScene)
		{
			var commonUI = UIManager.Instance.GetCommonMenuUi();
			if (!commonUI.Loaded)
			{
				yield return commonUI.CreateObjectRoutine();
			}
		}

        GameObject sceneAssetsPrefab = null;
        if (!string.IsNullOrEmpty(sceneName))
        {
			// 非同期読み込み.
			ResourceWrapper req = ResourceManager.GetSceneAssetPrefabAsync(this.sceneName, isBuiltInScene);
			// Polls once per frame for the async asset, stopping either when it appears or when
			// the request reports done, so a failed load leaves the prefab null and skips map
			// creation.
			while (sceneAssetsPrefab == null)
			{
				yield return null;
				sceneAssetsPrefab = req.GetAsset<GameObject>();

				if (req.IsDone)
				{
					break;
				}
			}                 
        }

		Machikoro.MachikoroClient.DispCurrentTimeLog("GetSceneAssetPrefab() end");

		// Scene固有Assetの参照をキャッシュしておきます.
		if (sceneAssetsPrefab != null)
		{
            var sceneAssets = sceneAssetsPrefab.GetComponent<SceneAssets>();
            createScenePrefabMap(this.scenePrefabMap, sceneAssets.ScenePrefabs, DefaultScenePrefabKeyName);
            createScenePrefabMap(this.uiPrefabMap, sceneAssets.UiPrefabs, DefaultUiPrefabKeyName);
        }

		Machikoro.MachikoroClient.DispCurrentTimeLog("createScenePrefabMap() end");

		HasPreLoaded = true;

		Engine.SetupScene( );

        // Auto prefabs are created one per frame, scene prefabs before UI prefabs.
        foreach (var item in this.scenePrefabMap.Values)
        {
            if (item.InstantiatesAuto)
            {
                InstantiateScenePrefab(item.Prefab);
                yield return null;
            }
        }

        foreach (var item in this.uiPrefabMap.Values)
        {
            if (item.InstantiatesAuto)
            {
                InstantiateUiPrefab( item.Prefab, true );
                yield return null;
            }
        }

        // Setting this last opens the gate in Update, so state machine ticking and announcements
        // start only after all auto prefabs exist.
        HasStarted = true;
	}

    public void SetUpComplete()
    {
		// While a normal popup is showing, the common UI is disabled.
		if( UIManager.Instance.IsShowingPopUpWindow( PopUpWindowType.Normal ) )
		{
			UIManager.Instance.SetUIEnableState( EUITag.Common_UI, false );
		}
    }

	protected virtual void Update()
	{
		if (!Engine.HasSetup)
		{
			return;
		}
		if (!this.HasStarted)
		{
			return;
		}

		if (this.stateMachine != null)
		{
			this.stateMachine.Tick();
		}

		UpdateAnnounceState();
	}

	/// <summary>
	/// LateUpdate.
	/// </summary>
	private void LateUpdate ()
	{
		// Runs once per LoadLevel call; the flag is cleared after the unload so later frames do
		// nothing.
		if (this.unloadAssets)
		{
			// Going to the "Title" scene also resets stacked UI scenes and persistent UI and logs
			// out before the unload.
			if (this.nextSceneName == "Title")
			{
				// シーンを切り替える前にUiSceneManagerの内容を削除
				UiSceneManager.Instance.Reset();
                // 常駐UIを削除します
                UIManager.Instance.ResetPersistentUi();
                Machikoro.MachikoroClient.OnLogout();
			}

			// シーンを切り替えた時にUISceneManagerの中身をクリアしておく.
			UIManager.Instance.ClearSceneUI();


			ResourceManager.UnloadNonPersistantBundles (this.unloadAll, this.sceneName, this.nextSceneName);
			this.unloadAssets = false;
		}
	}

    protected bool IsBackButtonOn()
    {
		// 下にUIウインドウがない場合
		if (UiSceneManager.Instance.IsSceneStacked(1) == true)
			return false;

        // Unity maps the Android back button to KeyCode.Escape, and the key-up event is used so
        // one press counts once.
        if (InputManager.GetKeyUp(KeyCode.Escape))
            return true;

		return false;
	}

    protected bool IsDisableAnnounce { get; set; }
    protected void SetDisableAnnounce() { IsDisableAnnounce = true; }
    protected void ResetDisableAnnounce() { IsDisableAnnounce = false; }

    private enum AnnounceState
    {
        None,
        Announce
    }
    private AnnounceState announceState;

    private void UpdateAnnounceState()
    {
        // None waits for conditions to show an announcement; Announce waits for the window to
        // close, so only one announcement is on screen at a time.
        switch( announceState )
        {
            case AnnounceState.None:
                ExecAnnounceStateNone();
                break;
            case AnnounceState.Announce:
                ExecAnnounceStateAnnounce();
                break;
        }
    }

    private void ExecAnnounceStateNone()
    {
		// Any blocking condition returns without consuming the queue, so the announcement stays
		// queued for a later frame.
		if (IsDisableAnnounce)
			return;

		// 画面遷移中はアナウンスは出さない
		if (Engine.TransitionManager.IsReady == false)
			return;

		// UI画面が重なっていたらアナウンスは出さない
		if (UiSceneManager.Instance.IsSceneStacked(1) == true)
			return;

		// TIPS情報をアナウンスの前に出したい
		SystemUi systemUi = UIManager.Instance.GetSystemUi();
		if (systemUi == null || systemUi.TipsMenuRoot == null)
			return;

		// Tips take priority, so an announcement waits while the tips menu is showing.
		if ( systemUi.TipsMenuRoot.IsShowing() )
			return;

        ChatManager.Instance.RefreshGlobalAnnounceQueue();
        if( ChatManager.Instance.IsEmptyGlobalAnnounceQueue() ) return;

        UIManager.Instance.ShowEmergencyWindow( ChatManager.Instance.DequeueGlobalAnnounce() );
        // Moves to Announce only after a queued entry was dequeued and shown.
        announceState = AnnounceState.Announce;
    }

    private void ExecAnnounceStateAnnounce()
    {
        if(UIManager.Instance.IsShowEmergencyWindow()) return;
        announceState = AnnounceState.None;
    }
}
