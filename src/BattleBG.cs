/*
 * Puts the battle map's background texture on the sky object's material, both as its main texture
 * and under a named shader property.
 */
using UnityEngine;

public class BattleBG : EngineBehaviour {
    public GameObject BGSky;
    MeshRenderer BGSkyMaterial;

    BattleResources resources;

    // Use this for initialization
    void Awake () {
        if (BGSky != null) {
            BGSkyMaterial = BGSky.GetComponent<MeshRenderer>();
        }    
    }

    public void SetBattleResources(BattleResources res) {
        this.resources = res;
    }

    /// <summary>
    /// Needs SetBattleResources first, since it reads resources.
    /// </summary>
    public void SetSkyMaterialTexture() {
        if(BGSkyMaterial != null && resources.MapBGTexture != null) {
            BGSkyMaterial.material.mainTexture  = resources.MapBGTexture;
            BGSkyMaterial.material.SetTexture("_node_5520",resources.MapBGTexture);
        }
    }
}
