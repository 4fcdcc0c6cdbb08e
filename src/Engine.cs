/*
 * Singleton root object that boots the app. Its Start sets frame rate and orientation, picks an
 * Android asset bundle type from texture support and records the supported formats. It then spawns
 * manager and engine prefabs under child groups, looks up the cameras and transition canvas by
 * tag, and calls AppInitializer before setting hasSetup. Most static properties forward to
 * Instance, so camera, mask and canvas values are only valid after Start. SetupScene re-enables
 * both cameras and finds or creates the scene root. UiCameraOff and ResetUiCameraCulling switch
 * between a transition-only UI mask and the saved default.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Engine : EngineSingleton<Engine>
{
    private AssetBundleType assetBundleType;
    private TextureFormat[] supportedTextureFormats;

    public GameObject[] ManagerPrefabs;
    public GameObject[] EnginePrefabs;
    public GameObject[] DebugPrefabs;

    private EnvironmentController envController;
    private MainCamera mainCamera;
    private Camera uiCamera;
    /// <summary>
    /// Captured once in Start. ResetUiCameraCulling restores it, and UiCameraOff compares against
    /// it.
    /// </summary>
    private int defaultUiCameraMask;

    private bool hasSetup = false;

    private GameObject managerParent;
    private GameObject sceneParent;
    private GameObject debugParent;

    private GameObject transitionCanvas;

    private GameObject sceneRoot;
    private SceneBase sceneBase;

    private int UpdateCount = 0;

    public static int InitialScreenHeight;
    public static int InitialScreenWidth;

    public static string OperatingSystem { get { return SystemInfo.operatingSystem; } }
    public static AssetBundleType AssetBundleType { get { return Instance.assetBundleType; } }
    public static TextureFormat[] SupportedTextureFormats { get { return Instance.supportedTextureFormats; } }

    public static string Lang { get { return Application.systemLanguage.ToString(); } }

    public static bool HasSetup { get { return Instance.hasSetup; } }
    public static TransitionManager TransitionManager { get { return TransitionManager.Instance; } }
    public static ScreenManager ScreenManager { get { return ScreenManager.Instance; } }
    public static EnvironmentController EnvController { get { return Instance.envController; } }
    public static MainCamera MainCamera { get { return Instance.mainCamera; } }
    public static Camera UiCamera { get { return Instance.uiCamera; } }
    public static int DefaultUiCameraMask { get { return Instance.defaultUiCameraMask; } }

    public static void UiCameraOff()
    {
		// Only rewrites the mask while it still equals the default, so repeated calls leave an
		// already reduced mask alone.
		if (Engine.UiCamera.cullingMask == Engine.DefaultUiCameraMask)
		{
			int shadowTextureLayer = LayerMask.NameToLayer("TransitionUI");
            UiCamera.cullingMask = 0;
            // The & 31 keeps the shift within 0 to 31. NameToLayer returns -1 for an unknown name,
            // which masks to layer 31.
            UiCamera.cullingMask |= 1 << (shadowTextureLayer & 31);
        }

        if (MainCamera.Camera.enabled)
        {
            MainCamera.Camera.enabled = false;
        }
	}

	public static void ResetUiCameraCulling()
	{
		// While DisableMainCamera is true, a reset leaves the main camera off and only restores
		// the UI mask.
		if (!MainCamera.Camera.enabled && !DisableMainCamera)
		{
			MainCamera.Camera.enabled = true;
		}
		Engine.UiCamera.cullingMask = Engine.DefaultUiCameraMask;
	}

    public static void SetEnbaleMainCamera(bool enable)
    {
        Engine.MainCamera.SetActiveCamera(enable);
    }

	public static bool DisableMainCamera { get; set; }

    public static GameObject GameObject { get { return Instance.gameObject; } }
    public static GameObject TransitionCanvas { get { return Instance.transitionCanvas; } }
	public static GameObject SceneRoot { get { return Instance.sceneRoot; } }
    public static SceneBase SceneBase { get { return Instance.sceneBase; } }

    /// <summary>
    /// Both properties return Time.deltaTime, so callers get identical values.
    /// </summary>
    public static float RealDeltaTime { get { return Time.deltaTime; } }
    public static float GameDeltaTime { get { return Time.deltaTime; } }

    public static void Setup()
    {
        CreateInstance();
    }

    public static void SetupScene()
    {
        Instance.setupLevel();
    }

    public static void SetSceneBase( SceneBase scene )
    {
        Instance.setSceneBase( scene );
    }

    private void Start()
    {
        Application.targetFrameRate = 30;
        // The long tick count is cast to int, which keeps only its low 32 bits as the seed.
        UnityEngine.Random.seed = (int) DateTime.Now.Ticks;

        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;

        // Preference order is ATC, then DXT5, then PVRTC, and ATC is also the fallback when none
        // is supported.
        if (SystemInfo.SupportsTextureFormat(TextureFormat.ATC_RGBA8)) {
            assetBundleType = AssetBundleType.AndroidAtc;
        } else if (SystemInfo.SupportsTextureFormat(TextureFormat.DXT5)) {
            assetBundleType = AssetBundleType.AndroidDxt;
        } else if (SystemInfo.SupportsTextureFormat(TextureFormat.PVRTC_RGBA4)) {
            assetBundleType = AssetBundleType.AndroidPvr;
        } else {
            assetBundleType = AssetBundleType.AndroidAtc;
        }

        List<TextureFormat> supportedTextureFormatsList = new List<TextureFormat>();
        TextureFormat[] textureFormats = (TextureFormat[]) Enum.GetValues(typeof(TextureFormat));
        for (int i = 0; i < textureFormats.SafeLength(); i++) {
            TextureFormat textureFormat = textureFormats[i];
            // Skips any member with a negative value before querying the device.
            if (((int)textureFormat) >= 0 && SystemInfo.SupportsTextureFormat(textureFormat)) {
                supportedTextureFormatsList.Add(textureFormat);
            }
        }
        supportedTextureFormats = supportedTextureFormatsList.ToArray();

        QualityManager.PrintSystemInfo();

        Application.runInBackground = true;

        InitialScreenHeight = Screen.height;
        InitialScreenWidth = Screen.width;

        managerParent = new GameObject("Managers");
        sceneParent = new GameObject("Scene");
        debugParent = new GameObject("Debug");

        // The three groups become children of the engine object, so they share its lifetime.
        managerParent.transform.parent = this.transform;
        sceneParent.transform.parent = this.transform;
        debugParent.transform.parent = this.transform;

        // A null array is skipped. A null entry produces nothing, because InstantiatePrefab
        // returns null for it.
        if (ManagerPrefabs != null)
        {
            GameObject prefab = managerParent;
            foreach (GameObject entity in ManagerPrefabs)
            {
                InstantiatePrefab(entity, prefab);
            }
        }

        if (EnginePrefabs != null)
        {
            GameObject prefab = sceneParent;
            foreach (GameObject entity in EnginePrefabs)
            {
                InstantiatePrefab(entity, prefab);
            }
        }

        // These lookups run after the prefabs exist, so tagged objects created by them can be
        // found. If no object has a camera tag, the lookup returns null, GetComponent throws, and
        // hasSetup stays false.
        envController = FindObjectOfType<EnvironmentController>();
		GameObject camera = GameObject.FindGameObjectWithTag(Tag.MainCamera);
		mainCamera = camera.GetComponent<MainCamera>();
		camera = GameObject.FindGameObjectWithTag(Tag.UiCamera);
		uiCamera = camera.GetComponent<Camera>();
		transitionCanvas = GameObject.FindGameObjectWithTag(Tag.TransitionCanvas);
		defaultUiCameraMask = uiCamera.cullingMask;

        AppInitializer.Initialize();
        // Set last, so HasSetup reports true only after AppInitializer has returned.
        hasSetup = true;
    }

    private void setupLevel()
    {
        mainCamera.Camera.enabled = true;
        uiCamera.enabled = true;
        sceneRoot = GameObject.FindGameObjectWithTag(Tag.SceneRoot);
        // Reuses an existing object tagged SceneRoot, or creates one with that name and tag.
        if (sceneRoot == null) {
            sceneRoot = new GameObject(Tag.SceneRoot);
            sceneRoot.tag = Tag.SceneRoot;
        }
    }

    private void setSceneBase(SceneBase scene)
    {
        sceneBase = scene;
    }

    private void Update()
    {
        // Post-increment makes count 0 only on the first frame, so TraceLog runs once.
        int count = UpdateCount++;
        if (count == 0)
        {
            EngineBehaviour.TraceLog();
        }
    }

    private static string GetGlExtensions()
    {
        string ext = string.Empty;
        return ext;
    }

    private static string persistentDataPath_;

    public static string persistentDataPath
    {
        get
        {
            // The activity's canonical files directory is resolved once and reused on later reads.
            if (persistentDataPath_ == null)
            {
                using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject objActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        using (AndroidJavaObject filesDir = objActivity.Call<AndroidJavaObject>("getFilesDir")) {
                            persistentDataPath_ = filesDir.Call<string>("getCanonicalPath");
                        }
                    }
                }
            }

            // If the Java lookup produced null, the property falls back to Unity's path and tries
            // the lookup again on the next read.
            if (persistentDataPath_ == null)
            {
                return Application.persistentDataPath;
            }
            else
            {
                return persistentDataPath_;
            }
        }
    }
}
