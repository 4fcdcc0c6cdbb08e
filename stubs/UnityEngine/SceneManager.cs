// Stand-in for the engine's scene management: a scene is loaded by name; the previous scene's objects
// (not the DontDestroyOnLoad ones) are destroyed and the next scene's root object, "<name>SceneRoot",
// carrying the component "<name>Scene", is built. Scene content beyond that is engine content, not shipped;
// a host may add it through sceneLoaded.
using System;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly int handle;
        internal Scene(int handle) { this.handle = handle; }
        public string name { get { return SceneManager.NameOf(handle); } }
        public int buildIndex { get { return -1; } }
    }

    public static class SceneManager
    {
        internal static int activeHandle;
        static string activeName = "";
        static string pendingName;
        static AsyncOperation pendingOperation;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static string NameOf(int handle) { return handle == activeHandle ? activeName : ""; }

        public static Scene GetActiveScene() { return new Scene(activeHandle); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            pendingName = sceneName;
            pendingOperation = null;
        }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            pendingName = sceneName;
            string target = sceneName;
            pendingOperation = new AsyncOperation();
            pendingOperation.doneWhen = () => activeName == target && pendingName == null;
            return pendingOperation;
        }

        internal static void ApplyPendingLoad()
        {
            if (pendingName == null) return;
            string name = pendingName;
            pendingName = null;
            foreach (GameObject g in GameObject.Live.ToArray())
                if (g.transform.parent == null && !g.dontDestroy) g.DestroyHierarchy();
            activeHandle++;
            activeName = name;
            Debug.Log("[Scene] " + name);
            var root = new GameObject(name + "SceneRoot");
            Type sceneType = ScriptAssemblies()
                .Select(a => a.GetType(name + "Scene", false)).FirstOrDefault(t => t != null && typeof(Component).IsAssignableFrom(t));
            if (sceneType != null) root.AddComponent(sceneType);
            // The loaded scene's message to every running behaviour, the kept ones included.
            PlayerLoop.SendApplicationMessage("OnLevelWasLoaded", GetActiveScene().buildIndex);
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }

        // The game's scripts, loaded as the engine loads them before the first scene.
        static System.Collections.Generic.IEnumerable<System.Reflection.Assembly> ScriptAssemblies()
        {
            try { System.Reflection.Assembly.Load("Assembly-CSharp"); } catch (System.IO.IOException) { }
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        internal static void ResetScenes()
        {
            pendingName = null;
            activeName = "";
            activeHandle++;
        }
    }
}
