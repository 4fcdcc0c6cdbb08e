/*
 * Empty base for per-scene data that Register hands to each view, which casts it to its own
 * subclass.
 */
using UnityEngine;

public class UiSceneViewModel
{
}
