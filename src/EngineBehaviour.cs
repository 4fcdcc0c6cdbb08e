/*
 * Base MonoBehaviour for game components. It adds prefab instantiation under engine parents,
 * lookups of objects whose names match enum members, angle normalization, one-shot sounds and
 * button wiring. RegisterButton adds a button to BatchUpdateManager and routes its six events to
 * virtual handlers. Those handlers swallow input while the transition manager is not ready and
 * otherwise mostly forward to UiSceneManager. Subclasses override the handlers to react to their
 * own buttons.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using System.Diagnostics;
using System.Collections.Generic;
using UI;

public class EngineBehaviour : MonoBehaviour
{
    private GameObject cachedGameObject;
    public AudioSource AudioSource { get; set; }
    public GameObject CachedGameObject
    {
        get
        {
            // Filled lazily on first read. Unity's null check also treats a destroyed object as
            // null, which triggers a refetch.
            if (cachedGameObject == null) {
                cachedGameObject = gameObject;
            }
            return cachedGameObject;
        }
    }

    private class PrefabLog
    {
        public string name;
        public int count;
        public double time;

        public class ParentInfo
        {
            public string name;
            public int count;
        }

        public Dictionary<string, ParentInfo> parentList;
    }

    private static Dictionary<string, PrefabLog> prefabTimes = new Dictionary<string, PrefabLog>();
    private static float logCutoff = 0.05f;

    public virtual void BatchUpdate() { }

    public I GetInterfaceComponent<I>() where I : class
    {
        // GetComponent with an interface type returns a component implementing it, and the as cast
        // yields null when there is none.
        return this.GetComponent(typeof(I)) as I;
    }

	/// <summary>
	/// Scans every active MonoBehaviour in the loaded scenes, so the cost grows with the scene size
	/// and inactive objects are not found.
	/// </summary>
	public static List<I> FindObjectsOfInteface<I>() where I : class
    {
        MonoBehaviour[] objs = (UnityEngine.Object.FindObjectsOfType<MonoBehaviour>());
        List<I> list = new List<I>();
        foreach (MonoBehaviour obj in objs) {
            I _interface = obj as I;
            if (_interface != null) {
                list.Add(_interface);
            }
        }
        return list;
    }

    public static GameObject InstantiatePrefab(GameObject prefab)
    {
        return InstantiatePrefab(prefab, null);
    }

    /// <summary>
    /// Before SetupScene has assigned SceneRoot, the parent is null and the instance stays at the
    /// hierarchy root.
    /// </summary>
    public static GameObject InstantiateScenePrefab(GameObject prefab)
    {
        return InstantiatePrefab(prefab, Engine.SceneRoot);
    }

    public static GameObject InstantiateSystemUiPrefab(GameObject prefab)
    {
		return InstantiatePrefab(prefab, UIManager.Instance.SystemUIRoot);
    }

    public static GameObject InstantiateUiPrefab(GameObject prefab)
    {
        return InstantiateUiPrefab(prefab, true);
    }

    public static GameObject InstantiateUiPrefab(GameObject prefab, bool sceneUI)
    {
        if (sceneUI) {
            return InstantiatePrefab(prefab, UIManager.Instance.SceneUI);
        }
        else {
            return InstantiatePrefab(prefab, UIManager.Instance.PersistantUI);
        }
    }

    public static float GameDeltaTime { get { return Engine.GameDeltaTime; } }

    public static void ClearPrefabTimes()
    {
    }

    /// <summary>
    /// Returns null for a null prefab. A null parent leaves the instance unparented. With
    /// worldPositionStays true, the instance keeps its world position when reparented.
    /// </summary>
    public static GameObject InstantiatePrefab(GameObject prefab, GameObject parent, bool worldPositionStays = true)
    {
        GameObject obj = null;
        if (prefab != null) {
            obj = (GameObject) Instantiate(prefab);
            if (parent != null) {
                obj.transform.SetParent(parent.transform, worldPositionStays);
            }
        }
        return obj;
    }

    /// <summary>
    /// Looks up enum values 0 through EnumLength-1 by name, so it assumes a contiguous, zero-based,
    /// int-backed enum. A value with no name turns into its digits. A name that GameObject.Find
    /// cannot locate leaves a null slot.
    /// </summary>
    public GameObject[] FindGameObjectsByEnum<Enum>()
    {
        int length = Utils.EnumLength<Enum>();
        GameObject[] objects = new GameObject[length];

        for (int i = 0; i < length; i++)
        {
            string path = ((Enum)(object)i).ToString();
            GameObject obj = GameObject.Find(path);
            objects[i] = obj;
        }

		return objects;
    }

    public T[] FindComponentsByEnum<Enum, T>() where T : Behaviour
    {
        int length = Utils.EnumLength<Enum>();
        T[] components = new T[length];

        for (int i = 0; i < length; i++)
        {
            string path = ((Enum)(object)i).ToString();
            GameObject obj = GameObject.Find(path);
            // Unlike FindGameObjectsByEnum, a missing object throws here when GetComponent is
            // called on null.
            components[i] = obj.GetComponent<T>();
        }

        return components;
    }

    /// <summary>
    /// Checks direct children first, then recurses depth-first into each child in order, so a
    /// shallower match wins over deeper ones. It returns null when there is no match.
    /// </summary>
    public static GameObject FindGameObjectInChildren(GameObject obj, string name)
    {
        Transform child = obj.transform.FindChild(name);
        if (child != null)
        {
            return child.gameObject;
        }

        foreach (Transform t in obj.transform)
        {
            GameObject g = FindGameObjectInChildren(t.gameObject, name);
            if (g != null)
            {
                return g;
            }
        }

        return null;
    }

    public GameObject FindGameObjectInChildren(string name)
    {
        return FindGameObjectInChildren(gameObject, name);
    }

    /// <summary>
    /// Same enum-name scheme as FindGameObjectsByEnum, but searches only below this object.
    /// </summary>
    public GameObject[] FindGameObjectsInChildrenByEnum<Enum>()
    {
        int length = Utils.EnumLength<Enum>();
        GameObject[] objects = new GameObject[length];

        for (int i = 0; i < length; i++)
        {
            string path = ((Enum)(object)i).ToString();
            objects[i] = FindGameObjectInChildren(this.gameObject, path);
        }

        return objects;
    }

    public T[] FindComponentsInChildrenByEnum<Enum, T>() where T : Behaviour
    {
        int length = Utils.EnumLength<Enum>();
        T[] components = new T[length];

        for (int i = 0; i < length; i++)
        {
            string path = ((Enum)(object)i).ToString();
            GameObject obj = FindGameObjectInChildren(this.gameObject, path);
            // A name not found below this object throws here.
            components[i] = obj.GetComponent<T>();
        }

        return components;
    }

    public static float NormalizeUnsignedDegrees(float degrees)
    {
        // A full turn is 65536 units, and masking to 16 bits wraps any angle. For example, -90
        // becomes -16384, which masks to 49152 and gives 270. The cast truncates, so the step is
        // about 0.0055 degrees.
        int intDegree = (int)(degrees / 360.0f * 65536.0f) & 0xFFFF;
        float unsignedDegrees = (intDegree / 65536.0f) * 360;

        return unsignedDegrees;
    }

    public static float NormalizeSignedDegrees(float degrees)
    {
        // The result lies in [-180, 180), e.g. 270 gives -90 and 90 stays 90.
        float unsignedDegrees = NormalizeUnsignedDegrees(degrees);
        return (unsignedDegrees >= 180.0f) ? unsignedDegrees - 360.0f : unsignedDegrees;
    }

    protected void cacheAudioSource()
    {
        if (AudioSource == null)
        {
            AudioSource = GetComponent<AudioSource>();
        }
    }

    public void PlayOneShot(int soundId)
    {
        PlayOneShot(soundId, 1.0f);
    }

    /// <summary>
    /// The clip is looked up first, and the AudioSource is fetched only when a clip exists. The
    /// pitch stays set on the source for later sounds.
    /// </summary>
    public void PlayOneShot(int soundId, float pitch)
    {
        AudioClip clip = AudioManager.GetSoundAudioClip(soundId);
        if (clip != null)
        {
            cacheAudioSource();
            if (AudioSource != null)
            {
                AudioSource.pitch = pitch;
                this.AudioSource.PlayOneShot(clip);
            }
        }
        else
        {
            TraceLog();
        }
    }

    public void RegisterButtons(GameObject parent)
    {
        if (parent == null)
        {
            return;
        }

        // Passing true includes inactive children, so hidden buttons are wired as well.
        ButtonBase[] buttonArray = parent.GetComponentsInChildren<ButtonBase>(true);
        if (buttonArray != null)
        {
            for (int i = 0; i < buttonArray.Length; i++)
            {
                ButtonBase button = buttonArray[i];
                RegisterButton(button);
            }
        }
    }

    public void RegisterButton(ButtonBase button)
    {
        if (button != null)
        {
            BatchUpdateManager.Register(button);

            // Clearing before each AddListener keeps repeated registration from stacking handlers.
            // Each lambda captures its own button.
            button.onPressed.RemoveAllListeners();
            button.onPressed.AddListener(() => { ButtonPressed(button); });
            button.onEntered.RemoveAllListeners();
            button.onEntered.AddListener(() => { ButtonEntered(button); });
            button.onExit.RemoveAllListeners();
            button.onExit.AddListener(() => { ButtonExited(button); });
            button.onReleased.RemoveAllListeners();
            // A release is what counts as a click.
            button.onReleased.AddListener(() => { ButtonClicked(button); });
            button.onCanceled.RemoveAllListeners();
            button.onCanceled.AddListener(() => { ButtonCanceled(button); });
            button.onHeld.RemoveAllListeners();
            button.onHeld.AddListener(() => { ButtonHeld(button); });
        }
	}

	/// <summary>
	/// Returns true without forwarding when input is gated, when the global menu scene is stacked,
	/// or when Escape was released while the chat window is showing.
	/// </summary>
	public virtual bool ButtonClicked(ButtonBase buttonPressed)
	{
        if (!IsEnableButton())
        {
            return true;
        }

        if (UiSceneManager.Instance.IsSceneStacked((int)EngineScene.GLOBAL_MENU))
        {
            return true;
        }

        if (InputManager.GetKeyUp(KeyCode.Escape))
        {
            GlobalMenuUi globalMenuUi = UIManager.Instance.GetGlobalMenuUi();
            ChatRoot chatRoot = (globalMenuUi == null) ? null : globalMenuUi.Chat;
            if (chatRoot != null && chatRoot.IsShowWindow)
            {
                return true;
            }
        }

        return UiSceneManager.Instance.ButtonClicked(buttonPressed);
    }

    public virtual bool ButtonEntered(ButtonBase buttonPressed)
    {
        if (!IsEnableButton())
        {
            return true;
        }

        return UiSceneManager.Instance.ButtonEntered(buttonPressed);
    }

    public virtual bool ButtonExited(ButtonBase buttonPressed)
    {
        if (!IsEnableButton())
        {
            return true;
        }

        return UiSceneManager.Instance.ButtonExited(buttonPressed);
    }

    /// <summary>
    /// Presses and cancels are never forwarded and return false whenever input is enabled.
    /// </summary>
    public virtual bool ButtonPressed(ButtonBase buttonPressed)
    {
        if (!IsEnableButton())
        {
            return true;
        }

        return false;
    }

    public virtual bool ButtonCanceled(ButtonBase buttonPressed)
    {
        if (!IsEnableButton())
        {
            return true;
        }

        return false;
    }

    public virtual bool ButtonHeld(ButtonBase buttonPressed)
    {
        if (!IsEnableButton())
        {
            return true;
        }

        return UiSceneManager.Instance.ButtonHeld(buttonPressed);
    }

    /// <summary>
    /// Every button handler is gated on this single transition-readiness check.
    /// </summary>
    protected bool IsEnableButton()
    {
        if (!Engine.TransitionManager.IsReady)
        {
            return false;
        }

        return true;
    }

    public static void SetDontDestroyOnLoad(GameObject go)
    {
        // DontDestroyOnLoad applies only to root objects, so a parented object is skipped.
        if (go.transform.parent == null)
        {
            GameObject.DontDestroyOnLoad(go);
        }
    }

    public static string GetMethodName()
    {
        return GetMethodName(1);
    }

    /// <summary>
    /// Frame 0 is this method itself. The result joins the full name of the reflected type with the
    /// method name, for example "Ns.Type.Method".
    /// </summary>
    public static string GetMethodName(int skipFrames)
    {
		StackFrame stackFrame = new StackFrame(skipFrames);
		string methodName = stackFrame.GetMethod().Name;
		string className = stackFrame.GetMethod().ReflectedType.FullName;

		return className + "." + methodName;
    }

    public static void TraceLog()
    {
    }
}
