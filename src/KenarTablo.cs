/*
 * Builds two Unity UI widgets for the HUD. The first is a side table with gifts in a hindrance
 * column on the left and a help column on the right. The second is a rolling-digit counter with
 * dot-grouped cells, snow caps and a sweeping shine. KenarTablo.Kur creates every column, item,
 * icon and label once and stores the items in ogeler. After that, Vurgula and KisaGoster only set
 * timers, and Kare, called each frame, turns those timers into table alpha and per-item pulse
 * scale and glow. KilometreSayaci.Kur must run before Goster, which re-lays out cells through Diz
 * only when the digit count changes and refreshes gradients only when colour or shine state
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Kenar hediye tablosu: köstek ve yardım sütunları; gelen hediyede ilgili öğe vurgulanır.</summary>
public class KenarTablo
{
    const float W = 1080f, H = 1920f;
    /// <summary>
    /// IKON and OGE are the icon size and row height of a normal item, KUCUK is the row height of
    /// the small bottom items, and GEN is the column width.
    /// </summary>
    const float IKON = 108f, OGE = 172f, KUCUK = 76f, GEN = 176f;
    /// <summary>
    /// Glow sprite shared by every item of every table; OgeKur creates it once on first use.
    /// </summary>
    static Sprite leke;
    RectTransform sol, sag;
    CanvasGroup grup;
    class Oge
    {
        public Hediye h;
        public RectTransform r;
        public RawImage ikon;
        public Image parilti;
        public Text ust, alt;
        /// <summary>
        /// Seconds left in the highlight pulse: Vurgula sets it to 0.7, Kare counts it down to
        /// zero.
        /// </summary>
        public float vurgu;
    }
    /// <summary>
    /// Filled by OgeKur in build order; Vurgula and Kare walk it to find and animate items.
    /// </summary>
    readonly List<Oge> ogeler = new List<Oge>();
    /// <summary>
    /// sonVurgu is the unscaled time of the last highlight or show request, which Kare uses to dim
    /// an idle table; kisaT is the remaining time of the short-show mode.
    /// </summary>
    float sonVurgu, kisaT;

    static string Kisa(long kg)
    {
        // Thousands are truncated by integer division, so 1500 gives "1K" and 999999 gives "999K".
        if (kg < 1000000) return kg < 1000 ? kg.ToString() : (kg / 1000) + "K";
        // Millions keep one optional decimal with the Turkish comma, so 1500000 gives "1,5M" and
        // 2000000 gives "2M".
        return (kg / 1000000f).ToString("0.#", CultureInfo.GetCultureInfo("tr-TR")) + "M";
    }

    public void Kur(RectTransform kok, Font yazi, Font rakam, float ust, float alt)
    {
        var vv = Ayarlar.V;
        var k = new GameObject("KenarTablo").AddComponent<RectTransform>();
        k.SetParent(kok, false);
        k.anchorMin = Vector2.zero; k.anchorMax = Vector2.one;
        k.offsetMin = k.offsetMax = Vector2.zero;
        // Fixes the table's draw order among the root's children; this index needs at least four
        // siblings already under kok.
        k.SetSiblingIndex(4);
        grup = k.gameObject.AddComponent<CanvasGroup>();
        // The table is display only, so it never catches pointer input meant for the game.
        grup.blocksRaycasts = false; grup.interactable = false;

        sol = Sutun(k, "Kostek", true);
        sag = Sutun(k, "Yardim", false);
        var tKostek = new Color(1f, 0.58f, 0.32f);
        var tYardim = new Color(0.50f, 1f, 0.84f);
        // Each tuple pairs a hindrance gift with the help gift on the same row: gift, big label,
        // small label for each side.
        var satirlar = new[]
        {
            (Hediye.KarYagdir, "+" + Kisa(vv.karYagdirKg), "KAR", Hediye.Tuz, "−" + Kisa(vv.tuzKg), "KAR"),
            (Hediye.KarFirtinasi, "+" + Kisa(vv.karFirtinasiKg), "KAR", Hediye.SicakRuzgar, "−" + Kisa(vv.sicakRuzgarKg), "KAR"),
            (Hediye.Cig, "+" + Kisa(vv.cigKg), "KAR", Hediye.HavaiFisek, "−" + Kisa(vv.havaiFisekKg), "KAR"),
            (Hediye.Boz, "−1", "ALET", Hediye.Yukselt, "+1", "ALET"),
            (Hediye.Yavaslat, "x0,5", "HIZ", Hediye.HizX2, "x2", "HIZ"),
        };
        float y = 0;
        Baslik(sol, yazi, "KÖSTEK", tKostek, true);
        Baslik(sag, yazi, "YARDIM", tYardim, false);
        y = 0;
        foreach (var s in satirlar)
        {
            var kt = HediyeTablo.TikTokAdi(s.Item1) != null;
            var yt = HediyeTablo.TikTokAdi(s.Item4) != null;
            // A row takes vertical space only if at least one of its gifts has a TikTok name; if
            // only one side has a name, the other column leaves that slot empty.
            if (!kt && !yt) continue;
            if (kt) OgeKur(sol, yazi, rakam, s.Item1, s.Item2, s.Item3, tKostek, y, true, false);
            if (yt) OgeKur(sag, yazi, rakam, s.Item4, s.Item5, s.Item6, tYardim, y, false, false);
            y += OGE;
        }
        // Both small items share the final row at the same y, one per column.
        if (HediyeTablo.TikTokAdi(Hediye.Kartopu) != null)
            OgeKur(sol, yazi, rakam, Hediye.Kartopu, "KARTOPU", null, Color.white, y, true, true);
        if (HediyeTablo.TikTokAdi(Hediye.IsiklarSondu) != null)
            OgeKur(sag, yazi, rakam, Hediye.IsiklarSondu, "IŞIKLAR", "SÖNER", Color.white, y, false, true);
        // The bottom row's height is added even when neither small item is shown.
        y += KUCUK;
        // HUD'a sığdır: küçülmeye izin var — hediyeler ASLA birbirine girmemeli.
        float sc = Mathf.Min(1f, (alt - ust) / y);
        foreach (var r in new[] { sol, sag })
        {
            r.localScale = new Vector3(sc, sc, 1f);
            // Columns are pinned to the top corners, 6 px inward, and start ust pixels below the
            // top; their top pivot keeps scaling anchored there.
            r.anchoredPosition = new Vector2(r == sol ? 6f : -6f, -ust);
            r.sizeDelta = new Vector2(GEN, y);
        }
        // Starting the idle timer now keeps the table at full alpha for its first 10 seconds.
        sonVurgu = Time.unscaledTime;
        // Tablo harfleri ve rakamlar önceden dokuya istenir.
        foreach (int b in new[] { 22, 24, 30, 52 })
        { yazi.RequestCharactersInTexture("KÖSTEYARDIMLKPUŞNx0,5+−1", b, Arayuz.Stil); rakam.RequestCharactersInTexture("0123456789+−KM.,x", b, FontStyle.Normal); }
    }

    static RectTransform Sutun(RectTransform p, string ad, bool solMu)
    {
        var r = new GameObject(ad).AddComponent<RectTransform>();
        r.SetParent(p, false);
        // Anchor and pivot both sit on the top-left or top-right corner, so a column grows inward
        // and down from that corner.
        r.anchorMax = r.anchorMin = new Vector2(solMu ? 0 : 1, 1);
        r.pivot = new Vector2(solMu ? 0 : 1, 1);
        return r;
    }

    static Text Yazi(RectTransform p, Font f, string m, int boy, float y, Color alt, float cizgi)
    {
        var t = new GameObject("Yazi").AddComponent<Text>();
        t.transform.SetParent(p, false);
        t.font = f; t.fontSize = boy;
        // The number font always uses Normal style; every other font takes the shared UI style.
        t.fontStyle = f == Arayuz.RakamYaziTipi() ? FontStyle.Normal : Arayuz.Stil;
        t.text = m; t.raycastTarget = false;
        t.alignment = TextAnchor.MiddleCenter;
        t.horizontalOverflow = HorizontalWrapMode.Overflow;
        t.verticalOverflow = VerticalWrapMode.Overflow;
        var r = t.rectTransform;
        r.anchorMax = r.anchorMin = new Vector2(0.5f, 1);
        r.pivot = new Vector2(0.5f, 0.5f);
        // y is measured downward from the parent's top edge, and the text's centre sits there.
        r.anchoredPosition = new Vector2(0, -y);
        r.sizeDelta = new Vector2(GEN, boy * 1.2f);
        Gorunum.Suslu(t, Color.white, alt, new Color(0.02f, 0.04f, 0.12f, 1f), cizgi, boy / 9f, 0.6f);
        return t;
    }

    void Baslik(RectTransform s, Font f, string m, Color renk, bool solMu)
    {
        // Titles are size 30 with a 4 px outline, passed y = -18, which puts their centre 18 px
        // above the column's top edge.
        Yazi(s, f, m, 30, -18f, renk, 4f);
    }

    void OgeKur(RectTransform s, Font yazi, Font rakam, Hediye h, string ust, string alt, Color vurgu, float y, bool solMu, bool kucuk)
    {
        var c = new GameObject("Oge_" + h).AddComponent<RectTransform>();
        c.SetParent(s, false);
        c.anchorMax = c.anchorMin = new Vector2(0.5f, 1);
        c.pivot = new Vector2(0.5f, 0.5f);
        float ik = kucuk ? 54f : IKON, boy = kucuk ? KUCUK : OGE;
        // The item is centred on y + boy/2, so its top edge lands exactly at y and rows stack
        // without overlap.
        c.anchoredPosition = new Vector2(0, -(y + boy / 2f));
        c.sizeDelta = new Vector2(GEN, boy);
        var o = new Oge { h = h, r = c };
        if (leke == null) leke = Sprite.Create(Dokular.Leke(64, 0.2f, "KenarParlama"), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
        // The glow starts fully transparent in the column's accent colour; only Kare raises its
        // alpha.
        o.parilti = Gorunum.Resim(c, "Parilti", leke, new Color(vurgu.r, vurgu.g, vurgu.b, 0f), false);
        var pr = o.parilti.rectTransform;
        pr.anchorMax = pr.anchorMin = new Vector2(0.5f, 1);
        pr.pivot = new Vector2(0.5f, 0.5f);
        // The glow is 1.9 times the icon size and centred on the icon, whose top is 2 px below the
        // item's top.
        pr.sizeDelta = new Vector2(ik * 1.9f, ik * 1.9f);
        pr.anchoredPosition = new Vector2(0, -2f - ik / 2f);
        var ikon = new GameObject("Ikon").AddComponent<RawImage>();
        ikon.transform.SetParent(c, false);
        ikon.raycastTarget = false;
        ikon.texture = HediyeTablo.Resim(h);
        var ir = ikon.rectTransform;
        ir.anchorMax = ir.anchorMin = new Vector2(0.5f, 1);
        ir.pivot = new Vector2(0.5f, 1);
        ir.sizeDelta = new Vector2(ik, ik);
        ir.anchoredPosition = new Vector2(0, -2f);
        o.ikon = ikon;
        // Small items have a 54 px icon and one or two 22 px lines; a second line pushes the first
        // up to ik+6 and goes at ik+28.
        if (kucuk)
        {
            o.ust = Yazi(c, yazi, ust, 22, ik + 12, Color.white, 3f);
            if (alt != null)
            {
                o.ust.rectTransform.anchoredPosition = new Vector2(0, -(ik + 6));
                o.alt = Yazi(c, yazi, alt, 22, ik + 28, Color.white, 3f);
            }
        }
        else
        {
            // Labels ending in a digit, K or M ("+5K", "−1", "x0,5", "x2") use the number font;
            // the test needs a non-empty string.
            bool say = ust.Length > 0 && (char.IsDigit(ust[ust.Length - 1]) || ust.EndsWith("K") || ust.EndsWith("M"));
            // The big label is drawn in the column's accent colour, and the small label under it
            // is pale blue.
            o.ust = Yazi(c, say ? rakam : yazi, ust, 52, ik + 20, vurgu, 6.5f);
            o.alt = Yazi(c, yazi, alt, 24, ik + 52, new Color(0.88f, 0.94f, 1f), 3.5f);
        }
        ogeler.Add(o);
    }

    /// <summary>Hediye geldi: yalnız ilgili nesne parıldar/şişer.</summary>
    public void Vurgula(Hediye h)
    {
        // Resetting the idle timer brings a dimmed table back to full alpha.
        sonVurgu = Time.unscaledTime;
        foreach (var o in ogeler)
            if (o.h == h) o.vurgu = 0.7f;
    }

    /// <summary>Kısa gösterim modu: tabloyu verilen süre boyunca göster.</summary>
    public void KisaGoster(float sure)
    {
        // kisaT is only read in "Kisa" mode, where the table stays visible until Kare counts it
        // down to zero.
        kisaT = sure;
        sonVurgu = Time.unscaledTime;
    }

    public void Kare(float dt, bool hudGizli)
    {
        // A null setting is treated as "Kenar", the always-visible mode.
        string mod = Ayarlar.V.hediyeTablosu ?? "Kenar";
        kisaT = Mathf.Max(0f, kisaT - dt);
        // "Kapali" or a hidden HUD gives 0, "Kisa" gives 1 only while kisaT remains, and any other
        // mode gives 1.
        float hedef = mod == "Kapali" || hudGizli ? 0f : mod == "Kisa" ? (kisaT > 0f ? 1f : 0f) : 1f;
        // After 10 unscaled seconds with no highlight or show request, a visible table drops to
        // 55% alpha.
        if (hedef > 0f && Time.unscaledTime - sonVurgu > 10f) hedef = 0.55f;
        // Fading in runs at 4 per second and fading out at 1.2 per second, so a full fade-out
        // takes about 0.83 s.
        grup.alpha = Mathf.MoveTowards(grup.alpha, hedef, dt * (hedef > grup.alpha ? 4f : 1.2f));
        foreach (var o in ogeler)
        {
            if (o.vurgu <= 0f)
            {
                // Resets an idle item's scale once and skips the remaining pulse work.
                if (o.r.localScale.x != 1f) o.r.localScale = Vector3.one;
                continue;
            }
            o.vurgu = Mathf.Max(0f, o.vurgu - dt);
            // t runs from 0 to 1 over the 0.7 s highlight.
            float t = 1f - o.vurgu / 0.7f;
            // The scale bump spans only t < 0.4545: with 2.2t = 0.5 at t ≈ 0.227, it peaks near 1
            // + 0.28·0.93 ≈ 1.26, then stays at 1.
            float s = 1f + 0.28f * Mathf.Sin(Mathf.Min(1f, t * 2.2f) * Mathf.PI) * (1f - t * 0.3f);
            o.r.localScale = new Vector3(s, s, 1f);
            var c = o.parilti.color;
            // Glow alpha follows a half sine over the whole highlight and reaches 0.9 at 0.35 s.
            c.a = Mathf.Sin(t * Mathf.PI) * 0.9f;
            o.parilti.color = c;
            // sin(π) in floats is not exactly zero, so the last frame forces alpha to 0.
            if (o.vurgu <= 0f) { c.a = 0f; o.parilti.color = c; }
        }
    }
}

/// <summary>Kayan basamaklı sayaç: noktalı gruplar, kar şapkaları ve
/// süpüren parlama.</summary>
public class KilometreSayaci
{
    /// <summary>
    /// Up to 12 digit cells; (12 − 1)/3 = 3 is why there are exactly three dot objects.
    /// </summary>
    const int EN_COK = 12;
    RectTransform[] hucre = new RectTransform[EN_COK];
    RectTransform[] sapka = new RectTransform[EN_COK];
    Text[] ust = new Text[EN_COK], alt = new Text[EN_COK];
    DikeyGradyan[] gUst = new DikeyGradyan[EN_COK], gAlt = new DikeyGradyan[EN_COK];
    DikeyGradyan[] gNokta = new DikeyGradyan[3];
    /// <summary>
    /// The digit each cell's ust text shows now; -1 forces the texts to be set on the next Goster.
    /// </summary>
    int[] gosterilen = new int[EN_COK];
    /// <summary>
    /// Seconds left in each cell's 0.2 s bounce.
    /// </summary>
    float[] zipla = new float[EN_COK];
    float[] hucreX = new float[EN_COK], noktaX = new float[3];
    RectTransform kok, parlama;
    Image parlamaIm;
    float hucreG, noktaG, satirY, olcek = 1f;
    public RectTransform Kok { get { return kok; } }

    public void Kur(RectTransform ebeveyn, Font font, FontStyle stil, int boy, float y, float enGenis)
    {
        genislik = enGenis; boyu = boy;
        kok = new GameObject("KilometreSayaci").AddComponent<RectTransform>();
        kok.SetParent(ebeveyn, false);
        kok.anchorMax = kok.anchorMin = new Vector2(0.5f, 1);
        kok.pivot = new Vector2(0.5f, 0.5f);
        // Satır yüksekliği tam sayıya yuvarlanır.
        satirY = Mathf.Round(boy * 1.2f);
        kok.anchoredPosition = new Vector2(0, y);
        kok.sizeDelta = new Vector2(enGenis, satirY);
        parlamaIm = new GameObject("Parlama").AddComponent<Image>();
        parlamaIm.transform.SetParent(kok, false);
        parlamaIm.raycastTarget = false;
        parlamaIm.sprite = Sprite.Create(Dokular.Leke(64, 0.15f, "SayacParlama"), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
        parlamaIm.color = new Color(1f, 1f, 1f, 0f);
        parlama = parlamaIm.rectTransform;
        parlama.sizeDelta = new Vector2(enGenis * 0.9f, satirY * 1.6f);
        font.RequestCharactersInTexture("0123456789.", boy, stil);
        // The cell width comes from the widest digit advance at this size, so every digit fits the
        // same fixed-width cell.
        hucreG = 0; float rb = 0;
        for (char c = '0'; c <= '9'; c++)
        {
            CharacterInfo ci;
            if (font.GetCharacterInfo(c, out ci, boy, stil))
            { hucreG = Mathf.Max(hucreG, ci.advance); rb = Mathf.Max(rb, ci.maxY); }
        }
        // If the font gives no digit info, 0.62 of the font size is used instead.
        if (hucreG <= 0) hucreG = boy * 0.62f;
        hucreG += boy * 0.04f;
        CharacterInfo nkci;
        noktaG = (font.GetCharacterInfo('.', out nkci, boy, stil) ? nkci.advance : boy * 0.3f) + boy * 0.02f;
        sapkaY = boy * 0.34f;
        float payBase = boy * 0.14f;
        // Each cell masks its two stacked digit texts, so the rolling digit is clipped to one row;
        // payBase leaves 0.14 of the font size free on each side inside the mask.
        for (int i = 0; i < EN_COK; i++)
        {
            var h = new GameObject("Basamak" + i).AddComponent<RectTransform>();
            h.SetParent(kok, false);
            h.anchorMax = h.anchorMin = new Vector2(0.5f, 0.5f);
            h.pivot = new Vector2(0.5f, 0.5f);
            h.sizeDelta = new Vector2(hucreG + payBase * 2f, satirY);
            h.gameObject.AddComponent<RectMask2D>();
            // hucreG and satirY must already be set here, because Rakam sizes the text from them.
            ust[i] = Rakam(h, font, stil, boy, payBase, out gUst[i]);
            alt[i] = Rakam(h, font, stil, boy, payBase, out gAlt[i]);
            hucre[i] = h;
            gosterilen[i] = -1;
        }
        for (int i = 0; i < nokta.Length; i++)
        {
            nokta[i] = Rakam(kok, font, stil, boy, 0f, out gNokta[i]);
            nokta[i].text = ".";
            nokta[i].rectTransform.sizeDelta = new Vector2(noktaG + 20f, satirY);
        }
        for (int i = 0; i < EN_COK; i++)
        {
            var s = Gorunum.Resim(kok, "KarSapka" + i, Gorunum.KarSapka(), Color.white, false).rectTransform;
            s.anchorMax = s.anchorMin = new Vector2(0.5f, 0.5f);
            s.pivot = new Vector2(0.5f, 0.5f);
            s.sizeDelta = new Vector2(hucreG * 0.98f, boy * 0.3f);
            sapka[i] = s;
        }
    }

    float genislik, boyu, sapkaY;
    float toplamG;

    Color sonUst = new Color(0f, 0f, 0f, 0f);
    Color sonAlt;
    float parlakT = -3f;
    UnityEngine.UI.Text[] nokta = new UnityEngine.UI.Text[3];

    Text Rakam(RectTransform p, Font font, FontStyle stil, int boy, float pay, out DikeyGradyan g)
    {
        var t = new GameObject("Rakam").AddComponent<Text>();
        t.transform.SetParent(p, false);
        t.font = font; t.fontSize = boy;
        t.fontStyle = stil;
        t.alignment = TextAnchor.MiddleCenter;
        t.raycastTarget = false;
        t.horizontalOverflow = HorizontalWrapMode.Overflow;
        t.verticalOverflow = VerticalWrapMode.Overflow;
        t.color = Color.white;
        var r = t.rectTransform;
        r.anchorMax = r.anchorMin = new Vector2(0.5f, 0.5f);
        r.pivot = new Vector2(0.5f, 0.5f);
        r.sizeDelta = new Vector2(hucreG + pay * 2f, satirY);
        g = Gorunum.Suslu(t, Gorunum.BuzUst, Gorunum.BuzAlt, Gorunum.Lacivert, boy / 19f, boy / 11f, 0.55f);
        g.parlakGen = boy * 0.45f;
        return t;
    }

    /// <summary>
    /// Smoothstep: clamps x to 0–1 and eases it, e.g. 0.25 gives 0.156 and 0.5 gives 0.5.
    /// </summary>
    static float Yumusak(float x)
    {
        x = Mathf.Clamp01(x);
        return x * x * (3f - 2f * x);
    }

    public void Goster(double v, double hiz, float tint, Color tintRenk)
    {
        float dt = Time.deltaTime;
        // Negative values show as 0; n counts the digits of the integer part, e.g. 12345 gives 5,
        // and above 12 digits only the lowest 12 are shown.
        if (v < 0) v = 0;
        long sayi = (long)Math.Floor(v);
        int n = 1;
        for (long t = sayi; t >= 10; t /= 10) n++;
        n = Mathf.Min(n, EN_COK);
        if (n != sonBasamak) Diz(n);
        double mutlak = Math.Abs(hiz);
        double birim = 1d;
        for (int oi = 0; oi < n; oi++)
        {
            // oi walks the places from the ones digit upward, while birim holds the place value.
            double ham = v / birim;
            float d = (int)(Math.Floor(ham) % 10d);
            double cH = mutlak / birim;
            // A place rolls smoothly only while the speed, divided by its place value, is under
            // 14; faster places jump between whole digits.
            bool yavas = cH < 14d;
            if (yavas)
            {
                // For the ones place t is the fraction of v; for higher places it is how far the
                // lower places are toward a carry.
                double t = oi == 0 ? ham - Math.Floor(ham) : v % birim / birim;
                double tS = Math.Min(0.1, Math.Max(1e-7, mutlak * 0.3 / birim));
                // The roll happens only in the last tS of the cycle. Example: v = 1234.95, hiz =
                // 0.2, ones place: tS = 0.06, (0.95 − 0.94)/0.06 ≈ 0.167, smoothstep ≈ 0.074, so d
                // ≈ 4.074.
                d += Yumusak((float)((t - (1d - tS)) / tS));
            }
            // rakam is the digit shown in ust; it then becomes the following digit (9 wraps to 0),
            // which waits one row below in alt.
            int rakam = Mathf.FloorToInt(d) % 10;
            float f = d - Mathf.Floor(d);
            // Cell 0 is the leftmost, most significant digit.
            int i = n - 1 - oi;
            if (gosterilen[i] != rakam)
            {
                // A cell bounces when a moving, slowly rolling digit changes, but not on the first
                // fill after a layout.
                if (gosterilen[i] >= 0 && yavas && cH > 0d) zipla[i] = 0.2f;
                gosterilen[i] = rakam;
                ust[i].text = ((char)('0' + rakam)).ToString();
                rakam = (rakam + 1) % 10;
                alt[i].text = ((char)('0' + rakam)).ToString();
            }
            // ust moves up by the roll fraction while alt rises from one row below into view.
            ust[i].rectTransform.anchoredPosition = new Vector2(0f, f * satirY);
            alt[i].rectTransform.anchoredPosition = new Vector2(0f, f * satirY - satirY);
            birim *= 10d;
        }
        for (int i = 0; i < n; i++)
        {
            float sk = 0f;
            if (zipla[i] > 0f)
            {
                zipla[i] = Mathf.Max(0f, zipla[i] - dt);
                // The bounce is a half-sine hop of 5.5% of the font size over 0.2 s.
                sk = Mathf.Sin((1f - zipla[i] / 0.2f) * Mathf.PI) * boyu * 0.055f;
            }
            hucre[i].anchoredPosition = new Vector2(hucreX[i], sk);
            sapka[i].anchoredPosition = new Vector2(hucreX[i], sapkaY + sk);
        }
        // Renkler vurgu rengine doğru karışır.
        Color u = Color.Lerp(Gorunum.BuzUst, Color.Lerp(Color.white, tintRenk, 0.45f), tint);
        Color a = Color.Lerp(Gorunum.BuzAlt, tintRenk, tint);
        bool renkDegisti = Mathf.Abs(u.r - sonUst.r) + Mathf.Abs(u.g - sonUst.g) + Mathf.Abs(u.b - sonUst.b) +
                           Mathf.Abs(a.r - sonAlt.r) + Mathf.Abs(a.g - sonAlt.g) + Mathf.Abs(a.b - sonAlt.b) > 0.012f;
        if (renkDegisti) { sonUst = u; sonAlt = a; }
        parlakT += dt;
        // parlakT starts at -3, so the first shine comes after 3 s; after that it repeats every
        // 6.8 s and each sweep takes 0.8 s.
        if (parlakT > 6.8f) parlakT = 0f;
        bool parlakAcik = parlakT >= 0f && parlakT <= 0.8f;
        // True on just the one frame that crosses 0.8 s, so gradients get one refresh with the
        // shine turned off.
        bool parlakKapat = parlakT > 0.8f && parlakT - dt <= 0.8f;
        // The sweep runs from one font size (boyu) beyond the left edge to one beyond the right edge,
        // so it enters and leaves fully off the digits.
        float parlakX = -toplamG / 2f - boyu + (toplamG + boyu * 2f) * Mathf.Clamp01(parlakT / 0.8f);
        // Sadece değişince — yoksa her karede onlarca katman yeniden üretilir.
        if (renkDegisti || parlakAcik || parlakKapat)
        {
            for (int i = 0; i < n; i++)
                foreach (DikeyGradyan g in new[] { gUst[i], gAlt[i] })
                    Ayarla(g, u, a, parlakX - hucreX[i], parlakAcik);
            for (int i = 0; i < nokta.Length; i++)
                if (nokta[i].gameObject.activeSelf) Ayarla(gNokta[i], u, a, parlakX - noktaX[i], parlakAcik);
        }
        // The glow behind the digits takes the tint colour at up to 42% alpha.
        Color pc = tintRenk; pc.a = tint * 0.42f; parlamaIm.color = pc;
    }

    static void Ayarla(DikeyGradyan g, Color u, Color a, float x, bool parlak)
    {
        g.ust = u; g.alt = a;
        g.parlakX = x;
        g.parlakGuc = parlak ? 0.75f : 0f;
        // Yenile rebuilds the gradient, which is why Goster calls Ayarla only when something
        // changed.
        g.Yenile();
    }

    int sonBasamak = -1;
    void Diz(int n)
    {
        sonBasamak = n;
        // Digit counts 4–6 get one dot, 7–9 two, and 10–12 three, e.g. 7 digits show as 1.234.567.
        int noktaSayisi = (n - 1) / 3;
        float grup = n * hucreG + noktaSayisi * noktaG;
        toplamG = grup;
        // Genişliğe sığmazsa küçült.
        olcek = Mathf.Min(1f, genislik / Mathf.Max(1f, grup));
        kok.localScale = new Vector3(olcek, olcek, 1f);
        float bas = -grup / 2f;
        int ni = 0;
        for (int i = 0; i < EN_COK; i++) { hucre[i].gameObject.SetActive(i < n); sapka[i].gameObject.SetActive(i < n); }
        for (int i = 0; i < nokta.Length; i++) nokta[i].gameObject.SetActive(i < noktaSayisi);
        for (int oi = 0; oi < n; oi++)
        {
            hucreX[oi] = bas + hucreG / 2f;
            hucre[oi].anchoredPosition = new Vector2(hucreX[oi], 0);
            bas += hucreG;
            int basAltta = n - 1 - oi;
            // A dot follows a cell when the number of digits to its right is a positive multiple
            // of 3; for n = 5 that is after cell 1, giving "12.345".
            if (basAltta > 0 && basAltta % 3 == 0)
            {
                noktaX[ni] = bas + noktaG / 2f;
                nokta[ni].rectTransform.anchoredPosition = new Vector2(noktaX[ni], 0);
                bas += noktaG;
                ni++;
            }
            // Forces Goster to rewrite every digit text in the new layout.
            gosterilen[oi] = -1;
        }
        // Renkler bir sonraki karede yeniden uygulanır.
        sonUst = new Color(0f, 0f, 0f, 0f);
    }

    public void Gorunur(bool g)
    {
        kok.gameObject.SetActive(g);
    }
}
