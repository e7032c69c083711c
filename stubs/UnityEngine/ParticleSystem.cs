// Stand-in for the Unity engine's particle components, the legacy ParticleEmitter and the ParticleSystem: their
// sizes and whether the system plays. No particle is emitted or drawn.
namespace UnityEngine
{
    public class ParticleEmitter : Component
    {
        public float minSize = 0.1f;
        public float maxSize = 0.1f;
    }

    public class ParticleSystem : Component
    {
        public float startSize = 1f;

        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }
    }
}
