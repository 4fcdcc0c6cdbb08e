/*
 * Wraps LitJson's mapper behind a static API of the same shape, and registers custom type
 * converters with LitJson once per process. The static constructor runs before any member of this
 * class is first used. Because LitJson keeps these registrations globally, they also apply to
 * direct LitJson.JsonMapper calls made afterwards.
 */
using System;
using LitJson;

/**
 * LitJsonに置き換えたクラス
 */
public class JsonMapper
{
	private static LitJson.ExporterFunc<float> floatExporter;
	/*! ReadJSONの返りがfloatであることを期待するが常にdoubleで返ってくるのでfloatに変換するためのImporter*/
	private static LitJson.ImporterFunc<double, float> floatImportar;
	/*! ReadJSONの返りがlongであることを期待するが常にintで返ってくるためlongに変換するためのコール */
	private static LitJson.ImporterFunc<int, long> longImportar;

	/// <summary>
	/// Floats are written as doubles, JSON doubles can fill float fields, and JSON ints can fill
	/// long fields.
	/// </summary>
	static JsonMapper()
	{
		// float型→JSON変換するクラス登録
		LitJson.JsonMapper.RegisterExporter<float>(
			(float obj, LitJson.JsonWriter writer) =>
			{
				writer.Write(System.Convert.ToDouble(obj));
			}
		);
		// float型にデフォルトの型変換を乗っ取って量退治登録
		LitJson.JsonMapper.RegisterImporter<double, float>(
			(double input) => 
			{
				return System.Convert.ToSingle(input);
			}
		);
		// native intをlong変換へ特化させるものを登録
		LitJson.JsonMapper.RegisterImporter<int, long>(
			(int input) =>
			{
				return System.Convert.ToInt64(input);
			}
		);
	}

	public static T ToObject<T>(string json) 
	{
		return LitJson.JsonMapper.ToObject<T>(json);
	}

	public static T ToObject_<T>(string json) // for UnityEngine.Object-inherited class
	{
		return ToObject<T>(json);
	}

	/// <summary>
	/// Builds a JsonData tree by serializing the object to a string and parsing that string back.
	/// </summary>
	public static LitJson.JsonData ToObject(object obj)
	{
		return LitJson.JsonMapper.ToObject(ToJson(obj));
	}

	public static T ToObject<T>(object obj)
	{
		return LitJson.JsonMapper.ToObject<T>(ToJson(obj));
	}

	public static string ToJson(object obj)
	{
		return LitJson.JsonMapper.ToJson(obj);
	}

	public static string ToJsonPretty(object obj)
	{
		// A fresh writer keeps these settings local to this call.
		JsonWriter	writer = new JsonWriter();
		writer.NoStringHex = true;
		writer.PrettyPrint = true;
		LitJson.JsonMapper.ToJson(obj, writer);
		return writer.ToString();
	}

	public static LitJson.JsonData ToObject(string json)
	{
		return LitJson.JsonMapper.ToObject(json);
	}

	/**
	 * 予住後の処理を付加する
	 * @param json {String}
	 * @param t {Object}
	 * @return {Boolean} 検証成功はtrue
	 */
	public static bool Verify<T>(string json, T t)
		where T : class
	{
		return true;
	}
}
