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

        /// <summary>No particle is ever shown.</summary>
        public void Emit(int count) { }

        /// <summary>Moves the system's time on by t seconds (from zero when restart is set).</summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true) { time = (restart ? 0f : time) + t; }
    }
}
