// Unity stand-in: audio components. No sound is produced. An AudioSource keeps a play position that advances with
// unscaled time (times |pitch|) while AudioListener.pause is off (or ignoreListenerPause is set), and stops
// after the clip's length unless it loops.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool caliyor, duraklatildi;
        double konum;           // klip içindeki saniye
        float son;              // son ilerletmedeki Time.unscaledTime

        // Son PlayOneShot: klip, ses ölçeği ve kaç kez çağrıldığı (testler için).
        internal AudioClip sonTekKlip;
        internal float sonTekOlcek;
        internal int tekSayisi;

        float ses = 1f;
        public AudioClip clip { get; set; }
        public float volume { get => ses; set => ses = Mathf.Clamp01(value); }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public bool ignoreListenerPause { get; set; }

        public void Play()
        {
            Ilerle();
            caliyor = clip != null;
            duraklatildi = false;
            konum = 0;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            sonTekKlip = clip;
            sonTekOlcek = volumeScale;
            tekSayisi++;
        }

        // Konumu son çağrıdan bu yana geçen gerçek zaman kadar ilerletir.
        internal void Ilerle()
        {
            float simdi = Time.unscaledTime, dt = simdi - son;
            son = simdi;
            if (!caliyor || duraklatildi || clip == null || (AudioListener.pause && !ignoreListenerPause)) return;
            konum += dt * Mathf.Abs(pitch);
            float L = clip.length;
            if (L <= 0f) { caliyor = false; konum = 0; }
            else if (konum >= L)
            {
                if (loop) konum %= L;
                else { caliyor = false; konum = 0; }
            }
        }
    }

    public class AudioListener : Behaviour
    {
        static bool durdu;
        public static float volume { get; set; } = 1f;

        // Değişmeden önce her kaynak o ana dek ilerletilir, böylece duraklama süresi sayılmaz.
        public static bool pause
        {
            get => durdu;
            set
            {
                foreach (var g in Oynatici.nesneler.ToArray())
                    foreach (var c in g.bilesenler) if (c is AudioSource s && !s.yok) s.Ilerle();
                durdu = value;
            }
        }
    }

    public static class AudioSettings
    {
        public static int outputSampleRate => 48000;
    }
}
