/*
 * Supplies tuning values looked up by string key from an in-memory table that is filled on first
 * access. Each public property turns its own getter name into the key and parses the stored text.
 * A key that is missing or unparsable yields 0.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

/// <summary>
/// 調整変数
/// </summary>
public static class AppDynamicConfig {

	static Dictionary<string, string> values;

	/// <summary>
	/// The key comes from this getter's own method name via PropertyMethodNameToKey, so renaming
	/// the property also renames the key it looks up.
	/// </summary>
	public static float PlayerSpawningInterval { get { return GetFloat(PropertyMethodNameToKey(MethodBase.GetCurrentMethod().Name)); } }

	private static void DummySetup() {
		if (values == null) {
			values = new Dictionary<string, string>();
			values.Add("PlayerSpawningInterval", "0.2");
		}
	}

	static string PropertyMethodNameToKey(string methodName) {
		// This strips the first four characters, turning a getter name such as
		// get_PlayerSpawningInterval into PlayerSpawningInterval; a name shorter than four
		// characters throws.
		return methodName.Substring(4);
	}

	static string GetString(string key) {
		// This fills the table before the first lookup, so callers need no separate setup call.
		DummySetup();

		string ret = string.Empty;
		// On a miss, TryGetValue sets ret to null, so an unknown key returns null rather than
		// string.Empty.
		if (values.TryGetValue(key, out ret)) {
			return ret;
		}
		return ret;
	}

	static float GetFloat(string key) {
		string value = GetString(key);
		float result = 0;
		// Invariant culture makes "0.2" parse as 0.2 under every device locale; a null or
		// malformed value gives 0.
		if (float.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result)) {
			return result;
		}
		return result;
	}

	static int GetInt(string key) {
		string value = GetString(key);
		int result = 0;
		// Unlike GetFloat, this parses with the current culture and default number styles.
		if (int.TryParse(value, out result)) {
			return result;
		}
		return result;
	}
}
