/*
 * Names the app's scenes and sorts them by how they load. Three scenes are built into the app; the
 * rest come from asset bundles. A scene in the built-in set also needs the common resources scene.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AppScene {

    public const string SplashScreen = "SplashScreen";
    public const string Title = "Title";
    public const string Download = "Download";
    public const string Prologue = "Prologue";
    public const string Home = "Home";
    public const string Battle = "Battle";
    public const string BattleMenu = "BattleMenu";
    public const string Gacha = "Gacha";
    public const string MultiBattleResume = "MultiBattleResume";

    /// <summary>
    /// アセットバンドル以外でのロード
    /// </summary>
    /// <param name="sceneName"></param>
    /// <returns></returns>
    public static bool IsBuiltInScene(string sceneName) {
        switch (sceneName) {
            case SplashScreen:
            case Download:
            case Title:
                return true;
        }

        return false;
    }

    /// <summary>
    /// For the scene names defined here, this returns true for the same three scenes as
    /// IsBuiltInScene; Home or Battle, for example, return false.
    /// </summary>
    public static bool NeedsCommonResourcesScene(string sceneName) {
        if (IsBuiltInScene(sceneName)) {
            return true;
        }

        switch (sceneName) {
            case Title:
                return true;
        }

        return false;
    }

    static Dictionary<string, int> commonAssetBundleDependenceDict;
    static Dictionary<string, int> commonBuiltinResourceDependenceDict;
}
