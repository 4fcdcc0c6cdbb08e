// The engine content of the first scene that is not shipped (scenes and prefabs are engine data): the
// Engine object with its transition manager prefab, the tagged cameras, the transition canvas, an event
// system, and the transitions' animator controller.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public static class EngineContent
{
    /// <summary>The scene's engine content: the Engine object, the main and UI cameras, the transition
    /// canvas and an event system beside it.</summary>
    public static void Lay()
    {
        if (UnityEngine.Object.FindObjectOfType<Engine>() == null)
        {
            var engine = new GameObject("Engine").AddComponent<Engine>();
            engine.ManagerPrefabs = new[] { TransitionManagerPrefab() };
            UnityEngine.Object.DontDestroyOnLoad(engine.gameObject);
        }
        if (GameObject.FindGameObjectWithTag(Tag.MainCamera) == null)
        {
            var main = new GameObject("MainCamera", typeof(Camera)) { tag = Tag.MainCamera };
            main.AddComponent<MainCamera>();
            main.AddComponent<EnvironmentController>();
            UnityEngine.Object.DontDestroyOnLoad(main);
        }
        if (GameObject.FindGameObjectWithTag(Tag.UiCamera) == null)
        {
            var ui = new GameObject("UiCamera", typeof(Camera)) { tag = Tag.UiCamera };
            UnityEngine.Object.DontDestroyOnLoad(ui);
        }
        if (GameObject.FindGameObjectWithTag(Tag.TransitionCanvas) == null)
        {
            var canvas = new GameObject("TransitionCanvas", typeof(Canvas)) { tag = Tag.TransitionCanvas };
            UnityEngine.Object.DontDestroyOnLoad(canvas);
            var eventSystem = new GameObject("EventSystem", typeof(EventSystem));
            UnityEngine.Object.DontDestroyOnLoad(eventSystem);
        }
    }

    /// <summary>The transition manager prefab: one transition per TransitionManager.Type (none for None),
    /// each with its animator and the animator controller below.</summary>
    static GameObject TransitionManagerPrefab()
    {
        GameObject prefab = GameObject.CreatePlaceholder("TransitionManager");
        var manager = prefab.AddComponent<TransitionManager>();
        manager.TransitionPrefabs = new GameObject[Enum.GetNames(typeof(TransitionManager.Type)).Length];
        for (int i = 1; i < manager.TransitionPrefabs.Length; i++)
        {
            GameObject transition = GameObject.CreatePlaceholder("Transition" + (TransitionManager.Type)i);
            transition.AddComponent<Animator>();
            transition.AddComponent<TransitionAnimatorController>();
            transition.AddComponent<Transition>();
            manager.TransitionPrefabs[i] = transition;
        }
        return prefab;
    }
}

/// <summary>
/// The transition's animator controller (content that is not shipped): states "zero", "in", "one" and
/// "out" on the base layer; the IsActive bool leads zero to in to one and one to out to zero, each
/// in/out clip lasting one clip length; the ForceOne and ForceZero triggers jump to one and zero.
/// </summary>
class TransitionAnimatorController : MonoBehaviour
{
    static readonly int IsActive = Animator.StringToHash("IsActive");
    static readonly int ForceOne = Animator.StringToHash("ForceOne");
    static readonly int ForceZero = Animator.StringToHash("ForceZero");
    static readonly int Zero = Animator.StringToHash("Base Layer.zero");
    static readonly int In = Animator.StringToHash("Base Layer.in");
    static readonly int One = Animator.StringToHash("Base Layer.one");
    static readonly int Out = Animator.StringToHash("Base Layer.out");

    Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
        animator.Play(Zero);
    }

    void Update()
    {
        AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
        int current = state.fullPathHash;
        int next = current;
        if (animator.GetBool(ForceOne)) { animator.SetBool(ForceOne, false); next = One; }
        else if (animator.GetBool(ForceZero)) { animator.SetBool(ForceZero, false); next = Zero; }
        else if (current == Zero && animator.GetBool(IsActive)) next = In;
        else if (current == One && !animator.GetBool(IsActive)) next = Out;
        else if (current == In && state.normalizedTime >= 1f) next = One;
        else if (current == Out && state.normalizedTime >= 1f) next = Zero;
        // zero and one loop, so they are played again at the end of each clip.
        if (next != current || state.normalizedTime >= 1f) animator.Play(next);
    }
}
