// Stand-in for the Unity engine (not rebuilt): AudioSource (logs instead of playing) and AudioClip.
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f, volume = 1f;
        public bool loop;

        public void Play() { Log("play", clip); }
        public void Pause() { Log("pause", clip); }
        public void Stop() { Log("stop", clip); }
        public void PlayOneShot(AudioClip oneShot) { Log("play", oneShot); }
        static void Log(string what, AudioClip c) { Debug.Log("Audio: " + what + " " + (c != null ? c.name : "(no clip)")); }
    }
}
