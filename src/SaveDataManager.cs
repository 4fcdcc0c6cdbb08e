using System;
using System.IO;
using UnityEngine;

/// <summary>
/// 端末へのデータ保存. persistentDataPath の下に「名前.拡張子」のファイルで保存する.
/// </summary>
public static class SaveDataManager
{
	private static string GetPath(string fileName, string extension)
	{
		return Path.Combine(Application.persistentDataPath, fileName + "." + extension);
	}

	public static bool ExistFile(string fileName, string extension)
	{
		return File.Exists(GetPath(fileName, extension));
	}

	public static bool SaveString(string data, string fileName, string extension)
	{
		try
		{
			string path = GetPath(fileName, extension);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, data);
			return true;
		}
		catch (Exception e)
		{
			Debug.LogWarning("SaveDataManager.SaveString " + fileName + ": " + e.Message);
			return false;
		}
	}

	public static bool LoadString(out string data, string fileName, string extension)
	{
		data = null;
		try
		{
			data = File.ReadAllText(GetPath(fileName, extension));
			return true;
		}
		catch (Exception e)
		{
			Debug.LogWarning("SaveDataManager.LoadString " + fileName + ": " + e.Message);
			return false;
		}
	}

	public static void DeleteFile(string fileName, string extension)
	{
		string path = GetPath(fileName, extension);
		if (File.Exists(path))
		{
			File.Delete(path);
		}
	}
}
