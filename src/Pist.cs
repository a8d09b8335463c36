/*
 * Keeps a 3000 × 3000 grid of 16-bit snow depths over the walkable area and edits it in place:
 * blade scraping (Siyir), piling (Biriktir), local and global melting, refilling toward per-cell
 * targets, local refills and a travelling avalanche front. Each method that changes d adjusts
 * toplam by exactly what it changed, and passes its touched box to Kirlet so the affected 5 m
 * tiles join kirliListe. Yerles only moves snow between neighbours, so it leaves the sum
 * unchanged. Each LateUpdate first smooths steep steps near yerlesMerkez, then uploads up to
 * YUKLE_KARE queued tiles into the depth texture. Kur must build the arrays before any of this
 * runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// KAR PİSTİ — yürünebilir alan üzerinde 5 cm'lik kar derinliği ızgarası.
/// Sıyırma, biriktirme, eritme, doldurma ve çığ cephesi burada işlenir;
/// değişen karolar her karede derinlik dokusuna yüklenir.
/// </summary>
public partial class Pist : MonoBehaviour
{
    public const float HUCRE = 0.05f;      // m — 5 cm
    /// <summary>
    /// A stored value v means v / TAM * OLCEK metres, so one unit is about 0.015 mm and the 0.8 m
    /// cap TAVAN is about 52428 units.
    /// </summary>
    public const float OLCEK = 1f;         // u16 tam aralığı = 1 m
    /// <summary>
    /// With HUCRE this gives NX = NZ = 3000 cells per side in Kur, and grid index i maps to world x
    /// = i * HUCRE − YARI.
    /// </summary>
    public const float YARI = 75f;         // m — pist merkezden ±75 m
    /// <summary>
    /// 3000 / 100 gives a 30 × 30 tile grid; tile k starts at cell column (k % KX) * KARO and row
    /// (k / KX) * KARO.
    /// </summary>
    public const int KARO = 100;           // doldurma/yükleme karosu (5×5 m)

    // Derinlik tavanı [m].
    public const float TAVAN = 0.8f;

    private const float TAM = 65535f;

    public int NX, NZ;
    /// <summary>
    /// Row-major: cell (i, j) is d[j * NX + i], with j running along world z.
    /// </summary>
    public ushort[] d;               // kar derinliği (u16, TAM = OLCEK m)
    /// <summary>
    /// Read as an index into hedefLut and tumsekSay after adding 100.
    /// </summary>
    private sbyte[] tumsek;          // tümsek ölçüsü [−100,100] %
    /// <summary>
    /// Holds 60–255 after Kur; Erit divides it by 200 and DoldurYerel by 255 to vary per-cell
    /// rates.
    /// </summary>
    private byte[] gurultu;          // ayrıntı gürültüsü
    /// <summary>
    /// Non-zero for walkable cells; fills, piling, the avalanche and settling skip cells where it
    /// is zero.
    /// </summary>
    private byte[] maske;            // pistte mi
    public long toplam;              // anlık kar toplamı
    /// <summary>
    /// Sum of Hedef over every masked cell, rebuilt by KatmanKur; Oran compares toplam against it.
    /// </summary>
    public long tamToplam;           // hedef derinlikteki kar toplamı
    public long maskeHucre;          // pist alanı (hücre)

    Texture2D tex;
    /// <summary>
    /// Target depth in units for each bump value −100..100, stored at index value + 100.
    /// </summary>
    readonly ushort[] hedefLut = new ushort[201];
    /// <summary>
    /// Histogram of bump values over masked cells, so KatmanKur can total the targets without
    /// scanning the grid.
    /// </summary>
    readonly long[] tumsekSay = new long[201];
    /// <summary>
    /// TAVAN in units, set in Kur; fills and piling never raise a cell above it.
    /// </summary>
    int tavanB;
    public float katmanDerinlik = 0.30f;   // m — 30 cm

    int KX, KZ;                // doldurma/yükleme karoları (5×5 m)
    /// <summary>
    /// A tile is active when it holds at least one masked cell; karoKirli keeps a tile from being
    /// queued twice before Yukle drains it.
    /// </summary>
    bool[] karoAktif, karoKirli;
    /// <summary>
    /// Indices of the active tiles, in the order the YAY-frame slices walk them.
    /// </summary>
    int[] aktifKarolar;
    readonly List<int> kirliListe = new List<int>(512);

    MeshFilter[] karoAg;
    int[] karoLod;
    Mesh[] lodAg;
    Texture2D[] tampon;
    ushort[] tamponVeri;
    const int YUKLE_KARE = 64;       // karede en çok yüklenen karo

    // sıyırma şevi
    public const float EGIM = 1.1f;
    /// <summary>
    /// Siyir stretches the forward axis by EGIM_ON / EGIM, so the bank left beside the blade has
    /// slope EGIM and the one along the travel direction has slope EGIM_ON.
    /// </summary>
    public const float EGIM_ON = 5f;
    /// <summary>
    /// Width in metres of the rounded foot of the bank in Sinir.
    /// </summary>
    const float DIP = 0.07f;
    /// <summary>
    /// Margin in metres added around the blade points' box; cells beyond it are not reshaped.
    /// </summary>
    const float PAY = 0.55f;
    const int YAY = 6;               // toplu işler kaç kareye yayılır
    /// <summary>
    /// Which of the YAY slices YayKarolari hands out next.
    /// </summary>
    int yaySira;

    // koruma kapsülü
    Vector2 kA, kB;
    /// <summary>
    /// Capsule radius; kA, kB and kR only matter while kVar is set, since KorumaCarpan returns 1
    /// otherwise.
    /// </summary>
    float kR;
    bool kVar;
    /// <summary>
    /// Consecutive Doldur calls that added nothing; DolumBitti reads it.
    /// </summary>
    int bosDoldur;

    // çığ
    ushort[] cigEk;
    /// <summary>
    /// cigEk holds how many units the current avalanche has added to each cell, so later frames
    /// apply only the difference; cigKilit marks cells scraped during the avalanche, which it then
    /// leaves alone.
    /// </summary>
    byte[] cigKilit;
    bool cigVar;
    /// <summary>
    /// cigOn is the front's distance in metres from the start edge, cigA the layer scale found in
    /// CigBaslat, cigL the travel length.
    /// </summary>
    float cigOn, cigA, cigL;
    /// <summary>
    /// 0 means the front moves along x, 1 along z; cigYon is +1 or −1 along that axis.
    /// </summary>
    int cigEksen;
    float cigYon;
    /// <summary>
    /// Metres behind the front over which the deposited layer grows to full thickness.
    /// </summary>
    const float CIG_DOLMA = 3f;
    /// <summary>
    /// Player position measured from the start edge along the travel axis.
    /// </summary>
    float cigOyuncuA;
    float cigHiz = 11f;
    /// <summary>
    /// Masked cells per column and per row, used to weight the avalanche volume.
    /// </summary>
    int[] sutunSay, satirSay;

    /// <summary>
    /// Largest depth step between neighbour cells in metres per metre; Yerles turns it into 0.06 m
    /// per cell.
    /// </summary>
    public const float YERLES_EGIM = 1.2f;
    /// <summary>
    /// Centre of settling, and the player reference for the avalanche speed; it is assigned from
    /// outside this class.
    /// </summary>
    public Vector3 yerlesMerkez;
    /// <summary>
    /// Row where the next Yerles slice starts.
    /// </summary>
    int yerlesSatir;

    /// <summary>
    /// Static scratch arrays shared by all instances: Siyir fills donus, and DisBukey sorts into
    /// sirali and writes hull, so at most 12 blade points fit.
    /// </summary>
    static readonly Vector2[] hull = new Vector2[24];
    static readonly Vector2[] sirali = new Vector2[12];
    static readonly Vector2[] donus = new Vector2[12];

    /// <summary>
    /// Pist area in square metres; e.g. 160000 masked cells give 400 m².
    /// </summary>
    public float Alan => maskeHucre * HUCRE * HUCRE;

    // dünya = index * HUCRE + Min
    public static Vector2 Min => new Vector2(-YARI, -YARI);
    /// <summary>
    /// Cubic metres per depth unit in one cell: 0.0025 m² × 1/65535 m, about 3.8e-8.
    /// </summary>
    public double HucreHacim => HUCRE * HUCRE * OLCEK / TAM;
    public double Hacim => toplam * HucreHacim;
    public double TamHacim => tamToplam * HucreHacim;
    /// <summary>
    /// Fraction of the target snow present; 0 until KatmanKur gives a positive tamToplam.
    /// </summary>
    public float Oran => tamToplam > 0 ? (float)toplam / tamToplam : 0;

    // Kutu içindeki aktif karoları yükleme listesine ekle.
    void Kirlet(int i0, int i1, int j0, int j1)
    {
        // The cell box is padded by two cells before converting to tiles, so a change within two
        // cells of a tile border also requeues the neighbouring tile; e.g. cells 150–160 give tile
        // column 1 only, while 98–160 reach columns 0 and 1.
        int kx0 = Mathf.Max(0, (i0 - 2) / KARO);
        int kx1 = Mathf.Min(KX - 1, (i1 + 2) / KARO);
        int kz0 = Mathf.Max(0, (j0 - 2) / KARO);
        int kz1 = Mathf.Min(KZ - 1, (j1 + 2) / KARO);
        for (int kz = kz0; kz <= kz1; kz++)
            for (int kx = kx0; kx <= kx1; kx++)
            {
                int k = kz * KX + kx;
                // Inactive tiles have no mesh and are never queued, and a tile already queued is
                // not added twice.
                if (karoAktif[k] && !karoKirli[k])
                {
                    karoKirli[k] = true;
                    kirliListe.Add(k);
                }
            }
    }

    // Zarftan uzaklığa göre bırakılan derinlik [m]: dipte yumuşak, sonra doğrusal.
    static float Sinir(float s)
    {
        // Inside or on the hull nothing remains.
        if (s <= 0f) return 0f;
        // Quadratic foot: the slope rises from 0 to EGIM over DIP, and at s = DIP both pieces give
        // 0.0385 m with equal slope.
        if (s < DIP) return EGIM * s * s / (2f * DIP);
        // Example: s = 0.5 m leaves 1.1 × 0.465 ≈ 0.51 m.
        return EGIM * (s - DIP / 2f);
    }

    // Bıçak noktalarının dışbükey zarfı içinde kar sıyrılır; dışında şevli bırakılır.
    public long Siyir(Vector2[] noktalar, int adet, Vector2 ileri)
    {
        // A zero forward vector falls back to +z.
        if (ileri.sqrMagnitude < 1e-6f) ileri = Vector2.up;
        else ileri.Normalize();
        // ger ≈ 3.55; adding dot(p, ileri) * ger along ileri scales forward coordinates by EGIM_ON
        // / EGIM ≈ 4.55, so Sinir's slope of 1.1 in the stretched space becomes 5 per world metre
        // along ileri, while the side slope stays 1.1.
        float ger = EGIM_ON / EGIM - 1f;   // ileri yönde germe

        // The box uses the unstretched points; only the hull and the per-cell tests use stretched
        // positions.
        float minX = 1e9f, maxX = -1e9f, minZ = 1e9f, maxZ = -1e9f;
        for (int n = 0; n < adet; n++)
        {
            Vector2 p = noktalar[n];
            minX = Mathf.Min(minX, p.x);
            maxX = Mathf.Max(maxX, p.x);
            minZ = Mathf.Min(minZ, p.y);
            maxZ = Mathf.Max(maxZ, p.y);
            donus[n] = p + ileri * (Vector2.Dot(p, ileri) * ger);
        }
        // adet must not exceed 12, the size of donus and sirali.
        int kose = DisBukey(donus, adet);
        // Fewer than three hull corners (one point, two points or a line) scrape nothing.
        if (kose < 3) return 0;

        // Cell box around the points, widened by PAY and clamped to the grid.
        int x0 = Mathf.Max(0, Mathf.FloorToInt((minX - PAY - Min.x) / HUCRE));
        int x1 = Mathf.Min(NX - 1, Mathf.CeilToInt((maxX + PAY - Min.x) / HUCRE));
        int z0 = Mathf.Max(0, Mathf.FloorToInt((minZ - PAY - Min.y) / HUCRE));
        int z1 = Mathf.Min(NZ - 1, Mathf.CeilToInt((maxZ + PAY - Min.y) / HUCRE));

        long siyrilan = 0;
        for (int z = z0; z <= z1; z++)
        {
            float wz = Min.y + z * HUCRE;
            int satir = z * NX;
            for (int x = x0; x <= x1; x++)
            {
                int k = satir + x;
                int eski = d[k];
                // Empty cells cannot be lowered.
                if (eski == 0) continue;

                float wx = Min.x + x * HUCRE;
                // The cell is stretched the same way as the blade points, so the hull test runs in
                // one space.
                float uz = (wx * ileri.x + wz * ileri.y) * ger;
                float px = wx + ileri.x * uz, pz = wz + ileri.y * uz;

                // zarfa işaretli uzaklık
                float isaretli = -1e9f;
                // The hull is counter-clockwise, so s is negative left of an edge; the largest s
                // is minus the distance to the nearest edge inside, and a lower bound of the true
                // distance outside.
                for (int e = 0; e < kose; e++)
                {
                    Vector2 a = hull[e], b = hull[(e + 1) % kose];
                    float ex = b.x - a.x, ez = b.y - a.y;
                    float boy = Mathf.Sqrt(ex * ex + ez * ez);
                    // Zero-length edges are skipped.
                    if (boy < 1e-6f) continue;
                    float s = ((px - a.x) * ez - (pz - a.y) * ex) / boy;
                    if (s > isaretli) isaretli = s;
                }
                // Sinir never decreases, so a cell no deeper than the bound for this lower
                // distance is also no deeper than for the true distance, and the costlier
                // nearest-segment pass is skipped.
                if (eski <= Sinir(isaretli) * TAM) continue;

                float mesafe = isaretli;
                // Outside, the exact distance is the smallest distance to any hull segment, found
                // by clamping the projection parameter t to the segment.
                if (isaretli > 0f)
                {
                    float enYakin = 1e9f;
                    for (int e = 0; e < kose; e++)
                    {
                        Vector2 a = hull[e], b = hull[(e + 1) % kose];
                        float ex = b.x - a.x, ez = b.y - a.y;
                        float dx = px - a.x, dz = pz - a.y;
                        float t = Mathf.Clamp01((dx * ex + dz * ez) / Mathf.Max(1e-9f, ex * ex + ez * ez));
                        float rx = dx - ex * t, rz = dz - ez * t;
                        float m2 = rx * rx + rz * rz;
                        if (m2 < enYakin) enYakin = m2;
                    }
                    mesafe = Mathf.Sqrt(enYakin);
                }
                // Inside, mesafe ≤ 0 gives 0 and the cell is cleared; outside, the bank profile is
                // written only where it lowers the cell.
                int yeni = Mathf.Min(65535, Mathf.RoundToInt(Sinir(mesafe) * TAM));
                if (eski > yeni)
                {
                    d[k] = (ushort)yeni;
                    siyrilan += eski - yeni;
                    // Scraped cells are locked so CigKare will not refill them.
                    if (cigVar) cigKilit[k] = 1;
                }
            }
        }
        // The total drops by the removed units, and the tiles under the whole padded box are
        // queued.
        if (siyrilan > 0)
        {
            toplam -= siyrilan;
            Kirlet(x0, x1, z0, z1);
        }
        return siyrilan;
    }

    // Monoton zincir; köşe sayısını döndürür, zarf hull[] içinde.
    static int DisBukey(Vector2[] p, int n)
    {
        // Insertion sort of the copy by x, then y; cheap for 12 points at most.
        Vector2[] s = sirali;
        Array.Copy(p, s, n);
        for (int i = 1; i < n; i++)
        {
            Vector2 x = s[i];
            int j = i - 1;
            while (j >= 0 && (s[j].x > x.x || s[j].x == x.x && s[j].y > x.y))
            {
                s[j + 1] = s[j];
                j--;
            }
            s[j + 1] = x;
        }

        // Monotone chain: lower hull left to right, then upper hull right to left, popping any
        // point that does not make a strict left turn, so collinear points are dropped and the
        // result is counter-clockwise.
        int h = 0;
        for (int i = 0; i < n; i++)
        {
            while (h >= 2 && Capraz(hull[h - 2], hull[h - 1], s[i]) <= 0f) h--;
            hull[h++] = s[i];
        }
        // alt keeps the upper pass from popping into the finished lower hull.
        int alt = h + 1;
        for (int i = n - 2; i >= 0; i--)
        {
            while (h >= alt && Capraz(hull[h - 2], hull[h - 1], s[i]) <= 0f) h--;
            hull[h++] = s[i];
        }
        // The first point is appended again at the end, so h − 1 is the corner count; two distinct
        // points give 2.
        return h - 1;
    }

    /// <summary>
    /// Z of the 2D cross product (a − o) × (b − o); positive when o → a → b turns left.
    /// </summary>
    static float Capraz(Vector2 o, Vector2 a, Vector2 b)
    {
        return (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);
    }

    // Bıçak önüne kar yığ; iki geçiş: önce istek, sonra hacimB'ye oranla ekleme.
    public long Biriktir(Vector2 o, Vector2 f, Vector2 r, float a0, float a1, float yari, float yanYumusak,
                         float us, float taban, float tepe, long hacimB)
    {
        // hacimB is a budget in depth units, the same units as d and toplam.
        if (hacimB <= 0) return 0;

        float minX = 1e9f, maxX = -1e9f, minZ = 1e9f, maxZ = -1e9f;
        // Corners of the rectangle a0..a1 along f and ±yari along r around o, used only for the
        // cell box.
        for (int q = 0; q < 4; q++)
        {
            Vector2 kose = o + f * ((q & 1) == 0 ? a0 : a1) + r * ((q & 2) == 0 ? -yari : yari);
            minX = Mathf.Min(minX, kose.x);
            maxX = Mathf.Max(maxX, kose.x);
            minZ = Mathf.Min(minZ, kose.y);
            maxZ = Mathf.Max(maxZ, kose.y);
        }
        int x0 = Mathf.Max(0, Mathf.FloorToInt((minX - Min.x) / HUCRE));
        int x1 = Mathf.Min(NX - 1, Mathf.CeilToInt((maxX - Min.x) / HUCRE));
        int z0 = Mathf.Max(0, Mathf.FloorToInt((minZ - Min.y) / HUCRE));
        int z1 = Mathf.Min(NZ - 1, Mathf.CeilToInt((maxZ - Min.y) / HUCRE));
        // Nothing when the rectangle lies wholly off the grid.
        if (x0 > x1 || z0 > z1) return 0;

        Vector2 orta = o + f * ((a0 + a1) * 0.5f);
        int ox = Mathf.Clamp(Mathf.RoundToInt((orta.x - Min.x) / HUCRE), 0, NX - 1);
        int oz = Mathf.Clamp(Mathf.RoundToInt((orta.y - Min.y) / HUCRE), 0, NZ - 1);
        // Target depth in metres at the cell nearest the rectangle centre.
        float ortaHedef = Hedef(oz * NX + ox) * OLCEK / TAM;
        // olcek turns each cell's target units into metres, scaled so the centre cell would sit at
        // taban while the bump pattern is kept; e.g. taban 0.45 over a 0.30 m centre target scales
        // every target by 1.5. The ratio is held to 0.2–3, and below 5 mm the flat taban is used.
        float olcek = ortaHedef > 0.005f ? Mathf.Clamp(taban / ortaHedef, 0.2f, 3f) * OLCEK / TAM : 0f;

        long istek = 0;
        // Pass 0 only sums what every cell wants; pass 1 adds each cell's share pay = min(1,
        // hacimB / istek), so the total added is about min(hacimB, istek). Example: istek 10000
        // and hacimB 4000 give each cell 40 % of its gap.
        for (int gec = 0; gec < 2; gec++)
        {
            double pay = gec == 1 ? Math.Min(1d, (double)hacimB / Math.Max(1L, istek)) : 0d;
            long eklenen = 0;
            for (int z = z0; z <= z1; z++)
            {
                float rz = Min.y + z * HUCRE - o.y;
                int satir = z * NX;
                for (int x = x0; x <= x1; x++)
                {
                    int k = satir + x;
                    if (maske[k] == 0) continue;
                    float rx = Min.x + x * HUCRE - o.x;
                    // Cell offset from o projected on f and r; cells outside the rectangle are
                    // skipped.
                    float boyuna = rx * f.x + rz * f.y;
                    float enine = rx * r.x + rz * r.y;
                    if (boyuna < a0 || boyuna > a1) continue;
                    float yan = Mathf.Abs(enine);
                    if (yan > yari) continue;

                    // t runs from 0 at a0 to 1 at a1.
                    float t = (boyuna - a0) / (a1 - a0);
                    float profil;
                    // Negative us: smoothstep ramps up over the first 30 % and down over the last
                    // 30 %, flat at 1 between.
                    if (us < 0f)
                    {
                        float g1 = Mathf.Clamp01(t / 0.3f);
                        float g2 = Mathf.Clamp01((1f - t) / 0.3f);
                        profil = g1 * g1 * (3f - 2f * g1) * g2 * g2 * (3f - 2f * g2);
                    }
                    else
                    {
                        // Otherwise a power fall-off (1 − t)^us, starting at 35 % at t = 0 and
                        // meeting the full curve near t = 0.11.
                        profil = Mathf.Pow(1f - t, us) * Mathf.Clamp01(t * 6f + 0.35f);
                    }
                    // Side fade: smoothstep from 0 at the rectangle edge to 1 at yanYumusak inside
                    // it.
                    float kenar = Mathf.Clamp01((yari - yan) / Mathf.Max(0.01f, yanYumusak));
                    kenar = kenar * kenar * (3f - 2f * kenar);

                    // Gap between the wanted depth, capped at tavanB, and the current one; cells
                    // already at or above it take nothing.
                    int fark = Mathf.Min(tavanB, Mathf.RoundToInt(
                        ((olcek > 0f ? Hedef(k) * olcek : taban) + tepe * profil * kenar) / OLCEK * TAM)) - d[k];
                    if (fark <= 0) continue;
                    if (gec == 0)
                    {
                        istek += fark;
                    }
                    else
                    {
                        // Rounded to nearest; ek is at most fark because pay ≤ 1.
                        int ek = (int)(fark * pay + 0.5);
                        if (ek > 0)
                        {
                            d[k] = (ushort)(d[k] + ek);
                            eklenen += ek;
                        }
                    }
                }
            }
            // Nothing wanted means nothing to add.
            if (gec == 0 && istek == 0) return 0;
            if (gec == 1)
            {
                if (eklenen > 0)
                {
                    toplam += eklenen;
                    Kirlet(x0, x1, z0, z1);
                }
                return eklenen;
            }
        }
        return 0;
    }

    public float DerinlikAt(float x, float z)
    {
        // Reads the nearest cell; points outside the grid give 0.
        int i = Mathf.RoundToInt((x - Min.x) / HUCRE);
        int j = Mathf.RoundToInt((z - Min.y) / HUCRE);
        if (i < 0 || j < 0 || i >= NX || j >= NZ) return 0f;
        return d[j * NX + i] * OLCEK / TAM;
    }

    public bool Karli(float x, float z)
    {
        // True only when the nearest cell is inside the grid and on the mask.
        int i = Mathf.RoundToInt((x - Min.x) / HUCRE);
        int j = Mathf.RoundToInt((z - Min.y) / HUCRE);
        return i >= 0 && j >= 0 && i < NX && j < NZ && maske[j * NX + i] != 0;
    }

    // Daire içinde, merkeze yakın ve gürültüye göre eritir.
    public long Erit(Vector3 p, float r, float hizMs, float dt)
    {
        // Circle centre and radius in cell units.
        float cx = (p.x - Min.x) / HUCRE;
        float cz = (p.z - Min.y) / HUCRE;
        float cr = r / HUCRE;
        int x0 = Mathf.Max(0, Mathf.FloorToInt(cx - cr));
        int x1 = Mathf.Min(NX - 1, Mathf.CeilToInt(cx + cr));
        int z0 = Mathf.Max(0, Mathf.FloorToInt(cz - cr));
        int z1 = Mathf.Min(NZ - 1, Mathf.CeilToInt(cz + cr));
        // Full-rate loss this frame, in units.
        float miktar = hizMs * dt / OLCEK * TAM;
        float ters = 1f / (cr * cr);

        long eriyen = 0;
        for (int z = z0; z <= z1; z++)
            for (int x = x0; x <= x1; x++)
            {
                float dx = x - cx, dz = z - cz;
                // u is squared distance over squared radius: 0 at the centre, 1 at the rim.
                float u = (dx * dx + dz * dz) * ters;
                if (u >= 1f) continue;
                int k = z * NX + x;
                if (d[k] == 0) continue;
                // gurultu 60–255 gives 0.3–1.275, so melting is patchy.
                float gz = gurultu[k] / 200f;
                // The weight saturates at 1 near the centre; e.g. u = 0.6 with gz = 1 gives 0.88.
                float w = Mathf.Clamp01((1f - u) * 2.2f * gz);
                // At least one unit is taken where the weight passes 0.02, so a tiny dt still
                // melts something.
                int azal = Mathf.Max(w > 0.02f ? 1 : 0, Mathf.RoundToInt(miktar * w));
                int yeni = Mathf.Max(0, d[k] - azal);
                eriyen += d[k] - yeni;
                d[k] = (ushort)yeni;
            }
        if (eriyen > 0)
        {
            toplam -= eriyen;
            Kirlet(x0, x1, z0, z1);
        }
        return eriyen;
    }

    // Aktif karoların sıradaki dilimi (YAY karede bir tur).
    int[] YayKarolari(out int bas, out int son)
    {
        // Example: 700 active tiles give slices of 117, the last being 585–700; with fewer tiles
        // than YAY some slices are empty.
        int adet = aktifKarolar.Length;
        int dilim = (adet + YAY - 1) / YAY;
        bas = yaySira * dilim;
        son = Mathf.Min(adet, bas + dilim);
        yaySira = (yaySira + 1) % YAY;
        return aktifKarolar;
    }

    public long HepsiniErit(float hizMs, float dt)
    {
        // Each tile is visited once every YAY calls, so its step is YAY frames' worth; e.g. 0.01
        // m/s at dt 0.016 gives about 63 units, and never less than 1.
        int azal = Mathf.Max(1, Mathf.RoundToInt(hizMs * dt * YAY / OLCEK * TAM));
        long eriyen = 0;
        int[] karolar = YayKarolari(out int bas, out int son);
        for (int s = bas; s < son; s++)
        {
            int k = karolar[s];
            int kx = k % KX, kz = k / KX;
            bool degisti = false;
            int z0 = kz * KARO, z1 = Mathf.Min(NZ, z0 + KARO);
            int x0 = kx * KARO, x1 = Mathf.Min(NX, x0 + KARO);
            for (int z = z0; z < z1; z++)
            {
                int satir = z * NX;
                for (int x = x0; x < x1; x++)
                {
                    int i = satir + x;
                    int eski = d[i];
                    if (eski == 0) continue;
                    // Clamped at zero; every non-empty cell in the tile melts, masked or not.
                    int yeni = eski > azal ? eski - azal : 0;
                    d[i] = (ushort)yeni;
                    eriyen += eski - yeni;
                    degisti = true;
                }
            }
            if (degisti) Kirlet(x0, x1 - 1, z0, z1 - 1);
        }
        toplam -= eriyen;
        return eriyen;
    }

    // a–b doğrusu çevresinde r yarıçaplı kapsülde doldurma bastırılır.
    public void Koruma(Vector3 a, Vector3 b, float r)
    {
        // Only x and z are kept; Doldur, DoldurYerel and CigKare scale their additions by
        // KorumaCarpan until KorumaYok is called.
        kA = new Vector2(a.x, a.z);
        kB = new Vector2(b.x, b.z);
        kR = r;
        kVar = true;
    }

    public void KorumaYok()
    {
        kVar = false;
    }

    float KorumaCarpan(float x, float z)
    {
        if (!kVar) return 1f;
        Vector2 p = new Vector2(x, z);
        Vector2 ab = kB - kA;
        // Nearest point on segment a–b; a zero-length segment becomes a circle around kA.
        float t = Mathf.Clamp01(Vector2.Dot(p - kA, ab) / Mathf.Max(1e-6f, ab.sqrMagnitude));
        // 0 within kR, then smoothstep to 1 over the next 0.9 m; e.g. kR + 0.45 m gives 0.5.
        float u = Mathf.Clamp01((Vector2.Distance(p, kA + ab * t) - kR) / 0.9f);
        return u * u * (3f - 2f * u);
    }

    // Aktif karoların sıradaki dilimini hedefe doğru doldur (hepsi: tümünü).
    public long Doldur(float dhM, float oran, bool tazeKar, bool hepsi = false)
    {
        // Per-visit step: YAY frames' worth when sliced, one frame's worth when hepsi covers every
        // tile in one call.
        float adim = dhM * (hepsi ? 1 : YAY) / OLCEK * TAM;
        long eklenen = 0;
        // Capsule box widened by 1 m; since that exceeds the 0.9 m fade, cells outside it would
        // get factor 1 anyway, so the capsule test is skipped there.
        float korX0 = Mathf.Min(kA.x, kB.x) - kR - 1f;
        float korX1 = Mathf.Max(kA.x, kB.x) + kR + 1f;
        float korZ0 = Mathf.Min(kA.y, kB.y) - kR - 1f;
        float korZ1 = Mathf.Max(kA.y, kB.y) + kR + 1f;
        // Each visited cell below its target gains at least one unit.
        int enAz = Mathf.Max(1, Mathf.RoundToInt(adim));

        int[] karolar = YayKarolari(out int bas, out int son);
        if (hepsi)
        {
            bas = 0;
            son = karolar.Length;
        }
        for (int s = bas; s < son; s++)
        {
            int k = karolar[s];
            int kx = k % KX, kz = k / KX;
            long once = eklenen;
            int z0 = kz * KARO, z1 = Mathf.Min(NZ, z0 + KARO);
            int x0 = kx * KARO, x1 = Mathf.Min(NX, x0 + KARO);
            for (int z = z0; z < z1; z++)
            {
                int satir = z * NX;
                float wz = Min.y + z * HUCRE;
                bool korumaSatir = kVar && wz > korZ0 && wz < korZ1;
                for (int x = x0; x < x1; x++)
                {
                    int i = satir + x;
                    if (maske[i] == 0) continue;
                    // tazeKar fills toward the cap tavanB, otherwise toward the cell's target
                    // times oran.
                    int hedef = tazeKar ? tavanB : (int)(Hedef(i) * oran);
                    int eski = d[i];
                    if (eski >= hedef) continue;

                    int ek = enAz;
                    if (korumaSatir)
                    {
                        float wx = Min.x + x * HUCRE;
                        if (wx > korX0 && wx < korX1)
                        {
                            float c = KorumaCarpan(wx, wz);
                            // Cells inside the capsule are left as they are.
                            if (c <= 0.001f) continue;
                            ek = Mathf.Max(1, Mathf.RoundToInt(adim * c));
                            if (tazeKar) hedef = Mathf.Min(hedef, eski + ek);
                        }
                    }
                    // Never overshoots the target; e.g. eski 19000, target 19660 and step 1000
                    // give 19660.
                    int yeni = Mathf.Min(hedef, eski + ek);
                    eklenen += yeni - eski;
                    d[i] = (ushort)yeni;
                }
            }
            if (eklenen > once) Kirlet(x0, x1 - 1, z0, z1 - 1);
        }
        toplam += eklenen;
        // Counts consecutive empty calls; any call that adds snow resets it.
        bosDoldur = eklenen > 0 ? 0 : bosDoldur + 1;
        return eklenen;
    }

    // Daire içinde her üçüncü satırı (sira) tavana kadar doldur, en çok enCok birim.
    public long DoldurYerel(Vector3 merkez, float r, float dhM, int sira, double enCok)
    {
        if (dhM <= 0f || enCok <= 0d) return 0;
        float cx = (merkez.x - Min.x) / HUCRE;
        float cz = (merkez.z - Min.y) / HUCRE;
        float cr = r / HUCRE;
        int x0 = Mathf.Max(0, Mathf.FloorToInt(cx - cr));
        int x1 = Mathf.Min(NX - 1, Mathf.CeilToInt(cx + cr));
        int z0 = Mathf.Max(0, Mathf.FloorToInt(cz - cr));
        int z1 = Mathf.Min(NZ - 1, Mathf.CeilToInt(cz + cr));
        // Three times dhM per call, since each row is visited every third call as sira cycles.
        float adim = dhM * 3f / OLCEK * TAM;
        float ters = 1f / (cr * cr);
        float korX0 = Mathf.Min(kA.x, kB.x) - kR - 1f;
        float korX1 = Mathf.Max(kA.x, kB.x) + kR + 1f;
        float korZ0 = Mathf.Min(kA.y, kB.y) - kR - 1f;
        float korZ1 = Mathf.Max(kA.y, kB.y) + kR + 1f;

        long eklenen = 0;
        // Starts at the first row in the box whose index % 3 equals sira (0–2); e.g. z0 = 10 with
        // sira = 2 starts at 11. The enCok limit is checked per row, so the last row can overshoot
        // it.
        for (int z = z0 + (sira - z0 % 3 + 3) % 3; z <= z1 && eklenen < enCok; z += 3)
        {
            float dz = z - cz;
            float wz = Min.y + z * HUCRE;
            bool korumaSatir = kVar && wz > korZ0 && wz < korZ1;
            int satir = z * NX;
            for (int x = x0; x <= x1; x++)
            {
                float u = ((x - cx) * (x - cx) + dz * dz) * ters;
                if (u >= 1f) continue;
                int i = satir + x;
                if (maske[i] == 0) continue;
                // Falls off as (1 − u)² and is scaled by about 0.82–1.35 from the noise.
                float w = (1f - u) * (1f - u) * (0.65f + 0.7f * (gurultu[i] / 255f));
                if (korumaSatir)
                {
                    float wx = Min.x + x * HUCRE;
                    if (wx > korX0 && wx < korX1)
                    {
                        w *= KorumaCarpan(wx, wz);
                        if (w <= 0.001f) continue;
                    }
                }
                float miktar = adim * w;
                // Stochastic rounding: the fractional part becomes one extra unit with that
                // probability, so small steps still add up on average; e.g. 2.3 gives 3 about 30 %
                // of the time.
                int ek = (int)miktar;
                if (UnityEngine.Random.value < miktar - ek) ek++;
                if (ek <= 0) continue;
                int eski = d[i];
                // Capped at tavanB.
                int yeni = Mathf.Min(tavanB, eski + ek);
                if (yeni > eski)
                {
                    eklenen += yeni - eski;
                    d[i] = (ushort)yeni;
                }
            }
        }
        if (eklenen > 0)
        {
            toplam += eklenen;
            Kirlet(x0, x1, z0, z1);
        }
        return eklenen;
    }

    /// <summary>
    /// True once a whole cycle of YAY Doldur calls added nothing.
    /// </summary>
    public bool DolumBitti => bosDoldur >= YAY;

    public bool CigSuruyor => cigVar;

    // Bakışın tersinden gelen, hacimM3 kar taşıyan çığ cephesini başlat.
    public void CigBaslat(Vector3 bakis, float hacimM3)
    {
        // A running avalanche is ended and its per-cell bookkeeping cleared; snow it already laid
        // stays in d.
        if (cigVar) CigBitir();
        Array.Clear(cigEk, 0, cigEk.Length);
        Array.Clear(cigKilit, 0, cigKilit.Length);
        bakis.y = 0f;
        // The travel axis is the view's larger horizontal component, and the front moves against
        // the view along it, starting at the grid edge the view faces; looking +x gives cigYon −1
        // and a start at x = +75 m.
        if (Mathf.Abs(bakis.x) > Mathf.Abs(bakis.z))
        {
            cigEksen = 0;
            cigYon = bakis.x > 0f ? -1 : 1;
        }
        else
        {
            cigEksen = 1;
            cigYon = bakis.z > 0f ? -1 : 1;
        }
        // Full grid width, 150 m.
        cigL = 2f * YARI;

        // Weighted masked area: each line across the travel axis counts its masked cells times
        // Profil at its distance from the start edge.
        double agirlik = 0;
        int uzunluk = cigEksen == 0 ? NX : NZ;
        for (int e = 0; e < uzunluk; e++)
        {
            int say = cigEksen == 0 ? sutunSay[e] : satirSay[e];
            if (say == 0) continue;
            int s = cigYon > 0f ? e : uzunluk - 1 - e;
            agirlik += say * Profil(s * HUCRE);
        }
        // cigA makes the sum of cigA × Profil over the masked area equal hacimM3 before bumps,
        // crest, cap and protection; e.g. 2500 m² at Profil 1 with 750 m³ gives 0.3 m.
        cigA = (float)(hacimM3 / Math.Max(1e-6, agirlik * HUCRE * HUCRE));
        // Starts 1 m before the edge so the first frames build the front in.
        cigOn = -1f;
        cigVar = true;
        // Player offset from the start edge along the travel axis.
        float oyuncu = cigEksen == 0 ? yerlesMerkez.x - Min.x : yerlesMerkez.z - Min.y;
        cigOyuncuA = cigYon > 0f ? oyuncu : cigL - oyuncu;
    }

    // Cephe boyunca katman kalınlığı: başta kalın, 25 m ölçekle incelir.
    float Profil(float a)
    {
        // 1 at the start edge, about 0.62 at 25 m, tending to 0.4.
        return 0.4f + 0.6f * Mathf.Exp(-a / 25f);
    }

    public long CigKare(float dt)
    {
        if (!cigVar) return 0;
        float onceki = cigOn;
        // Within 30 m of the player the front moves at cigHiz; from 30 to 38 m away the speed
        // rises linearly to 45 m/s, so a distant front closes in quickly.
        float uzak = Mathf.Abs(cigOn - cigOyuncuA);
        cigOn += (uzak < 30f ? cigHiz : Mathf.Lerp(cigHiz, 45f, Mathf.Clamp01((uzak - 30f) / 8f))) * dt;

        // Lines from CIG_DOLMA + YERLES_EGIM metres behind the previous front to 0.2 m past the
        // new one are recomputed; lines further back are already at their full layer.
        float a0 = onceki - CIG_DOLMA - YERLES_EGIM;
        float a1 = cigOn + 0.2f;
        int uzunluk = cigEksen == 0 ? NX : NZ;
        int genislik = cigEksen == 0 ? NZ : NX;
        int s0 = Mathf.Max(0, Mathf.FloorToInt(a0 / HUCRE));
        int s1 = Mathf.Min(uzunluk - 1, Mathf.CeilToInt(a1 / HUCRE));
        long fark = 0;
        float korX0 = Mathf.Min(kA.x, kB.x) - kR - 1f;
        float korX1 = Mathf.Max(kA.x, kB.x) + kR + 1f;
        float korZ0 = Mathf.Min(kA.y, kB.y) - kR - 1f;
        float korZ1 = Mathf.Max(kA.y, kB.y) + kR + 1f;
        // Range of touched line indices, passed to Kirlet.
        int enAz = int.MaxValue, enCok = -1;

        for (int s = s0; s <= s1; s++)
        {
            float a = s * HUCRE;
            float geri = cigOn - a;
            // dolma grows by smoothstep from 0 at the front to 1 at CIG_DOLMA behind it.
            float dolma = Mathf.Clamp01(geri / CIG_DOLMA);
            dolma = dolma * dolma * (3f - 2f * dolma);
            // Extra crest peaking 0.9 m behind the front at 0.24 m, full until 30 % of the run and
            // fading to 0.3 of its height at the far edge.
            float dalga = Mathf.Exp(-Mathf.Pow((geri - 0.9f) / 0.8f, 2f)) * 0.24f * Mathf.Clamp01(1.3f - a / cigL);
            // Grid line index; with cigYon < 0 distances count from the high edge.
            int hat = cigYon > 0f ? s : uzunluk - 1 - s;
            float taban = cigA * Profil(a);
            enAz = Mathf.Min(enAz, hat);
            enCok = Mathf.Max(enCok, hat);

            for (int e = 0; e < genislik; e++)
            {
                int x = cigEksen == 0 ? hat : e;
                int z = cigEksen == 0 ? e : hat;
                int k = z * NX + x;
                // Off-mask and scraped cells are skipped.
                if (maske[k] == 0 || cigKilit[k] != 0) continue;

                // Bump values ±100 scale the layer by 0.45–1.55.
                float tm = 1f + 0.55f * tumsek[k] * 0.01f;
                float yuk = (taban * tm + dalga * (0.6f + 0.4f * tm)) * dolma;
                if (geri < 0f) yuk = 0f;
                // Only the difference from what this avalanche already added is applied, so
                // repeated visits follow the current profile instead of stacking.
                int degis = Mathf.RoundToInt(yuk / OLCEK * TAM) - cigEk[k];
                if (degis == 0) continue;

                // Additions inside the capsule box are scaled down; removals are not.
                if (degis > 0 && kVar)
                {
                    float wx = Min.x + x * HUCRE;
                    float wz = Min.y + z * HUCRE;
                    if (wx > korX0 && wx < korX1 && wz > korZ0 && wz < korZ1)
                    {
                        float c = KorumaCarpan(wx, wz);
                        if (c < 0.999f)
                        {
                            degis = Mathf.RoundToInt(degis * c);
                            if (degis == 0) continue;
                        }
                    }
                }
                // Never pushes a cell above tavanB, but a cell already above it is not cut.
                int yeni = Mathf.Clamp(d[k] + degis, 0, Mathf.Max(tavanB, d[k]));
                // A removal can take back at most what the avalanche added.
                if (degis < 0) yeni = Mathf.Max(yeni, d[k] - cigEk[k]);
                int gercek = yeni - d[k];
                d[k] = (ushort)yeni;
                // cigEk follows the change actually applied.
                cigEk[k] = (ushort)Mathf.Max(0, cigEk[k] + gercek);
                fark += gercek;
            }
        }
        if (fark != 0)
        {
            toplam += fark;
            // Touched lines run across the whole grid width.
            if (cigEksen == 0) Kirlet(enAz, enCok, 0, NZ - 1);
            else Kirlet(0, NX - 1, enAz, enCok);
        }
        // Ends once the front is CIG_DOLMA + 1.5 m past the far edge, after the last lines have
        // filled.
        if (cigOn - CIG_DOLMA - 1.5f > cigL) CigBitir();
        return fark;
    }

    void CigBitir()
    {
        cigVar = false;
    }

    // Oyuncuya yakın 30 m'lik cephe parçası ve akış yönü.
    public bool CigCephe(Vector3 yakin, out Vector3 a, out Vector3 b, out Vector3 akis)
    {
        a = b = akis = Vector3.zero;
        // No segment before the front reaches the start edge or after it passes the far one.
        if (!cigVar || cigOn < 0f || cigOn > cigL) return false;
        if (cigEksen == 1)
        {
            // World coordinate of the front: from Min going +, or from +YARI going −.
            float z = cigYon > 0f ? Min.y + cigOn : -Min.y - cigOn;
            // 30 m long, centred on yakin across the travel axis.
            a = new Vector3(yakin.x - 15f, 0f, z);
            b = new Vector3(yakin.x + 15f, 0f, z);
            akis = new Vector3(0f, 0f, cigYon);
        }
        else
        {
            float x = cigYon > 0f ? Min.x + cigOn : -Min.x - cigOn;
            a = new Vector3(x, 0f, yakin.z - 15f);
            b = new Vector3(x, 0f, yakin.z + 15f);
            akis = new Vector3(cigYon, 0f, 0f);
        }
        return true;
    }

    public long HepsiniSil()
    {
        long eski = toplam;
        // Clears every cell, masked or not, queues all active tiles and returns the snow removed.
        Array.Clear(d, 0, d.Length);
        toplam = 0;
        foreach (int k in aktifKarolar)
        {
            if (!karoKirli[k])
            {
                karoKirli[k] = true;
                kirliListe.Add(k);
            }
        }
        return eski;
    }

    // Kameranın önünde, kenarlardan uzak ve karlı bir nokta ara.
    public Vector3 KarliNokta(Transform kam, float kenarPay = 0.6f)
    {
        // Horizontal camera direction.
        Vector3 ileri = kam.forward;
        ileri.y = 0f;
        ileri.Normalize();
        Vector3 taban = new Vector3(kam.position.x, 0f, kam.position.z);
        // First, up to 80 points 4–14 m ahead within ±22°, needing pist kenarPay away on all four
        // sides and more than 5 cm of snow.
        for (int i = 0; i < 80; i++)
        {
            float aci = UnityEngine.Random.Range(-22f, 22f);
            float uzak = UnityEngine.Random.Range(4f, 14f);
            Vector3 p = taban + Quaternion.Euler(0f, aci, 0f) * ileri * uzak;
            if (Karli(p.x + kenarPay, p.z) && Karli(p.x - kenarPay, p.z) &&
                Karli(p.x, p.z + kenarPay) && Karli(p.x, p.z - kenarPay) &&
                DerinlikAt(p.x, p.z) > 0.05f)
                return p;
        }
        // Then up to 120 points in a 40 m square around the camera, needing only pist and depth.
        for (int i = 0; i < 120; i++)
        {
            Vector3 p = taban + new Vector3(UnityEngine.Random.Range(-20f, 20f), 0f, UnityEngine.Random.Range(-20f, 20f));
            if (Karli(p.x, p.z) && DerinlikAt(p.x, p.z) > 0.05f)
                return p;
        }
        // Fallback, whether or not that spot has snow.
        return taban + ileri * 6f;
    }

    // Oyuncu çevresinde komşu hücreler arası eğimi YERLES_EGIM'e indir (8 karede bir tur).
    void Yerles()
    {
        // Largest allowed step between neighbours in units: 1.2 × 0.05 m = 0.06 m, about 3932.
        int esik = Mathf.RoundToInt(YERLES_EGIM * HUCRE * TAM / OLCEK);
        int mx = Mathf.RoundToInt((yerlesMerkez.x - Min.x) / HUCRE);
        int mz = Mathf.RoundToInt((yerlesMerkez.z - Min.y) / HUCRE);
        // Window of ±14 m (280 cells) around yerlesMerkez; x1 and z1 stop one short of the last
        // cell so the +1 and +NX neighbours exist.
        int yari = Mathf.RoundToInt(14f / HUCRE);
        int x0 = Mathf.Max(0, mx - yari);
        int x1 = Mathf.Min(NX - 2, mx + yari);
        int z0 = Mathf.Max(0, mz - yari);
        int z1 = Mathf.Min(NZ - 2, mz + yari);
        // The window rows are split into eight slices, one per call.
        int dilim = (z1 - z0 + 7) / 8;
        if (dilim <= 0) return;
        // Restarts at the window's first row if the window moved away from the stored row.
        if (yerlesSatir < z0 || yerlesSatir >= z1) yerlesSatir = z0;
        int bas = yerlesSatir;
        int son = Mathf.Min(z1, bas + dilim);
        yerlesSatir = son >= z1 ? z0 : son;

        bool degisti = false;
        for (int z = bas; z < son; z++)
        {
            int satir = z * NX;
            for (int x = x0; x < x1; x++)
            {
                int k = satir + x;
                if (maske[k] == 0) continue;
                int h = d[k];
                // Moves half the excess from the higher to the lower cell, leaving about esik
                // between them and the sum unchanged; e.g. 10000 against 4000 moves 1034, giving
                // 8966 and 5034.
                if (maske[k + 1] != 0)
                {
                    int hs = d[k + 1];
                    int fark = h - hs;
                    if (fark > esik)
                    {
                        int tas = (fark - esik) >> 1;
                        if (tas > 0)
                        {
                            h -= tas;
                            d[k] = (ushort)h;
                            d[k + 1] = (ushort)(hs + tas);
                            degisti = true;
                        }
                    }
                    else if (-fark > esik)
                    {
                        int tas = (-fark - esik) >> 1;
                        if (tas > 0)
                        {
                            h += tas;
                            d[k] = (ushort)h;
                            d[k + 1] = (ushort)(hs - tas);
                            degisti = true;
                        }
                    }
                }
                // Same for the +z neighbour, using h as already changed by the x step.
                if (maske[k + NX] != 0)
                {
                    int hu = d[k + NX];
                    int fark = h - hu;
                    if (fark > esik)
                    {
                        int tas = (fark - esik) >> 1;
                        if (tas > 0)
                        {
                            d[k] = (ushort)(h - tas);
                            d[k + NX] = (ushort)(hu + tas);
                            degisti = true;
                        }
                    }
                    else if (-fark > esik)
                    {
                        int tas = (-fark - esik) >> 1;
                        if (tas > 0)
                        {
                            d[k] = (ushort)(h + tas);
                            d[k + NX] = (ushort)(hu - tas);
                            degisti = true;
                        }
                    }
                }
            }
        }
        // Kirlet's two-cell padding also covers the neighbour row son.
        if (degisti) Kirlet(x0, x1, bas, son);
    }

    void LateUpdate()
    {
        // Settling runs first so its changes are queued and uploaded in the same frame.
        Yerles();
        Yukle();
    }

    // Kirli karoları tampon dokular üzerinden derinlik dokusuna kopyala.
    void Yukle()
    {
        // At most YUKLE_KARE tiles per frame, oldest first; the rest wait for later frames.
        int adet = Mathf.Min(kirliListe.Count, YUKLE_KARE);
        for (int s = 0; s < adet; s++)
        {
            int k = kirliListe[s];
            // Cleared first so a later edit can queue the tile again.
            karoKirli[k] = false;
            int kx = k % KX, kz = k / KX;
            int x0 = kx * KARO, z0 = kz * KARO;
            // Edge tiles may be narrower than KARO; rows are copied at a KARO stride.
            int gen = Mathf.Min(KARO, NX - x0);
            int yuk = Mathf.Min(KARO, NZ - z0);
            for (int j = 0; j < yuk; j++)
                Array.Copy(d, (z0 + j) * NX + x0, tamponVeri, j * KARO, gen);
            // Each tile this frame uses its own staging texture from the pool, which has
            // YUKLE_KARE entries.
            Texture2D t = tampon[s];
            t.SetPixelData(tamponVeri, 0);
            t.Apply(false, false);
            // GPU copy of the tile region into the depth texture at its cell offset.
            Graphics.CopyTexture(t, 0, 0, 0, 0, gen, yuk, tex, 0, 0, x0, z0);
        }
        // Drops only the tiles handled above.
        if (adet > 0) kirliListe.RemoveRange(0, adet);
    }

    void OnDestroy()
    {
        // Releases the textures and meshes Kur created.
        if (tex) Destroy(tex);
        if (tampon != null)
            foreach (Texture2D t in tampon)
                if (t) Destroy(t);
        if (lodAg != null)
            foreach (Mesh m in lodAg)
                if (m) Destroy(m);
    }
}
