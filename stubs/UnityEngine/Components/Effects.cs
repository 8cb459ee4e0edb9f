// Stand-in for Unity's ParticleSystem (with its main, emission and velocity modules) and Animator: they keep their settings and play nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        bool playOnAwake = true, emissionEnabled = true;
        MinMaxCurve startSpeed = new MinMaxCurve(5f), startLifetime = new MinMaxCurve(5f), rateOverTime = new MinMaxCurve(10f), velocityX;

        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;

        // Modules are views onto the system, as in Unity: setting a module's property changes the system.
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);

        public struct MinMaxCurve
        {
            /// <summary>
            /// The constant is dropped because this struct keeps no fields, unlike Unity's
            /// MinMaxCurve, which stores it and gives it back through constant.
            /// </summary>
            public MinMaxCurve(float constant) { }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public bool playOnAwake { get => ps.playOnAwake; set => ps.playOnAwake = value; }
            public MinMaxCurve startSpeed { get => ps.startSpeed; set => ps.startSpeed = value; }
            public MinMaxCurve startLifetime { get => ps.startLifetime; set => ps.startLifetime = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.emissionEnabled; set => ps.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => ps.rateOverTime; set => ps.rateOverTime = value; }
        }

        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal VelocityOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve x { get => ps.velocityX; set => ps.velocityX = value; }
        }
    }

    // Parameters are kept by name; there are no states or clips to run.
    public class Animator : Behaviour
    {
        readonly HashSet<string> triggers = new HashSet<string>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public float speed { get; set; } = 1f;
        /// <summary>
        /// Any name is accepted, and a trigger stays set until ResetTrigger because no transition
        /// ever uses it up; Unity warns about a parameter its controller lacks and clears a trigger
        /// once a transition consumes it.
        /// </summary>
        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);
        public void SetBool(string name, bool value) => bools[name] = value;
        public void SetInteger(string name, int value) => ints[name] = value;
    }
}
