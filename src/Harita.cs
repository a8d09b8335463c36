/*
 * Models the walkable town on a flat plane: a central square and four streets, each stored as an
 * axis-aligned rectangle that includes its sidewalks, plus a blocked tree trunk at the origin.
 * Yurunur and Bolge classify a point from these shapes, Sinirlar extracts the edges between
 * walkable and blocked ground, Uzaklik steps along a ray, and GolgelendiriciyeVer sends streets
 * and crosswalks to shaders. Every one of these reads the Sokaklar table.
 */
using System.Collections.Generic;
using UnityEngine;

// Buyuk duz zemin, sokaklar ve meydan. Yalniz caddeler ve meydan yurunur.
public static class Harita
{
    public const float YARI = 75f;     // kentin yarisi
    public const float MEYDAN = 16f;   // orta meydan: 32 x 32 m
    public const float AGAC_R = 3f;    // cinarin gövde yaricapi
    public const float KALDIRIM = 1.5f;
    public const float BaslangicYon = 90f;

    public struct Sokak
    {
        public string ad;
        public bool xEkseni;      // dogu-bati calisiyorsa X ekseni boyunca uzanir
        public float merkez;      // caddenin orta cizgisinin koordinati
        public float bas, son;    // uzanis
        public float yolYari;     // cadde sathi yarilari
        public float kaldirim;    // her kenardaki kaldirim eni
        public float Yari => yolYari + kaldirim;
        /// <summary>
        /// Along its axis the street runs from bas to son; across it, it spans merkez ± Yari. Ana
        /// Cadde therefore covers x −75..75 and z −5..5.
        /// </summary>
        public Rect Dikdortgen => xEkseni
            ? Rect.MinMaxRect(bas, merkez - Yari, son, merkez + Yari)
            : Rect.MinMaxRect(merkez - Yari, bas, merkez + Yari, son);
    }

    // Dort sokak: Ana, Bati, Dogu, Kuzey.
    public static readonly Sokak[] Sokaklar =
    {
        new Sokak { ad="Ana Cadde", xEkseni=true, merkez=0f, bas=-YARI, son=YARI, yolYari=3.5f, kaldirim=1.5f },
        new Sokak { ad="Bati Sokak", xEkseni=false, merkez=-45f, bas=-YARI, son=YARI, yolYari=2.75f, kaldirim=1.25f },
        new Sokak { ad="Dogu Sokak", xEkseni=false, merkez=45f,  bas=-YARI, son=YARI, yolYari=2.75f, kaldirim=1.25f },
        new Sokak { ad="Kuzey Sokak", xEkseni=false, merkez=0f,  bas=MEYDAN, son=55f, yolYari=2.75f, kaldirim=1.25f },
    };

    public static Rect MeydanRect => Rect.MinMaxRect(-MEYDAN, -MEYDAN, MEYDAN, MEYDAN);

    public static bool Yurunur(float x, float z)
    {
        // 9 is AGAC_R squared: points within 3 m of the origin are blocked, even inside the
        // square.
        if (x * x + z * z < 9f) return false;   // cinar govdesi
        if (MeydanRect.Contains(new Vector2(x, z))) return true;
        foreach (var s in Sokaklar)
            if (s.Dikdortgen.Contains(new Vector2(x, z))) return true;
        return false;
    }

    // Bolge: 0 kenar yesili, 1 cadde, 2 kaldırım, 3 meydan
    public static int Bolge(float x, float z)
    {
        if (x * x + z * z < 9f) return 0;
        // Outside the square, the first street in table order that contains the point decides. At
        // (30, 4.5), Ana Cadde gives yan 4.5 > 3.5, so sidewalk (2). At (−45, 4.5), Ana also wins
        // and gives 2. Inside the square, road hits give 3, and sidewalk hits are skipped.
        bool meydan = MeydanRect.Contains(new Vector2(x, z));
        foreach (var s in Sokaklar)
        {
            if (!s.Dikdortgen.Contains(new Vector2(x, z))) continue;
            float yan = Mathf.Abs((s.xEkseni ? z : x) - s.merkez);
            if (yan <= s.yolYari) return meydan ? 3 : 1;
            if (!meydan) return 2;
        }
        return meydan ? 3 : 0;
    }

