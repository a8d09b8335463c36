/*
 * Turns incoming stream events into queued game effects and plays them one at a time with a pause
 * after each. Gelen sorts events by tur: it maps gifts through the settings table and queues one
 * entry per unit, passes joins straight to the game, and turns likes into an effect once per
 * threshold crossed. It counts each follow name only once. Kare, called every frame, takes one
 * entry off the queue when the wait has run out and the game is playing. DemoIzleyici feeds fake
 * events through the same Gelen path.
 */
using System.Collections.Generic;
using UnityEngine;

// Kanala düşen bir hediye / beğeni / katılım / takip olayı.
[System.Serializable]
public class OlayVeri {
    public string tur = "hediye"; // hediye | begeni | katilim | takip
    public string hediyeAdi = "";
    public int adet = 1;
    public string kullanici = "";
    // Basan kişinin profil fotoğrafı — jeton ve bildirimde görünür
    public string profilResmi = "";
    public string metin = "";
}

[System.Serializable]
public class HediyeEsleme {
    public string hediye; // hediyenin adı
    public string etki;   // Hediye enum adı
}

public static class Olaylar {
    // Durum paneli için: gelen toplam olay
    public static int toplamOlay;

    /// <summary>
    /// Gelen and EtkiGelen add to this queue, Kare takes from it, and Temizle empties it.
    /// </summary>
    static readonly Queue<Bekleyen> sira = new Queue<Bekleyen>();
    static float bekle;
    /// <summary>
    /// Keeps the like remainder across events: with threshold 10, 25 likes queue 2 effects and keep
    /// 5.
    /// </summary>
    static int begeniSayac;

    public static void Gelen(OlayVeri v) {
        // Without a game instance the event is not even counted.
        if (v == null || Oyun.O == null) return;
        toplamOlay++;
        if (v.tur == "hediye") {
            Hediye etki;
            // The event is already counted in toplamOlay, but nothing is queued for it.
            if (!EtkiBul(v.hediyeAdi, out etki)) { Gunluk.Yaz("Eslemesiz hediye: " + v.hediyeAdi); return; }
            // A count of 0 or below still queues one entry.
            int adet = Mathf.Clamp(v.adet, 1, 200);
            for (int i = 0; i < adet; i++)
                sira.Enqueue(new Bekleyen { etki = etki, kim = v.kullanici, resim = v.profilResmi, hediye = true });
        } else if (v.tur == "katilim") {
            Oyun.O.Katildi(v.kullanici);
        } else if (v.tur == "begeni") {
            // Likes reach heyecan even when no like effect is configured.
            if (Oyun.O.heyecan) Oyun.O.heyecan.Begeni(v.adet);
            string e = Ayarlar.V.begeniEtki;
            Hediye bg;
            if (!string.IsNullOrEmpty(e) && System.Enum.TryParse(e, out bg)) {
                begeniSayac += v.adet;
                // A threshold of zero or below counts as 1, so the loop always ends.
                while (begeniSayac >= Mathf.Max(1, Ayarlar.V.begeniEsik)) {
                    begeniSayac -= Mathf.Max(1, Ayarlar.V.begeniEsik);
                    sira.Enqueue(new Bekleyen { etki = bg, kim = v.kullanici });
                }
            }
        }
        else if (v.tur == "takip") {
            string k = (v.kullanici ?? "").Trim().ToLowerInvariant();
            // An empty name skips this check, so nameless follows always count. Temizle leaves
            // this set alone, so a name stays counted after a reset.
            if (k.Length > 0 && !takipEdenler.Add(k)) { Gunluk.Yaz("Takip tekrar, sayilmadi: " + v.kullanici); return; }
            string e = Ayarlar.V.takipEtki;
            Hediye tk;
            if (!string.IsNullOrEmpty(e) && System.Enum.TryParse(e, out tk))
                sira.Enqueue(new Bekleyen { etki = tk, kim = v.kullanici });
        }
    }

    // Dışarıdan kuyruğa doğrudan etki ekler; hediyeAdi eşleme
    // tablosundan geçmek zorunda değil — doğrudan Hediye seçildi
    public static void EtkiGelen(Hediye h, int adet, string kim, string resim) {
        if (Oyun.O == null) return;
        toplamOlay++;
        int n = Mathf.Clamp(adet, 1, 200);
        for (int i = 0; i < n; i++)
            sira.Enqueue(new Bekleyen { etki = h, kim = kim, resim = resim, hediye = true });
    }

