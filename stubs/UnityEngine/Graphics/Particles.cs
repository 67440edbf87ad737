// Stand-in for UnityEngine.ParticleSystem: Play and Stop (with the systems under it, as the engine does),
// isPlaying (from Play until Stop, or until the duration has passed for a system that does not loop), and
// the emission module's values. No particles are made.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool playing;
        float playedAt;
        float systemDuration = 5f;
        bool looping = true;
        float rateMultiplier = 10f;

        public bool isPlaying =>
            playing && gameObject.activeInHierarchy && (looping || Time.time - playedAt < systemDuration);

        public EmissionModule emission => new EmissionModule(this);

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            foreach (var system in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this })
            {
                if (system.isPlaying) continue;
                system.playing = true;
                system.playedAt = Time.time;
            }
        }

        public void Stop() => Stop(true);

        public void Stop(bool withChildren)
        {
            foreach (var system in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
                system.playing = false;
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public float rateOverTimeMultiplier { get => system.rateMultiplier; set => system.rateMultiplier = value; }
        }
    }
}
