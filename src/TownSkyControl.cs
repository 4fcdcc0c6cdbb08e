/*
 * Maps the hour onto the red channel of a sky shader colour: 1 at 9:00, 0.5 at 21:00, falling
 * toward 0 just before 9:00.
 */
using UnityEngine;

public class TownSkyControl : EngineBehaviour
{    
    public MeshRenderer SkyMaterial;
    
    private float BaseTime = 9f;
    private string nodeName = "_node_4838";
    
    public void SetTime(float time)
    {
        float retTime = time - BaseTime;
        if (retTime < 0)
        {
            retTime += 24;
        }
        float tVal = 1.0f - retTime / 24;
        Material material = SkyMaterial.material;
        if (material != null)
        {
            material.SetColor(nodeName, new Color(tVal, 0.0f, 0.0f));
        }
        
    }
}
