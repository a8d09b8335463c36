/*
 * Writes Unity log output to a text file that rotates by size, and shows an on-screen panel after
 * uncaught exceptions. Gunluk sets itself up before the first scene loads and hooks the threaded
 * log callback. Every write goes through Yaz, which checks rotation and appends under a lock.
 * Exceptions also set the static flags sonHata and hataVar; HataEkrani checks hataVar each frame
 * to show its panel, and either of its buttons clears the flag.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Rendering;

public static class Gunluk
{
    static string klasor, dosya;
    /// <summary>
    /// Rotation starts once the live file reaches this size, because the size check returns only
    /// while the file is smaller.
    /// </summary>
    const long ENCOK = 2097152;   // 2 MByte'tan buyukse sira kaydirilir
    /// <summary>
    /// Number of archives kept per log name, from _1 to _5.
    /// </summary>
    const int ESKI   = 5;
    static bool kuruldu;

    // Sahne yuklenmeden once de kaydetsin diye erken kurulur
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void Kur()
    {
        // Running setup twice would subscribe Mesaj again and write every entry twice.
        if (kuruldu) return;
        kuruldu = true;
        try
        {
            // The folder sits one level above Application.dataPath.
            klasor = Path.GetFullPath(Path.Combine(Application.dataPath, "..", "Gunluk"));
            Directory.CreateDirectory(klasor);
            // Hediye listesi calistirmasinda ayri dosyaya yazilir
            dosya  = Path.Combine(klasor,
                Array.IndexOf(Environment.GetCommandLineArgs(), "-hediyeListesi") >= 0
                    ? "gunluk_liste.txt" : "gunluk.txt");
            Dondur();
        }
        catch (Exception) { dosya = null; }
        // The subscription happens even if setup failed; with dosya null, Yaz drops every line,
        // but exceptions still set hataVar.
        Application.logMessageReceivedThreaded += Mesaj;
        Yaz("---- acilis " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " surum " + Application.version
            + " unity " + Application.unityVersion + " ----");
    }

    // Sira: gunluk.txt -> gunluk_1.txt -> ... -> gunluk_5.txt, en eski silinir
    static void Dondur()
    {
        if (dosya == null || !File.Exists(dosya)) return;
        if (new FileInfo(dosya).Length < ENCOK) return;
        // Archives take the live file's own name, so gunluk_liste.txt rotates apart from gunluk.txt.
        string kok = Path.GetFileNameWithoutExtension(dosya);
        // Moves from oldest to newest so each file goes into a slot that is already empty: with
        // ESKI 5, _4 replaces _5, then _3 moves to _4, down to _1 moving to _2.
        for (int i = ESKI - 1; i >= 1; i--)
        {
            string a = Path.Combine(klasor, kok + "_" + i + ".txt");
            string b = Path.Combine(klasor, kok + "_" + (i + 1) + ".txt");
            if (File.Exists(b)) File.Delete(b);
            if (File.Exists(a)) File.Move(a, b);
        }
        string ilk = Path.Combine(klasor, kok + "_1.txt");
        if (File.Exists(ilk)) File.Delete(ilk);
        // The live file becomes _1, and the next append creates a fresh one.
        File.Move(dosya, ilk);
    }

    public static void Yaz(string m)
    {
        if (dosya == null) return;
        // The threaded callback can arrive from any thread, so the size check and the append are
        // serialized to keep rotation and writes from interleaving.
        lock (kilit)
        {
            // I/O failures are swallowed, so a failed write loses only that line.
            try
            {
                Dondur();
                File.AppendAllText(dosya, DateTime.Now.ToString("HH:mm:ss.fff") + " " + m + "\n", Encoding.UTF8);
            }
            catch (Exception) { }
        }
    }

    static void Mesaj(string m, string yigin, LogType t)
    {
        // Plain logs are dropped and warnings are written without a stack; Error, Assert and
        // Exception fall through and are written with their stack trace.
        if (t == LogType.Log || t == LogType.Warning)
        {
            if (t == LogType.Warning) Yaz("UYARI " + m);
            return;
        }
        Yaz((t == LogType.Exception ? "ISTISNA " : "HATA ") + m + "\n" + yigin);
        // Only exceptions open the error screen; errors and asserts are logged but leave hataVar
        // unchanged.
        if (t == LogType.Exception) { sonHata = m; hataVar = true; }
    }

    static readonly object kilit = new object();
    public static string sonHata;
    public static bool hataVar;
}

// Istisna olunca acilan ekran: devam etmek ya da yeniden baslatmak icin
public class HataEkrani : MonoBehaviour
{
    GameObject panel;
    Text metin;

    /// <summary>
    /// Builds the panel hidden under the given canvas; this must happen before the first Update,
    /// which reads panel.
    /// </summary>
    public void Kur(Canvas tuval, Font yazi)
    {
        panel = new GameObject("HataEkrani").AddComponent<RectTransform>().gameObject;
        panel.transform.SetParent(tuval.transform, false);
        RectTransform r = (RectTransform)panel.transform;
        r.anchorMax = r.anchorMin = new Vector2(0.5f, 0.5f);
        r.sizeDelta = new Vector2(760, 420);
        r.anchoredPosition = new Vector2(-16, 120);
        panel.AddComponent<Image>().color = new Color(0.05f, 0.06f, 0.10f, 0.95f);

        metin = new GameObject("Metin").AddComponent<Text>();
        metin.transform.SetParent(panel.transform, false);
        metin.font = yazi; metin.fontSize = 36; metin.color = Color.white;
        metin.alignment = TextAnchor.MiddleCenter;
        metin.text = "Beklenmeyen bir sorun oldu.\nOyun çalışmaya devam ediyor.\nAyrıntı Gunluk klasörüne yazıldı.";
        RectTransform t = metin.rectTransform;
        t.anchorMin = new Vector2(0, 0.35f); t.anchorMax = new Vector2(1, 1);
        t.offsetMin = new Vector2(20, 0); t.offsetMax = new Vector2(-20, -20);

        // Both buttons clear hataVar before hiding the panel; otherwise Update would reopen it on
        // the next frame.
        Dugme("DEVAM", new Vector2(-180, -140), () => { Gunluk.hataVar = false; panel.SetActive(false); }, yazi);
        Dugme("YENİDEN BAŞLAT", new Vector2(170, -140), () => { Gunluk.hataVar = false; panel.SetActive(false); Oyun.YenidenKur(false, true); }, yazi);
        panel.SetActive(false);
    }

    /// <summary>
    /// Creates a 320 × 90 button at offset p inside the panel, with a label stretched to fill it.
    /// </summary>
    void Dugme(string m, Vector2 p, System.Action tik, Font yazi)
    {
        Image i = new GameObject("Dugme").AddComponent<Image>();
        i.transform.SetParent(panel.transform, false);
        i.color = new Color(0.12f, 0.20f, 0.36f, 1f);
        i.rectTransform.sizeDelta = new Vector2(320, 90);
        i.rectTransform.anchoredPosition = p;
        i.gameObject.AddComponent<Button>().onClick.AddListener(() => tik());
        Text t = new GameObject("Yazi").AddComponent<Text>();
        t.transform.SetParent(i.transform, false);
        t.font = yazi; t.fontSize = 34; t.color = Color.white; t.alignment = TextAnchor.MiddleCenter; t.text = m;
        RectTransform r = t.rectTransform;
        r.anchorMin = Vector2.zero; r.anchorMax = Vector2.one;
        r.offsetMin = r.offsetMax = Vector2.zero;
    }

    void Update()
    {
        // hataVar may be set from any thread, but it is read here on the main thread.
        if (Gunluk.hataVar && !panel.activeSelf) panel.SetActive(true);
    }
}
