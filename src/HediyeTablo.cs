/*
 * Builds the snow-gift table, which pairs a snow-adding effect with a snow-removing one in each
 * row, and draws it in its own window. Row labels come from the amounts in settings, and each
 * effect gets one texture held in a static cache. That texture is taken from a local file, a drawn
 * icon or a colored box, and a later download through the server can replace it. HediyePenceresi
 * runs as a separate process of the same exe and lays the rows out on a canvas. It starts the
 * download coroutine and swaps each image in place when the callback reports it. It also fades
 * itself in for ten seconds each time the signal file's write time moves forward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Kar hediyelerinin listesi ve resimleri — TikTok'taki hediyelerle eşlenmiş.
///
/// Hediyenin resmi önce yerel önbellekten, sonra sunucu üzerinden indirilen TikTok
/// resminden gelir; hiçbiri yoksa etkiye özgü renkli kutu çizilir.
/// </summary>
public static class HediyeTablo
{
    /// <summary>
    /// Short label in Turkish culture, so the decimal separator is a comma. For example, 1,500,000
    /// becomes "1,5M", 2,500 becomes "2,5K" and 999 stays "999". The million check comes first so
    /// millions are not shown as thousands.
    /// </summary>
    static string Kisa(long kg)
    {
        CultureInfo tr = CultureInfo.GetCultureInfo("tr-TR");
        if (kg >= 1000000L) return (kg / 1e6).ToString("0.#", tr) + "M";
        if (kg >= 1000L) return (kg / 1000d).ToString("0.#", tr) + "K";
        return kg.ToString();
    }

    /// <summary>Hücre: etki + ad + etiket + resim yedeği (renkli kutu).</summary>
    public struct Hucre
    {
        public Hediye etki;
        public string ad;
        public string deger;
        /// <summary>
        /// govde and serit are the two colors passed to ArayuzResim.HediyeKutusu when no image file
        /// exists for the effect.
        /// </summary>
        public Color govde, serit;
    }

    /// <summary>Satırlar: solda kar ekleyen, sağda kar silen etki. kapaliCikar ile
    /// TikTok hediyesi eşlenmemiş satırlar çıkarılır.</summary>
    public static (Hucre, Hucre)[] Satirlar(bool tamSayi = false, bool kapaliCikar = false)
    {
        // Builds the full list by recursion, then filters a copy of it.
        if (kapaliCikar)
        {
            var liste = new List<(Hucre, Hucre)>(Satirlar(tamSayi));
            // Rows whose left effect is BegeniKar are removed only when both the like and the
            // follow effect settings are empty.
            if (string.IsNullOrEmpty(Ayarlar.V.begeniEtki) && string.IsNullOrEmpty(Ayarlar.V.takipEtki))
                liste.RemoveAll(x => x.Item1.etki == Hediye.BegeniKar);
            // A row is dropped only when neither side has a TikTok mapping. A row with one mapped
            // side stays, and the other side keeps its fallback image.
            liste.RemoveAll(x => x.Item1.etki != Hediye.BegeniKar && TikTokAdi(x.Item1.etki) == null && TikTokAdi(x.Item2.etki) == null);
            return liste.ToArray();
        }
        var A = Ayarlar.V;
        // tamSayi picks the full number from Arayuz.Sayi over the short form from Kisa.
        Func<long, string> S = kg => tamSayi ? Arayuz.Sayi(kg) : Kisa(kg);
        Hucre H(Hediye e, string ad, string deger, Color g, Color s) =>
            new Hucre { etki = e, ad = ad, deger = deger, govde = g, serit = s };
        // The order here is the top-to-bottom display order. Resim and ResimleriIndir also walk
        // this list. The level and speed labels are fixed text and are not read from settings.
        return new[]
        {
            (H(Hediye.KarYagdir, "Kar yağdır", "+" + S(A.karYagdirKg), new Color(.55f, .78f, 1f), Color.white),
             H(Hediye.Tuz, "Tuz serp", "−" + S(A.tuzKg), new Color(.95f, .95f, .98f), new Color(.2f, .75f, .4f))),
            (H(Hediye.KarFirtinasi, "Kar fırtınası", "+" + S(A.karFirtinasiKg), new Color(.45f, .55f, .9f), new Color(.9f, .95f, 1f)),
             H(Hediye.SicakRuzgar, "Sıcak rüzgâr", "−" + S(A.sicakRuzgarKg), new Color(1f, .45f, .15f), new Color(1f, .85f, .3f))),
            (H(Hediye.Cig, "Çığ", "+" + S(A.cigKg), new Color(.85f, .9f, 1f), new Color(.35f, .55f, .95f)),
             H(Hediye.HavaiFisek, "Havai fişek", "−" + S(A.havaiFisekKg), new Color(.9f, .2f, .5f), new Color(1f, .82f, .25f))),
            (H(Hediye.Boz, "Aleti boz", "−1 seviye", new Color(.55f, .35f, .8f), new Color(.95f, .95f, .95f)),
             H(Hediye.Yukselt, "Aleti büyüt", "+1 seviye", new Color(1f, .6f, .1f), new Color(.9f, .1f, .1f))),
            (H(Hediye.Yavaslat, "Yavaşlat", "x0,5 hız", new Color(.35f, .45f, .6f), new Color(.8f, .9f, 1f)),
             H(Hediye.HizX2, "Hız", "x2 hız", new Color(.15f, .7f, .95f), new Color(1f, .85f, .2f))),
        };
    }

    /// <summary>Hediyenin TikTok'taki adı (ayar dosyasından) — yoksa null.</summary>
    public static string TikTokAdi(Hediye h)
    {
        // Linear scan that compares against the enum name. The first matching entry wins, and a
        // null array or null entries are skipped.
        HediyeEsleme[] E = Ayarlar.V.hediyeEslemesi;
        if (E != null) foreach (var e in E)
            if (e != null && e.etki == h.ToString()) return e.hediye;
        return null;
    }

    /// <summary>Önbellekteki TikTok resminin adı (tiktok/anahtar) — eşleme yoksa null.</summary>
    public static string OnbellekAdi(Hediye h)
    {
        string tikTok = TikTokAdi(h);
        // For example, a mapping to "Rose" gives "tiktok/rose".
        return tikTok == null ? null : "tiktok/" + Anahtar(tikTok);
    }

    static string Anahtar(string s)
    {
        // Lowercases, then keeps only ASCII letters and digits, so "Ice Cream" becomes "icecream"
        // and "ç" is dropped. Null gives "". The same key is used to look up the server list and
        // to name the cache file, which keeps the two aligned.
        var sb = new StringBuilder();
        foreach (char c in (s ?? "").ToLowerInvariant())
            if (char.IsLetterOrDigit(c) && c < 128) sb.Append(c);
        return sb.ToString();
    }

    /// <summary>Sunucunun /api/hediye-resimleri listesindeki HTTPS adreslerini /img
    /// üzerinden indirir, 128'e küçültür ve önbelleğe kaydeder. Yalnızca eşlemeli
    /// hediyeler indirilir, gerisi renkli kutu kalır.</summary>
    public static IEnumerator ResimleriIndir(Action<Hediye> guncellendi)
    {
        // Fetches the name-to-URL list first, with a 10-second timeout. If that fails, it logs and
        // stops, and the cache is left as it was.
        string sunucu = Baglanti.Sunucu;
        Dictionary<string, object> liste = null;
        using (var r = UnityWebRequest.Get(sunucu + "/api/hediye-resimleri"))
        {
            r.timeout = 10;
            yield return r.SendWebRequest();
            if (r.result == UnityWebRequest.Result.Success) liste = MiniJson.Nesne(r.downloadHandler.text);
        }
        if (liste == null) { Gunluk.Yaz("Hediye resimleri alinamadi"); yield break; }

        // The cache folder sits beside the settings file.
        string klasor = Path.Combine(Path.GetDirectoryName(Ayarlar.Yol), "HediyeResimleri", "tiktok");
        int n = 0;
        var etkiler = new List<Hediye>();
        // Collects the effects from both sides of every row, plus Kartopu and IsiklarSondu, which
        // have no row.
        foreach (var s in Satirlar())
        {
            etkiler.Add(s.Item1.etki);
            etkiler.Add(s.Item2.etki);
        }
        etkiler.Add(Hediye.Kartopu);
        etkiler.Add(Hediye.IsiklarSondu);
        foreach (Hediye h in etkiler)
        {
            // Like and follow always use the drawn icons, so they are never downloaded.
            if (h == Hediye.BegeniKar || h == Hediye.TakipErit) continue;
            string tikTok = TikTokAdi(h);
            if (tikTok == null) continue;
            string url = null;
            // The array is non-null here because TikTokAdi returned a name. Every mapping entry
            // for h is tried in turn, and the first one whose key is in the server list with an
            // https URL is used. So a later entry can supply the URL when an earlier one is
            // missing.
            foreach (var e in Ayarlar.V.hediyeEslemesi)
                if (e != null && e.etki == h.ToString() && liste.TryGetValue(Anahtar(e.hediye), out object u))
                    if (u is string s && s.StartsWith("https://")) { url = s; break; }
            if (url == null) continue;

            // The image comes through the server's /img endpoint, with the original URL escaped as
            // a query value. Downloads run one after another.
            using (var r = UnityWebRequestTexture.GetTexture(sunucu + "/img?u=" + Uri.EscapeDataString(url)))
            {
                r.timeout = 10;
                yield return r.SendWebRequest();
                if (r.result != UnityWebRequest.Result.Success) continue;
                Texture2D ham = DownloadHandlerTexture.GetContent(r);
                // Unity's bool conversion also treats a destroyed texture as missing.
                if (!ham) continue;

                // 128'e küçültülüyor.
                Texture2D kare = Kucult(ham, 128);
                // Once Kucult has copied the pixels, the full-size download is no longer needed.
                UnityEngine.Object.Destroy(ham);
                kare.wrapMode = TextureWrapMode.Clamp;
                // Overwrites any fallback box stored earlier, so later Resim calls return the
                // downloaded image.
                resim[h] = kare;
                n++;

                // Disk errors are ignored. The texture in memory is still used, and the callback
                // still fires.
                try
                {
                    Directory.CreateDirectory(klasor);
                    File.WriteAllBytes(Path.Combine(klasor, Anahtar(tikTok) + ".png"),
                        kare.EncodeToPNG());
                }
                catch (Exception) { }
                // Called after the cache is updated, so a Resim(h) call inside the callback sees
                // the new texture.
                guncellendi?.Invoke(h);
            }
        }
        Gunluk.Yaz("Hediye resimleri: " + n + " TikTok resmi indirildi");
    }

    /// <summary>Küçült (GPU blit).</summary>
    static Texture2D Kucult(Texture2D kaynak, int b)
    {
        // Blit stretches the source to a b×b square, so non-square images change aspect.
        var gecici = RenderTexture.GetTemporary(b, b, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);
        Graphics.Blit(kaynak, gecici);
        // ReadPixels reads from the active render texture. The previous one is restored afterwards
        // so other rendering is left as it was.
        var eskiRT = RenderTexture.active;
        RenderTexture.active = gecici;
        var kucuk = new Texture2D(b, b, TextureFormat.RGBA32, true);
        kucuk.name = kaynak.name;
        kucuk.filterMode = FilterMode.Bilinear;
        kucuk.ReadPixels(new Rect(0, 0, b, b), 0, 0);
        // The texture was created with mipmaps, and Apply(true) rebuilds them from the pixels just
        // read.
        kucuk.Apply(true);
        RenderTexture.active = eskiRT;
        RenderTexture.ReleaseTemporary(gecici);
        return kucuk;
    }

    /// <summary>Sahne açılınca yerel, anında gelen resimleri doldur.</summary>
    public static void OnYukle()
    {
        // Efekt resimleri (Hız/Yavaşlat/Yükselt/Boz).
        foreach (Hediye h in new[] { Hediye.HizX2, Hediye.Yavaslat, Hediye.Yukselt, Hediye.Boz }) { Resim(h); }
    }

    /// <summary>Begeni/Takip için çizilen kalp/artı simgesi.</summary>
    static Texture2D Simge(int b, bool kalp)
    {
        Texture2D t = new Texture2D(b, b, TextureFormat.RGBA32, true)
        { name = kalp ? "KalpSimge" : "ArtiSimge", wrapMode = TextureWrapMode.Clamp, filterMode = FilterMode.Bilinear };
        Color[] p = new Color[b * b];
        // h is one pixel in 0..1 units. ux and uy map pixel centers to -1..1, so for b = 128,
        // pixel 0 maps to about -0.992.
        float h = 1f / b;
        Color renk = kalp ? new Color(.98f, .30f, .45f) : new Color(.30f, .85f, .90f);
        for (int y = 0; y < b; y++) for (int x = 0; x < b; x++)
        {
            float ux = (x + .5f) * h * 2f - 1f, uy = (y + .5f) * h * 2f - 1f; // -1..1
            float a;
            if (kalp)
            {
                // Kalp eğrisi, 4x4 örneklemeyle kenar yumuşatma.
                int icSay = 0;
                for (int j = 0; j < 4; j++) for (int k = 0; k < 4; k++)
                {
                    // Tests the implicit heart (x²+y²−1)³ − x²y³ ≤ 0, scaled by 1.3 and shifted by
                    // .08. The 16 samples sit a quarter pixel apart, and alpha is the share
                    // inside, so 8 hits give 0.5.
                    float u2 = (ux + (k - 1.5f) * h * .5f) * 1.3f, t2 = (uy + (j - 1.5f) * h * .5f + .08f) * 1.3f;
                    float f2 = u2 * u2 + t2 * t2 - 1f;
                    if (f2 * f2 * f2 - u2 * u2 * t2 * t2 * t2 <= 0f) icSay++;
                }
                p[y * b + x] = new Color(renk.r, renk.g, renk.b, icSay / 16f);
            }
            else
            {
                // Artı: dairenin içinde oyulmuş artı işareti
                float daire = Mathf.Sqrt(ux * ux + uy * uy) - .78f;
                // Signed distances: the circle has radius .78, and the plus has arms of half-width
                // .11 reaching .5. Taking max(daire, -arti) keeps what is inside the circle but
                // outside the plus, which cuts the plus out.
                float arti = Mathf.Max(Mathf.Min(Mathf.Abs(ux), Mathf.Abs(uy)) - .11f, Mathf.Max(Mathf.Abs(ux), Mathf.Abs(uy)) - .5f);
                float d = Mathf.Max(daire, -arti) * 4f;
                // This simplifies to alpha = .5 − distance/(2h). Alpha goes from 1 to 0 as the raw
                // distance goes from −h to +h, an edge about one pixel wide.
                a = Mathf.Clamp01(.5f - d / (h * 8f));
                p[y * b + x] = new Color(renk.r, renk.g, renk.b, a);
            }
        }
        t.SetPixels(p);
        // Uploads the pixels and builds the mipmaps.
        t.Apply();
        return t;
    }

    /// <summary>
    /// One texture per effect, shared by Resim, ResimleriIndir and the window. Entries are never
    /// removed. A destroyed texture fails the check in Resim and is built again.
    /// </summary>
    static readonly Dictionary<Hediye, Texture2D> resim = new Dictionary<Hediye, Texture2D>();

    public static Texture2D Resim(Hediye h)
    {
        if (resim.TryGetValue(h, out Texture2D t) && t) return t;
        if (h == Hediye.BegeniKar || h == Hediye.TakipErit)
        {
            // The icon is a heart for BegeniKar and a plus for TakipErit, both 128 pixels.
            t = Simge(128, h == Hediye.BegeniKar); resim[h] = t; return t;
        }
        // Önce etkinin adıyla, sonra TikTok önbellek adıyla dosyadan; hiçbiri yoksa
        // etki başına renkli kutu.
        t = ArayuzResim.DosyadanHediye(h.ToString());
        if (t == null && OnbellekAdi(h) != null)
            t = ArayuzResim.DosyadanHediye(OnbellekAdi(h));
        // Uses the colors of the row cell that holds the effect.
        if (t == null) foreach (var s in Satirlar())
        {
            Hucre h1 = s.Item1, h2 = s.Item2;
            if (h1.etki == h) t = ArayuzResim.HediyeKutusu(128, h1.govde, h1.serit);
            if (h2.etki == h) t = ArayuzResim.HediyeKutusu(128, h2.govde, h2.serit);
        }
        // Effects that have no row, such as Kartopu, get a default gold box.
        if (t == null) t = ArayuzResim.HediyeKutusu(128, new Color(1f, .78f, .3f), Color.white);
        // Fallbacks are cached too, and ResimleriIndir replaces them on a successful download.
        resim[h] = t;
        return t;
    }
}

/// <summary>
/// Hediye listesi penceresi (600×860): solda kar ekleyen, sağda kar silen hediyeler.
/// Sinyal dosyası güncellenince birkaç saniye görünür. Sonradan indirilen resimler
/// guncellendi olayıyla yerinde değiştirilir.</summary>
public class HediyePenceresi : MonoBehaviour
{
    /// <summary>
    /// Reference size used by the canvas scaler, the window resolution and all layout arithmetic.
    /// </summary>
    public const int PG = 600, PY = 860;
    RectTransform icerik;
    CanvasGroup icerikGrup;
    const float GORUNME = 10f;
    /// <summary>
    /// gosterT starts at GORUNME, so the window is visible for ten seconds after launch.
    /// </summary>
    float gosterT = GORUNME;

    /// <summary>
    /// The signal file sits beside the settings file. Only its write time matters, and writes that
    /// fail are ignored.
    /// </summary>
    public static string SinyalYolu => Path.Combine(Path.GetDirectoryName(Ayarlar.Yol), "hediye_tablosu.sinyal");
    public static void SinyalVer() { try { File.WriteAllText(SinyalYolu, DateTime.Now.ToString("o")); } catch (Exception) { } }
    DateTime sonSinyal;
    float sinyalKontrol;

    void Update()
    {
        // Nothing runs until Kur has created the content group.
        if (!icerikGrup) return;
        float dt = Time.unscaledDeltaTime;
        sinyalKontrol -= dt;
        if (sinyalKontrol <= 0f)
        {
            // The file is polled every half second of unscaled time.
            sinyalKontrol = .5f;
            try
            {
                if (File.Exists(SinyalYolu))
                {
                    DateTime d = File.GetLastWriteTime(SinyalYolu);
                    // The first time the file is seen, only the baseline is set, so an old file
                    // does not re-show the window at startup. Only a later write time than the
                    // last one restarts the timer.
                    if (d > sonSinyal) { if (sonSinyal != default) gosterT = GORUNME; sonSinyal = d; }
                }
                // Açılışta dosya yoksa taban boştur: oyunun ilk yazdığı sinyal de gösterir.
                else if (sonSinyal == default) sonSinyal = DateTime.MinValue.AddTicks(1);
            }
            catch (Exception) { }
        }
        gosterT = Mathf.Max(0f, gosterT - dt);
        // The content stays fully visible until the last 0.8 seconds, then fades linearly, so
        // gosterT 0.4 gives a target of 0.5. Alpha moves at most 4 per second.
        float hedef = gosterT > 0.8f ? 1f : gosterT / 0.8f;
        icerikGrup.alpha = Mathf.MoveTowards(icerikGrup.alpha, hedef, dt * 4f);
        // Scales from .85 at alpha 0 to 1 at full visibility. The top pivot keeps the top edge in
        // place while it scales.
        float oranS = Mathf.Lerp(.85f, 1f, icerikGrup.alpha);
        icerik.localScale = new Vector3(oranS, oranS, 1f);
    }

    /// <summary>
    /// True when the exact argument passed by Ac is present.
    /// </summary>
    public static bool Istendi => Array.IndexOf(Environment.GetCommandLineArgs(), "-hediyeListesi") >= 0;

    /// <summary>Pencereyi aynı exe'nin ayrı bir süreci olarak açar.</summary>
    public static void Ac()
    {
        try
        {
            string exe = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            // In the editor it only logs and returns. Any error in Ac is logged, not thrown.
            if (Application.isEditor) { Gunluk.Yaz("Hediye listesi penceresi: editorde acilmaz (exe'de acilir)"); return; }
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(exe, "-hediyeListesi") { UseShellExecute = false });
            Gunluk.Yaz("Hediye listesi penceresi acildi");
        }
        catch (Exception e) { Gunluk.Yaz("Hediye listesi penceresi acilamadi: " + e.Message); }
    }

    void Awake()
    {
        // Settings must be loaded before Kur, because Resim and Satirlar read Ayarlar.V.
        Ayarlar.Yukle();
        // Vsync is off so that the 20 fps target takes effect.
        Application.targetFrameRate = 20; QualitySettings.vSyncCount = 0;
        Screen.SetResolution(PG, PY, FullScreenMode.Windowed);

        var kamera = new GameObject("Kamera").AddComponent<Camera>();
        kamera.clearFlags = CameraClearFlags.SolidColor;
        kamera.backgroundColor = new Color(.035f, .045f, .085f);
        // The camera draws no objects and only clears the background. The UI uses a screen-space
        // overlay.
        kamera.cullingMask = 0;
        Kur();
        string cikti = Ayarlar.Arg("-cikti");
        // The "-cikti" argument starts a screenshot-and-quit routine.
        if (cikti != null) StartCoroutine(Cek(cikti));
    }

    IEnumerator Cek(string klasor)
    {
        // Captures at the end of a frame after 4 seconds. The second capture comes at about 12.5
        // seconds, after the 10-second visibility time has run out, so it shows the faded state.
        // Then the app quits.
        yield return new WaitForSeconds(4f); yield return new WaitForEndOfFrame();
        Directory.CreateDirectory(klasor);
        Texture2D goruntu = ScreenCapture.CaptureScreenshotAsTexture();
        File.WriteAllBytes(Path.Combine(klasor, "hediye_listesi_penceresi.png"), goruntu.EncodeToPNG());
        Gunluk.Yaz("Hediye listesi penceresi goruntusu " + goruntu.width + "x" + goruntu.height);
        yield return new WaitForSeconds(8.5f); yield return new WaitForEndOfFrame();
        Texture2D goruntu2 = ScreenCapture.CaptureScreenshotAsTexture();
        File.WriteAllBytes(Path.Combine(klasor, "hediye_listesi_penceresi_sonra.png"), goruntu2.EncodeToPNG());
        Application.Quit();
    }

    /// <summary>
    /// Maps each effect to its image so the download callback can swap the texture. If an effect
    /// appears twice, the last image wins.
    /// </summary>
    readonly Dictionary<Hediye, RawImage> resimler = new Dictionary<Hediye, RawImage>();

    void Kur()
    {
        Font font = Arayuz.YaziTipiYukle();
        GameObject c = new GameObject("Liste");
        c.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
        var ol = c.AddComponent<CanvasScaler>(); ol.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        ol.referenceResolution = new Vector2(PG, PY); ol.matchWidthOrHeight = .5f;
        RectTransform K = (RectTransform)c.transform;
        icerik = new GameObject("Icerik").AddComponent<RectTransform>();
        icerik.SetParent(K, false);
        icerik.anchorMin = Vector2.zero;
        icerik.anchorMax = Vector2.one;
        icerik.offsetMax = icerik.offsetMin = Vector2.zero;
        icerik.pivot = new Vector2(.5f, 1f);
        icerikGrup = icerik.gameObject.AddComponent<CanvasGroup>();

        Color red = new Color(1f, .42f, .36f); Color green = new Color(.45f, 1f, .55f);
        // The title is parented to the canvas, not the content, so it neither fades nor scales.
        Yazi(K, font, "KAR KÜREME", new Vector2(0f, -16f), new Vector2(PG, 64f), 50, new Color(1f, .92f, .75f), TextAnchor.MiddleCenter);
        Yazi(icerik, font, "KAR EKLER", new Vector2(18f, -86f), new Vector2(276f, 40f), 30, red, TextAnchor.MiddleLeft);
        Yazi(icerik, font, "KAR SİLER", new Vector2(306f, -86f), new Vector2(276f, 40f), 30, green, TextAnchor.MiddleRight);

        Image ayirici = new GameObject("Ayirici").AddComponent<Image>();
        ayirici.transform.SetParent(icerik, false);
        ayirici.color = new Color(1f, 1f, 1f, .15f);
        RectTransform ayiriciR = ayirici.rectTransform;
        ayiriciR.anchorMax = ayiriciR.anchorMin = new Vector2(.5f, 1f);
        ayiriciR.pivot = new Vector2(.5f, 1f);
        ayiriciR.anchoredPosition = new Vector2(0f, -132f);
        ayiriciR.sizeDelta = new Vector2(2f, 710f);

        // Uses full-number labels and removes rows with no mapping.
        var satirlar = HediyeTablo.Satirlar(true, true);
        // The 710 units are split evenly, so 5 rows are 142 each and 3 rows are about 236.7 each.
        float sy = 710f / satirlar.Length;
        for (int i = 0; i < satirlar.Length; i++)
        {
            float y = -132f - i * sy;
            Hucre(icerik, font, satirlar[i].Item1, y, sy, false, red);
            Hucre(icerik, font, satirlar[i].Item2, y, sy, true, green);
            // Draws a divider above each row except the first.
            if (i > 0)
            {
                Image cizgi = new GameObject("Cizgi").AddComponent<Image>();
                cizgi.transform.SetParent(icerik, false);
                cizgi.color = new Color(1f, 1f, 1f, .07f);
                RectTransform cizgiR = cizgi.rectTransform;
                cizgiR.anchorMax = cizgiR.anchorMin = new Vector2(0f, 1f);
                cizgiR.pivot = new Vector2(0f, .5f);
                cizgiR.anchoredPosition = new Vector2(14f, y);
                cizgiR.sizeDelta = new Vector2(572f, 2f);
            }
        }
        Gunluk.Yaz("Hediye listesi penceresi kuruldu " + Screen.width + "x" + Screen.height);
        StartCoroutine(HediyeTablo.ResimleriIndir(h =>
        {
            // Effects without a cell, such as Kartopu, are ignored.
            if (resimler.TryGetValue(h, out RawImage r))
            {
                r.texture = HediyeTablo.Resim(h);
            }
        }));
    }

    void Hucre(RectTransform kok, Font font, HediyeTablo.Hucre h, float y, float sy, bool sag, Color renk)
    {
        float yarim = 300f, kenar = 14f;
        // The icon side is sy − 18, capped at 78. For a 142 row it is 78.
        float r = Mathf.Min(78f, sy - 18f);
        RawImage im = new GameObject("Resim").AddComponent<RawImage>();
        im.transform.SetParent(kok, false);
        im.texture = HediyeTablo.Resim(h.etki);
        resimler[h.etki] = im;
        RectTransform ic = im.rectTransform;
        ic.anchorMax = ic.anchorMin = new Vector2(0f, 1f);
        ic.pivot = new Vector2(.5f, .5f);
        // Icon centers sit at 14 + 39 = 53 on the left and 600 − 14 − 39 = 547 on the right.
        ic.anchoredPosition = new Vector2(sag ? PG - kenar - r / 2f : kenar + r / 2f, y - sy / 2f);
        ic.sizeDelta = new Vector2(r, r);

        float yazSol = sag ? yarim + 8f : kenar + r + 10f;
        // With r = 78, left text starts at 102 and right text at 308, both 190 wide. The right
        // text therefore ends at 498, before the right icon begins at 508.
        float yazGen = yarim - r - kenar - 18f;
        TextAnchor hiza = sag ? TextAnchor.MiddleRight : TextAnchor.MiddleLeft;
        // The value sits 26 above the row center, and the name sits 18 below it.
        Yazi(kok, font, h.deger, new Vector2(yazSol, y - sy / 2f + 26f), new Vector2(yazGen, 46f), 38, renk, hiza, true);
        Yazi(kok, font, h.ad, new Vector2(yazSol, y - sy / 2f - 18f), new Vector2(yazGen, 36f), 27, Color.white, hiza, true);
    }

    static Text Yazi(RectTransform p, Font f, string m, Vector2 solUst, Vector2 boy, int b, Color c, TextAnchor hiza, bool sigdir = false)
    {
        Text t = new GameObject("Yazi").AddComponent<Text>();
        t.transform.SetParent(p, false);
        t.font = f;
        t.fontSize = b;
        t.fontStyle = Arayuz.Stil;
        t.color = c;
        t.text = m;
        t.alignment = hiza;
        t.raycastTarget = false;
        t.horizontalOverflow = HorizontalWrapMode.Wrap;
        t.verticalOverflow = VerticalWrapMode.Overflow;
        // Best fit shrinks the text from b down to 18 to fit the box.
        if (sigdir)
        {
            t.resizeTextForBestFit = true;
            t.resizeTextMaxSize = b;
            t.resizeTextMinSize = 18;
        }
        RectTransform rt = t.rectTransform;
        rt.anchorMax = rt.anchorMin = new Vector2(0f, 1f);
        // With this pivot, solUst.y is the vertical center of the box.
        rt.pivot = new Vector2(0f, .5f);
        rt.anchoredPosition = solUst;
        rt.sizeDelta = boy;
        // Any text placed at y −16, as the title is, uses a top pivot instead, so y means its top
        // edge.
        if (Mathf.Abs(solUst.y + 16f) < .1f) rt.pivot = new Vector2(0f, 1f);
        Gorunum.Suslu(t, Color.white, Color.white, Gorunum.Lacivert, Mathf.Max(2.5f, b / 22f), b / 15f, .45f);
        return t;
    }
}
