// Stand-in for the Unity engine's particle system. It holds the values set on it; nothing is
// simulated, so it has no particles. The modules are structs whose setters write through to the
// system, as in the engine.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Play and Stop only flip isPlaying, on this system and, by default, on the systems
    /// GetComponentsInChildren returns. The startSize and startLifetime properties read and write
    /// the main values' curves through their constant.
    /// </summary>
    public sealed class ParticleSystem : Component
    {
        internal struct MainValues { public float duration, startSizeMultiplier, startSizeXMultiplier, startSizeYMultiplier, startSizeZMultiplier; public MinMaxCurve startSpeed, startSize, startLifetime, startRotation; public MinMaxGradient startColor; }
        internal struct ShapeValues { public float radius, angle, randomDirectionAmount, sphericalDirectionAmount, normalOffset; public Vector3 scale; }
        internal struct XYZValues { public MinMaxCurve x, y, z; }
        internal MainValues m = new MainValues
        {
            duration = 5, startSizeMultiplier = 1, startSizeXMultiplier = 1, startSizeYMultiplier = 1, startSizeZMultiplier = 1,
            startSpeed = 5, startSize = 1, startLifetime = 5, startColor = Color.white
        };
        internal ShapeValues sh = new ShapeValues { radius = 1, angle = 25, scale = Vector3.one };
        internal XYZValues vel, force;
        internal MinMaxCurve rate = 10;

        public MainModule main => new MainModule { s = this };
        public EmissionModule emission => new EmissionModule { s = this };
        public ShapeModule shape => new ShapeModule { s = this };
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule { s = this };
        public ForceOverLifetimeModule forceOverLifetime => new ForceOverLifetimeModule { s = this };
        /// <summary>
        /// This returns a default, empty module tied to no system, where Unity's module writes
        /// through to the system like the others.
        /// </summary>
        public LimitVelocityOverLifetimeModule limitVelocityOverLifetime => default;

        public float startSize { get => m.startSize.constant; set => m.startSize = value; }
        public float startLifetime { get => m.startLifetime.constant; set => m.startLifetime = value; }
        public bool isPlaying { get; private set; }
        public int particleCount => 0;
        public void Play(bool withChildren = true) { foreach (var p in Systems(withChildren)) p.isPlaying = true; }
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var p in Systems(withChildren)) p.isPlaying = false;
        }
        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public int GetParticles(Particle[] particles) => 0;
        /// <summary>
        /// The arguments are ignored, where Unity replaces the system's particles with them.
        /// </summary>
        public void SetParticles(Particle[] particles, int size) { }

        public struct Particle
        {
            public Color32 startColor { get; set; }
        }

        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
            public float constant { get => constantMax; set => constantMin = constantMax = value; }
            public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct MainModule
        {
            internal ParticleSystem s;
            public float duration { get => s.m.duration; set => s.m.duration = value; }
            public MinMaxCurve startSpeed { get => s.m.startSpeed; set => s.m.startSpeed = value; }
            public MinMaxCurve startSize { get => s.m.startSize; set => s.m.startSize = value; }
            public MinMaxCurve startLifetime { get => s.m.startLifetime; set => s.m.startLifetime = value; }
            public MinMaxCurve startRotation { get => s.m.startRotation; set => s.m.startRotation = value; }
            public MinMaxGradient startColor { get => s.m.startColor; set => s.m.startColor = value; }
            public float startSizeMultiplier { get => s.m.startSizeMultiplier; set => s.m.startSizeMultiplier = value; }
            public float startSizeXMultiplier { get => s.m.startSizeXMultiplier; set => s.m.startSizeXMultiplier = value; }
            public float startSizeYMultiplier { get => s.m.startSizeYMultiplier; set => s.m.startSizeYMultiplier = value; }
            public float startSizeZMultiplier { get => s.m.startSizeZMultiplier; set => s.m.startSizeZMultiplier = value; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem s;
            public MinMaxCurve rateOverTime { get => s.rate; set => s.rate = value; }
        }

        public struct ShapeModule
        {
            internal ParticleSystem s;
            public float radius { get => s.sh.radius; set => s.sh.radius = value; }
            public float angle { get => s.sh.angle; set => s.sh.angle = value; }
            public Vector3 scale { get => s.sh.scale; set => s.sh.scale = value; }
            public float randomDirectionAmount { get => s.sh.randomDirectionAmount; set => s.sh.randomDirectionAmount = value; }
            public float sphericalDirectionAmount { get => s.sh.sphericalDirectionAmount; set => s.sh.sphericalDirectionAmount = value; }
            public float normalOffset { get => s.sh.normalOffset; set => s.sh.normalOffset = value; }
        }

        public struct VelocityOverLifetimeModule
        {
            internal ParticleSystem s;
            public MinMaxCurve x { get => s.vel.x; set => s.vel.x = value; }
            public MinMaxCurve y { get => s.vel.y; set => s.vel.y = value; }
            public MinMaxCurve z { get => s.vel.z; set => s.vel.z = value; }
        }

        public struct ForceOverLifetimeModule
        {
            internal ParticleSystem s;
            public MinMaxCurve x { get => s.force.x; set => s.force.x = value; }
            public MinMaxCurve y { get => s.force.y; set => s.force.y = value; }
            public MinMaxCurve z { get => s.force.z; set => s.force.z = value; }
        }

        public struct LimitVelocityOverLifetimeModule { }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
}
