/*
 * Drives a medal particle burst that flies from a start point to one or two targets, and plays a
 * ticking sound while it runs. Play or Play2 stores the positions, delays and stop timers,
 * configures the main and optional sub particle system, and picks a sound from the medal count.
 * BatchUpdate runs through the registration made in Awake. On each pass it steers every live
 * particle, counts the timers down and stops emission when they run out. UpdateParticle pulls
 * particles toward the target along a cubic curve, and when Splashes is set it scatters them using
 * the shared offset table that Initialize fills.
 */
using UnityEngine;
using System;

public class BattleMedalEffect : EngineBehaviour
{
    public bool IsDiamond;
    public Vector3 StartPos { get; private set; }
    public Vector3 EndPos1 { get; private set; }
    public Vector3 EndPos2 { get; private set; }
    public bool Splashes { get; private set; }
    public ParticleSystem Particle;
    /// <summary>
    /// Scratch buffer sized from the main system's maxParticles in Awake and reused for the sub
    /// system, so at most that many sub particles are read back per pass.
    /// </summary>
    private ParticleSystem.Particle[] particleBuffer;
    private float delayTime;
    private float remainedTime;
    private int soundId;
    private const float soundInterval = 0.04f;
    private float soundTimer;
    private float soundDuration;
    /// <summary>
    /// Assigning captures the sub system's own start delay once. PlayCore rewrites startDelay on
    /// every play, so keeping the original here stops the extra delay from piling up across plays.
    /// </summary>
    public ParticleSystem SubParticle
    {
        get { return subParticle; }
        set
        {
            subParticle = value;
            if (subParticle != null)
            {
                SubParticleDelayTime = subParticle.startDelay;
            }
            else
            {
                SubParticleDelayTime = 0;
            }
        }
    }
    public float SubParticleDelayTime { get; set; }
    private ParticleSystem subParticle;
    private float subRemainedTime;

    /// <summary>
    /// Shared 256-entry table of random offsets inside a sphere of radius 2.5. Initialize must have
    /// run before any effect with Splashes updates, because UpdateParticle indexes this table
    /// directly.
    /// </summary>
    public static Vector3[] EndPosRandomOffset = null;
    public static void Initialize()
    {
        float range = 2.5f;
        EndPosRandomOffset = new Vector3[256];
        for (int i = 0; i < EndPosRandomOffset.Length; i++)
        {
            EndPosRandomOffset[i] = UnityEngine.Random.insideUnitSphere * range;
        }
    }

    void Awake()
    {
        if (Particle == null)
        {
            Particle = GetComponent<ParticleSystem>();
        }
        particleBuffer = new ParticleSystem.Particle[Particle.maxParticles];
        // BatchUpdate runs through this registration; the class has no Update of its own.
        BatchUpdateManager.Register(this);
    }

    public static float DelayTime
    {
        get
        {
            return ResourceManager.BattleLocalConfig.MedalEffectDelayTime;
        }
    }

    public static float LifeTime
    {
        get
        {
            return ResourceManager.BattleLocalConfig.MedalEffectLifeTime;
        }
    }

    /// <summary>
    /// Scales the medal count by the configured per-point time, then clamps it between the
    /// configured minimum and maximum. For example, with 0.01 per point, a 0.5 minimum and a 2
    /// maximum, 300 medals give 3, clamped to 2, and 10 medals give 0.1, raised to 0.5.
    /// </summary>
    public static float PlayingTime(int medal)
    {
        BattleLocalConfig config = ResourceManager.BattleLocalConfig;
        float time = medal * config.MedalEffectPlayingTimePerPoint;
        return Mathf.Min(Mathf.Max(time, config.MedalEffectTimeMin), config.MedalEffectTimeMax);
    }

    public void Play(int medals, float playTime, Vector3 from, Vector3 to, Vector3 dir, bool splashes, float delay = 0)
    {
        PlayCore(medals, playTime, from, to, to, dir, splashes, delay);
    }

    /// <summary>
    /// A distinct second target switches UpdateParticle to the two-target blend; Play passes the
    /// same point twice and gets the single-target path.
    /// </summary>
    public void Play2(int medals, float playTime, Vector3 from, Vector3 to, Vector3 to2, Vector3 dir, bool splashes, float delay = 0)
    {
        PlayCore(medals, playTime, from, to, to2, dir, splashes, delay);
    }

    private void PlayCore(int medals, float playTime, Vector3 from, Vector3 to, Vector3 to2, Vector3 dir, bool splashes, float delay = 0)
    {
        StartPos = from;
        EndPos1 = to;
        EndPos2 = to2;
        Splashes = splashes;
        delayTime = delay;
        // Emission stops after the play time, counted from when particles begin, which is after
        // the configured delay plus the caller's delay. For example, playTime 1, DelayTime 0.5 and
        // delay 0.2 give 1.7.
        remainedTime = playTime + DelayTime + delay;
        Quaternion rot = Quaternion.LookRotation(dir);
        transform.localPosition = from;
        transform.localRotation = rot;
        if (SubParticle != null)
        {
            SubParticle.transform.localPosition = from;
            SubParticle.transform.localRotation = rot;
        }

        float simulateTime = 0;
        if (IsDiamond)
        {
            simulateTime = 10;
        }

        // particle
        Particle.startDelay = DelayTime + delay;
        Particle.startLifetime = LifeTime;
        Particle.Simulate(simulateTime);
        Particle.Play();
        if (SubParticle != null)
        {
            // The sub system waits its own start delay on top of the shared delay, and its stop
            // timer is shifted by the same amount, so it runs for the same span as the main
            // system.
            subRemainedTime = remainedTime + SubParticleDelayTime;
            SubParticle.startDelay = DelayTime + delay + SubParticleDelayTime;
            SubParticle.startLifetime = LifeTime;
            SubParticle.Simulate(simulateTime);
            SubParticle.Play();
        }

        if (medals <= 0)
        {
            // With no medals, the stop timer is set just above zero, so BatchUpdate stops emission
            // on its next pass.
            remainedTime = 0.001f;
        }

        // Thresholds are checked from the highest down: 1000 or more, then 200 or more, then zero
        // or more. Only a negative count reaches the last branch.
        if (medals >= 1000)
        {
            soundId = 77;
        }
        else if (medals >= 200)
        {
            soundId = 76;
        }
        else if (medals >= 0)
        {
            soundId = 75;
        }
        else
        {
            soundId = 0;
        }

        if (!IsDiamond)
        {
            // The first non-diamond sound fires after one interval plus up to 0.02 of jitter. It
            // then keeps repeating until soundDuration runs out, which is the play span plus five
            // intervals.
            soundTimer = soundInterval + UnityEngine.Random.Range(0f, 0.02f);
            soundDuration = remainedTime + soundInterval * 5;
        }
        else
        {
            // ダイアモンドの場合は連続再生しない
            soundTimer = 0.35f + UnityEngine.Random.Range(0f, 0.02f);
            soundDuration = remainedTime + soundInterval * 1 + 0.35f;;
        }
    }

