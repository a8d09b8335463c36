/*
 * Builds the grid once: each cell is tested with Harita.Yurunur to form the mask, the per-line
 * counts and the active tiles, and masked cells get two Perlin-based fields, a bump value and a
 * melt/fill weight. KatmanKur then turns the bump histogram into the target table, every masked
 * cell is set to its target so toplam starts equal to tamToplam, and the depth grid is copied into
 * a linear R16 texture published to shaders. Finally it makes the upload staging textures, the
 * four LOD meshes and one child object per active tile, each starting on the coarsest mesh.
 */
using System.Collections.Generic;
using UnityEngine;

// Pist — kurulum: pist maskesi, tümsek/gürültü alanları, derinlik dokusu, karo nesneleri.
public partial class Pist
{
    /// <summary>
    /// Haritayı bir kez tara; pist maskesini, tümsek ve gürültü alanlarını kur,
    /// derinliği hedefe doldur, dokuyu ve karo nesnelerini oluştur.
    /// </summary>
    public void Kur(Material karMat)
    {
        // 150 m / 0.05 m = 3000 cells per side, 9 million in all.
        NX = NZ = Mathf.RoundToInt(2 * YARI / HUCRE);
        int n = NX * NZ;

        d = new ushort[n];
        gurultu = new byte[n];
        tumsek = new sbyte[n];
        maske = new byte[n];
        cigEk = new ushort[n];
        cigKilit = new byte[n];

        // 0.8 m in units, about 52428.
        tavanB = Mathf.RoundToInt(TAVAN * TAM);

        // ── pist maskesi ─────────────────────────────────────────────────────
        sutunSay = new int[NX];
        satirSay = new int[NZ];

        // Rounded up so a partial last tile would still count; here 30 per side.
        KX = Mathf.CeilToInt(NX / (float)KARO);
        KZ = Mathf.CeilToInt(NZ / (float)KARO);
        karoAktif = new bool[KX * KZ];
        karoKirli = new bool[KX * KZ];
        karoLod = new int[KX * KZ];

        // gürültü ofsetleri
        float ga = 13.7f, gb = 41.2f;

        for (int j = 0; j < NZ; j++)
        {
            float wz = Min.y + j * HUCRE;
            for (int i = 0; i < NX; i++)
            {
                float wx = Min.x + i * HUCRE;
                if (!Harita.Yurunur(wx, wz))
                    continue;

                int k = j * NX + i;
                maske[k] = 1;
                maskeHucre++;
                sutunSay[i]++; satirSay[j]++;
                // Marks the tile holding this walkable cell as active.
                karoAktif[(j / KARO) * KX + i / KARO] = true;

                float t1 = Mathf.PerlinNoise(ga + wx * 0.16f, gb + wz * 0.16f) - 0.5f;
                float t2 = Mathf.PerlinNoise(ga + 30f + wx * 0.45f, gb + 11f + wz * 0.45f) - 0.5f;
                // Two octaves centred on zero, weighted 1.5 and 0.7, turned into a percentage
                // clamped to ±100.
                tumsek[k] = (sbyte)Mathf.Clamp(Mathf.RoundToInt((t1 * 1.5f + t2 * 0.7f) * 100f), -100, 100);
                // Histogram read by KatmanKur.
                tumsekSay[tumsek[k] + 100]++;

                float gz = Mathf.PerlinNoise(ga + 50f + wx * 2.2f, gb + 70f + wz * 2.2f) * 0.7f
                         + Mathf.PerlinNoise(ga + 90f + wx * 7f, gb + 20f + wz * 7f) * 0.3f;
                // Two finer octaves mapped to roughly 70–250 and clamped to 60–255.
                gurultu[k] = (byte)Mathf.Clamp(Mathf.RoundToInt((0.35f + gz * 0.9f) * 200f), 60, 255);
            }
        }

        List<int> liste = new List<int>();
        for (int k = 0; k < karoAktif.Length; k++) if (karoAktif[k]) liste.Add(k);
        aktifKarolar = liste.ToArray();

        KatmanKur(0.30f);
        // Fresh pist: every masked cell sits at its target, so toplam equals tamToplam.
        for (int k = 0; k < n; k++)
            if (maske[k] != 0) d[k] = Hedef(k);
        toplam = tamToplam;                  // taze: tüm pist hedef derinlikte

        // ── derinlik dokusu (doğrusal R16) ──────────────────────────────────
        tex = new Texture2D(NX, NZ, TextureFormat.R16, false, true)
        {
            filterMode = FilterMode.Bilinear,
            wrapMode = TextureWrapMode.Clamp,
            name = "MahalleKar",
        };
        tex.SetPixelData(d, 0);
        tex.Apply(false, false);   // okunabilir kalsın

        // _PistBoyut carries the grid size and cell size, _PistMin the world position of cell 0.
        Shader.SetGlobalTexture("_YK_KarTex", tex);
        Shader.SetGlobalVector("_PistBoyut", new Vector4(NX, NZ, HUCRE, 1f));
        Shader.SetGlobalVector("_PistMin", new Vector4(Min.x, Min.y, 0, 0));
        karMat.SetTexture("_KarTex", tex);

        // ── karo tamponları + LOD ağları ────────────────────────────────────
        tampon = new Texture2D[YUKLE_KARE];
        // One staging texture for each tile Yukle can upload in a frame.
        for (int i = 0; i < tampon.Length; i++)
            tampon[i] = new Texture2D(KARO, KARO, TextureFormat.R16, false, true)
            {
                filterMode = FilterMode.Point,
                name = "KarTampon",
            };
        tamponVeri = new ushort[KARO * KARO];

        // Steps of 1, 2, 4 and 10 cells; index 3 is the coarsest.
        lodAg = new Mesh[] { KaroAg(1), KaroAg(2), KaroAg(4), KaroAg(10) };

        // ── nesneler (pist içi çocuk GameObject'ler) ────────────────────────
        karoAg = new MeshFilter[KX * KZ];
        foreach (int k in aktifKarolar)
        {
            int kx = k % KX, kz = k / KX;
            GameObject go = new GameObject("KarKaro");
            go.transform.SetParent(transform, false);
            // Tile object placed at its world corner; mesh vertices are local metres from there.
            go.transform.position = new Vector3(
                Min.x + kx * KARO * HUCRE, 0, Min.y + kz * KARO * HUCRE);

            MeshFilter mf = go.AddComponent<MeshFilter>();
            mf.sharedMesh = lodAg[3];
            MeshRenderer mr = go.AddComponent<MeshRenderer>();
            mr.sharedMaterial = karMat;
            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
            mr.receiveShadows = true;
            mr.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
            karoAg[k] = mf;
            karoLod[k] = 3;
        }
    }

    /// <summary>
    /// Target depth in units for cell k, read from the bump table.
    /// </summary>
    ushort Hedef(int k) => hedefLut[tumsek[k] + 100];

    // Katman derinliğine göre tümsek → hedef derinlik tablosu ve tam kar toplamı.
    public void KatmanKur(float derinlik)
    {
        katmanDerinlik = derinlik;
        // Bump amplitude grows with depth from 5 % at 0.08 m to 30 % at 0.7 m; 0.30 m gives about
        // 13.9 %, so targets span about 0.258–0.342 m.
        float genlik = Mathf.Lerp(0.05f, 0.3f, Mathf.InverseLerp(0.08f, 0.7f, derinlik));
        tamToplam = 0;
        for (int t = -100; t <= 100; t++)
        {
            // Clamped to at least 1 unit and at most tavanB.
            int h = Mathf.Clamp(Mathf.RoundToInt(derinlik * (1f + genlik * t * 0.01f) / OLCEK * TAM), 1, tavanB);
            hedefLut[t + 100] = (ushort)h;
            // tamToplam is summed from the histogram; d is not changed here, so callers refill it
            // themselves.
            tamToplam += h * tumsekSay[t + 100];
        }
    }
}
