/// <summary>
/// Reads JsonData without throwing. Each getter falls back to null, or to the caller's default,
/// when the node is null, the key is absent, or the value fails the getter's type check. The keyed
/// overloads find the value through GetSafeValue and then pass it to the matching value overload,
/// which runs the check (IsString, IsNatural, IsReal or IsBoolean). Values are never converted
/// between JSON types, so a value of the wrong kind simply gives the default. GetSafeJsonArrayCount
/// returns 0 for null or for anything that is not an array.
/// </summary>
public static class JsonUtils
{
	public static bool ContainsKey(LitJson.JsonData jsonData, string key)
	{
		return ((jsonData != null) && jsonData.Keys.Contains(key));
	}

	public static LitJson.JsonData GetSafeValue(LitJson.JsonData jsonData, string key)
	{
		return (ContainsKey(jsonData, key) == true) ? jsonData[key] : null;
	}

	public static LitJson.JsonData GetSafeObject(LitJson.JsonData jsonData, string key)
	{
		var value = GetSafeValue(jsonData, key);
		return ((value != null) && value.IsObject) ? value : null;
	}

	public static LitJson.JsonData GetSafeArray(LitJson.JsonData jsonData, string key)
	{
		var value = GetSafeValue(jsonData, key);
		return ((value != null) && value.IsArray) ? value : null;
	}

	public static string GetSafeString(LitJson.JsonData jsonData, string key, string defaultValue)
	{
		return GetSafeString(GetSafeValue(jsonData, key), defaultValue);
	}

	public static int GetSafeInt(LitJson.JsonData jsonData, string key, int defaultValue)
	{
		return GetSafeInt(GetSafeValue(jsonData, key), defaultValue);
	}

	public static float GetSafeFloat(LitJson.JsonData jsonData, string key, float defaultValue)
	{
		return GetSafeFloat(GetSafeValue(jsonData, key), defaultValue);
	}

	public static bool GetSafeBool(LitJson.JsonData jsonData, string key, bool defaultValue)
	{
		return GetSafeBool(GetSafeValue(jsonData, key), defaultValue);
	}

	public static string GetSafeString(LitJson.JsonData value, string defaultValue)
	{
		return ((value != null) && value.IsString) ? ((string)value) : defaultValue;
	}

	public static int GetSafeInt(LitJson.JsonData value, int defaultValue)
	{
		return ((value != null) && value.IsNatural) ? ((int)value) : defaultValue;
	}

	public static float GetSafeFloat(LitJson.JsonData value, float defaultValue)
	{
		return ((value != null) && value.IsReal) ? ((float)((double)value)) : defaultValue;
	}

	public static bool GetSafeBool(LitJson.JsonData value, bool defaultValue)
	{
		return ((value != null) && value.IsBoolean) ? ((bool)value) : defaultValue;
	}

	public static int GetSafeJsonArrayCount(LitJson.JsonData jsonData)
	{
		return ((jsonData != null) && jsonData.IsArray) ? jsonData.Count : 0;
	}
}