    // Boşluk + aksan temizliği sonrası tam eşleşme
    public static bool EtkiBul(string hediyeAdi, out Hediye h) {
        h = Hediye.KarYagdir;
        string s = Sade(hediyeAdi);
        foreach (var e in Ayarlar.V.hediyeEslemesi)
            if (e != null && Sade(e.hediye) == s) return System.Enum.TryParse(e.etki, out h);
        return false;
    }

    /// <summary>
    /// Maps Turkish letters to ASCII, lowercases, and drops everything that is not a letter or
    /// digit: "Şişe Çay!" becomes "sisecay".
    /// </summary>
    static string Sade(string s) {
        if (string.IsNullOrEmpty(s)) return "";
        var sb = new System.Text.StringBuilder(s.Length);
        foreach (char raw in s) {
            char c = raw switch {
                'I' or 'İ' or 'ı' => 'i',
                'Ş' or 'ş' => 's', 'Ğ' or 'ğ' => 'g', 'Ü' or 'ü' => 'u',
                'Ö' or 'ö' => 'o', 'Ç' or 'ç' => 'c', _ => raw
            };
            c = char.ToLowerInvariant(c);
            if (char.IsLetterOrDigit(c)) sb.Append(c);
        }
        return sb.ToString();
    }

    static readonly HashSet<string> takipEdenler = new HashSet<string>();

    public static void Kare(float dt) {
        // Nothing leaves the queue while waiting. The timer may go slightly negative, and the next
        // call then proceeds.
        if (bekle > 0) { bekle -= dt; return; }
        // Outside play, entries stay queued until the game is playing again.
        if (sira.Count == 0 || Oyun.O == null || !Oyun.O.Oynaniyor) return;
        Bekleyen b = sira.Dequeue();
        Oyun.O.HediyeUygula(b.etki, b.kim, b.resim, b.hediye);
        // Uzun etkiler bitene kadar beklet — üst üste binse anlaşılmaz
        bekle = (b.etki == Hediye.HavaiFisek || b.etki == Hediye.Cig || b.etki == Hediye.KarFirtinasi || b.etki == Hediye.SicakRuzgar)
                ? 1.2f : 0.35f;
    }

    public static void Temizle() { sira.Clear(); bekle = 0; begeniSayac = 0; }
    public static int BekleyenSayi => sira.Count;
    /// <summary>
    /// hediye is true only for gift entries from Gelen or EtkiGelen; like and follow entries leave
    /// it false.
    /// </summary>
    struct Bekleyen { public Hediye etki; public string kim; public string resim; public bool hediye; }
}

// Canlı yayın yokken test: ara sıra sahte hediye / beğeni / kişi üretir.
// Gerçek hediye tanımlarını kullanır — hangi hediyenin ne yaptığını test eder.
public static class DemoIzleyici {
    /// <summary>
    /// The first demo event comes after 3 s, then one every 3.5–7 s.
    /// </summary>
    static float t = 3f;
    static readonly string[] adlar = { "Elif", "Mert", "Zeynep", "Can", "Ayşe", "Emre", "Defne", "Kerem",
                                       "Selin", "Burak", "İrem", "Oğuz", "Nehir", "Çağla", "Yusuf", "Ece" };

    public static void Kare(float dt) {
        t -= dt;
        if (t > 0) return;
        t = Random.Range(3.5f, 7f);
        var esleme = Ayarlar.V.hediyeEslemesi;
        if (esleme == null || esleme.Length == 0) return;
        var o = new OlayVeri { kullanici = adlar[Random.Range(0, adlar.Length)] };
        float r = Random.value;
        // Odds: 82% gift, 10% like, 5% join, 3% follow.
        if (r < 0.82f) {
            // Listenin başındaki hediyelere ağırlık ver
            var e = esleme[Mathf.Min(esleme.Length - 1, (int)(Mathf.Pow(Random.value, 1.6f) * esleme.Length))];
            o.tur = "hediye"; o.hediyeAdi = e.hediye; o.adet = Random.value < 0.12f ? Random.Range(2, 4) : 1;
        } else if (r < 0.92f) { o.tur = "begeni"; o.adet = Random.Range(5, 40); }
        else if (r < 0.97f) o.tur = "katilim";
        else o.tur = "takip";
        Olaylar.Gelen(o);
    }
}
