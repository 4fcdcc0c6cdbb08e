// Stand-in for the engine's animation API: Animator (state machine player), AnimatorStateInfo,
// the legacy Animation component with its AnimationStates, AnimationClip, WrapMode and QueueMode.
// No clip data is shipped, so a clip is a blank one second long; time advances with the frame loop
// while the component is on a running object. The animator controllers' graphs are not shipped
// either: a played state is held until one clip length past its end, then the animator leaves it
// (as a state with an exit-time transition does) for an unnamed state whose normalizedTime stays
// past 1, so code waiting for an animation's end or for the animator to leave a state goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int fullPath, shortName;
        internal float normalized, clipLength;

        public int fullPathHash { get { return fullPath; } }
        public float normalizedTime { get { return normalized; } }
        public float length { get { return clipLength; } }
        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h == fullPath || h == shortName;
        }
    }

    public class Animator : Behaviour
    {
        const string BaseLayer = "Base Layer";
        /// <summary>Seconds a state of the placeholder controller lasts.</summary>
        internal const float ClipLength = 1f;

        class LayerState { public int fullPath, shortName; public float time; public bool left; }

        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        readonly Dictionary<int, LayerState> layers = new Dictionary<int, LayerState>();
        readonly List<string> layerNames = new List<string> { BaseLayer };
        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();

        public float speed { get; set; } = 1f;

        /// <summary>The engine's name hash: CRC-32 of the UTF-8 name.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            int hash = (int)~crc;
            lock (names) names[hash] = name;
            return hash;
        }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            // Here a layer of -1 is taken as layer 0. In Unity, -1 plays the first state of that
            // name on any layer.
            if (layer < 0) layer = 0;
            string layerName = layer < layerNames.Count ? layerNames[layer] : BaseLayer;
            var s = new LayerState();
            string name;
            lock (names) names.TryGetValue(stateNameHash, out name);
            if (name != null && name.Contains('.'))
            {
                s.fullPath = stateNameHash;
                s.shortName = StringToHash(name.Substring(name.LastIndexOf('.') + 1));
            }
            else
            {
                s.shortName = stateNameHash;
                s.fullPath = name != null ? StringToHash(layerName + "." + name) : stateNameHash;
            }
            // Every call starts a fresh state at time 0 unless a time is given. In Unity, a
            // negative-infinity time lets a state that is already playing go on from its current
            // time.
            if (!float.IsNegativeInfinity(normalizedTime)) s.time = normalizedTime * ClipLength;
            layers[layer] = s;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (!layers.TryGetValue(layerIndex, out LayerState s)) return new AnimatorStateInfo { clipLength = ClipLength };
            return new AnimatorStateInfo
            {
                fullPath = s.left ? 0 : s.fullPath,
                shortName = s.left ? 0 : s.shortName,
                normalized = s.time / ClipLength,
                clipLength = ClipLength,
            };
        }

        public int GetLayerIndex(string layerName)
        {
            int i = layerNames.IndexOf(layerName);
            // Here an unknown layer name is added and given a new index. Unity returns -1 for it.
            if (i < 0) { layerNames.Add(layerName); i = layerNames.Count - 1; }
            return i;
        }
        public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { bools[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { return bools.TryGetValue(id, out bool v) && v; }
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        /// <summary>
        /// A trigger is stored as a true bool that nothing clears, so GetBool on it stays true. In
        /// Unity, a transition that uses the trigger resets it.
        /// </summary>
        public void SetTrigger(int id) { bools[id] = true; }

        /// <summary>Back to the default state with the parameters at their defaults.</summary>
        public void Rebind()
        {
            layers.Clear();
            bools.Clear();
        }

        void Update()
        {
            float dt = Time.deltaTime * speed;
            foreach (LayerState s in layers.Values)
            {
                s.time += dt;
                if (s.time >= 2f * ClipLength) s.left = true;
            }
        }

        // As the engine does, an animator whose object is deactivated starts again from its default state.
        void OnDisable() { layers.Clear(); }
    }

    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public class AnimationClip : Object
    {
        public AnimationClip() { }
        /// <summary>
        /// The length is settable here. In Unity, AnimationClip.length is read-only.
        /// </summary>
        public float length { get; set; } = Animator.ClipLength;
    }

    public class AnimationState
    {
        internal bool playing;
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public bool enabled { get { return playing; } set { playing = value; } }
        public float length { get { return clip.length; } }
        public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
    }

    public class Animation : Behaviour, IEnumerable
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        readonly List<AnimationState> queue = new List<AnimationState>();

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        /// <summary>The clip of that name; on a placeholder object (art not shipped) any name has a blank clip.</summary>
        public AnimationClip GetClip(string name)
        {
            if (name == null) return null;
            if (states.TryGetValue(name, out AnimationState s)) return s.clip;
            if (gameObject == null || !gameObject.isPlaceholder) return null;
            var c = new AnimationClip { name = name };
            states[name] = new AnimationState { name = name, clip = c, wrapMode = wrapMode };
            return c;
        }

        public AnimationState this[string name] { get { return GetClip(name) != null ? states[name] : null; } }
        public IEnumerator GetEnumerator() { return states.Values.ToList().GetEnumerator(); }

        public bool isPlaying { get { return states.Values.Any(s => s.playing) || queue.Count > 0; } }
        public bool IsPlaying(string name)
        {
            return states.TryGetValue(name, out AnimationState s) && (s.playing || queue.Contains(s));
        }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string name)
        {
            if (clip != null && name == clip.name && !states.ContainsKey(name))
                states[name] = new AnimationState { name = name, clip = clip, wrapMode = wrapMode };
            AnimationState s = this[name];
            if (s == null) return false;
            Stop();
            // Play always rewinds the state here. Unity stops only the others and leaves an
            // animation that is already playing at its current time.
            s.time = 0f;
            s.playing = true;
            return true;
        }

        public AnimationState PlayQueued(string name, QueueMode mode = QueueMode.CompleteOthers)
        {
            AnimationState s = this[name];
            if (s == null) return null;
            if (mode == QueueMode.PlayNow || !isPlaying) Play(name);
            else { queue.Remove(s); queue.Add(s); }
            return s;
        }

        public void Stop()
        {
            queue.Clear();
            foreach (AnimationState s in states.Values) { s.playing = false; s.time = 0f; }
        }
        public void Stop(string name)
        {
            if (!states.TryGetValue(name, out AnimationState s)) return;
            queue.Remove(s);
            s.playing = false;
            s.time = 0f;
        }
        public void Rewind(string name) { if (states.TryGetValue(name, out AnimationState s)) s.time = 0f; }

        void OnEnable() { if (playAutomatically && clip != null && !isPlaying) Play(); }

        void Update()
        {
            foreach (AnimationState s in states.Values.Where(x => x.playing).ToArray())
            {
                s.time += Time.deltaTime * s.speed;
                float len = s.length;
                if (s.time < len) continue;
                // Here PingPong wraps forward like Loop. Unity plays it back and forth.
                if (s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong) s.time = len > 0f ? s.time % len : 0f;
                else if (s.wrapMode == WrapMode.ClampForever) s.time = len;
                else { s.playing = false; s.time = 0f; }
            }
            if (queue.Count > 0 && !states.Values.Any(x => x.playing))
            {
                AnimationState next = queue[0];
                queue.RemoveAt(0);
                next.time = 0f;
                next.playing = true;
            }
        }
    }
}
