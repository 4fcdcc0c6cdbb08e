/*
 * Wraps an Android Java authentication SDK for C# callers through Unity's Java bridge.
 * AndroidJavaUtil resolves the current Unity activity and the SDK's Java classes. Each wrapper
 * method calls a static Java method, passing the activity first and, for asynchronous calls, an
 * AndroidJavaProxy listener. Each proxy turns the Java callback back into a C# delegate call,
 * using LinkErrorHandle.getResultCode to map Java error enums to ResultCode values. Every wrapper
 * method except AuthInitialize catches exceptions and logs them through LinkSystem.Log instead of
 * rethrowing.
 */
using UnityEngine;
using Machikoro;

internal class AndroidJavaUtil
{
	/// <summary>
	/// Java enum values reach C# as AndroidJavaObject handles, so the enum's Java toString text is
	/// fetched and used as the key for result-code lookup.
	/// </summary>
	public static string JavaEnum2String(object javaObject)
	{
		var javaObj = javaObject as AndroidJavaObject;
		return javaObj.Call<string>("toString");
	}

	/// <summary>
	/// Reads the static currentActivity field of Unity's player class, which the SDK calls take as
	/// their context argument.
	/// </summary>
	public static AndroidJavaObject CurrentActivity()
	{
		var playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		var activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		return activity;
	}

	/// <summary>
	/// Each call creates a fresh AndroidJavaClass handle; nothing is cached between calls.
	/// </summary>
	public static AndroidJavaClass LinkGlobal()
	{
		var javaObj = new AndroidJavaClass("com.aiming.link.common.AimingLinkGlobal");
		return javaObj;
	}

	public static AndroidJavaClass LinkPurchase()
	{
		var javaObj = new AndroidJavaClass("com.aiming.link.purchase.AimingLinkPurchase");
		return javaObj;
	}

	public static AndroidJavaClass LinkAuth()
	{
		var javaObj = new AndroidJavaClass("com.aiming.link.auth.AimingLinkAuth");
		return javaObj;
	}
}

/** android用AimingLinkAuth wrapper
 */
public class AndroidLinkAuthWrapper : LinkAuthWrapperBase
{
	//+++++++++++++++++++++++++++++++++++++++++++

	public AndroidLinkAuthWrapper()
	{

	}

	//+++++++++++++++++++++++++++++++++++++++++++

	public void AuthInitialize(string linkAccessToken, string linkBaseUrl, string itemDisplayName, string base64PublicKey, bool? deleteAuthToken)
	{
		// A null deleteAuthToken is passed on as null, and otherwise as the C# bool text, so true
		// becomes "True" and false becomes "False".
		AndroidJavaUtil.LinkGlobal().CallStatic<AndroidJavaObject>
							("initialize", AndroidJavaUtil.CurrentActivity(), linkAccessToken, linkBaseUrl, itemDisplayName, base64PublicKey, deleteAuthToken == null ? null : deleteAuthToken.ToString());
		// The global setup is called first, and the auth class is initialized only after it with
		// the same activity.
		AndroidJavaUtil.LinkAuth().CallStatic("initialize", AndroidJavaUtil.CurrentActivity());

		// Gets the activity by the same route as CurrentActivity and passes a new
		// AndroidActivityListener to its Java setListener method.
		AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
		activity.Call("setListener", new AndroidActivityListener());
	}

	public string GetLinkAuthToken()
	{
		try
		{
			// Synchronous read; on any bridge exception the failure is only logged and callers get
			// null rather than an exception.
			return AndroidJavaUtil.LinkAuth().CallStatic<string>("getLinkAuthToken", AndroidJavaUtil.CurrentActivity());
		}
		catch (System.Exception e)
		{
			LinkSystem.Log("Exception: " + e.ToString());
			return null;
		}
	}

	public void RequestLinkAuthToken(LinkAuth.OnGotLinkAuthToken onGotLinkAuthToken)
	{
		try
		{
			// The result arrives later through TokenListener, not as a return value.
			AndroidJavaUtil.LinkAuth().CallStatic("requestLinkAuthToken", AndroidJavaUtil.CurrentActivity(), new TokenListener(onGotLinkAuthToken));
		}
		catch (System.Exception e)
		{
			LinkSystem.Log("Exception: " + e.ToString());
		}
	}

	public void ClearLinkAuthToken()
	{
		try
		{
			// Clearing writes an empty string through the setter rather than passing null.
			AndroidJavaUtil.LinkAuth().CallStatic("setLinkAuthToken", AndroidJavaUtil.CurrentActivity(), string.Empty);
		}
		catch (System.Exception e)
		{
			LinkSystem.Log("Exception: " + e.ToString());
		}
	}

	public void ConnectLinkAuthTokenWithProvider()
	{
		try
		{
			AndroidJavaUtil.LinkAuth().CallStatic("connectLinkAuthToken", AndroidJavaUtil.CurrentActivity(), new ConnectUiListener());
		}
		catch (System.Exception e)
		{
			LinkSystem.Log("Exception: " + e.ToString());
		}
	}

