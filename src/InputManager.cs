/*
 * Polls Unity's touch input once per frame into a fixed table of five InputInfo slots and serves
 * it through static accessors on the singleton, which GestureManager and FlickGesture read. Update
 * first runs updateDebug, which watches for a multi-finger hold that raises ActivatesDebugMenu.
 * When input is disabled, updateDebug also clears every slot, and Update stops there. Otherwise
 * each touch's phase, position, delta and tap count are copied into its slot, and slots past the
 * touch count are set to Input_None. The state queries treat a touch that began over UI as absent
 * unless forUI is true. A pool of particle systems plays an effect where touches end.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputManager : EngineSingleton<InputManager>
{
    public enum EInputState
    {
        Input_None,
        Input_Began,
        Input_Moved,
        Input_Stationary,
        Input_Ended,
        Input_Canceled,
    }

    public struct InputInfo
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public Vector2 prevPosition;
        public float deltaTime;
        public int tapCount;
        public EInputState inputState;
        public float tapDeltaTime;
        public bool isRightClick;
        public bool obstructedByUI;
    }

    // Particle
    public class TapParticle
    {
        /// <summary>
        /// Size of the effect pool; Play cycles through the slots, so a sixth tap restarts the
        /// oldest effect.
        /// </summary>
        const int max = 5;

        int idx;
        ParticleSystem[] efx;
        Vector2 ofs;
        Vector2 hlf;

        public TapParticle(GameObject prefab, GameObject parent)
        {
            // ofs is the virtual screen centre, subtracted in Play so positions are relative to
            // the middle; hlf holds the half-extents of the area in which effects are shown.
            ofs = new Vector2(Engine.ScreenManager.VirtualScreenWidth * 0.5f, Engine.ScreenManager.VirtualScreenHeight * 0.5f);
            hlf = new Vector2(Engine.ScreenManager.VirtualGameWidth * 0.5f, Engine.ScreenManager.VirtualGameWidth * 0.5f);

            GameObject go = EngineBehaviour.InstantiatePrefab(prefab);
            go.transform.parent = parent.transform;
            if (go != null)
            {
                efx = new ParticleSystem[max];
                ParticleSystem basePs = go.GetComponentInChildren<ParticleSystem>();
                // Each pool entry is a copy of the first ParticleSystem under the prefab instance,
                // parented to that instance and kept from playing on its own.
                for (int i = 0; i < max; ++i)
                {
                    efx[i] = Object.Instantiate(basePs);
                    efx[i].playOnAwake = false;
                    efx[i].transform.parent = go.transform;
                }
                // Keeps the pooled effects alive across scene loads.
                GameObject.DontDestroyOnLoad(go);
            }

            Enable = true;
        }

        public bool Enable { get; set; }

        public void Play(Vector2 pos_)
        {
            if (!Enable) { return; }

            Vector2 pos = EngineSingleton<ScreenManager>.Instance.ScreenPosToVirtualScreenPos(pos_) - ofs;
            // Positions outside the box are dropped without advancing idx, so the next effect
            // reuses the same slot.
            if (pos.x >= -hlf.x && pos.x < hlf.x && pos.y >= -hlf.y && pos.y < hlf.y)
            {
                efx[idx].transform.position = pos;
                efx[idx].Play();
                idx = (idx + 1) % max;
            }
                
        }
    }
    TapParticle tapParticle;

    public GameObject ParticleDataPrefab;

    bool isEnabled;
    bool isEnableForDebug = true;
    const float assumedTimePressedAtOnce = 0.5f;
    const float ignoreDebugMenuInputTime = 3f;
    /// <summary>
    /// Starts at the full delay, so the debug gesture is ignored for the first three seconds and
    /// again after each level load.
    /// </summary>
    float ignoreDebugMenuInputTimer = ignoreDebugMenuInputTime;
    bool activatesDebugMenu;
    int activateDebugCounter;
    float sinceNoTouchForDebugMenu;
    int inputCount;

    /// <summary>
    /// One slot per touch index; touches beyond the fifth are not recorded.
    /// </summary>
    InputInfo[] inputInfo = new InputInfo[5];

    const float DoubleTapTime = 0.3f;

    public static bool IsEnabledForDebug
    {
        get { return EngineSingleton<InputManager>.Instance.isEnableForDebug; }
        set { EngineSingleton<InputManager>.Instance.isEnableForDebug = value; }
    }

    public static bool IsEnabled
    {
        // Both the runtime flag and the debug flag must be set; the early exit in updateDebug
        // checks only isEnabled.
        get { return EngineSingleton<InputManager>.Instance.isEnabled && InputManager.IsEnabledForDebug; }
        set { EngineSingleton<InputManager>.Instance.isEnabled = value; }
    }

    public static bool ActivatesDebugMenu
    {
        get { return EngineSingleton<InputManager>.Instance.activatesDebugMenu; }
    }

    /// <summary>
    /// Keyboard queries return false whenever IsEnabled is false, including when only the debug
    /// flag is off.
    /// </summary>
    public static bool GetKey(KeyCode key) { return IsEnabled ? Input.GetKey(key) : false; }
    public static bool GetKeyDown(KeyCode key) { return IsEnabled ? Input.GetKeyDown(key) : false; }
    public static bool GetKeyUp(KeyCode key) { return IsEnabled ? Input.GetKeyUp(key) : false; }

    public static int InputCount { get { return EngineSingleton<InputManager>.Instance.inputCount; } }
    public static InputInfo GetInputInfo(int index) { return EngineSingleton<InputManager>.Instance.inputInfo[index]; }
    public static Vector2 GetPosition(int index) { return EngineSingleton<InputManager>.Instance.inputInfo[index].position; }
    public static Vector2 GetDeltaPosition(int index) { return EngineSingleton<InputManager>.Instance.inputInfo[index].deltaPosition; }
    public static Vector2 GetVurtualPosition(int index){ return Engine.ScreenManager.ScreenPosToVirtualGamePos(GetPosition(index)); }
    public static Vector2 GetVurtualDeltaPosition(int index) { return Engine.ScreenManager.ScreenPosToVirtualScreenPos(GetDeltaPosition(index)); }
    public static float GetDeltaTime(int index) { return EngineSingleton<InputManager>.Instance.inputInfo[index].deltaTime; }
    public static int GetTapCount(int index) { return EngineSingleton<InputManager>.Instance.inputInfo[index].tapCount; }

    public static bool TapEffect {
        get { return EngineSingleton<InputManager>.Instance.tapParticle.Enable; }
        set { EngineSingleton<InputManager>.Instance.tapParticle.Enable = value; }
    }

    public static bool IsRightClick(int index)
    {
        return EngineSingleton<InputManager>.Instance.inputInfo[index].isRightClick;
    }

    /// <summary>
    /// Inverse of the other queries: a touch that began over UI reads as no input unless forUI is
    /// true.
    /// </summary>
    public static bool IsInputNone(int index,bool forUI = false)
    {
        //重なっていたら入力が取れないものとみなす
        if (forUI == false && InputManager.IsObstructedByUI(index) == true)
        {
            return true; }
        return EngineSingleton<InputManager>.Instance.inputInfo[index].inputState == EInputState.Input_None;
    }

    public static bool IsInputBegan(int index, bool forUI = false)
    {
        //重なっていたら入力が取れないものとみなす
        if (forUI == false && InputManager.IsObstructedByUI(index) == true)
        { return false; }
        return EngineSingleton<InputManager>.Instance.inputInfo[index].inputState == EInputState.Input_Began;
    }

    public static bool IsInputMoved(int index, bool forUI = false)
    {       
        //重なっていたら入力が取れないものとみなす
        if (forUI == false && InputManager.IsObstructedByUI(index) == true)
        { return false; }
        return EngineSingleton<InputManager>.Instance.inputInfo[index].inputState == EInputState.Input_Moved;
    }

    public static bool IsInputStationary(int index, bool forUI = false)
    {
        //重なっていたら入力が取れないものとみなす
        if (forUI == false && InputManager.IsObstructedByUI(index) == true)
        { return false; }
        return EngineSingleton<InputManager>.Instance.inputInfo[index].inputState == EInputState.Input_Stationary;
    }

    public static bool IsInputEnded(int index, bool forUI = false)
    {
        //重なっていたら入力が取れないものとみなす
        if (forUI == false && InputManager.IsObstructedByUI(index) == true)
        { return false; }
        return EngineSingleton<InputManager>.Instance.inputInfo[index].inputState == EInputState.Input_Ended;
    }

    public static bool IsInputCanceled(int index, bool forUI = false)
    {
        //重なっていたら入力が取れないものとみなす
        if (forUI == false && InputManager.IsObstructedByUI(index) == true)
        { return false; }
        return EngineSingleton<InputManager>.Instance.inputInfo[index].inputState == EInputState.Input_Canceled;
    }

    /// <summary>
    /// Captured once when the touch begins and kept for the rest of its life, so dragging off the
    /// UI does not clear it.
    /// </summary>
    public static bool IsObstructedByUI(int index)
    {
        return EngineSingleton<InputManager>.Instance.inputInfo[index].obstructedByUI;
    }

    void Awake()
    {
        tapParticle = new TapParticle(ParticleDataPrefab, this.gameObject);
    }
    
    void Update()
    {
        // A disabled manager leaves every slot at Input_None and inputCount at 0, so all queries
        // report no touches.
        if (updateDebug() == true) { return; }
        
        inputCount = UnityEngine.Input.touchCount;
        for (int i = 0; i < inputCount; ++i)
        {
            if(i >= inputInfo.Length){ continue; }
            var input = UnityEngine.Input.GetTouch(i);
            // Only the Began phase samples the UI, using the touch's fingerId.
            if (EventSystem.current != null && input.phase == TouchPhase.Began)
            {
                inputInfo[i].obstructedByUI = EventSystem.current.IsPointerOverGameObject(input.fingerId);
            }
            switch (input.phase)
            {
                case TouchPhase.Began:
                    inputInfo[i].inputState = EInputState.Input_Began;
                    inputInfo[i].deltaPosition = Vector2.zero;
                    
                    break;
                case TouchPhase.Moved:
                    inputInfo[i].inputState = EInputState.Input_Moved;
                    // Delta is taken against the position stored last frame, so it must be
                    // computed before that position is overwritten below.
                    inputInfo[i].deltaPosition = input.position - inputInfo[i].position;

                    break;
                case TouchPhase.Stationary:
                    inputInfo[i].inputState = EInputState.Input_Stationary;
                    inputInfo[i].deltaPosition = Vector2.zero;

                    break;
                case TouchPhase.Ended:
                    inputInfo[i].inputState = EInputState.Input_Ended;
                    inputInfo[i].deltaPosition = Vector2.zero;

                    // The tap effect fires on release, at the raw screen position.
                    tapParticle.Play(input.position);
                    break;
                case TouchPhase.Canceled:
                    inputInfo[i].inputState = EInputState.Input_Canceled;
                    inputInfo[i].deltaPosition = Vector2.zero;

                    break;
            }
            inputInfo[i].position = input.position;
            inputInfo[i].deltaTime = input.deltaTime;
            inputInfo[i].tapCount = input.tapCount;
        }

        // Slots beyond the current touch count are reset each frame, including their UI flag.
        for (int i = inputCount; i < inputInfo.Length; ++i)
        {
            inputInfo[i].inputState = EInputState.Input_None;
            inputInfo[i].obstructedByUI = false;
        }
    }

    bool updateDebug()
    {
        // Cleared every frame, so ActivatesDebugMenu is true for a single frame per activation.
        activatesDebugMenu = false;
        ignoreDebugMenuInputTimer = Mathf.Max(ignoreDebugMenuInputTimer - Engine.GameDeltaTime, 0f);
        // Lifting every finger cancels any partial activation.
        if (UnityEngine.Input.touchCount == 0)
        {
            sinceNoTouchForDebugMenu = 0f;
            activateDebugCounter = 0;
        }
        else
        {
            if (ignoreDebugMenuInputTimer <= 0f)
            {
                int activateTouch = 4;
                int activateCount = 10;
                // With at least four touches, each frame where four or more are down adds to the
                // counter. After ten such frames, the eleventh raises the flag and restarts the
                // count. A frame with four touches but fewer down resets the counter, while
                // dropping below four touches only pauses it.
                if (UnityEngine.Input.touchCount >= activateTouch)
                {
                    int match = 0;
                    for (int i = 0; i < UnityEngine.Input.touchCount; ++i)
                    {
                        var touch = UnityEngine.Input.GetTouch(i);
                        switch (touch.phase)
                        {
                            case TouchPhase.Began:
                            case TouchPhase.Moved:
                            case TouchPhase.Stationary:
                                ++match;
                                break;
                            default:
                                break;
                        }
                    }
                    if (match >= activateTouch)
                    {
                        if (activateDebugCounter < activateCount)
                        {
                            ++activateDebugCounter;
                        }
                        else
                        {
                            activatesDebugMenu = true;
                            activateDebugCounter = 0;
                        }
                    }
                    else
                    {
                        activateDebugCounter = 0;
                    }
                }
            }
        }

        // Runs after the debug check, so the activation gesture still works while input is
        // disabled.
        if (isEnabled == false)
        {
            inputCount = 0;
            for (int i = 0; i < inputInfo.Length; ++i)
            {
                inputInfo[i].inputState = EInputState.Input_None;
            }
        }

        return !isEnabled;
    }

    void OnLevelWasLoaded(int level)
    {
        // Restarts the three-second guard after each level load.
        ignoreDebugMenuInputTimer = ignoreDebugMenuInputTime;
    }
}
