/*
 * Receives Android delete-account callbacks through a Java proxy and only writes the outcome to
 * the log.
 */
using UnityEngine;

/// <summary>
/// Java callback proxy for deleteAccount; the result is only logged.
/// </summary>
internal class DeleteAccountListener : AndroidJavaProxy
{
	//+++++++++++++++++++++++++++++++++++++++++++

	public DeleteAccountListener() : base("com.aiming.link.auth.AimingLinkAuth$DeleteAccountListener")
	{

	}

	public override AndroidJavaObject Invoke(string methodName, object[] javaArgs)
	{
		// Any method name other than these two is ignored and still returns null.
		if (methodName == "onSuccess")
		{
			LinkSystem.Log("DeleteAccount SUCCEEDED.");
		}
		else if (methodName == "onFailure")
		{
			// javaArgs[0] is a Java enum, turned into a string for the log.
			LinkSystem.Log("DeleteAccount FAILED. Error = " + AndroidJavaUtil.JavaEnum2String(javaArgs[0]));
		}

		return null;
	}
}
