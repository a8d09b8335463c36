/*
 * Builds procedural textures in memory with Unity's Texture2D. Each public method fills a pixel
 * buffer, either by evaluating a per-pixel formula or by first stamping strokes or random walks
 * into a work array. It then uploads the buffer with SetPixels or SetPixels32 and calls Apply.
 * Most methods get their texture from Yeni, while Buz creates its own linear texture, and Buhar
 * and Kartopu share the fractal noise sum Gur. Fixed System.Random seeds make Dal, Kartopu and Buz
 * produce the same image on every call. Apply(true, true) builds mipmaps and drops the CPU copy;
 * Dal, Buz and Pencere pass false, so they stay readable.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Prosedürel dokular:
///   1. Yumuşak-alfa leke
///   2. Topak — dalgalı kenarlı, gölgelendirilmiş yumuşak cisim
///   3. Kıvılcım — dar parlak bölge
///   4. Buhar — gürültülü duman lekesi
///   5. Jet — ortası parlak, dikeyde sarmalanan enerji şeridi
///   6. Dal — gövde, yan dallar ve yaprak kümeleri
///   7. Kartopu — tümsekli ayrı ayrı kartopu toplarının birleşmesi
///   8. Buz — normal (RG), alfa (B) ve buruşma (A) kanallı ince yüzey
///   9. Pencere — alev renginde pencere içi
/// </summary>
public static class Dokular {
    /// <summary>
    /// Creates an RGBA32 texture in sRGB space (linear flag false) with bilinear filtering and
    /// anisotropy 4. Mipmaps and Repeat wrap are the defaults, and callers override them when
    /// needed.
    /// </summary>
    static Texture2D Yeni(int w, int h, string ad, bool mip = true,
        TextureWrapMode wr = TextureWrapMode.Repeat) {
        var t = new Texture2D(w, h, TextureFormat.RGBA32, mip, false);
        t.name = ad;
        t.wrapMode = wr;
        t.filterMode = FilterMode.Bilinear;
        t.anisoLevel = 4;
        return t;
    }

    /// <summary>
    /// Fractal Perlin noise: at each octave the frequency grows by 2.1 and the amplitude halves.
    /// The per-octave offsets of 17.3 and 9.1 keep the layers from sampling the same spot. With 4
    /// octaves the weights add up to 0.9375, so the result stays roughly in 0 to 0.94.
    /// </summary>
    static float Gur(float x, float y, int oktav = 4) {
        float a = 0f, b = 0.5f, f = 1f;
        for (int o = 0; o < oktav; o++) {
            a += b * Mathf.PerlinNoise(x * f + o * 17.3f, y * f + o * 9.1f);
            f *= 2.1f; b *= 0.5f;
        }
        return a;
    }

    public static Texture2D Leke(int boy, float sertlik, string ad) {
        var t = Yeni(boy, boy, ad);
        var px = new Color32[boy * boy];
        for (int j = 0; j < boy; j++)
            for (int i = 0; i < boy; i++) {
                // Maps pixel centres to -1..1. For example, with boy=4 and i=0 the value is
                // 0.5/4*2-1 = -0.75, so the disc is centred between the middle pixels.
                float x = (i + 0.5f) / boy * 2 - 1, y = (j + 0.5f) / boy * 2 - 1;
                float r = Mathf.Sqrt(x * x + y * y);
                // Alpha falls linearly to zero at radius 1, which leaves the corners fully
                // transparent.
                float a = Mathf.Clamp01(1f - r);
                // The exponent runs from 2.2 when sertlik is 0 (fast, soft falloff) to 0.35 when
                // it is 1 (flat, hard top). At r=0.5 this gives about 0.22 versus 0.78. Lerp
                // clamps sertlik to 0..1.
                a = Mathf.Pow(a, Mathf.Lerp(2.2f, 0.35f, sertlik));
                a = Mathf.SmoothStep(0f, 1f, a);
                // RGB is white, so the only shape information is in alpha.
                px[j * boy + i] = new Color32(255, 255, 255, (byte)(a * 255));
            }
        t.SetPixels32(px); t.Apply(true, true);
        return t;
    }

    public static Texture2D Topak(int boy) {
        var t = Yeni(boy, boy, "Topak");
        var px = new Color32[boy * boy];
        for (int j = 0; j < boy; j++)
            for (int i = 0; i < boy; i++) {
                float x = (i + 0.5f) / boy * 2 - 1, y = (j + 0.5f) / boy * 2 - 1;
                float ac = Mathf.Atan2(y, x);
                // The edge radius depends on the angle, with 3 and 7 lobes, and swings between
                // 0.56 and 1.0. This gives the blob its wavy outline.
                float sr = 0.78f + 0.14f * Mathf.Sin(ac * 3f + 0.7f)
                         + 0.08f * Mathf.Sin(ac * 7f + 2.1f);
                // Dividing by the local edge radius makes r equal 1 exactly on the wavy edge.
                float r = Mathf.Sqrt(x * x + y * y) / sr;
                // Alpha ramps over the outer sixth of the radius. For example, r=0.9 gives 0.6.
                float a = Mathf.Clamp01((1f - r) * 6f);
                // Treats the blob as a hemisphere, with height sqrt(1-r²), so its surface can be
                // shaded.
                float hc = Mathf.Sqrt(Mathf.Clamp01(1f - r * r));
                // Light comes from the -x, +y side plus the height term. The 0.35 floor keeps the
                // shadowed side from going fully dark.
                float isik = Mathf.Clamp01(0.35f + 0.65f * (-x * 0.45f + y * 0.55f + hc * 0.7f));
                var c = Color.Lerp(new Color(0.55f, 0.62f, 0.78f), Color.white, isik);
                px[j * boy + i] = new Color32((byte)(c.r * 255), (byte)(c.g * 255), (byte)(c.b * 255),
                                               (byte)(a * 255));
            }
        t.SetPixels32(px); t.Apply(true, true);
        return t;
    }

    public static Texture2D Kivilcim(int boy) {
        var t = Yeni(boy, boy, "Kivilcim");
        var px = new Color32[boy * boy];
        for (int j = 0; j < boy; j++)
            for (int i = 0; i < boy; i++) {
                float x = (i + 0.5f) / boy * 2 - 1, y = (j + 0.5f) / boy * 2 - 1;
                float r = Mathf.Sqrt(x * x + y * y);
                // A narrow Gaussian core plus a wider halo whose (1-r) factor reaches zero at r=1.
                // The centre sums to 1.35 and is clamped to 1; at r=0.5 alpha is only about 0.075.
                float a = Mathf.Exp(-r * r * 18f) + 0.35f * Mathf.Exp(-r * r * 4f) * Mathf.Clamp01(1f - r);
                px[j * boy + i] = new Color32(255, 255, 255, (byte)(Mathf.Clamp01(a) * 255));
            }
        t.SetPixels32(px); t.Apply(true, true);
        return t;
    }

    /// <summary>Gürültüyle bozulmuş yumuşak duman lekesi.</summary>
    public static Texture2D Buhar(int boy = 64) {
        var t = Yeni(boy, boy, "Buhar");
        var px = new Color32[boy * boy];
        for (int j = 0; j < boy; j++)
            for (int i = 0; i < boy; i++) {
                float u = (i + 0.5f) / boy, v = (j + 0.5f) / boy;
                float x = u * 2 - 1, y = v * 2 - 1;
                float r = Mathf.Sqrt(x * x + y * y);
                float disk = Mathf.Clamp01(1f - r);
                // Hand-written smoothstep of the linear disc falloff.
                disk = disk * disk * (3f - 2f * disk);
                float gur = Gur(u * 4f, v * 4f, 5);
                // Noise scales the disc's density by about 0.35 to 1.4. Subtracting 0.08 cuts the
                // faint outskirts to zero.
                float a = Mathf.Clamp01(disk * (0.35f + gur * 1.1f) - 0.08f);
                px[j * boy + i] = new Color32(255, 255, 255, (byte)(a * 255));
            }
        t.SetPixels32(px); t.Apply(true, true);
        return t;
    }

    /// <summary>Dikey enerji şeridi: ortası yoğun ve parlak, dikeyde
    /// kesintisiz sarmalanan gürültü iplikleri.</summary>
    public static Texture2D Jet(int w, int h) {
        // Clamp wrap keeps the bright edges from filtering across to the opposite side.
        var t = Yeni(w, h, "Jet", true, TextureWrapMode.Clamp);
        var px = new Color32[w * h];
        for (int j = 0; j < h; j++)
            for (int i = 0; i < w; i++) {
                float u = (i + 0.5f) / w, v = (j + 0.5f) / h;
                // Düşüm (x) yönünde dik kenarlı şerit
                float serit = Mathf.Sin(u * Mathf.PI);
                // The power of 1.6 narrows the sine profile so its sides drop more steeply.
                serit = Mathf.Pow(serit, 1.6f);
                // Dikeyde dönen parlak şeritler
                float ang = v * Mathf.PI * 2f;
                float iplik = Mathf.PerlinNoise(u * 9f + Mathf.Cos(ang) * 1.5f,
                                  Mathf.Sin(ang) * 1.5f + 3f) * 0.6f
                            + Mathf.PerlinNoise(u * 23f + Mathf.Cos(ang) * 3f + 11f,
                                  Mathf.Sin(ang) * 3f) * 0.4f;
                // Orta sütun çekirdeği daha yoğun, daha parlak
                float cek = Mathf.Exp(-Mathf.Pow((u - 0.5f) * 5f, 2f));
                // At the centre column, the strip and core together give at least 0.7 alpha before
                // noise is added.
                float alfa = Mathf.Clamp01(serit * (0.35f + iplik * 0.9f) + cek * 0.35f);
                // Red and green rise from 210 at the sides to 255 in the core while blue stays
                // 255, giving a bluish white that turns white in the middle.
                byte lum = (byte)Mathf.Lerp(210f, 255f, cek);
                px[j * w + i] = new Color32(lum, lum, 255, (byte)(alfa * 255));
            }
        t.SetPixels32(px); t.Apply(true, true);
        return t;
    }

    /// <summary>Dal: ortada bir gövde, iki yana uzanan dallar ve
    /// dallar boyunca serpiştirilmiş yeşil yaprak çizgileri.</summary>
    public static Texture2D Dal(int boy) {
        var t = Yeni(boy, boy, "CamDali");
        var renk = new Color[boy * boy];
        // The fixed seed 3 makes the leaf layout identical on every call.
        var rng = new System.Random(3);
        for (int e = 0; e < renk.Length; e++)
            renk[e] = new Color(0.05f, 0.12f, 0.06f, 0f);
        // Draws a stroke between two points given in 0..1 texture coordinates by stamping discs
        // along it. Thickness kal is a fraction of boy.
        System.Action<float, float, float, float, float, Color> Ciz =
            (x0, y0, x1, y1, kal, col) => {
                // Takes about 1.5 samples per pixel of the longer axis. A trunk of length 0.97 at
                // boy=256 gives ceil(372.48)+1 = 374 samples, enough for the discs to overlap
                // without gaps.
                int n = Mathf.CeilToInt(Mathf.Max(Mathf.Abs(x1 - x0), Mathf.Abs(y1 - y0))
                                         * boy * 1.5f) + 1;
                for (int s = 0; s <= n; s++) {
                    float bs = (float)s / n;
                    float bx = Mathf.Lerp(x0, x1, bs) * boy, by = Mathf.Lerp(y0, y1, bs) * boy;
                    float kb = kal * boy * (1f - bs * 0.5f);   // uca doğru incelir
                    // The stamp's bounding box is padded by one pixel so the soft rim is not cut
                    // off.
                    int i0 = Mathf.FloorToInt(bx - kb - 1), i1 = Mathf.CeilToInt(bx + kb + 1);
                    int j0 = Mathf.FloorToInt(by - kb - 1), j1 = Mathf.CeilToInt(by + kb + 1);
                    for (int j = j0; j <= j1; j++)
                        for (int i = i0; i <= i1; i++) {
                            if (i < 0 || j < 0 || i >= boy || j >= boy) continue;
                            float d = Mathf.Sqrt((i + 0.5f - bx) * (i + 0.5f - bx)
                                               + (j + 0.5f - by) * (j + 0.5f - by));
                            // Alpha is 1 inside radius kb and fades linearly to 0 at kb+0.5.
                            float a = Mathf.Clamp01(kb + 0.5f - d);   // sert kenarlı iplik
                            var k = j * boy + i;
                            // A pixel keeps the most opaque stroke, so overlapping strokes never
                            // darken. A later stroke replaces the colour only where it is strictly
                            // more opaque.
                            if (a > renk[k].a) renk[k] = new Color(col.r, col.g, col.b, a);
                        }
                }
            };
        // Ana gövde ve yana uzanan dallar
        Ciz(0.5f, 0f, 0.5f, 0.97f, 0.012f, new Color(0.22f, 0.15f, 0.09f));
        // Nine branches alternate sides, with start heights from 0.08 to 0.84. Length shrinks with
        // height: k=0 gives uz≈0.344, ending at about (0.844, 0.269).
        for (int k = 0; k < 9; k++) {
            float cy = 0.08f + k * 0.095f;
            float yon = k % 2 == 0 ? 1f : -1f;
            float uz = 0.36f * (1f - cy * 0.55f);
            float cx = 0.5f + yon * uz;
            float uy = cy + uz * 0.55f;
            Ciz(0.5f, cy, cx, uy, 0.006f, new Color(0.2f, 0.14f, 0.08f));
        }
        // Yaprak kümeleri: dal uçlarının yeşili
        for (int k = 0; k < 2600; k++) {
            float rs = (float)rng.NextDouble();
            float px, py;
            int which = rng.Next(10);
            if (which == 9) { px = 0.5f; py = rs * 0.95f; }
            else {
                float cy = 0.08f + which * 0.095f;
                float yon = which % 2 == 0 ? 1f : -1f;
                float uz = 0.36f * (1f - cy * 0.55f);
                px = 0.5f + yon * uz * rs;
                py = cy + uz * 0.55f * rs;
            }
            // Random direction, length 0.035–0.065, and brightness factor 0.55–1. The vertical
            // extent is squashed by 0.8 when the leaf is drawn.
            float a2 = (float)(rng.NextDouble() * Mathf.PI * 2);
            float r2 = 0.035f + (float)rng.NextDouble() * 0.03f;
            float d2 = (0.55f + (float)rng.NextDouble() * 0.45f);
            var c = new Color(0.06f * d2, (0.24f + 0.1f *
                        (float)rng.NextDouble()) * d2, 0.11f * d2);
            Ciz(px, py, px + Mathf.Cos(a2) * r2, py + Mathf.Sin(a2) * r2 * 0.8f,
              0.0028f, c);
        }
        // Colour floats are uploaded directly. Apply(true, false) builds mipmaps and keeps the
        // texture readable.
        t.SetPixels(renk);
        t.Apply(true, false);
        return t;
    }

    /// <summary>Kartopu lekesi: bir ana top, çevresinde kümelenmiş alt
    /// toplar ve dışta küçük damlacıklar birleşip tümsekli bir yüzey
    /// oluşturur; eğime göre gölgelendirilir.</summary>
    public static Texture2D Kartopu(int boy) {
        var t = Yeni(boy, boy, "KartopuLeke");
        var px = new Color32[boy * boy];
        var yukseklik = new float[boy * boy];
        var rng = new System.Random(11);
        // Tümsek tohumları: ana top + kümelenmiş alt toplar + dış damlacıklar
        var tum = new System.Collections.Generic.List<Vector3>();     // (x,y,kalınlık)
        tum.Add(new Vector3(0.5f, 0.52f, 0.25f));
        // Nine sub-balls sit 0.12–0.24 from the centre with z between 0.07 and 0.13.
        for (int i = 0; i < 9; i++) {
            float ac = (float)rng.NextDouble() * 6.283f;
            float dz = 0.12f + (float)rng.NextDouble() * 0.12f;
            tum.Add(new Vector3(0.5f + Mathf.Cos(ac) * dz,
                                0.52f + Mathf.Sin(ac) * dz,
                                0.07f + (float)rng.NextDouble() * 0.06f));
        }
        // Fourteen small droplets sit farther out, 0.3–0.44 away, with z between 0.012 and 0.034.
        for (int i = 0; i < 14; i++) {
            float ac = (float)rng.NextDouble() * 6.283f;
            float dz = 0.3f + (float)rng.NextDouble() * 0.14f;
            tum.Add(new Vector3(0.5f + Mathf.Cos(ac) * dz,
                                0.52f + Mathf.Sin(ac) * dz,
                                0.012f + (float)rng.NextDouble() * 0.022f));
        }
        for (int j = 0; j < boy; j++)
            for (int i = 0; i < boy; i++) {
                float u = (i + 0.5f) / boy, v = (j + 0.5f) / boy;
                float r = 0f;
                foreach (var tt in tum) {
                    float dx = u - tt.x, dy = v - tt.y;
                    // Metaball field: the sum of z²/d². The 1e-5 term avoids dividing by zero at a
                    // seed centre. The main ball alone gives r=1 at d=0.25.
                    r += tt.z * tt.z / (dx * dx + dy * dy + 1e-5f);
                }
                float gur = Gur(u * 9f, v * 9f, 4);   // pütür
                // The surface starts where the field passes about 0.9. Noise shifts the height by
                // up to ±0.175, which roughens the outline.
                yukseklik[j * boy + i] = Mathf.Clamp01(
                    (r - 0.9f) * 0.5f + (gur - 0.5f) * 0.35f);
            }
        // Yüzey eğiminden gölge ve ince kısımların kararması
        for (int j = 0; j < boy; j++)
            for (int i = 0; i < boy; i++) {
                int k = j * boy + i;
                float h = yukseklik[k];
                // Alpha is fully opaque once the height reaches 1/6.
                float alfa = Mathf.SmoothStep(0, 1, Mathf.Clamp01(h * 6f));
                // Central differences, clamped at the borders, give the slope.
                float hx = yukseklik[j * boy + Mathf.Min(boy - 1, i + 1)]
                         - yukseklik[j * boy + Mathf.Max(0, i - 1)];
                float hy = yukseklik[Mathf.Min(boy - 1, j + 1) * boy + i]
                         - yukseklik[Mathf.Max(0, j - 1) * boy + i];
                // Slope shading, lit from the -x, +y side. The result is clamped to 0.78–1.04 so
                // the relief stays subtle.
                float n = Mathf.Clamp(0.95f + (-hx * 0.5f + hy * 0.8f) * 5f, 0.78f, 1.04f);
                float alttaki = (Gur(i * 0.11f, j * 0.11f, 3) - 0.5f) * 0.06f;
                float l = Mathf.Clamp01(n + alttaki);
                // Heights below 1/3 lose up to 0.08 brightness, so thin snow looks duller.
                float ince = Mathf.Clamp01(1f - h * 3f) * 0.08f;   // ince kar daha az parlar
                // The per-channel scales of 246, 249 and 255 give a slight blue tint, and alpha
                // tops out at 250.
                px[k] = new Color32(
                    (byte)(Mathf.Clamp01(l - ince) * 246),
                    (byte)(Mathf.Clamp01(l - ince) * 249),
                    (byte)(Mathf.Clamp01(l * 1.01f) * 255),
                    (byte)(alfa * 250));
            }
        t.SetPixels32(px); t.Apply(true, true);
        return t;
    }

    /// <summary>İnce buz yüzeyi: sarmalanan donma çizgileri ve taban
    /// buruşması. RG eğim normali, B alfa, A buruşma değeridir.</summary>
    public static Texture2D Buz(int boy) {
        // The last argument marks the texture as linear, because its channels hold slopes and
        // masks rather than colour.
        var t = new Texture2D(boy, boy, TextureFormat.RGBA32, true, true);
        t.name = "Buz";
        t.wrapMode = TextureWrapMode.Clamp;
        t.filterMode = FilterMode.Bilinear;
        t.anisoLevel = 8;
        var ham = new float[boy * boy];
        var rng = new System.Random(17);
        // Toroidal (mod) gezinti: çizgiler kenardan taşınca karşı kenardan devam eder.
        for (int k = 0; k < 140; k++) {
            float x = (float)rng.NextDouble() * boy, y = (float)rng.NextDouble() * boy;
            float yon = (float)(rng.NextDouble() * Mathf.PI * 2);
            float bukum = ((float)rng.NextDouble() - 0.5f) * 0.004f;
            int uz = 40 + rng.Next(260);
            float guc = 0.3f + (float)rng.NextDouble() * 0.7f;
            for (int adim = 0; adim < uz; adim++) {
                yon += bukum;
                x += Mathf.Cos(yon); y += Mathf.Sin(yon);
                // The double modulo wraps negative positions too. For example, x=-3.2 truncates to
                // -3 and lands on column boy-3.
                int ix = ((int)x % boy + boy) % boy, iy = ((int)y % boy + boy) % boy;
                // The sine fade brings each line in and out at zero.
                float silik = Mathf.Sin(adim / (float)uz * Mathf.PI);
                // Max keeps crossing lines from summing past the stronger one.
                ham[iy * boy + ix] = Mathf.Max(ham[iy * boy + ix], guc * silik);
            }
        }
        // 24 sine waves with integer frequencies from -6 to 6, random phase, and weight
        // 1/(1+0.25k). Integer frequencies over 0..2π keep the pattern tileable.
        var dalga = new Vector4[24];   // taban buruşturma katmanları
        for (int k = 0; k < dalga.Length; k++)
            dalga[k] = new Vector4(rng.Next(-6, 7), rng.Next(-6, 7),
                (float)rng.NextDouble() * 6.283f, 1f / (1f + k * 0.25f));
        var px = new Color32[boy * boy];
        for (int j = 0; j < boy; j++)
            for (int i = 0; i < boy; i++) {
                int k = j * boy + i;
                // Neighbours wrap modulo boy, matching the toroidal lines so the slope has no
                // seam.
                float hx = ham[j * boy + (i + 1) % boy] - ham[j * boy + (i - 1 + boy) % boy];
                float hy = ham[(j + 1) % boy * boy + i] - ham[(j - 1 + boy) % boy * boy + i];
                float u = i / (float)boy * 6.283f, v = j / (float)boy * 6.283f;
                float bur = 0f, agr = 0f;
                foreach (var dlg in dalga) { bur += Mathf.Sin(dlg.x * u + dlg.y * v + dlg.z) * dlg.w; agr += dlg.w; }
                // Dividing by the total weight keeps the sum within -1..1, which maps bur into
                // 0..1.
                bur = bur / agr * 0.5f + 0.5f;
                // Lines contribute up to 0.8 alpha. Wrinkle peaks above 0.62 add up to 0.25.
                float alfa = Mathf.Clamp01(ham[k] * 0.8f + Mathf.Clamp01((bur - 0.62f) * 3f) * 0.25f);
                // Slopes are centred on 128, so a flat area reads as (128, 128). The clamp comes
                // before the byte cast.
                px[k] = new Color32(
                    (byte)Mathf.Clamp(128f + hx * 90f, 0, 255),
                    (byte)Mathf.Clamp(128f + hy * 90f, 0, 255),
                    (byte)(alfa * 255), (byte)(Mathf.Clamp01(bur) * 255));
            }
        t.SetPixels32(px);
        t.Apply(true, false);
        return t;
    }

    /// <summary>Pencere içi: alev renginde, ortası parlak, yanları ve
    /// üst kısmı daha karanlık, kenarları hafif dalgalı.</summary>
    public static Texture2D Pencere(int w, int h) {
        var t = Yeni(w, h, "PencereIci");
        var renk = new Color[w * h];
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++) {
                float u = (x + 0.5f) / w, v = (y + 0.5f) / h;
                // yanlara düşen ışık ve çıkıntı gölgesi
                float serit = 1f - Mathf.Abs(u - 0.5f) * 1.2f;
                // The shadow fades in once |u-0.5| passes about 0.3, over roughly 1/12 of the
                // width. Its edge ripples by ±0.01 with sin(v*40).
                float golge = Mathf.SmoothStep(0f, 1f, Mathf.Clamp01(
                    (Mathf.Abs(u - 0.5f) - 0.3f - Mathf.Sin(v * 40f)
                        * 0.01f) * 12f));
                // Brightness spans 0.55–1 across and drops to 0.75 toward the top rows.
                float parlak = Mathf.Lerp(0.55f, 1f, serit)
                    * Mathf.Lerp(1f, 0.75f, v);
                var sert = new Color(1f, 0.62f, 0.28f);
                var yumusak = new Color(0.75f, 0.22f, 0.16f);
                // Blends bright orange into a red at 0.55 brightness inside the shadow.
                var c = Color.Lerp(sert * parlak, yumusak * parlak * 0.55f, golge);
                // Alpha is forced to 1, so the texture is fully opaque.
                renk[y * w + x] = new Color(c.r, c.g, c.b, 1f);
            }
        t.SetPixels(renk);
        t.Apply(true, false);
        return t;
    }
}
