/*
 * Plays prerecorded announcements through a singleton that Kur creates on first use and keeps
 * across scene loads. Soyle passes a key to Iste, which filters it by a per-key cooldown and an
 * importance table into a single pending slot. The first request or Hazirla starts ListeYukle,
 * which reads liste.json from a local folder or from the server with the session code and parses
 * it into key-to-files lists. OnYukle then preloads the clips. Each frame, Update drops a stale
 * pending key or hands it to Cal, which picks a file by shuffle, downloads it if needed and plays
 * it. Static counters record played, silent and dropped announcements.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;

// Önceden üretilmiş spiker anonsları. Liste yerel klasörden ya da oturum koduyla
// sunucudan alınır; spiker ses dosyasından çalar.
public class Spiker : MonoBehaviour
{
    /// <summary>
    /// Assigned only by Kur, which returns early once it is set.
    /// </summary>
    public static Spiker I;
    // -spiker argümanı olmadan da açılabilir.
    public static bool Izin;
    public static bool Acik => Izin || Ayarlar.Arg("-spiker") != null;
    /// <summary>
    /// Seconds of unscaled time: the minimum spacing between starts, the minimum time before the
    /// same key may start again, and the age after which a pending key counts as stale.
    /// </summary>
    public const float AnonsArasi = 4.5f, AnahtarArasi = 12f, Bayat = 2.5f;
    // Önem: bekleyen daha önemli bir anons, yeni gelen daha önemsiz anonsa yer vermez.
    static readonly System.Collections.Generic.Dictionary<string, int> Onem = new System.Collections.Generic.Dictionary<string, int>
    {
        { "tertemiz", 5 }, { "son_anda_kar", 5 },
        { "cig", 4 }, { "havai_fisek", 4 }, { "son_saniye", 4 },
        { "firtina", 3 }, { "sicak_ruzgar", 3 }, { "alet_bozuldu", 3 }, { "alet_buyudu", 3 },
        { "ilk_hediye", 2 }, { "tur_basi", 2 },
    };

    /// <summary>
    /// Stays null until ListeYukle finishes and is non-null afterwards even when empty, which keeps
    /// it from loading again.
    /// </summary>
    private Dictionary<string, List<string>> liste;   // anahtar → dosya adları
    /// <summary>
    /// The base URL, either a file: URI or a server path, that file names are appended to.
    /// </summary>
    private string taban;
    private bool yukleniyor;
    string bekleyen; float bekleyenT;
    /// <summary>
    /// Failed downloads are stored as null, so they are not retried and Cal treats them as silent.
    /// </summary>
    private readonly Dictionary<string, AudioClip> klip = new Dictionary<string, AudioClip>();
    /// <summary>
    /// The time each key last started playing, set in Cal; the cooldown counts from playback, not
    /// from the request.
    /// </summary>
    private readonly Dictionary<string, float> sonAnahtar = new Dictionary<string, float>();
    // Kayıt çalma: eşit olasılık ama ardışık aynı bitmez (shuffle-without-repeat).
    private readonly Dictionary<string, List<string>> karisik = new Dictionary<string, List<string>>();
    private readonly Dictionary<string, string> sonKayit = new Dictionary<string, string>();
    private bool caliyor;
    private float sonBaslama = -99;

    // Test ölçümü:
    public static int OlcCalinan, OlcSessiz, OlcAtilan;
    public static readonly List<string> OlcSira = new List<string>();

    public static void Kur()
    {
        if (I != null) return;
        var g = new GameObject("Spiker");
        DontDestroyOnLoad(g);
        I = g.AddComponent<Spiker>();
    }

    public static void Soyle(string anahtar)
    {
        if (!Acik || string.IsNullOrEmpty(anahtar)) return;
        Kur();
        I.Iste(anahtar);
    }

    void Iste(string anahtar)
    {
        float an = Time.unscaledTime;
        // For example, a key that started at t=10 and is requested again at t=20 is dropped,
        // because 10 < 12.
        if (sonAnahtar.TryGetValue(anahtar, out float b0) && an - b0 < AnahtarArasi) { OlcAtilan++; return; }
        int onem = Onem.TryGetValue(anahtar, out int o) ? o : 1;
        // Tek bekleyen: taze bekleyen daha önemliyse yeni anons atılır, değilse yerine geçer.
        if (bekleyen != null && an - bekleyenT <= Bayat)
        {
            // Equal importance replaces the pending key. For example, "cig" (4) pending from t=1
            // blocks "tur_basi" (2) at t=2, but at t=4 its age of 3 s exceeds Bayat and it is
            // replaced.
            int onceki = Onem.TryGetValue(bekleyen, out int e) ? e : 1;
            if (onceki > onem) { OlcAtilan++; return; }
        }
        if (bekleyen != null) OlcAtilan++;
        bekleyen = anahtar; bekleyenT = an;
        // While loading, Update keeps the pending key for up to 6 s instead of Bayat.
        if (liste == null && !yukleniyor) StartCoroutine(ListeYukle());
    }

    IEnumerator ListeYukle()
    {
        yukleniyor = true;
        // Uses the -spikerKlasor argument if given, otherwise a "spiker" folder in the parent of
        // the data folder.
        string klasor = Ayarlar.Arg("-spikerKlasor") ?? Path.Combine(Path.GetFullPath(Path.Combine(Application.dataPath, "..")), "spiker");
        string json = null;
        if (File.Exists(Path.Combine(klasor, "liste.json")))
        {
            try { json = File.ReadAllText(Path.Combine(klasor, "liste.json")); taban = new System.Uri(Path.GetFullPath(klasor) + Path.DirectorySeparatorChar).AbsoluteUri; } catch { json = null; }
        }
        // Falls back to the server only when a local read gave nothing and a non-empty session
        // code exists.
        if (json == null && Baglanti.I != null && Baglanti.I.Kod.Length > 0)
        {
            taban = Baglanti.Sunucu + "/oyna/karkureme/spiker/";
            using (var r = UnityWebRequest.Get(taban + "liste.json?kod=" + System.Uri.EscapeDataString(Baglanti.I.Kod)))
            {
                r.timeout = 10;
                yield return r.SendWebRequest();
                if (r.result == UnityWebRequest.Result.Success) json = r.downloadHandler.text;
            }
        }
        // Assigned even on failure, so later requests play nothing and count as silent instead of
        // retrying.
        liste = new Dictionary<string, List<string>>();
        if (!string.IsNullOrEmpty(json))
        {
            // Matches each "key": [ ... ] pair without nested brackets. For example,
            // {"cig":["a.ogg","b.ogg"]} gives key cig with two files. Empty arrays are skipped and
            // a repeated key overwrites the earlier one.
            foreach (Match m in Regex.Matches(json, "\"([^\"]+)\"\\s*:\\s*\\[([^\\]]*)\\]"))
            {
                var dosyalar = new List<string>();
                foreach (Match d in Regex.Matches(m.Groups[2].Value, "\"([^\"]+)\""))
                    dosyalar.Add(d.Groups[1].Value);
                if (dosyalar.Count > 0) liste[m.Groups[1].Value] = dosyalar;
            }
        }
        Gunluk.Yaz("Spiker: " + liste.Count + " anahtar (" + (taban ?? "kaynak yok") + ")");
        yukleniyor = false;
        StartCoroutine(OnYukle());
    }

    void Update()
    {
        float an = Time.unscaledTime;
        // Liste yüklenmemişse bekleyen daha uzun tutulur, sonra atılır.
        if (bekleyen != null && an - bekleyenT > (liste == null ? 6f : Bayat)) { bekleyen = null; OlcAtilan++; }
        if (caliyor || liste == null || bekleyen == null || an < sonBaslama + AnonsArasi) return;
        // Clearing the slot before playback lets a new request queue during this announcement.
        string a = bekleyen; bekleyen = null;
        StartCoroutine(Cal(a));
    }

    // Kayıt seçimi: karışık sıra biterse yeniden kurulur; son çalınan kayıt art arda gelmez.
    string KayitSec(string anahtar, List<string> l)
    {
        // A Fisher–Yates shuffle of a copy; Random.Range with an int upper bound excludes it, so j
        // falls in 0..i.
        if (!karisik.TryGetValue(anahtar, out var kuyruk) || kuyruk.Count == 0)
        {
            kuyruk = new List<string>(l);
            for (int i = kuyruk.Count - 1; i > 0; i--)
            { int j = UnityEngine.Random.Range(0, i + 1); var t = kuyruk[i]; kuyruk[i] = kuyruk[j]; kuyruk[j] = t; }
            // Avoids a repeat across rounds. For example, with a, b, c, where the last round ended
            // on c, a new order c, a, b becomes a, c, b. With one file, repeats cannot be avoided.
            if (kuyruk.Count > 1 && sonKayit.TryGetValue(anahtar, out string son) && kuyruk[0] == son)
            { var t = kuyruk[0]; kuyruk[0] = kuyruk[1]; kuyruk[1] = t; }
            karisik[anahtar] = kuyruk;
        }
        string secilen = kuyruk[0];
        kuyruk.RemoveAt(0);
        sonKayit[anahtar] = secilen;
        return secilen;
    }

    IEnumerator OnYukle()
    {
        // Downloads one file at a time in list order, skipping any already attempted.
        foreach (var a in new List<List<string>>(liste.Values))
            foreach (var dosya in a)
                if (!klip.ContainsKey(dosya)) yield return Indir(dosya);
        int sayac = 0; foreach (var v in klip.Values) if (v != null) sayac++;
        Gunluk.Yaz("Spiker: " + sayac + " kayit hazir");
    }

    IEnumerator Indir(string dosya)
    {
        // Local files get no query string, while server URLs carry the session code.
        bool dosyadan = taban.StartsWith("file:");
        string url = taban + System.Uri.EscapeDataString(dosya)
            + (dosyadan || Baglanti.I == null ? "" : "?kod=" + System.Uri.EscapeDataString(Baglanti.I.Kod));
        AudioType tip = dosya.EndsWith(".ogg") ? AudioType.OGGVORBIS
            : dosya.EndsWith(".wav") ? AudioType.WAV : AudioType.MPEG;
        using (var r = UnityWebRequestMultimedia.GetAudioClip(url, tip))
        {
            // Akışsız: veri çalmadan önce tamamen çözülür.
            ((DownloadHandlerAudioClip)r.downloadHandler).streamAudio = false;
            r.timeout = 12;
            yield return r.SendWebRequest();
            AudioClip c = null;
            if (r.result == UnityWebRequest.Result.Success)
            {
                try { c = DownloadHandlerAudioClip.GetContent(r); if (c != null) c.name = Path.GetFileNameWithoutExtension(dosya); }
                catch (System.Exception) { c = null; }   // format uyumsuz: o anons sessiz kalır
            }
            klip[dosya] = c;
        }
    }

    private IEnumerator Cal(string anahtar)
    {
        if (!liste.TryGetValue(anahtar, out var l) || l.Count == 0) { OlcSessiz++; yield break; }
        // The start time and cooldown are stamped before any download, so spacing counts from here
        // even if nothing plays.
        caliyor = true; sonBaslama = Time.unscaledTime; sonAnahtar[anahtar] = sonBaslama;
        string dosya = KayitSec(anahtar, l);
        // Covers a file that preloading has not reached yet.
        if (!klip.ContainsKey(dosya))
        {
            yield return Indir(dosya);
            // Geç gelen söz bayatlamıştır: çalınmaz.
            if (Time.unscaledTime - sonBaslama > 3f) { caliyor = false; OlcAtilan++; yield break; }
        }
        klip.TryGetValue(dosya, out var c);
        // A failed clip or a missing game counts as silent.
        if (c == null || Oyun.O == null) { caliyor = false; OlcSessiz++; yield break; }
        Oyun.O.ses.SpikerCal(c);
        OlcCalinan++;
        OlcSira.Add(anahtar + ":" + dosya + "@" + Time.unscaledTime.ToString("0.0", CultureInfo.InvariantCulture));
        Gunluk.Yaz("Spiker: " + anahtar + " -> " + dosya);
        // Realtime waiting ignores timeScale. For clips longer than 4.3 s this wait, rather than
        // AnonsArasi, sets the spacing.
        yield return new WaitForSecondsRealtime(c.length + 0.2f);
        caliyor = false;
    }

    // Liste önceden yüklensin diye erken çağrılır; ilk anonsla yarışmaz.
    public static void Hazirla()
    {
        if (!Acik) return;
        Kur();
        // The same one-time load trigger as in Iste, so calling both starts only one load.
        if (I.liste == null && !I.yukleniyor) I.StartCoroutine(I.ListeYukle());
    }
}
