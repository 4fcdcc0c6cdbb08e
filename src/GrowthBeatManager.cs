/*
 * Starts the Growthbeat push service when Init is called. It picks app and sender ids by the
 * build's bundle id, initializes and starts Growthbeat, requests a device token from GrowthPush
 * for production, tracks a Launch event and sets device tags. Growthbeat is stopped on application
 * quit, and ENABLE_GROWTH_BEAT gates each entry point.
 */
using UnityEngine;

public class GrowthBeatManager : EngineSingleton<GrowthBeatManager>
{
	private string GROWTH_PUSH_APP_ID = "";
	private string GROWTH_PUSH_APP_CREDENTIAL_ID = "YOUR_GROWTH_PUSH_CREDENTIAL_ID";
	private string GROWTH_PUSH_ANDROID_SENDER_ID = "";

	private bool tokenSent = false;

	public GrowthBeatManager()
	{

	}

	private static bool ENABLE_GROWTH_BEAT = true;
	
	public void Init() 
	{
		if (!ENABLE_GROWTH_BEAT) {
			return;
		}
		// Each pair of bundle ids shares one set of ids, and any other bundle id gets the default
		// set.
		switch (BuildConfig.BundleId) {
		case "com.aiming.machikoro":
		case "com.aiming.inhousemachikoro":
			GROWTH_PUSH_APP_ID = "YOUR_GROWTH_PUSH_APP_ID";
			GROWTH_PUSH_ANDROID_SENDER_ID = "YOUR_ANDROID_SENDER_ID";
			break;

		case "com.aiming.machikorostg":
		case "com.aiming.inhousemachikorostg":
			GROWTH_PUSH_APP_ID = "YOUR_GROWTH_PUSH_APP_ID";
			GROWTH_PUSH_ANDROID_SENDER_ID = "YOUR_ANDROID_SENDER_ID";
			break;

		default:
			GROWTH_PUSH_APP_ID = "YOUR_GROWTH_PUSH_DEV_APP_ID";
			GROWTH_PUSH_ANDROID_SENDER_ID = "YOUR_DEV_ANDROID_SENDER_ID";
			break;
		}	
	
		Growthbeat.GetInstance().Initialize(GROWTH_PUSH_APP_ID, GROWTH_PUSH_APP_CREDENTIAL_ID);
		Growthbeat.GetInstance().Start();

		// deviceTokenを登録
		GrowthPush.GetInstance().RequestDeviceToken(GROWTH_PUSH_ANDROID_SENDER_ID, GrowthPush.Environment.Production);
		GrowthPush.GetInstance().TrackEvent("Launch");
		GrowthPush.GetInstance().SetDeviceTags();
	}
	
	void Update () 
	{
		if (!ENABLE_GROWTH_BEAT) {
			return;
		}
	}
	
	void OnApplicationQuit() 
	{
		if (!ENABLE_GROWTH_BEAT) {
			return;
		}
		Growthbeat.GetInstance().Stop();
	}
}
