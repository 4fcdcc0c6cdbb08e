/*
 * On Start, switches the attached camera to render a depth texture, leaving any depth mode already
 * set untouched.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class EnableCameraDepthInForward : MonoBehaviour
{
	void Start()
	{
		Set();
	}

	void Set()
	{
		// forward
		if (GetComponent<Camera>().depthTextureMode == DepthTextureMode.None)
		{
			GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
		}
	}
}
