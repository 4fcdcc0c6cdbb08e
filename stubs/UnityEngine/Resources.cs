// Stand-in for the engine's Resources, TextAsset and ScriptableObject. Text assets are read from the
// files under the repository's Resources/ folder; a ScriptableObject is filled from a JSON data file of
// the same name; art, prefabs and clips that are not shipped come back as blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            // Only OnEnable is sent here; Unity's CreateInstance also calls Awake on the new
            // instance before OnEnable.
            PlayerLoop.Call(so, "OnEnable", null);
            return so;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        static string root;
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        /// <summary>The folder the assets are read from: RESOURCES_PATH, else the Resources/ folder of the
        /// nearest parent folder that holds Assembly-CSharp.csproj.</summary>
        public static string RootPath
        {
            get
            {
                if (root != null) return root;
                root = Environment.GetEnvironmentVariable("RESOURCES_PATH");
                for (string d = AppContext.BaseDirectory; root == null && d != null; d = Path.GetDirectoryName(d))
                    if (File.Exists(Path.Combine(d, "Assembly-CSharp.csproj"))) root = Path.Combine(d, "Resources");
                return root ?? (root = Path.Combine(Directory.GetCurrentDirectory(), "Resources"));
            }
            set { root = value; cache.Clear(); }
        }

        static string FindFile(string path)
        {
            string dir = Path.Combine(RootPath, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(path);
            return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name || Path.GetFileName(f) == name)
                .OrderBy(f => f.Length).FirstOrDefault();
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            if (cache.TryGetValue(key, out Object cached) && !Object.IsNull(cached)) return cached;
            Object asset = LoadNew(path, type);
            if (asset != null) { asset.name = Path.GetFileName(path); cache[key] = asset; }
            return asset;
        }

        static Object LoadNew(string path, Type type)
        {
            string file = FindFile(path);
            return FromData(Path.GetFileName(path), file != null ? File.ReadAllBytes(file) : null, type);
        }

        /// <summary>Makes the asset of the requested type from a data file's bytes (null: not shipped).
        /// A ScriptableObject's data names its class in "m_Script" where it is a subclass of the one asked for.</summary>
        internal static Object FromData(string name, byte[] data, Type type)
        {
            if (type == typeof(TextAsset) || (type == typeof(Object) && data != null))
                return data != null ? new TextAsset(data) : null;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                string json = data != null ? Encoding.UTF8.GetString(data).TrimStart('\uFEFF') : null;
                Type actual = type;
                if (json != null && System.Text.Json.Nodes.JsonNode.Parse(json)?["m_Script"] is System.Text.Json.Nodes.JsonNode script)
                    actual = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(script.GetValue<string>(), false))
                        .FirstOrDefault(t => t != null && type.IsAssignableFrom(t)) ?? type;
                ScriptableObject so = ScriptableObject.CreateInstance(actual);
                if (json != null) JsonUtility.FromJsonOverwrite(json, so);
                return so;
            }
            // A prefab or component with no data file still comes back as a blank placeholder
            // object in this stub, where Unity's Resources.Load gives null for a path that holds
            // no asset.
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = GameObject.CreatePlaceholder(name);
                return type == typeof(GameObject) ? (Object)prefab : prefab.GetComponent(type);
            }
            if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null && type.GetConstructors(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Length == 0)
                return null;
            // Any other type with a parameterless constructor, such as Sprite, is made blank even
            // when no file was found, unlike Unity, which gives null.
            return (Object)Activator.CreateInstance(type, true);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(RootPath, path);
            // Art not shipped (a sprite sheet's sprites) is one blank sprite, as Load makes it.
            if (!Directory.Exists(dir)) return typeof(T) == typeof(Sprite) ? new[] { Load<T>(path) } : new T[0];
            return Directory.GetFiles(dir).Select(f => Path.Combine(path, Path.GetFileNameWithoutExtension(f)))
                .Distinct().Select(p => Load<T>(p)).Where(a => a != null).ToArray();
        }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest { asset = Load<T>(path) }; }
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { asset = Load(path, type) }; }
        /// <summary>
        /// Nothing is unloaded in this stub, unlike Unity, which frees assets no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }
}
