/*
 * Measures, and optionally limits, the audio that passes through this component. Unity calls
 * OnAudioFilterRead on its audio thread with interleaved samples. That method applies one gain per
 * frame and a tanh soft knee, then adds sums, peaks, clip counts and limited-frame counts to
 * fields shared under a lock. Oku reads those totals as dB and resets them. KayitBaslat starts
 * capturing the processed samples, and KayitYaz must follow it to write them as a 16-bit PCM WAV
 * and stop capturing. SinirlaDizi applies the same curve to an array outside the audio thread.
 */
using UnityEngine;



public class SesOlcer : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one stored.
    /// </summary>
    public static SesOlcer O;
    // Oyun sesi yaklaşık -1 dBFS'i aşmaz; aşan örnekler sınırlanır.
    public static bool Sinirla = true;
    // Soft-knee 0.8'de, eşiğin altında başlar; tepeden sonra bırakma kazancı bir süre düşük tutar.
    private const float ESIK = 0.89f;
    /// <summary>
    /// The current limiter gain, carried across callbacks; 1 means no reduction.
    /// </summary>
    private float kazanc = 1f;
    private float birakma;
    private readonly object kilit = new object();
    private double kareToplam;
    private float tepe;
    private float tepeOnce;
    private long ornek;
    private long kirpik;
    private long sinirlanan;
    private int kanal = 2;
    private int hz = 48000;
    /// <summary>
    /// Null while not recording.
    /// </summary>
    private System.Collections.Generic.List<float> kayit;

    public bool KayitVar { get { return kayit != null; } }

    void Awake()
    {
        O = this;
        hz = AudioSettings.outputSampleRate;
        // 150 ms geri dönüş.
        birakma = Mathf.Exp(-1f / (0.15f * hz));
    }

    private void OnAudioFilterRead(float[] d, int kn)
    {
        kanal = kn;
        double s = 0;
        float p = 0, pre = 0;
        int clip = 0, cutN = 0;
        // Steps one frame at a time, so d.Length must be a multiple of the channel count.
        for (int i = 0; i < d.Length; i += kn)
        {
            float fr = 0f;
            for (int c = 0; c < kn; c++) fr = Mathf.Max(fr, Mathf.Abs(d[i + c]));
            pre = Mathf.Max(pre, fr);
            if (Sinirla)
            {
                // Attack is instant and release is gradual. For example, fr=1.2 with gain 1 gives
                // a target of 0.89/1.2≈0.742, which is lower than the gain and is taken at once.
                // Otherwise the gain recovers toward 1 at the release rate.
                float hedef = fr * kazanc > ESIK ? ESIK / fr : 1f;
                kazanc = hedef < kazanc ? hedef : 1f - (1f - kazanc) * birakma;
                if (kazanc < .999f) cutN++;
                // Tüm stereo çerçeveye aynı kazanç.
                for (int c = 0; c < kn; c++)
                {
                    float v = d[i + c] * kazanc, a = Mathf.Abs(v);
                    // For |v|=1.0 the output is 0.8+0.2·tanh(1)≈0.952, and no input can push the
                    // output past 1.0.
                    if (a > .8f) v = Mathf.Sign(v) * (.8f + .2f * (float)System.Math.Tanh((a - .8f) / .2f));
                    d[i + c] = v;
                }
            }
            // Metering runs after limiting, so p and clip describe the output, while pre keeps the
            // input peak.
            for (int c = 0; c < kn; c++)
            {
                float v = d[i + c]; s += v * v;
                float a = Mathf.Abs(v);
                if (a > p) p = a;
                if (a >= .999f) clip++;
            }
        }
        lock (kilit)
        {
            kareToplam += s;
            ornek += d.Length;
            kirpik += clip;
            sinirlanan += cutN;
            tepe = Mathf.Max(tepe, p);
            tepeOnce = Mathf.Max(tepeOnce, pre);
            if (kayit != null) kayit.AddRange(d);
        }
    }

    public (float dbRms, float dbTepe, float dbSinirdanOnce, long kirpik, float sinirliCerceveOrani) Oku()
    {
        lock (kilit)
        {
            float rms = ornek > 0 ? Mathf.Sqrt((float)(kareToplam / ornek)) : 0;
            // sinirlanan counts frames and ornek counts samples, so the ratio is scaled by the
            // channel count. For example, 480 limited stereo frames out of 1920 samples gives 0.5.
            var r = (Db(rms), Db(tepe), Db(tepeOnce), kirpik, ornek > 0 ? (float)(sinirlanan * kanal) / ornek : 0);
            // Resetting makes each call report only what arrived since the previous call.
            kareToplam = 0; ornek = 0; kirpik = 0; sinirlanan = 0; tepe = 0; tepeOnce = 0;
            return r;
        }
    }

    /// <summary>
    /// For example, 0.5 gives about -6.02 dB; values at or below 1e-6 report -120.
    /// </summary>
    public static float Db(float x) { return x > 1e-6f ? 20f * Mathf.Log10(x) : -120f; }

    // Test aynı sınırlamayla çevrimdışı render edebilsin diye ayrı yol.
    public static void SinirlaDizi(float[] o, int f)
    {
        // f is the sample rate used for the release coefficient. The gain tracks each element
        // separately rather than per frame.
        float kz = 1f, br = Mathf.Exp(-1f / (.15f * f));
        for (int i = 0; i < o.Length; i++)
        {
            float fr = Mathf.Abs(o[i]);
            float hedef = fr * kz > ESIK ? ESIK / fr : 1f;
            kz = hedef < kz ? hedef : 1f - (1f - kz) * br;
            float v = o[i] * kz, k = Mathf.Abs(v);
            if (k > .8f) v = Mathf.Sign(v) * (.8f + .2f * (float)System.Math.Tanh((k - .8f) / .2f));
            o[i] = v;
        }
    }

    /// <summary>
    /// Pre-sizes for 70 seconds at the current rate and channel count; the list grows beyond that.
    /// </summary>
    public void KayitBaslat() { lock (kilit) kayit = new System.Collections.Generic.List<float>(hz * kanal * 70); }
    public void KayitYaz(string yol)
    {
        float[] x; int kn, f;
        // Taking the array and nulling kayit under the lock stops capture atomically with the
        // audio thread.
        lock (kilit) { x = kayit.ToArray(); kayit = null; kn = kanal; f = hz; }
        using (var w = new System.IO.BinaryWriter(System.IO.File.Create(yol)))
        {
            // Each 16-bit sample takes 2 bytes; the RIFF size is the data size plus 36 header
            // bytes.
            int data = x.Length * 2; w.Write(System.Text.Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + data);
            w.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt ")); w.Write(16); w.Write((short)1); w.Write((short)kn); w.Write(f);
            w.Write(f * kn * 2); w.Write((short)(kn * 2)); w.Write((short)16); w.Write(System.Text.Encoding.ASCII.GetBytes("data")); w.Write(data);
            // Scales to 16 bits and clamps, so 1.0 becomes 32767 and -1.0 becomes -32767.
            foreach (float v in x) w.Write((short)Mathf.Clamp(Mathf.RoundToInt(v * 32767f), -32768, 32767));
        }
    }
}
