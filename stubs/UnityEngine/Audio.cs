// Stand-in for the engine's audio: AudioClip, AudioSource, and UnityEngine.Audio's AudioMixer and
// AudioMixerGroup. No sound is made: a source keeps its settings and plays its clip on its own clock
// (real time, as audio ignores the time scale), so isPlaying holds for the clip's length (over the
// pitch) after Play, PlayDelayed's delay included, and for one-shots. Clips that are not shipped are
// blank placeholders one second long.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        protected AudioMixer() { }
        /// <summary>Sets an exposed parameter (a group's volume in dB ...).</summary>
        public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
    }

    public class AudioMixerGroup : Object
    {
        protected AudioMixerGroup() { }
    }
}

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }
        public float length { get; private set; } = 1f;
    }

    public sealed class AudioSource : Behaviour
    {
        float playClock = -1f, playEnd;
        readonly List<float> oneShotEnds = new List<float>();

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool isPlaying
        {
            get { return playClock >= 0f && (loop || playClock < playEnd) || oneShotEnds.Count > 0; }
        }

        public void Play() { PlayDelayed(0f); }
        public void PlayDelayed(float delay)
        {
            if (clip == null) { Stop(); return; }
            playClock = 0f;
            playEnd = delay + clip.length / Math.Max(Math.Abs(pitch), 0.01f);
        }
        public void PlayOneShot(AudioClip oneShot) { PlayOneShot(oneShot, 1f); }
        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            if (oneShot != null) oneShotEnds.Add(oneShot.length / Math.Max(Math.Abs(pitch), 0.01f));
        }
        public void Stop() { playClock = -1f; oneShotEnds.Clear(); }

        void Update()
        {
            float dt = Time.unscaledDeltaTime;
            if (playClock >= 0f)
            {
                playClock += dt;
                if (!loop && playClock >= playEnd) playClock = -1f;
            }
            for (int i = oneShotEnds.Count - 1; i >= 0; i--)
                if ((oneShotEnds[i] -= dt) <= 0f) oneShotEnds.RemoveAt(i);
        }
        void OnDisable() { Stop(); }
    }
}