    // Yurunur ile yurunmez alan arasindaki sinir parcasi
    public struct Sinir
    {
        public Vector2 a, b;
        public Vector2 n;        // gezilebilir taraftan geçilmeyen tarafa
        public bool yatay;
        public bool disA, disB;
        public float Boy => Vector2.Distance(a, b);
    }

    /// <summary>
    /// Samples each rectangle edge every 0.25 m and keeps the runs where a point 0.1 m inward is
    /// walkable and a point 0.1 m outward is not. Ana Cadde's north edge yields x −75..−49 and
    /// −41..−16, with gaps where Bati Sokak and the square lie beyond it.
    /// </summary>
    public static List<Sinir> Sinirlar()
    {
        var list = new List<Sinir>();
        var rects = new List<Rect> { MeydanRect };
        foreach (var s in Sokaklar) rects.Add(s.Dikdortgen);
        foreach (var r in rects)
        {
            // Dört kenar: (sabit koordinat, aralık başı, aralık sonu, yatay mı, normal)
            var kenarlar = new (float c, float a, float b, bool yatay, Vector2 n)[]
            {
                (r.yMin, r.xMin, r.xMax, true,  new Vector2(0,-1)),
                (r.yMax, r.xMin, r.xMax, true,  new Vector2(0, 1)),
                (r.xMin, r.yMin, r.yMax, false, new Vector2(-1,0)),
                (r.xMax, r.yMin, r.yMax, false, new Vector2(1, 0)),
            };
            foreach (var k in kenarlar)
            {
                float acik = float.NaN, kapanis = 0;
                for (float t = k.a + 0.125f; t < k.b; t += 0.25f)
                {
                    Vector2 p = k.yatay ? new Vector2(t, k.c) : new Vector2(k.c, t);
                    bool ic = Yurunur(p.x - k.n.x * 0.1f, p.y - k.n.y * 0.1f);
                    bool dis = !Yurunur(p.x + k.n.x * 0.1f, p.y + k.n.y * 0.1f);
                    if (ic && dis)
                    {
                        if (float.IsNaN(acik)) acik = t - 0.125f;
                        kapanis = t + 0.125f;
                    }
                    // A run is closed at the first non-boundary sample or at the last sample, so a
                    // run that reaches the end of the edge is still emitted.
                    if (!(ic && dis) || t + 0.25f >= k.b)
                    {
                        if (!float.IsNaN(acik))
                        {
                            Vector2 a = k.yatay ? new Vector2(acik, k.c) : new Vector2(k.c, acik);
                            Vector2 b = k.yatay ? new Vector2(kapanis, k.c) : new Vector2(k.c, kapanis);
                            var t2 = (b - a).normalized;
                            var s = new Sinir { a = a, b = b, n = k.n, yatay = k.yatay };
                            // Probes 0.2 m past each end and 0.1 m outward; true means the outer
                            // side becomes walkable there, as where a street meets this edge.
                            Vector2 disNoktaA = a - t2 * 0.2f + k.n * 0.1f;
                            Vector2 disNoktaB = b + t2 * 0.2f + k.n * 0.1f;
                            s.disA = Yurunur(disNoktaA.x, disNoktaA.y);
                            s.disB = Yurunur(disNoktaB.x, disNoktaB.y);
                            list.Add(s);
                            acik = float.NaN;
                        }
                    }
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Crosswalk strips packed as (xMin, zMin, xMax, zMax), 2.5 m deep, starting 0.6 m beyond the
    /// edge they cross. For Bati Sokak this gives x −47.75..−42.25 at z 5.6..8.1, plus its mirror.
    /// There are seven strips; the flag is false only for the two across Ana Cadde.
    /// </summary>
    public static List<(Vector4 dikdortgen, bool xEkseni, float merkez)> Zebralar()
    {
        var list = new List<(Vector4, bool, float)>();
        float anaKenar = Sokaklar[0].Yari;
        // Bati ve Dogu sokaklarinin ana caddenin kuzey ve guney kenarindaki gecisleri
        foreach (int s in new[] { 1, 2 })
        {
            var sokak = Sokaklar[s];
            list.Add((new Vector4(sokak.merkez - sokak.yolYari, anaKenar + 0.6f, sokak.merkez + sokak.yolYari, anaKenar + 3.1f), true, sokak.merkez));
            list.Add((new Vector4(sokak.merkez - sokak.yolYari, -anaKenar - 3.1f, sokak.merkez + sokak.yolYari, -anaKenar - 0.6f), true, sokak.merkez));
        }
        var kuz = Sokaklar[3];
        list.Add((new Vector4(kuz.merkez - kuz.yolYari, MEYDAN + 0.6f, kuz.merkez + kuz.yolYari, MEYDAN + 3.1f), true, kuz.merkez));
        // Ana caddenin doğu ve batı geçişi
        float k = Sokaklar[0].yolYari;
        list.Add((new Vector4(MEYDAN + 0.6f, -k, MEYDAN + 3.1f, k), false, 0));
        list.Add((new Vector4(-MEYDAN - 3.1f, -k, -MEYDAN - 0.6f, k), false, 0));
        return list;
    }

    public static void GolgelendiriciyeVer()
    {
        var arr = new Vector4[4];
        var ek = new Vector4[4];
        // Only the first four streets are sent, as (axis, centre, start, end) and (road
        // half-width, sidewalk width, 1 for Ana Cadde).
        for (int i = 0; i < 4; i++)
        {
            var s = Sokaklar[i];
            arr[i] = new Vector4(s.xEkseni ? 1 : 0, s.merkez, s.bas, s.son);
            ek[i] = new Vector4(s.yolYari, s.kaldirim, i == 0 ? 1 : 0, 0);
        }
        Shader.SetGlobalVectorArray("_YK_Sokak", arr);
        Shader.SetGlobalVectorArray("_YK_SokakB", ek);
        Shader.SetGlobalVector("_YK_Meydan", new Vector4(MEYDAN, 3f, 0, 0));

        var zeb = Zebralar();
        // The zebra arrays always have 8 slots; with seven strips the last slot stays zero, and
        // _YK_ZebraSay gives the real count.
        var z = new Vector4[8]; var ez = new Vector4[8];
        for (int i = 0; i < zeb.Count && i < 8; i++)
        { z[i] = zeb[i].Item1; ez[i] = new Vector4(zeb[i].Item2 ? 1 : 0, zeb[i].Item3, 0, 0); }
        Shader.SetGlobalVectorArray("_YK_Zebra", z);
        Shader.SetGlobalVectorArray("_YK_ZebraB", ez);
        Shader.SetGlobalFloat("_YK_ZebraSay", Mathf.Min(8, zeb.Count));
    }

    // p noktasindan d yonunde ilk yurunmez noktaya olan uzaklik (0.25 m adimla)
    public static float Uzaklik(Vector3 p, Vector3 d, float enCok = 200)
    {
        d.y = 0; if (d.sqrMagnitude < 1e-6f) return 0; d.Normalize();
        // Returns the first 0.25 m step that lands on a blocked point, or 0 if p is blocked. From
        // Baslangic heading +x, step 68 reaches x −2.5, where x² + z² = 7.69 < 9 hits the trunk.
        for (float mesafe = 0; mesafe < enCok; mesafe += 0.25f)
            if (!Yurunur(p.x + d.x * mesafe, p.z + d.z * mesafe)) return mesafe;
        return enCok;
    }

    /// <summary>
    /// On Ana Cadde near its west end, inside its z −5..5 band.
    /// </summary>
    public static Vector3 Baslangic => new Vector3(-70.5f, 0f, -1.2f);
}
