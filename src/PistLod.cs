/*
 * Builds the tile meshes and picks one per tile by camera distance. KaroAg makes a flat grid at a
 * given cell step, with UVs spanning the tile, plus a doubled skirt strip along all four edges;
 * Kur calls it for steps 1, 2, 4 and 10 and shares the results among tiles. AyrintiGuncelle swaps
 * each active tile's shared mesh when its distance band changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Pist — karo ağları ve kamera mesafesine göre ayrıntı düzeyi.
// Dört adım [1 | 2 | 4 | 10] hücre; karolar kameraya yakınlığa göre ince ağa geçer.
public partial class Pist
{
    // Düz ızgara + dört kenarda çift köşeli şerit.
    static Mesh KaroAg(int adim)
    {
        // 100, 50, 25 or 10 quads per side; each step divides KARO evenly.
        int n = KARO / adim;   // hücre sayısı
        List<Vector3> v = new List<Vector3>();
        List<Vector2> uv = new List<Vector2>();
        List<Vector2> uv2 = new List<Vector2>();   // x: 1 = şerit köşesinin ikinci kopyası
        List<int> tri = new List<int>();

        // İÇ KAFES — düz hücreler
        for (int r = 0; r <= n; r++)
            for (int c = 0; c <= n; c++)
            {
                v.Add(new Vector3(c * adim * HUCRE, 0, r * adim * HUCRE));
                // UV runs 0–1 across the tile.
                uv.Add(new Vector2(c * adim / (float)KARO, r * adim / (float)KARO));
                uv2.Add(Vector2.zero);
            }
        for (int r = 0; r < n; r++)
            for (int c = 0; c < n; c++)
            {
                int i = r * (n + 1) + c, i2 = i + 1, i3 = i + n + 1, i4 = i3 + 1;
                // The diagonal alternates in a checkerboard.
                if (((c + r) & 1) == 0) { tri.Add(i); tri.Add(i3); tri.Add(i4); tri.Add(i); tri.Add(i4); tri.Add(i2); }
                else { tri.Add(i); tri.Add(i3); tri.Add(i2); tri.Add(i2); tri.Add(i3); tri.Add(i4); }
            }

        // KENAR ŞERİDİ — her kenar parçası için iki köşe, her biri iki kopya
        void Serit(int i0, int j0, int di, int dj)
        {
            // Each edge segment gets four vertices: both ends, each twice with uv2.x 0 and 1, at
            // identical positions.
            for (int s = 0; s < n; s++)
            {
                int ax = i0 + di * s, az = j0 + dj * s;
                int bx = ax + di, bz = az + dj;
                int bas = v.Count;
                for (int u = 0; u < 2; u++)
                {
                    int x = u == 0 ? ax : bx, z = u == 0 ? az : bz;
                    for (int kat = 0; kat < 2; kat++)
                    {
                        v.Add(new Vector3(x * adim * HUCRE, 0, z * adim * HUCRE));
                        uv.Add(new Vector2(x * adim / (float)KARO, z * adim / (float)KARO));
                        uv2.Add(new Vector2(kat, 0));
                    }
                }
                // Two quads with opposite winding, so the strip has faces on both sides.
                tri.Add(bas); tri.Add(bas + 2); tri.Add(bas + 1); tri.Add(bas + 1); tri.Add(bas + 2); tri.Add(bas + 3);
                tri.Add(bas); tri.Add(bas + 1); tri.Add(bas + 2); tri.Add(bas + 1); tri.Add(bas + 3); tri.Add(bas + 2);
            }
        }
        // Edges z = 0, z = n, x = 0 and x = n.
        Serit(0, 0, 1, 0);
        Serit(0, n, 1, 0);
        Serit(0, 0, 0, 1);
        Serit(n, 0, 0, 1);

        Mesh m = new Mesh();
        m.name = "KarKaro" + adim;
        m.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
        m.SetVertices(v);
        m.SetUVs(0, uv);      // karo içi koordinat → derinlik dokusu
        m.SetUVs(1, uv2);
        m.SetTriangles(tri, 0);
        // Fixed bounds, since all vertices lie at y = 0: the box spans y −0.5 to 1.3 m and reaches
        // 0.1 m past each side.
        m.bounds = new Bounds(
            new Vector3(n * adim / 2f * HUCRE, 0.4f, n * adim / 2f * HUCRE),
            new Vector3(KARO * HUCRE + 0.2f, 1.8f, KARO * HUCRE + 0.2f));
        return m;
    }

    // Her karo, kameraya uzaklığına göre dört ağdan birini kullanır.
    public void AyrintiGuncelle(Vector3 kam)
    {
        float boy = 5f;   // karo kenarı [m]
        foreach (int k in aktifKarolar)
        {
            // Tile centre in world x and z.
            float cx = Min.x + (k % KX + 0.5f) * boy;
            float cz = Min.y + (k / KX + 0.5f) * boy;
            // Distance from the tile centre less 3.5 m, about half the 7.07 m diagonal, so it
            // approximates the distance to the nearest part of the tile.
            float mesafe = Mathf.Sqrt((cx - kam.x) * (cx - kam.x) + (cz - kam.z) * (cz - kam.z)) - boy * 0.7f;
            // Bands: under 18 m full detail, then 40 and 80 m; e.g. 30 m from the centre gives
            // 26.5 and step 2.
            int lod = mesafe < 18f ? 0 : mesafe < 40f ? 1 : mesafe < 80f ? 2 : 3;
            // Only tiles whose band changed are reassigned.
            if (lod != karoLod[k])
            {
                karoLod[k] = lod;
                karoAg[k].sharedMesh = lodAg[lod];
            }
        }
    }
}
