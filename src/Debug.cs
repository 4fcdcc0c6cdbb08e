/*
 * Replaces UnityEngine.Debug for code that names plain Debug, with one wrapper per logging call
 * plus DrawLine and Break. Each wrapper is marked [Conditional("TOWNR_DEBUG")], so without that
 * symbol the compiler drops the call and the evaluation of its arguments. When the symbol is
 * defined, the body still forwards only if IsEnabled is true. Code that needs real output names
 * UnityEngine.Debug in full, as Utils does.
 */
using UnityEngine;
using System.Diagnostics;

public static class Debug
{
	/// <summary>
	/// Returns a constant false, so no wrapper reaches UnityEngine.Debug even when TOWNR_DEBUG is
	/// defined.
	/// </summary>
	private static bool IsEnabled()
	{
		return false;
	}

	/// <summary>
	/// Conditional methods must return void, and every wrapper here does.
	/// </summary>
	[Conditional("TOWNR_DEBUG")]
	public static void DrawLine(Vector3 start, Vector3 end, Color color = new Color(), float duration = 0.0f, bool depthTest = true)
	{
		if (IsEnabled())
		{
			UnityEngine.Debug.DrawLine(start, end, Color.white, duration, depthTest);
		}
	}

	[Conditional("TOWNR_DEBUG")]
	public static void Break()
	{
		if (IsEnabled())
		{
			UnityEngine.Debug.Break();
		}
	}

	[Conditional("TOWNR_DEBUG")]
	public static void Log(object message)
	{
		if (IsEnabled())
		{
			UnityEngine.Debug.Log(message);
		}
	}

	/// <summary>
	/// Object resolves to UnityEngine.Object, since System is not imported in this file.
	/// </summary>
	[Conditional("TOWNR_DEBUG")]
	public static void Log(object message, Object context)
	{
		if (IsEnabled())
		{
			UnityEngine.Debug.Log(message, context);
		}
	}

	/// <summary>
	/// The format string and args reach UnityEngine.Debug.LogFormat unchanged, so formatting is
	/// only done when a call is forwarded.
	/// </summary>
	[Conditional("TOWNR_DEBUG")]
	public static void LogFormat(string format, params object[] args)
	{
		if (IsEnabled())
		{
			UnityEngine.Debug.LogFormat(format, args);
		}
	}

	[Conditional("TOWNR_DEBUG")]
	public static void LogFormat(Object context, string format, params object[] args)
	{
		if (IsEnabled())
		{
			UnityEngine.Debug.LogFormat(context, format, args);
		}
	}

	[Conditional("TOWNR_DEBUG")]
	public static void LogError(object message)
	{
		if (IsEnabled())
		{
			UnityEngine.Debug.LogError(message);
		}
	}

	[Conditional("TOWNR_DEBUG")]
	public static void LogError(object message, Object context)
	{
		if (IsEnabled())
		{
			UnityEngine.Debug.LogError(message, context);
		}
	}

	[Conditional("TOWNR_DEBUG")]
	public static void LogErrorFormat(string format, params object[] args)
	{
		if (IsEnabled())
		{
			UnityEngine.Debug.LogErrorFormat(format, args);
		}
	}

	[Conditional("TOWNR_DEBUG")]
	public static void LogErrorFormat(Object context, string format, params object[] args)
	{
		if (IsEnabled())
		{
			UnityEngine.Debug.LogErrorFormat(context, format, args);
		}
	}

	[Conditional("TOWNR_DEBUG")]
	public static void LogWarning(object message)
	{
		if (IsEnabled())
		{
			UnityEngine.Debug.LogWarning(message);
		}
	}

	[Conditional("TOWNR_DEBUG")]
	public static void LogWarning(object message, Object context)
	{
		if (IsEnabled())
		{
			UnityEngine.Debug.LogWarning(message, context);
		}
	}

	[Conditional("TOWNR_DEBUG")]
	public static void LogWarningFormat(string format, params object[] args)
	{
		if (IsEnabled())
		{
			UnityEngine.Debug.LogWarningFormat(format, args);
		}
	}

	[Conditional("TOWNR_DEBUG")]
	public static void LogWarningFormat(Object context, string format, params object[] args)
	{
		if (IsEnabled())
		{
			UnityEngine.Debug.LogWarningFormat(context, format, args);
		}
	}
}