	public void RestoreLinkAuthToken(LinkAuth.OnRestoreEndEvent onRestoreEndEvent)
	{
		try
		{
			AndroidJavaUtil.LinkAuth().CallStatic("restoreLinkAuthToken", AndroidJavaUtil.CurrentActivity(), new RestoreUiListener(onRestoreEndEvent));
		}
		catch (System.Exception e)
		{
			LinkSystem.Log("Exception: " + e.ToString());
		}
	}

	public void CheckConnectedProvider(LinkAuth.OnCheckConnectedProvider onCheckConnectedProvider)
	{
		try
		{
			LinkSystem.Log("CheckConnectedProvider");
			AndroidJavaUtil.LinkAuth().CallStatic("isConnectedProvider", AndroidJavaUtil.CurrentActivity(), new CheckConnectionsListener(onCheckConnectedProvider));
		}
		catch (System.Exception e)
		{
			LinkSystem.Log("Exception: " + e.ToString());
		}
	}

	public void DeleteLinkAccount()
	{
		try
		{
			AndroidJavaUtil.LinkAuth().CallStatic("deleteAccount", AndroidJavaUtil.CurrentActivity(), new DeleteAccountListener());
		}
		catch (System.Exception e)
		{
			LinkSystem.Log("Exception: " + e.ToString());
		}
	}
}


/// <summary>
/// Java-side implementation of the token listener interface named in the base constructor; the
/// stored delegate may be null, in which case callbacks are dropped.
/// </summary>
internal class TokenListener : AndroidJavaProxy
{
	//+++++++++++++++++++++++++++++++++++++++++++

	private LinkAuth.OnGotLinkAuthToken m_onGotLinkAuthToken;

	//+++++++++++++++++++++++++++++++++++++++++++

	public TokenListener(LinkAuth.OnGotLinkAuthToken onGotLinkAuthToken) : base("com.aiming.link.auth.AimingLinkAuth$LinkAuthTokenListener")
	{
		m_onGotLinkAuthToken = onGotLinkAuthToken;
	}

	/// <summary>
	/// Unity routes every Java interface call here by method name; names other than the two handled
	/// are ignored, and null is returned because these listener methods return nothing.
	/// </summary>
	public override AndroidJavaObject Invoke(string methodName, object[] javaArgs)
	{
		if (methodName == "onSuccess")
		{
			onSuccess((string)javaArgs[0]);
		}
		else if (methodName == "onFailure")
		{
			// On failure the second Java argument is the detail text, which is passed to the
			// delegate in the token slot.
			onFailure(javaArgs[0], (string)javaArgs[1]);
		}

		return null;
	}

	private void onSuccess(string linkAuthToken)
	{
		if (m_onGotLinkAuthToken != null)
		{
			m_onGotLinkAuthToken(LinkErrorHandle.ResultCode.SUCCESS, linkAuthToken);
		}
	}

	private void onFailure(object errorCode, string details)
	{
		// The enum text is read before the null check, so the Java call happens even when no
		// delegate is set.
		string errorCodeString = AndroidJavaUtil.JavaEnum2String(errorCode);

		if (m_onGotLinkAuthToken != null)
		{
			LinkErrorHandle.ResultCode resultCode = LinkErrorHandle.getResultCode(errorCodeString);
			m_onGotLinkAuthToken(resultCode, details);
		}
	}
}

/// <summary>
/// Supplies a listener object for connectLinkAuthToken; the end-of-UI callback is received but
/// triggers no work.
/// </summary>
internal class ConnectUiListener : AndroidJavaProxy
{
	//+++++++++++++++++++++++++++++++++++++++++++

	public ConnectUiListener() : base("com.aiming.link.auth.AimingLinkAuth$ConnectUiListener")
	{

	}

	public override AndroidJavaObject Invoke(string methodName, object[] javaArgs)
	{
		if (methodName == "onEndUi")
		{
			this.onEndUi();
		}

		return null;
	}

	private void onEndUi()
	{

	}

}

internal class RestoreUiListener : AndroidJavaProxy
{
	//+++++++++++++++++++++++++++++++++++++++++++

	private LinkAuth.OnRestoreEndEvent m_onRestoreEndEvent;

	//+++++++++++++++++++++++++++++++++++++++++++

	public RestoreUiListener(LinkAuth.OnRestoreEndEvent onRestoreEndEvent) : base("com.aiming.link.auth.AimingLinkAuth$RestoreUiListener")
	{
		m_onRestoreEndEvent = onRestoreEndEvent;
	}

	public override AndroidJavaObject Invoke(string methodName, object[] javaArgs)
	{
		if (methodName == "onEndUi")
		{
			// The first argument is a Java enum result and the second the token; both reach the
			// delegate after the enum is mapped to a ResultCode.
			this.onEndUi(AndroidJavaUtil.JavaEnum2String(javaArgs[0]), (string)javaArgs[1]);
		}

		return null;
	}

	private void onEndUi(string result, string linkAuthToken)
	{
		LinkErrorHandle.ResultCode code = LinkErrorHandle.getResultCode(result);
		m_onRestoreEndEvent(code, linkAuthToken);
	}

}