    public override void BatchUpdate()
    {
        int particles = Particle.GetParticles(particleBuffer);
        if (0 < particles)
        {
            for (int i = 0; i < particles; i++)
            {
                UpdateParticle(ref particleBuffer[i]);
            }
            Particle.SetParticles(particleBuffer, particles);
        }

        if (SubParticle != null)
        {
            int particles2 = SubParticle.GetParticles(particleBuffer);
            if (0 < particles2)
            {
                for (int i = 0; i < particles2; i++)
                {
                    UpdateParticle(ref particleBuffer[i]);
                }
                SubParticle.SetParticles(particleBuffer, particles2);
            }
        }

        if (remainedTime > 0)
        {
            remainedTime -= Engine.GameDeltaTime;
            if (remainedTime <= 0)
            {
                Particle.Stop();
                remainedTime = 0;
            }
        }

        if (subRemainedTime > 0)
        {
            subRemainedTime -= Engine.GameDeltaTime;
            if (subRemainedTime <= 0)
            {
                SubParticle.Stop();
                subRemainedTime = 0;
            }
        }

        if (delayTime > 0)
        {
            delayTime -= Engine.GameDeltaTime;
            if (delayTime <= 0)
            {
                delayTime = 0;
            }
        }

        if (soundDuration >= 0)
        {
            soundDuration -= Engine.GameDeltaTime;

            soundTimer -= Engine.GameDeltaTime;
            if (soundTimer <= 0)
            {
                AudioManager.PlaySystemSound(soundId);
                // The timer is rearmed as the interval minus the leftover, which is zero or
                // negative. An overshoot of 0.01 therefore gives 0.05 until the next sound.
                soundTimer = soundInterval - soundTimer;
                if (IsDiamond)
                {
                    // Diamond plays a single sound: forcing soundDuration below zero ends this
                    // block from the next pass on.
                    soundDuration = -1;
                }
            }
        }
    }

    void UpdateParticle(ref ParticleSystem.Particle particle)
    {
        // Progress through the particle's life, from 0 at birth to 1 at death; for example, 0.6
        // remaining of a 2 lifetime gives 0.7.
        float timeFrac = 1 - particle.lifetime / particle.startLifetime;
        if (EndPos1 == EndPos2)
        {
            if (timeFrac > 0)
            {
                float frac = 1;
                if (timeFrac < 1)
                {
                    frac = timeFrac / 1f;
                }
                // Cubing keeps the pull weak early and strong late. The lerp starts from the
                // current position on every pass, so the pull compounds: at timeFrac 0.5 each pass
                // closes 12.5% of the remaining gap, and from timeFrac 1 the particle snaps onto
                // the target.
                frac = frac * frac * frac;

                Vector3 endPos = EndPos2;
                if (Splashes)
                {
                    // The low eight bits of the seed pick a fixed slot in the 256-entry table, so
                    // each particle keeps the same landing offset on every pass.
                    int index = ((int)particle.randomSeed) & 255;
                    endPos += EndPosRandomOffset[index];
                }

                particle.position = Vector3.Lerp(particle.position, endPos, frac);
                if (Splashes && timeFrac > 0.8f)
                {
                    // Splash particles vanish in the last fifth of their life.
                    particle.size = 0;
                }
            }
        }
        else
        {
            if (timeFrac > 0)
            {
                float frac = 1;
                if (timeFrac < 1)
                {
                    frac = timeFrac / 1f;
                }
                frac = frac * frac * frac;

                Vector3 endPos1 = EndPos1;
                Vector3 endPos2 = EndPos2;
                if (Splashes)
                {
                    int index = ((int)particle.randomSeed) & 255;
                    // The second-target scatter is four times wider, reaching a radius of up to
                    // 10.
                    endPos2 += EndPosRandomOffset[index] * 4;
                }

                Vector3 pos1 = Vector3.Lerp(particle.position, endPos1, frac);
                Vector3 pos2 = Vector3.Lerp(particle.position, endPos2, frac);
                // Blend weight from the first-target path to the second is 1.5 times timeFrac
                // squared, capped at 1. So timeFrac 0.5 gives 0.375, and from about 0.82 on the
                // particle follows the second-target path fully.
                float frac2 = Mathf.Min((timeFrac * timeFrac) * 1.5f, 1);
                particle.position = Vector3.Lerp(pos1, pos2, frac2);
                if (Splashes && timeFrac > 0.8f)
                {
                    particle.size = 0;
                }
            }
        }
    }
}
