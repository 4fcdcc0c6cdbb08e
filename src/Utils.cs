/*
 * Static helpers: length and index checks for arrays and lists that accept null, cached name/value
 * tables for enums with string conversion built on them, a bubble sort, and a timer for spreading
 * coroutine work over frames. The enum tables live in two static dictionaries keyed by enum type;
 * each is filled on first request and reused afterwards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class Utils
{
	/// List, Array共通
	/// null, list.Count == 0 それぞれに対応した関数

	public static bool IsNullOrEmpty<T>(this T[] list)
	{
		return (list == null || list.Length == 0);
	}

	public static bool IsNullOrEmpty<T>(this List<T> list)
	{
		return (list == null || list.Count == 0);
	}

	public static int SafeLength<T>(this T[] list)
	{
		return list != null ? list.Length : 0;
	}

	public static int SafeCount<T>(this List<T> list)
	{
		return list != null ? list.Count : 0;
	}

	public static bool IsValidIndex<T>(this T[] list, int index)
	{
		// SafeLength makes a null array count as empty, so every index is invalid for it instead
		// of throwing.
		return 0 <= index && index < list.SafeLength();
	}

	public static bool IsValidIndex<T>(this List<T> list, int index)
	{
		return 0 <= index && index < list.SafeCount();
	}

	public static T SafeAt<T>(T[] list, int index, T defaultValue)
	{
		return IsValidIndex(list, index) ? list[index] : defaultValue;
	}

	public static T SafeAt<T>(List<T> list, int index, T defaultValue)
	{
		return IsValidIndex(list, index) ? list[index] : defaultValue;
	}

	public static Dictionary<string, T> GetUnrefEnumStringTable<T>()
		where T : struct
	{
		Dictionary<string, T> table = null;

		if (UnrefEnumStringTables.ContainsKey(typeof(T)))
		{
			table = (Dictionary<string, T>)(UnrefEnumStringTables[typeof(T)]);
		}

		if (table == null)
		{
			table = new Dictionary<string, T>();
			// Enum values must be distinct, because two names sharing one value would add the same
			// key twice, and Add throws on that.
			foreach (T enumValue in Enum.GetValues(typeof(T)))
			{
				table.Add(enumValue.ToString(), enumValue);
			}
			UnrefEnumStringTables[typeof(T)] = table;
		}

		return table;
	}

	public static Dictionary<T, string> GetRefEnumStringTable<T>()
		where T : struct
	{
		Dictionary<T, string> table = null;

		if (RefEnumStringTables.ContainsKey(typeof(T)))
		{
			table = (Dictionary<T, string>)(RefEnumStringTables[typeof(T)]);
		}

		if (table == null)
		{
			table = new Dictionary<T, string>();
			foreach (T enumValue in Enum.GetValues(typeof(T)))
			{
				table.Add(enumValue, enumValue.ToString());
			}
			RefEnumStringTables[typeof(T)] = table;
		}

		return table;
	}

	/// <summary>
	/// The type parameter named Enum hides System.Enum here, hence the full name; every name
	/// counts, including names that share a value.
	/// </summary>
	public static int EnumLength<Enum>()
	{
		return System.Enum.GetNames(typeof(Enum)).Length;
	}

	public static T ToEnum<T>(this string s)
		where T : struct
	{
		T value;

		// Null or empty input gives default(T) silently; any other unmatched string logs an error
		// and also gives default(T).
		if (string.IsNullOrEmpty(s))
		{
			value = default(T);
		}
		else if (TryToEnum<T>(s, out value) == false)
		{
			UnityEngine.Debug.LogErrorFormat(@"ToEnum failed: type = {0}, string = {1}", typeof(T).ToString(), s);
			value = default(T);
		}

		return value;
	}

	public static T ToEnum<T>(string s, T defaultValue)
		where T : struct
	{
		T value;

		if (TryToEnum<T>(s, out value) == true)
		{
			return value;
		}

		return defaultValue;
	}

	public static bool TryToEnum<T>(string s, out T value)
		where T : struct
	{
		value = default(T);

		if (string.IsNullOrEmpty(s))
		{
			return false;
		}

		// Matching is by exact, case-sensitive name through the cached table, so a numeric string
		// such as "1" never matches.
		Dictionary<string, T> table = GetUnrefEnumStringTable<T>();
		if (table != null && table.TryGetValue(s, out value))
		{
			return true;
		}

		return false;
	}

	public static string ToString<T>(T type)
		where T : struct
	{
		Dictionary<T, string> table = GetRefEnumStringTable<T>();
		string value;
		if (table != null && table.TryGetValue(type, out value))
		{
			return value;
		}
		return null;
	}

	public static void BubbleSort<T>(ref List<T> list, Comparison<T> comparison)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			for (int j = 0; j < list.Count - 1 - i; ++j)
			{
				// Swapping only when the comparison is strictly positive keeps equal items in
				// their order, so the sort is stable.
				if (comparison(list[j], list[j + 1]) > 0)
				{
					T temp = list[j + 1];
					list[j + 1] = list[j];
					list[j] = temp;
				}
			}
		}
	}

	public static void BubbleSort<T>(ref List<T> list, Comparison<T>[] comparisons)
	{
		// Because each pass is stable, the last comparison becomes the primary key and earlier
		// ones break its ties. For example, with [byName, byPrice], items end up ordered by price,
		// then by name.
		for (int i = 0; i < comparisons.Length; ++i)
		{
			BubbleSort(ref list, comparisons[i]);
		}
	}


	/// <summary>
	/// 条件が true を返すまで毎フレーム待つ（Time.timeScale の影響を受けない実時間の待ち）
	/// </summary>
	public static CustomYieldInstruction WaitForRealSeconds(Func<bool> isDone)
	{
		return new WaitUntil(isDone);
	}

	private static float StartTime = 0;
	private static float PrevTime = 0;
	private static Dictionary<Type, object> UnrefEnumStringTables = new Dictionary<Type, object>();
	private static Dictionary<Type, object> RefEnumStringTables = new Dictionary<Type, object>();


	/// <summary>
	/// コルーチン中の処理分散を行ったかをチェックする
	/// 時間を調べるためのタイマーをセット
	/// </summary>
	public static void CheckCoroutineReturnTimingSetup()
	{
		StartTime = PrevTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// コルーチン中の処理分散を行ったかをチェックする
	/// 指定した秒数が経過していたら、時間を書き換えて返す
	/// </summary>
	/// <returns><c>true</c>, if coroutine return timing was checked, <c>false</c> otherwise.</returns>
	/// <param name="elapsedTime">Elapsed time.</param>
	public static bool CheckCoroutineReturnTiming(float elapsedTime = 1.0f / 30.0f)
	{
		float now = Time.realtimeSinceStartup;
		float barrierTime = PrevTime + elapsedTime;
		// Logs through UnityEngine.Debug on every call, whether or not the threshold is reached.
		UnityEngine.Debug.LogFormat(@"Time elapsed: {0:f1} ms (total {1} sec)", (now-PrevTime)*1e3f, now-StartTime);
		// With the default of 1/30 s: PrevTime 10.000 and now 10.040 give a barrier near 10.033,
		// so the call returns true and moves PrevTime to 10.040. The next call then needs now to
		// be about 10.073 or later.
		if(now >= barrierTime)
		{
			PrevTime = now;
			return true;
		}
		return false;
	}
}
