/*
 * Drives the player automatically across the map and returns, from each Kare call, a forward/back
 * request in istek.y and a turn amount in donus. Kur splits the streets and square into rectangles
 * and builds a 1-unit walkability grid. PlanYap scores each rectangle from depths sampled in
 * O.pist, picks one, and SeritleriKur lays alternating parallel stripes across it. The kip field
 * then moves from Plan to Yol (an A* path to the next stripe's start), then to Serit (following
 * the stripe), and back to Plan when the stripes run out. Ilerleme's progress timer, the stall
 * counters and the per-region karaListe timers stop the loop from retrying a region it cannot
 * finish.
 */
using System.Collections.Generic;
using UnityEngine;

public class OtomatikSurus
{
    private const float IZ = 1f;

    private readonly Oyun O;

    /// <summary>
    /// xBoyu picks the axis the stripes run along (true means along x). A nonzero agac (-1 or 1)
    /// makes SeritleriKur trim stripe ends short of a circle of radius 3.25 around the origin on
    /// that side.
    /// </summary>
    private struct Bolge { public string ad; public Rect r; public bool xBoyu; public int agac; }
    private readonly List<Bolge> bolge = new List<Bolge>();
    /// <summary>
    /// Per-region countdown in seconds, indexed like bolge. While a slot is positive, Puan
    /// multiplies that region's score by 0.05 and EnYakinBolge adds 500 to its distance; Kare
    /// counts every slot down by dt.
    /// </summary>
    private readonly float[] karaListe = new float[32];

    private enum Kip { Plan, Yol, Serit }
    private Kip kip = Kip.Plan;
    /// <summary>
    /// Waypoints of the current path; yolSira indexes the one being driven to.
    /// </summary>
    private readonly List<Vector2> yol = new List<Vector2>();
    private int yolSira;
    /// <summary>
    /// Stripes in driving order, each driven from bas to son; seritSira is the current one.
    /// </summary>
    private readonly List<(Vector2 bas, Vector2 son)> serit = new List<(Vector2, Vector2)>();
    private int seritSira;
    private int bolgeNo = -1;
    private float seritGen;
    /// <summary>
    /// ilerT and enIyi hold Ilerleme's timer and best progress value, and float.MaxValue in enIyi
    /// means "restart". donT counts seconds of hard turning in Sur. rampa runs from 0 to 1 to ease
    /// output in.
    /// </summary>
    private float ilerT, enIyi, donT, rampa;
    private int takilma;
    private int bolgeTakilma;
    /// <summary>
    /// Cooldown before PlanYap may run again after a region yielded no stripes.
    /// </summary>
    private float bosT;
    private int N;
    /// <summary>
    /// Row-major N×N grid indexed j * N + i, filled by Kur.
    /// </summary>
    private bool[] serbest;
    /// <summary>
    /// A* buffers, allocated on the first YolBul call and reused for every later search.
    /// </summary>
    private float[] gMal, fMal;
    private int[] once;
    private byte[] durumA;
    private readonly List<int> acikL = new List<int>();

    public OtomatikSurus(Oyun o)
    {
        O = o;
        Kur();
    }

