// Unity stand-in: audio components. No sound is produced: sources only hold what the game sets on them.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        float ses = 1f;
        public AudioClip clip { get; set; }
        public float volume { get => ses; set => ses = Mathf.Clamp01(value); }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }

        public void Play() { }

        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public static class AudioSettings
    {
        public static int outputSampleRate => 48000;
    }
}
