/*
 * Sends an analytics session start when first awakened and on each resume from pause, surviving
 * scene loads.
 */
using UnityEngine;

public class FOXAnalytics : MonoBehaviour
{

	void Awake()
	{
		DontDestroyOnLoad(this);
		FoxPlugin.sendStartSession();
	}

	void OnApplicationPause(bool pause)
	{
		if (!pause)
		{
			FoxPlugin.sendStartSession();
		}
	}

}