    private void Kur()
    {
        const float meydanX = Harita.MEYDAN;
        const float merR = Harita.MEYDAN;
        // Street 0 is cut into four x-long pieces at the centres of streets 1 and 2 and the
        // square's x extent. The square is cut into north, south and two middle halves on either
        // side of x = 0.
        Harita.Sokak cadde = Harita.Sokaklar[0];
        float yari = cadde.Yari;
        float batiSokakX = Harita.Sokaklar[1].merkez;
        float doguSokakX = Harita.Sokaklar[2].merkez;
        bolge.Add(new Bolge { ad = "Cadde bati ucu", r = Rect.MinMaxRect(cadde.bas, -yari, batiSokakX, yari), xBoyu = true });
        bolge.Add(new Bolge { ad = "Cadde bati",     r = Rect.MinMaxRect(batiSokakX, -yari, -meydanX, yari), xBoyu = true });
        bolge.Add(new Bolge { ad = "Cadde dogu",     r = Rect.MinMaxRect(meydanX, -yari, doguSokakX, yari), xBoyu = true });
        bolge.Add(new Bolge { ad = "Cadde dogu ucu", r = Rect.MinMaxRect(doguSokakX, -yari, cadde.son, yari), xBoyu = true });
        bolge.Add(new Bolge { ad = "Meydan kuzey", r = Rect.MinMaxRect(-meydanX, yari, meydanX, merR), xBoyu = true });
        bolge.Add(new Bolge { ad = "Meydan guney", r = Rect.MinMaxRect(-meydanX, -merR, meydanX, -yari), xBoyu = true });
        bolge.Add(new Bolge { ad = "Meydan bati",  r = Rect.MinMaxRect(-meydanX, -yari, 0f, yari), xBoyu = true, agac = -1 });
        bolge.Add(new Bolge { ad = "Meydan dogu",  r = Rect.MinMaxRect(0f, -yari, meydanX, yari), xBoyu = true, agac = 1 });
        foreach (int i in new[] { 1, 2, 3 })
        {
            Harita.Sokak sk = Harita.Sokaklar[i];
            // A side street that starts below the main street band gets a separate south piece.
            // Its other piece then starts at the band's top edge.
            if (sk.bas < -yari)
                bolge.Add(new Bolge { ad = sk.ad + " guney", r = Rect.MinMaxRect(sk.merkez - sk.Yari, sk.bas, sk.merkez + sk.Yari, -yari), xBoyu = false });
            bolge.Add(new Bolge { ad = sk.ad + (sk.bas < -yari ? " kuzey" : ""), r = Rect.MinMaxRect(sk.merkez - sk.Yari, Mathf.Max(sk.bas, yari), sk.merkez + sk.Yari, sk.son), xBoyu = false });
        }

        const float cozunurluk = 1f;
        // 150 cells of 1 unit each, counted from -Harita.YARI on both axes.
        N = Mathf.RoundToInt(150 / cozunurluk);
        serbest = new bool[N * N];
        for (int j = 0; j < N; j++)
            for (int i = 0; i < N; i++)
            {
                Vector2 m = HucreMerkez(i, j);
                bool s = Harita.Yurunur(m.x, m.y);
                // A cell is free only when its centre and eight points 0.9 around it at 45° steps
                // are all walkable. Paths through free cells therefore keep about 0.9 of
                // clearance.
                for (int d = 0; d < 8 && s; d++)
                {
                    float a = d * Mathf.PI / 4f;
                    s = Harita.Yurunur(m.x + Mathf.Cos(a) * 0.9f, m.y + Mathf.Sin(a) * 0.9f);
                }
                serbest[j * N + i] = s;
            }
    }

    private Vector2 HucreMerkez(int i, int j) => new Vector2(-Harita.YARI + (i + 0.5f) * 1f, -Harita.YARI + (j + 0.5f) * 1f);
    /// <summary>
    /// Inverse of HucreMerkez. It returns false outside the grid, and Serbest then treats the point
    /// as blocked.
    /// </summary>
    private bool Hucre(Vector2 p, out int i, out int j)
    {
        i = Mathf.FloorToInt((p.x + Harita.YARI) / 1f);
        j = Mathf.FloorToInt((p.y + Harita.YARI) / 1f);
        return i >= 0 && j >= 0 && i < N && j < N;
    }
    private bool Serbest(Vector2 p) => Hucre(p, out int i, out int j) && serbest[j * N + i];

    public int TakilmaSayisi { get; private set; }
    /// <summary>
    /// Mode, region name and stripe progress, written into the stall log lines.
    /// </summary>
    public string Durum => $"{kip} {(bolgeNo >= 0 ? bolge[bolgeNo].ad : "-")} serit {seritSira}/{serit.Count}";

