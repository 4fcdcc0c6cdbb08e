//
// Machikoro/TransitionManager.cs
//
using Machikoro;
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Singleton owning one Transition per Type, created from TransitionPrefabs by position. It blocks
/// common UI, input and system sounds while a transition runs, and switches the UI camera each
/// frame from the transition's completion state.
/// </summary>
public class TransitionManager : EngineSingleton<TransitionManager>
{
    public enum Type
    {
        None,

        Fade,
        WipeH,
    }

    [SerializeField]
    public GameObject[] TransitionPrefabs;
    /// <summary>
    /// Sized to the enum count; the prefab at position i becomes the transition for Type value i,
    /// so position 0 is the None slot. Slots without a prefab stay null.
    /// </summary>
    Transition[] transitions = new Transition[Enum.GetNames(typeof(Type)).Length];
    Type currentType = Type.None;
    public Type CurrentType { get { return currentType; } }

    /// <summary>
    /// Switching type first forces the outgoing transition ready, disables it and lifts system
    /// sound suppression; asking for the current type does nothing.
    /// </summary>
    public void
    SetCurrentType(Type type)
    {
        if (currentType != type)
        {
            if (Current != null)
            {
                AudioManager.IgnoreSystemSoundRequest = false;
                Current.ChangeReadyForce();

                Current.IsEnabled = false;
            }

            currentType = type;
        }
    }

    /// <summary>
    /// Null when the slot has no instance; IsReady and IsCompleted read it directly, so they need a
    /// non-null Current.
    /// </summary>
    public Transition Current { get { return transitions[(int)currentType]; } }
    public bool IsReady { get { return Current.IsReady; } }
    public bool IsCompleted { get { return Current.IsCompleted; } }

    /// <summary>
    /// Enables and activates the transition, updates its avatar, blocks common UI and input, and
    /// mutes system sounds.
    /// </summary>
    public void
    StartTransition()
    {
        if (Current != null)
        {
            Current.IsEnabled = true;
            Current.IsActive = true;
            Current.UpdateAvatar();

            DisableButton();
            AudioManager.IgnoreSystemSoundRequest = true;
        }
    }

    /// <summary>
    /// Only deactivates; UI and input come back later, once Update sees IsReady.
    /// </summary>
    public void
    EndTransition()
    {
        if (Current != null)
        {
            Current.IsActive = false;

            buttonState = ButtonState.StartEnable;
        }
    }

    /// <summary>
    /// Makes the transition ready at once and re-enables UI, input and system sounds without
    /// waiting for Update.
    /// </summary>
    public void
    SetReadyForce()
    {
        if (Current != null)
        {
            Current.UpdateAvatar();
            Current.ChangeReadyForce();
            EnableButton();

            AudioManager.IgnoreSystemSoundRequest = false;
        }
    }

    /// <summary>
    /// Jumps straight to completed, keeps UI and input blocked and turns the UI camera off.
    /// </summary>
    public void
    SetCompletedForce()
    {
        if (Current != null)
        {
            Current.UpdateAvatar();
            Current.SetCompletedForce();
            DisableButton();
            AudioManager.IgnoreSystemSoundRequest = true;

            UiCameraOff();
        }
    }

    // UI の Canvas のカメラを OFF にする
    public void
    UiCameraOff()
    {
        Engine.UiCameraOff();
    }

    /// <summary>
    /// Waits for the engine instance and its setup before using TransitionCanvas, then starts with
    /// Fade forced complete, so the game opens covered with input blocked.
    /// </summary>
    IEnumerator
    Start()
    {
        yield return new WaitUntil(() => EngineSingleton<Engine>.IsInstanced);
        yield return new WaitUntil(() => Engine.HasSetup);
        EngineBehaviour.TraceLog();

        GameObject canvas = Engine.TransitionCanvas;

        for (int i = 0; i < TransitionPrefabs.Length; ++i)
        {
            GameObject prefab = TransitionPrefabs[i];
            if (prefab != null)
            {
                GameObject instance = EngineBehaviour.InstantiatePrefab(prefab, canvas, true);
                RectTransform rectTransform = instance.GetComponent<RectTransform>();
                rectTransform.localPosition = Vector3.zero;
                rectTransform.localScale = Vector3.one;
                transitions[i] = instance.GetComponent<Transition>();
            }
        }

        this.SetCurrentType(Type.Fade);

        this.StartTransition();
        this.SetCompletedForce();
    }

    enum
    ButtonState
    {
        None,

        StartEnable,
        Enable,
        Disable,
    }

    /// <summary>
    /// StartEnable is set only by EndTransition; EnableButton moves it to Enable, so Update
    /// re-enables UI just once per transition.
    /// </summary>
    ButtonState buttonState = ButtonState.None;

    void
    Update()
    {
        if (buttonState == ButtonState.StartEnable)
        {
            if (IsReady)
            {
                AudioManager.IgnoreSystemSoundRequest = false;
                EnableButton();
            }
        }

        // Each frame the UI camera is off while the transition is completed and has its culling
        // reset otherwise.
        if (Current != null)
        {
            if (IsCompleted)
            {
                Engine.UiCameraOff();
            }
            else
            {
                Engine.ResetUiCameraCulling();
            }
        }
    }

    void
    EnableButton()
    {
        buttonState = ButtonState.Enable;

        EngineSingleton<UIManager>.Instance.SetUIEnableState(EUITag.Common_UI, true);
        EngineSingleton<UIManager>.Instance.SetUIEnableState(EUITag.Common_Ovarlay_UI, true);
        InputManager.IsEnabled = true;
    }

    void
    DisableButton()
    {
        buttonState = ButtonState.Disable;

        EngineSingleton<UIManager>.Instance.SetUIEnableState(EUITag.Common_UI, false);
        EngineSingleton<UIManager>.Instance.SetUIEnableState(EUITag.Common_Ovarlay_UI, false);
        InputManager.IsEnabled = false;
    }
}
