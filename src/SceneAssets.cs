/*
 * Serializable lists of scene and UI prefabs, each keyed by its prefab's name, or by an empty key
 * when no prefab is set.
 */
using UnityEngine;

[System.Serializable]
public class PrefabData
{
    public GameObject Prefab;
    public bool InstantiatesAuto;

    public string Key
    {
        get
        {
            return (Prefab == null) ? string.Empty : Prefab.name;
        }
    }
}
public class SceneAssets : EngineBehaviour
{
    public PrefabData[] ScenePrefabs;
    public PrefabData[] UiPrefabs;
}