    /// <summary>
    /// Restarts from Plan with the ramp at zero. Only when a wall lies closer than 12 ahead does it
    /// plan at once and set acilis, so Kare first turns in place; otherwise planning waits for the
    /// first Kare.
    /// </summary>
    public void Basla()
    {
        rampa = 0f;
        kip = Kip.Plan;
        yol.Clear();
        Vector3 bak = Quaternion.Euler(0, O.yon, 0) * Vector3.forward;
        acilis = false;
        if (Harita.Uzaklik(O.oyuncu, bak, 30f) < 12f)
        {
            PlanYap();
            Vector2 hedefYon = Vector2.zero;
            if (kip == Kip.Serit && seritSira < serit.Count)
                hedefYon = (serit[seritSira].son - serit[seritSira].bas).normalized;
            else if (kip == Kip.Yol && yol.Count > 0)
                hedefYon = (yol[Mathf.Min(yolSira, yol.Count - 1)] - P).normalized;
            // If the planned first heading has at least 8 of clearance, the player turns to it.
            // atan2(x, y) gives yaw measured from +z toward +x, matching O.yon.
            if (hedefYon.sqrMagnitude > 0.5f)
            {
                float aci = Mathf.Atan2(hedefYon.x, hedefYon.y) * Mathf.Rad2Deg;
                if (Harita.Uzaklik(O.oyuncu, Quaternion.Euler(0, aci, 0) * Vector3.forward, 30f) >= 8f)
                {
                    acilis = true;
                    acilisYon = aci;
                    Gunluk.Yaz("Otomatik: duvara bakiyordu, plan yonune donuyor (" + Mathf.DeltaAngle(O.yon, aci).ToString("0") + " derece)");
                    return;
                }
            }
            // Otherwise it scans 24 headings in 15° steps. Each clear distance loses 0.02 per
            // degree of turn, so 30 clear at 90° scores 28.2 and loses to 29 clear at 15°, which
            // scores 28.7.
            float enAcik = -1f, acik = O.yon;
            for (int i = 0; i < 24; i++)
            {
                float aci = O.yon + i * 15f;
                float d = Harita.Uzaklik(O.oyuncu, Quaternion.Euler(0, aci, 0) * Vector3.forward, 40f);
                d -= Mathf.Abs(Mathf.DeltaAngle(O.yon, aci)) * 0.02f;
                if (d > enAcik) { enAcik = d; acik = aci; }
            }
            acilis = true;
            acilisYon = acik;
            Gunluk.Yaz("Otomatik: duvara bakiyordu, acik yone donuyor (" + Mathf.DeltaAngle(O.yon, acik).ToString("0") + " derece)");
        }
    }

    public void Sifirla()
    {
        kip = Kip.Plan;
        yol.Clear();
        serit.Clear();
        bolgeNo = -1;
        ozel.Clear();
    }

    readonly List<Vector2> ozel = new List<Vector2>();
    bool acilis;
    float acilisYon;
    /// <summary>
    /// Replaces the targets with the given points projected onto (x, z). While any remain, Kare
    /// drives them in order ahead of all else, then falls back to planning.
    /// </summary>
    public void OzelYol(Vector3[] n)
    {
        ozel.Clear();
        foreach (Vector3 p in n) ozel.Add(new Vector2(p.x, p.z));
        kip = Kip.Plan;
        yol.Clear();
        ilerT = 0f;
        enIyi = float.MaxValue;
    }

    /// <summary>
    /// Schedules HediyePlani after 6 s when cig is set, else after 2.5 s. A second call before it
    /// fires restarts the delay.
    /// </summary>
    public void HediyeGeldi(bool cig)
    {
        planBekle = cig ? 6f : 2.5f;
        hediyeCig = cig;
    }

    bool hediyeCig;
    private float planBekle = -1f;
    int yolDeneme;

    private Vector2 P => new Vector2(O.oyuncu.x, O.oyuncu.z);
    /// <summary>
    /// Lane width used for stripe spacing and sampling, never below 0.32.
    /// </summary>
    private float G => Mathf.Max(0.32f, O.itici.HedefGenislik);

    public void Kare(float dt, out Vector2 istek, out float donus)
    {
        istek = Vector2.zero;
        donus = 0f;
        // rampa rises from 0 to 1 over 1.5 s.
        rampa = Mathf.Min(1f, rampa + dt / 1.5f);
        for (int i = 0; i < karaListe.Length; i++)
            if (karaListe[i] > 0f) karaListe[i] -= dt;
        if (planBekle > 0f)
        {
            planBekle -= dt;
            if (planBekle <= 0f) HediyePlani();
        }
        if (ozel.Count > 0)
        {
            OzelKare(dt, ref istek, ref donus);
            Yumusat(ref istek, ref donus);
            return;
        }
        if (acilis)
        {
            float d = Mathf.DeltaAngle(O.yon, acilisYon);
            // The opening turn eases in over its first 0.4 s, because giris reaches 1 at rampa
            // 0.267. It turns at 4 times the remaining error per second, capped at 150°/s. Within
            // 12° it ends, and rampa is held to at most 0.3 so driving eases in again.
            float giris = Mathf.Clamp01(rampa * 3.75f);
            donus = Mathf.Sign(d) * Mathf.Min(Mathf.Abs(d) * 4f * dt, 150f * dt) * giris * giris * (3f - 2f * giris);
            if (Mathf.Abs(d) < 12f) { acilis = false; rampa = Mathf.Min(rampa, 0.3f); }
            return;
        }
        // Stripes were spaced for seritGen, so a width change of more than 0.1 rebuilds them from
        // the current position.
        if (kip == Kip.Serit && Mathf.Abs(G - seritGen) > 0.1f) SeritleriKur(bolgeNo, true);
        if (bosT > 0f) bosT -= dt;
        if (kip == Kip.Plan && bosT <= 0f) PlanYap();
        if (kip == Kip.Yol) YolKare(dt, ref istek, ref donus);
        else if (kip == Kip.Serit) SeritKare(dt, ref istek, ref donus);
        Yumusat(ref istek, ref donus);
    }

