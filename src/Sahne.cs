/*
 * Builds a snowy Christmas village at runtime and drives its camera every frame. Kur runs the
 * build in a fixed order: materials and lighting presets, cameras, ground, the houses, walls and
 * street furniture along each segment from Harita.Sinirlar, the tree, snow, decorations and
 * reflection probes. Static parts are queued per material in toplu through Parca and ParcaM, and
 * BirlesikBlok turns each queue into one combined object and empties it. KameraKoy places the
 * follow camera with an off-centre projection and blends in shots started by DroneAcilis,
 * GenisCekim and Kutlama. YansimalariCek captures three reflection cubes after Kur.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Random = System.Random;

/// <summary>
/// Karlı Noel köyü sahnesi: mahalle, ağaç, süsler, kar yağışı, ışık ve kamera
/// </summary>
public class Sahne : MonoBehaviour {
    public Camera kam;
    public Camera arkaKam;
    public Transform susler;
    /// <summary>
    /// Parallel to lambaGuc: Cephe and Lamba add each light here and its starting intensity to
    /// lambaGuc in the same call, so index k in both lists refers to the same light.
    /// </summary>
    public readonly List<Light> lambaIsiklari = new List<Light>();
    public readonly List<float> lambaGuc = new List<float>();
    /// <summary>
    /// Decoration lights from Zincirler and AgacSusleri, paired by index with susGuc;
    /// YansimalariCek switches these to zero for one capture and restores them from susGuc.
    /// </summary>
    public readonly List<Light> susIsiklari = new List<Light>();
    public readonly List<float> susGuc = new List<float>();
    public Light ay;
    public ParticleSystem karYagisi;
    /// <summary>
    /// Rewritten by TakipIzdusum on every follow-camera frame with the viewport fraction, measured
    /// from the bottom, at which the horizon lands; with the default pose it comes out equal to
    /// tabanUfuk.
    /// </summary>
    public float ufukY = 0.75f;
    /// <summary>
    /// Viewport fraction, from the bottom, where TakipIzdusum places the ground point that lies
    /// BAHCE ahead of the camera and TAKIP_H below it.
    /// </summary>
    public float bicakY = 0.24f;
    public float egim = 14f;
    public Material zeminMat;
    /// <summary>
    /// Pending mesh pieces grouped by material. Parca and ParcaM append, and BirlesikBlok turns
    /// each list into one combined object and then clears the whole dictionary, so anything added
    /// after a flush ends up in the next group.
    /// </summary>
    readonly Dictionary<Material, List<CombineInstance>> toplu = new Dictionary<Material, List<CombineInstance>>();
    /// <summary>
    /// Set at the end of YansimalariCek on both its paths, including when the cubes were reused and
    /// no probe was rendered.
    /// </summary>
    public bool yansimaBitti;
    Material granit, sive, ahsap, karLit;

    Material beyazBoya, koyuMetal, camMat, fenerMat, tasDuvar;
    /// <summary>
    /// Width of one window cell on a facade (Cephe divides the facade width by it), and also the
    /// forward distance and box depth of the close snow in YakinKar.
    /// </summary>
    public const float GOZ = 2.6f;
    /// <summary>
    /// DUVAR_IC and DUVAR_DIS are how far a boundary wall is extended past a segment end, chosen
    /// per end from disA and disB in Mahalle; both are also reused as trim sizes on facades and
    /// doors.
    /// </summary>
    public const float DUVAR_IC = .12f;
    public const float DUVAR_DIS = .28f;
    /// <summary>
    /// Height of the low stone wall; the fence in Cit starts 8 cm above it.
    /// </summary>
    public const float DUVAR_Y = .9f;
    /// <summary>
    /// Depth of the front garden from the boundary line to the facade, and also the ground distance
    /// that the follow camera's projection is built around.
    /// </summary>
    public const float BAHCE = 2.9f;

    /// <summary>
    /// Depth of each house body behind its facade.
    /// </summary>
    public const float EV_DER = 7f;
    /// <summary>
    /// After Ortam runs this is exactly one of "Gece", "Gunduz" or "Aksamustu"; IsikKarart and the
    /// post-processing settings branch on it.
    /// </summary>
    public string isik = "Aksamustu";
    public float ayTemel;
    /// <summary>
    /// Starts at -1 so the first IsikKarart call with any value from 0 to 1 is never skipped by its
    /// change check.
    /// </summary>
    float sonKarart = -1f;
    /// <summary>
    /// Preset ambient colours kept unscaled, so IsikKarart always multiplies from these and
    /// repeated calls do not compound.
    /// </summary>
    Color ambGok, ambEkvator, ambYer;
    /// <summary>
    /// Viewport fraction where the horizon sits in the default follow pose; Kamera raises it to .82
    /// when the camera only covers the lower part of the screen.
    /// </summary>
    public float tabanUfuk = 0.78f;
    public Transform takip;
    public bool sinemaKapali;
    /// <summary>
    /// Follow-camera smoothing state carried between KameraKoy calls: the smoothed yaw and its
    /// velocity, and yakinK, the smoothed closeness factor.
    /// </summary>
    float kYaw, kYawHiz, yakinK;
    /// <summary>
    /// Smoothed camera position and its SmoothDamp velocity.
    /// </summary>
    Vector3 kPos, kPosHiz;
    bool kHazir; // ilk kare: kamera doğrudan hedefe konur

    // sinema çekimleri: drone açılışı, tur içi geniş plan, kutlama dönüşü
    enum Cekim { Yok, Acilis, Genis, Kutlama }
    Cekim cekim = Cekim.Yok;
    /// <summary>
    /// Timing of the active shot in seconds: cekimT counts up and cekimSure ends it, cekimGiris and
    /// cekimCikis are the blend-in and blend-out lengths; cekimYon is the player's yaw and cekimAci
    /// the starting angle of the celebration orbit.
    /// </summary>
    float cekimT, cekimSure, cekimGiris, cekimCikis, cekimYon, cekimAci;
    Vector3 cekimOdak;
    /// <summary>
    /// True for the opening and celebration shots only; GenisCekim will not start or extend a wide
    /// shot while either is running.
    /// </summary>
    public bool SinemaKilit
    {
        get => cekim == Cekim.Acilis || cekim == Cekim.Kutlama;
    }

    public bool CekimVar
    {
        get => cekim != Cekim.Yok;
    }

    /// <summary>
    /// Chooses which of three wide-shot framings CekimPoz uses: 1, 2, or any other value.
    /// </summary>
    int cekimTur;
    // takip kamerası duruşu
    const float TAKIP_H = 2.55f, TAKIP_B = 0.9f, TAKIP_E = 12f;

    /// <summary>
    /// The meshes and materials from here down are built the first time a method needs them and
    /// reused by every later call.
    /// </summary>
    Mesh citCubuk, citTahta, citRay, citRayKar, citTahtaKar;
    Material citBoya;
    List<CombineInstance> lambaSacak;
    Mesh sacakAmpul;
    Mesh pAmpul;
    Mesh gSimit, gYaprak, gTane, gKurdele;
    Material celenkYesil, celenkKirmizi;
    GameObject lambaKaynak, arabaKaynak;
    Material lambaMat, arabaCam, lastik, farMat, stopMat;
    bool arabaDenendi;
    Mesh kabinAg, camAg, tavanKar;
    ParticleSystem yakinKar;
    Mesh kabloAg, ampulAg;
    ReflectionProbe probA, probB, probC;
    /// <summary>
    /// Static, so the captured cubes outlive this object; Yansimalar checks them to skip probe
    /// rendering on a later Kur.
    /// </summary>
    static RenderTexture kupA, kupB, kupC;

    /// <summary>
    /// Order matters: susler has to exist before Mahalle, because Cephe and Kapi test it to add
    /// window lights and wreaths; Zincirler needs the lamp tops and chain anchors that Mahalle
    /// collects; YakinKar parents itself to the camera made in Kamera; and Yansimalar runs last so
    /// the probes see the finished scene and zeminMat already exists for KupleriVer.
    /// </summary>
    public void Kur(bool susAcik, bool kameraAlani)
    {
        // Malzeme.Yukle runs before any other Malzeme call in this method.
        Malzeme.Yukle();
        sive = Malzeme.Pbr("white_plaster_02", "1k", 1.5f, true, new Color(.95f, .94f, .92f), 0f);
        ahsap = Malzeme.Pbr("brown_planks_05", "1k", 1.2f, true, new Color(.62f, .42f, .3f), 0f);
        granit = Malzeme.Pbr("granite_tile", "1k", 1f, true, new Color(.78f, .78f, .8f), 0f);
        tasDuvar = Malzeme.Pbr("cobblestone_square", "2k", 1.6f, true, new Color(.62f, .6f, .58f), 0f);
        tasDuvar.name = "TasDuvar";
        karLit = new Material(Malzeme.Lit) { name = "KarLit" };
        karLit.SetTexture("_BaseMap", Malzeme.Doku("snow_01", "diff", "2k"));
        karLit.SetTexture("_BumpMap", Malzeme.Doku("snow_01", "nor_gl", "2k"));
        karLit.SetFloat("_BumpScale", .5f);
        karLit.SetFloat("_DunyaUV", 1f);
        karLit.SetFloat("_Doseme", 1.6f);
        karLit.SetFloat("_Smooth", .25f);
        karLit.SetColor("_Color", new Color(1.02f, 1.04f, 1.1f));
        beyazBoya = Malzeme.Duz(new Color(.86f, .86f, .84f), .45f, 0f, 1f);
        koyuMetal = Malzeme.Duz(new Color(.06f, .065f, .07f), .55f, .8f, 1f);
        camMat = Malzeme.Parlak(new Color(2.4f, 1.55f, .85f), 2, 0f, Dokular.Pencere(64, 96), .07f);
        fenerMat = Malzeme.Parlak(new Color(3.2f, 2.3f, 1.3f), 2, 0f, null, .1f);
        // susler is only created here; elsewhere susler != null is the test for whether
        // decorations are on, so with susAcik false it stays unassigned.
        if (susAcik)
        {
            susler = new GameObject("Susler").transform;
            susler.SetParent(transform, false);
        }
        Ortam();
        Kamera(kameraAlani);
        ZeminKur();
        Mahalle(susAcik);
        Agac();
        AgacCevresi();
        KarYagisi();
        // Flushes whatever is still queued in toplu into a group named "Statik"; Mahalle has
        // already flushed each segment's parts under its own "Blok" name.
        BirlesikBlok(toplu, transform, "Statik");
        if (susAcik)
        {
            Zincirler();
            AgacSusleri();
            HediyeKutulari();
        }
        YakinKar();
        // Both globals start at 1; YansimalariCek drops _YK_Susler to 0 only while capturing the
        // third cube.
        Shader.SetGlobalFloat("_YK_Susler", 1f);
        Shader.SetGlobalFloat("_YK_Lamba", 1f);
        Yansimalar();
    }

    /// <summary>
    /// Every part is stored with unit scale, and the first part for a material creates its list.
    /// Parts sharing a material end up in one combined mesh at the next BirlesikBlok.
    /// </summary>
    void Parca(Mesh m, Material mat, Vector3 p, Quaternion q)
    {
        if (!toplu.TryGetValue(mat, out var l)) toplu[mat] = l = new List<CombineInstance>();
        l.Add(new CombineInstance { mesh = m, transform = Matrix4x4.TRS(p, q, Vector3.one) });
    }

    void Ortam()
    {
        // A "-isik" command-line value takes priority, then the saved setting, then "Aksamustu".
        isik = Ayarlar.Arg("-isik") ?? Ayarlar.V.isik ?? "Aksamustu";
        // The comparison is exact and case-sensitive, so any other spelling, such as "gece",
        // becomes the evening preset.
        if (isik != "Gece" && isik != "Gunduz") isik = "Aksamustu";
        var gok = new Material(Malzeme.Gok) { name = "Gok" };
        RenderSettings.skybox = gok;
        float pozlama, sicaklik;
        Quaternion ayYon;
        Color ayRenk;
        float ayGuc, golge;
        // Each of the three presets sets the sky colours, trilight ambient, fog, the directional
        // light's colour, intensity, shadow strength and direction, and the exposure and
        // white-balance values used for post-processing further down.
        if (isik == "Gece")
        {
            gok.SetColor("_Ufuk", new Color(.17f, .13f, .16f));
            gok.SetColor("_Tepe", new Color(.018f, .024f, .06f));
            gok.SetFloat("_UcRenk", 0f);
            gok.SetColor("_Alt", new Color(.17f, .13f, .16f));
            ambGok = new Color(.2f, .24f, .38f);
            ambEkvator = new Color(.17f, .15f, .17f);
            ambYer = new Color(.09f, .08f, .08f);
            RenderSettings.fogColor = new Color(.075f, .075f, .11f);
            RenderSettings.fogDensity = .011f;
            ayRenk = new Color(.62f, .72f, 1f);
            ayGuc = .5f;
            golge = .6f;
            ayYon = Quaternion.Euler(50, 35, 0);
            pozlama = .55f;
            sicaklik = -6f;
        }
        else if (isik == "Gunduz")
        {
            gok.SetColor("_Ufuk", new Color(.8f, .86f, .94f));
            gok.SetColor("_Orta", new Color(.52f, .68f, .92f));
            gok.SetColor("_Tepe", new Color(.22f, .42f, .82f));
            gok.SetFloat("_UcRenk", 1f);
            gok.SetFloat("_Yildiz", 0f);
            gok.SetFloat("_Bulut", .3f);
            ambGok = new Color(.62f, .7f, .9f);
            ambEkvator = new Color(.58f, .6f, .66f);
            ambYer = new Color(.34f, .34f, .38f);
            RenderSettings.fogColor = new Color(.7f, .76f, .86f);
            RenderSettings.fogDensity = .006f;
            gok.SetColor("_Alt", RenderSettings.fogColor);
            ayRenk = new Color(1f, .96f, .9f);
            ayGuc = 1.25f;
            golge = .7f;
            ayYon = Quaternion.Euler(38, -140, 0);
            gok.SetColor("_GunesRenk", new Color(1f, .95f, .85f, .5f));
            pozlama = .15f;
            sicaklik = 0f;
        }
        else
        {
            gok.SetColor("_Ufuk", new Color(.98f, .6f, .46f));
            gok.SetColor("_Orta", new Color(.46f, .43f, .66f));
            gok.SetColor("_Tepe", new Color(.12f, .19f, .42f));
            gok.SetFloat("_UcRenk", 1f);
            gok.SetFloat("_Yildiz", .35f);
            gok.SetFloat("_Bulut", .22f);
            ambGok = new Color(.54f, .6f, .8f);
            ambEkvator = new Color(.58f, .56f, .63f);
            ambYer = new Color(.32f, .33f, .39f);
            RenderSettings.fogColor = new Color(.52f, .47f, .62f);
            RenderSettings.fogDensity = .007f;
            gok.SetColor("_Alt", RenderSettings.fogColor);
            ayRenk = new Color(1f, .84f, .7f);
            ayGuc = .85f;
            golge = .55f;
            ayYon = Quaternion.Euler(16, -140, 0);
            gok.SetColor("_GunesRenk", new Color(1f, .58f, .32f, .85f));
            pozlama = .35f;
            sicaklik = -3f;
        }
        // A directional light shines along its forward axis, so rotating Vector3.back gives the
        // direction from the scene towards the light, which the sky material receives as its sun
        // direction.
        gok.SetVector("_GunesYon", ayYon * Vector3.back);
        RenderSettings.ambientMode = AmbientMode.Trilight;
        RenderSettings.ambientSkyColor = ambGok;
        RenderSettings.ambientEquatorColor = ambEkvator;
        RenderSettings.ambientGroundColor = ambYer;
        RenderSettings.fog = true;
        RenderSettings.fogMode = FogMode.Exponential;
        RenderSettings.defaultReflectionMode = DefaultReflectionMode.Custom;
        var ayO = new GameObject("Ay");
        ayO.transform.SetParent(transform, false);
        ay = ayO.AddComponent<Light>();
        ay.type = LightType.Directional;
        ay.color = ayRenk;
        ay.intensity = ayGuc;
        // Kept so IsikKarart can scale the light from its preset value.
        ayTemel = ayGuc;
        ay.shadows = LightShadows.Soft;
        ay.shadowStrength = golge;
        ay.shadowBias = .05f;
        ay.shadowNormalBias = .4f;
        ayO.transform.rotation = ayYon;

        var so = new GameObject("SonIsleme");
        so.transform.SetParent(transform, false);
        // A global volume at priority 10 with its profile created in code; the night preset gets a
        // lower bloom threshold, stronger bloom and a stronger vignette than the other two.
        var vol = so.AddComponent<Volume>();
        vol.isGlobal = true;
        vol.priority = 10f;
        var prof = ScriptableObject.CreateInstance<VolumeProfile>();
        var bloom = prof.Add<Bloom>(true);
        bloom.threshold.Override(isik == "Gece" ? .9f : 1.05f);
        bloom.intensity.Override(isik == "Gece" ? .95f : .8f);
        bloom.scatter.Override(.72f);
        bloom.highQualityFiltering.Override(true);
        prof.Add<Tonemapping>(true).mode.Override(TonemappingMode.ACES);
        var renkAyar = prof.Add<ColorAdjustments>(true);
        renkAyar.postExposure.Override(pozlama);
        renkAyar.contrast.Override(8f);
        renkAyar.saturation.Override(6f);
        var vinyet = prof.Add<Vignette>(true);
        vinyet.intensity.Override(isik == "Gece" ? .22f : .16f);
        vinyet.smoothness.Override(.5f);
        prof.Add<WhiteBalance>(true).temperature.Override(sicaklik);
        var ton = prof.Add<SplitToning>(true);
        ton.shadows.Override(new Color(.38f, .48f, .66f));
        ton.highlights.Override(new Color(.68f, .56f, .42f));
        ton.balance.Override(-15f);
        vol.sharedProfile = prof;
    }

    public void IsikKarart(float hedef)
    {
        // Calls with a target within .001 of the previous one return at once, so calling this
        // every frame only touches the light and ambient colours when the value changes.
        if (Mathf.Abs(hedef - sonKarart) < .001f) return;
        sonKarart = hedef;
        // Night only moves the directional light and leaves the ambient colours as set in Ortam:
        // hedef 0 gives .72 and hedef 1 gives .5.
        if (isik == "Gece")
        {
            ay.intensity = Mathf.Lerp(.72f, .5f, hedef);
            return;
        }
        // For the other presets the light and all three ambient colours are scaled by k from .3 to
        // 1; for example hedef .5 gives k = .65, so the daytime light becomes 1.25 × .65 ≈ .81.
        float k = Mathf.Lerp(.3f, 1f, hedef);
        ay.intensity = ayTemel * k;
        RenderSettings.ambientSkyColor = ambGok * k;
        RenderSettings.ambientEquatorColor = ambEkvator * k;
        RenderSettings.ambientGroundColor = ambYer * k;
    }

    public void Izdusum() { }

    /// <summary>
    /// Distance from the top of the screen down to the horizon, as a fraction of the full screen
    /// height. A full-screen camera with tabanUfuk .78 gives .22; the .7-high rect with .82 from
    /// Kamera gives 1 − .7 × .82 = .426.
    /// </summary>
    public float UfukEkranUst
    {
        get {
            Rect r = kam.rect;
            return 1f - (r.y + r.height * tabanUfuk);
        }
    }

    /// <summary>
    /// Clamps to 0..1 and evaluates 6x⁵ − 15x⁴ + 10x³, which is 0 at 0, 1 at 1 and .5 at .5, with
    /// flat slope and curvature at both ends; .25 gives about .104. KameraKoy and CekimPoz use it
    /// for shot blends.
    /// </summary>
    static float Smoother(float x)
    {
        x = Mathf.Clamp01(x);
        return x * x * x * (x * (x * 6f - 15f) + 10f);
    }

    /// <summary>
    /// Açılış drone çekimi: yüksekten oyuncunun önüne doğru yumuşak iniş.
    /// </summary>
    public void DroneAcilis(Vector3 oyuncu, float yon)
    {
        // Does nothing when sinemaKapali is set.
        if (sinemaKapali) return;
        cekim = Cekim.Acilis;
        cekimT = 0;
        // 4.8 s is the 3 s descent plus the 1.8 s blend back; cekimGiris is 0 because KameraKoy
        // gives the opening shot full weight from its first frame.
        cekimSure = 4.8f;
        cekimGiris = 0;
        cekimCikis = 1.8f;
        cekimOdak = oyuncu;
        cekimYon = yon;
    }

    // tur için geniş plan; sürerken yeniden çağrılırsa süre uzar
    public void GenisCekim(Vector3 oyuncu, float yon, int tur)
    {
        // Does nothing while cinema is disabled or the opening or celebration shot runs.
        if (sinemaKapali || cekim == Cekim.Acilis || cekim == Cekim.Kutlama) return;
        // A repeat request during the wide shot, before its blend-out begins, lengthens it by 1.2
        // s up to 4 s and keeps the highest tur: a 2.2 s shot called again becomes 3.4 s, then 4
        // s. Once it is blending out, a new shot starts from zero instead.
        if (cekim == Cekim.Genis && cekimT < cekimSure - cekimCikis)
        {
            cekimSure = Mathf.Min(cekimSure + 1.2f, 4f);
            cekimTur = Mathf.Max(cekimTur, tur);
            return;
        }
        cekim = Cekim.Genis;
        cekimT = 0;
        // tur 2 gets 3.2 s, every other value 2.2 s.
        cekimSure = tur == 2 ? 3.2f : 2.2f;
        cekimGiris = .6f;
        cekimCikis = .7f;
        cekimOdak = oyuncu;
        cekimYon = yon;
        cekimTur = tur;
    }

    // kutlama: ağacın çevresinde dönen çekim
    public void Kutlama()
    {
        if (sinemaKapali) return;
        cekim = Cekim.Kutlama;
        cekimT = 0;
        cekimSure = 6.2f;
        cekimGiris = 1f;
        cekimCikis = 1.2f;
        // The orbit in CekimPoz circles the world origin, so the start angle is the camera's
        // current bearing around that origin, and the blend from the follow view starts near where
        // the camera already is.
        Vector3 p = kam.transform.position;
        cekimAci = Mathf.Atan2(p.z, p.x);
    }

    /// <summary>
    /// Computes the shot camera pose for the current cekimT; KameraKoy blends it with the follow
    /// pose. ilerisi is the horizontal direction of cekimYon.
    /// </summary>
    void CekimPoz(out Vector3 p, out Quaternion q, out float fov)
    {
        Vector3 ilerisi = Quaternion.Euler(0, cekimYon, 0) * Vector3.forward;
        Vector3 bakis;
        if (cekim == Cekim.Acilis)
        {
            // Opening: over the first 3 s the camera sinks from 42 m to 32 m up and from 16 m to 9
            // m ahead of the focus point, while the look target draws in from 60 m to 42 m ahead;
            // after 3 s it holds the end pose.
            float u = Smoother(Mathf.Clamp01(cekimT / 3.0f));
            p = cekimOdak + ilerisi * Mathf.Lerp(16, 9, u) + Vector3.up * Mathf.Lerp(42f, 32f, u);
            bakis = cekimOdak + ilerisi * Mathf.Lerp(60f, 42f, u);
            fov = 58;
        }
        else if (cekim == Cekim.Genis)
        {
            // Wide shots advance linearly over the whole duration; all three framings sit behind
            // the player (minus ilerisi) at 16 to 18 m up and differ in distance, look target and
            // field of view.
            float u = Mathf.Clamp01(cekimT / cekimSure);
            if (cekimTur == 1)
            {
                p = cekimOdak - ilerisi * Mathf.Lerp(8, 7, u) + Vector3.up * 16f;
                bakis = cekimOdak + ilerisi * 16 + Vector3.up * 13f;
                fov = 62;
            }
            else if (cekimTur == 2)
            {
                p = cekimOdak - ilerisi * Mathf.Lerp(9, 7f, u) + Vector3.up * Mathf.Lerp(18, 17f, u);
                bakis = cekimOdak + ilerisi * 16;
                fov = 62;
            }
            else
            {
                p = cekimOdak - ilerisi * Mathf.Lerp(10, 8.5f, u) + Vector3.up * Mathf.Lerp(17, 16f, u);
                bakis = cekimOdak + ilerisi * 7;
                fov = 60;
            }
        } else {
            // kutlama turu: ağacın çevresinde yavaş dönüş
            float a = cekimAci + (cekimT / cekimSure) * (2 * Mathf.PI / 7.2f);
            // 50 m radius, 32 m up, looking at a point 3 m above the origin; over the full
            // duration the angle advances 2π/7.2 radians, that is 50°.
            p = new Vector3(Mathf.Cos(a) * 50f, 32, Mathf.Sin(a) * 50f);
            bakis = new Vector3(0, 3, 0);
            fov = 55;
        }
        q = Quaternion.LookRotation((bakis - p).normalized, Vector3.up);
    }

    /// <summary>
    /// Takip kamerasının izdüşümü: ufuk çizgisini ekranda sabit tutan kaydırılmış frustum.
    /// </summary>
    Matrix4x4 TakipIzdusum(float h, float D, float e, float rCarp, float asp)
    {
        // Tangent slopes measured from the view axis, downward negative. The ground point BAHCE
        // ahead and TAKIP_H below lies atan2(2.55, 2.9) ≈ 41.3° below level, so 29.3° below an
        // axis pitched down 12°: aTavan ≈ −.562. The horizon is 12° above that axis, tan ≈ .213.
        float aTavan = -Mathf.Tan(Mathf.Atan2(TAKIP_H, BAHCE) - TAKIP_E * Mathf.Deg2Rad);
        // Vertical span in slope units that puts those two points at bicakY and tabanUfuk for the
        // default pose: (.213 + .562) / (.78 − .24) ≈ 1.435.
        float aciklik = (Mathf.Tan(TAKIP_E * Mathf.Deg2Rad) - aTavan) / (tabanUfuk - bicakY);
        float eRad = e * Mathf.Deg2Rad;
        // Same ground-point slope for the live height h, distance D and pitch e; it equals aTavan
        // when h, D and e are the defaults.
        float aKes = -Mathf.Tan(Mathf.Atan2(h, D) - eRad);
        float carp = aciklik * rCarp;
        // alt is the lower edge (Frustum's bottom argument) and ust is one span above it. The
        // ground point therefore lands at fraction bicakY up the viewport. With the defaults:
        // alt ≈ -0.905 and ust ≈ 0.528, about 70° vertically.
        float alt = aKes - bicakY * carp;
        // One full span above alt; an rCarp below 1 shrinks the span, so the view narrows while
        // the ground point stays at bicakY.
        float ust = alt + carp;
        // Horizon fraction for the live pose, computed before GenisCarpan is applied, so that
        // factor does not change it. Defaults: .24 + (.213 + .562) / 1.435 = .78.
        ufukY = bicakY + (Mathf.Tan(eRad) - aKes) / carp;
        float u = GenisCarpan;
        alt *= u;
        ust *= u;
        // Half width of the near-plane window, from the aspect ratio times the scaled vertical
        // span; the frustum is symmetric left to right and off-centre only vertically.
        float sagU = asp * carp * u / 2f;
        float n = kam.nearClipPlane;
        // Frustum takes the window at the near plane, so every slope is multiplied by n.
        return Matrix4x4.Frustum(-sagU * n, sagU * n, alt * n, ust * n, n, kam.farClipPlane);
    }

    /// <summary>
    /// Multiplies both vertical bounds and the width in TakipIzdusum; 1 leaves the projection
    /// unchanged.
    /// </summary>
    public float GenisCarpan = 1f;

    /// <summary>
    /// Called with the player's position and yaw; yay is added to the camera height and sars shakes
    /// the final pose. Builds the follow pose and projection, blends in any active shot, then
    /// writes the camera and moves the snow emitter.
    /// </summary>
    public void KameraKoy(Vector3 oyuncu, float yon, float yay, Vector3 sars)
    {
        // Unscaled time, so a timeScale pause does not stop the camera; capped at .05 s so one
        // long frame cannot overshoot the smoothing. With a capture frame rate set, every step is
        // exactly one captured frame.
        float dt = Mathf.Min(Time.unscaledDeltaTime, .05f);
        if (Time.captureFramerate > 0) dt = 1f / Time.captureFramerate;
        if (!takip)
        {
            takip = new GameObject("TakipDurusu").transform;
            takip.SetParent(transform, false);
        }
        Vector3 ileri = Quaternion.Euler(0, yon, 0) * Vector3.forward;
        float mesafe = Harita.Uzaklik(oyuncu, ileri, 15f);
        // Closeness factor from mesafe: 3 or less gives 1, 9 or more gives 0, and 6 gives .5.
        float k = 1f - Mathf.InverseLerp(3f, 9f, mesafe);
        // First frame: yaw and closeness start at their targets instead of easing in.
        if (!kHazir) { kYaw = yon; yakinK = k; }
        // Exponential approach with a .45 s time constant, independent of frame rate.
        yakinK = Mathf.Lerp(yakinK, k, 1f - Mathf.Exp(-dt / .45f));
        // Smoothstep of yakinK: .5 stays .5, .25 becomes about .16.
        float yk = yakinK * yakinK * (3f - 2f * yakinK);
        kYaw = Mathf.SmoothDampAngle(kYaw, yon, ref kYawHiz, .14f, Mathf.Infinity, dt);
        // At full closeness the camera rises .4 m to 2.95 m, pitches down 27° instead of 12°, and
        // rCarp drops to .68, narrowing the view.
        float h = TAKIP_H + .4f * yk;
        float e = TAKIP_E + 15f * yk;
        float rC = 1f - .32f * yk;
        Vector3 f = Quaternion.Euler(0, kYaw, 0) * Vector3.forward;
        // The target sits TAKIP_B behind the player along the smoothed yaw, not the raw one.
        Vector3 hedef = new Vector3(oyuncu.x, h + yay, oyuncu.z) - f * TAKIP_B;
        // More than 6 m (36 = 6²) from the target, or on the first frame, the camera jumps there
        // instead of gliding, for instance after the player is moved.
        if (!kHazir || (kPos - hedef).sqrMagnitude > 36f)
        {
            kPos = hedef;
            kPosHiz = Vector3.zero;
            kHazir = true;
        }
        kPos = Vector3.SmoothDamp(kPos, hedef, ref kPosHiz, .08f, Mathf.Infinity, dt);
        Quaternion r = Quaternion.Euler(e, kYaw, 0);
        takip.SetPositionAndRotation(kPos, r);
        float asp = (float)kam.pixelWidth / Mathf.Max(1, kam.pixelHeight);
        Matrix4x4 fru = TakipIzdusum(h, BAHCE, e, rC, asp);
        Vector3 p = kPos + sars * .5f;
        // Shake moves the camera by half of sars and tilts it 6° per unit of sars.y and sars.x.
        Quaternion q = r * Quaternion.Euler(sars.y * 6f, sars.x * 6f, 0);
        // Vertical field of view implied by the off-centre matrix: m11 is 2/(ust − alt), so with
        // the defaults 2/1.435 ≈ 1.394 gives 2·atan(.717) ≈ 71°. It is only stored in fieldOfView;
        // the camera renders with the matrix.
        float view = 2f * Mathf.Atan(1f / Mathf.Max(.01f, fru.m11)) * Mathf.Rad2Deg;
        if (cekim != Cekim.Yok)
        {
            cekimT += dt;
            float u;
            // Blend weight u. Opening: 1 for the first 3 s, then down to 0 over cekimCikis.
            // Others: up over cekimGiris, hold 1, then down over the last cekimCikis. A 2.2 s wide
            // shot with .6 in and .7 out gives .5 at t = .3, 1 at t = 1 and .5 at t = 1.85.
            if (cekim == Cekim.Acilis) u = cekimT < 3f ? 1f : 1f - Smoother((cekimT - 3f) / cekimCikis);
            else u = cekimT < cekimSure - cekimCikis ? Smoother(cekimT / cekimGiris) : 1f - Smoother((cekimT - (cekimSure - cekimCikis)) / cekimCikis);
            CekimPoz(out Vector3 cp, out Quaternion cq, out float cfov);
            p = Vector3.Lerp(p, cp, u);
            q = Quaternion.Slerp(q, cq, u);
            var proj = Matrix4x4.Perspective(cfov, asp, kam.nearClipPlane, kam.farClipPlane);
            var mk = new Matrix4x4();
            // Element-by-element mix of the follow frustum and the shot's symmetric perspective,
            // so the off-centre projection slides into the ordinary one.
            for (int i = 0; i < 16; i++) mk[i] = Mathf.Lerp(fru[i], proj[i], u);
            fru = mk;
            view = Mathf.Lerp(view, cfov, u);
            // By the time cekimT reaches cekimSure the weight is already 0, so the camera is back
            // on the follow pose when the shot is cleared.
            if (cekimT >= cekimSure) cekim = Cekim.Yok;
        }
        kam.transform.SetPositionAndRotation(p, q);
        kam.fieldOfView = Mathf.Clamp(view, 20, 120);
        kam.projectionMatrix = fru;
        // The general snowfall emitter stays 9 m up and 7 m ahead of the player along the raw yaw,
        // so the falling area follows the view.
        if (karYagisi) karYagisi.transform.position = new Vector3(oyuncu.x, 9, oyuncu.z) + Quaternion.Euler(0, yon, 0) * Vector3.forward * 7f;
    }


    /// <summary>
    /// Creates the main HDR camera with post-processing, depth texture and the audio listener;
    /// Izdusum is called last.
    /// </summary>
    void Kamera(bool kameraAlani)
    {
        GameObject co = new GameObject("Kamera");
        co.transform.SetParent(transform, false);
        kam = co.AddComponent<Camera>();
        kam.fieldOfView = 70;
        kam.nearClipPlane = .08f;
        kam.farClipPlane = 260;
        kam.clearFlags = CameraClearFlags.Skybox;
        kam.allowMSAA = true;
        kam.allowHDR = true;
        var urpK = co.AddComponent<UniversalAdditionalCameraData>();
        urpK.renderPostProcessing = true;
        urpK.antialiasing = AntialiasingMode.None;
        urpK.requiresDepthTexture = true;
        co.AddComponent<AudioListener>();
        // In this layout the scene camera fills the lower 70% of the screen and the horizon
        // targets rise to .82; a second camera drawn first (depth −10) with an empty culling mask
        // only clears to a dark colour, which is what shows in the top 30%.
        if (kameraAlani)
        {
            // kamera ekranın alt kısmını kaplar, arkada düz renkli kamera
            kam.rect = new Rect(0, 0, 1f, .7f);
            ufukY = .82f;
            tabanUfuk = .82f;
            GameObject akoc = new GameObject("ArkaKamera");
            akoc.transform.SetParent(transform, false);
            arkaKam = akoc.AddComponent<Camera>();
            arkaKam.depth = -10;
            arkaKam.cullingMask = 0;
            arkaKam.clearFlags = CameraClearFlags.SolidColor;
            arkaKam.backgroundColor = new Color(.012f, .016f, .03f);
            akoc.AddComponent<UniversalAdditionalCameraData>().renderPostProcessing = false;
        }
        Izdusum();
    }

    /// <summary>
    /// Builds the ground as one mesh from 5 m tiles, keeping only tiles that touch a walkable area.
    /// </summary>
    void ZeminKur()
    {
        zeminMat = new Material(Shader.Find("YK/Sokak")) { name = "Sokak" };
        // zemin 5m karelerden; yalnız yürünebilir alana değen kareler üretilir
        Harita.GolgelendiriciyeVer();
        const float DIS = 75f, KARE = 5f;
        var v = new List<Vector3>();
        var t = new List<int>();
        // 150 m across in 5 m tiles: 30 tiles per side, 900 candidates from −75 to +75.
        int n = Mathf.RoundToInt(DIS * 2 / KARE);
        for (int j = 0; j < n; j++)
            for (int i = 0; i < n; i++)
            {
                float dx = -DIS + i * KARE, dz = -DIS + j * KARE;
                bool u = false;
                // Samples a .5 m lattice from .5 m before to .5 m past the tile on both axes, 13 ×
                // 13 points, and stops at the first point Harita.Yurunur accepts, so a tile that
                // only touches a walkable edge is still kept.
                for (float a = -.5f; a <= KARE + .51f && !u; a += .5f)
                    for (float b = -.5f; b <= KARE + .51f && !u; b += .5f)
                        u = Harita.Yurunur(dx + a, dz + b);
                if (!u) continue;
                int k = v.Count;
                v.Add(new Vector3(dx, 0, dz));
                v.Add(new Vector3(dx, 0, dz + KARE));
                v.Add(new Vector3(dx + KARE, 0, dz + KARE));
                v.Add(new Vector3(dx + KARE, 0, dz));
                // Corners go along +z then +x, clockwise seen from above, which Unity treats as
                // the front face, matching the upward normals set below.
                t.AddRange(new[] { k, k + 1, k + 2, k, k + 2, k + 3 });
            }
        var m = new Mesh { name = "Zemin", indexFormat = UnityEngine.Rendering.IndexFormat.UInt32 };
        m.SetVertices(v);
        var nr = new Vector3[v.Count];
        for (int k = 0; k < nr.Length; k++) nr[k] = Vector3.up;
        m.normals = nr;
        m.SetTriangles(t, 0);
        m.RecalculateBounds();
        var fil = Ag.Nesne("Zemin", m, zeminMat, transform, Vector3.zero, Quaternion.identity, false);
        var mr = fil.GetComponent<MeshRenderer>();
        mr.receiveShadows = true;
        // The ground does not sample scene probes; KupleriVer gives zeminMat the captured cubes as
        // textures instead.
        mr.reflectionProbeUsage = ReflectionProbeUsage.Off;
    }

    /// <summary>
    /// For each boundary segment builds the wall, sometimes a fence, the garden strip, a row of
    /// houses, lamps with cars or benches between them and chain anchors, then flushes the
    /// segment's parts as "Blok" plus its index.
    /// </summary>
    void Mahalle(bool susAcik)
    {
        Color[] duvarRenk = {
            new Color(.95f,.8f,.62f), new Color(.86f,.55f,.45f), new Color(.98f,.93f,.8f), new Color(.7f,.8f,.88f),
            new Color(.92f,.72f,.72f), new Color(.8f,.62f,.5f), new Color(.88f,.9f,.72f)
        };
        float[] boylar = { 9.6f, 10.4f, 9.2f, 10.8f, 9.9f, 10.2f, 9.4f };
        // araba renkleri
        Color[] arabaRenk = { new Color(.55f,.05f,.06f), new Color(.08f,.12f,.25f), new Color(.75f,.76f,.78f),
                              new Color(.05f,.05f,.055f), new Color(.12f,.25f,.2f), new Color(.85f,.83f,.78f) };
        var duvarMatlar = new Dictionary<int, Material>();
        var sinirlar = Harita.Sinirlar();
        int evSay = 0;
        int garaj = 0;
        // Fixed seed, so car directions and gift piles come out the same on every run; window
        // lights in Cephe use UnityEngine.Random instead, which is not seeded here.
        var rnd = new Random(7);

        for (int si = 0; si < sinirlar.Count; si++)
        {
            var s = sinirlar[si];
            // ileri runs from s.a to s.b and iy is the segment's normal s.n; the houses stand on
            // the iy side.
            Vector2 ileri = (s.b - s.a).normalized;
            Vector2 iy = s.n;
            Vector3 ileri3 = new Vector3(ileri.x, 0, ileri.y);
            Vector3 iy3 = new Vector3(iy.x, 0, iy.y);
            Quaternion iyQ = Quaternion.LookRotation(iy3);
            float boy = s.Boy;
            float dU = s.disA ? DUVAR_IC : DUVAR_DIS, dS = s.disB ? DUVAR_IC : DUVAR_DIS;
            Duvar(s.a - ileri * dU, s.b + ileri * dS, iy);
            // Fence on two of every three segments: iron where si % 3 is 1, wooden where it is 2,
            // none where it is 0.
            if (si % 3 != 0) Cit(s.a - ileri * dU, s.b + ileri * dS, iy, si % 3 == 1);
            float gA = s.disA ? 0 : 3, gS = s.disB ? 0 : 3;
            Bahce(s.a - ileri * gA, s.b + ileri * gS, iy);
            // Where a dis flag is set, the house row is pulled in from that end by BAHCE (yatay)
            // or by EV_DER + BAHCE; otherwise it reaches BAHCE past the end.
            float kA = s.disA ? (s.yatay ? BAHCE : EV_DER + BAHCE) : -BAHCE;
            float kB = s.disB ? (s.yatay ? BAHCE : EV_DER + BAHCE) : -BAHCE;
            Vector2 v0 = s.a + ileri * kA, v1 = s.b - ileri * kB;
            float gen = Vector2.Distance(v0, v1);
            // Houses only when the row is more than 3.5 m long in the ileri direction.
            if (Vector2.Dot(v1 - v0, ileri) > 3.5f)
            {
                // About 8.2 m per house: a 30 m row gives round(3.66) = 4 houses of 7.5 m each,
                // and every house wider than 4.5 m gets a door.
                int adet = Mathf.Max(1, Mathf.RoundToInt(gen / 8.2f));
                float yUz = gen / adet;
                // +1 when the facade's local right points along ileri, −1 otherwise; used below to
                // pick which side wall of an end house is open.
                float aIsi = Vector3.Dot(iyQ * Vector3.right, ileri3) > 0 ? 1f : -1f;
                for (int e = 0; e < adet; e++)
                {
                    Vector2 mE = v0 + ileri * (yUz * (e + .5f)) + iy * BAHCE;
                    // Heights cycle by evSay % 7. Colours step by 3 modulo 7, which still visits
                    // all seven because 3 and 7 are coprime.
                    var d = new CepheTanim
                    {
                        p = new Vector3(mE.x, 0, mE.y), yon = iyQ.eulerAngles.y,
                        gen = yUz, yuk = boylar[evSay % 7],
                        renk = duvarRenk[(evSay * 3) % 7],
                        kapi = yUz > 4.5f
                    };
                    // Every third house (evSay % 3 == 1) uses the brick material, the rest
                    // plaster.
                    bool tugla = evSay % 3 == 1;
                    // The cache key is the colour index times two plus the brick flag. IndexOf
                    // finds the colour because d.renk was read straight from duvarRenk.
                    int anahtar = Array.IndexOf(duvarRenk, d.renk) * 2 + (tugla ? 1 : 0);
                    // One material per colour and finish pair, shared by every house that needs
                    // it.
                    if (!duvarMatlar.TryGetValue(anahtar, out var duvarM))
                    {
                        duvarM = tugla
                            ? Malzeme.Pbr("brick_wall_006", "2k", 2.4f, true, d.renk, 0f)
                            : Malzeme.Pbr("white_plaster_02", "1k", 2.0f, true, d.renk, 0f);
                        duvarM.name = (tugla ? "Tugla" : "Siva") + anahtar;
                        duvarMatlar[anahtar] = duvarM;
                    }
                    // Side-window flag for Cephe: the first house at a dis/yatay start gets −aIsi,
                    // the last at a dis/yatay end gets aIsi, and a single house that is both gets
                    // 2, meaning both sides.
                    float lB = 0;
                    if (e == 0 && s.disA && s.yatay) lB = -aIsi;
                    if (e == adet - 1 && s.disB && s.yatay) lB = lB != 0 ? 2f : aIsi;
                    // Only houses with an even evSay get their own point light.
                    Cephe(d, duvarM, lB, evSay % 2 == 0);
                    evSay++;
                }
                // Chain anchors every 12 m from 6 m along the row, 5.6 m up and 5 cm in front of
                // the facade line; Zincirler later pairs facing anchors across the street.
                if (susAcik)
                    for (float uz = 6f; uz < gen - 3f; uz += 12f)
                    {
                        Vector2 zu = v0 + ileri * uz + iy * (BAHCE - .05f);
                        zincirUcu.Add((new Vector3(zu.x, 5.6f, zu.y), iy3));
                    }
            }
            // A lamp every 15 m starting 4 m along the segment, .72 m in from the line; each
            // records si so Zincirler only links lamps of the same segment.
            for (float uz = 4f; uz < boy - 3f; uz += 15f)
            {
                Vector2 lambaYer = s.a + ileri * uz + iy * .72f;
                Lamba(new Vector3(lambaYer.x, 0, lambaYer.y), si);
                float en = uz + 7.5f;
                // The slot halfway to the next lamp is used only if it is at least 3.5 m from both
                // segment ends and 2.5 m inside the house row at both ends.
                if (en > 3.5f && en < boy - 3.5f
                    && Vector2.Dot(s.a + ileri * en - v0, ileri) > 2.5f && Vector2.Dot(v1 - (s.a + ileri * en), ileri) > 2.5f)
                {
                    Vector2 yol = s.a + ileri * en;
                    // garaj is tested before it is incremented, so slots go car, bench, car, car,
                    // bench, car; the colour index uses the incremented value, so the first car
                    // gets arabaRenk[1] and the next arabaRenk[3].
                    if (garaj++ % 3 != 1)
                        Araba(new Vector3(yol.x, 0, yol.y) + iy3 * 1.6f, Quaternion.LookRotation(rnd.NextDouble() < .5 ? ileri3 : -ileri3), arabaRenk[garaj % arabaRenk.Length]);
                    else
                        Bank(new Vector3(yol.x, 0, yol.y) + iy3 * 2.15f, Quaternion.LookRotation(iy3));
                }
            }
            // Gift piles only on segments longer than 8 m whose start lies on the edge of the 32 m
            // square around the origin, with |x| or |z| equal to 16 and neither beyond it.
            if (susAcik && boy > 8f
                && (Mathf.Abs(Mathf.Abs(s.a.x) - 16f) < .01f || Mathf.Abs(Mathf.Abs(s.a.y) - 16f) < .01f)
                && Mathf.Abs(s.a.x) <= 16.01f && Mathf.Abs(s.a.y) <= 16.01f)
            {
                Vector2 m = (s.a + s.b) / 2 + ileri * 2.2f + iy * 1.5f;
                HediyeYigini(new Vector3(m.x, 0, m.y), rnd);
            }
            BirlesikBlok(toplu, transform, "Blok" + si);
        }

        // All eave bulbs of every house become one decoration mesh under susler, built only when
        // decorations are on.
        if (lambaSacak != null && susAcik)
            Ag.Nesne("SacakAmpul", Ag.Birlestir(lambaSacak, "SacakAmpul"),
                Malzeme.Parlak(Color.white, 1, .3f, null, .04f), susler, Vector3.zero, Quaternion.identity, false);
        if (pencereAmpul.Count > 0 && susAcik)
        {
            var pencereMat = Malzeme.Parlak(Color.white, 1, 1.0f, null, 0.12f);
            pencereMat.name = "PencereAmpul";
            Ag.Nesne("PencereAmpul", Ag.Birlestir(pencereAmpul, "PencereAmpul"), pencereMat, susler, Vector3.zero, Quaternion.identity, false);
        }

        Gunluk.Yaz("Mahalle: " + sinirlar.Count + " sinir parcasi, " + evSay + " ev, " + lambaTepe.Count + " lamba, " + garaj + " bank/araba");
    }

    // alçak taş duvar: bloklar, granit kapak, kar şeridi ve aralıklı direkler
    void Duvar(Vector2 p0, Vector2 p1, Vector2 n)
    {
        // Splits the wall into equal pieces of at most 2.4 m: 10 m gives five pieces of 2 m, each
        // made 2 mm longer so the joints close.
        Vector2 c = p1 - p0;
        float gen = c.magnitude;
        if (gen < .05f) return;
        c /= gen;
        var qN = Quaternion.LookRotation(new Vector3(n.x, 0, n.y));
        const float dGenis = .4f, dN = .08f;
        int adet = Mathf.Max(1, Mathf.CeilToInt(gen / 2.4f));
        float L = gen / adet;
        var gBoy = Ag.Kutu(new Vector3(L + .002f, DUVAR_Y, dGenis), .015f, 1);
        var gGranit = Ag.Kutu(new Vector3(L + .004f, .06f, dGenis + .05f), .012f, 1);
        var gKar = Ag.Kutu(new Vector3(L + .004f, .07f, dGenis - .02f), 0.03f, 1);
        var gSos = Ag.Kutu(new Vector3(0.46f, 1.1f, dGenis + .04f), 0.02f, 1);
        var gSosG = Ag.Kutu(new Vector3(0.52f, .06f, dGenis + .1f), 0.012f, 1);
        var gSosK = Ag.Kutu(new Vector3(0.46f, .08f, dGenis + .04f), 0.035f, 1);
        for (int e = 0; e < adet; e++)
        {
            Vector2 m = p0 + c * (L * (e + .5f)) + n * dN;
            var mT = new Vector3(m.x, 0, m.y);
            Parca(gBoy, tasDuvar, mT + Vector3.up * (DUVAR_Y / 2), qN);
            Parca(gGranit, granit, mT + Vector3.up * (DUVAR_Y + .03f), qN);
            Parca(gKar, karLit, mT + Vector3.up * (DUVAR_Y + .085f), qN);
        }
        // direkler; uçtakiler içeri çekilir
        for (int e = 0; e <= adet; e++)
        {
            // Piers at every joint including both ends, adet + 1 in all; the end piers are moved
            // .23 m inward, half the .46 m pier width, so they stay within the wall.
            Vector2 m = p0 + c * (L * e) + n * dN;
            if (e == 0) m += c * .23f;
            if (e == adet) m -= c * .23f;
            var mT = new Vector3(m.x, 0, m.y);
            Parca(gSos, tasDuvar, mT + Vector3.up * .55f, qN);
            Parca(gSosG, granit, mT + Vector3.up * 1.13f, qN);
            Parca(gSosK, karLit, mT + Vector3.up * 1.2f, qN);
        }
    }

    /// <summary>
    /// Fence set on top of the wall segment: iron bars spaced .13 m or wooden pickets spaced .16 m
    /// with snow caps, from .3 m in to .25 m short of the end, plus two rails.
    /// </summary>
    void Cit(Vector2 p0, Vector2 p1, Vector2 n, bool demir)
    {
        Vector2 y = p1 - p0;
        float gen = y.magnitude;
        if (gen < 1f) return;
        y = y / gen;
        if (citCubuk == null)
        {
            citCubuk = Ag.Kutu(new Vector3(.024f, .72f, .024f), .004f, 1);
            citTahta = Ag.Kutu(new Vector3(.085f, .62f, .022f), .008f, 1);
            citRay = Ag.Kutu(new Vector3(1f, .04f, .04f), .006f, 1);
            citRayKar = Ag.Kutu(new Vector3(1f, .035f, .055f), .015f, 1);
            citTahtaKar = Ag.Kutu(new Vector3(.085f, .03f, .03f), .012f, 1);
            citBoya = Malzeme.Duz(new Color(.86f, .85f, .82f), .35f, 0f, 1f);
            citBoya.name = "CitBoya";
        }
        var q = Quaternion.LookRotation(new Vector3(n.x, 0, n.y));
        const float dN = .08f, gY = DUVAR_Y + .08f;   // çit duvarın üstünde durur
        float kay = demir ? .13f : .16f;
        for (float u = .3f; u < gen - .25f; u += kay)
        {
            Vector2 nUst = p0 + y * u + n * dN;
            var t = new Vector3(nUst.x, 0, nUst.y);
            if (demir)
                Parca(citCubuk, koyuMetal, t + Vector3.up * (gY + .36f), q);
            else
            {
                Parca(citTahta, citBoya, t + Vector3.up * (gY + .31f), q);
                Parca(citTahtaKar, karLit, t + Vector3.up * (gY + .63f), q);
            }
        }
        // yatay raylar: en fazla 1m'lik parçalar
        var rayMat = demir ? koyuMetal : citBoya;
        // Rails go in 1 m pieces and the last one is shortened: on a 3.2 m fence the pieces are 1,
        // 1 and .6 m, ending .3 m before the end.
        for (float u = .3f; u < gen - .3f; u++)
        {
            float bit = Mathf.Min(1f, gen - .3f - u);
            Vector2 m = p0 + y * (u + bit / 2) + n * dN;
            var mT = new Vector3(m.x, 0, m.y);
            var olcek = new Vector3(bit, 1f, 1f);
            // The rail mesh is 1 m along its x axis and scaled to bit; this rotation lays that
            // axis along the fence line.
            var qc = Quaternion.LookRotation(new Vector3(y.x, 0, y.y)) * Quaternion.Euler(0, 90, 0);
            Matrix4x4 M(float yk) => Matrix4x4.TRS(mT + Vector3.up * yk, qc, olcek);
            ParcaM(citRay, rayMat, M(gY + (demir ? .7f : .52f)));
            ParcaM(citRay, rayMat, M(gY + (demir ? .12f : .16f)));
            if (demir) ParcaM(citRayKar, karLit, M(gY + .745f));
        }
    }

    /// <summary>
    /// Like Parca but takes a full matrix, so pieces can be scaled, as the rails in Cit are.
    /// </summary>
    void ParcaM(Mesh m, Material mat, Matrix4x4 M)
    {
        if (!toplu.TryGetValue(mat, out var l)) toplu[mat] = l = new List<CombineInstance>();
        l.Add(new CombineInstance { mesh = m, transform = M });
    }

    void Bahce(Vector2 p0, Vector2 p1, Vector2 n)
    {
        Vector2 c = p1 - p0;
        float gen = c.magnitude;
        if (gen < .05f) return;
        c /= gen;
        // A single snow slab 2.77 m deep centred 1.615 m along n, so it covers from .23 m to 3 m
        // off the line.
        Vector2 m = (p0 + p1) / 2 + n * 1.615f;
        float B = 2.77f;
        Parca(Ag.Kutu(new Vector3(gen, .06f, B), .02f, 1), karLit, new Vector3(m.x, 0, m.y), Quaternion.LookRotation(new Vector3(n.x, 0, n.y)));
    }

    /// <summary>
    /// Turns each material's list into one object named ad plus the material name under ebeveyn,
    /// with shadows off for materials on the Malzeme.Isik shader, then clears the dictionary so the
    /// next group starts empty.
    /// </summary>
    void BirlesikBlok(Dictionary<Material, List<CombineInstance>> d, Transform ebeveyn, string ad)
    {
        // malzeme başına tek ağ; ışık malzemeleri gölge düşürmez
        foreach (var kp in d)
        {
            bool golge = kp.Key.shader != Malzeme.Isik;
            var f = Ag.Nesne(ad + "_" + kp.Key.name, Ag.Birlestir(kp.Value, ad), kp.Key, ebeveyn, Vector3.zero, Quaternion.identity, golge);
            f.GetComponent<MeshRenderer>().reflectionProbeUsage = ReflectionProbeUsage.Off;
        }
        d.Clear();
    }

    /// <summary>
    /// Builds one house from its description: body, plinth, plaster bands and pilasters, cornice,
    /// roof snow, a grid of windows with an optional door, side windows, eave bulbs and optionally
    /// a point light. W maps house-local points to world, with local +z running from the facade
    /// into the house.
    /// </summary>
    void Cephe(CepheTanim c, Material duvar, float yan, bool isik)
    {
        Quaternion q = Quaternion.Euler(0, c.yon, 0);
        Func<Vector3, Vector3> W = lp => c.p + q * lp;
        float der = EV_DER;
        Parca(Ag.Kutu(new Vector3(c.gen, c.yuk, der), .02f, 1), duvar, W(new Vector3(0, c.yuk / 2, der / 2)), q);
        Parca(Ag.Kutu(new Vector3(c.gen + .1f, .55f, der + .1f), .02f, 1), granit, W(new Vector3(0, .275f, der / 2)), q);
        Parca(Ag.Kutu(new Vector3(c.gen + .08f, .16f, DUVAR_IC), .02f, 1), sive, W(new Vector3(0, 3.25f, -.05f)), q);
        Parca(Ag.Kutu(new Vector3(c.gen + .08f, DUVAR_IC, .1f), .02f, 1), sive, W(new Vector3(0, 6.05f, -.04f)), q);
        Parca(Ag.Kutu(new Vector3(DUVAR_DIS, c.yuk, DUVAR_IC), .02f, 1), sive, W(new Vector3(-c.gen / 2 + .14f, c.yuk / 2, -.05f)), q);
        Parca(Ag.Kutu(new Vector3(DUVAR_DIS, c.yuk, DUVAR_IC), .02f, 1), sive, W(new Vector3(c.gen / 2 - .14f, c.yuk / 2, -.05f)), q);
        Parca(Ag.Kutu(new Vector3(c.gen + .5f, .26f, .16f), .02f, 1), beyazBoya, W(new Vector3(0, c.yuk + .05f, -.3f)), q);
        // çatı karı
        float catiDer = 5.2f, catiAci = 34f;
        // The roof snow slab is tilted 34° back from the eave line.
        Quaternion qC = q * Quaternion.Euler(-catiAci, 0, 0);
        Vector3 saçak = W(new Vector3(0, c.yuk + .18f, -.38f));
        Parca(Ag.Kutu(new Vector3(c.gen + .5f, .22f, catiDer), .06f, 1), karLit, saçak - qC * new Vector3(0, -.11f, -catiDer / 2), qC);
        // Window columns: a 7.5 m facade gives floor(7.5/2.6) = 2 cells of (7.5 − .6)/2 = 3.45 m,
        // centred at x = −1.725 and +1.725.
        int hucre = Mathf.Max(1, Mathf.FloorToInt(c.gen / GOZ));
        float h = (c.gen - .6f) / hucre;

        for (int z = 0; z < 3; z++)
        {
            float uz = z == 0 ? 1.05f : z == 1 ? 3.85f : 6.6f;
            for (int zz = 0; zz < hucre; zz++)
            {
                float lx = -c.gen / 2 + .3f + h * (zz + .5f);
                // On the ground floor the cell at index hucre/2 becomes the door when the facade
                // has one; with two cells that is the one at +1.725.
                if (z == 0 && c.kapi && zz == hucre / 2)
                {
                    Kapi(q, W, lx);
                }
                else
                {
                    Pencere(q, W, new Vector3(lx, uz, 0));
                    // About one in six windows on the lower two floors gets a bulb frame, and only
                    // when decorations are on.
                    if (susler != null && z < 2 && UnityEngine.Random.value < .16f)
                        PencereIsik(W, new Vector3(lx, uz, 0));
                }
            }
        }

        // açık yan cepheler de pencerelenir
        float[] yanlar = yan == 2 ? new[] { -1f, 1f } : yan != 0 ? new[] { yan } : new float[0];
        // yan 2 puts windows on both side walls, ±1 on one, 0 on none; each open side gets two
        // windows per floor at 1.75 m and 5.25 m into the 7 m depth.
        for (int g = 0; g < yanlar.Length; g++)
        {
            float E = yanlar[g];
            Quaternion qE = q * Quaternion.Euler(0, -90 * E, 0);
            Func<Vector3, Vector3> WE = lp => W(new Vector3(E * c.gen / 2, 0, 0) + Quaternion.Euler(0, -90 * E, 0) * lp);
            for (int z = 0; z < 3; z++)
            {
                float uz = z == 0 ? 1.05f : z == 1 ? 3.85f : 6.6f;
                foreach (float k in new[] { 1.75f, 5.25f })
                    Pencere(qE, WE, new Vector3(E * k, uz, 0));
            }
        }

        // The shared list and bulb mesh are created for the first house and collect bulbs from all
        // houses; Mahalle builds them into one object.
        if (lambaSacak == null) { lambaSacak = new List<CombineInstance>(); sacakAmpul = Ag.Kure(.03f, 6, 10); }
        // Bulbs every .42 m along the eave, lowered by up to 6 cm following |sin| with a .84 m
        // period; each bulb's alpha is a random value.
        for (float k = -c.gen / 2 + .2f; k < c.gen / 2 - .1f; k += .42f)
        {
            float nv = Mathf.Abs(Mathf.Sin((k + c.gen / 2) / .84f * Mathf.PI)) * .06f;
            lambaSacak.Add(new CombineInstance {
                mesh = Ag.Renkle(sacakAmpul, new Color(4.2f, 2.9f, 1.3f, UnityEngine.Random.value)),
                transform = Matrix4x4.Translate(W(new Vector3(k, c.yuk - DUVAR_IC - nv, -.42f))) });
        }
        if (!isik) return;
        var isik1 = new GameObject("CepheIsik");
        isik1.transform.SetParent(transform, false);
        isik1.transform.position = W(new Vector3(0, c.yuk * .55f, -2.6f));
        var ba = isik1.AddComponent<Light>();
        ba.type = LightType.Point;
        ba.color = new Color(1f, .7f, .42f);
        ba.intensity = 7f;
        ba.range = 12f;
        ba.shadows = LightShadows.None;
        lambaIsiklari.Add(ba);
        lambaGuc.Add(ba.intensity);
    }

    /// <summary>
    /// Adds a frame of small bulbs around one window to pencereAmpul: 9 across the top and 9 down
    /// each side, 27 in all, with colours cycling through pencereRenk.
    /// </summary>
    void PencereIsik(Func<Vector3, Vector3> W, Vector3 alt)
    {
        if (pAmpul == null) pAmpul = Ag.Kure(.03f, 5, 8);
        float w = 1.15f, h = 1.55f;
        int ki = 0;
        void ekle(Vector3 lp)
        {
            var rk = pencereRenk[ki % pencereRenk.Length];
            // Alpha alternates between 0 and a fixed value from one bulb to the next.
            rk.a = ki % 2 == 0 ? 0 : .08490791f;
            ki++;
            pencereAmpul.Add(new CombineInstance { mesh = Ag.Renkle(pAmpul, rk),
                transform = Matrix4x4.Translate(W(lp)) });
        }
        for (float u = -w / 2 - DUVAR_IC; u <= w / 2 + .121f; u += .165f) ekle(alt + new Vector3(u, h + .13f, -.08f));
        // pencerenin iki yanı
        for (float u = h; u >= .1f; u -= .175f)
        {
            ekle(alt + new Vector3(-w / 2 - .13f, u, -.08f));
            ekle(alt + new Vector3(w / 2 + .13f, u, -.08f));
        }
    }

    // kapı üstü çelenk
    void Celenk(Quaternion q, Func<Vector3, Vector3> W, float lx, float uz)
    {
        // Meshes and the two materials are made once and shared by every wreath.
        if (gSimit == null)
        {
            gSimit = Ag.Simit(.2f, .065f, 28, 10);
            gYaprak = Ag.Kure(.07f, 6, 8);
            gTane = Ag.Kure(.028f, 5, 8);
            gKurdele = Ag.Kutu(new Vector3(.11f, .08f, .03f), .01f, 1);
            celenkYesil = Malzeme.Duz(new Color(.07f, .26f, .11f), .25f, 0, .6f);
            celenkYesil.name = "CelenkYesil";
            celenkKirmizi = Malzeme.Duz(new Color(.75f, .06f, .07f), .5f, 0, 0);
            celenkKirmizi.name = "CelenkKirmizi";
        }
        Vector3 m = new Vector3(lx, uz, -.09f);
        Quaternion qC = q * Quaternion.Euler(90, 0, 0);
        Parca(gSimit, celenkYesil, W(m), qC);
        // Twelve leaves spaced 30° round the ring, each turned to its angle, with a berry on every
        // third one starting at the second (k = 1, 4, 7, 10).
        for (int k = 0; k < 12; k++)
        {
            float a = k / 12f * Mathf.PI * 2;
            Vector3 mk = m + new Vector3(Mathf.Cos(a) * .2f, Mathf.Sin(a) * .2f, -.03f);
            Parca(gYaprak, celenkYesil, W(mk), q * Quaternion.Euler(0, 0, a * Mathf.Rad2Deg));
            if (k % 3 == 1) Parca(gTane, celenkKirmizi, W(mk + new Vector3(Mathf.Cos(a + .3f) * .03f, Mathf.Sin(a + .3f) * .03f, -.06f)), q);
        }
        Parca(gKurdele, celenkKirmizi, W(m + new Vector3(-.06f, -.2f, -.09f)), q * Quaternion.Euler(0, 0, 25));
        Parca(gKurdele, celenkKirmizi, W(m + new Vector3(.06f, -.2f, -.09f)), q * Quaternion.Euler(0, 0, -25));
    }

    /// <summary>
    /// alt is the bottom centre of the window: pane, frame, central bar, a cross bar at 62% height,
    /// sill and snow on the sill.
    /// </summary>
    void Pencere(Quaternion q, Func<Vector3, Vector3> W, Vector3 alt)
    {
        float w = 1.15f, h = 1.55f, kal = .09f, der = .06f;
        Parca(Ag.Kutu(new Vector3(w - .04f, h - .04f, .01f), .002f, 1), camMat, W(alt + new Vector3(0, h / 2, -.006f)), q);
        Parca(Ag.Kutu(new Vector3(w + kal, kal, der), .012f, 1), beyazBoya, W(alt + new Vector3(0, h + kal / 2 - .01f, -der / 2)), q);
        Parca(Ag.Kutu(new Vector3(kal, h, der), .012f, 1), beyazBoya, W(alt + new Vector3(-w / 2, h / 2, -der / 2)), q);
        Parca(Ag.Kutu(new Vector3(kal, h, der), .012f, 1), beyazBoya, W(alt + new Vector3(w / 2, h / 2, -der / 2)), q);
        Parca(Ag.Kutu(new Vector3(.05f, h - .05f, der * .6f), .008f, 1), beyazBoya, W(alt + new Vector3(0, h / 2, -der * .3f)), q);
        Parca(Ag.Kutu(new Vector3(w - .05f, .05f, der * .6f), .008f, 1), beyazBoya, W(alt + new Vector3(0, h * .62f, -der * .3f)), q);
        Parca(Ag.Kutu(new Vector3(w + .26f, .07f, .2f), .012f, 1), sive, W(alt + new Vector3(0, -.035f, -.09f)), q);
        Parca(Ag.Kutu(new Vector3(w + .18f, .06f, .15f), .028f, 1), karLit, W(alt + new Vector3(0, .026f, -.1f)), q);
    }

    void Kapi(Quaternion q, Func<Vector3, Vector3> W, float lx)
    {
        // The door starts at .55 m, the height of the granite plinth in Cephe, with two granite
        // steps below, a lantern above and, when decorations are on, a wreath at 68% of its
        // height.
        float w = 1.25f, h = 2.35f, ayak = .55f;
        Parca(Ag.Kutu(new Vector3(w, h, 0.06f), .01f, 1), ahsap, W(new Vector3(lx, ayak + h / 2, -0.02f)), q);
        Parca(Ag.Kutu(new Vector3(w + .24f, DUVAR_IC, .08f), .012f, 1), beyazBoya, W(new Vector3(lx, ayak + h + .06f, -.04f)), q);
        Parca(Ag.Kutu(new Vector3(DUVAR_IC, h, .08f), .012f, 1), beyazBoya, W(new Vector3(lx - w / 2 - .06f, ayak + h / 2, -.04f)), q);
        Parca(Ag.Kutu(new Vector3(DUVAR_IC, h, .08f), .012f, 1), beyazBoya, W(new Vector3(lx + w / 2 + .06f, ayak + h / 2, -.04f)), q);
        Parca(Ag.Kutu(new Vector3(2f, .18f, .42f), .015f, 1), granit, W(new Vector3(lx, .09f, -.27f)), q);
        Parca(Ag.Kutu(new Vector3(1.7f, .18f, .32f), .015f, 1), granit, W(new Vector3(lx, .27f, -.12f)), q);
        Parca(Ag.Kutu(new Vector3(1.6f, .035f, .26f), .015f, 1), karLit, W(new Vector3(lx, .375f, -.14f)), q);
        Parca(Ag.Kure(.11f, 12, 18), fenerMat, W(new Vector3(lx, ayak + h + .38f, -.18f)), q);
        Parca(Ag.Silindir(.13f, .06f, 24, .004f), koyuMetal, W(new Vector3(lx, ayak + h + .48f, -.18f)), q);
        if (susler != null) Celenk(q, W, lx, ayak + h * .68f);
    }

    /// <summary>
    /// Builds the tree under its own object at agacKonum, turned agacTohum × 47° (235° by default):
    /// base tub with hoops and snow, trunk, one mesh of branch cards and a dark inner cone.
    /// </summary>
    void Agac()
    {
        var p = new GameObject("Agac").transform;
        p.SetParent(transform, false);
        p.localPosition = agacKonum;
        p.localRotation = Quaternion.Euler(0, agacTohum * 47f, 0);
        var gahsap = Malzeme.Pbr("brown_planks_05", "1k", 0.8f, false, new Color(.5f, .33f, .22f), 0f);
        Ag.Nesne("Kaide", Ag.Dondur(new[] {
            new Vector2(0, 0), new Vector2(1.05f, 0), new Vector2(1.08f, .03f), new Vector2(1.15f, .85f),
            new Vector2(1.18f, .88f), new Vector2(1.18f, .92f), new Vector2(1.1f, .92f), new Vector2(1.1f, .88f),
            new Vector2(0, .88f)
        }, 48, true), gahsap, p, Vector3.zero, Quaternion.identity, true);
        Ag.Nesne("Kasnak1", Ag.Simit(1.085f, .025f, 48, 8), koyuMetal, p, new Vector3(0, .2f, 0), Quaternion.identity, true);
        Ag.Nesne("Kasnak2", Ag.Simit(1.14f, .025f, 48, 8), koyuMetal, p, new Vector3(0, .72f, 0), Quaternion.identity, true);
        Ag.Nesne("KaideKar", Ag.Dondur(new[] { new Vector2(0, .95f), new Vector2(.8f, .94f), new Vector2(1.1f, .9f), new Vector2(1.1f, .88f) }, 48, true), karLit, p, Vector3.zero, Quaternion.identity, true);
        Ag.Nesne("Govde", Ag.Dondur(new[] {
            new Vector2(0, .8f), new Vector2(.18f, .8f), new Vector2(.15f, 3f), new Vector2(.05f, agacBoy - .4f), new Vector2(0, agacBoy)
        }, 16, true), Malzeme.Duz(new Color(.18f, .12f, .08f), .15f, 0, 0), p, Vector3.zero, Quaternion.identity, true);

        var agacInce = new Material(Malzeme.Agac) { name = "Agac" };
        agacInce.SetTexture("_BaseMap", Dokular.Dal(256));
        agacInce.SetColor("_Color", new Color(.95f, 1f, .95f));
        agacInce.SetFloat("_Kes", .42f);
        var dalV = new List<Vector3>();
        var dalN = new List<Vector3>();
        var dalU = new List<Vector2>();
        var dalR = new List<Color>();
        var dalT = new List<int>();
        // Seeded with agacTohum, so the branch layout is identical on every run.
        var rnd = new Random(agacTohum);
        float ust = agacTaban, boy = agacBoy;

        // Card count grows with the square of the height, clamped: the default 11.5 m gives
        // 132.25/74 ≈ 1.79, clamped to 1.6, so 5120 cards.
        int adet = Mathf.RoundToInt(3200 * Mathf.Clamp(agacBoy * agacBoy / 74f, .5f, 1.6f));
        // Golden angle, about 2.39996 rad; stepping each card by it spreads the cards evenly round
        // the trunk.
        float altin = Mathf.PI * (3 - Mathf.Sqrt(5f));
        for (int k = 0; k < adet; k++)
        {
            float t = (float)k / adet;
            // Height runs from agacTaban to .2 m below the top; q is 1 at the base and 0 at the
            // top, and yukR is the crown radius at that height.
            float y = Mathf.Lerp(ust, boy - .2f, Mathf.Pow(t, .92f));
            float q = 1f - (y - ust) / (boy - ust);
            float yukR = agacYaricap * Mathf.Pow(q, .95f) + DUVAR_IC;
            float a = k * altin + (float)rnd.NextDouble() * .3f;
            float u = Mathf.Lerp(.45f, 1.4f, q) * (.75f + .5f * (float)rnd.NextDouble());
            // Each card is a quad from a root at 15–40% of the radius out to a tip that droops
            // more near the bottom; dT is its half width, 42% of the length, tilted by a random
            // angle.
            float r = yukR * (.15f + .25f * (float)rnd.NextDouble());
            Vector3 d = new Vector3(Mathf.Cos(a), 0, Mathf.Sin(a));
            float e = Mathf.Lerp(-.05f, -.32f, q) + ((float)rnd.NextDouble() - .5f) * .2f;
            Vector3 bas = d * r + Vector3.up * y;
            Vector3 kafa = bas + (d + Vector3.up * e).normalized * Mathf.Max(u, yukR - r);
            Vector3 ek = Vector3.Cross(Vector3.up, d).normalized;
            float ec = ((float)rnd.NextDouble() - .5f) * .9f;
            Vector3 dT = (ek * Mathf.Cos(ec) + Vector3.up * Mathf.Sin(ec)) * (Vector3.Distance(bas, kafa) * .42f);
            Vector3 n = (d * .75f + Vector3.up * .65f).normalized;
            // Vertex colour holds a brightness b in rgb and a value derived from sart in alpha.
            float sart = Mathf.Clamp01(.25f + .35f * (float)rnd.NextDouble()) * (1f - t * .3f);
            float b = .75f + .35f * (float)rnd.NextDouble();
            int baz = dalV.Count;
            dalV.Add(bas - dT);
            dalV.Add(bas + dT);
            dalV.Add(kafa + dT);
            dalV.Add(kafa - dT);
            dalU.Add(new Vector2(0, 0));
            dalU.Add(new Vector2(1, 0));
            dalU.Add(new Vector2(1, 1));
            dalU.Add(new Vector2(0, 1));
            for (int w = 0; w < 4; w++) { dalN.Add(n); dalR.Add(new Color(b * .95f, b, b * .92f, sart * .42f)); }
            dalT.AddRange(new[] { baz, baz + 1, baz + 2, baz, baz + 2, baz + 3 });
        }
        var m = new Mesh { name = "AgacDallar", indexFormat = UnityEngine.Rendering.IndexFormat.UInt32 };
        m.SetVertices(dalV);
        m.SetNormals(dalN);
        m.SetUVs(0, dalU);
        m.SetColors(dalR);
        m.SetTriangles(dalT, 0);
        m.RecalculateBounds();
        Ag.Nesne("Dallar", m, agacInce, p, Vector3.zero, Quaternion.identity, true);
        Ag.Nesne("IcKoni", Ag.Dondur(new[] {
            new Vector2(0, ust+.1f), new Vector2(agacYaricap*.62f, ust+.2f),
            new Vector2(.08f, boy - .6f), new Vector2(0, boy - .5f) }, 24, true),
            Malzeme.Duz(new Color(.02f, .06f, .03f), .1f, 0, 0), p, Vector3.zero, Quaternion.identity, true);
    }

    /// <summary>
    /// Places one street lamp: the resource and its material are loaded on the first call, then
    /// each copy has all its materials replaced, is scaled to 3.8 m, set on the ground at p and
    /// given a point light.
    /// </summary>
    void Lamba(Vector3 p, int parca)
    {
        if (!lambaKaynak)
        {
            lambaKaynak = Resources.Load<GameObject>("Indirilen/street_lamp_01/street_lamp_01");
            lambaMat = Malzeme.Pbr("street_lamp_01", "1k", 1f, false, Color.white, 1f);
            lambaMat.SetFloat("_KarUst", 1f);
        }
        GameObject o = UnityEngine.Object.Instantiate(lambaKaynak, transform);
        o.name = "SokakLambasi";
        foreach (var r in o.GetComponentsInChildren<Renderer>())
        {
            var m = new Material[r.sharedMaterials.Length];
            for (int i = 0; i < m.Length; i++) m[i] = lambaMat;
            r.sharedMaterials = m;
            r.reflectionProbeUsage = ReflectionProbeUsage.Off;
        }

        // Bounds are measured again after each change because renderer bounds follow the
        // transform: a model 2 m tall is scaled by 1.9, then moved so its lowest point sits at y =
        // 0 and its centre over p.
        Bounds b = Sinirlar(o);
        o.transform.localScale *= 3.8f / Mathf.Max(.01f, b.size.y);     // 3.8m boya ölçekle
        b = Sinirlar(o);
        o.transform.position += new Vector3(p.x - b.center.x, -b.min.y, p.z - b.center.z);
        b = Sinirlar(o);
        var isik1 = new GameObject("LambaIsik");
        isik1.transform.SetParent(o.transform, true);
        isik1.transform.position = new Vector3(b.center.x, b.max.y - .45f, b.center.z);
        var sp = isik1.AddComponent<Light>();
        sp.type = LightType.Point;
        sp.color = new Color(1f, .8f, .55f);
        sp.intensity = 6f;
        sp.range = 11f;
        sp.shadows = LightShadows.None;
        lambaIsiklari.Add(sp);
        lambaGuc.Add(sp.intensity);
        // ışık zincirlerinin asılacağı nokta
        lambaTepe.Add(new Vector3(b.center.x, b.max.y - .8f, b.center.z));
        // The segment index goes in at the same position as the lamp top in lambaTepe.
        lambaParca.Add(parca);
    }

    /// <summary>
    /// Union of every child renderer's bounds; with no renderers it returns zero-size bounds at the
    /// object's position.
    /// </summary>
    public static Bounds Sinirlar(GameObject g)
    {
        var r = g.GetComponentsInChildren<Renderer>();
        if (r.Length == 0) { return new Bounds(g.transform.position, Vector3.zero); }
        Bounds b = r[0].bounds;
        foreach (var x in r) { b.Encapsulate(x.bounds); }
        return b;
    }

    /// <summary>
    /// Bench facing q: three seat slats, two back slats leaning 12°, metal legs and arms at ±.72 m
    /// and snow on the seat.
    /// </summary>
    void Bank(Vector3 m, Quaternion q)
    {
        Vector3 Y(float x, float y, float z) => m + q * new Vector3(x, y, z);
        // Y is a local function that captures q itself, so after this line both Y and the parts
        // use the turned rotation.
        q = q * Quaternion.Euler(0, 180, 0);
        var oturak = Ag.Kutu(new Vector3(1.7f, .035f, .11f), .01f, 1);
        var sirt = Ag.Kutu(new Vector3(1.7f, .1f, .03f), .01f, 1);
        var ayak = Ag.Kutu(new Vector3(.06f, .44f, .5f), .015f, 1);
        var kol = Ag.Kutu(new Vector3(.05f, .05f, .45f), .015f, 1);
        var kar = Ag.Kutu(new Vector3(1.62f, .035f, .3f), .015f, 1);
        for (int k = 0; k < 3; k++)
            Parca(oturak, ahsap, Y(0, .44f, -.12f + k * .12f), q);
        for (int k = 0; k < 2; k++)
            Parca(sirt, ahsap, Y(0, .62f + k * .14f, -.2f - k * .03f), q * Quaternion.Euler(-12, 0, 0));
        foreach (float x in new[] { -.72f, .72f })
        {
            Parca(ayak, koyuMetal, Y(x, .22f, -.02f), q);
            Parca(kol, koyuMetal, Y(x, .6f, .02f), q);
        }
        Parca(kar, karLit, Y(0, .475f, 0), q);
    }

    void Araba(Vector3 m, Quaternion q, Color renk)
    {
        // The load is attempted only once; if the model is missing, every car, including later
        // ones, falls back to ArabaKod.
        if (!arabaDenendi)
        {
            arabaDenendi = true;
            arabaKaynak = Resources.Load<GameObject>("Indirilen/covered_car/covered_car_1k");
        }
        if (!arabaKaynak)
        {
            ArabaKod(m, q, renk);
            return;
        }
        Color[] ortuRenk = {
            new Color(.78f, .8f, .84f), new Color(.48f, .56f, .68f), new Color(.8f, .74f, .62f),
            new Color(.46f, .55f, .48f), new Color(.42f, .42f, .46f), new Color(.62f, .38f, .34f)
        };
        // The cover colour comes from the paint colour's hash, so the same paint always gets the
        // same cover; one material is kept per cover colour.
        Color or = ortuRenk[Mathf.Abs(renk.GetHashCode()) % ortuRenk.Length];
        if (!ortuMat.TryGetValue(or, out var mat))
        {
            mat = Malzeme.Pbr("covered_car", "1k", 1f, false, or, 0f);
            mat.SetFloat("_KarUst", 1f);
            mat.name = "Ortu";
            ortuMat[or] = mat;
        }
        GameObject o = UnityEngine.Object.Instantiate(arabaKaynak, transform);
        o.name = "OrtuluAraba";
        foreach (var r in o.GetComponentsInChildren<Renderer>())
        {
            var ml = new Material[r.sharedMaterials.Length];
            for (int i = 0; i < ml.Length; i++) ml[i] = mat;
            r.sharedMaterials = ml;
            r.reflectionProbeUsage = ReflectionProbeUsage.Off;
        }
        o.transform.rotation = q;
        Bounds b = Sinirlar(o);
        // modelin uzun ekseni yol yönüne gelmeli
        bool ters = Mathf.Abs(Vector3.Dot(q * Vector3.forward, Vector3.right)) > .5f ? b.size.z > b.size.x : b.size.x > b.size.z;
        // Bounds are world axis-aligned. If the road runs mostly along x, the model must be longer
        // in x than in z, otherwise longer in z; when it is not, it is turned 90°.
        if (ters)
        {
            o.transform.rotation = q * Quaternion.Euler(0, 90, 0);
            b = Sinirlar(o);
        }
        // Scales the longer horizontal side to 4.3 m, then grounds and centres the car on m.
        float uzun = Mathf.Max(b.size.x, b.size.z);
        o.transform.localScale *= 4.3f / Mathf.Max(.01f, uzun);
        b = Sinirlar(o);
        o.transform.position += new Vector3(m.x - b.center.x, -b.min.y, m.z - b.center.z);
    }

    /// <summary>
    /// Car built from primitives when the model is missing: body box, cabin and glass prisms, roof
    /// and rear snow, four wheels, head lamps at +z and brake lamps at −z. Paint materials are
    /// cached per colour.
    /// </summary>
    void ArabaKod(Vector3 m, Quaternion q, Color renk)
    {
        Vector3 Y(float x, float y, float z) => m + q * new Vector3(x, y, z);
        if (!arabaCam)
        {
            arabaCam = Malzeme.Duz(new Color(.02f, .025f, .03f), .92f, .2f, 0f);
            lastik = Malzeme.Duz(new Color(.02f, .02f, .02f), .2f, 0f, 0f);
            farMat = Malzeme.Duz(new Color(.42f, .43f, .45f), .9f, .1f, 0f);
            stopMat = Malzeme.Duz(new Color(.22f, .02f, .02f), .85f, .1f, 0f);
        }
        if (!boyaMat.TryGetValue(renk, out var boya))
        {
            boya = Malzeme.Duz(renk, .82f, .35f, 0f);
            boyaMat[renk] = boya;
        }
        Parca(Ag.Kutu(new Vector3(1.76f, .62f, 4.2f), .16f, 1), boya, Y(0, .62f, 0), q);
        if (kabinAg == null)
        {
            kabinAg = Prizma(new[] { new Vector2(-1.3f, .9f), new Vector2(1.05f, .9f), new Vector2(.38f, 1.4f), new Vector2(-.92f, 1.4f) }, .74f);
            // The glass prism is slightly larger than the cabin (.755 against .74 half width), so
            // it shows on the cabin sides.
            camAg = Prizma(new[] { new Vector2(-1.26f, .95f), new Vector2(1f, .95f), new Vector2(.37f, 1.36f), new Vector2(-.89f, 1.36f) }, .755f);
            tavanKar = Prizma(new[] { new Vector2(-.98f, 1.4f), new Vector2(.44f, 1.4f), new Vector2(.36f, 1.47f), new Vector2(-.22f, 1.51f), new Vector2(-.88f, 1.47f) }, .7f);
        }
        Parca(kabinAg, boya, m, q);
        Parca(camAg, arabaCam, m, q);
        Parca(tavanKar, karLit, m, q);
        Parca(Ag.Kutu(new Vector3(1.55f, .06f, .7f), .03f, 1), karLit, Y(0, .95f, -1.75f), q);
        var teker = Ag.Silindir(.33f, .24f, 20, .04f);
        foreach (float x in new[] { -.8f, .8f })
            foreach (float z in new[] { -1.32f, 1.32f })
                Parca(teker, lastik, Y(x, .33f, z), q * Quaternion.Euler(0, 0, 90));
        foreach (float x in new[] { -.62f, .62f })
        {
            Parca(Ag.Kutu(new Vector3(.32f, .12f, .04f), .02f, 1), farMat, Y(x, .72f, 2.1f), q);
            Parca(Ag.Kutu(new Vector3(.3f, .1f, .04f), .02f, 1), stopMat, Y(x, .75f, -2.1f), q);
        }
    }

    // yan kesitten (z,y) iki yanı x=±yari olan kapalı prizma
    static Mesh Prizma(Vector2[] p, float yari)
    {
        var v = new List<Vector3>();
        var t = new List<int>();
        int n = p.Length;
        // Each profile point (x, y) becomes (±yari, y, x); both caps are fans from the first
        // point, wound in opposite directions for the two sides.
        foreach (float s in new[] { -1f, 1f })
        {
            int baz = v.Count;
            foreach (var k in p) v.Add(new Vector3(s * yari, k.y, k.x));
            for (int i = 1; i + 1 < n; i++)
            {
                if (s > 0) t.AddRange(new[] { baz, baz + i + 1, baz + i });
                else t.AddRange(new[] { baz, baz + i, baz + i + 1 });
            }
        }
        // One quad per profile edge, wrapping from the last point back to the first.
        for (int i = 0; i < n; i++)
        {
            Vector2 a = p[i];
            Vector2 b = p[(i + 1) % n];
            int baz = v.Count;
            v.Add(new Vector3(-yari, a.y, a.x));
            v.Add(new Vector3(yari, a.y, a.x));
            v.Add(new Vector3(yari, b.y, b.x));
            v.Add(new Vector3(-yari, b.y, b.x));
            t.AddRange(new[] { baz, baz + 1, baz + 2, baz, baz + 2, baz + 3 });
        }
        var m = new Mesh { name = "Prizma" };
        m.SetVertices(v);
        m.SetTriangles(t, 0);
        m.RecalculateNormals();
        m.RecalculateBounds();
        // yüzler içe bakıyorsa sarımı çevir
        Vector3 merkez = m.bounds.center;
        int[] tr = m.triangles;
        bool ters = false;
        // Checks each triangle's normal against the direction from the mesh centre; at the first
        // one facing inward the winding of every triangle is reversed and the normals recomputed.
        for (int i = 0; i < tr.Length; i += 3)
        {
            Vector3 o = (v[tr[i]] + v[tr[i + 1]] + v[tr[i + 2]]) / 3f;
            if (Vector3.Dot(Vector3.Cross(v[tr[i + 1]] - v[tr[i]], v[tr[i + 2]] - v[tr[i]]), o - merkez) < 0)
            {
                ters = true;
                break;
            }
        }
        if (ters)
        {
            for (int i = 0; i < tr.Length; i += 3)
            {
                int g = tr[i + 1];
                tr[i + 1] = tr[i + 2];
                tr[i + 2] = g;
            }
            m.triangles = tr;
            m.RecalculateNormals();
        }
        return m;
    }

    /// <summary>
    /// Pile of four boxes: three at fixed spots around m and a smaller one with a bow on top at the
    /// height of the tallest base box. Colours and sizes come from rnd, which continues Mahalle's
    /// seeded sequence.
    /// </summary>
    void HediyeYigini(Vector3 m, Random rnd)
    {
        Color[] govde = { new Color(.55f, .04f, .06f), new Color(.05f, .25f, .12f), new Color(.12f, .2f, .55f), new Color(.6f, .45f, .08f), new Color(.45f, .08f, .35f) };
        Color[] serit = { new Color(.95f, .8f, .35f), new Color(.9f, .1f, .12f), new Color(.92f, .92f, .95f), new Color(.7f, .05f, .08f), new Color(.95f, .85f, .4f) };
        Vector3[] yer = { new Vector3(-.35f, 0, -.2f), new Vector3(.35f, 0, -.15f), new Vector3(0, 0, .35f) };
        float ust = 0;
        for (int e = 0; e < 4; e++)
        {
            bool tepe = e == 3;
            int g = rnd.Next(5);
            Vector3 boyut = tepe ? new Vector3(.42f, .36f, .42f)
                : new Vector3(.5f + (float)rnd.NextDouble() * .2f, .4f + (float)rnd.NextDouble() * .15f, .5f + (float)rnd.NextDouble() * .15f);
            if (!tepe) ust = Mathf.Max(ust, boyut.y);
            // The ribbon index (g + e) % 5 shifts from box to box; each box turns by a random
            // angle between −30° and 30°.
            Kutu(m + (tepe ? new Vector3(0, ust, 0) : yer[e]), boyut, govde[g], serit[(g + e) % 5], (float)rnd.NextDouble() * 60f - 30f, tepe);
        }
    }

    /// <summary>
    /// Each gift is its own object under susler with two new materials per call; the ribbons are
    /// slightly larger than the box, and the bow rings are added only when fiyonk is set.
    /// </summary>
    void Kutu(Vector3 p, Vector3 s, Color g, Color sr, float don, bool fiyonk)
    {
        var k = new GameObject("HediyeKutusu").transform;
        k.SetParent(susler, false);
        k.position = p;
        k.rotation = Quaternion.Euler(0, don, 0);
        var gm = Malzeme.Duz(g, .35f, 0f, .8f);
        var sm = Malzeme.Duz(sr, .7f, .3f, 0f);
        Ag.Nesne("Kutu", Ag.Kutu(s, .014f, 1), gm, k, new Vector3(0, s.y / 2, 0), Quaternion.identity, true);
        Ag.Nesne("SeritX", Ag.Kutu(new Vector3(s.x + .006f, s.y + .006f, .06f), .004f, 1), sm, k, new Vector3(0, s.y / 2, 0), Quaternion.identity, true);
        Ag.Nesne("SeritZ", Ag.Kutu(new Vector3(.06f, s.y + .006f, s.z + .006f), .004f, 1), sm, k, new Vector3(0, s.y / 2, 0), Quaternion.identity, true);
        if (!fiyonk) return;
        Ag.Nesne("Fiyonk1", Ag.Simit(.06f, .015f, 20, 8), sm, k, new Vector3(-.045f, s.y + .04f, 0), Quaternion.Euler(0, 0, 70), true);
        Ag.Nesne("Fiyonk2", Ag.Simit(.06f, .015f, 20, 8), sm, k, new Vector3(.045f, s.y + .04f, 0), Quaternion.Euler(0, 0, -70), true);
    }

    // ağacın çevresindeki alçak yuvarlak duvar ve karlı toprak
    void AgacCevresi()
    {
        // Ring wall from radius 2.85 to 3.12, .9 m high, with a granite cap, a snow crest and
        // snowy soil at about .6 m, all centred on this object's origin.
        float ic = 2.85f, dis = 3.12f, yuk = .9f;
        Ag.Nesne("AgacDuvari", Ag.Dondur(new[] {
            new Vector2(ic, 0), new Vector2(dis, 0), new Vector2(dis, yuk), new Vector2(ic, yuk), new Vector2(ic, 0)
        }, 96, false), tasDuvar, transform, Vector3.zero, Quaternion.identity, true);
        Ag.Nesne("AgacDuvarKapak", Ag.Dondur(new[] {
            new Vector2(ic - .03f, yuk), new Vector2(dis + .03f, yuk), new Vector2(dis + .03f, yuk + .06f),
            new Vector2(ic - .03f, yuk + .06f), new Vector2(ic - .03f, yuk)
        }, 96, false), granit, transform, Vector3.zero, Quaternion.identity, true);
        Ag.Nesne("AgacDuvarKar", Ag.Dondur(new[] {
            new Vector2(ic, yuk + .06f), new Vector2(dis, yuk + .06f), new Vector2(dis - .03f, yuk + .11f),
            new Vector2((ic + dis) / 2, yuk + .135f), new Vector2(ic + .03f, yuk + .11f), new Vector2(ic, yuk + .06f)
        }, 96, true), karLit, transform, Vector3.zero, Quaternion.identity, true);
        Ag.Nesne("AgacToprak", Ag.Dondur(new[] {
            new Vector2(0, .62f), new Vector2(ic, .6f), new Vector2(ic, .5f)
        }, 64, true), karLit, transform, Vector3.zero, Quaternion.identity, true);
    }

    void HediyeKutulari()
    {
        // Ten boxes spaced 36° with a .2 rad offset, 1.95–2.3 m from the origin and standing at .6
        // m, the soil height set in AgacCevresi; seed 3 fixes their sizes and turns.
        var rnd = new Random(3);
        Color[] govde = { new Color(.55f, .04f, .06f), new Color(.05f, .25f, .12f), new Color(.12f, .2f, .55f), new Color(.6f, .45f, .08f), new Color(.45f, .08f, .35f) };
        Color[] serit = { new Color(.95f, .8f, .35f), new Color(.9f, .1f, .12f), new Color(.92f, .92f, .95f), new Color(.7f, .05f, .08f), new Color(.95f, .85f, .4f) };
        for (int k = 0; k < 10; k++)
        {
            float a = k * Mathf.PI * 2 / 10f + .2f;
            float r = 1.95f + (float)rnd.NextDouble() * .35f;
            Vector3 s = new Vector3(.4f + (float)rnd.NextDouble() * .3f, .32f + (float)rnd.NextDouble() * .25f, .4f + (float)rnd.NextDouble() * .25f);
            Kutu(new Vector3(Mathf.Cos(a) * r, .6f, Mathf.Sin(a) * r), s, govde[k % 5], serit[(k + 2) % 5], (float)rnd.NextDouble() * 80f, true);
        }
    }

    // cephe önlerindeki çapraz ışık zincirleri için uç noktalar
    readonly List<(Vector3 tepe, Vector3 n)> zincirUcu = new List<(Vector3, Vector3)>();

    /// <summary>
    /// Filled by PencereIsik and built into one object by Mahalle.
    /// </summary>
    readonly List<CombineInstance> pencereAmpul = new List<CombineInstance>();

    /// <summary>
    /// Lamp top points in placement order, read by Zincirler; Mahalle logs their count.
    /// </summary>
    public readonly List<Vector3> lambaTepe = new List<Vector3>();
    readonly List<int> lambaParca = new List<int>();

    /// <summary>
    /// Aynı sınırdaki ardışık lambalar ve karşılıklı cepheler arasına ampul zincirleri gerer.
    /// </summary>
    void Zincirler()
    {
        // Built with size Vector3.one and stretched per cable piece by the scale that Zincir sets.
        kabloAg = Ag.Kutu(Vector3.one, 0, 1);
        ampulAg = Ag.Dondur(new[] {
            new Vector2(0, -.06f), new Vector2(.022f, -.05f), new Vector2(.032f, -.025f),
            new Vector2(.03f, .006f), new Vector2(.015f, .025f), new Vector2(0, .027f)
        }, 10, true);
        var amp = new List<CombineInstance>();
        var kab = new List<CombineInstance>();
        int sayac = 0;
        // Lamps were added in order along each segment, so consecutive entries with the same
        // segment index are neighbours about 15 m apart.
        for (int i = 0; i + 1 < lambaTepe.Count; i++)
            if (lambaParca[i] == lambaParca[i + 1])
                Zincir(amp, kab, lambaTepe[i], lambaTepe[i + 1], .55f, .45f, ref sayac);
        // sokağın iki yanındaki cepheler arasında çapraz zincirler
        int dugum = 0;
        // Each pair of anchors is tested once. It gets a chain only if the facades face each other
        // (normals opposite within dot −.95), the anchors are 8 to 20 m apart, and the line
        // between them runs within about 14° (dot .97) of straight out from the first facade.
        for (int i = 0; i < zincirUcu.Count; i++)
            for (int j = i + 1; j < zincirUcu.Count; j++)
            {
                var u = zincirUcu[i];
                var v = zincirUcu[j];
                if (Vector3.Dot(u.n, v.n) > -.95f) continue;
                Vector3 kiris = v.tepe - u.tepe;
                float d = kiris.magnitude;
                if (d < 8 || d > 20) continue;
                if (Vector3.Dot(kiris / d, -u.n) < .97f) continue;
                Zincir(amp, kab, u.tepe, v.tepe, .75f, .42f, ref sayac);
                dugum++;
            }
        var ampMat = Malzeme.Parlak(Color.white, 1, .35f, null, .04f);
        ampMat.name = "Ampul";
        var kabMat = Malzeme.Duz(new Color(.02f, .03f, .02f), .3f, 0, 0);
        kabMat.name = "Kablo";
        Ag.Nesne("ZincirAmpul", Ag.Birlestir(amp, "ZincirAmpul"), ampMat, susler, Vector3.zero, Quaternion.identity, false);
        Ag.Nesne("ZincirKablo", Ag.Birlestir(kab, "ZincirKablo"), kabMat, susler, Vector3.zero, Quaternion.identity, false);
        // Four fill lights 7 m from the origin on the x and z axes, 5 m up, registered with the
        // other decoration lights.
        foreach (var su in new[] { new Vector3(-7f, 5f, 0), new Vector3(7f, 5f, 0),
                                   new Vector3(0, 5f, -7f), new Vector3(0, 5f, 7f) })
        {
            var isikO = new GameObject("SusIsik");
            isikO.transform.SetParent(susler, false);
            isikO.transform.position = su;
            var pL = isikO.AddComponent<Light>();
            pL.type = LightType.Point;
            pL.color = new Color(1f, .62f, .45f);
            pL.intensity = 2.2f;
            pL.range = 10f;
            pL.shadows = LightShadows.None;
            susIsiklari.Add(pL);
            susGuc.Add(pL.intensity);
        }
        Gunluk.Yaz("Isik zinciri: " + amp.Count + " ampul, " + dugum + " capraz");
    }

    // iki nokta arasında sarkan kablo ve üzerinde ampuller
    void Zincir(List<CombineInstance> amp, List<CombineInstance> kab, Vector3 a, Vector3 b, float sark, float aralik, ref int sayac)
    {
        float L = Vector3.Distance(a, b);
        // Points at 2n + 1 even steps with a parabolic sag that is sark at the middle, since 4t(1
        // − t) is 1 at t = .5. Cable pieces join consecutive points and bulbs hang at the odd
        // ones, so there are n bulbs: a 15 m span at .45 m spacing gives 33 bulbs and 66 pieces.
        int n = Mathf.Max(2, Mathf.RoundToInt(L / aralik));
        Vector3 onceki = a;
        for (int k = 0; k <= n * 2; k++)
        {
            float t = (float)k / (n * 2);
            Vector3 p = Vector3.Lerp(a, b, t) + Vector3.down * sark * 4f * t * (1f - t);
            if (k > 0)
            {
                Vector3 d = p - onceki;
                kab.Add(new CombineInstance { mesh = kabloAg,
                    transform = Matrix4x4.TRS((onceki + p) / 2, Quaternion.LookRotation(d.normalized, Vector3.up), new Vector3(.014f, .014f, d.magnitude)) });
            }
            if (k % 2 == 1)
            {
                Color rk = ampulRenk[sayac % ampulRenk.Length];
                // sayac is shared across all chains by reference, so colours keep cycling through
                // ampulRenk; alpha is the fractional part of sayac × .618: 0, .618, .236, .854 and
                // so on.
                rk.a = sayac * .618f % 1f;
                sayac++;
                amp.Add(new CombineInstance { mesh = Ag.Renkle(ampulAg, rk), transform = Matrix4x4.Translate(p + Vector3.down * .04f) });
            }
            onceki = p;
        }
    }

    /// <summary>
    /// Flat five-pointed star: ten rim points alternate between outer radius rd and inner ri,
    /// starting straight up in 36° steps; a front centre at +kal/2 and a back centre at −kal/2
    /// close it with 20 triangles.
    /// </summary>
    static Mesh Yildiz(float rd, float ri, float kal)
    {
        var v = new List<Vector3>();
        var t = new List<int>();
        v.Add(new Vector3(0, 0, kal / 2));
        v.Add(new Vector3(0, 0, -kal / 2));
        for (int k = 0; k < 10; k++)
        {
            float a = Mathf.PI / 2 + k * Mathf.PI / 5;
            float r = k % 2 == 0 ? rd : ri;
            v.Add(new Vector3(Mathf.Cos(a) * r, Mathf.Sin(a) * r, 0));
        }
        for (int k = 0; k < 10; k++)
        {
            int i0 = 2 + k;
            int i1 = 2 + (k + 1) % 10;
            t.AddRange(new[] { 0, i1, i0 });
            t.AddRange(new[] { 1, i0, i1 });
        }
        var m = new Mesh { name = "Yildiz" };
        m.SetVertices(v);
        m.SetTriangles(t, 0);
        m.RecalculateNormals();
        m.RecalculateBounds();
        return m;
    }

    void AgacSusleri()
    {
        var kucuk = Ag.Kure(.035f, 8, 12);
        var top = Ag.Kure(.12f, 14, 20);
        var ampuller = new List<CombineInstance>();
        var rnd = new Random(agacTohum + 100);
        float alt = agacTaban + .2f, ust = agacBoy - .45f;
        // ağacın çevresine sarmal ampul dizisi
        int adet = Mathf.RoundToInt(560f * agacBoy * agacBoy / 74f);
        // Spiral of bulbs making 9.5 turns from just above the base to below the top: 560 ×
        // 132.25/74 ≈ 1001 bulbs at the default height. Every third bulb is warm white and the
        // others cycle through ampulRenk.
        for (int n = 0; n < adet; n++)
        {
            float t = (float)n / adet;
            float y = Mathf.Lerp(alt, ust, t);
            float q = 1f - (y - agacTaban) / (agacBoy - agacTaban);
            // Slightly inside the crown envelope (93% plus .1 m) so bulbs sit among the branch
            // cards.
            float r = agacYaricap * Mathf.Pow(q, .95f) * .93f + .1f;
            float a = t * Mathf.PI * 2 * 9.5f;
            Vector3 p = agacKonum + new Vector3(Mathf.Cos(a) * r, y - .08f, Mathf.Sin(a) * r);
            Color rk = n % 3 == 0 ? new Color(4.5f, 3f, 1.3f) : ampulRenk[n / 3 % ampulRenk.Length];
            rk.a = (float)rnd.NextDouble();
            ampuller.Add(new CombineInstance { mesh = Ag.Renkle(kucuk, rk), transform = Matrix4x4.Translate(p) });
        }
        Ag.Nesne("AgacAmpulleri", Ag.Birlestir(ampuller, "AgacAmpulleri"), Malzeme.Parlak(Color.white, 1, .45f, null, .04f), susler, Vector3.zero, Quaternion.identity, false);

        var topMat = new[] {
            Malzeme.Duz(new Color(.62f, .04f, .05f), .88f, .35f, 0f),
            Malzeme.Duz(new Color(.9f, .68f, .28f), .85f, 1f, 0f),
            Malzeme.Duz(new Color(.8f, .82f, .86f), .9f, 1f, 0f)
        };
        var toplar = new List<CombineInstance>[3];
        for (int k = 0; k < 3; k++) toplar[k] = new List<CombineInstance>();
        // Baubles scale with height squared like the bulbs, about 161 at the default, split across
        // three materials by k % 3 and stepped by the same angle as altin in Agac.
        int topAdet = Mathf.RoundToInt(90f * agacBoy * agacBoy / 74f);
        for (int k = 0; k < topAdet; k++)
        {
            float y = Mathf.Lerp(alt + .2f, ust - .6f, (k + .5f) / topAdet);
            float q = 1f - (y - agacTaban) / (agacBoy - agacTaban);
            float r = agacYaricap * Mathf.Pow(q, .95f) * .88f + .1f;
            float a = k * 2.39996f + (float)rnd.NextDouble() * .4f;
            Vector3 p = agacKonum + new Vector3(Mathf.Cos(a) * r, y - .18f, Mathf.Sin(a) * r);
            toplar[k % 3].Add(new CombineInstance { mesh = top,
                transform = Matrix4x4.TRS(p, Quaternion.identity, Vector3.one * (.8f + .5f * (float)rnd.NextDouble())) });
        }
        for (int k = 0; k < 3; k++)
            Ag.Nesne("Toplar" + k, Ag.Birlestir(toplar[k], "Toplar"), topMat[k], susler, Vector3.zero, Quaternion.identity, false);

        // tepe yıldızı: çapraz iki yıldız
        float olcek = agacBoy / 8.6f;
        var yildizMat = Malzeme.Parlak(new Color(6.5f, 4.6f, 1.6f), 1, .12f, null, .04f);
        // olcek is the height over 8.6, about 1.34 by default; two identical stars crossed at 90°
        // sit .25·olcek above the tip, facing AgacOn.
        Ag.Nesne("TepeYildiz", Yildiz(.42f * olcek, .18f * olcek, .07f * olcek), yildizMat, susler,
            agacKonum + Vector3.up * (agacBoy + .25f * olcek), Quaternion.LookRotation(AgacOn + Vector3.up * .001f), false);
        Ag.Nesne("TepeYildiz2", Yildiz(.42f * olcek, .18f * olcek, .07f * olcek), yildizMat, susler,
            agacKonum + Vector3.up * (agacBoy + .25f * olcek), Quaternion.LookRotation(AgacOn) * Quaternion.Euler(0, 90, 0), false);

        var io = new GameObject("AgacIsik");
        io.transform.SetParent(susler, false);
        // The tree light stands in front of the tree along AgacOn, 1.2 m beyond the crown radius
        // at 38% of the height; its intensity and range grow with the height.
        io.transform.position = agacKonum + new Vector3(0, agacBoy * .38f, 0) + AgacOn * (agacYaricap + 1.2f);
        var il = io.AddComponent<Light>();
        il.type = LightType.Point;
        il.color = new Color(1f, .72f, .42f);
        il.intensity = 6f * olcek;
        il.range = 7f + agacBoy * .6f;
        il.shadows = LightShadows.None;
        susIsiklari.Add(il);
        susGuc.Add(il.intensity);
    }

    /// <summary>
    /// Kameraya bağlı yakın plan iri kar taneleri.
    /// </summary>
    void YakinKar()
    {
        // Large close flakes in a box in front of the camera, simulated in world space so they
        // drift past as the camera moves; layer 1 keeps them out of the reflection probes.
        var o = new GameObject("YakinKar");
        o.transform.SetParent(kam.transform, false);
        o.layer = 1;    // yansıma probunda görünmez
        o.transform.localPosition = new Vector3(0, .6f, GOZ);
        yakinKar = o.AddComponent<ParticleSystem>();
        var main = yakinKar.main;
        main.loop = true;
        main.startLifetime = 3.2f;
        main.startSpeed = 0f;
        main.startSize = new ParticleSystem.MinMaxCurve(.03f, .06f);
        main.maxParticles = 400;
        main.simulationSpace = ParticleSystemSimulationSpace.World;
        main.startColor = new Color(1, 1, 1, .75f);
        main.prewarm = true;
        var em = yakinKar.emission;
        // 12 per second on the "Az" effect setting, 34 otherwise.
        em.rateOverTime = Ayarlar.V.efekt == "Az" ? 12 : 34;
        var sh = yakinKar.shape;
        sh.shapeType = ParticleSystemShapeType.Box;
        sh.scale = new Vector3(3.2f, 2.4f, GOZ);
        var ve = yakinKar.velocityOverLifetime;
        ve.enabled = true;
        ve.space = ParticleSystemSimulationSpace.World;
        ve.x = new ParticleSystem.MinMaxCurve(-.12f, .18f);
        ve.y = new ParticleSystem.MinMaxCurve(-.55f, -.3f);
        ve.z = new ParticleSystem.MinMaxCurve(-.1f, .1f);
        var col = yakinKar.colorOverLifetime;
        col.enabled = true;
        var g = new Gradient();
        // Flakes fade in over the first 15% of their life and out over the last 20%.
        g.SetKeys(new[] { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) },
                  new[] { new GradientAlphaKey(0, 0), new GradientAlphaKey(.8f, .15f),
                          new GradientAlphaKey(.8f, .8f), new GradientAlphaKey(0, 1) });
        col.color = new ParticleSystem.MinMaxGradient(g);
        var ren = o.GetComponent<ParticleSystemRenderer>();
        ren.sharedMaterial = Malzeme.Parca(Dokular.Leke(64, .25f, "IriKarTanesi"), new Color(.95f, .97f, 1f, 1f), false, .2f, .5f);
        ren.maxParticleSize = .08f;
        ren.shadowCastingMode = ShadowCastingMode.Off;
        ren.receiveShadows = false;
    }

    /// <summary>
    /// Oyuncunun önünde taşınan genel kar yağışı.
    /// </summary>
    void KarYagisi()
    {
        // Wide snowfall in a 26 × 28 m box; KameraKoy moves the emitter every frame.
        var o = new GameObject("KarYagisi");
        o.transform.SetParent(transform, false);
        o.layer = 1;
        karYagisi = o.AddComponent<ParticleSystem>();
        var main = karYagisi.main;
        main.loop = true;
        // Over 12 s at .65–1 m/s downward a flake falls 7.8 to 12 m from the emitter's 9 m height.
        // At 320 per second about 3840 are alive, under the 6000 cap.
        main.startLifetime = 12f;
        main.startSpeed = 0f;
        main.startSize = new ParticleSystem.MinMaxCurve(.022f, .05f);
        main.maxParticles = 6000;
        main.simulationSpace = ParticleSystemSimulationSpace.World;
        main.startColor = new Color(1, 1, 1, .9f);
        main.prewarm = true;
        var em = karYagisi.emission;
        em.rateOverTime = 320f;
        var sh = karYagisi.shape;
        sh.shapeType = ParticleSystemShapeType.Box;
        sh.scale = new Vector3(26f, .5f, 28f);
        var ve = karYagisi.velocityOverLifetime;
        ve.enabled = true;
        ve.space = ParticleSystemSimulationSpace.World;
        ve.x = new ParticleSystem.MinMaxCurve(-.15f, .25f);
        ve.y = new ParticleSystem.MinMaxCurve(-1f, -.65f);
        ve.z = new ParticleSystem.MinMaxCurve(-.15f, .1f);
        var no = karYagisi.noise;
        no.enabled = true;
        no.strength = .35f;
        no.frequency = .25f;
        no.scrollSpeed = .2f;
        var ren = o.GetComponent<ParticleSystemRenderer>();
        ren.sharedMaterial = Malzeme.Parca(Dokular.Leke(64, .35f, "KarTanesi"), new Color(.92f, .95f, 1f, 1f), false, .12f, .55f);
        ren.minParticleSize = .0012f;
        ren.maxParticleSize = .05f;
        ren.shadowCastingMode = ShadowCastingMode.Off;
        ren.receiveShadows = false;
    }

    /// <summary>
    /// Kar yağışının yoğunluğunu temel hızın katı olarak ayarlar.
    /// </summary>
    public void YogunKar(float carpan)
    {
        // The rate is 320 times carpan; above about 1.56 the steady count would pass the 6000 cap
        // set in KarYagisi, so the cap holds the live count there: 2 would need 7680.
        var em = karYagisi.emission;
        em.rateOverTime = 320f * carpan;
    }

    /// <summary>
    /// Unit horizontal direction that the tree's stars and its light face.
    /// </summary>
    static readonly Vector3 AgacOn = new Vector3(-1, 0, -.35f).normalized;
    /// <summary>
    /// Position of all three reflection probes.
    /// </summary>
    static readonly Vector3 PROB = new Vector3(0, 2.2f, -9f);

    public Vector3 agacKonum = Vector3.zero;
    /// <summary>
    /// Tree height, base height and crown radius; the decoration counts and star size in
    /// AgacSusleri follow from them.
    /// </summary>
    public float agacBoy = 11.5f, agacTaban = 1.1f, agacYaricap = 2.7f;
    /// <summary>
    /// Seeds the tree layout (5) and its decorations (105) and sets the tree's turn.
    /// </summary>
    int agacTohum = 5;

    /// <summary>
    /// Bulb colours above 1 for HDR, shared by the tree spiral and the chains.
    /// </summary>
    readonly Color[] ampulRenk =
    {
        new Color(4f, 2.6f, 1.2f), new Color(4.2f, .5f, .35f),
        new Color(.6f, 3.2f, .9f), new Color(.8f, 1.6f, 4.5f),
        new Color(4.2f, 3.2f, .6f)
    };
    /// <summary>
    /// Paint materials from ArabaKod and cover materials from Araba, cached by colour.
    /// </summary>
    readonly Dictionary<Color, Material> boyaMat = new Dictionary<Color, Material>();
    readonly Dictionary<Color, Material> ortuMat = new Dictionary<Color, Material>();
    static readonly Color[] pencereRenk = {
        new Color(3.6f,.5f,.4f), new Color(.6f,3.2f,.7f), new Color(3.6f,2.6f,.8f), new Color(.7f,1.4f,3.8f) };

    void Yansimalar()
    {
        if (kupA && kupB && kupC) { KupleriVer(); return; }    // önceki yüklemeden kalan küpler
        // Without stored cubes, realtime probes are switched on and three probes created;
        // YansimalariCek renders them later.
        QualitySettings.realtimeReflectionProbes = true;
        probA = Prob("YansimaA");
        probB = Prob("YansimaB");
        probC = Prob("YansimaC");
    }

    void KupleriVer()
    {
        // The ground's first cube is the one captured with decorations when decorations exist,
        // otherwise the one captured with the decoration lights off.
        zeminMat.SetTexture("_YansimaA", susler != null ? kupA : kupC);
        zeminMat.SetTexture("_YansimaB", kupB);
    }

    ReflectionProbe Prob(string ad)
    {
        GameObject o = new GameObject(ad);
        o.transform.SetParent(transform, false);
        o.transform.position = PROB;
        var p = o.AddComponent<ReflectionProbe>();
        p.mode = ReflectionProbeMode.Realtime;
        p.refreshMode = ReflectionProbeRefreshMode.ViaScripting;
        p.timeSlicingMode = ReflectionProbeTimeSlicingMode.NoTimeSlicing;
        p.resolution = 512;
        p.hdr = true;
        // Tiny box and zero importance: the probe exists to render into its cube, which reaches
        // the ground through KupleriVer.
        p.size = new Vector3(.01f, .01f, .01f);
        p.importance = 0;
        p.clearFlags = ReflectionProbeClearFlags.Skybox;
        p.farClipPlane = 200;
        p.nearClipPlane = .3f;
        p.cullingMask = ~(1 << 1);  // kar parçacıkları yansımaya girmez
        // 512-pixel HDR cube with mipmaps, assigned as the probe's render target.
        var rt = new RenderTexture(512, 512, 16, RenderTextureFormat.ARGBHalf);
        rt.dimension = UnityEngine.Rendering.TextureDimension.Cube;
        rt.useMipMap = true;
        rt.autoGenerateMips = true;
        rt.name = ad;
        rt.Create();
        p.realtimeTexture = rt;
        return p;
    }

    IEnumerator Cek(ReflectionProbe p)
    {
        int id = p.RenderProbe();
        // Waits at most 30 frames for the render to finish, then one more frame.
        for (int k = 0; k < 30 && !p.IsFinishedRendering(id); k++) yield return null;
        yield return null;
    }

    /// <summary>
    /// Captures the three cubes in order, changing the lighting between them through the caller's
    /// isikAyarla callback: B with isikAyarla(0), A with isikAyarla(1), C also with the decoration
    /// lights and _YK_Susler off. Then restores the lights, keeps the textures in the static
    /// fields, removes the probes and turns realtime probes off.
    /// </summary>
    public IEnumerator YansimalariCek(Action<float> isikAyarla)
    {
        // With no probes, as when Yansimalar reused earlier cubes, it waits a frame, applies
        // isikAyarla(1) and reports done.
        if (!probA || !probB || !probC) { yield return null; isikAyarla(1f); yansimaBitti = true; yield break; }
        isikAyarla(0);
        yield return null;
        yield return Cek(probB);
        isikAyarla(1);
        yield return null;
        yield return Cek(probA);
        Shader.SetGlobalFloat("_YK_Susler", 0);
        // The decoration lights are at 0 for capture C only; susGuc gives their intensities back.
        for (int k = 0; k < susIsiklari.Count; k++) susIsiklari[k].intensity = 0;
        yield return null;
        yield return Cek(probC);
        isikAyarla(1);
        Shader.SetGlobalFloat("_YK_Susler", 1);
        for (int k = 0; k < susIsiklari.Count; k++) susIsiklari[k].intensity = susGuc[k];
        kupA = probA.realtimeTexture;
        kupB = probB.realtimeTexture;
        kupC = probC.realtimeTexture;
        foreach (var p in new[] { probA, probB, probC })
        {
            // The texture is detached before the probe's object is destroyed; the static fields
            // keep the references to the cubes.
            p.realtimeTexture = null;
            Destroy(p.gameObject);
        }
        probA = probB = probC = null;
        QualitySettings.realtimeReflectionProbes = false;
        KupleriVer();
        yansimaBitti = true;
    }

    /// <summary>
    /// Input to Cephe: p is the point on the facade's base line, yon its yaw in degrees, gen and
    /// yuk its width and height, renk the wall colour, and kapi whether a door replaces a
    /// ground-floor window.
    /// </summary>
    struct CepheTanim
    {
        public Vector3 p;
        public float yon;
        public float gen;
        public float yuk;
        public Color renk;
        public bool kapi;
    }
}
