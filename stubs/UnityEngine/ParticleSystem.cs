// Stand-in for the Unity engine's ParticleSystem: it keeps its emission switch, its time and the particles
// asked for, and shows no particles.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool emissionEnabled = true;

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
        }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public float time { get; set; }

        /// <summary>The particles that Emit asked for; none are ever shown.</summary>
        public int particleCount { get; private set; }

        public void Emit(int count) { particleCount += count; }

        /// <summary>Moves the system's time on by t seconds (from zero when restart is set).</summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true) { time = (restart ? 0f : time) + t; }
    }
}
