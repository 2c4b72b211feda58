// Stand-in for UnityEngine's ParticleSystem (headless: no particles; it keeps whether it is playing, like a looping or one-second system).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool loop;
        float startTime;
        bool started;

        public bool isPlaying { get { return started && (loop || Time.time - startTime < 1f); } }
        public void Play() { started = true; startTime = Time.time; }
        public void Stop() { started = false; }
        public void Clear() { }
    }
}