    private void Yumusat(ref Vector2 istek, ref float donus)
    {
        // Smoothstep of rampa. At rampa 0.2 (0.3 s) outputs are scaled by 0.104, and at 0.5 by
        // 0.5.
        float t = rampa * rampa * (3f - 2f * rampa);
        istek *= t;
        donus *= t;
    }

    private void OzelKare(float dt, ref Vector2 istek, ref float donus)
    {
        Vector2 h = ozel[0];
        // A point counts as done within 0.9, or when Ilerleme reports no approach, so an
        // unreachable point is dropped instead of blocking the list.
        if (Vector2.Distance(P, h) < 0.9f || Ilerleme(dt, -Vector2.Distance(P, h)))
        {
            ozel.RemoveAt(0);
            ilerT = 0f;
            enIyi = float.MaxValue;
            if (ozel.Count == 0) kip = Kip.Plan;
            return;
        }
        Sur(h, dt, ref istek, ref donus);
    }

    private bool Ilerleme(float dt, float deger)
    {
        // Only a gain of more than 0.2 over the best value, or the float.MaxValue sentinel,
        // restarts the timer. Time with donT > 0 is not counted. The method returns true after 2.5
        // s without a gain, or after more than 5 s of hard turning.
        if (deger > enIyi + 0.2f || enIyi > 1e8f) { enIyi = deger; ilerT = 0f; }
        else if (donT <= 0f) ilerT += dt;
        return ilerT > 2.5f || donT > 5f;
    }

    private float BolgeKar(int b, out float dolu)
    {
        Rect r = bolge[b].r;
        float toplam = 0f;
        int n = 0, d = 0;
        // Samples a 1.5 grid starting 0.75 inside the edges and skips unwalkable points. It
        // returns the mean depth, and in dolu the share of samples above 0.03; with no walkable
        // sample both are 0.
        for (float x = r.xMin + 0.75f; x < r.xMax; x += 1.5f)
            for (float y = r.yMin + 0.75f; y < r.yMax; y += 1.5f)
            {
                if (!Harita.Yurunur(x, y)) continue;
                float k = O.pist.DerinlikAt(x, y);
                toplam += k;
                n++;
                if (k > 0.03f) d++;
            }
        dolu = n > 0 ? (float)d / n : 0f;
        return n > 0 ? toplam / n : 0f;
    }

    private float Puan(int b)
    {
        const float enAzDolu = 0.04f;
        float kar = BolgeKar(b, out float dolu);
        if (dolu < enAzDolu) return 0f;
        float uzak = Vector2.Distance(P, bolge[b].r.center);
        // Example: a mean of 0.1, dolu of 0.5 and a centre 45 away give 0.1 × 0.9 / 2 = 0.045. The
        // same region while blacklisted scores 0.00225.
        return kar * (0.4f + dolu) / (1f + uzak / 45f) * (karaListe[b] > 0f ? 0.05f : 1f);
    }

    private void PlanYap()
    {
        int en = -1;
        float enIyi = 0f;
        for (int i = 0; i < bolge.Count; i++)
        {
            float p = Puan(i);
            if (p > enIyi) { enIyi = p; en = i; }
        }
        // No region scored above zero, so the nearest is taken, with blacklisted regions pushed
        // back.
        if (en < 0) en = EnYakinBolge();
        if (en != bolgeNo)
        {
            bolgeTakilma = 0;
            // bolgeTakilma resets only when the region changes, so repeated stalls in one region
            // add up.
            Gunluk.Yaz("Otomatik: bolge " + bolge[en].ad + " (puan " + enIyi.ToString("0.000") + ")");
        }
        bolgeNo = en;
        SeritleriKur(en, false);
        if (serit.Count == 0)
        {
            // A region with no stripe worth driving is blacklisted for 20 s, and planning pauses
            // for 1.5 s.
            karaListe[en] = 20f;
            kip = Kip.Plan;
            bosT = 1.5f;
            return;
        }
        SeritBasinaGec();
    }

    private int EnYakinBolge()
    {
        int enI = 0;
        float enUz = float.MaxValue;
        for (int i = 0; i < bolge.Count; i++)
        {
            float d = Vector2.Distance(P, bolge[i].r.center) + (karaListe[i] > 0f ? 500f : 0f);
            if (d < enUz) { enUz = d; enI = i; }
        }
        return enI;
    }

