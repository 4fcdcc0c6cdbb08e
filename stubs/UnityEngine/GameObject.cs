// Stand-in for the engine's GameObject: components, tags, layers, names, active flags, the live-object
// list the frame loop walks, and the clone behind Instantiate. A placeholder object (a prefab that is not
// shipped) answers a component query by adding that component, with its object fields filled by
// placeholder children, so the code that drives it runs on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> Live = new List<GameObject>();
        internal readonly List<Component> Components = new List<Component>();
        internal bool dontDestroy;
        internal bool isAsset;
        internal bool isPlaceholder;
        internal int placeholderDepth;
        internal int sceneHandle;
        bool activeSelfFlag = true;
        Transform transformComponent;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            sceneHandle = SceneManager.activeHandle;
            // Every object gets a RectTransform, where Unity gives a plain Transform to objects
            // outside the UI.
            transformComponent = new RectTransform();
            transformComponent.Attach(this);
            Components.Add(transformComponent);
            if (!asset) Live.Add(this);
        }

        /// <summary>A blank object that stands for a prefab or scene object that is not shipped.</summary>
        public static GameObject CreatePlaceholder(string name)
        {
            return new GameObject(name, true) { isPlaceholder = true };
        }

        public Transform transform { get { return transformComponent; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted, whereas Unity throws when the tag is not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy
        {
            get { return !destroyed && activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
        public Scene scene { get { return new Scene(sceneHandle); } }
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool before = activeInHierarchy;
            activeSelfFlag = value;
            bool after = activeInHierarchy;
            if (before != after) PlayerLoop.ActiveChanged(this, after);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return transformComponent;
            var c = NewComponent(type);
            c.Attach(this);
            Components.Add(c);
            FillSerializedDefaults(c);
            if (isPlaceholder) FillPlaceholderFields(c);
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (need != null && GetComponent(need) == null) AddComponent(need);
            if (!isAsset && activeInHierarchy) PlayerLoop.Added(c);
            return c;
        }

        /// <summary>As the engine loads a component, a constructor with arguments is not called (the nearest base
        /// class's plain one is).</summary>
        static Component NewComponent(Type type)
        {
            Func<Type, ConstructorInfo> plain = t => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (plain(type) != null) return (Component)Activator.CreateInstance(type, true);
            object c = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            Type made = type.BaseType;
            while (plain(made) == null) made = made.BaseType;
            plain(made).Invoke(c, null);
            return (Component)c;
        }

        static IEnumerable<FieldInfo> SerializedFields(Component c)
        {
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))) yield return f;
        }

        /// <summary>As the engine deserializes a component, a serialized string, array, list or serializable
        /// class is never null: an empty one stands where the data has none.</summary>
        static void FillSerializedDefaults(Component c)
        {
            foreach (FieldInfo f in SerializedFields(c))
            {
                Type ft = f.FieldType;
                if (f.GetValue(c) != null || typeof(Object).IsAssignableFrom(ft) || ft.IsInterface || ft.IsAbstract) continue;
                if (ft == typeof(string)) f.SetValue(c, "");
                else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                else if (ft.IsClass && ft.IsSerializable && !ft.IsGenericType && ft.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(c, Activator.CreateInstance(ft));
            }
        }

        void FillPlaceholderFields(Component c)
        {
            // A placeholder's image shows a blank sprite, as its art is not shipped.
            if (c is UI.Image image) image.sprite = (Sprite)Activator.CreateInstance(typeof(Sprite), true);
            if (placeholderDepth >= 3) return;
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.GetValue(c) != null) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    Type ft = f.FieldType;
                    if (typeof(Object).IsAssignableFrom(ft) && ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)
                    {
                        // A blank asset (mixer, material, clip, sprite ...) for the art that is not shipped.
                        if (ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                            f.SetValue(c, Activator.CreateInstance(ft, true));
                        continue;
                    }
                    if (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft)) continue;
                    if (ft.IsAbstract && ft != typeof(Component)) continue;
                    var child = new GameObject(f.Name, isAsset) { isPlaceholder = true, placeholderDepth = placeholderDepth + 1 };
                    child.transform.SetParent(transform, false);
                    if (ft == typeof(GameObject)) f.SetValue(c, child);
                    else f.SetValue(c, ft == typeof(Component) ? child.transform : child.GetComponent(ft));
                }
            }
        }

        internal void RemoveComponent(Component c)
        {
            if (!Components.Contains(c)) return;
            PlayerLoop.Removed(c, activeInHierarchy);
            Components.Remove(c);
            c.destroyed = true;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in Components) if (type.IsInstanceOfType(c)) return c;
            // A placeholder adds and returns the missing component, where Unity's GetComponent
            // returns null.
            if (isPlaceholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface) return AddComponent(type);
            return null;
        }
        public Component GetComponent(string type)
        {
            return Components.FirstOrDefault(c => c.GetType().Name == type);
        }
        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return Components.Where(type.IsInstanceOfType).ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component found = Walk(includeInactive).SelectMany(g => g.Components).FirstOrDefault(type.IsInstanceOfType);
            if (found == null && isPlaceholder && (includeInactive || activeInHierarchy)) found = GetComponent(type);
            return found;
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return Walk(includeInactive).SelectMany(g => g.Components).Where(type.IsInstanceOfType).ToArray();
        }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component GetComponentInParent(Type type)
        {
            // Inactive objects are searched too, whereas Unity's GetComponentInParent without
            // includeInactive skips them.
            for (Transform t = transform; t != null; t = t.parent)
            {
                Component c = t.gameObject.Components.FirstOrDefault(type.IsInstanceOfType);
                if (c != null) return c;
            }
            // A search of the parents conjures nothing: a button with no list above it has no list.
            return null;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        IEnumerable<GameObject> Walk(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && !isAsset) yield break;
            if (!includeInactive && !activeSelfFlag) yield break;
            yield return this;
            foreach (Transform child in transform.Children.ToArray())
                foreach (GameObject g in child.gameObject.Walk(includeInactive)) yield return g;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in Components.ToArray()) PlayerLoop.Call(c, methodName, value);
        }
        public void BroadcastMessage(string methodName, object value = null)
        {
            foreach (GameObject g in Walk(false).ToArray()) g.SendMessage(methodName, value);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                GameObject root = Live.FirstOrDefault(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy);
                Transform t = root?.transform.Find(parts[1]);
                return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
            }
            return Live.FirstOrDefault(g => !g.destroyed && g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Live.Where(g => !g.destroyed && g.tag == tag && g.activeInHierarchy).ToArray();
        }

        internal void DestroyHierarchy()
        {
            if (destroyed) return;
            foreach (Transform child in transform.Children.ToArray()) child.gameObject.DestroyHierarchy();
            bool active = activeInHierarchy;
            foreach (Component c in Components.ToArray()) PlayerLoop.Removed(c, active);
            // Destroyed before it leaves its parent: an object under an inactive parent does not wake on the way out.
            destroyed = true;
            transform.SetParent(null, true);
            foreach (Component c in Components) c.destroyed = true;
            Live.Remove(this);
        }

        /// <summary>Copies a hierarchy as Instantiate does; references inside it point at the copies.</summary>
        internal static GameObject Clone(GameObject source, Transform parent, bool worldPositionStays)
        {
            var map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Value is Component c && !(c is Transform)) Remap(c, map);
            root.name = source.name + "(Clone)";
            if (parent != null) root.transform.SetParent(parent, worldPositionStays);
            var added = new List<Component>();
            foreach (GameObject g in map.Values.OfType<GameObject>())
                if (g.activeInHierarchy) added.AddRange(g.Components);
            foreach (Component c in added) PlayerLoop.Added(c);
            return root;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false)
            {
                tag = source.tag, layer = source.layer, activeSelfFlag = source.activeSelfFlag,
                isPlaceholder = source.isPlaceholder, placeholderDepth = source.placeholderDepth
            };
            map[source] = copy;
            source.transform.CopyTo(copy.transform);
            map[source.transform] = copy.transform;
            foreach (Component c in source.Components)
            {
                if (c is Transform) continue;
                var cc = NewComponent(c.GetType());
                CopyFields(c, cc);
                cc.Attach(copy);
                copy.Components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.Children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        /// <summary>
        /// Every field is copied, private and non-serialized ones too, whereas Unity's Instantiate
        /// copies only serialized fields and leaves the rest at their initial values.
        /// </summary>
        static void CopyFields(object from, object to)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    // A clone's events are its own: the listeners added at run time are not copied.
                    if (!f.IsInitOnly && !(f.GetValue(from) is Events.UnityEventBase))
                        // A list is the clone's own, as the engine makes each instance's lists anew.
                        f.SetValue(to, f.GetValue(from) is System.Collections.IList list && !(list is Array) ? Activator.CreateInstance(list.GetType(), list) : f.GetValue(from));
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly) continue;
                    object v = f.GetValue(c);
                    // Only a direct field or an array of Objects is remapped; a list or a nested
                    // serializable class keeps pointing at the source, whereas Unity remaps those
                    // as well.
                    if (v is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
                    else if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
                    {
                        var copy = (Array)a.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object me)) copy.SetValue(me, i);
                        f.SetValue(c, copy);
                    }
                }
        }
    }
}
