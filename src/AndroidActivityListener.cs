/*
 * Bridges Android activity callbacks into C# through a Java listener proxy and passes them, with
 * the current activity, to the link SDK's Java classes. Resume and pause go to the auth class, and
 * start, stop and restart do nothing.
 */
using UnityEngine;

public class AndroidActivityListener : AndroidJavaProxy
{
	public AndroidActivityListener()
		: base("com.aiming.unity.CustomUnityPlayerActivityListener")
	{
	}

	public void onResume()
	{
		AndroidJavaClass javaClass = AndroidJavaUtil.LinkAuth();
		javaClass.CallStatic("onResume", AndroidJavaUtil.CurrentActivity());
	}

	public void onPause()
	{
		AndroidJavaClass javaClass = AndroidJavaUtil.LinkAuth();
		javaClass.CallStatic("onPause", AndroidJavaUtil.CurrentActivity());
	}

	public void onRestart()
	{
	}

	public void onStart()
	{
	}

	public void onStop()
	{
	}

	public void onActivityResult(int requestCode, int resultCode, AndroidJavaObject data)
	{
		AndroidJavaClass javaClass = AndroidJavaUtil.LinkPurchase();
		bool isPurchaseActivityResult = javaClass.CallStatic<bool>("onActivityResult", AndroidJavaUtil.CurrentActivity(), requestCode, resultCode, data);
		// The purchase class gets first claim on each result, and the auth class only sees results
		// that purchase reports as not its own.
		if (isPurchaseActivityResult) {
			return;
		}
		AndroidJavaClass javaClass2 = AndroidJavaUtil.LinkAuth();
		javaClass2.CallStatic("onActivityResult", AndroidJavaUtil.CurrentActivity(), requestCode, resultCode, data);
	}
}