    private void HediyePlani()
    {
        int en = -1;
        float enIyi = 0f;
        for (int i = 0; i < bolge.Count; i++)
        {
            float p = Puan(i);
            if (p > enIyi) { enIyi = p; en = i; }
        }
        float simdi = bolgeNo >= 0 ? Puan(bolgeNo) : 0f;
        Gunluk.Yaz("Otomatik: hediye karindan sonra yeniden plan" + (hediyeCig ? " (cig)" : "") + ", en iyi " + (en >= 0 ? bolge[en].ad : "-") + ", simdiki " + (bolgeNo >= 0 ? bolge[bolgeNo].ad : "-"));
        // The plan switches only when a different region beats the current one by more than 25%.
        // Otherwise, mid-stripe, the stripes are rebuilt from the current position so those now
        // lacking depth drop out.
        if (en >= 0 && en != bolgeNo && enIyi > simdi * 1.25f)
        {
            kip = Kip.Plan;
            bolgeNo = -1;
        }
        else if (bolgeNo >= 0 && kip == Kip.Serit) SeritleriKur(bolgeNo, true);
    }

    private void SeritleriKur(int b, bool devam)
    {
        serit.Clear();
        seritSira = 0;
        seritGen = G;
        Bolge bl = bolge[b];
        Rect r = bl.r;
        float g = G;
        // Lines are spaced at 0.85 of the width, so neighbouring stripes overlap by 15%. The outer
        // lines sit yay = 0.3 + g/2 inside the edges; g = 1 gives spacing 0.85 and a margin of
        // 0.8.
        float adim = g * 0.85f;
        float yay = 0.3f + g / 2f;
        float cizgi = (bl.xBoyu ? r.yMin : r.xMin) + yay;
        float sonCizgi = (bl.xBoyu ? r.yMax : r.xMax) - yay;
        float baslangic = bl.xBoyu ? r.xMin : r.yMin;
        float bitis = bl.xBoyu ? r.xMax : r.yMax;
        List<float> cizgiler = new List<float>();
        for (float c = cizgi; c <= sonCizgi + 0.001f; c += adim) cizgiler.Add(c);
        // A closing line is added at sonCizgi unless the last stepped line already lies within
        // 0.15 of it.
        if (cizgiler.Count == 0 || cizgiler[cizgiler.Count - 1] < sonCizgi - 0.15f) cizgiler.Add(sonCizgi);
        Vector2 simdiki = P;
        float simdiEnine = bl.xBoyu ? simdiki.y : simdiki.x;
        float simdiBoyuna = bl.xBoyu ? simdiki.x : simdiki.y;
        // Lines are worked from whichever side the player is nearer. The first stripe heads away
        // from the nearer end of the long axis.
        if (Mathf.Abs(simdiEnine - sonCizgi) < Mathf.Abs(simdiEnine - cizgi)) cizgiler.Reverse();
        bool bastanBitise = Mathf.Abs(simdiBoyuna - baslangic) <= Mathf.Abs(simdiBoyuna - bitis);
        foreach (float c in cizgiler)
        {
            float a = baslangic;
            float e = bitis;
            if (bl.agac != 0)
            {
                const float agacR = 3.25f;
                // dik is the stripe edge's distance from the axis through the origin, and ay is
                // the circle's chord half-length plus 2.1. Example: g = 1 and c = 3 give dik 2.5
                // and ay ≈ 2.08 + 2.1 = 4.18; with |c| ≤ 0.5, ay is 5.35.
                float dik = Mathf.Max(0f, Mathf.Abs(c) - g / 2f);
                float ay = (dik < agacR ? Mathf.Sqrt(agacR * agacR - dik * dik) : 0f) + 2f + 0.1f;
                if (bl.agac < 0) e = Mathf.Min(e, -ay);
                else a = Mathf.Max(a, ay);
            }
            Vector2 u1 = bl.xBoyu ? new Vector2(a, c) : new Vector2(c, a);
            Vector2 u2 = bl.xBoyu ? new Vector2(e, c) : new Vector2(c, e);
            Vector2 yon = (u2 - u1).normalized;
            // An end whose point 2.6 beyond is walkable is pushed 0.6 outward, and a blocked end
            // is pulled 2.25 back. The end facing the trimmed circle keeps its trimmed position.
            float acikY = Acik(u2, yon) ? -0.6f : 2.25f;
            float acikA = Acik(u1, -yon) ? -0.6f : 2.25f;
            if (bl.agac > 0) acikA = 0f;
            if (bl.agac < 0) acikY = 0f;
            u1 += yon * acikA;
            u2 -= yon * acikY;
            // Stripes shorter than 2 are skipped without flipping the alternating direction.
            // Stripes dropped for lacking depth still flip it.
            if (Vector2.Dot(u2 - u1, yon) < 2f) continue;
            var cift = bastanBitise ? (u1, u2) : (u2, u1);
            if (SeritteKarVar(cift.Item1, cift.Item2, g)) serit.Add(cift);
            bastanBitise = !bastanBitise;
        }
        // With devam, driving resumes at the stripe whose nearer end is closest, and earlier
        // stripes are dropped. That stripe is reversed if its son end is nearer, and Serit mode
        // starts directly with no path.
        if (devam && serit.Count > 0)
        {
            int en = 0;
            float enUz = float.MaxValue;
            for (int i = 0; i < serit.Count; i++)
            {
                float d = Mathf.Min(Vector2.Distance(simdiki, serit[i].bas), Vector2.Distance(simdiki, serit[i].son));
                if (d < enUz) { enUz = d; en = i; }
            }
            serit.RemoveRange(0, en);
            if (Vector2.Distance(simdiki, serit[0].son) < Vector2.Distance(simdiki, serit[0].bas)) serit[0] = (serit[0].son, serit[0].bas);
            kip = Kip.Serit;
            ilerT = 0f;
            enIyi = float.MaxValue;
            donT = 0f;
        }
        else if (devam) kip = Kip.Plan;
    }

