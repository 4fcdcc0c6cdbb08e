/*
 * Receives the Java listener's callbacks by method name and forwards each to one C# delegate.
 * Success reports SUCCESS with the connected flag. Failure maps the Java enum's name to a result
 * code and reports not connected.
 */
using UnityEngine;

/// <summary>
/// Java callback proxy for isConnectedProvider; passes whether the token is connected to a provider.
/// </summary>
internal class CheckConnectionsListener : AndroidJavaProxy
{
	//+++++++++++++++++++++++++++++++++++++++++++

	private LinkAuth.OnCheckConnectedProvider m_onCheckConnectedProvider;

	//+++++++++++++++++++++++++++++++++++++++++++

	public CheckConnectionsListener(LinkAuth.OnCheckConnectedProvider onCheckConnectedProvider) : base("com.aiming.link.auth.AimingLinkAuth$CheckConnectionsListener")
	{
		m_onCheckConnectedProvider = onCheckConnectedProvider;
	}

	/// <summary>
	/// Other method names are ignored. Null is returned because the callbacks return nothing to
	/// Java.
	/// </summary>
	public override AndroidJavaObject Invoke(string methodName, object[] javaArgs)
	{
		if (methodName == "onSuccess")
		{
			// The first Java argument arrives as a boxed bool.
			onSuccess((bool)javaArgs[0]);
		}
		else if (methodName == "onFailure")
		{
			onFailure(javaArgs[0]);
		}

		return null;
	}

	private void onSuccess(bool isConnected)
	{
		// With no delegate the callbacks are dropped.
		if (m_onCheckConnectedProvider != null)
		{
			m_onCheckConnectedProvider(LinkErrorHandle.ResultCode.SUCCESS, isConnected);
		}
	}

	private void onFailure(object errorCode)
	{
		if (m_onCheckConnectedProvider != null)
		{
			// A failure always reports not connected, alongside the mapped error code.
			m_onCheckConnectedProvider(LinkErrorHandle.getResultCode(AndroidJavaUtil.JavaEnum2String(errorCode)), false);
		}
	}
}
