// Stand-in for the Unity engine (not rebuilt): AudioSource (logs instead of playing) and AudioClip.
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f, volume = 1f;
        public bool loop;
        bool m_playing;

        public bool isPlaying { get { return m_playing; } }
        public void Play() { m_playing = true; Log("play", clip); }
        public void Pause() { m_playing = false; Log("pause", clip); }
        public void Stop() { m_playing = false; Log("stop", clip); }
        public void PlayOneShot(AudioClip oneShot) { Log("play", oneShot); }
        public void PlayOneShot(AudioClip oneShot, float volumeScale) { Log("play", oneShot); }
        static void Log(string what, AudioClip c) { Debug.Log("Audio: " + what + " " + (c != null ? c.name : "(no clip)")); }
    }
}