    private void SeritBasinaGec()
    {
        var (bas, son) = serit[seritSira];
        Vector2 yon = (son - bas).normalized;
        yolDeneme = 0;
        // Within 5 of the start, the stripe is joined directly. Otherwise a path is built to a
        // point 1.5 inside the stripe.
        if (Vector2.Distance(P, bas) < 5f)
        {
            kip = Kip.Serit;
            ilerT = 0f;
            enIyi = float.MaxValue;
            donT = 0f;
        }
        else YolaGec(bas + yon * 1.5f);
    }

    private bool Acik(Vector2 uc, Vector2 yon)
    {
        Vector2 n = uc + yon * 2.6f;
        return Harita.Yurunur(n.x, n.y);
    }

    private bool SeritteKarVar(Vector2 a, Vector2 b, float g)
    {
        Vector2 d = b - a;
        float s = d.magnitude;
        if (s < 0.1f) return false;
        d /= s;
        Vector2 n = new Vector2(-d.y, d.x);
        int bulun = 0;
        // Steps 1 unit along the segment at three lateral offsets: centre and ±0.35 g. It returns
        // true at the fourth sample deeper than 0.025, so one or two deep spots do not justify a
        // stripe.
        for (float t = 0f; t <= s; t += 1f)
            foreach (float k in new[] { -g * 0.35f, 0f, g * 0.35f })
            {
                Vector2 p = a + d * t + n * k;
                if (O.pist.DerinlikAt(p.x, p.y) > 0.025f && ++bulun >= 4) return true;
            }
        return false;
    }

    private void YolaGec(Vector2 hedef)
    {
        yol.Clear();
        yolSira = 0;
        // If A* fails, the path is a single straight waypoint to the target.
        if (!YolBul(P, hedef, yol))
        {
            yol.Clear();
            yol.Add(hedef);
        }
        kip = Kip.Yol;
        ilerT = 0f;
        enIyi = float.MaxValue;
        donT = 0f;
    }

    private void YolKare(float dt, ref Vector2 istek, ref float donus)
    {
        Vector2 son = yol[yol.Count - 1];
        float sonaUzak = Vector2.Distance(P, son);
        if (sonaUzak < 2f)
        {
            kip = Kip.Serit;
            ilerT = 0f;
            enIyi = float.MaxValue;
            donT = 0f;
            yolDeneme = 0;
            return;
        }
        while (yolSira < yol.Count - 1 && Vector2.Distance(P, yol[yolSira]) < 2.5f) yolSira++;
        Sur(yol[yolSira], dt, ref istek, ref donus);
        // Progress is the negative remaining path length, so Ilerleme sees it rise as the route
        // shortens.
        float kalan = Vector2.Distance(P, yol[yolSira]);
        for (int i = yolSira + 1; i < yol.Count; i++) kalan += Vector2.Distance(yol[i - 1], yol[i]);
        if (Ilerleme(dt, -kalan))
        {
            // When stalled within 5 of the end, the stripe starts anyway. Farther away, the path
            // is rebuilt once (yolDeneme goes from 0 to 1), and a second stall calls Takildi.
            if (sonaUzak < 5f)
            {
                kip = Kip.Serit;
                ilerT = 0f;
                enIyi = float.MaxValue;
                donT = 0f;
            }
            else if (yolDeneme++ < 1)
            {
                Gunluk.Yaz("Otomatik: yol yeniden kuruldu " + O.oyuncu.ToString("0.0"));
                YolaGec(son);
                yolDeneme = 1;
            }
            else Takildi("yol");
        }
    }

