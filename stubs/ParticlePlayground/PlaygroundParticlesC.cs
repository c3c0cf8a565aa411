// Stand-in for ParticlePlayground.PlaygroundParticlesC (Particle Playground): a particle system component. Only referenced as a field type; nothing is drawn.
using UnityEngine;

namespace ParticlePlayground
{
    public class PlaygroundParticlesC : MonoBehaviour
    {
    }
}
