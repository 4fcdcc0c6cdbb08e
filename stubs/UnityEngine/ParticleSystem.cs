// Stand-in for the engine's ParticleSystem: the start settings the scripts scale and set, Play/Stop/
// Clear/Simulate with the system's own clock, and the particle list behind GetParticles/SetParticles
// (particles age with the clock and die at the end of their lifetime). No emission data is shipped,
// so the system emits none of its own. It derives from Behaviour here (the engine's is a Component)
// so that the frame loop runs its clock and plays it on activation when playOnAwake is set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Behaviour
    {
        public struct Particle
        {
            public Vector3 position;
            public Vector3 velocity;
            public float size;
            public uint randomSeed;
            public float startLifetime;
            /// <summary>Seconds the particle has left to live.</summary>
            public float lifetime;
            public Color32 color;
        }

        // The engine's defaults for a new system: it loops over a 5 s duration.
        const float Duration = 5f;
        const bool Looping = true;

        readonly List<Particle> particles = new List<Particle>();
        bool playing, paused;
        float clock;

        public float startDelay { get; set; }
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public float gravityModifier { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int maxParticles { get; set; } = 1000;

        /// <summary>Playing from Play until stopped, or, were it not looping, until its duration and last particle end.</summary>
        public bool isPlaying
        {
            get { return playing && (Looping || clock < startDelay + Duration + startLifetime || particles.Count > 0); }
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            if (!playing && !paused) clock = 0f;
            playing = true;
            paused = false;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Play(false);
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            playing = false;
            paused = false;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Stop(false);
        }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren)
        {
            particles.Clear();
            if (withChildren) foreach (ParticleSystem c in Children()) c.Clear(false);
        }
        /// <summary>Moves the system's clock on by t seconds (from its start when restart) and leaves it paused.</summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            if (restart) { clock = 0f; particles.Clear(); }
            Advance(t);
            playing = false;
            paused = true;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Simulate(t, false, restart);
        }

        public int GetParticles(Particle[] buffer)
        {
            int n = Math.Min(buffer.Length, particles.Count);
            particles.CopyTo(0, buffer, 0, n);
            return n;
        }
        public void SetParticles(Particle[] buffer, int size)
        {
            particles.Clear();
            for (int i = 0; i < size && i < buffer.Length && i < maxParticles; i++)
                if (buffer[i].lifetime > 0f) particles.Add(buffer[i]);
        }

        IEnumerable<ParticleSystem> Children()
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
                if (p != this) yield return p;
        }

        void Advance(float dt)
        {
            clock += dt;
            Vector3 gravity = new Vector3(0f, -9.81f * gravityModifier, 0f);
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                Particle p = particles[i];
                p.lifetime -= dt;
                if (p.lifetime <= 0f) { particles.RemoveAt(i); continue; }
                p.velocity += gravity * dt;
                p.position += p.velocity * dt;
                particles[i] = p;
            }
        }

        void OnEnable() { if (playOnAwake) Play(false); }
        void OnDisable() { Stop(false); Clear(false); }
        void Update() { if (playing) Advance(Time.deltaTime); }
    }
}