    private void SeritKare(float dt, ref Vector2 istek, ref float donus)
    {
        if (seritSira >= serit.Count)
        {
            kip = Kip.Plan;
            return;
        }
        var (bas, son) = serit[seritSira];
        Vector2 fark = son - bas;
        float s = fark.magnitude;
        Vector2 d = fark / s;
        // i is the player's projection along the stripe. The stripe counts as done 0.35 short of
        // son.
        float i = Vector2.Dot(P - bas, d);
        if (i >= s - 0.35f)
        {
            SeritBitti();
            return;
        }
        // Aims 3 ahead of the projection, clamped to the stripe, so the player is pulled back onto
        // the line. Example: s = 20 and i = 18.5 put the target at son.
        Vector2 h = bas + d * Mathf.Clamp(Mathf.Max(i, 0f) + 3f, 0f, s);
        Sur(h, dt, ref istek, ref donus);
        if (Ilerleme(dt, i))
        {
            // A stall past 60% of the stripe counts as finished rather than stuck.
            if (i > s * 0.6f) SeritBitti();
            else Takildi("serit");
        }
    }

    private void SeritBitti()
    {
        seritSira++;
        ilerT = 0f;
        enIyi = float.MaxValue;
        donT = 0f;
        while (seritSira < serit.Count && !SeritteKarVar(serit[seritSira].bas, serit[seritSira].son, G)) seritSira++;
        if (seritSira >= serit.Count) kip = Kip.Plan;
        else SeritBasinaGec();
    }

    private void Takildi(string nerede)
    {
        TakilmaSayisi++;
        takilma++;
        bolgeTakilma++;
        Gunluk.Yaz("Otomatik: TAKILDI (" + nerede + ") " + Durum + " oyuncu " + O.oyuncu.ToString("0.0"));
        ilerT = 0f;
        enIyi = float.MaxValue;
        donT = 0f;
        yolDeneme = 0;
        // A third stall in the same region blacklists it for 30 s and forces a new plan.
        // Otherwise, in Serit mode the current stripe is abandoned for the next one; in any other
        // mode the planner runs again.
        if (bolgeTakilma >= 3 && bolgeNo >= 0)
        {
            karaListe[bolgeNo] = 30f;
            bolgeNo = -1;
            kip = Kip.Plan;
        }
        else if (kip == Kip.Serit) SeritBitti();
        else kip = Kip.Plan;
    }

    private void Sur(Vector2 h, float dt, ref Vector2 istek, ref float donus)
    {
        const float hiz = 3f;
        Vector2 fark = h - P;
        float hedef = Mathf.Atan2(fark.x, fark.y) * Mathf.Rad2Deg;
        // Beyond 75° off target, the player backs at 0.3 with turns capped at 85°/s. From 25° to
        // 75° it creeps at 0.45 with 65°/s. Within 25° it goes full ahead with 45°/s and clears
        // donT.
        float aci = Mathf.DeltaAngle(O.yon, hedef);
        float a = Mathf.Abs(aci);
        float azami;
        if (a > 75f)
        {
            istek.y = -0.3f;
            azami = 85f;
            donT += dt;
        }
        else if (a > 25f)
        {
            istek.y = 0.45f;
            azami = 65f;
            donT += dt;
        }
        else
        {
            istek.y = 1f;
            azami = 45f;
            donT = 0f;
        }
        // The turn is 3 times the error per second, under that cap. Example: 30° off at dt 0.02
        // gives min(1.8, 1.3) = 1.3°.
        donus = Mathf.Sign(aci) * Mathf.Min(a * hiz * dt, azami * dt);
    }

