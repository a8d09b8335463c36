/*
 * Builds Unity meshes in code from vertex, normal, UV and index lists and places them in the
 * scene. Kutu assembles a bevelled box from face quads, edge strips and corner triangles. Dondur
 * sweeps a 2D profile around the Y axis; Silindir and Kure only supply profiles to it, and Simit
 * fills a torus grid directly. Each of these hands its lists to Bitir, which turns them into a
 * Mesh. Birlestir and Renkle derive new meshes from existing ones, and Nesne wraps a mesh in a
 * child GameObject with a filter and renderer.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Eksiksiz satır içi mesh üreteci. PrimitiveType kullanılmaz; tüm geometri
/// bu sınıfta üretilir.
/// </summary>
public static class Ag
{
    public static Mesh Kutu(Vector3 boy, float pah = 0.01f, float uvOlcek = 1f)
    {
        List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
        List<Vector2> uv = new List<Vector2>(); List<int> t = new List<int>();
        Vector3 yari = boy * 0.5f;
        // The bevel is capped at 90% of the smallest half-extent so the inner box stays positive;
        // for boy (0.02, 1, 1) the half-extent 0.01 lowers pah from 0.01 to 0.009.
        pah = Mathf.Min(pah, Mathf.Min(yari.x, Mathf.Min(yari.y, yari.z)) * 0.9f);
        // ic is the half-extent of the flat region; every face, strip and corner below is measured
        // from it.
        Vector3 ic = yari - Vector3.one * pah;
        Vector3[] yonler = { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back };
        foreach (Vector3 nV in yonler)
        {
            // a is a tangent axis not parallel to the face normal, and b completes the pair.
            // Corners sit at the outer half-extent along nV but reach only ic along a and b,
            // leaving a pah-wide gap on each side for the edge strips.
            Vector3 a = Mathf.Abs(nV.y) > 0.5f ? Vector3.right : Vector3.up;
            Vector3 b = Vector3.Cross(nV, a);
            Vector3 m = Vector3.Scale(nV, yari);
            float da = Mathf.Abs(Vector3.Dot(ic, a)), db = Mathf.Abs(Vector3.Dot(ic, b));
            int baslangic = v.Count;
            Vector3[] kose = { m - a * da - b * db, m + a * da - b * db, m + a * da + b * db, m - a * da + b * db };
            // UVs are a planar projection onto the face's own axes, scaled by uvOlcek.
            foreach (Vector3 p in kose) { v.Add(p); n.Add(nV); uv.Add(new Vector2(Vector3.Dot(p, b), Vector3.Dot(p, a)) * uvOlcek); }
            t.AddRange(new[] { baslangic, baslangic + 1, baslangic + 2, baslangic, baslangic + 2, baslangic + 3 });
        }
        for (int eksen = 0; eksen < 3; eksen++)
        {
            for (int s1 = -1; s1 <= 1; s1 += 2)
            for (int s2 = -1; s2 <= 1; s2 += 2)
            {
                // Each pass builds one of the 12 edge strips: h runs along the edge, and a and b
                // are the signed normals of the two faces it joins. Points m + a*pah reach ic +
                // pah, the outer half-extent, along a, so the strip meets the face quads exactly;
                // its normal is the 45° mean of a and b.
                Vector3 h = eksen == 0 ? Vector3.right : (eksen == 1 ? Vector3.up : Vector3.forward);
                Vector3 e1 = eksen == 0 ? Vector3.up : (eksen == 1 ? Vector3.forward : Vector3.right);
                Vector3 e2 = eksen == 0 ? Vector3.forward : (eksen == 1 ? Vector3.right : Vector3.up);
                float d0 = Vector3.Dot(ic, h);
                Vector3 a = e1 * s1, b = e2 * s2;
                Vector3 m = Vector3.Scale(a + b, ic);
                Vector3[] kose = { m + a * pah - h * d0, m + a * pah + h * d0, m + b * pah + h * d0, m + b * pah - h * d0 };
                Vector3 kN = (a + b).normalized;
                int bas = v.Count;
                v.AddRange(kose); for (int k = 0; k < 4; k++) { n.Add(kN); uv.Add(new Vector2(Vector3.Dot(kose[k], h), 0f) * uvOlcek); }
                // Winding is picked by comparing the geometric normal with kN, so the strip faces
                // outward for every sign pair.
                if (Vector3.Dot(Vector3.Cross(kose[1] - kose[0], kose[3] - kose[0]), kN) > 0f)
                    t.AddRange(new[] { bas, bas + 1, bas + 2, bas, bas + 2, bas + 3 });
                else
                    t.AddRange(new[] { bas, bas + 2, bas + 1, bas, bas + 3, bas + 2 });
            }
        }
        for (int s1 = -1; s1 <= 1; s1 += 2)
        for (int s2 = -1; s2 <= 1; s2 += 2)
        for (int s3 = -1; s3 <= 1; s3 += 2)
        {
            // Each of the 8 corners closes the triangular hole between three strips, using the
            // inner corner pushed out by pah along each axis. Its UVs are zero, and winding is
            // chosen the same way as for the strips.
            Vector3 kose = new Vector3(s1 * ic.x, s2 * ic.y, s3 * ic.z);
            Vector3 uc = kose + Vector3.right * s1 * pah, uzerinde = kose + Vector3.up * s2 * pah, yan = kose + Vector3.forward * s3 * pah;
            Vector3 kN = new Vector3(s1, s2, s3).normalized;
            int bas = v.Count;
            v.AddRange(new[] { uc, uzerinde, yan }); for (int k = 0; k < 3; k++) { n.Add(kN); uv.Add(Vector2.zero); }
            if (Vector3.Dot(Vector3.Cross(uzerinde - uc, yan - uc), kN) > 0f) t.AddRange(new[] { bas, bas + 1, bas + 2 });
            else t.AddRange(new[] { bas, bas + 2, bas + 1 });
        }
        // Any box ends with 24 face, 48 strip and 24 corner vertices, 96 in total.
        return Bitir("Kutu", v, n, uv, t);
    }

    /// <summary>
    /// profil holds (radius, height) pairs swept around Y into bolum + 1 rings; the last ring
    /// repeats the first so U runs from 0 to 1 without sharing seam vertices.
    /// </summary>
    public static Mesh Dondur(Vector2[] profil, int bolum = 48, bool yumusak = true)
    {
        List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
        List<Vector2> uv = new List<Vector2>(); List<int> t = new List<int>();
        int h = profil.Length;
        Vector2[] normal = new Vector2[h];
        for (int i = 0; i < h; i++)
        {
            // Central-difference tangent, one-sided at the ends, turned clockwise. A profile
            // rising at a fixed radius gives tangent (0,1) and normal (1,0), pointing outward, so
            // the profile's direction decides which side the normals face.
            Vector2 teget = (profil[Mathf.Min(h - 1, i + 1)] - profil[Mathf.Max(0, i - 1)]).normalized;
            normal[i] = new Vector2(teget.y, -teget.x);
        }
        float toplam = 0f; float[] yayUzunluk = new float[h];
        // V is cumulative arc length; the 0.0001 floor avoids dividing by zero when all points
        // coincide.
        for (int i = 1; i < h; i++) { toplam += Vector2.Distance(profil[i], profil[i - 1]); yayUzunluk[i] = toplam; }
        for (int s = 0; s <= bolum; s++)
        {
            float a = (float)s / bolum * Mathf.PI * 2f;
            float C = Mathf.Cos(a), Si = Mathf.Sin(a);
            for (int i = 0; i < h; i++)
            {
                v.Add(new Vector3(profil[i].x * C, profil[i].y, profil[i].x * Si));
                n.Add(new Vector3(normal[i].x * C, normal[i].y, normal[i].x * Si).normalized);
                uv.Add(new Vector2((float)s / bolum, yayUzunluk[i] / Mathf.Max(0.0001f, toplam)));
            }
        }
        for (int s = 0; s < bolum; s++)
            for (int i = 0; i < h - 1; i++)
            {
                // Vertex s*h+i is profile point i on ring s, so c and d are the same profile
                // points on the next ring.
                int a = s * h + i, b = a + 1, c = a + h, d = c + 1;
                t.AddRange(new[] { a, b, d, a, d, c });
            }
        return Bitir("Govde", v, n, uv, t);
    }

    public static Mesh Silindir(float r, float boy, int bolum = 48, float pah = 0.004f)
    {
        // The bevel is limited to 30% of the radius, so r 0.01 gives p 0.003. The profile runs
        // bottom centre, bevel, wall, bevel, top centre, closing both caps.
        float p = Mathf.Min(pah, r * 0.3f);
        return Dondur(new[] { new Vector2(0, 0), new Vector2(r - p, 0), new Vector2(r, p), new Vector2(r, boy - p), new Vector2(r - p, boy), new Vector2(0, boy) }, bolum);
    }

    public static Mesh Kure(float r, int enlem = 20, int boylam = 32)
    {
        Vector2[] p = new Vector2[enlem + 1];
        for (int i = 0; i <= enlem; i++) { float a = -Mathf.PI * 0.5f + Mathf.PI * i / enlem; p[i] = new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); }
        // cos(±π/2) is not exactly zero in float, so the pole radii are forced to 0 to keep each
        // pole a single point.
        p[0].x = 0; p[enlem].x = 0;
        return Dondur(p, boylam);
    }

    public static Mesh Simit(float R, float r, int b1 = 48, int b2 = 16)
    {
        var v = new List<Vector3>(); var n = new List<Vector3>(); var uv = new List<Vector2>(); var t = new List<int>();
        for (int i = 0; i <= b1; i++)
        {
            float u = (float)i / b1 * Mathf.PI * 2f;
            Vector3 yon = new Vector3(Mathf.Cos(u), 0, Mathf.Sin(u));
            for (int j = 0; j <= b2; j++)
            {
                float a = (float)j / b2 * Mathf.PI * 2f;
                // yon and up are orthogonal unit vectors, so nr is already unit length.
                Vector3 nr = yon * Mathf.Cos(a) + Vector3.up * Mathf.Sin(a);
                v.Add(yon * R + nr * r); n.Add(nr); uv.Add(new Vector2((float)i / b1, (float)j / b2));
            }
        }
        // Rows are b2+1 long; for b2 16, a+17 is the same j on the next ring and a+18 the next j
        // there.
        for (int i = 0; i < b1; i++) for (int j = 0; j < b2; j++)
        { int a = i * (b2 + 1) + j; t.AddRange(new[] { a, a + 1, a + b2 + 2, a, a + b2 + 2, a + b2 + 1 }); }
        return Bitir("Simit", v, n, uv, t);
    }

    public static Mesh Birlestir(List<CombineInstance> parcalar, string ad)
    {
        // 32-bit indices are set before combining so the merged result may exceed 65535 vertices;
        // parts are merged into one submesh with their transforms applied.
        Mesh m = new Mesh(); m.name = ad; m.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
        m.CombineMeshes(parcalar.ToArray(), true, true); m.RecalculateBounds(); return m;
    }

    public static Mesh Renkle(Mesh kaynak, Color c)
    {
        // The colours are written to a copy, leaving the source mesh unchanged.
        Mesh m = GameObject.Instantiate(kaynak);
        Color[] cs = new Color[m.vertexCount]; for (int i = 0; i < cs.Length; i++) cs[i] = c;
        m.colors = cs; return m;
    }

    static Mesh Bitir(string ad, List<Vector3> v, List<Vector3> n, List<Vector2> uv, List<int> t)
    {
        Mesh m = new Mesh { name = ad };
        // 16-bit indices reach at most 65535, so large meshes switch to 32-bit before any data is
        // set.
        if (v.Count > 65000) m.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
        m.SetVertices(v); m.SetNormals(n); m.SetUVs(0, uv); m.SetTriangles(t, 0);
        // Tangents are recomputed last because Unity derives them from the normals and UV0 set
        // just before.
        m.RecalculateTangents(); m.RecalculateBounds(); return m;
    }

    public static GameObject Nesne(string ad, Mesh m, Material mat, Transform ebeveyn) => Nesne(ad, m, mat, ebeveyn, Vector3.zero, Quaternion.identity);
    public static GameObject Nesne(string ad, Mesh m, Material mat, Transform ebeveyn, Vector3 konum, Quaternion don, bool golge = true)
    {
        // worldPositionStays is false, so konum and don are taken relative to the parent.
        GameObject g = new GameObject(ad); g.transform.SetParent(ebeveyn, false);
        g.transform.localPosition = konum; g.transform.localRotation = don;
        g.AddComponent<MeshFilter>().sharedMesh = m;
        var r = g.AddComponent<MeshRenderer>(); r.sharedMaterial = mat;
        r.shadowCastingMode = golge ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
        return g;
    }
}
