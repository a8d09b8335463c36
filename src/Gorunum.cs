/*
 * Draws decorated UI text and builds the game's UI sprites in code. Suslu attaches two mesh
 * effects to a Text. KalinCizgi rewrites the glyph vertex stream into shadow copies, then outline
 * copies, then the glyphs themselves. DikeyGradyan recolours each glyph quad from bottom to top.
 * Each sprite getter fills a Color32 array pixel by pixel from a formula, uploads it, and caches
 * the sprite in a static field, so the work happens once per field. Resim and SapkaEkle place
 * those sprites as non-clickable Images.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Kar temalı arayüz görünümü: yazı süsleri (gradyan dolgu + kalın çerçeve)
/// ve kodla üretilen sprite'lar (kar sapkası, kurdele, buz camı, hap, düğme, kar tanesi, ışın, çatlak, halka, taç).</summary>
public static class Gorunum
{
    /// <summary>
    /// Also the default frame colour of KalinCizgi.
    /// </summary>
    public static readonly Color Lacivert = new Color(0.035f, 0.085f, 0.23f);
    public static readonly Color BuzUst = Color.white;
    public static readonly Color BuzAlt = new Color(0.56f, 0.85f, 1f);
    public static readonly Color ArtisUst = new Color(1f, 0.66f, 0.28f);
    public static readonly Color ArtisAlt = new Color(0.93f, 0.18f, 0.16f);
    public static readonly Color AzalisUst = new Color(0.72f, 1f, 0.84f);
    public static readonly Color AzalisAlt = new Color(0.08f, 0.76f, 0.72f);
    public static readonly Color AltinUst = new Color(1f, 0.97f, 0.7f);
    public static readonly Color AltinAlt = new Color(1f, 0.66f, 0.18f);
    public static readonly Color KurdeleNazar = new Color(0.10f, 0.38f, 0.92f);
    public static readonly Color KurdeleArtis = new Color(0.86f, 0.20f, 0.22f);
    public static readonly Color KurdeleAzalis = new Color(0.10f, 0.64f, 0.38f);
    public static readonly Color KurdeleAlet = new Color(0.55f, 0.30f, 0.85f);
    public static readonly Color KurdeleHiz = new Color(0.98f, 0.76f, 0.12f);
    public static readonly Color KurdeleEglence = new Color(0.95f, 0.55f, 0.15f);

    /// <summary>
    /// Caches filled on first use of each getter. Unity's overloaded truth test treats a destroyed
    /// sprite as false, so a destroyed sprite is rebuilt on the next call.
    /// </summary>
    static Sprite sapka, cam, hap, kurdele, dugme, tane, isin, catlak, halka, tac;

    /// <summary>Süslü yazı: eski gölgeleri kaldırır, iki renkli dikey gradyan dolgu
    /// + kalın çerçeve ve gölge ekler.</summary>
    public static DikeyGradyan Suslu(Text t, Color ust, Color alt, Color cizgi, float kalinlik, float golgeY,
        float golgeA = 0.5f)
    {
        // Outline derives from Shadow, so this removes both kinds. Removing them immediately keeps
        // them out of the next mesh rebuild.
        foreach (var eski in t.GetComponents<Shadow>()) Object.DestroyImmediate(eski);
        var dg = t.GetComponent<DikeyGradyan>();
        // Existing effects are reused, so calling Suslu again only updates their fields and never
        // stacks duplicates. When both effects are new, DikeyGradyan is added before KalinCizgi.
        // UGUI runs mesh modifiers in component order, so the gradient colours only the glyph
        // quads before the frame copies them.
        if (!dg) dg = t.gameObject.AddComponent<DikeyGradyan>();
        dg.ust = ust; dg.alt = alt;

        var cz = t.GetComponent<KalinCizgi>();
        if (!cz) cz = t.gameObject.AddComponent<KalinCizgi>();
        cz.renk = cizgi;
        cz.kalinlik = kalinlik;
        // A positive golgeY moves the shadow down; golgeY = 6 gives the offset (0, -6).
        cz.golgeOfset = new Vector2(0, -golgeY);
        // Only the shadow's alpha can be chosen. An alpha of 0 makes KalinCizgi skip the shadow
        // layer entirely.
        cz.golgeRenk = new Color(0.01f, 0.02f, 0.08f, golgeA);

        t.color = Color.white; // dolguyu gradyan boyar
        // An already white text is not dirtied by the colour, so the new fields need a rebuild.
        t.SetVerticesDirty();
        return dg;
    }

    /// <summary>Var olan çerçevenin kalınlığını ve gölge kaymasını değiştirir.</summary>
    public static void Cizgi(Text t, float kalinlik, float golgeY)
    {
        var cz = t.GetComponent<KalinCizgi>();
        // Does nothing on text that Suslu has not decorated; it never creates the component.
        if (!cz) return;
        cz.kalinlik = kalinlik;
        cz.golgeOfset = new Vector2(0, -golgeY);
        t.SetVerticesDirty();
    }

    /// <summary>
    /// Textures have no mipmaps. Clamp mode stops bilinear sampling at an edge from blending in the
    /// opposite edge.
    /// </summary>
    static Texture2D Yeni(int w, int h, string ad)
    {
        var tex = new Texture2D(w, h, TextureFormat.RGBA32, false);
        tex.name = ad;
        tex.filterMode = FilterMode.Bilinear;
        tex.wrapMode = TextureWrapMode.Clamp;
        return tex;
    }

    /// <summary>
    /// Smoothstep: 0 at or below a, 1 at or above b, with an S-curve between. For a = 0, b = 0.12,
    /// x = 0.06: t = 0.5, giving 0.5.
    /// </summary>
    static float Yum(float a, float b, float x)
    {
        float t = Mathf.Clamp01((x - a) / (b - a));
        return t * t * (3f - 2f * t);
    }

    /// <summary>Kar sapkası: dalgalı üst kenar, alt kenarda kar sarkıtları; alttan buz mavisinden üste beyaza geçiş.</summary>
    public static Sprite KarSapka()
    {
        if (sapka) return sapka;
        // Every y coordinate is a fraction of the height, with 0 at the bottom row, because
        // SetPixels32 fills rows from the bottom.
        const int n = 256, h = 96;
        var tex = Yeni(n, h, "KarSapka");
        var pix = new Color32[n * h];
        // Horizontal positions of the icicles hanging from the lower edge.
        float[] sarkit = { 0.13f, 0.31f, 0.47f, 0.66f, 0.84f };
        for (int x = 0; x < n; x++)
        {
            float u = (x + 0.5f) / n;
            // The upper edge rises to about 0.92 in the middle and falls toward the ends. Two
            // small sine ripples make it lumpy.
            float tepe = 0.5f + 0.42f * Mathf.Pow(Mathf.Sin(Mathf.PI * u), 0.45f)
                       + 0.035f * Mathf.Sin(u * 31f) + 0.02f * Mathf.Sin(u * 67f + 1.3f);
            float alt = 0.30f - 0.06f * Mathf.Pow(Mathf.Sin(Mathf.PI * u), 0.3f);
            foreach (var s in sarkit)
                alt -= 0.20f * Mathf.Exp(-Mathf.Pow((u - s) / 0.022f, 2f));
            float tepeAgirlik = Mathf.Pow(Mathf.Sin(Mathf.PI * u), 0.35f);
            // Near the ends the weight shrinks: it is about 0.17 at the first column. This pulls
            // the upper edge down toward alt + 0.02, so the cap tapers to a thin sliver.
            tepe = Mathf.Lerp(alt + 0.02f, tepe, tepeAgirlik);

            for (int y = 0; y < h; y++)
            {
                float v = (y + 0.5f) / h;
                float yumusak = 1.4f / h;
                // Alpha is a band between the two edges, softened over about 1.4 pixels on each
                // side.
                float a = Yum(alt - yumusak, alt + yumusak, v) * (1f - Yum(tepe - yumusak, tepe + yumusak, v));
                // tepe kar kütlesi: alttan (buz mavisi) üste (saf beyaz) yumuşak geçiş
                float d = Mathf.Clamp01((v - alt) / Mathf.Max(0.05f, tepe - alt));
                var renk = Color.Lerp(new Color(0.74f, 0.86f, 1f), Color.white, Mathf.Sqrt(d));
                // alt kenara doğru hafif mavi gölge
                renk = Color.Lerp(renk, new Color(0.62f, 0.78f, 0.98f),
                    (1f - Yum(0f, 0.18f, d)) * 0.35f);
                renk.a = a;
                pix[y * n + x] = renk;
            }
        }
        tex.SetPixels32(pix);
        tex.Apply();
        return sapka = Sprite.Create(tex, new Rect(0, 0, n, h), new Vector2(0.5f, 0.5f));
    }

    /// <summary>Yuvarlak köşeli 9-dilim dikdörtgen (buz camı, hap, düğme).</summary>
    static Sprite Kose(string ad, int n, float r, System.Func<float, float, Color> dolgu,
        float kenarK, Color kenarRenk)
    {
        var tex = Yeni(n, n, ad);
        var pix = new Color32[n * n];
        for (int y = 0; y < n; y++)
        {
            for (int x = 0; x < n; x++)
            {
                // dx and dy measure how far the pixel lies outside the inner square from r to n -
                // r. In straight edge regions one of them is 0, so kose becomes the distance to
                // the nearer edge.
                float dx = Mathf.Max(0, Mathf.Max(r - x - 0.5f, x + 0.5f - (n - r)));
                float dy = Mathf.Max(0, Mathf.Max(r - y - 0.5f, y + 0.5f - (n - r)));
                float kose = r - Mathf.Sqrt(dx * dx + dy * dy);
                // Gives about one pixel of anti-aliasing where kose crosses 0.
                float v = Mathf.Clamp01(kose + 0.5f);
                // Fill callbacks receive u and v in 0..1, with v = 0 at the bottom.
                var renk = dolgu((x + 0.5f) / n, (y + 0.5f) / n);
                if (kenarK > 0)
                    renk = Color.Lerp(renk, kenarRenk, Mathf.Clamp01(kenarK - kose + 0.5f));
                renk.a *= v;
                pix[y * n + x] = renk;
            }
        }
        tex.SetPixels32(pix);
        tex.Apply();
        // Slice borders of r + 2 keep the rounded corners and the rim in the unstretched slices;
        // they stop at half the size, so opposite borders never overlap.
        float u = Mathf.Min(r + 2, n / 2f);
        // A FullRect mesh is required for Image.Type.Sliced to use these borders.
        return Sprite.Create(tex, new Rect(0, 0, n, n), new Vector2(0.5f, 0.5f), 100, 0,
            SpriteMeshType.FullRect, new Vector4(u, u, u, u));
    }

    /// <summary>Buz camı: alttan mavi, üste doğru açık cam, üstte ışık şeridi.</summary>
    public static Sprite BuzluCam() => cam ? cam : (cam = Kose("BuzluCam", 96, 30f,
        (u, v) => Color.Lerp(
            Color.Lerp(new Color(0.42f, 0.62f, 0.88f, 0.5f), new Color(0.78f, 0.9f, 1f, 0.62f), v),
            new Color(1, 1, 1, 0.75f), Yum(0.86f, 0.93f, v) * (1f - Yum(0.93f, 0.97f, v)) * 0.8f),
        3f, new Color(1, 1, 1, 0.9f)));

    /// <summary>Yarı saydam koyu hap zemini.</summary>
    public static Sprite Hap() => hap ? hap : (hap = Kose("Hap", 64, 31f,
        (u, v) => Color.Lerp(new Color(0.01f, 0.03f, 0.09f, 0.62f),
            new Color(0.05f, 0.09f, 0.2f, 0.55f), v),
        2f, new Color(1, 1, 1, 0.18f)));

    /// <summary>9-dilim düğme zemini: gri dikey geçiş, altta koyu şerit, üst yarıda ışık şeridi.</summary>
    public static Sprite Dugme() => dugme ? dugme : (dugme = Kose("Dugme", 96, 34f,
        (u, v) =>
        {
            float gri = Mathf.Lerp(0.72f, 1f, v); // soğuk gölge hissi, alt %12'de koyu şerit
            // The bottom 12% fades toward a darker grey-blue.
            var c = Color.Lerp(new Color(gri, gri, gri, 1f), new Color(0.45f, 0.45f, 0.5f, 1f), 1f - Yum(0f, 0.12f, v));
            // A highlight band spans roughly v = 0.58 to 0.96, at up to 35% white.
            return Color.Lerp(c, Color.white, Yum(0.58f, 0.7f, v) * (1f - Yum(0.88f, 0.96f, v)) * 0.35f);
        }, 3f, new Color(1, 1, 1, 0.85f)));

    /// <summary>Kurdele: uçları ortada 14px içeri çentikli, sol ve sağ 30px sabit 9-dilim;
    /// üstte ışık şeridi, altta koyu kenar.</summary>
    public static Sprite Kurdele()
    {
        if (kurdele) return kurdele;
        const int n = 128, h = 64;
        var tex = Yeni(n, h, "Kurdele");
        var pix = new Color32[n * h];
        for (int y = 0; y < h; y++)
            for (int x = 0; x < n; x++)
            {
                // Here u is the vertical coordinate, not the horizontal one.
                float u = (y + 0.5f) / h; // 0 alt, 1 üst
                // uç çentiği: ortada 14px, üst ve altta sıfır
                float kisilma = 14f * (1f - Mathf.Abs(u - 0.5f) * 2f);
                // Both ends cut inward in a V. On the middle row, columns 0 to 13 are transparent
                // and column 14 is fully opaque.
                float sol = x + 0.5f - kisilma, sag = n - x - 0.5f - kisilma;
                // The top and bottom 4% fade out.
                float v = Mathf.Clamp01(Mathf.Min(sol, sag) + 0.5f)
                          * Yum(0f, 0.04f, u) * (1f - Yum(0.96f, 1f, u));
                // dikey ton: altta koyu, üstte açık
                float ton = Mathf.Lerp(0.68f, 1.0f, u);
                var c = new Color(ton, ton, ton, v);
                c = Color.Lerp(c, Color.white, Yum(0.80f, 0.86f, u) * (1f - Yum(0.86f, 0.92f, u)) * 0.5f);
                // alt kenarda koyu şerit
                c = Color.Lerp(c, new Color(0.30f, 0.30f, 0.35f, v), (1f - Yum(0.04f, 0.10f, u)) * 0.6f);
                pix[y * n + x] = c;
            }
        tex.SetPixels32(pix);
        tex.Apply();
        // The 30-pixel left and right borders contain the 14-pixel notch, so horizontal stretching
        // leaves the notch intact. The zero top and bottom borders mean height changes scale the
        // whole notch.
        return kurdele = Sprite.Create(tex, new Rect(0, 0, n, h), new Vector2(0.5f, 0.5f), 100, 0,
            SpriteMeshType.FullRect, new Vector4(30f, 0f, 30f, 0f));
    }

    /// <summary>6 kollu kar tanesi sembolü. Çizgi segmentlerinin mesafe alanından (SDF) çizilir.</summary>
    public static Sprite KarTanesi()
    {
        if (tane) return tane;
        const int n = 64;
        var tex = Yeni(n, n, "KarTanesi");
        var pix = new Color32[n * n];
        // Capsules: segment start, segment end, half-width. All are in a -1..1 space centred on
        // the sprite.
        var kollar = new List<(Vector2 a, Vector2 b, float r)>();
        for (int i = 0; i < 6; i++)
        {
            float ac = i * Mathf.PI / 3f;
            var ileri = new Vector2(Mathf.Cos(ac), Mathf.Sin(ac));
            // Six main arms at 60-degree steps, 0.9 long.
            kollar.Add((Vector2.zero, ileri * 0.90f, 0.075f));
            foreach (float oran in new[] { 0.45f, 0.68f })
                foreach (float s in new[] { -1f, 1f })
                {
                    float ac2 = ac + s * 0.75f;
                    // Each arm gets four side branches, at 45% and 68% along it, turned ±0.75 rad.
                    // Their lengths are 0.22 and about 0.094, giving 30 capsules in all.
                    kollar.Add((ileri * oran, ileri * oran + new Vector2(Mathf.Cos(ac2), Mathf.Sin(ac2)) * (0.85f - oran) * 0.55f, 0.060f));
                }
        }
        for (int y = 0; y < n; y++)
            for (int x = 0; x < n; x++)
            {
                var p = new Vector2((x + 0.5f) / n * 2 - 1, (y + 0.5f) / n * 2 - 1);
                // Starting value larger than any distance inside the texture.
                float d = 9f;
                foreach (var (a, b, r) in kollar)
                {
                    var ab = b - a;
                    // Projects the pixel onto the segment and clamps to its ends. The distance is
                    // then to the closest point on the segment.
                    float t = Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude);
                    d = Mathf.Min(d, (p - a - ab * t).magnitude - r);
                }
                // One normalized unit spans n/2 pixels, so the edge is anti-aliased over one
                // pixel. Distance 0 gives alpha 0.5.
                float v = Mathf.Clamp01(-d * n / 2f + 0.5f);
                pix[y * n + x] = new Color(1, 1, 1, v);
            }
        tex.SetPixels32(pix);
        tex.Apply();
        return tane = Sprite.Create(tex, new Rect(0, 0, n, n), new Vector2(0.5f, 0.5f));
    }

    /// <summary>Işın patlaması yıldızı: 12 ışın + parlak çekirdek.</summary>
    public static Sprite IsinPatlama()
    {
        if (isin) return isin;
        const int n = 256;
        var tex = Yeni(n, n, "IsinPatlama");
        var pix = new Color32[n * n];
        for (int y = 0; y < n; y++)
            for (int x = 0; x < n; x++)
            {
                float dx = (x + 0.5f) / n * 2 - 1, dy = (y + 0.5f) / n * 2 - 1;
                float r = Mathf.Sqrt(dx * dx + dy * dy);
                float ac = Mathf.Atan2(dy, dx);
                // cos(12θ) makes 12 rays, and cubing it narrows them. The 0.25 floor keeps a faint
                // glow between rays. (1 - r)² fades everything to 0 at r = 1, so the corners are
                // empty.
                float isinv = (Mathf.Pow(0.5f + 0.5f * Mathf.Cos(ac * 12f), 3f) * 0.75f + 0.25f)
                              * Mathf.Clamp01(1f - r) * Mathf.Clamp01(1f - r)
                              + Mathf.Exp(-r * r * 18f) * 0.6f; // parlak çekirdek
                pix[y * n + x] = new Color(1, 1, 1, Mathf.Clamp01(isinv));
            }
        tex.SetPixels32(pix);
        tex.Apply();
        return isin = Sprite.Create(tex, new Rect(0, 0, n, n), new Vector2(0.5f, 0.5f));
    }

    /// <summary>Merkezden dallanarak yayılan çatlak deseni; merkez çevresinde küçük kırıklar.</summary>
    public static Sprite Catlak()
    {
        if (catlak) return catlak;
        const int n = 384;
        // Intensity map. Each pixel keeps the strongest stamp it received rather than a sum.
        var ay = new float[n * n];
        // Fixed seed, so the same crack pattern is produced every time. Any change to the order of
        // random draws changes the whole pattern.
        var rnd = new System.Random(7);
        void Damga(float x, float y, float r, float guc)
        {
            for (int py = Mathf.Max(0, (int)(y - r - 1)); py <= Mathf.Min(n - 1, (int)(y + r + 1)); py++)
            for (int px = Mathf.Max(0, (int)(x - r - 1)); px <= Mathf.Min(n - 1, (int)(x + r + 1)); px++)
            {
                float d = Mathf.Sqrt((px - x) * (px - x) + (py - y) * (py - y));
                // A hard core about 0.6 pixel wide, fading out by about 2.6 pixels, plus a softer
                // halo of strength 0.5 out to radius r.
                float a = Mathf.Clamp01(1.3f - d / 2f) + Mathf.Clamp01(1 - d / r) * 0.5f;
                int i = py * n + px; ay[i] = Mathf.Max(ay[i], a * guc);
            }
        }
        void Kol(float x, float y, float ac, float boy, float guc, int derin)
        {
            float px = x, py = y;
            for (float t = 0; t < boy; t++)
            {
                // Walks one pixel per step. Every 9th step the heading jitters by up to ±0.25 rad.
                if ((int)t % 9 == 0) ac += (float)(rnd.NextDouble() - 0.5) * 0.5f;
                px += Mathf.Cos(ac); py += Mathf.Sin(ac);
                // Strength fades to 55% by the end of the arm.
                Damga(px, py, 6f, guc * (1f - t / boy * 0.45f));
                // About a 1.2% chance per step to fork. A branch runs 45% of the remaining length
                // at 80% strength, turned 0.5 to 1.1 rad. derin limits how deep branches can nest.
                if (derin > 0 && rnd.NextDouble() < 0.012)
                    Kol(px, py, ac + ((rnd.NextDouble() < 0.5) ? -1 : 1) * (0.5f + (float)rnd.NextDouble() * 0.6f),
                        (boy - t) * 0.45f, guc * 0.8f, derin - 1);
            }
        }
        float cx = n / 2f;
        for (int i = 0; i < 9; i++)
            Kol(cx, cx, i / 9f * Mathf.PI * 2 + (float)rnd.NextDouble() * 0.4f, n * (0.3f + 0.16f * (float)rnd.NextDouble()), 1f, 2);
        for (int i = 0; i < 40; i++)
        {
            float ac = (float)rnd.NextDouble() * Mathf.PI * 2, r = 8f + (float)rnd.NextDouble() * 10f;
            // Forty small chips scattered 8 to 18 pixels from the centre.
            Damga(cx + Mathf.Cos(ac) * r, cx + Mathf.Sin(ac) * r, 3f, 0.9f);
        }
        var tex = Yeni(n, n, "Catlak");
        var pix = new Color32[n * n];
        for (int i = 0; i < pix.Length; i++) pix[i] = new Color(1, 1, 1, Mathf.Clamp01(ay[i]));
        tex.SetPixels32(pix);
        tex.Apply();
        return catlak = Sprite.Create(tex, new Rect(0, 0, n, n), new Vector2(0.5f, 0.5f));
    }

    /// <summary>Parlak halka: iç ve dış kenarda parlama, açıya göre titreşen ton.</summary>
    public static Sprite Halka()
    {
        if (halka) return halka;
        const int n = 256;
        var tex = Yeni(n, n, "Halka");
        var pix = new Color32[n * n];
        const float mR = 0.74f, xR = 0.96f;
        for (int y = 0; y < n; y++)
            for (int x = 0; x < n; x++)
            {
                float dx = (x + 0.5f) / n * 2 - 1, dy = (y + 0.5f) / n * 2 - 1;
                float r = Mathf.Sqrt(dx * dx + dy * dy);
                // One pixel in normalized units, used as the edge softness.
                float k = 2f / n;
                float a = Yum(mR - k, mR + k, r) * (1f - Yum(xR - k, xR + k, r));
                // Position across the ring width: 0 at the inner radius, 1 at the outer.
                float o = Mathf.InverseLerp(mR, xR, r);
                // Gaussian glows near the inner edge (0.06) and the outer edge (0.93).
                float kenarParlak = Mathf.Max(Mathf.Exp(-Mathf.Pow((o - 0.06f) / 0.07f, 2f)),
                                              Mathf.Exp(-Mathf.Pow((o - 0.93f) / 0.07f, 2f)));
                float ac = Mathf.Atan2(dy, dx);
                // Angular and radial ripples vary the grey by about ±0.2 before the clamp.
                float titre = Mathf.Clamp01(0.80f + 0.12f * Mathf.Sin(ac * 23f + r * 40f)
                                                  + 0.08f * Mathf.Sin(ac * 61f) + kenarParlak * 0.4f);
                pix[y * n + x] = new Color(titre, titre, titre, a);
            }
        tex.SetPixels32(pix);
        tex.Apply();
        return halka = Sprite.Create(tex, new Rect(0, 0, n, n), new Vector2(0.5f, 0.5f));
    }

    /// <summary>Altın taç (96x96): uçlu gövde, uçlarda üç inci, altta koyu şerit.</summary>
    public static Sprite Tac()
    {
        if (tac) return tac;
        const int n = 96;
        var tex = Yeni(n, n, "Tac");
        var pix = new Color32[n * n];
        for (int y = 0; y < n; y++)
            for (int x = 0; x < n; x++)
            {
                float u = (x + 0.5f) / n, v = (y + 0.5f) / n;
                float k = 1.2f / n;
                // taç gövdesi: üst kenarı uçlu altın şerit
                float tH = 0.62f + 0.24f * Mathf.Abs(Mathf.Sin((u - 0.1f) / 0.8f * Mathf.PI * 2f));
                float govde = Yum(0.1f - k, 0.1f + k, u) * (1f - Yum(0.9f - k, 0.9f + k, u))
                              * Yum(0.18f - k, 0.18f + k, v) * (1f - Yum(tH - k, tH + k, v));
                float inci = 0f;
                foreach (float ix in new[] { 0.1f, 0.5f, 0.9f })
                {
                    // Pearls of radius 0.06 are centred at height 0.88 over the same three u
                    // values as the dips.
                    float d = Mathf.Sqrt((u - ix) * (u - ix) + (v - 0.88f) * (v - 0.88f));
                    inci = Mathf.Max(inci, 1f - Yum(0.06f - k, 0.06f + k, d));
                }
                float a = Mathf.Max(govde, inci);
                // alt kısımda koyu turuncu şerit
                float ribon = Yum(0.18f, 0.20f, v) * (1f - Yum(0.30f, 0.32f, v));
                var renk = Color.Lerp(new Color(1f, 0.72f, 0.18f), new Color(1f, 0.93f, 0.55f), v);
                renk = Color.Lerp(renk, new Color(0.85f, 0.45f, 0.10f), ribon * 0.6f);
                renk.a = a;
                pix[y * n + x] = renk;
            }
        tex.SetPixels32(pix);
        tex.Apply();
        return tac = Sprite.Create(tex, new Rect(0, 0, n, n), new Vector2(0.5f, 0.5f));
    }

    /// <summary>Yeni bir GameObject'e tıklamayı yakalamayan bir Image ekler ve ebeveynine bağlar.</summary>
    public static Image Resim(Transform ebeveyn, string ad, Sprite s) => Resim(ebeveyn, ad, s, Color.white);
    public static Image Resim(Transform ebeveyn, string ad, Sprite s, Color renk, bool dilimli = false)
    {
        var img = new GameObject(ad).AddComponent<Image>();
        // Passing false keeps the local layout values instead of preserving the world position.
        img.transform.SetParent(ebeveyn, false);
        // Keeps the decoration from blocking clicks meant for elements under it.
        img.raycastTarget = false;
        img.sprite = s;
        img.color = renk;
        // Sliced mode only uses the borders of sprites built with them, such as the Kose sprites
        // and Kurdele.
        img.type = dilimli ? Image.Type.Sliced : Image.Type.Simple;
        return img;
    }

    /// <summary>Metnin ortasına göre yukarı kaydırılmış kar sapkası görseli ekler.</summary>
    public static Image SapkaEkle(Text t, float genislik, float yukseklik, float yukari)
    {
        // As a child of the text, the image follows it and is drawn after it, so it appears on
        // top.
        var img = Resim(t.transform, "KarSapka", KarSapka(), Color.white, false);
        var rt = img.rectTransform;
        rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 0.5f);
        rt.pivot = new Vector2(0.5f, 0.5f);
        rt.sizeDelta = new Vector2(genislik, yukseklik);
        rt.anchoredPosition = new Vector2(0, yukari);
        return img;
    }
}

/// <summary>Her harf dörtgenini alttan üste iki renk arasında boyar; isteğe bağlı eğim ve kayan parlama şeridi.</summary>
public class DikeyGradyan : BaseMeshEffect
{
    /// <summary>
    /// Only ust.a affects alpha; alt.a is ignored.
    /// </summary>
    public Color ust = Color.white, alt = Color.white;
    public float egim;      // yükseldikçe sağa kayma (eğik yazı)
    public float parlakGuc; // 0..1 — parlama şeridinin gücü
    /// <summary>
    /// The default parlakX puts the shine band far off the text. parlakGen is the band's half-width
    /// in mesh units.
    /// </summary>
    public float parlakX = -100000f, parlakGen = 70f;

    /// <summary>
    /// One buffer shared by every instance to avoid allocations. Its contents are only meaningful
    /// within a single ModifyMesh call.
    /// </summary>
    static readonly List<UIVertex> liste = new List<UIVertex>(1024);

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive()) return;
        liste.Clear();
        vh.GetUIVertexStream(liste);
        // The stream is a triangle list, six vertices per glyph quad. A trailing incomplete group
        // is left unchanged.
        for (int t = 0; t + 5 < liste.Count; t += 6)
        {
            float alt0 = float.MaxValue, ust0 = float.MinValue;
            for (int i = 0; i < 6; i++)
            {
                float py = liste[t + i].position.y;
                if (py < alt0) alt0 = py;
                if (py > ust0) ust0 = py;
            }
            for (int i = 0; i < 6; i++)
            {
                var vt = liste[t + i];
                // For a quad from y = 10 to 30, a vertex at y = 30 gives d = 1 and takes ust. A
                // flat quad takes ust as well.
                float d = ust0 > alt0 ? (vt.position.y - alt0) / (ust0 - alt0) : 1f;
                var renk = Color.Lerp(alt, ust, d);
                if (parlakGuc > 0)
                {
                    // The band leans with x + 0.4y. One width away from its centre, the strength
                    // falls to about 37%.
                    float yatay = (vt.position.x + vt.position.y * 0.4f - parlakX) / parlakGen;
                    renk = Color.Lerp(renk, Color.white, parlakGuc * Mathf.Exp(-yatay * yatay));
                }
                var k = (Color)vt.color;
                // Multiplying by the vertex colour lets Text.color tint the gradient. Suslu sets
                // white, so the gradient shows unchanged.
                renk.r *= k.r; renk.g *= k.g; renk.b *= k.b;
                renk.a = k.a * ust.a;
                vt.color = renk;
                // The shear adds y · egim to x after colouring, measured from the text's own
                // origin.
                if (egim != 0) vt.position.x += vt.position.y * egim;
                liste[t + i] = vt;
            }
        }
        vh.Clear();
        vh.AddUIVertexTriangleStream(liste);
    }

    /// <summary>
    /// Call after changing fields at runtime, such as moving parlakX, so the mesh is rebuilt.
    /// </summary>
    public void Yenile() { if (graphic) graphic.SetVerticesDirty(); }
}

/// <summary>Yazının kaydırılmış kopyalarını çevresine dizerek kalın çerçeve ve gölge çizer.</summary>
public class KalinCizgi : BaseMeshEffect
{
    public Color renk = Gorunum.Lacivert;
    public float kalinlik = 4f;
    public Color golgeRenk = new Color(0.01f, 0.02f, 0.08f, 0.5f);
    public Vector2 golgeOfset = new Vector2(0, -6f);
    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive()) return;
        liste.Clear();
        vh.GetUIVertexStream(liste);
        cikti.Clear();
        // Count of the glyph vertices taken before any copies are made. Copies go to cikti, so
        // liste itself is never changed.
        int orijinal = liste.Count;

        void Kopya(int n, Vector2 ofset, Color c)
        {
            for (int i = 0; i < n; i++)
            {
                var vt = liste[i];
                var k = (Color)vt.color;
                vt.position.x += ofset.x; vt.position.y += ofset.y;
                // The copy's colour is replaced, but its alpha follows the glyph's alpha, so
                // fading text fades its frame too.
                vt.color = new Color(c.r, c.g, c.b, c.a * k.a);
                cikti.Add(vt);
            }
        }

        // önce gölge katmanı
        if (golgeRenk.a > 0)
            for (int i = 0; i < 8; i++)
            {
                float ac = i * Mathf.PI / 4f;
                // Eight copies shifted by the shadow offset plus a ring of radius kalinlik, so the
                // shadow matches the frame's size.
                Kopya(orijinal, golgeOfset + new Vector2(Mathf.Cos(ac), Mathf.Sin(ac)) * kalinlik, golgeRenk);
            }
        // çerçeve katmanı; asıl yazı en üste eklenir
        if (kalinlik > 0)
        {
            // Thicker frames use 12 directions so gaps between the copies stay closed. Later
            // triangles draw on top: shadow first, frame next, glyphs last.
            int say = kalinlik > 3.5f ? 12 : 8;
            for (int i = 0; i < say; i++)
            {
                float ac = i * Mathf.PI * 2 / say;
                Kopya(orijinal, new Vector2(Mathf.Cos(ac), Mathf.Sin(ac)) * kalinlik, renk);
            }
            // Above 5, an inner ring at 55% radius, rotated 0.5 rad, fills the space between the
            // glyph and the outer ring. With kalinlik 6 the output holds 27 copies of the glyph
            // vertices.
            if (kalinlik > 5)
                for (int i = 0; i < 6; i++)
                {
                    float ac = i * Mathf.PI / 3f + 0.5f;
                    Kopya(orijinal, new Vector2(Mathf.Cos(ac), Mathf.Sin(ac)) * kalinlik * 0.55f, renk);
                }
        }
        cikti.AddRange(liste);
        vh.Clear();
        vh.AddUIVertexTriangleStream(cikti);
    }

    static readonly List<UIVertex> liste = new List<UIVertex>(1024);
    /// <summary>
    /// Starts at 16384 and grows as needed. It is shared by every instance, like liste.
    /// </summary>
    static readonly List<UIVertex> cikti = new List<UIVertex>(16384);
}
