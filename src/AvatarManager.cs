/*
 * Spawns avatar models under a given parent and skins them with a texture, through static wrappers
 * that forward to the singleton Instance. Both spawn paths fetch their prefab from the current
 * scene by a name set on the component. Each then instantiates the prefab under the parent and
 * puts the texture on the first MeshRenderer found in the spawned hierarchy. UpdateAvatarTexture
 * reskins an existing avatar the same way.
 */
using UnityEngine;

public class AvatarManager : EngineSingleton<AvatarManager> {

    const string AvatarTextureBaseName = "avatar";
    public string AvatarPrefabName;
    public string AvatarTownPrefabName;

    //それぞれのプレハブ
    private GameObject AvatarPrefab;
    private GameObject AvatarTownPrefab;

    public static GameObject InstantiateAvatar(GameObject parent, Texture texture) {
        return Instance.instantiateAvatar(parent,texture);
    }

    private GameObject instantiateAvatar(GameObject parent,Texture texture) {
        // The prefab is looked up again on every call, so a changed AvatarPrefabName or scene
        // takes effect on the next spawn; the field only keeps the last lookup.
        AvatarPrefab = Engine.SceneBase.GetScenePrefab(AvatarPrefabName);
        var instance = EngineBehaviour.InstantiatePrefab(AvatarPrefab, parent, true);
        MeshRenderer meshRenderer = instance.GetComponentInChildren<MeshRenderer>();
        // Reading material gives this renderer its own material instance, so other avatars sharing
        // the prefab's material keep their texture.
        meshRenderer.material.mainTexture = texture;
        return instance;
    }

    public static GameObject InstantiateAvatarForTown(GameObject parent,Texture texture) {
        return Instance.instantiateAvatarForTown(parent, texture);
    }

    private GameObject instantiateAvatarForTown(GameObject parent, Texture texture) {
        AvatarTownPrefab = Engine.SceneBase.GetScenePrefab(AvatarTownPrefabName);
        var instance = EngineBehaviour.InstantiatePrefab(AvatarTownPrefab, parent, true);
        MeshRenderer meshRenderer = instance.GetComponentInChildren<MeshRenderer>();
        meshRenderer.material.mainTexture = texture;
        return instance;
    }

    public static void UpdateAvatarTexture(GameObject parent, Texture texture) { 
        Instance.updateAvatarTexture(parent,texture);
    }

    private void updateAvatarTexture(GameObject parent, Texture texture) {
        if (parent == null) {
            return;
        }
        MeshRenderer meshRenderer = parent.GetComponentInChildren<MeshRenderer>();
        meshRenderer.material.mainTexture = texture;
    }

    public static Texture GetAvatarTextrue(int index) {
        Texture texture = ResourceManager.GetAvatarIconTexture(index);
        return texture;
    }

    // Use this for initialization
    void Awake () {
	    
	}
	
}
