/*
 * Creates, caches and looks up the game's UI objects, and routes popup, input-window and
 * emergency-message requests to them. Each Get method builds its object on the first call from a
 * prefab, keeps the found component in a field, and returns that cached value on later calls. When
 * the prefab or asset cannot be found, the Get method returns null. Objects that outlive scenes
 * are marked DontDestroyOnLoad, while ClearSceneUI drops the scene-bound references so the next
 * Get builds fresh ones. Start creates the persistent roots and fills the tag table, and
 * SetUIEnableState uses that table along with the registered UIs to switch buttons on or off.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UI;

/// <summary>
/// UI管理クラス
/// </summary>
public class UIManager : EngineSingleton<UIManager>
{
	#region [Inspector]

	// プリファブアセット参照
	public GameObject PreDownLoadPrefab = null;
	/// <summary>
	/// Cached component from the instantiated PreDownLoadPrefab. GetDownloadMenuUI fills it once
	/// and returns it afterwards.
	/// </summary>
	private DownloadMenu downloadMenu = null;

	/// <summary>
	/// Direct prefab reference for the system UI. The popup getters read their windows from the
	/// SystemUi built from this prefab, so it must be assigned before any popup is requested.
	/// </summary>
	public GameObject SystemUiPrefab = null;

	/// <summary>
	/// 各Prefabの参照を保持するため
	/// プリファブアセットをスクリプトで管理してる値たち
	/// 重複するので、ファイル名のみ記載し、シーン側のファイル名と自動連結する形を取る
	/// </summary>
	public string PopUpInputWindowSinglePrefab = null;
	/// <summary>
	/// Like the other string fields here, this holds only a name. The getters pass it to
	/// ResourceManager.LoadCommonSceneUIAsset or Engine.SceneBase.GetUiPrefab to get the actual
	/// asset.
	/// </summary>
	public string PopUpInputWindowMultiPrefab = null;
	public string GlobalMenuUiPrefab = null;
	public string CommonMenuUiPrefab = null;
	public string TitleMenuUiPrefab = null;
	public string PrologueMenuUiPrefab = null;
	public string HomeMenuUiPrefab = null;
	public string EtcMenuUiPrefab = null;
	public string TeamMenuUiPrefab = null;
	public string ShopMenuUiPrefab = null;
	public string BuildingCombinerPrefab = null;
	public string BattleMenuUiPrefab = null;
	public string BuildingDetailWindowPrefab = null;
	public string MultiBattleResumePrefab = null;
	public string BattleCardCanvasPrefab = null;
	public string BattleCardPrefab = null;
	public string TownUICanvasPrefab = null;
	
	#endregion


	#region [var]

    // システムUI
	private SystemUi systemUi = null;

	/// <summary>
	/// シングルで、どのシーンでも使う、入力系はこれ
	/// </summary>
	private PopUpInputRoot popUpInputSingleWindow = null;

	/// <summary>
	/// マルチで、どのシーンでも使う、入力系はこれ
	/// </summary>
	private PopUpInputRoot popUpInputMultiWindow = null;

	/// <summary>
	/// どのシーンでも使う共通メニュー
	/// </summary>
	private GlobalMenuUi globalMenuUi = null;

	/// <summary>
	/// シーンでつく共通メニュー
	/// void ClearCommonMenuUi()をすると消える
	/// </summary>
	private CommonMenuUi commonMenuUi = null;

	/// <summary>
	/// タイトル画面UI
	/// </summary>
	private TitleMenuUi titleMenuUi = null;

	/// <summary>
	/// プロローグ画面UI
	/// </summary>
	private PrologueMenuUi prologueMenuUi = null;

	/// <summary>
	/// ホーム画面UI
	/// </summary>
	private HomeMenuUi homeMenuUi = null;

	/// <summary>
	/// その他画面UI
	/// </summary>
	private EtcMenuUi etcMenuUi = null;

	/// <summary>
	/// チーム情報UI
	/// </summary>
	private TeamMenuUi teamMenuUi = null;

	/// <summary>
	/// ショップUI
	/// </summary>
	private ShopMenuUi shopMenuUi = null;

	/// <summary>
	/// 建物合成UI
	/// </summary>
	private BuildingCombinerUI combinerUI = null;

	/// <summary>
	/// バトル選択UI
	/// </summary>
	private BattleMenuUi battleMenuUi = null;

	/// <summary>
	/// 建物情報ウィンドウ
	/// </summary>
	private CardDetailPopup buildingWindow = null;

	/// <summary>
	/// マルチバトル再開ウィンドウ
	/// </summary>
	private MultiBattleResumeMenu multiBattleResumeMenu = null;

	/// <summary>
	/// 管理しているUIのリスト
	/// </summary>
	private List<WeakReference> managedList = new List<WeakReference>();

	/// <summary>
	/// バトルカード
	/// </summary>
	private GameObject battleCardCanvas = null;
	/// <summary>
	/// Instantiated as a child of battleCardCanvas. GetBattleCardCanvas destroys it whenever a new
	/// canvas is built, so the two always come from the same canvas.
	/// </summary>
	private BattleCard battleCard;

	/// <summary>
	/// 街UIキャンバス
	/// </summary>
	private GameObject townUICanvas = null;
	
	/// <summary>
	/// SceneUI管理用のゲームオブジェクト。
	/// </summary>
	private GameObject sceneUI = null;

	#endregion
	
	#region [TagRate設定]

	/// <summary>
	/// One enable flag per EUITag value. SetUIEnableState writes these flags, and anything reading
	/// TagSettings sees the current state.
	/// </summary>
	public struct TagSetting
	{
		public bool active;
		public EUITag enumTag;
	}
	
	// タグ有効設定
	public TagSetting[] TagSettings
	{
		// Returns the live array rather than a copy, so callers index into the same entries that
		// SetUIEnableState updates.
		get { return tagSettings; }
	}
	/// <summary>
	/// Sized from the enum length at construction. Until Start runs, every entry keeps its default
	/// values: active false and the enum's default value.
	/// </summary>
	private TagSetting[] tagSettings = new TagSetting[Utils.EnumLength<EUITag>()];
	
	#endregion

	/// <summary>
	/// Created in Start and kept across scene loads. It is null before Start has run.
	/// </summary>
	public GameObject SystemUIRoot { get; private set; }
	/// <summary>
	/// Replaced as a whole by ResetPersistentUi, so references to the previous root become
	/// destroyed objects.
	/// </summary>
	public GameObject PersistantUI { get; private set; }
	/// <summary>
	/// Lazily creates a plain "SceneUI" object that is not marked DontDestroyOnLoad. If a scene
	/// load destroys it, Unity's overloaded null check makes the getter create a new one on the
	/// next access.
	/// </summary>
	public GameObject SceneUI
	{
		get
		{
			if (sceneUI == null)
			{
				sceneUI = new GameObject("SceneUI");
			}
			
			return sceneUI;
		}
	}
	


	private void Start()
	{
		// ゲームアプリ起動中、常駐させる
		SystemUIRoot = new GameObject("SystemUI");
		EngineBehaviour.SetDontDestroyOnLoad(SystemUIRoot);

		// PersistantUIの作成
		ResetPersistentUi();

        // Builds the download menu and system UI up front. Return values are ignored; the calls
        // only fill the caches. Both calls return null without creating anything if their prefab
        // fields are unset.
        GetDownloadMenuUI();
        GetSystemUi();

		// タグ初期化
		int i = 0;
		// Entry i receives the i-th value in Enum.GetValues order. This is why each index in
		// tagSettings corresponds to one enum value, with every flag starting as active.
		foreach (var tag in Enum.GetValues(typeof(EUITag)))
		{
			tagSettings[i].active = true;
			tagSettings[i].enumTag = (EUITag)tag;
			++i;
		}

	}

	/// <summary>
	/// 特定のUiの再生成
	/// </summary>
	public void ResetPersistentUi()
	{
		// Destroying the old root also destroys everything parented under it before the new empty
		// root is created.
		if (PersistantUI != null)
		{
			DestroyObject (EngineSingleton<UIManager>.Instance.PersistantUI);
			PersistantUI = null;
		}
		
		PersistantUI = new GameObject ("PersistantUI");
		EngineBehaviour.SetDontDestroyOnLoad (PersistantUI);
	}

	/// <summary>
	/// UIマネージャー初期化
	/// </summary>
	public void InitializeUIPrefabs()
	{
		// Pre-creates the common windows in this order. GetPopUpWindowInstance comes first and
		// builds SystemUi if needed. The results are discarded, so the calls only warm the caches.
		GetPopUpWindowInstance();
		GetPopUpInputSingleWindowInstance();
		GetPopUpInputMultiWindowInstance();
		GetGlobalMenuUi();
		GetBuildingWindow();
		GetBattleCard();
	}

	// UI管理リストに追加
	public void AddToMangedList(ManagedUI ui)
	{
		// A weak reference lets a UI object be collected without unregistering. SetUIEnableState
		// prunes entries whose target is gone.
		WeakReference uiRef = new WeakReference(ui);
		managedList.Add(uiRef);
	}

	// UIボタン有効設定
	public void SetUIEnableState(EUITag tag, bool set)
	{
		for (int i = 0; i < tagSettings.Length; ++i)
		{
			// Compares underlying enum values: every tag at or below the given one is switched.
			// For example, with tags valued 0, 1 and 2, passing the tag valued 1 updates the
			// entries for 0 and 1 but leaves 2 unchanged.
			if (tagSettings[i].enumTag <= tag)
			{
				tagSettings[i].active = set;
			}
		}

		ManagedUI ui;
		// Iterates backwards so that RemoveAt(i) shifts only entries that were already visited.
		for (int i = managedList.Count - 1; 0 <= i; --i)
		{
			// Entries whose target was collected or is null are removed here rather than skipped.
			// The list therefore shrinks as UIs disappear.
			if (managedList[i].IsAlive && managedList[i].Target != null)
			{
				ui = (ManagedUI)managedList[i].Target;
				// Uses the same at-or-below rule as the tag table, so registered UIs and the tag
				// flags stay consistent.
				if (ui.Tag <= tag)
				{
					ui.SetButtonsEnable(set);
				}
			}
			else
			{
				managedList.RemoveAt(i);
			}
		}
	}


	/// 各ウィンドウ表示
	public void ShowPopUpWindow(PopUpInfo info, bool enableCloseButton = false, bool dontEnableButtons = false)
	{
		EngineBehaviour.TraceLog();

		// The system sound below plays whether or not a popup root was found.
		PopUpRoot menuRoot = GetPopUpWindowInstance();

		if (menuRoot != null)
		{
			menuRoot.ShowMenu(info, enableCloseButton, dontEnableButtons);
		}

		// 「ポップアップ...」を出します
		AudioManager.PlaySystemSound((int)Sound.SeId.SE_100, 1.0f, false);
	}

	public void ShowPopUpWindowForError(PopUpInfo info, bool enableCloseButton = false, bool dontEnableButtons = false)
	{
		EngineBehaviour.TraceLog();

		// Uses the error window from SystemUi and a different system sound from the normal popup.
		PopUpRoot menuRoot = GetErrorPopUpWindowInstance();

		if (menuRoot != null)
		{
			menuRoot.ShowMenu(info, enableCloseButton, dontEnableButtons);
		}

		// 「ポップアップ...エラー」を出します
		AudioManager.PlaySystemSound((int)Sound.SeId.SE_02, 1.0f, false);
	}

	public void ShowPopUpWindowForTutorial(PopUpInfo info, bool enableCloseButton = false, bool dontEnableButtons = false)
	{
		EngineBehaviour.TraceLog();

		PopUpRoot menuRoot = GetTutorialPopUpWindowInstance();

		if (menuRoot != null)
		{
			menuRoot.ShowMenu(info, enableCloseButton, dontEnableButtons);
		}

		// 「ポップアップ...」を出します
		AudioManager.PlaySystemSound((int)Sound.SeId.SE_100, 1.0f, false);
	}

	/// <summary>
	/// Maps a window type to its PopUpRoot. Unknown types return null, which makes the query
	/// methods below fall back to doing nothing, false, or EButtonID.None.
	/// </summary>
	public PopUpRoot GetPopUpRoot(PopUpWindowType windowType)
	{
		switch (windowType)
		{
			case PopUpWindowType.Normal:
				return GetPopUpWindowInstance();
            
			case PopUpWindowType.Tutorial:
				return GetTutorialPopUpWindowInstance();
            
			case PopUpWindowType.Error:
				return GetErrorPopUpWindowInstance();

			default:
				return null;
		}		
	}

	public void SetPopWindowText(string text, PopUpWindowType windowType = PopUpWindowType.Normal)
	{
		PopUpRoot target = GetPopUpRoot(windowType);

		if (target != null)
		{
			target.SetText(text);
		}
	}

	public void ClosePopUpWindow(PopUpWindowType windowType = PopUpWindowType.Normal)
	{
		EngineBehaviour.TraceLog();

		PopUpRoot target = GetPopUpRoot(windowType);

		if (target != null)
		{
			target.CloseMenu();
		}
	}

	public bool IsShowingPopUpWindow(PopUpWindowType windowType = PopUpWindowType.Normal)
	{
		PopUpRoot target = GetPopUpRoot(windowType);

		if (target != null)
		{
			return target.IsShowing;
		}

		return false;
	}

	public bool IsShowingToUiPopUpWindow(PopUpWindowType windowType = PopUpWindowType.Normal)
	{
		PopUpRoot target = GetPopUpRoot(windowType);

		if (target != null)
		{
			return target.IsShowingToUi;
		}

		return false;
	}

	public EButtonID GetPopUpWindowButtonID(PopUpWindowType windowType = PopUpWindowType.Normal)
	{
		PopUpRoot target = GetPopUpRoot(windowType);

		// Returns None both when no window exists and when no button has been pressed yet, so
		// callers cannot tell those two cases apart.
		if (target != null && target.PressedButton != null)
		{
			return target.PressedButton.ButtonID;
		}

		return EButtonID.None;
	}

	/// 入力ウィンドウ
	public void ShowPopUpInputWindow(bool isSingleLine, PopUpInputInfo info, bool enableCloseButton = false)
	{
		EngineBehaviour.TraceLog();

		PopUpInputRoot menuRoot;
		
		// The single-line and multi-line input windows are separate cached instances, so each
		// keeps its own state, text and pressed button.
		if (isSingleLine)
		{
			menuRoot = GetPopUpInputSingleWindowInstance();
		}
		else
		{
			menuRoot = GetPopUpInputMultiWindowInstance();
		}

		if (menuRoot != null)
		{
			menuRoot.ShowMenu(info, enableCloseButton);
		}

		// 「ポップアップ...」を出します
		AudioManager.PlaySystemSound((int)Sound.SeId.SE_100, 1.0f, false);
	}

	public bool IsShowingPopUpInputWindow(bool isSingleLine)
	{
		PopUpInputRoot menuRoot;
		
		if (isSingleLine)
		{
			menuRoot = GetPopUpInputSingleWindowInstance();
		}
		else
		{
			menuRoot = GetPopUpInputMultiWindowInstance();
		}
		
		if (menuRoot != null)
		{
			return menuRoot.IsShowing;
		}
		
		return false;
	}

	public EButtonID GetPopUpInputWindowButtonID(bool isSingleLine)
	{
		PopUpInputRoot menuRoot;
		
		if (isSingleLine)
		{
			menuRoot = GetPopUpInputSingleWindowInstance();
		}
		else
		{
			menuRoot = GetPopUpInputMultiWindowInstance();
		}
		
		if (menuRoot != null && menuRoot.PressedButton != null)
		{
			return menuRoot.PressedButton.ButtonID;
		}
		
		return EButtonID.None;
	}

	// 入力値取得
	public string GetPopupInputWindowText(bool isSingleLine)
	{
		PopUpInputRoot menuRoot;
		
		if (isSingleLine)
		{
			menuRoot = GetPopUpInputSingleWindowInstance();
		}
		else
		{
			menuRoot = GetPopUpInputMultiWindowInstance();
		}
		
		if (menuRoot != null)
		{
			return menuRoot.GetInputText();
		}
		
		// Null means no input window could be built, which is not the same as an empty input.
		return null;
	}

	// 緊急メッセージ
	public void ShowEmergencyWindow(string text)
	{
		SystemUi system = GetSystemUi();
		// Stays null when either the SystemUi or its emergency root is missing. Each emergency
		// method then returns early, or returns false, without error.
		EmergencyWindowMenu emergencyRoot = (system == null) ? null : system.EmergencyWindowRoot;

		if (emergencyRoot == null)
		{
		    return;
		}

		emergencyRoot.SetText(text);
		// The display duration comes from the client game config rather than from a parameter.
		emergencyRoot.ShowMenu(Machikoro.MachikoroClient.GameConfig.EmergencyChatViewTime);
	}

	// 緊急メッセージを邪魔された時用
	// アニメーションをスキップして消す
	public void HideEmergencyWindow(bool isForce = false)
	{
		SystemUi system = GetSystemUi();
		EmergencyWindowMenu emergencyRoot = (system == null) ? null : system.EmergencyWindowRoot;

		if (emergencyRoot == null)
		{
		    return;
		}

		emergencyRoot.HideMenu(isForce);
	}

	// 緊急メッセージを表示中かどうか？
	public bool IsShowEmergencyWindow()
	{
		SystemUi system = GetSystemUi();
		EmergencyWindowMenu emergencyRoot = (system == null) ? null : system.EmergencyWindowRoot;

		if (emergencyRoot == null)
		{
		    return false;
		}

		return emergencyRoot.IsActive();
	}

    /// <summary>
    /// 起動画面UI取得
    /// </summary>
    public DownloadMenu GetDownloadMenuUI()
    {
        if (downloadMenu == null)
        {
            // Without the prefab reference nothing is created and null is returned. A later call
            // retries once the field is assigned.
            if (PreDownLoadPrefab == null)
            {
                return null;
            }
            
            // The returned object is the instantiated root, and the DownloadMenu component is
            // searched for anywhere beneath it. The root itself is then kept across scenes.
            GameObject preDownLoadActive = EngineBehaviour.InstantiateSystemUiPrefab(PreDownLoadPrefab);
            downloadMenu = preDownLoadActive.GetComponentInChildren<DownloadMenu>();
            EngineBehaviour.SetDontDestroyOnLoad(preDownLoadActive);
        }

        return downloadMenu;
    }

    /// 各ウィンドウ
    public SystemUi GetSystemUi()
    {
        if (systemUi == null)
        {
            if (SystemUiPrefab == null)
            {
            	return null;
            }
			
            GameObject activeSystemUi = EngineBehaviour.InstantiateSystemUiPrefab(SystemUiPrefab);
            systemUi = activeSystemUi.GetComponentInChildren<SystemUi>();
            EngineBehaviour.SetDontDestroyOnLoad(activeSystemUi);
        }

        return systemUi;
    }

    public PopUpRoot GetPopUpWindowInstance()
    {
        // Dereferences GetSystemUi() directly, so SystemUiPrefab must be assigned. Otherwise
        // GetSystemUi returns null and this call throws.
        return GetSystemUi().PopUpWindowUi;
    }

    public PopUpRoot GetErrorPopUpWindowInstance()
    {
        return GetSystemUi().ErrorPopUpWindowUi;
    }

    public PopUpRoot GetTutorialPopUpWindowInstance()
    {
        return GetSystemUi().ErrorPopUpWindowUi;
    }

    /// 入力ウィンドウ
    public PopUpInputRoot GetPopUpInputSingleWindowInstance()
    {
        if (popUpInputSingleWindow == null)
        {
            // Common-scene assets are loaded through ResourceManager. The built instance is kept
            // across scenes and reused for every later request.
            GameObject asset = ResourceManager.LoadCommonSceneUIAsset(PopUpInputWindowSinglePrefab);

            if (asset == null)
            {
            	return null;
            }
			
			GameObject popUpInputSingleRoot = EngineBehaviour.InstantiateUiPrefab(asset, false);
			popUpInputSingleWindow = popUpInputSingleRoot.GetComponentInChildren<PopUpInputRoot>();
			
			EngineBehaviour.SetDontDestroyOnLoad(popUpInputSingleRoot);
        }

        return popUpInputSingleWindow;
    }

    public PopUpInputRoot GetPopUpInputMultiWindowInstance()
    {
        if (popUpInputMultiWindow == null)
        {
            GameObject asset = ResourceManager.LoadCommonSceneUIAsset(PopUpInputWindowMultiPrefab);

            if (asset == null)
            {
            	return null;
            }
			
			GameObject popUpInputMultiRoot = EngineBehaviour.InstantiateUiPrefab(asset, false);
			popUpInputMultiWindow = popUpInputMultiRoot.GetComponentInChildren<PopUpInputRoot>();

			EngineBehaviour.SetDontDestroyOnLoad(popUpInputMultiRoot);
        }

        return popUpInputMultiWindow;
    }
    
	/// <summary>
	/// どのシーンでも使う共通メニュー
	/// </summary>
	public GlobalMenuUi GetGlobalMenuUi()
	{
		// Built once and kept across scenes. ClearSceneUI only hides it, so the same instance is
		// reused after scene changes.
		if (globalMenuUi == null)
		{
			GameObject asset = ResourceManager.LoadCommonSceneUIAsset(GlobalMenuUiPrefab);

			if (asset == null)
			{
				return null;
			}

			GameObject globalMenuUiRoot = EngineBehaviour.InstantiateUiPrefab(asset, false);
			globalMenuUi = globalMenuUiRoot.GetComponentInChildren<GlobalMenuUi>();
			
			EngineBehaviour.SetDontDestroyOnLoad(globalMenuUiRoot);
		}
		
		return globalMenuUi;
	}

	/// <summary>
	/// シーンでつくメニュー
	/// </summary>
	public CommonMenuUi GetCommonMenuUi()
	{
		if (commonMenuUi == null)
		{
			GameObject asset = ResourceManager.LoadCommonSceneUIAsset(CommonMenuUiPrefab);

			if (asset == null)
			{
				return null;
			}
			
			GameObject commonMenuUiRoot = EngineBehaviour.InstantiateUiPrefab (asset, false);
			commonMenuUi = commonMenuUiRoot.GetComponentInChildren<CommonMenuUi>();
			
			EngineBehaviour.SetDontDestroyOnLoad(commonMenuUiRoot);
		}

		return commonMenuUi;
	}

	/// <summary>
	/// KillObjects runs before the object is destroyed. Nulling the field makes the next
	/// GetCommonMenuUi instantiate a fresh menu from the asset.
	/// </summary>
	public void ClearCommonMenuUi()
	{
		if (commonMenuUi != null)
		{
			commonMenuUi.KillObjects();
			DestroyObject(commonMenuUi.gameObject);

			commonMenuUi = null;
		}
	}

	/// <summary>
	/// 建物情報ウィンドウの取得
	/// </summary>
	public CardDetailPopup GetBuildingWindow()
	{
		if (buildingWindow == null)
		{
			GameObject asset = ResourceManager.LoadCommonSceneUIAsset(BuildingDetailWindowPrefab);

			if (asset == null)
			{
				return null;
			}

			GameObject buildingWindowHolder = EngineBehaviour.InstantiateUiPrefab(asset, false);
			// Searches inactive children too and takes the first match. The prefab must therefore
			// contain a CardDetailPopup, or the index throws.
			buildingWindow = buildingWindowHolder.GetComponentsInChildren<CardDetailPopup>(true)[0];            

			EngineBehaviour.SetDontDestroyOnLoad(buildingWindowHolder);
		}

		return buildingWindow;
	}

    /// <summary>
    /// バトルカードのキャンパス取得
    /// </summary>
	public GameObject GetBattleCardCanvas()
	{
		if (battleCardCanvas == null)
		{
			GameObject asset = ResourceManager.LoadCommonSceneUIAsset(BattleCardCanvasPrefab);

			if (asset == null)
			{
				return null;
			}

			battleCardCanvas = EngineBehaviour.InstantiateUiPrefab(asset, false);
            EngineBehaviour.SetDontDestroyOnLoad(battleCardCanvas);

            // A card created under an earlier canvas is destroyed here. GetBattleCard then
            // recreates it under this new canvas.
            if (battleCard != null)
            {
                DestroyObject(battleCard.gameObject);
                battleCard = null;
            }
		}

        return this.battleCardCanvas;
	}

    public BattleCard GetBattleCard()
	{
        // Ensures the parent canvas exists before the card is instantiated under it. Calling
        // GetBattleCardCanvas here can also destroy a stale card.
        if (battleCardCanvas == null)
        {
            GetBattleCardCanvas();
        }

		if (battleCard == null)
		{
			GameObject asset = ResourceManager.LoadCommonSceneUIAsset(BattleCardPrefab);

			// The card is parented to battleCardCanvas through InstantiatePrefab and then marked
			// to survive scene loads on its own.
			GameObject battleCardInstance = EngineBehaviour.InstantiatePrefab(asset, battleCardCanvas, false);
			battleCard = battleCardInstance.GetComponentInChildren<BattleCard>();
			EngineBehaviour.SetDontDestroyOnLoad(battleCard.gameObject);
		}

		return battleCard;
	}

	/// <summary>
	/// 街UIキャンバスの取得
	/// </summary>
	public GameObject GetTownUICanvas()
	{
		if (townUICanvas == null)
		{
			GameObject asset = ResourceManager.LoadCommonSceneUIAsset(TownUICanvasPrefab);

			if (asset == null)
			{
				return null;
			}
			
			// Unlike the common assets above, the town canvas is not marked DontDestroyOnLoad.
			// ClearSceneUI forgets it so it can be rebuilt.
			townUICanvas = EngineBehaviour.InstantiateUiPrefab(asset, true);
		}

		return townUICanvas;
	}

	/// <summary>
	/// ショップメニューUi取得
	/// </summary>
	public ShopMenuUi GetShopMenuUi()
	{
		if (shopMenuUi == null)
		{
			// Loaded from the current scene's prefab table, yet kept across scenes. ClearSceneUI
			// only hides it instead of dropping it.
			GameObject asset = Engine.SceneBase.GetUiPrefab(ShopMenuUiPrefab);

			if (asset == null)
			{
				return null;
			}
			
			GameObject shopMenuUiRoot = EngineBehaviour.InstantiateUiPrefab(asset, false);
			shopMenuUi = shopMenuUiRoot.GetComponentInChildren<ShopMenuUi>();

			EngineBehaviour.SetDontDestroyOnLoad(shopMenuUiRoot);
		}

		return shopMenuUi;
	}

	/// <summary>
	/// バトル選択UI
	/// </summary>
	public BattleMenuUi GetBattleMenuUi()
	{
		if (battleMenuUi == null)
		{
			GameObject asset = Engine.SceneBase.GetUiPrefab(BattleMenuUiPrefab);

			if (asset == null)
			{
				return null;
			}
			
			// Scene-bound: the object is not marked DontDestroyOnLoad, and ClearSceneUI nulls this
			// reference so the next call builds from the new scene's prefab.
			GameObject battleMenuUiRoot = EngineBehaviour.InstantiateUiPrefab(asset, true);
			
			battleMenuUi = battleMenuUiRoot.GetComponentInChildren<BattleMenuUi>();
		}

		return battleMenuUi;
	}

	/// <summary>
	/// タイトル画面UI取得
	/// </summary>
	public TitleMenuUi GetTitleMenuUi()
	{
		if (titleMenuUi == null)
		{
			GameObject asset = Engine.SceneBase.GetUiPrefab(TitleMenuUiPrefab);

			if (asset == null)
			{
				return null;
			}
			
			GameObject titleMenuUiRoot = EngineBehaviour.InstantiateUiPrefab(asset, true);
			titleMenuUi = titleMenuUiRoot.GetComponentInChildren<TitleMenuUi>();
		}

		return titleMenuUi;
	}

	/// <summary>
	/// プロローグ画面UI取得
	/// </summary>
	public PrologueMenuUi GetPrologueMenuUi()
	{
		if (prologueMenuUi == null)
		{
			GameObject asset = Engine.SceneBase.GetUiPrefab(PrologueMenuUiPrefab);

			if (asset == null)
			{
				return null;
			}

			GameObject menuUi = EngineBehaviour.InstantiateUiPrefab(asset, true);
			prologueMenuUi = menuUi.GetComponentInChildren<PrologueMenuUi>();
		}

		return prologueMenuUi;
	}

	/// <summary>
	/// その他画面
	/// </summary>
	public EtcMenuUi GetETCMenuUi()
	{
		if (etcMenuUi == null)
		{
			GameObject asset = Engine.SceneBase.GetUiPrefab(EtcMenuUiPrefab);

			if (asset == null)
			{
				return null;
			}
			
			GameObject etcMenuUiRoot = EngineBehaviour.InstantiateUiPrefab(asset, true);
			etcMenuUi = etcMenuUiRoot.GetComponentInChildren<EtcMenuUi>();
		}

		return etcMenuUi;
	}

	/// <summary>
	/// チーム情報UI
	/// </summary>
	public TeamMenuUi GetTeamMenuUi()
	{
		if (teamMenuUi == null)
		{
			GameObject asset = Engine.SceneBase.GetUiPrefab(TeamMenuUiPrefab);

			if (asset == null)
			{
				return null;
			}

			GameObject teamMenuUiRoot = EngineBehaviour.InstantiateUiPrefab(asset, true);
			teamMenuUi = teamMenuUiRoot.GetComponentInChildren<TeamMenuUi>();
		}

		return teamMenuUi;
	}

	/// <summary>
	/// ホーム画面UI取得
	/// </summary>
	public HomeMenuUi GetHomeMenuUi()
	{
		if (homeMenuUi == null)
		{
			GameObject asset = Engine.SceneBase.GetUiPrefab(HomeMenuUiPrefab);

			if (asset == null)
			{
				return null;
			}

			GameObject homeMenuUiRoot = EngineBehaviour.InstantiateUiPrefab(asset, true);
			homeMenuUi = homeMenuUiRoot.GetComponentInChildren<HomeMenuUi>();
		}

		return homeMenuUi;
	}

	public BuildingCombinerUI GetCombinerUI()
	{
		if (combinerUI == null)
		{
			GameObject asset = Engine.SceneBase.GetUiPrefab(BuildingCombinerPrefab);
			
			if (asset == null)
			{
				return null;
			}

			GameObject combinerUiRoot = EngineBehaviour.InstantiateUiPrefab(asset, true);

			combinerUI = combinerUiRoot.GetComponentInChildren<BuildingCombinerUI>();
		}

		return combinerUI;
	}

	public MultiBattleResumeMenu GetMultiBattleResumeMenu()
	{
		if (multiBattleResumeMenu == null)
		{
			GameObject asset = Engine.SceneBase.GetUiPrefab(MultiBattleResumePrefab);
			
			if (asset == null)
			{
				return null;
			}
			
			GameObject multiBattleResumeRoot = EngineBehaviour.InstantiateUiPrefab(asset, true);
			
			// Includes inactive children and takes the first match. The prefab must contain a
			// MultiBattleResumeMenu, or the index throws.
			multiBattleResumeMenu = multiBattleResumeRoot.GetComponentsInChildren<MultiBattleResumeMenu>(true)[0];
		}
		
		return multiBattleResumeMenu;
	}
    
	/// <summary>
	/// シーンよってくるやつらの解除
	/// </summary>
	public void ClearSceneUI()
	{
		// Only forgets these references; nothing is destroyed here. Each matching Get call
		// instantiates a new object afterwards.
		if(battleMenuUi != null)
		{
			battleMenuUi = null;
		}

		if(titleMenuUi != null)
		{
			titleMenuUi = null;
		}

		if(teamMenuUi != null)
		{
			teamMenuUi = null;
		}

		if(homeMenuUi != null)
		{
			homeMenuUi = null;
		}

		if(combinerUI != null)
		{
			combinerUI = null;
		}

		if(townUICanvas != null)
		{
			townUICanvas = null;
		}

		// The persistent menus are hidden rather than dropped, so the same instances are reused in
		// the next scene.
		if(globalMenuUi != null)
		{
			globalMenuUi.Hide(true);
		}

		if(commonMenuUi != null)
		{
			commonMenuUi.Hide(true);
		}

		if (shopMenuUi != null)
		{
			shopMenuUi.Hide();
		}

		if(buildingWindow != null)
		{
			buildingWindow.HideMenu();
		}
	}
}
