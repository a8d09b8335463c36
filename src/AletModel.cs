/*
 * Builds the GameObject hierarchy and procedural meshes for one robot attachment: a pusher blade,
 * a shovel, a toy shovel, or a blower whose Ufleyici and Altin variants differ only in materials.
 * The constructor prepares the shared static materials once, creates a root with an Anim child,
 * and calls Sabit for the parts that do not depend on width. Kur must then be called with a width
 * to add the blade, scoop or housing. A later call with a width at least 0.01 away destroys only
 * those width-dependent parts and builds them again. Every part passes through P, which parents it
 * under Anim and records width-dependent ones in genisParca. Meshes come from three static
 * builders, Levha, Boru and Agiz, with Ucgen and Duzelt keeping triangle winding in line with the
 * intended facing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Robota takilan aletlerin modeli: itici bicak, kurek, oyuncak kurek ve burgulu
/// ufleyici. Sabit parcalar bir kez, genislige bagli parcalar Kur ile yeniden uretilir.
/// </summary>
public class AletModel
{
    /// <summary>
    /// Auger centre in tool-local space: the burgu transform sits here, and Kur centres the housing
    /// arc on its y and z, so auger parts built around burgu's origin line up with the housing.
    /// </summary>
    public static readonly Vector3 BURGU_M = new Vector3(0f, 0.27f, -0.27f);
    /// <summary>
    /// Auger radius: the housing shell sits at 0.262, the spiral blades reach out to 0.22, and the
    /// ribs span 0.262 to 0.284.
    /// </summary>
    public const float BURGU_R = 0.25f;

    /// <summary>
    /// End point of the chute curve and anchor of the mouth pieces; OLUK_YON is the direction the
    /// mouth opens along.
    /// </summary>
    public static readonly Vector3 OLUK_UC = new Vector3(0.10f, 1.22f, -0.12f);
    public static readonly Vector3 OLUK_YON = new Vector3(0.24f, 0.22f, 1f).normalized;
    /// <summary>
    /// Handle reference point: every shaft is aimed from its socket toward EL and runs 0.5 past it.
    /// </summary>
    static readonly Vector3 EL = new Vector3(0, 1.02f, -1.62f);

    /// <summary>
    /// Shared by all instances; they are filled only once, by Malzemeler.
    /// </summary>
    static Material kirmizi, yesil, sari, turuncu, siyahPl, celik, ahsap, kirmiziPl, altin, lastik, galvaniz,
                    farMat;
    static bool hazir;

    /// <summary>
    /// Creates the textures and materials the first time any AletModel is built; the flag is set
    /// before the work, so later constructors return at once.
    /// </summary>
    static void Malzemeler()
    {
        if (hazir) return;
        hazir = true;
        // The Asinma base textures are shared by several plastic materials, and each out texture
        // is bound as the material's _ARMMap.
        Texture2D asinB = AletDoku.Asinma(512, 3, out Texture2D asinA);
        Texture2D abanB = AletDoku.Asinma(512, 7, out Texture2D abanA);
        Texture2D metB = AletDoku.Metal(256, out Texture2D metA);

        kirmizi  = Pl(asinB, asinA, new Color(0.78f, 0.06f, 0.04f));
        yesil    = Pl(abanB, abanA, new Color(0.14f, 0.62f, 0.24f));
        sari     = Pl(abanB, abanA, new Color(1.0f, 0.78f, 0.08f));
        kirmiziPl= Pl(asinB, asinA, new Color(0.92f, 0.12f, 0.10f));
        turuncu  = Pl(asinB, asinA, new Color(0.95f, 0.36f, 0.04f));
        siyahPl  = Pl(abanB, abanA, new Color(0.05f, 0.05f, 0.055f));
        lastik   = Malzeme.Duz(new Color(0.025f, 0.025f, 0.028f), 0.18f);
        celik    = Mt(metB, metA, new Color(0.80f, 0.81f, 0.84f));
        galvaniz = Mt(metB, metA, new Color(0.62f, 0.64f, 0.66f));
        altin    = Mt(metB, metA, new Color(1.0f, 0.78f, 0.28f));
        // Altin begins as a Mt metal and then has its _Metal lowered and an _Emis colour added.
        altin.SetFloat("_Metal", 0.35f);
        altin.SetColor("_Emis", new Color(0.55f, 0.36f, 0.07f));
        farMat   = Malzeme.Parlak(new Color(3.2f, 3.0f, 2.4f), 0, 0, null, 0.04f);
        Texture2D ah = AletDoku.Ahsap(256);
        // The wood material is built by hand with only a base map, so it gets no ARM map or
        // _KarUst value.
        ahsap = new Material(Malzeme.Lit) { name = "AletAhsap" };
        ahsap.SetTexture("_BaseMap", ah);
        ahsap.SetColor("_Color", Color.white);
        ahsap.SetFloat("_Smooth", 0.42f);
    }

    /// <summary>
    /// Pl and Mt set the same properties on the same shader; they differ only in _Metal (0 versus
    /// 1) and _KarUst (0.35 versus 0.25).
    /// </summary>
    static Material Pl(Texture2D baz, Texture2D arm, Color c)
    {
        var m = new Material(Malzeme.Lit) { name = "AletPlastik" };
        m.SetTexture("_BaseMap", baz);
        m.SetTexture("_ARMMap", arm);
        m.SetFloat("_ARM", 1f);
        m.SetFloat("_Metal", 0f);
        m.SetColor("_Color", c);
        m.SetFloat("_KarUst", 0.35f);
        return m;
    }

    static Material Mt(Texture2D baz, Texture2D arm, Color c)
    {
        var m = new Material(Malzeme.Lit) { name = "AletMetal" };
        m.SetTexture("_BaseMap", baz);
        m.SetTexture("_ARMMap", arm);
        m.SetFloat("_ARM", 1f);
        m.SetFloat("_Metal", 1f);
        m.SetColor("_Color", c);
        m.SetFloat("_KarUst", 0.25f);
        return m;
    }

    public Alet tur;
    public Transform kok, anim;
    public Transform burgu;          // burgu donus merkezi (helezon mili)
    /// <summary>
    /// Width of the last build; starting at -1 means the first Kur call with any non-negative width
    /// builds.
    /// </summary>
    public float kurulanGen = -1f;

    /// <summary>
    /// Width-dependent parts that Kur destroys, together with their meshes, before it rebuilds.
    /// </summary>
    readonly List<GameObject> genisParca = new List<GameObject>();

    public AletModel(Alet t, Transform ebeveyn)
    {
        // Materials must exist before Sabit uses them. Width parts are absent until Kur is called.
        Malzemeler();
        tur = t;
        kok = new GameObject("Alet_" + t).transform;
        kok.SetParent(ebeveyn, false);
        anim = new GameObject("Anim").transform;
        anim.SetParent(kok, false);
        Sabit();
    }

    /// <summary>
    /// Creates a named part under anim with shadows received and reflection probes off; genis marks
    /// it for removal on the next rebuild.
    /// </summary>
    GameObject P(string ad, Mesh m, Material mat, bool genis)
    {
        GameObject o = Ag.Nesne(ad, m, mat, anim);
        MeshRenderer mr = o.GetComponent<MeshRenderer>();
        mr.receiveShadows = true;
        mr.reflectionProbeUsage = ReflectionProbeUsage.Off;
        if (genis) genisParca.Add(o);
        return o;
    }

    /// <summary>
    /// Adds the width-independent parts for the tool type: handle and braces, handle socket, or the
    /// blower's chassis, chute and arms.
    /// </summary>
    void Sabit()
    {
        switch (tur)
        {
            case Alet.Itici:
            {
                // Socket point on the blade back; seN points from it toward EL, so the socket,
                // ring and handle all lie on one axis.
                Vector3 yN = new Vector3(0, 0.270f, -0.075f);
                Vector3 seN = (EL - yN).normalized;
                P("Yuva", Boru(yN - seN * 0.020f, yN + seN * 0.170f, 0.034f, 0.023f, 20, true), kirmizi, false);
                P("Sap", Boru(yN + seN * 0.05f, EL + seN * 0.50f, 0.0155f, 0.0155f, 18, true), ahsap, false);
                P("Halka", Boru(yN + seN * 0.170f, yN + seN * 0.215f, 0.0185f, 0.0185f, 18, true), galvaniz, false);
                Vector3 tN = yN + seN * 0.55f;
                // Two thin braces run from points near the blade's upper corners to either side of
                // the clamp at tN, 0.55 up the handle axis.
                P("DestekL", Boru(new Vector3(-0.30f, 0.290f, -0.07f), tN + new Vector3(-0.012f, 0, 0), 0.0075f, 0.0075f, 10, true), galvaniz, false);
                P("DestekR", Boru(new Vector3(0.30f, 0.290f, -0.07f), tN + new Vector3(0.012f, 0, 0), 0.0075f, 0.0075f, 10, true), galvaniz, false);
                P("Kelepce", Boru(tN - seN * 0.03f, tN + seN * 0.03f, 0.021f, 0.021f, 16, true), galvaniz, false);
                break;
            }
            case Alet.Kurek:
            case Alet.Oyuncak:
            {
                bool oyC = tur == Alet.Oyuncak;
                float deC = oyC ? 0.24f : 0.43f;
                // The socket must sit on the scoop's back edge that Kur builds: deC equals Kur's
                // daGen, and KurekY(1) is that edge's height. Shovel: KurekY(1,false)=0.101, plus
                // 0.05 gives y=0.151, and z=-0.43+0.02=-0.41.
                Vector3 yE = new Vector3(0, KurekY(1f, oyC) + (oyC ? 0.030f : 0.050f), -deC + 0.02f);
                Vector3 seE = (EL - yE).normalized;
                P("Yuva", Boru(yE - seE * 0.030f, yE + seE * (oyC ? 0.080f : 0.160f), oyC ? 0.024f : 0.030f,
                               oyC ? 0.016f : 0.022f, 18, true), oyC ? sari : yesil, false);
                if (oyC)
                    P("Sap", Boru(yE, EL + seE * 0.50f, 0.0125f, 0.0125f, 16, true), kirmiziPl, false);
                else
                {
                    P("Sap", Boru(yE + seE * 0.06f, EL + seE * 0.50f, 0.0155f, 0.0155f, 18, true), ahsap, false);
                    P("Halka", Boru(yE + seE * 0.160f, yE + seE * 0.200f, 0.0185f, 0.0185f, 18, true), galvaniz, false);
                }
                break;
            }
            case Alet.Ufleyici:
            case Alet.Altin:
            {
                bool altinMi = tur == Alet.Altin;
                Material bt = altinMi ? altin : turuncu;
                Material sy = siyahPl;
                // Empty pivot for the auger; Kur hangs the spiral, shaft and paddles under it so
                // they can be turned together.
                burgu = new GameObject("Burgu").transform;
                burgu.SetParent(anim, false);
                burgu.localPosition = BURGU_M;
                P("Sasi", Ag.Kutu(new Vector3(0.50f, 0.1f, 0.5f), 0.02f, 1f), sy, false).transform.localPosition = new Vector3(0, 0.36f, -0.74f);
                P("Motor", Ag.Kutu(new Vector3(0.38f, 0.2f, 0.34f), 0.03f, 1f), galvaniz, false).transform.localPosition = new Vector3(0, 0.48f, -0.74f);
                P("Kapak", Ag.Kutu(new Vector3(0.50f, 0.2f, 0.46f), 0.07f, 1f), bt, false).transform.localPosition = new Vector3(0, 0.62f, -0.72f);
                P("Panel", Ag.Kutu(new Vector3(0.42f, 0.06f, 0.13f), 0.02f, 1f), sy, false).transform.localPosition = new Vector3(0, 0.73f, -0.88f);
                P("Anahtar", Ag.Kutu(new Vector3(0.03f, 0.04f, 0.03f), 0.008f, 1f), kirmiziPl, false).transform.localPosition = new Vector3(-0.12f, 0.775f, -0.88f);
                P("FarGovde", Boru(new Vector3(0.17f, 0.64f, -0.53f), new Vector3(0.17f, 0.64f, -0.45f),
                                   0.052f, 0.056f, 20, true), sy, false);
                P("FarCam", Boru(new Vector3(0.17f, 0.64f, -0.452f), new Vector3(0.17f, 0.64f, -0.446f), 0.044f, 0.044f, 20, true), farMat, false);
                P("DepoKapak", Ag.Silindir(0.045f, 0.035f, 24, 0.008f), sy, false).transform.localPosition = new Vector3(0.10f, 0.715f, -0.660f);
                // Four grille slats on each side at heights 0.55 to 0.685, spaced 0.045 apart.
                foreach (float sj in new float[] { -1f, 1f })
                    for (int i = 0; i < 4; i++)
                        P("Izgara", Ag.Kutu(new Vector3(0.02f * 0.6f, 0.025f, 0.3f), 0.004f, 1f), sy, false).transform.localPosition = new Vector3(sj * 0.232f, 0.55f + i * 0.045f, -0.74f);
                P("CalistirmaKolu", Ag.Kutu(new Vector3(0.025f, 0.03f, 0.1f), 0.008f, 1f), sy, false).transform.localPosition = new Vector3(0.25f, 0.68f, -0.90f);
                foreach (float sj in new float[] { -1f, 1f })
                {
                    // Wheels sit at x -0.37 and 0.27; each hub uses the same x minus 0.002.
                    float sx = sj < 0 ? -0.37f : 0.27f;
                    GameObject tw = P("Teker", Ag.Silindir(0.17f, 0.10f, 32, 0.03f), lastik, false);
                    tw.transform.localRotation = Quaternion.Euler(0, 0, -90);
                    tw.transform.localPosition = new Vector3(sx, 0.17f, -0.86f);
                    GameObject gb = P("Gobek", Ag.Silindir(0.085f, 0.104f, 24, 0.01f), altinMi ? altin : galvaniz, false);
                    gb.transform.localRotation = Quaternion.Euler(0, 0, -90);
                    gb.transform.localPosition = new Vector3(sx - 0.002f, 0.17f, -0.86f);
                }
                P("OlukHalka", Boru(new Vector3(0, 0.50f, -0.36f), new Vector3(0, 0.60f, -0.36f), 0.095f, 0.095f, 28, true), sy, false);
                // The chute is a quadratic Bezier from ou through control point op to OLUK_UC. At
                // its midpoint, 0.25·ou+0.5·op+0.25·ok gives y=0.14+0.64+0.305=1.085 and z=-0.32.
                Vector3 ou = new Vector3(0, 0.56f, -0.36f);
                Vector3 op = new Vector3(0, 1.28f, -0.40f);
                Vector3 ok = OLUK_UC;
                Vector3 o0 = ou;
                int segO = 7;
                // Seven straight tube segments follow the curve; at i=7 the point is exactly
                // OLUK_UC.
                for (int i = 1; i <= segO; i++)
                {
                    float u = i / (float)segO;
                    Vector3 o1 = (1 - u) * (1 - u) * ou + 2 * (1 - u) * u * op + u * u * ok;
                    Vector3 y = (o1 - o0).normalized;
                    // Each segment is stretched 0.012 past both ends so neighbouring tubes overlap
                    // and leave no gap at the bends.
                    P("Oluk" + i, Boru(o0 - y * 0.012f, o1 + y * 0.012f, 0.072f, 0.072f, 24, true), bt, false);
                    o0 = o1;
                }
                Vector3 oyon = OLUK_YON;
                // The mouth starts 0.10 behind the chute tip with radius 0.072, the same as the
                // chute tubes, so its round end matches them; it then widens to 0.10 by 0.045.
                P("OlukAgiz", Agiz(ok - oyon * 0.10f, ok + oyon * 0.05f, 0.072f, 0.10f, 0.045f), bt, false);
                // Ring mode builds only the final rounded-rectangle band, so the zero r0 is
                // unused. Its half-sizes are slightly larger than the mouth's, and it spans 0.03
                // to 0.055 along OLUK_YON, so it covers the rim ending at 0.05.
                P("OlukDudak", Agiz(ok + oyon * 0.03f, ok + oyon * 0.055f, 0, 0.106f, 0.050f, true), sy, false);
                // One arm per side runs from the chassis up and back to the rear, with a bracket
                // at its lower end; a crossbar joins the two arms.
                foreach (float s in new float[] { -1f, 1f })
                {
                    P("Kol", Boru(new Vector3(s * 0.21f, 0.52f, -0.90f), new Vector3(s * 0.27f, 1.08f, -1.75f),
                                  0.018f, 0.018f, 14, true), galvaniz, false);
                    P("KolBaglanti", Ag.Kutu(new Vector3(0.030f, 0.08f, 0.08f), 0.01f, 1f), sy, false).transform.localPosition = new Vector3(s * 0.215f, 0.52f, -0.90f);
                }
                P("KolCapraz", Boru(new Vector3(-0.255f, 0.86f, -1.42f), new Vector3(0.255f, 0.86f, -1.42f),
                                    0.013f, 0.013f, 12, true), galvaniz, false);
                break;
            }
        }
    }

    /// <summary>
    /// Builds the parts whose size follows the width gen. Widths within 0.01 of the last build are
    /// ignored.
    /// </summary>
    public void Kur(float gen)
    {
        if (Mathf.Abs(gen - kurulanGen) < 0.01f) return;
        kurulanGen = gen;
        // Each part's mesh is destroyed along with it. Spiral, shaft and paddle parts were moved
        // under burgu, but they stay in the list and go too.
        foreach (GameObject o in genisParca) { Object.Destroy(o.GetComponent<MeshFilter>().sharedMesh); Object.Destroy(o); }
        genisParca.Clear();

        switch (tur)
        {
            case Alet.Itici:
            {
                // Blade surface: u spans the width, y rises from 0.035 to 0.435, and z bows
                // backward. At v=0.5, z=-0.012-0.05-0.0175=-0.0795; at v=1, z=-0.047.
                System.Func<float, float, Vector3> bic =
                    (u, v) => new Vector3((u - 0.5f) * gen, 0.035f + v * 0.40f, -0.012f - 0.05f * Mathf.Sin(Mathf.PI * v) - 0.035f * v);
                // Column count grows with width but never drops below 8; gen=2 gives 12. UV scale
                // (gen,1) keeps texture density steady as the blade widens.
                P("Bicak", Levha(bic, Mathf.Max(8, Mathf.RoundToInt(gen * 6)), 14, 0.011f, new Vector2(gen, 1f), true), kirmizi, true);
                // Top edge at the centre, with x zeroed so the rolled lip tube can run
                // symmetrically from -gen/2 to gen/2.
                Vector3 kenarU = bic(0.5f, 1f); kenarU.x = 0f;
                P("Dudak", Boru(kenarU + new Vector3(-gen * 0.5f, 0.004f, -0.006f), kenarU + new Vector3(gen * 0.5f, 0.004f, -0.006f), 0.0135f, 0.0135f, 16, true), kirmizi, true);
                // Steel strip along the bottom of the blade, 0.010 narrower than it, rising 0.058.
                System.Func<float, float, Vector3> serit =
                    (u, v) => new Vector3((u - 0.5f) * (gen - 0.010f), v * 0.058f, -0.0025f - 0.004f * v);
                P("Serit", Levha(serit, Mathf.Max(4, Mathf.RoundToInt(gen * 3)), 2, 0.005f, new Vector2(gen, 0.25f), true), celik, true);
                // Civata dizisi.
                int dN = Mathf.Max(3, Mathf.RoundToInt(gen / 0.24f));
                var diz = new List<CombineInstance>();
                Mesh dis = Ag.Kure(0.0085f, 6, 12);
                // Bolt centres are spread evenly over gen-0.08. With gen=1.2, dN=round(5)=5, and
                // the first bolt sits at (-0.5+0.1)·1.12=-0.448.
                for (int i = 0; i < dN; i++)
                {
                    float p = (-0.5f + (i + 0.5f) / dN) * (gen - 0.080f);
                    diz.Add(new CombineInstance { mesh = dis, transform = Matrix4x4.TRS(new Vector3(p, 0.043f,
                                -0.0005f), Quaternion.identity, new Vector3(1, 1, 0.45f)) });
                }
                P("Civata", Ag.Birlestir(diz, "Civata"), galvaniz, true);
                // The template sphere is destroyed only after the combine, because the combined
                // mesh is built from it.
                Object.Destroy(dis);
                foreach (float sx in new[] { -1f, 1f })
                {
                    float xu = sx * (gen / 2 - 0.004f);   // levhanin uc kenarindan 4 mm ic
                    System.Func<float, float, Vector3> uc =
                        (u, v) => { Vector3 b = bic(0.5f, v); return new Vector3(xu, b.y, b.z - u * (0.012f + 0.085f * (1 - v) * (1 - v))); };
                    // End plates stand at both blade edges and reach backward
                    // u·(0.012+0.085(1-v)²): 0.097 deep at the bottom and 0.012 at the top.
                    P("Uc" + (sx < 0 ? "L" : "R"), Levha(uc, 4, 12, 0.009f, new Vector2(0.1f, 1f), true), kirmizi, true);
                }
                foreach (float k in new[] { -0.36f, 0f, 0.36f })
                {
                    float xk = k * gen;
                    // A rib is dropped if it would fall within 0.08 of an edge. gen=0.4 gives
                    // 0.144>0.12, so only the centre rib remains; gen=1 keeps all three.
                    if (Mathf.Abs(xk) > gen / 2 - 0.080f) continue;
                    System.Func<float, float, Vector3> nrv =
                        (u, v) => { Vector3 b = bic(0.5f, v); return new Vector3(xk, b.y, b.z - 0.010f - u * (0.018f + 0.040f * (1 - v))); };
                    P("Nervur", Levha(nrv, 3, 10, 0.008f, new Vector2(0.1f, 1f), true), kirmizi, true);
                }
                break;
            }
            case Alet.Ufleyici:
            case Alet.Altin:
            {
                bool altinMi = tur == Alet.Altin;
                Material bt = altinMi ? altin : turuncu;
                Material sy = siyahPl;

                Vector3 c = BURGU_M;
                float r = BURGU_R;
                // Housing shell: an arc of radius 0.262 around the auger, from -8° to 212°. At v=0
                // it is near y=0.011, z=-0.234; at v=1 it is near y=0.492, z=-0.131.
                System.Func<float, float, Vector3> zarf = (u, v) =>
                {
                    float a = Mathf.Lerp(-8f, 212f, v) * Mathf.Deg2Rad;
                    return new Vector3((u - 0.5f) * gen, c.y - (r + 0.012f) * Mathf.Cos(a), c.z - (r + 0.012f) * Mathf.Sin(a));
                };
                P("Govde", Levha(zarf, Mathf.Max(8, Mathf.RoundToInt(gen * 5)), 22, 0.012f, new Vector2(gen, 1.1f), true), bt, true);
                System.Func<float, float, Vector3> siyir =
                    (u, v) => new Vector3((u - 0.5f) * (gen - 0.02f), 0.016f, Mathf.Lerp(c.z - 0.06f, -0.004f, v));
                // Steel scraper lying at y=0.016, running from behind the auger centre to just
                // short of z=0.
                P("Siyirici", Levha(siyir, Mathf.Max(4, Mathf.RoundToInt(gen * 3)), 2, 0.008f, new Vector2(gen, 0.3f), true), celik, true);
                foreach (float sx in new[] { -1f, 1f })
                {
                    // Side plates sit 0.004 outside the shell. Each is a fan over the same angles,
                    // with radius growing with v out to 0.274.
                    float xr = sx * (gen / 2 + 0.004f);
                    System.Func<float, float, Vector3> yan =
                        (u, v) => { float a = Mathf.Lerp(-8f, 212f, u) * Mathf.Deg2Rad; float rr = (r + 0.024f) * v;
                                    return new Vector3(xr, c.y - rr * Mathf.Cos(a), c.z - rr * Mathf.Sin(a)); };
                    P("YanLevha", Levha(yan, 20, 3, 0.01f, new Vector2(1, 1), true), bt, true);
                    // Skids sit just outside each side plate, under the housing.
                    P("Kizak", Ag.Kutu(new Vector3(0.03f, 0.05f, 0.34f), 0.012f, 1f), galvaniz, true).transform.localPosition = new Vector3(sx * (gen / 2 + 0.02f), 0.03f, c.z - 0.02f);
                }
                // kN+1 ribs over gen-0.12; gen=1.0 gives kN=2 and ribs at x -0.44, 0 and 0.44.
                int kN = Mathf.Max(2, Mathf.RoundToInt(gen / 0.5f));
                for (int i = 0; i <= kN; i++)
                {
                    float kx = (-0.5f + i / (float)kN) * (gen - 0.12f);
                    System.Func<float, float, Vector3> kab =
                        (u, v) => { float a = Mathf.Lerp(40f, 200f, u) * Mathf.Deg2Rad;
                                    float rr = r + 0.012f + 0.022f * v;
                                    return new Vector3(kx, c.y - rr * Mathf.Cos(a), c.z - rr * Mathf.Sin(a)); };
                    P("Kaburga", Levha(kab, 14, 1, 0.024f, new Vector2(1f, 0.1f), true), sy, true);
                }
                // The top edge of the shell at v=1, centred, carries the upper lip tube across the
                // full width.
                Vector3 ust = zarf(0.5f, 1f); ust.x = 0f;
                P("UstDudak", Boru(ust + new Vector3(-gen / 2, 0, 0), ust + new Vector3(gen / 2, 0, 0), 0.016f, 0.016f, 12, true), sy, true);
                // The spiral stops 0.06 short of each housing side; fb is the axial length of one
                // full turn.
                float halfG = gen / 2 - 0.06f;
                float fb = 0.30f;
                // Iki yari sarmal ortadan kenarlara ters yonlere sarilir ve burguyla doner.
                foreach (float sg in new[] { -1f, 1f })
                {
                    // k is the number of turns in each half. gen=1.0 gives halfG=0.44 and a length
                    // of 0.31, so k≈1.03; the segment count is max(16, round(18.6))=19.
                    float x0 = sg * 0.130f, x1 = sg * halfG, k = Mathf.Abs(x1 - x0) / fb;
                    int seg = Mathf.Max(16, Mathf.RoundToInt(k * 18));
                    System.Func<float, float, Vector3> sar =
                        (u, v) => { float a = sg * u * k * Mathf.PI * 2; float rr = Mathf.Lerp(0.045f, r - 0.030f, v);
                                    // The sign sg gives the two halves opposite twist. Coordinates
                                    // are relative to the auger axis at the origin, and SetParent
                                    // with false keeps them local, so they end up around BURGU_M.
                                    return new Vector3(Mathf.Lerp(x0, x1, u), rr * Mathf.Sin(a), rr * Mathf.Cos(a)); };
                    P("Sarmal", Levha(sar, seg, 2, 0.007f, new Vector2(k, 0.2f), true), altinMi ? altin : celik, true)
                        .transform.SetParent(burgu, false);
                }
                // The shaft runs along x between the spiral ends, also under burgu.
                P("Mil", Boru(new Vector3(-halfG, 0, 0), new Vector3(halfG, 0, 0), 0.028f, 0.028f, 14, true), galvaniz, true).transform.SetParent(burgu, false);
                // Three flat paddles at 60° steps about the x axis, all under burgu.
                for (int i = 0; i < 3; i++)
                {
                    GameObject q = P("Pervane", Ag.Kutu(new Vector3(0.20f, 0.012f, r * 1.6f), 0.004f, 1f), altinMi ? altin : galvaniz, true);
                    q.transform.SetParent(burgu, false);
                    q.transform.localRotation = Quaternion.Euler(i * 60f, 0, 0);
                }
                break;
            }
            case Alet.Kurek:
            case Alet.Oyuncak:
            {
                bool oy = tur == Alet.Oyuncak;
                // daGen matches deC in Sabit, so the back edge of the scoop meets the handle
                // socket.
                float daGen = oy ? 0.24f : 0.43f;
                Material am = oy ? sari : yesil;
                // Scoop surface: it narrows to 90% of its width at the back (v=1), rises along
                // KurekY, and lifts at the edges by 0.02·(2|u-0.5|)⁴. That is 0 at the centre and
                // 0.02 at the sides, scaled by 0.6 for the toy.
                System.Func<float, float, Vector3> lev =
                    (u, v) => new Vector3((u - 0.5f) * gen * Mathf.Lerp(1f, 0.9f, v),
                        KurekY(v, oy) + 0.020f * Mathf.Pow(Mathf.Abs(u - 0.5f) * 2f, 4f) * (oy ? 0.6f : 1f),
                        -daGen * v);
                P("Kepce", Levha(lev, oy ? 8 : 12, 10, oy ? 0.006f : 0.007f, new Vector2(gen, daGen), true), am, true);
                // Side walls follow the scoop's u=0 and u=1 edges, and their height grows toward
                // the back: 0.012 at the front and 0.062 at the back for the shovel.
                foreach (float s in new[] { 0f, 1f })
                {
                    System.Func<float, float, Vector3> yan =
                        (u, v) => lev(s, u) + new Vector3(0, v * (0.012f + (oy ? 0.035f : 0.050f) * u), 0);
                    P("Yan", Levha(yan, 8, 2, 0.007f, new Vector2(daGen, 0.1f), true), am, true);
                }
                // The back wall rises from the v=1 edge and leans 0.010 backward at the top.
                System.Func<float, float, Vector3> arka =
                    (u, v) => lev(u, 1f) + new Vector3(0, v * (oy ? 0.040f : 0.055f), 0.010f * v);
                P("Arka", Levha(arka, oy ? 6 : 10, 2, 0.008f, new Vector2(gen, 0.1f), true), am, true);
                if (!oy)
                {
                    // The steel strip covers the front 8.5% of the scoop, raised 0.0095.
                    System.Func<float, float, Vector3> serit =
                        (u, v) => lev(u, v * 0.085f) + new Vector3(0, 0.0095f, 0);
                    P("Serit", Levha(serit, 10, 2, 0.003f, new Vector2(gen, 0.1f), true), celik, true);
                    foreach (float xr in new[] { 0.30f, 0.70f })
                    {
                        System.Func<float, float, Vector3> nrv =
                            (u, v) => lev(xr + (u - 0.5f) * 0.03f / gen, 0.10f + 0.85f * v)
                                      + new Vector3(0, 0.007f + 0.008f * Mathf.Sin(Mathf.PI * u), 0);
                        P("Nervur", Levha(nrv, 4, 8, 0.004f, new Vector2(0.03f, daGen), true), am, true);
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Scoop height profile: at v=1 it gives 0.101 for the shovel and 0.084 for the toy. Both Sabit
    /// and Kur use it, so changing it moves the scoop and the socket together.
    /// </summary>
    static float KurekY(float v, bool oy) =>
        oy ? 0.004f + 0.030f * v + 0.05f * v * v
           : 0.006f + 0.035f * v + 0.06f * v * v;

    /// <summary>Parametrik levha: f(u,v) yuzeyi, kal kalinliginda arka yuzuyle birlikte
    /// uretilir; kenar istenirse dort kenari da kapatilir.</summary>
    public static Mesh Levha(System.Func<float, float, Vector3> f, int nu, int nv, float kal, Vector2 uvO,
                             bool kenar)
    {
        // Vertices and triangles are appended in turn by the front layer, the back layer and then
        // the edge strips.
        var v = new List<Vector3>(); var uv = new List<Vector2>(); var t = new List<int>();
        // b holds front samples, c the back samples offset by thickness, and nr the normals, all
        // as an (nu+1)×(nv+1) grid indexed j·(nu+1)+i.
        var b = new Vector3[(nu + 1) * (nv + 1)];
        var c = new Vector3[b.Length];
        var nr = new Vector3[b.Length];
        for (int j = 0; j <= nv; j++)
            for (int i = 0; i <= nu; i++)
            {
                float u = i / (float)nu, w = j / (float)nv;
                float d = 0.001f;
                Vector3 p = f(u, w);
                // Tangents by finite differences, clamped to [0,1] at the borders. Their length
                // does not matter, since only the normalized cross product is used.
                Vector3 tu = (f(Mathf.Min(1, u + d), w) - f(Mathf.Max(0, u - d), w)) / d;
                Vector3 tv = (f(u, Mathf.Min(1, w + d)) - f(u, Mathf.Max(0, w - d))) / d;
                Vector3 n = Vector3.Cross(tv, tu).normalized;
                int k = j * (nu + 1) + i;
                // The back layer is the front pushed kal along the negative normal.
                b[k] = p; nr[k] = n; c[k] = p - n * kal;
            }
        // Emits a full copy of the grid with UVs scaled by uvO and two triangles per cell. The
        // back layer passes ters so its triangles face the opposite way.
        void Tabaka(Vector3[] pts, bool ters)
        {
            int bas = v.Count;
            for (int j = 0; j <= nv; j++)
                for (int i = 0; i <= nu; i++) { v.Add(pts[j * (nu + 1) + i]); uv.Add(new Vector2(i / (float)nu * uvO.x, j / (float)nv * uvO.y)); }
            for (int j = 0; j < nv; j++)
                for (int i = 0; i < nu; i++)
                {
                    int a = bas + j * (nu + 1) + i, bb = a + 1, cc = a + nu + 1, dd = cc + 1;
                    Vector3 dis = nr[j * (nu + 1) + i] * (ters ? -1 : 1);
                    Ucgen(v, t, a, cc, dd, dis); Ucgen(v, t, a, dd, bb, dis);
                }
        }
        Tabaka(b, false);
        Tabaka(c, true);
        if (kenar)
        {
            // Dort kenar seridi; yuzleri levhanin orta noktasindan disa bakar.
            for (int e = 0; e < 4; e++)
            {
                // Edges 0 and 1 are the j=0 and j=nv rows; 2 and 3 are the i=0 and i=nu columns.
                // satir collects their grid indices in order.
                int n = e < 2 ? nu : nv;
                int baz = v.Count;
                var satir = new List<int>();
                for (int k = 0; k <= n; k++)
                {
                    int i = e == 2 ? 0 : e == 3 ? nu : k;
                    int j = e == 0 ? 0 : e == 1 ? nv : k;
                    satir.Add(j * (nu + 1) + i);
                }
                // The middle grid sample serves as a reference; each strip faces away from it.
                Vector3 omurga = b[nv / 2 * (nu + 1) + nu / 2];
                for (int k = 0; k <= n; k++)
                {
                    // Each edge sample adds a front and back vertex pair, with the UV y value set
                    // to the thickness.
                    v.Add(b[satir[k]]); uv.Add(new Vector2(k * 0.02f, 0));
                    v.Add(c[satir[k]]); uv.Add(new Vector2(k * 0.02f, kal));
                }
                for (int k = 0; k < n; k++)
                {
                    int a0 = baz + k * 2, a1 = a0 + 1, a2 = a0 + 2, a3 = a0 + 3;
                    Vector3 disYon = (b[satir[k]] + b[satir[k + 1]]) * 0.5f - omurga;
                    // The outward direction has its component along the surface normal removed, so
                    // it lies across the plate rather than through it.
                    Vector3 dn = nr[satir[k]]; disYon -= dn * Vector3.Dot(disYon, dn);
                    Ucgen(v, t, a0, a1, a3, disYon);
                    Ucgen(v, t, a0, a3, a2, disYon);
                }
            }
        }
        var m = new Mesh { name = "Levha" };
        m.SetVertices(v); m.SetUVs(0, uv); m.SetTriangles(t, 0);
        // Layers and strips have separate vertices, so recalculated normals are not averaged
        // across the rims and the edges stay sharp.
        m.RecalculateNormals(); m.RecalculateTangents(); m.RecalculateBounds();
        return m;
    }

    /// <summary>
    /// Appends the triangle in the winding whose edge cross product has a non-negative dot with
    /// dis, swapping b and c when needed.
    /// </summary>
    static void Ucgen(List<Vector3> v, List<int> t, int a, int b, int c, Vector3 dis)
    {
        if (Vector3.Dot(Vector3.Cross(v[b] - v[a], v[c] - v[a]), dis) < 0) { t.Add(a); t.Add(c); t.Add(b); }
        else { t.Add(a); t.Add(b); t.Add(c); }
    }

    /// <summary>
    /// Tube from a to b, with radius r0 at a and r1 at b, built from seg sides and optional flat
    /// end caps.
    /// </summary>
    public static Mesh Boru(Vector3 a, Vector3 b, float r0, float r1, int seg, bool kapak)
    {
        var v = new List<Vector3>(); var n = new List<Vector3>(); var uv = new List<Vector2>(); var t = new List<int>();
        Vector3 d = b - a;
        // le divides below, so a and b must differ.
        float le = d.magnitude;
        Vector3 w = d / le;
        // The helper axis switches to x when the tube is nearly vertical, so the cross product
        // that builds the ring frame does not vanish.
        Vector3 up = Mathf.Abs(w.y) < 0.95f ? Vector3.up : Vector3.right;
        Vector3 g = Vector3.Cross(up, w).normalized;
        Vector3 h = Vector3.Cross(w, g);
        // Slope term: tilting normals by w·eg makes them perpendicular to a tapered side. With
        // r0>r1 they lean toward b.
        float eg = (r0 - r1) / le;
        // seg+1 columns repeat the seam vertex so U runs from 0 to 1. V runs along the length, so
        // textures do not stretch on long tubes.
        for (int i = 0; i <= seg; i++)
        {
            float a0 = i / (float)seg * Mathf.PI * 2;
            Vector3 rv = g * Mathf.Cos(a0) + h * Mathf.Sin(a0);
            Vector3 nn = (rv + w * eg).normalized;
            v.Add(a + rv * r0); n.Add(nn); uv.Add(new Vector2(i / (float)seg, 0));
            v.Add(b + rv * r1); n.Add(nn); uv.Add(new Vector2(i / (float)seg, le));
        }
        for (int i = 0; i < seg; i++)
        {
            int k = i * 2;
            t.AddRange(new[] { k, k + 2, k + 1, k + 1, k + 2, k + 3 });
        }
        // Flips any side triangle whose winding opposes its vertex normals.
        Duzelt(v, n, t, 0);
        if (kapak)
            for (int u = 0; u < 2; u++)
            {
                Vector3 p = u == 0 ? a : b;
                float r = u == 0 ? r0 : r1;
                Vector3 nz = u == 0 ? -w : w;
                // Each cap is a fan around a centre vertex with a flat normal. Only the triangles
                // added from ek on are checked.
                int bas = v.Count;
                v.Add(p); n.Add(nz); uv.Add(new Vector2(0.5f, 0.5f));
                for (int i = 0; i <= seg; i++)
                {
                    float a0 = i / (float)seg * Mathf.PI * 2;
                    Vector3 rv = g * Mathf.Cos(a0) + h * Mathf.Sin(a0);
                    v.Add(p + rv * r); n.Add(nz); uv.Add(new Vector2(0.5f + Mathf.Cos(a0) * 0.5f, 0.5f + Mathf.Sin(a0) * 0.5f));
                }
                int ek = t.Count;
                for (int i = 0; i < seg; i++) t.AddRange(new[] { bas, bas + 1 + i, bas + 2 + i });
                Duzelt(v, n, t, ek);
            }
        var m = new Mesh { name = "Boru" };
        // The explicit normals are kept, since no RecalculateNormals is called.
        m.SetVertices(v); m.SetNormals(n); m.SetUVs(0, uv); m.SetTriangles(t, 0);
        m.RecalculateTangents(); m.RecalculateBounds();
        return m;
    }

    /// <summary>
    /// From index bas on, swaps two indices of any triangle whose edge cross product points against
    /// the sum of its three vertex normals.
    /// </summary>
    static void Duzelt(List<Vector3> v, List<Vector3> n, List<int> t, int bas)
    {
        for (int i = bas; i < t.Count; i += 3)
        {
            Vector3 cross = Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]);
            Vector3 g = n[t[i]] + n[t[i + 1]] + n[t[i + 2]];
            if (Vector3.Dot(cross, g) < 0) { int x = t[i + 1]; t[i + 1] = t[i + 2]; t[i + 2] = x; }
        }
    }

    /// <summary>
    /// Oluk agzi: r0 yaricapli daireden yariG x yariY boyutlu yuvarlatilmis dikdortgene
    /// yumusakca gecen kabuk. Halka istenirse yalnizca uc kesitten tek bir serit uretilir.
    /// </summary>
    public static Mesh Agiz(Vector3 arka, Vector3 uc, double r0d, float yariG, float yariY, bool halka = false)
    {
        // r0 is taken as double and converted at once.
        float r0 = (float)r0d;
        var v = new List<Vector3>(); var n = new List<Vector3>(); var uv = new List<Vector2>(); var t = new List<int>();
        Vector3 ileri = (uc - arka).normalized;
        // The cross section is spanned by world x and a second axis across ileri. ileri must not
        // lie along x, or e2 normalizes to zero.
        Vector3 e1 = Vector3.right;
        Vector3 e2 = Vector3.Cross(ileri, e1).normalized;
        // 36 points around and 12 steps along; ring mode uses one step with both rows at the final
        // shape, forming a band.
        int rs = 36, cs = halka ? 1 : 12;
        for (int j = 0; j <= cs; j++)
        {
            float s = (float)j / cs;
            // Smoothstep eases the change between the round and rectangular ends; in ring mode the
            // shape is held fully rectangular.
            float f = halka ? 1f : s * s * (3f - 2f * s);
            float ry = halka ? yariG : Mathf.Lerp(r0, yariG, f);
            float rz = halka ? yariY : Mathf.Lerp(r0, yariY, f);
            // Superellipse exponent p runs from 2 (circle) to 6. At 45°, |cos|^(2/p) is 0.707 for
            // p=2 and 0.891 for p=6, pushing the corners out toward a rounded square.
            float p = Mathf.Lerp(2f, 6f, f);
            Vector3 mer = Vector3.Lerp(arka, uc, s);
            for (int i = 0; i <= rs; i++)
            {
                float a = i / (float)rs * Mathf.PI * 2;
                float cy = Mathf.Cos(a), sz = Mathf.Sin(a);
                float oy = Mathf.Sign(cy) * Mathf.Pow(Mathf.Abs(cy), 2f / p) * ry;
                float oz = Mathf.Sign(sz) * Mathf.Pow(Mathf.Abs(sz), 2f / p) * rz;
                Vector3 pos = mer + e1 * oy + e2 * oz;
                v.Add(pos);
                // The normal is the ellipse gradient (oy/ry², oz/rz²). The 1e-6 keeps it finite
                // where a radius is zero, as at the start when r0 is 0.
                n.Add((e1 * oy / (ry * ry + 1e-6f) + e2 * oz / (rz * rz + 1e-6f)).normalized);
                uv.Add(new Vector2(i / (float)rs, s * 0.3f));
            }
        }
        for (int j = 0; j < cs; j++)
            for (int i = 0; i < rs; i++)
            {
                // Row j and row j+1 form quads; Duzelt afterwards corrects each quad's facing to
                // match the normals.
                int p0 = j * (rs + 1) + i, p1 = p0 + 1, p2 = p0 + rs + 1, p3 = p2 + 1;
                t.AddRange(new[] { p0, p2, p3, p0, p3, p1 });
            }
        Duzelt(v, n, t, 0);
        var m = new Mesh { name = "Agiz" };
        m.SetVertices(v); m.SetNormals(n); m.SetUVs(0, uv); m.SetTriangles(t, 0);
        m.RecalculateTangents(); m.RecalculateBounds();
        return m;
    }
}
