// Stand-in for UnityEngine.ParticleSystem (Unity engine): the emission settings the scripts switch; no particles are simulated or drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        // A handle on the system's emission settings: changing a copy changes the system, as in Unity.
        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }

            // Particles per second.
            public float rateOverTime { get { return system.emissionRate; } set { system.emissionRate = value; } }
        }

        private bool emissionEnabled = true;
        private float emissionRate = 10f;

        public Color startColor { get; set; } = Color.white;

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public bool enableEmission { get { return emissionEnabled; } set { emissionEnabled = value; } }

        // Emits count particles at once; with nothing simulated they are not kept.
        public void Emit(int count) { }
    }
}