    private bool YolBul(Vector2 bas, Vector2 son, List<Vector2> cikti)
    {
        // A* over the serbest grid with 8 neighbours per cell. Points outside the grid fail the
        // search.
        if (!Hucre(bas, out int i1, out int j1) || !Hucre(son, out int i2, out int j2)) return false;
        if (gMal == null)
        {
            gMal = new float[N * N];
            fMal = new float[N * N];
            once = new int[N * N];
            durumA = new byte[N * N];
        }
        int bas0 = EnYakinSerbest(i1, j1);
        int son0 = EnYakinSerbest(i2, j2);
        if (bas0 < 0 || son0 < 0) return false;
        // Only durumA is cleared per search (0 unseen, 1 open, 2 closed). gMal, fMal and once are
        // read only for cells this search marked.
        System.Array.Clear(durumA, 0, durumA.Length);
        acikL.Clear();
        gMal[bas0] = 0f;
        fMal[bas0] = Sezgi(bas0, son0);
        once[bas0] = -1;
        durumA[bas0] = 1;
        acikL.Add(bas0);
        int adim = 0;
        // Expansions are capped at 40000. Each step scans the open list linearly for the lowest f,
        // and removes it by swapping in the last entry.
        while (acikL.Count > 0 && adim++ < 40000)
        {
            int en = 0;
            for (int k = 1; k < acikL.Count; k++)
                if (fMal[acikL[k]] < fMal[acikL[en]]) en = k;
            int c = acikL[en];
            acikL[en] = acikL[acikL.Count - 1];
            acikL.RemoveAt(acikL.Count - 1);
            if (c == son0) break;
            durumA[c] = 2;
            int ci = c % N, cj = c / N;
            for (int dj = -1; dj <= 1; dj++)
                for (int di = -1; di <= 1; di++)
                {
                    if (di == 0 && dj == 0) continue;
                    int ni = ci + di, nj = cj + dj;
                    if (ni < 0 || nj < 0 || ni >= N || nj >= N) continue;
                    int n = nj * N + ni;
                    if (!serbest[n] || durumA[n] == 2) continue;
                    // A diagonal move needs both orthogonal neighbours free, so the path never
                    // cuts a blocked corner.
                    if (di != 0 && dj != 0 && !(serbest[cj * N + ni] && serbest[nj * N + ci])) continue;
                    float yeniG = gMal[c] + (di != 0 && dj != 0 ? 1.414f : 1f);
                    if (durumA[n] == 1 && yeniG >= gMal[n]) continue;
                    gMal[n] = yeniG;
                    fMal[n] = yeniG + Sezgi(n, son0);
                    once[n] = c;
                    if (durumA[n] != 1) { durumA[n] = 1; acikL.Add(n); }
                }
        }
        if (durumA[son0] == 0) return false;
        var ham = new List<Vector2>();
        int k2 = son0;
        while (k2 >= 0)
        {
            ham.Add(HucreMerkez(k2 % N, k2 / N));
            k2 = once[k2];
        }
        ham.Reverse();
        // The last cell centre is replaced by the exact target.
        ham[ham.Count - 1] = son;
        cikti.Clear();
        Vector2 onc = bas;
        // From the current anchor, starting at the real start position, the path jumps to the
        // farthest later point with a clear grid line, else to the next point. The start cell
        // itself is never output.
        for (int i = 0; i < ham.Count - 1; )
        {
            int j = i + 1;
            for (int k = ham.Count - 1; k > i + 1; k--)
                if (Gorunur(onc, ham[k]))
                {
                    j = k;
                    break;
                }
            cikti.Add(ham[j]);
            onc = ham[j];
            i = j;
        }
        // Start and end in the same cell leave no segment, so the target alone is output.
        if (cikti.Count == 0) cikti.Add(son);
        return true;
    }

    private float Sezgi(int a, int b)
    {
        // Octile distance: 3 across and 1 up gives 3.414, the cost of 2 straight moves plus 1
        // diagonal.
        int dx = Mathf.Abs(a % N - b % N), dy = Mathf.Abs(a / N - b / N);
        return Mathf.Max(dx, dy) + 0.414f * Mathf.Min(dx, dy);
    }

    private int EnYakinSerbest(int i, int j)
    {
        // Grows squares up to radius 5 and scans each whole square row by row. It returns the
        // first free cell found, which may not be the closest at that radius, and -1 if none is
        // found.
        for (int yaricap = 0; yaricap < 6; yaricap++)
            for (int dj = -yaricap; dj <= yaricap; dj++)
                for (int di = -yaricap; di <= yaricap; di++)
                {
                    int ni = i + di, nj = j + dj;
                    if (ni >= 0 && nj >= 0 && ni < N && nj < N && serbest[nj * N + ni]) return nj * N + ni;
                }
        return -1;
    }

    private bool Gorunur(Vector2 a, Vector2 b)
    {
        float s = Vector2.Distance(a, b);
        // Samples the segment every 0.5 from a against the free grid.
        for (float t = 0f; t <= s; t += 0.5f)
            if (!Serbest(Vector2.Lerp(a, b, t / Mathf.Max(s, 1e-4f)))) return false;
        return true;
    }
}
