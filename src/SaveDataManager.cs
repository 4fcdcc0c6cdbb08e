/*
 * Reads and writes whole text files named fileName plus extension under
 * Application.persistentDataPath. SaveString and LoadString report failure by returning false
 * instead of throwing.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Text save files of this device, kept under the application's persistent data folder.
/// </summary>
public static class SaveDataManager
{
    static string GetPath(string fileName, string extension)
    {
        // The extension is appended exactly as given, with no dot added, so "save" and ".txt" give
        // save.txt.
        return Path.Combine(Application.persistentDataPath, fileName + extension);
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
            // Creates any folders named in fileName, such as "slot/a", before writing; an existing
            // folder is left as it is.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Replaces the whole contents of an existing file.
            File.WriteAllText(path, data);
            return true;
        }
        catch (Exception)
        {
            // Every exception, whether from I/O or from a bad path, is reported only as false.
            return false;
        }
    }

    public static bool LoadString(out string data, string fileName, string extension)
    {
        // data stays null on every failure, including a missing file.
        data = null;
        try
        {
            data = File.ReadAllText(GetPath(fileName, extension));
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static void DeleteFile(string fileName, string extension)
    {
        string path = GetPath(fileName, extension);
        // Deleting a missing file does nothing. Errors thrown by Delete itself are not caught
        // here.
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }
}
