// Stand-in for the Unity engine's ParticleSystem: play state and time (a non-looping system ends after duration + start lifetime), main and emission modules writing through to the system; no particles are simulated.
using System;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting
    }

    public enum ParticleSystemGradientMode
    {
        Color,
        Gradient,
        TwoColors,
        TwoGradients,
        RandomColor
    }

    public enum ParticleSystemCurveMode
    {
        Constant,
        Curve,
        TwoCurves,
        TwoConstants
    }

    public sealed class ParticleSystem : Component, IComponentTicked
    {
        [Serializable]
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color colorMin;
            public Color colorMax;
            public Gradient gradient;

            public MinMaxGradient(Color color)
            {
                mode = ParticleSystemGradientMode.Color;
                colorMin = color;
                colorMax = color;
                gradient = null;
            }

            public MinMaxGradient(Color min, Color max)
            {
                mode = ParticleSystemGradientMode.TwoColors;
                colorMin = min;
                colorMax = max;
                gradient = null;
            }

            public MinMaxGradient(Gradient gradient)
            {
                mode = ParticleSystemGradientMode.Gradient;
                colorMin = Color.white;
                colorMax = Color.white;
                this.gradient = gradient;
            }

            public Color color
            {
                get { return colorMax; }
                set { colorMax = value; }
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }

            public static implicit operator MinMaxGradient(Gradient gradient)
            {
                return new MinMaxGradient(gradient);
            }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            /// <summary>
            /// Only the two constant modes carry data here. Unity's MinMaxCurve can also hold
            /// animation curves and a curve multiplier.
            /// </summary>
            public ParticleSystemCurveMode mode;
            public float constantMin;
            public float constantMax;

            public MinMaxCurve(float constant)
            {
                mode = ParticleSystemCurveMode.Constant;
                constantMin = constant;
                constantMax = constant;
            }

            public MinMaxCurve(float min, float max)
            {
                mode = ParticleSystemCurveMode.TwoConstants;
                constantMin = min;
                constantMax = max;
            }

            public float constant
            {
                get { return constantMax; }
                set { constantMax = value; }
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        // Module handles, as in the engine: copies of the struct still write to the system.
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration { get { return system.m_Duration; } set { system.m_Duration = value; } }
            public bool loop { get { return system.m_Loop; } set { system.m_Loop = value; } }
            public bool playOnAwake { get { return system.m_PlayOnAwake; } set { system.m_PlayOnAwake = value; } }
            public bool useUnscaledTime { get { return system.m_UseUnscaledTime; } set { system.m_UseUnscaledTime = value; } }
            public float simulationSpeed { get { return system.m_SimulationSpeed; } set { system.m_SimulationSpeed = value; } }
            public MinMaxGradient startColor { get { return system.m_StartColor; } set { system.m_StartColor = value; } }
            public MinMaxCurve startSize { get { return system.m_StartSize; } set { system.m_StartSize = value; } }
            public MinMaxCurve startSpeed { get { return system.m_StartSpeed; } set { system.m_StartSpeed = value; } }
            public MinMaxCurve startLifetime { get { return system.m_StartLifetime; } set { system.m_StartLifetime = value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled { get { return system.m_EmissionEnabled; } set { system.m_EmissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return system.m_RateOverTime; } set { system.m_RateOverTime = value; } }
            public float rateOverTimeMultiplier { get { return system.m_RateOverTime.constantMax; } set { system.m_RateOverTime.constantMax = value; } }
        }

        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private bool m_Loop = true;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private bool m_UseUnscaledTime;
        [SerializeField] private float m_SimulationSpeed = 1f;
        [SerializeField] private MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        [SerializeField] private MinMaxCurve m_StartSize = new MinMaxCurve(1f);
        [SerializeField] private MinMaxCurve m_StartSpeed = new MinMaxCurve(5f);
        [SerializeField] private MinMaxCurve m_StartLifetime = new MinMaxCurve(5f);
        [SerializeField] private bool m_EmissionEnabled = true;
        [SerializeField] private MinMaxCurve m_RateOverTime = new MinMaxCurve(10f);
        private bool playing;
        private bool paused;
        private bool wasActive;
        private bool awakeDone;
        private float playTime;

        public ParticleSystem()
        {
            ComponentTicker.Register(this);
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        [Obsolete("emissionRate property is deprecated. Use emission.rateOverTime instead.")]
        public float emissionRate
        {
            get { return m_RateOverTime.constantMax; }
            set { m_RateOverTime = value; }
        }

        public bool isPlaying
        {
            get { return playing && !paused; }
        }

        public bool isPaused
        {
            get { return paused; }
        }

        public bool isStopped
        {
            get { return !playing && !paused; }
        }

        public bool isEmitting
        {
            get { return isPlaying && m_EmissionEnabled && (m_Loop || playTime < m_Duration); }
        }

        public float time
        {
            get { return playTime; }
            set { playTime = value; }
        }

        private ParticleSystem[] Targets(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                if (!ps.gameObject.activeInHierarchy)
                {
                    continue;
                }
                ps.awakeDone = true;
                if (!ps.playing && !ps.paused)
                {
                    ps.playTime = 0f;
                }
                ps.playing = true;
                ps.paused = false;
            }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                if (ps.playing)
                {
                    ps.paused = true;
                }
            }
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.awakeDone |= ps.gameObject.activeInHierarchy;
                ps.playing = false;
                ps.paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
                {
                    ps.playTime = 0f;
                }
            }
        }

        /// <summary>
        /// The body is empty because no particles exist to remove; play state and time are left as
        /// they are. Unity removes the live particles.
        /// </summary>
        public void Clear(bool withChildren = true)
        {
        }

        // Plays on activation when playOnAwake is set (unless a script already played or stopped it
        // since); stops when deactivated; a non-looping system
        // finishes once its last particle would have died.
        void IComponentTicked.Tick()
        {
            bool active = gameObject.activeInHierarchy;
            if (active && !wasActive)
            {
                if (m_PlayOnAwake && !awakeDone)
                {
                    Play(false);
                }
                awakeDone = true;
            }
            else if (!active && wasActive)
            {
                Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
                awakeDone = false;
            }
            wasActive = active;
            if (!playing || paused)
            {
                return;
            }
            playTime += (m_UseUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * m_SimulationSpeed;
            // This stands in for Unity's wait until the last particle has died. With no particles
            // simulated, the end comes at duration plus the largest start lifetime. For example, a
            // duration of 5 and a lifetime of 5 stop the system once playTime reaches 10.
            if (!m_Loop && playTime >= m_Duration + m_StartLifetime.constantMax)
            {
                playing = false;
            }
        }
    }
}
