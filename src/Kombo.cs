/*
 * Tracks gift streaks per viewer and per gift, and shows up to two on-screen rows for them. Ekle
 * records each gift in girisler and extends an entry whose last gift came less than PENCERE
 * seconds ago. From the second gift on, it binds the entry to a row through Yerlestir, lays the
 * row out with Guncelle, and pulses it or calls Patla at the counts in esikler. Update, which does
 * nothing until Kur has built the rows and the spark pool, fades rows, frees idle ones, scales and
 * animates them, and moves sparks. Entries and rows link through Giris.yuva and Yuva.g.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>Aynı izleyici aynı hediyeyi art arda gönderince ekranda kombo satırı (ikon, isim, xN, KOMBO!) gösterir; eşiklerde patlama ve ses.</summary>
public class Kombo : MonoBehaviour
{
    const float W = 1080f, H = 1920f;
    const float PENCERE = 4f;      // bu süre arayla aynı hediye gelirse zinciri sürer
    const float SONME = 2.6f;      // satır bu süre hareketsiz kalınca yavaşça kaybolur
    const float ORTA = 640f;       // satır genişliği bununla sınırlanır
    /// <summary>
    /// Counts at which Patla fires. The index raises the sound pitch and the spark count: index 3
    /// (a streak of 50) gives 14+15=29 sparks and pitch 1.27.
    /// </summary>
    static readonly int[] esikler = { 5, 10, 25, 50 };
    /// <summary>
    /// y0 is the distance from the canvas top to the first row's centre. Kur sets it before
    /// building rows, because YuvaKur reads it.
    /// </summary>
    Oyun O; Arayuz ui; Font font; RectTransform kok; float y0;
    readonly System.Collections.Generic.List<Giris> girisler = new System.Collections.Generic.List<Giris>();
    /// <summary>
    /// Only two rows exist, so a third streak running at the same time takes the row that Yerlestir
    /// picks.
    /// </summary>
    readonly Yuva[] yuvalar = new Yuva[2];
    readonly System.Collections.Generic.List<Kivilcim> kivilcimlar = new System.Collections.Generic.List<Kivilcim>();
    /// <summary>
    /// Holds idle sparks. Kivilcim is a struct, so sparks are popped, changed and pushed back as
    /// copies. Kur fills the pool with 48.
    /// </summary>
    readonly System.Collections.Generic.Stack<Kivilcim> bosKivilcim = new System.Collections.Generic.Stack<Kivilcim>();
    AudioClip ses;
    /// <summary>
    /// Shared visibility factor for rows and sparks. Update eases it toward 0 while a menu or a
    /// HUD-hiding overlay is open.
    /// </summary>
    float saklama = 1f;

    /// <summary>
    /// son is the unscaledTime of the latest gift. yuva is the row index, or -1 while the entry has
    /// no row.
    /// </summary>
    class Giris { public string kim; public Hediye h; public int sayi; public float son; public int yuva = -1; }
    struct Kivilcim { public RectTransform r; public Image im; public Vector2 v; public float t; }
    class Yuva
    {
        public RectTransform kok; public RawImage ikon; public Text ad, sayi, kombo; public DikeyGradyan gSayi, gKombo;
        /// <summary>
        /// nabiz is a pulse timer counting down in seconds; gorun is the 0..1 fade. sonSayi is the
        /// last count laid out, which lets Guncelle skip rows whose count is unchanged.
        /// </summary>
        public Image isin; public CanvasGroup grup; public Giris g; public float nabiz, gorun; public int sonSayi;
        /// <summary>
        /// A negative isinT means no ray burst is playing.
        /// </summary>
        public float olcek = 1f, hedefOlcek = 1f, isinT = -1f, gen = 1f;   // gen: satırın ölçek 1'deki çizim genişliği (pay dahil)
    }

    public void Kur(Oyun o)
    {
        O = o; ui = o.ui; font = ui.YaziTipiAl;
        kok = ui.tuval.transform as RectTransform;
        // satırlar HUD'un (üst) ya da şerit+düğmeler (alt) altında durur
        y0 = Ayarlar.V.ekranDuzeni == "Ayrıntılı" ? Mathf.Max(740, ui.HudAltPiksel + 30f) : Mathf.Max(742, ui.UstY + 444f);
        // yuvalar önceden kurulur
        for (int i=0;i<yuvalar.Length;i++) yuvalar[i] = YuvaKur(i);
        Sprite sk = Sprite.Create(Dokular.Leke(32, .6f, "KomboKivilcim"), new Rect(0, 0, 32, 32), new Vector2(.5f, .5f));
        // Sparks use the same top-centre anchor as the rows, so Patla can start them from a row's
        // anchoredPosition.
        for (int i=0;i<48;i++)
        {
            Image im = new GameObject("KomboKivilcim").AddComponent<Image>(); im.transform.SetParent(kok, false);
            im.raycastTarget = false; im.sprite = sk; im.enabled = false;
            RectTransform r = im.rectTransform; r.anchorMax = r.anchorMin = new Vector2(.5f, 1f); r.sizeDelta = new Vector2(18, 18);
            bosKivilcim.Push(new Kivilcim { r = r, im = im });
        }
        // Prerenders digits and the label glyphs at the sizes passed to Yazi, so the first combo
        // does not wait on glyph rasterising.
        foreach (int boy in new[] { 50, 52, 88 }) font.RequestCharactersInTexture("0123456789xKOMBO! ", boy, Arayuz.Stil);
        ses = o.ses.kombo;
    }

    Yuva YuvaKur(int i)
    {
        Yuva y = new Yuva();
        y.kok = new GameObject("Kombo" + i).AddComponent<RectTransform>();
        y.kok.SetParent(kok, false);
        y.kok.anchorMin = y.kok.anchorMax = new Vector2(.5f, 1f); y.kok.pivot = new Vector2(.5f, .5f);
        y.kok.anchoredPosition = new Vector2(0, -(y0 + i * 96f)); y.kok.sizeDelta = new Vector2(853.2f, 90);
        y.grup = y.kok.gameObject.AddComponent<CanvasGroup>(); y.grup.alpha = 0; y.grup.blocksRaycasts = false; y.grup.interactable = false;
        y.isin = Gorunum.Resim(y.kok, "Isin", Gorunum.IsinPatlama(), new Color(1, 1, 1, 0), false);
        RectTransform ir0 = y.isin.rectTransform; ir0.anchorMax = ir0.anchorMin = new Vector2(.5f, .5f); ir0.sizeDelta = new Vector2(260, 260);
        y.ikon = new GameObject("Ikon").AddComponent<RawImage>(); y.ikon.transform.SetParent(y.kok, false); y.ikon.raycastTarget = false;
        RectTransform ir = y.ikon.rectTransform; ir.anchorMax = ir.anchorMin = new Vector2(.5f, .5f); ir.sizeDelta = new Vector2(76, 76);
        y.ad = Yazi(y.kok, "Ad", 52);
        Gorunum.Suslu(y.ad, Color.white, new Color(.88f, .94f, 1f), Gorunum.Lacivert, 4.5f, 6f, .5f);
        y.sayi = Yazi(y.kok, "Sayi", 88);
        // The count text switches to the digit font after Yazi has set the shared one.
        y.sayi.font = Arayuz.RakamYaziTipi(); y.sayi.fontStyle = FontStyle.Normal;
        y.gSayi = Gorunum.Suslu(y.sayi, Gorunum.AltinUst, Gorunum.AltinAlt, Gorunum.Lacivert, 7f, 9f, .55f); y.gSayi.egim = .2f;
        y.kombo = Yazi(y.kok, "KomboYazi", 50);
        y.gKombo = Gorunum.Suslu(y.kombo, Color.white, new Color(1f, .8f, .9f), Gorunum.Lacivert, 5f, 6f, .5f); y.gKombo.egim = .12f;
        y.kombo.text = "KOMBO!";
        return y;
    }

    Text Yazi(RectTransform p, string ad, int boy)
    {
        Text t = new GameObject(ad).AddComponent<Text>();
        t.transform.SetParent(p, false);
        t.font = font; t.fontSize = boy; t.fontStyle = Arayuz.Stil; t.raycastTarget = false;
        t.alignment = TextAnchor.MiddleCenter; t.horizontalOverflow = HorizontalWrapMode.Overflow; t.verticalOverflow = VerticalWrapMode.Overflow;
        RectTransform r = t.rectTransform; r.anchorMin = r.anchorMax = new Vector2(.5f, .5f); r.pivot = new Vector2(.5f, .5f);
        // With Overflow wrapping, the text draws past this box; Guncelle positions texts using
        // preferredWidth rather than this width.
        r.sizeDelta = new Vector2(10, boy * 1.3f);
        return t;
    }

    /// <summary>Bir hediye alındı: aktifse sayaç artar, yenilenir; değilse boştaki/en eski satıra yerleşir.</summary>
    public void Ekle(string kim, Hediye h)
    {
        // Gifts with a null or empty viewer name are ignored.
        if (string.IsNullOrEmpty(kim)) return;
        float t = Time.unscaledTime;
        Giris hedef = null;
        // A match needs the same gift, the same viewer, and a last gift less than PENCERE seconds
        // ago. Otherwise a fresh entry starts, and any older entry for that pair stays in the
        // list.
        foreach (Giris g in girisler)
            if (g.h == h && g.kim == kim && t - g.son < PENCERE) { hedef = g; break; }
        if (hedef == null)
        {
            hedef = new Giris { kim = kim, h = h };
            girisler.Add(hedef);
        }
        hedef.sayi++; hedef.son = t;
        // The first gift makes sayi 1 and returns; a second within 4 s makes 2 and opens a row.
        if (hedef.sayi < 2) return;                                 // tek hediye satır açmaz
        if (hedef.yuva < 0) Yerlestir(hedef);
        Yuva y = yuvalar[hedef.yuva];
        Guncelle(y);
        // Only exact counts trigger a burst: 5 gives index 0, while 6 gives -1 and just the small
        // pulse.
        int esik = System.Array.IndexOf(esikler, hedef.sayi);
        if (esik >= 0) Patla(y, esik); else y.nabiz = .14f;          // her hediyede hafifçe canlandır, eşiklerde patlat
    }

    void Yerlestir(Giris g)
    {
        int idx = -1; float min = float.MaxValue;
        for (int i = 0; i < yuvalar.Length; i++)
        {
            Giris other = yuvalar[i].g;
            // A free row, or one idle for more than SONME (maybe still fading out), is taken at
            // once. Otherwise idx ends on the row whose last gift is oldest. min starts at
            // MaxValue, so idx is always set.
            if (other == null || Time.unscaledTime - other.son > SONME) { idx = i; break; }
            if (other.son < min) { min = other.son; idx = i; }
        }
        Yuva y = yuvalar[idx];
        // The displaced entry loses its row but stays in girisler; its next gift finds yuva < 0
        // and calls Yerlestir again.
        if (y.g != null) y.g.yuva = -1;
        // Zeroing gorun and sonSayi forces a fade-in and a full relayout on the next Guncelle.
        y.g = g; g.yuva = idx; y.gorun = 0; y.sonSayi = 0;
        y.ikon.texture = HediyeTablo.Resim(g.h);
        y.olcek = .6f;                                // yükselerek büyür
    }

    /// <summary>Seri büyüdükçe renk değişir: altın → turuncu(5) → pembe(10) → mor(25) → mavi(50).</summary>
    static void Renk(int n, out Color ust, out Color alt)
    {
        // These steps match the counts in esikler, so the colour changes on the same gifts that
        // burst.
        if (n >= 50) { ust = new Color(.8f, 1f, 1f); alt = new Color(.15f, .7f, 1f); }
        else if (n >= 25) { ust = new Color(.95f, .85f, 1f); alt = new Color(.62f, .32f, 1f); }
        else if (n >= 10) { ust = new Color(1f, .85f, .93f); alt = new Color(1f, .30f, .62f); }
        else if (n >= 5) { ust = new Color(1f, .9f, .55f); alt = new Color(1f, .45f, .15f); }
        else { ust = Gorunum.AltinUst; alt = Gorunum.AltinAlt; }
    }

    static Color Renk(int n)
    {
        Color a, b; Renk(n, out a, out b);
        // Gives one colour 60% of the way from top to bottom, used for sparks and the ray tint.
        return Color.Lerp(a, b, .6f);
    }

    static float Olcek(int n)
    {
        // Example: n=12 gives 1.26.
        return n >= 50 ? 1.50f : n >= 25 ? 1.38f : n >= 10 ? 1.26f : n >= 5 ? 1.13f : 1f;
    }

    void Guncelle(Yuva y)
    {
        Giris g = y.g;
        if (g == null || g.sayi == y.sonSayi) return;
        y.sonSayi = g.sayi;
        // Names over 14 characters are cut to 13 plus an ellipsis before measuring.
        y.ad.text = g.kim.Length > 14 ? g.kim.Substring(0, 13) + "…" : g.kim;
        y.sayi.text = "x" + g.sayi;
        Color ust, alt; Renk(g.sayi, out ust, out alt);
        y.gSayi.ust = ust; y.gSayi.alt = alt; y.gSayi.Yenile();
        // Kombo yazısı beyazdan sayının alt renginin açık tonuna geçer
        y.gKombo.ust = Color.white;
        y.gKombo.alt = Color.Lerp(alt, Color.white, .35f);
        y.gKombo.Yenile();
        const float gIkon = 76, gBoslu = 12;
        // İçerik ekrana sığmalı: isim uzarsa kısaltılır
        float wS = y.sayi.preferredWidth + 14, wK = y.kombo.preferredWidth + 6;
        float wA = y.ad.preferredWidth;
        string tam = y.ad.text;
        // Drops one character per pass until the row plus a 40 margin fits ORTA, keeping at least
        // 4 characters. Since the fixed parts add 152, it fits once wA+wS+wK ≤ 488.
        for (int i = tam.Length - 1; i >= 4 && gIkon + gBoslu + wA + gBoslu + wS + gBoslu + wK + 40f > ORTA; i--)
        { y.ad.text = tam.Substring(0, i).TrimEnd() + "…"; wA = y.ad.preferredWidth; }
        float hamGen = gIkon + gBoslu + wA + gBoslu + wS + gBoslu + wK;   // olcek 1'deki gerçek çizim genişliği
        // x2 walks left to right from the left edge of the centred content, and each element is
        // centred in its own slot.
        float x2 = -hamGen / 2f;
        // Example: hamGen 560 caps the target scale at 640/600 ≈ 1.07, so even a streak of 50
        // (1.5) grows only to about 1.07.
        y.hedefOlcek = Mathf.Min(Olcek(g.sayi), ORTA / (hamGen + 40f));   // ölçekli hali de ekrana sığmalı
        y.gen = hamGen + 40f;
        y.ikon.rectTransform.anchoredPosition = new Vector2(x2 + gIkon / 2f, 0); x2 += gIkon + gBoslu;
        y.ad.rectTransform.anchoredPosition = new Vector2(x2 + wA / 2f, 0); x2 += wA + gBoslu;
        // The ray burst is centred on the count, slightly lower than the count text.
        y.sayi.rectTransform.anchoredPosition = new Vector2(x2 + wS / 2f, 6); y.isin.rectTransform.anchoredPosition = new Vector2(x2 + wS / 2f, 4); x2 += wS + gBoslu;
        y.kombo.rectTransform.anchoredPosition = new Vector2(x2 + wK / 2f, 0);
    }

    void Patla(Yuva y, int esik)
    {
        y.nabiz = .40f; y.isinT = 0;
        // The pitch rises by .09 per threshold index, and the volume is lower with reduced
        // effects.
        if (ses) O.ses.Cal(ses, Ayarlar.V.efekt == "Az" ? .3f : .45f, 1f + esik * .09f);
        // With reduced effects, there is only the sound and the pulse, no sparks.
        if (Ayarlar.V.efekt == "Az") return;
        Color c = Renk(y.g.sayi);
        Vector2 m = y.kok.anchoredPosition;
        // The loop stops early once the pool is empty, so bursts never allocate.
        int adet = 14 + esik * 5;
        for (int i = 0; i < adet && bosKivilcim.Count > 0; i++)
        {
            Kivilcim k = bosKivilcim.Pop();
            // Spreads angles evenly around the circle, with up to .6 of a slot's jitter.
            float a = (i + Random.value * .6f) / adet * Mathf.PI * 2f;
            // Velocity is stretched 1.6x horizontally; the start points lie on a flat 120x20
            // ellipse around the row centre.
            k.v = new Vector2(Mathf.Cos(a) * 1.6f, Mathf.Sin(a)) * Random.Range(300f, 560f);
            k.t = 0; k.r.anchoredPosition = m + new Vector2(Mathf.Cos(a) * 120f, Mathf.Sin(a) * 20f);
            k.im.color = Random.value < .35f ? Color.white : c;
            // Moving the spark to last sibling draws it above the rows.
            k.im.enabled = true; k.r.SetAsLastSibling();
            float s = Random.Range(12f, 24f); k.r.sizeDelta = new Vector2(s, s);
            kivilcimlar.Add(k);
        }
    }

    void Update()
    {
        if (O == null) return;
        // While recording at a fixed capture rate, steps are exact. Otherwise the real delta is
        // capped at .05 s, so a stall doesn't jump animations.
        float dt = Time.captureFramerate > 0 ? 1f / Time.captureFramerate : Mathf.Min(Time.unscaledDeltaTime, .05f);
        float t = Time.unscaledTime;
        // satıra yerleşmemiş eski girişleri temizle
        for (int i = girisler.Count - 1; i >= 0; i--)
            if (t - girisler[i].son > 5f && girisler[i].yuva < 0) girisler.RemoveAt(i);
        bool gizle = (O.menu != null && O.menu.Acik) || ui.HudGizli || ui.BuyukIsimAcik || ui.SayimAcik;
        // Hides at 8 per second and reappears at 3 per second.
        saklama = Mathf.MoveTowards(saklama, gizle ? 0 : 1, dt * (gizle ? 8f : 3f));

        foreach (Yuva y in yuvalar)
        {
            Giris g = y.g;
            if (g != null)
            {
                Guncelle(y);
                bool aktif = t - g.son < SONME;
                // Fades in at 7 per second and out at 2.5 per second. A new gift during the
                // fade-out updates son and brings the row back.
                y.gorun = Mathf.MoveTowards(y.gorun, aktif ? 1 : 0, dt * (aktif ? 7f : 2.5f));
                // The row is released only when it is both idle past SONME and fully faded out.
                if (t - g.son >= SONME && y.gorun <= 0f) { g.yuva = -1; y.g = null; }
            }
            else y.gorun = Mathf.MoveTowards(y.gorun, 0, dt * 2.5f);
            y.grup.alpha = y.gorun * saklama;
            y.nabiz = Mathf.Max(0, y.nabiz - dt);
            y.olcek = Mathf.MoveTowards(y.olcek, y.hedefOlcek, dt * 3f);   // canlanma boyunca yumuşak büyüme
            // Example: olcek 1, nabiz .4 (just after a burst) and gorun 1 give 1.36 before the cap
            // below.
            float sc = y.olcek * (1f + y.nabiz * .9f) * Mathf.Lerp(.85f, 1f, y.gorun);
            sc = Mathf.Min(sc, 665.6f / Mathf.Max(1f, y.gen));             // ölçek ne olursa olsun satır ekrana sığar
            y.kok.localScale = new Vector3(sc, sc, 1);
            y.kombo.rectTransform.localRotation = Quaternion.Euler(0, 0, Mathf.Sin(t * 7.5f) * 5f);
            float sp = 1f + y.nabiz * .6f;
            y.sayi.rectTransform.localScale = new Vector3(sp, sp, 1);
            if (y.isinT >= 0f)
            {
                y.isinT += dt; float u = Mathf.Clamp01(y.isinT / .6f);
                // Quadratic ease-out from .35 to 1.7 over .6 seconds, while the burst rotates 70
                // degrees per second.
                y.isin.rectTransform.localScale = Vector3.one * Mathf.Lerp(.35f, 1.7f, 1f - (1f - u) * (1f - u));
                y.isin.rectTransform.localRotation = Quaternion.Euler(0, 0, y.isinT * 70f);
                // Alpha falls from .85 to 0 along (1-u)^1.5.
                Color ic = y.g != null ? Renk(y.g.sayi) : Color.white; ic.a = Mathf.Pow(1f - u, 1.5f) * .85f;
                y.isin.color = ic;
                if (u >= 1f) { y.isinT = -1f; y.isin.color = new Color(1, 1, 1, 0); }
            }
        }

        for (int i = kivilcimlar.Count - 1; i >= 0; i--)
        {
            Kivilcim k = kivilcimlar[i];
            // Velocity decays exponentially at 3.2 per second, and gravity pulls down at 260 units
            // per second squared.
            k.t += dt; k.v *= Mathf.Exp(-dt * 3.2f); k.v.y -= 260f * dt;
            k.r.anchoredPosition += k.v * dt;
            Color c = k.im.color; c.a = Mathf.Clamp01(1f - k.t / .7f) * saklama; k.im.color = c;
            // After .7 s the spark is hidden and returned to the pool. Iterating backward keeps
            // RemoveAt from skipping elements.
            if (k.t >= .7f) { k.im.enabled = false; kivilcimlar.RemoveAt(i); bosKivilcim.Push(k); }
            else kivilcimlar[i] = k;
        }
    }

    /// <summary>Oyun sonu / yeniden başlatma: girişleri ve ekranda kalan satırları sil.</summary>
    public void Temizle()
    {
        girisler.Clear();
        // Rows are hidden at once by zeroing alpha rather than fading out.
        foreach (Yuva y in yuvalar) { y.g = null; y.gorun = 0; y.grup.alpha = 0; }
    }
}
