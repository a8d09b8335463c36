/*
 * A MonoBehaviour that drives the player's snow-clearing tool each frame. It picks the active tool
 * from the level and the timed boosts, animates a swap between tool models, sweeps the tool's
 * footprint over a Pist in interpolated sub-steps, and turns the cleared volume into piles, a
 * load-and-dump ("pof") mechanic and particle effects. Kur must run before anything else, because
 * it builds the models, lights and particle systems that every other method uses. Kare is the
 * per-frame entry. Yukselt, Boz, HizX2 and Yavaslat only change the timers and level that Aktif,
 * HedefGenislik and HizCarpani read.
 */
using UnityEngine;

public class Itici : MonoBehaviour
{
    public int seviye = 1; // 1 = Kürek, 2 = İtici, 3 = Üfleyici
    /// <summary>
    /// Seconds left of the gold blower; while positive it overrides everything else in Aktif. Kare
    /// counts it down.
    /// </summary>
    public float superKalan;
    /// <summary>
    /// Seconds left of the toy shovel; it only matters while superKalan is zero.
    /// </summary>
    public float zayifKalan;
    /// <summary>
    /// Signed timer: positive is seconds of speed x2, negative is seconds of slowdown, zero is
    /// neither. Kare moves it toward zero from either side.
    /// </summary>
    public float hizKalan;

    /// <summary>
    /// One model per Alet value, indexed by casting the Alet to int. Kur and Isit loop over indices
    /// 0 to 4 and cast them back to Alet.
    /// </summary>
    readonly AletModel[] modeller = new AletModel[5];
    private Transform kok;
    private ParticleSystem topak, toz, jet, parilti;
    private Light parlama;
    /// <summary>
    /// Current blade width in metres, eased toward HedefGenislik in Kare. The sweep, the piles and
    /// the particles all read it.
    /// </summary>
    public float genislik = 0.6f;
    /// <summary>
    /// Scratch buffer for the points handed to Pist.Siyir: four corners of the current step plus
    /// four from the previous step, hence eight.
    /// </summary>
    readonly Vector2[] nokta = new Vector2[8];

    public const float ONDE = 2f; // Aletin oyuncunun önündeki sabit uzaklığı (m)
    /// <summary>
    /// Scales the particle density that Savur derives from the cleared volume.
    /// </summary>
    public float SavurCarpan = 1f;

    /// <summary>
    /// Distance ahead of the player where the rear edge of the corridor strip sits.
    /// </summary>
    private const float ARKA = 0.3f;
    // Önceki karedeki alet noktaları (uç ve arka, sol/sağ): ara çizgileri kapatır
    private Vector3 onSol, onSag, arSol, arSag, kOnSol, kOnSag, kArSol, kArSag;
    /// <summary>
    /// Player ground position and heading from the previous frame. Kare interpolates from them to
    /// the current pose when oncekiVar is true.
    /// </summary>
    private Vector3 oncekiOyuncu;
    private float oncekiYon;
    /// <summary>
    /// False means the next sweep has no earlier corners to join to and runs as a single step.
    /// Sifirla and AlanAc set it to false.
    /// </summary>
    private bool oncekiVar;
    /// <summary>
    /// Width used in the previous frame, used to detect growth of the blade.
    /// </summary>
    private float oncekiGen;
    /// <summary>
    /// Smoothed cleared volume per second (cells times Pist.HucreHacim, divided by dt).
    /// </summary>
    public float sonM3Sn;
    /// <summary>
    /// Load pushed ahead of the blade, kept in 0..1. It rises while clearing and is dumped by Pof.
    /// </summary>
    public float onYuk = 0f;
    /// <summary>
    /// True only in the frame in which Pof ran.
    /// </summary>
    public bool pofOldu;
    /// <summary>
    /// Remaining seconds of the impact shake.
    /// </summary>
    private float darbeT = 0f;
    /// <summary>
    /// Heading from the last frame, used to measure the turn rate in degrees per second.
    /// </summary>
    private float sonYon;
    /// <summary>
    /// Fractional emission accumulators. Each frame adds the particles owed, whole units are
    /// emitted, and the remainder carries over, so low rates still emit now and then.
    /// </summary>
    private float tasmaB = 0f;
    private float topakB, tozB, jetB, cigB;

    // Bu karenin alet uçları ve merkezi
    public Vector3 SolUc, SagUc, Merkez;
    // Aletin o anki duruşu: oyuncu koşuyor gibi ileri-geri sallanan tutma
    float yaylanma;

    // Alet değişince eski model iner, yenisi çıkar; aynı anda bir model açıktır.
    private Alet gosterilen, eskiAlet;
    /// <summary>
    /// True only in the frame in which a model swap starts.
    /// </summary>
    public bool gecisOldu;
    /// <summary>
    /// Swap progress from 0 to 1 over 0.4 s. A value of 1 means idle, and starting at 1 means no
    /// swap plays at startup.
    /// </summary>
    float gecisT = 1f;
    Light aletIsik;

    /// <summary>
    /// Depth in metres of the blade band, measured from the tip backwards, that is swept at each
    /// sub-step.
    /// </summary>
    float BantDer(Alet a)
    {
        switch (a)
        {
            case Alet.Oyuncak: return 0.27f;
            case Alet.Kurek: return 0.46f;
            case Alet.Itici: return 0.22f;
            default: return 0.62f;
        }
    }

    /// <summary>
    /// Full width of the corridor strip running from the tip back toward the player. Kare never
    /// lets it exceed the blade width.
    /// </summary>
    float KoridorGen(Alet a)
    {
        switch (a)
        {
            case Alet.Oyuncak: return 0.20f;
            case Alet.Kurek: return 0.36f;
            case Alet.Itici: return 0.8f;
            default: return 0.3f;
        }
    }

    /// <summary>
    /// Starts a 0.45 s shake that Kare fades linearly to zero.
    /// </summary>
    public void Darbe() { darbeT = 0.45f; }

    public float Yuk
    {
        // Ratio of sonM3Sn to a capacity of width×0.35×2.6×HizCarpani, with a floor of 0.05.
        // Example: a shovel at 0.6 m with factor 0.85 gives 0.464, so clearing 0.232 m³/s yields
        // 0.5. Blowers are scaled so the result never passes 0.2.
        get { float max = Mathf.Max(0.05f, genislik * 0.35f * 2.6f * HizCarpani); return Ufleyici ? 0.2f * Mathf.Clamp01(sonM3Sn / max) : Mathf.Clamp01(sonM3Sn / max); }
    }
    // Aktif alet: önce üst alet, sonra zayıflatma, sonra seviyedeki alet
    public Alet Aktif
    {
        get
        {
            // The gold timer wins over the toy timer, and both win over the level.
            if (superKalan > 0f) return Alet.Altin;
            if (zayifKalan > 0f) return Alet.Oyuncak;
            return seviye switch { 1 => Alet.Kurek, 2 => Alet.Itici, _ => Alet.Ufleyici };
        }
    }
    /// <summary>
    /// Base width in metres for each tool. The default branch covers Oyuncak.
    /// </summary>
    public static float TemelGenislik(Alet a)
    {
        return a switch
        {
            Alet.Altin => 6.0f,
            Alet.Ufleyici => 3.0f,
            Alet.Itici => 1.5f,
            Alet.Kurek => 0.60f,
            _ => 0.32f,
        };
    }
    /// <summary>
    /// Display names used in event and upgrade messages. The default branch is the toy shovel.
    /// </summary>
    public static string Ad(Alet a) => a switch
    {
        Alet.Altin => "Altın üfleyici",
        Alet.Ufleyici => "Kar üfleyici",
        Alet.Itici => "Kar itici",
        Alet.Kurek => "Kar küreği",
        _ => "Oyuncak kürek",
    };
    /// <summary>
    /// The gold tool counts as a blower too, so it gets the jet, no front load and no piles.
    /// </summary>
    public bool Ufleyici => Aktif == Alet.Ufleyici || Aktif == Alet.Altin;
    // Aletin öne doğru payı yoktur.
    float OnPay(Alet a) => 0f;
    /// <summary>
    /// Returns the width unchanged; the result is what AletModel.Kur receives.
    /// </summary>
    float ModelGen(Alet a, float g) => g;
    public float HedefGenislik
    {
        get
        {
            float g = TemelGenislik(Aktif);
            // The cap keeps Altin at 6, while Ufleyici goes from 3 to 6 and Itici from 1.5 to 3.
            if (hizKalan > 0f) g = Mathf.Min(6f, g * 2.0f); // Hız x2 alet genişliğini iki katına çıkar
            return g;
        }
    }
    public float HizCarpani
    {
        get
        {
            float carpan = Aktif switch { Alet.Oyuncak => 0.70f, Alet.Kurek => 0.85f, Alet.Itici => 1.00f, _ => 1.10f };
            // A slowdown halves the factor. Example: Kurek under speed x2 gives 1.7, and Itici
            // under slowdown gives 0.5.
            if (hizKalan > 0f) carpan *= 2.0f; else if (hizKalan < 0f) carpan *= 0.5f;
            return carpan;
        }
    }

    /// <summary>
    /// Builds the whole rig: the five models, hidden, under a fresh "Alet" root, then the two
    /// lights and the particle systems. The model of the current tool is shown and sized to the
    /// target width at once.
    /// </summary>
    public void Kur()
    {
        kok = new GameObject("Alet").transform; kok.SetParent(transform, false);
        for (int i = 0; i < 5; i++) { modeller[i] = new AletModel((Alet)i, kok); modeller[i].kok.gameObject.SetActive(false); }
        gosterilen = Aktif;
        genislik = HedefGenislik;
        // Goster runs first so that only the current model is visible, then that model is built at
        // the starting width.
        Goster(gosterilen); modeller[(int)gosterilen].Kur(ModelGen(gosterilen, genislik));

        // Sıcak alet ışığı
        var iso = new GameObject("AletIsik"); iso.transform.SetParent(kok, false);
        iso.transform.localPosition = new Vector3(0f, 3.4f, -1.2f);
        aletIsik = iso.AddComponent<Light>(); aletIsik.type = LightType.Point;
        aletIsik.color = new Color(1f, 0.95f, 0.88f);
        aletIsik.intensity = 6.5f; aletIsik.range = 7.5f; aletIsik.shadows = LightShadows.None;

        // The swap flash light starts at intensity 0. Parla raises it to 2.5, and Kare fades it
        // back.
        var go = new GameObject("GecisParlama"); go.transform.SetParent(kok, false);
        go.transform.localPosition = new Vector3(0f, 0.6f, -0.4f);
        parlama = go.AddComponent<Light>();
        parlama.type = LightType.Point;
        parlama.color = new Color(1f, 0.85f, 0.5f);
        parlama.intensity = 0f; parlama.range = 5f; parlama.shadows = LightShadows.None;

        ParcacikKur();
    }

    /// <summary>
    /// Activates exactly one model, the one for the given tool, and deactivates the other four.
    /// </summary>
    void Goster(Alet a) { for (int i = 0; i < 5; i++) modeller[i].kok.gameObject.SetActive(i == (int)a); }

    /// <summary>
    /// Builds a world-space particle system with emission and shape turned off, so particles appear
    /// only through explicit Emit calls. Play is still needed so that the emitted particles
    /// simulate. The texture, colour, softness, light factor and additive flag all go to
    /// Malzeme.Parca.
    /// </summary>
    private ParticleSystem Sistem(string ad, Texture doku, Color renk, float yumusak, float isik, int enCok, float yercekimi, bool toplamali = false)
    {
        var go = new GameObject(ad); go.transform.SetParent(transform, false);
        var ps = go.AddComponent<ParticleSystem>();
        // The new system is stopped and emptied before its main settings are changed.
        ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        var m = ps.main;
        m.loop = true; m.playOnAwake = false;
        // World space keeps emitted particles where they were spawned while the tool moves on.
        m.simulationSpace = ParticleSystemSimulationSpace.World;
        m.maxParticles = enCok;
        m.gravityModifier = yercekimi;
        var e = ps.emission; e.enabled = false;
        var sh = ps.shape; sh.enabled = false;
        var r = go.GetComponent<ParticleSystemRenderer>();
        // Her sistemin kendi malzemesi var
        r.sharedMaterial = Malzeme.Parca(doku, renk, toplamali, yumusak, isik);
        r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        r.receiveShadows = false;
        // Caps each particle's on-screen size at 8% of the viewport.
        r.maxParticleSize = 0.08f;
        ps.Play();
        return ps;
    }

    // Çekim sırasında alet ışığı söner
    private void LateUpdate()
    {
        // Fades the tool light toward 0 while the scene reports CekimVar, and back toward 6.5
        // otherwise, at 12 per second. That is about half a second from full to off. Unscaled time
        // lets the fade run even when the time scale is 0. The null checks make this do nothing
        // before Kur or before the game and scene exist.
        if (aletIsik && Oyun.O && Oyun.O.sahne) aletIsik.intensity = Mathf.MoveTowards(aletIsik.intensity, Oyun.O.sahne.CekimVar ? 0f : 6.5f, Time.unscaledDeltaTime * 12f);
    }

    private void ParcacikKur()
    {
        // TOPAK — ıslak kar, yumuşak küre
        topak = Sistem("Topak", Dokular.Topak(64),
            new Color(1, 1, 1, 1), 0.010f, 0.25f, 5000, 1.7f);
        // Alpha stays at 1 until 75% of the lifetime, then fades out.
        var col = topak.colorOverLifetime; col.enabled = true;
        var g1 = new Gradient();
        g1.SetKeys(new[] { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) },
            new[] { new GradientAlphaKey(1f, 0), new GradientAlphaKey(1f, 0.75f), new GradientAlphaKey(0f, 1f) });
        col.color = g1;
        // Each clod gets a random constant spin between -4 and 4 per second.
        var rot = topak.rotationOverLifetime; rot.enabled = true; rot.z = new ParticleSystem.MinMaxCurve(-4f, 4f);

        // TOZ — toz zerrecikleri
        toz = Sistem("Toz", Dokular.Leke(32, 0.25f, "KarTozu"),
            new Color(1, 1, 1, 0.85f), 0.020f, 0.35f, 6000, 0.25f);
        var c2 = toz.colorOverLifetime; c2.enabled = true;
        var g2 = new Gradient();
        g2.SetKeys(new[] { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) },
            new[] { new GradientAlphaKey(0f, 0), new GradientAlphaKey(0.9f, 0.1f), new GradientAlphaKey(0.5f, 0.6f), new GradientAlphaKey(0f, 1f) });
        c2.color = g2;
        // Drag slows dust quickly, so it hangs in the air instead of flying away.
        var lim = toz.limitVelocityOverLifetime; lim.enabled = true; lim.drag = 2.6f; lim.multiplyDragByParticleSize = false;

        // JET — üfleyici ağzından çıkan kar jeti
        jet = Sistem("Jet", Dokular.Topak(64),
            new Color(1, 1, 1, 1), 0.010f, 0.25f, 6000, 1.2f);
        // The jet reuses the clods' fade gradient g1.
        var c3 = jet.colorOverLifetime; c3.enabled = true; c3.color = g1;
        var lim2 = jet.limitVelocityOverLifetime; lim2.enabled = true; lim2.drag = 0.7f; lim2.multiplyDragByParticleSize = false;

        // PARILTI — alet geçişindeki kıvılcımlar
        parilti = Sistem("Parilti", Dokular.Kivilcim(64),
            new Color(1.6f, 1.25f, 0.60f, 1), 0.010f, 0f, 300, 0.4f, toplamali: true);
        var c4 = parilti.colorOverLifetime; c4.enabled = true;
        var g4 = new Gradient();
        g4.SetKeys(new[] { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) },
            new[] { new GradientAlphaKey(1f, 0), new GradientAlphaKey(0f, 1f) });
        c4.color = g4;
    }

    /// <summary>
    /// Projects onto the ground plane: x stays x, and z becomes y.
    /// </summary>
    private static Vector2 Xz(Vector3 p) => new Vector2(p.x, p.z);

    // Bir kare: süreleri işler, modeli yerleştirir, aletin geçtiği alanı sıyırır
    // ve sıyrılan hücre sayısını döner.
    public long Kare(float dt, Vector3 oyuncu, float yon, float hiz, bool yuruyor, Pist pist)
    {
        // Süreli üst alet ya da zayıflatma bitince seviyedeki alet geri gelir
        if (superKalan > 0f) { superKalan -= dt; if (superKalan <= 0f) { superKalan = 0f; Oyun.O.Olay(Ad(Aktif) + " geri geldi"); } }
        // Ad(Aktif) is evaluated after the timer is zeroed, so the message names the tool that is
        // now active.
        if (zayifKalan > 0f) { zayifKalan -= dt; if (zayifKalan <= 0f) { zayifKalan = 0f; Oyun.O.Olay(Ad(Aktif) + " geri geldi"); } }
        // Hız x2 ya da yavaşlatma bitince hız normale döner
        if (hizKalan > 0f) { hizKalan -= dt; if (hizKalan <= 0f) { hizKalan = 0f; Oyun.O.Olay("Hız x2 bitti"); } }
        else if (hizKalan < 0f) { hizKalan += dt; if (hizKalan >= 0f) { hizKalan = 0f; Oyun.O.Olay("Yavaşlatma bitti"); } }

        // The tool actually in effect this frame. Sweep shapes and piles use it even while the
        // swap animation still shows the old model.
        Alet ham = Aktif;
        // Example: going from a 0.6 m shovel to the 1.5 m pusher takes about 0.11 s.
        genislik = Mathf.MoveTowards(genislik, HedefGenislik, dt * 8f);

        gecisOldu = false;
        // A new swap starts only after the previous one finished. A change in the middle of a swap
        // just retargets gosterilen, and eskiAlet stays as it was.
        if (ham != gosterilen && gecisT >= 1f)
        {
            eskiAlet = gosterilen; gosterilen = ham; gecisT = 0f; gecisOldu = true; Parla();
        }
        else if (ham != gosterilen) gosterilen = ham;
        if (gecisT < 1f) gecisT = Mathf.Min(1f, gecisT + dt / 0.4f);

        // The old model is shown for the first half of the swap and the new one for the second
        // half.
        Alet g = gecisT < 0.5f ? eskiAlet : gosterilen;
        Goster(g);
        // sal rises from 0 to 1 over the first half and falls back over the second, then gets
        // smoothstepped. At gecisT 0.5 it is 1, so the model is fully lowered at the moment it is
        // replaced.
        float sal = gecisT < 0.5f ? gecisT / 0.5f : 1f - (gecisT - 0.5f) / 0.5f;
        sal = gecisT >= 1f ? 0f : sal * sal * (3f - 2f * sal);
        AletModel M = modeller[(int)g];
        // A model being shown for a tool that is no longer in effect is built at its base width.
        // The current tool uses the eased width.
        M.Kur(ModelGen(g, g == ham ? genislik : TemelGenislik(g)));
        // Eski alet aşağı iner, yenisi yukarı çıkar — kısa kayış
        M.anim.localPosition = new Vector3(0, -1.1f * sal, -0.9f * sal);
        M.anim.localRotation = Quaternion.Euler(-25f * sal, 0, 0);

        // At 9 per second, a 2.5 flash is gone in about 0.28 s.
        if (parlama.intensity > 0f)
            parlama.intensity = Mathf.MoveTowards(parlama.intensity, 0f, dt * 9f);

        Quaternion rot = Quaternion.Euler(0f, yon, 0f);
        Vector3 ileri = rot * Vector3.forward;
        Vector3 sag = rot * Vector3.right;
        // Merkez lies on the ground plane (y = 0), ONDE metres ahead of the player.
        Merkez = new Vector3(oyuncu.x, 0, oyuncu.z) + ileri * ONDE;

        // Oyuncu yürürken aletin ucu öne-arkaya sallanır
        if (yuruyor)
            yaylanma += dt * hiz * 2.6f;
        float ritim = yuruyor ? Mathf.Sin(yaylanma) * 0.7f : 0f;
        if (darbeT > 0f) darbeT = Mathf.Max(0, darbeT - dt);
        // Titreşim: üfleyici motoru, darbe ve yük
        float titr = (Ufleyici ? Mathf.Sin(Time.time * 95f) * 0.05f : 0)
            + (darbeT > 0f ? Mathf.Sin(Time.time * 85f) * 7f * darbeT / 0.45f : 0f)
            + Yuk * 0.35f * Mathf.Sin(Time.time * 47f) * Mathf.Clamp01(hiz);
        // Auger turn rate in degrees per second, higher while snow is being cleared.
        float burgu = sonM3Sn > 0.01f ? 760f : 260f;

        // Yürürken hafif yana yalpalama
        float dalga = yuruyor ? Mathf.Sin(yaylanma * 0.5f) * 0.012f : 0f;
        // The root that carries the lights gets the plain pose. Only the visible model gets the
        // pitch sway, shake, sideways offset and roll.
        kok.SetPositionAndRotation(Merkez, rot);
        M.kok.SetPositionAndRotation(Merkez + sag * dalga,
            rot * Quaternion.Euler(ritim + titr, 0f, dalga * 40f));
        // Not every model has an auger, so the check skips tools without one.
        if (M.burgu) M.burgu.Rotate(Vector3.right, dt * burgu, Space.Self);

        float onPay = OnPay(ham);
        // Tip points for this frame, from the eased width.
        SolUc = Merkez - sag * genislik / 2f;
        SagUc = Merkez + sag * genislik / 2f;

        long toplam = 0;
        Vector3 m = new Vector3(oyuncu.x, 0, oyuncu.z);
        // Önceki kareden bu kareye alet en çok 3 cm'lik adımlarla ilerletilir (en çok 24 adım)
        int adim = 1;
        if (oncekiVar)
        {
            // These are compared with onSol and onSag, the tips of the last sub-step of the
            // previous frame. The larger of the two distances sets the step count.
            Vector3 ucSol = Merkez + ileri * onPay - sag * genislik / 2f;
            Vector3 ucSag = Merkez + ileri * onPay + sag * genislik / 2f;
            float mesafe = Mathf.Max(Vector3.Distance(ucSol, onSol), Vector3.Distance(ucSag, onSag));
            adim = Mathf.Clamp(Mathf.CeilToInt(mesafe / 0.03f), 1, 24);
        }
        for (int adimIndeksi = 1; adimIndeksi <= adim; adimIndeksi++)
        {
            // t reaches 1 at the last step, so the last sub-step is exactly the current pose.
            float t = (float)adimIndeksi / adim;
            // LerpAngle takes the shorter way around, so going from 350 to 10 passes through 0.
            float aYon = oncekiVar ? Mathf.LerpAngle(oncekiYon, yon, t) : yon;
            // With no previous pose, every step uses the current pose.
            Vector3 aOyuncu = oncekiVar ? Vector3.Lerp(oncekiOyuncu, m, t) : m;
            Quaternion aRot = Quaternion.Euler(0f, aYon, 0f);
            Vector3 aIleri = aRot * Vector3.forward;
            Vector3 aSag = aRot * Vector3.right;
            // Bıçak bandı: uçtan geriye BantDer kadar
            Vector3 aUc = aOyuncu + aIleri * (ONDE + onPay);
            Vector3 aArka = aUc - aIleri * BantDer(ham);
            // Rear end of the corridor, ARKA metres ahead of the player.
            Vector3 kUc = aOyuncu + aIleri * ARKA;
            float yarim = genislik / 2f;
            // The corridor is never wider than the blade. For Itici, 0.8/2 = 0.4 against a half
            // width of 0.75, giving 0.4. Blowers fall to 0.3, giving 0.15.
            float kYari = Mathf.Min(yarim, KoridorGen(ham) / 2f);
            Vector3 uSol = aUc - aSag * yarim, uSag = aUc + aSag * yarim;
            Vector3 arkaSol = aArka - aSag * yarim, arkaSag = aArka + aSag * yarim;
            int o = 0;
            nokta[o++] = Xz(uSol); nokta[o++] = Xz(uSag); nokta[o++] = Xz(arkaSol); nokta[o++] = Xz(arkaSag);
            // After the first step, the previous step's band corners are handed over together with
            // the current ones, so the area between the two poses is included.
            if (oncekiVar) { nokta[o++] = Xz(onSol); nokta[o++] = Xz(onSag); nokta[o++] = Xz(arSol); nokta[o++] = Xz(arSag); }
            // Siyir returns a cell count, which is added to toplam.
            toplam += pist.Siyir(nokta, o, Xz(aIleri));
            // Koridor: aletin ucundan oyuncunun önüne uzanan dar yol
            Vector3 kuSol = aUc - aSag * kYari;
            Vector3 kuSag = aUc + aSag * kYari;
            Vector3 kaSol = kUc - aSag * kYari;
            Vector3 kaSag = kUc + aSag * kYari;
            o = 0;
            nokta[o++] = Xz(kuSol); nokta[o++] = Xz(kuSag); nokta[o++] = Xz(kaSol); nokta[o++] = Xz(kaSag);
            if (oncekiVar) { nokta[o++] = Xz(kOnSol); nokta[o++] = Xz(kOnSag); nokta[o++] = Xz(kArSol); nokta[o++] = Xz(kArSag); }
            toplam += pist.Siyir(nokta, o, Xz(aIleri));
            // Both sets of corners are stored after both sweeps, so the next sub-step and the next
            // frame join onto this pose.
            onSol = uSol; onSag = uSag; arSol = arkaSol; arSag = arkaSag; kOnSol = kuSol; kOnSag = kuSag; kArSol = kaSol; kArSag = kaSag;
            oncekiVar = true;
        }
        // Alet büyürken yeni genişleyen alan bir kez bütünüyle sıyrılır
        if (genislik > oncekiGen + 0.0001f)
        {
            Vector3 u = m + ileri * (ONDE + onPay), k = m + ileri * ARKA;
            float hGen = genislik / 2f;
            nokta[0] = Xz(u - sag * hGen); nokta[1] = Xz(u + sag * hGen); nokta[2] = Xz(k - sag * hGen); nokta[3] = Xz(k + sag * hGen);
            toplam += pist.Siyir(nokta, 4, Xz(ileri));
        }
        oncekiGen = genislik;
        oncekiYon = yon; oncekiOyuncu = m;
        // Cells cleared times the volume of one cell gives the cubic metres for this frame.
        float hacim = toplam * (float)pist.HucreHacim;
        // Exponential smoothing toward the instantaneous rate. At 60 fps the factor 1−e^(−10dt)
        // closes about 15% of the gap per frame, and the dt floor avoids dividing by zero.
        sonM3Sn = Mathf.Lerp(sonM3Sn, hacim / Mathf.Max(dt, 0.0001f), 1 - Mathf.Exp(-dt * 10f));

        // Önde yük birikir; oyuncu durunca ya da sert dönünce yük bir kerede devrilir (pof).
        // Üfleyicide yük birikmez.
        pofOldu = false;
        if (!Ufleyici)
        {
            // Load builds only while cells are being cleared and speed is above 0.3.
            bool yuk = toplam > 0 && hiz > 0.3f;
            // Turn rate in degrees per second; DeltaAngle keeps it correct across the 0/360 wrap.
            float donme = Mathf.Abs(Mathf.DeltaAngle(sonYon, yon)) / Mathf.Max(dt, 0.0001f);
            // The growth rate is 0.22×clamp01(sonM3Sn/0.15+0.3): 0.066 per second with nothing
            // flowing, and the full 0.22 from 0.105 m³/s up. Without load the value drains at 0.25
            // per second.
            if (yuk) onYuk = Mathf.Min(1f, onYuk + dt * 0.22f * Mathf.Clamp01(sonM3Sn / 0.15f + 0.3f));
            else onYuk = Mathf.Max(0f, onYuk - dt * 0.25f);
            // A dump needs more than 0.35 of load and either a near stop (below 0.15) or a turn
            // faster than 110 degrees per second.
            if (onYuk > 0.35f && (hiz < 0.15f || donme > 110f)) Pof(ileri, sag, ham);
        }
        else onYuk = 0f;
        // Stored after the dump check so the next frame measures the turn from this heading.
        sonYon = yon;

        // Sıyrılan kar aletin önüne ve iki yanına kol olarak birikir
        if (toplam > 0 && !Ufleyici && gecisT >= 1f)
        {
            Vector2 merkez2 = Xz(Merkez + ileri * onPay);
            Vector2 ileri2 = Xz(ileri), sag2 = Xz(sag);
            float gen = genislik;
            // Base depth: the deepest of three samples 0.75 m ahead of the centre and of each tip,
            // with the tips moved 0.15 m inward.
            float dTaban = Mathf.Max(pist.DerinlikAt(Merkez.x + ileri.x * 0.75f, Merkez.z + ileri.z * 0.75f),
                Mathf.Max(pist.DerinlikAt(SolUc.x + ileri.x * 0.75f + sag.x * 0.15f, SolUc.z + ileri.z * 0.75f + sag.z * 0.15f),
                          pist.DerinlikAt(SagUc.x + ileri.x * 0.75f - sag.x * 0.15f, SagUc.z + ileri.z * 0.75f - sag.z * 0.15f)));
            float ustTaban = ham switch { Alet.Oyuncak => 0.05f, Alet.Kurek => 0.10f, _ => 0.14f };
            // Example: Kurek with base depth 0.2 and load 0.5 gives 0.04+0.03+0.06 = 0.13, under
            // the cap of 0.10+0.045 = 0.145, so 0.13.
            float pstYuk = Mathf.Clamp(0.2f * dTaban + 0.03f + 0.12f * onYuk, 0.03f, ustTaban + (ham == Alet.Oyuncak ? 0.03f : 0.09f) * onYuk);
            // 80% of the cleared cells, truncated, go into the front pile.
            pist.Biriktir(merkez2, ileri2, sag2,
                          0.06f, 0.06f + Mathf.Min(0.7f, 0.25f + gen * 0.3f), gen / 2 + 0.05f, Mathf.Min(0.35f, gen * 0.3f), 1.3f,
                          dTaban, pstYuk, (long)(toplam * 0.8f));
            // Yan kollar: karın bir kısmı aletin iki yanına dökülür
            long ic = (long)(toplam * (ham == Alet.Oyuncak ? 0.08f : 0.18f)) / 2;
            foreach (float taraf in new[] { -1f, 1f })
            {
                Vector3 dis = taraf < 0 ? SolUc : SagUc;
                float yanDerinlik = pist.DerinlikAt(dis.x + sag2.x * taraf * 0.6f, dis.z + sag2.y * taraf * 0.6f);
                // Each side heap sits beyond its tip, pushed further out by the depth found 0.6 m
                // outside it.
                Vector2 konum = merkez2 + sag2 * taraf * (gen / 2 + yanDerinlik / 1.1f + 0.36f);
                float kolDerinlik = pist.DerinlikAt(konum.x + ileri2.x * 0.3f, konum.y + ileri2.y * 0.3f);
                // Side heap height is kept between 0.02 and 0.13.
                float ustYuk = Mathf.Clamp(0.25f * kolDerinlik + 0.02f, 0.02f, 0.13f);
                pist.Biriktir(konum, ileri2, sag2,
                              -0.55f, 0.12f, 0.34f, 0.34f, -1f,
                              kolDerinlik, ustYuk, ic);
            }
        }

        // Savur runs every frame, even with nothing cleared. Its accumulators then gain nothing
        // from the volume.
        Savur(hacim, dt, ileri, sag, hiz, ham);
        return toplam;
    }

    /// <summary>
    /// Lights the swap flash and throws 40 sparks from a small sphere just above the tool root.
    /// </summary>
    private void Parla()
    {
        parlama.intensity = 2.5f;
        var e = new ParticleSystem.EmitParams();
        for (int i = 0; i < 40; i++)
        {
            e.position = kok.position + Random.insideUnitSphere * 0.3f + Vector3.up * 0.3f;
            e.velocity = Random.onUnitSphere * Random.Range(0.8f, 2.4f) + Vector3.up * 1.2f;
            e.startSize = Random.Range(0.03f, 0.07f);
            e.startLifetime = Random.Range(0.35f, 0.7f);
            parilti.Emit(e, 1);
        }
    }

    // Pof: önde biriken yük devrilir, toz ve topaklar öne doğru saçılır
    private void Pof(Vector3 ileri, Vector3 sag, Alet a)
    {
        pofOldu = true;
        // The load is read before being reset, because it sets the particle counts.
        float devrilen = onYuk;
        onYuk = 0;
        float yog = Ayarlar.V.efekt == "Az" ? 0.4f : 1f;
        Vector3 uc = Merkez + ileri * (OnPay(a) + 0.25f);
        var e = new ParticleSystem.EmitParams();
        int tozSay = Mathf.RoundToInt(70 * devrilen * yog);
        int topakSay = Mathf.RoundToInt(28 * devrilen * yog);
        for (int i = 0; i < tozSay; i++)
        {
            e.position = uc + sag * Random.Range(-0.5f, 0.5f) * genislik
                + Vector3.up * Random.Range(0.05f, 0.3f);
            e.velocity = ileri * Random.Range(0.3f, 1.2f) + Vector3.up * Random.Range(0.3f, 1.1f)
                + sag * Random.Range(-0.8f, 0.8f);
            e.startSize = Random.Range(0.008f, 0.022f);
            e.startLifetime = Random.Range(0.6f, 1.2f);
            toz.Emit(e, 1);
        }
        for (int i = 0; i < topakSay; i++)
        {
            e.position = uc + sag * Random.Range(-0.5f, 0.5f) * genislik
                + Vector3.up * Random.Range(0.1f, 0.3f);
            e.velocity = ileri * Random.Range(0.2f, 0.8f) + Vector3.up * Random.Range(0.4f, 1.2f)
                + sag * Random.Range(-0.5f, 0.5f);
            e.startSize = Random.Range(0.03f, 0.07f);
            e.startLifetime = Random.Range(0.5f, 0.8f);
            e.rotation = Random.Range(0, 360);
            e.startColor = Color.white;
            topak.Emit(e, 1);
        }
    }

    /// <summary>
    /// The next Kare then sweeps only the current pose, so a jump in position is not swept as one
    /// long band.
    /// </summary>
    public void Sifirla() { oncekiVar = false; }

    // Aletin önündeki alanı oyuncudan uca kadar bir kerede açar.
    public void AlanAc(Pist pist, Vector3 oyuncu, float yon)
    {
        Quaternion rot = Quaternion.Euler(0f, yon, 0f);
        Vector3 ileri = rot * Vector3.forward;
        Vector3 sag = rot * Vector3.right;
        Vector3 m = new Vector3(oyuncu.x, 0, oyuncu.z);
        Vector3 u = m + ileri * (ONDE + OnPay(Aktif)), k = m + ileri * ARKA;
        float hGen = HedefGenislik / 2f;
        nokta[0] = Xz(u - sag * hGen); nokta[1] = Xz(u + sag * hGen); nokta[2] = Xz(k - sag * hGen); nokta[3] = Xz(k + sag * hGen);
        pist.Siyir(nokta, 4, Xz(ileri));
        oncekiVar = false;
    }

    // Sıyrılan kar hacmine göre kar parçacıkları savrulur.
    private void Savur(float hacim, float dt, Vector3 ileri, Vector3 sag, float hiz, Alet a)
    {
        var e = new ParticleSystem.EmitParams();
        // Density is the volume rate capped at 4 m³/s, times dt and times SavurCarpan. Below the
        // cap this is simply hacim times SavurCarpan.
        float yogunluk = Mathf.Min(hacim / Mathf.Max(dt, 0.0001f), 4f) * dt * SavurCarpan;
        // Kenarlardaki kar duvarından topaklar kopar
        DuvarTopak(yogunluk, ileri, sag);

        Vector3 uc = Merkez + ileri * OnPay(a);

        if (a == Alet.Ufleyici || a == Alet.Altin)
        {
            // Üfleyici: kar oluk ağzından jet olarak çıkar
            var m = modeller[(int)a];
            // The jet source is the chute tip of the animated model, moved 5 cm further along the
            // chute.
            Vector3 kaynak = m.anim.TransformPoint(AletModel.OLUK_UC + AletModel.OLUK_YON * 0.05f);
            Vector3 yon = m.anim.TransformDirection(AletModel.OLUK_YON);
            Vector3 yatay = Vector3.Cross(Vector3.up, yon).normalized;
            bool karVar = hacim > 0f; // kar yoksa jet durur
            // The 70 per second is added only with snow. With none, particles still owed in jetB
            // leave at three quarters of the speed.
            jetB += karVar ? yogunluk * 520f + dt * 70f : 0;
            int n = 0;
            // At most 80 jet particles per frame; the excess stays in jetB for later frames.
            while (jetB >= 1f && n++ < 80)
            {
                jetB -= 1;
                e.position = kaynak + Random.insideUnitSphere * 0.035f;
                float parcaHiz = Random.Range(7.5f, 10.5f) * (a == Alet.Altin ? 1.1f : 1) * (karVar ? 1 : 0.75f);
                Vector3 parcaYon = yon + yatay * Random.Range(-0.12f, 0.12f) + Vector3.up * Random.Range(0.25f, 0.55f);
                e.velocity = parcaYon.normalized * parcaHiz + ileri * hiz * 0.8f;
                e.startSize = Random.Range(0.025f, 0.065f); e.startLifetime = Random.Range(1f, 1.5f);
                e.rotation = Random.Range(0, 360);
                e.startColor = a == Alet.Altin && Random.value < 0.25f ? new Color(1f, 0.92f, 0.7f) : Color.white;
                jet.Emit(e, 1);
                // 70% of the jet particles get a slower, scattered dust companion.
                if (Random.value < 0.7f)
                {
                    var t = new ParticleSystem.EmitParams();
                    t.position = e.position; t.velocity = e.velocity * Random.Range(0.5f, 0.85f) + Random.insideUnitSphere * 0.8f;
                    t.startSize = Random.Range(0.006f, 0.02f); t.startLifetime = Random.Range(0.9f, 1.6f);
                    toz.Emit(t, 1);
                }
            }
            topakB += yogunluk * 160f;
            n = 0;
            while (topakB >= 1f && n++ < 30)
            {
                topakB -= 1;
                float sw = Random.Range(-0.5f, 0.5f) * genislik;
                e.position = Merkez + sag * sw + ileri * Random.Range(0f, 0.08f) + Vector3.up * Random.Range(0.05f, 0.4f);
                e.velocity = ileri * (hiz * 0.9f + Random.Range(0.1f, 0.6f)) + Vector3.up * Random.Range(0.4f, 1.4f)
                           - sag * Mathf.Sign(sw) * Random.Range(0.1f, 0.6f);
                e.startSize = Random.Range(0.018f, 0.05f); e.startLifetime = Random.Range(0.35f, 0.6f);
                e.rotation = Random.Range(0, 360);
                e.startColor = Color.white;
                topak.Emit(e, 1);
            }
            return;
        }

        // Aletin türüne göre savurma gücü
        float burguF = a == Alet.Itici ? 1f : a == Alet.Kurek ? 0.8f : 0.5f;
        topakB += yogunluk * 260f * burguF;
        int sayac = 0;
        // At most 40 clods per frame, with the rest carried in topakB.
        while (topakB >= 1f && sayac++ < 40)
        {
            topakB -= 1;
            // Bir kısmı kenarlardan yana, kalanı önden savrulur
            bool kanat = Random.value < 0.45f;
            float taraf = Random.value < 0.5f ? -1 : 1;
            float konum = kanat ? taraf * genislik * 0.5f : Random.Range(-0.5f, 0.5f) * genislik;
            e.position = uc + sag * konum + ileri * Random.Range(0.02f, 0.14f) + Vector3.up * Random.Range(0.05f, 0.3f);
            Vector3 v = ileri * (hiz * Random.Range(0.8f, 1.3f) + Random.Range(0.2f, 0.9f)) + Vector3.up * Random.Range(0.5f, 1.7f);
            if (kanat) v += sag * taraf * Random.Range(0.8f, 2.2f);
            e.velocity = v;
            e.startSize = Random.Range(0.018f, 0.055f);
            e.startLifetime = Random.Range(0.4f, 0.75f);
            e.rotation = Random.Range(0, 360);
            e.startColor = Color.white;
            topak.Emit(e, 1);
        }

        // Önde biriken yük kenarlardan taşar
        tasmaB += yogunluk * 150 * burguF * onYuk * (Ayarlar.V.efekt == "Az" ? 0.4f : 1);
        sayac = 0;
        while (tasmaB >= 1f && sayac++ < 20)
        {
            tasmaB -= 1;
            float taraf = Random.value < 0.5f ? -1 : 1;
            e.position = uc + sag * taraf * (genislik * 0.5f + Random.Range(0f, 0.08f))
                       + ileri * Random.Range(0f, 0.15f) + Vector3.up * Random.Range(0.12f, 0.32f);
            e.velocity = sag * taraf * Random.Range(0.5f, 1.4f) + ileri * (hiz * 0.9f) + Vector3.up * Random.Range(0.2f, 0.8f);
            e.startSize = Random.Range(0.04f, 0.085f);
            e.startLifetime = Random.Range(0.55f, 0.9f);
            e.rotation = Random.Range(0, 360);
            e.startColor = Color.white;
            topak.Emit(e, 1);
        }
        // Toz savrulması
        tozB += yogunluk * 520 * burguF;
        sayac = 0;
        while (tozB >= 1f && sayac++ < 60)
        {
            tozB -= 1;
            bool kanat = Random.value < 0.5f;
            float taraf = Random.value < 0.5f ? -1 : 1;
            float yatay = kanat ? taraf * genislik * 0.5f : Random.Range(-0.5f, 0.5f) * genislik;
            e.position = uc + sag * yatay + ileri * Random.Range(0f, 0.2f) + Vector3.up * Random.Range(0.05f, 0.4f);
            Vector3 v = ileri * (hiz * Random.Range(0.6f, 1.2f) + Random.Range(0.1f, 0.6f))
                      + Vector3.up * Random.Range(0.3f, 1.2f) + Random.insideUnitSphere * 0.35f;
            if (kanat) v += sag * taraf * Random.Range(0.5f, 1.6f);
            e.velocity = v;
            e.startSize = Random.Range(0.005f, 0.016f);
            e.startLifetime = Random.Range(0.5f, 1.1f);
            toz.Emit(e, 1);
        }
    }

    float duvarB = 0;
    // Aletin iki yanındaki kar duvarından topaklar kopup içe düşer
    void DuvarTopak(float yogun, Vector3 ileri, Vector3 sag)
    {
        // 90 wall clods per unit of density, or 30 with the "Az" effect setting, with at most 12
        // per frame.
        duvarB += yogun * (Ayarlar.V.efekt == "Az" ? 30 : 90);
        var e = new ParticleSystem.EmitParams();
        int n = 0;
        while (duvarB >= 1f && n++ < 12)
        {
            duvarB -= 1;
            float taraf = Random.value < 0.5f ? -1 : 1;
            Vector3 u = Merkez + sag * taraf * (genislik * 0.5f + Random.Range(0.05f, 0.3f)) - ileri * Random.Range(0.1f, 0.9f);
            float derinlik = Oyun.O.pist.DerinlikAt(u.x, u.z);
            // Spots shallower than 6 cm are skipped, but the owed unit has already been spent.
            if (derinlik < 0.06f) continue;
            // Clods start between 75% and 100% of the wall height and fall inward.
            e.position = new Vector3(u.x, derinlik * Random.Range(0.75f, 1f), u.z);
            e.velocity = -sag * taraf * Random.Range(0.2f, 0.7f) + Vector3.up * Random.Range(0f, 0.5f);
            e.startSize = Random.Range(0.02f, 0.05f);
            e.startLifetime = Random.Range(0.5f, 0.8f);
            e.rotation = Random.Range(0, 360);
            e.startColor = Color.white;
            topak.Emit(e, 1);
        }
    }

    // a-b çizgisi boyunca akış yönünde kar tozu ve topak savurur
    public void CigToz(Vector3 a, Vector3 b, Vector3 akis, float dt, Pist pist)
    {
        // Owes 900 particles per second whatever the snow. With the cap of 45 per call, frames
        // longer than 0.05 s build up a backlog in cigB.
        cigB += dt * 900;
        var e = new ParticleSystem.EmitParams();
        int n = 0;
        while (cigB >= 1f && n++ < 45)
        {
            cigB -= 1;
            // A random point on the segment, pulled back up to 0.8 m against the flow, and lifted
            // to just above the local snow depth.
            Vector3 p = Vector3.Lerp(a, b, Random.value) - akis * Random.Range(0f, 0.8f);
            p.y = pist.DerinlikAt(p.x, p.z) + Random.Range(0.02f, 0.35f);
            // About 35% become clods; the rest go to the dust system.
            bool topakMi = Random.value < 0.35f;
            e.position = p;
            e.velocity = akis * Random.Range(3.5f, 6.5f) + Vector3.up * Random.Range(0.6f, 2.2f)
                       + Random.insideUnitSphere * 0.6f;
            e.startSize = topakMi ? Random.Range(0.04f, 0.09f) : Random.Range(0.008f, 0.025f);
            e.startLifetime = Random.Range(0.6f, 1.3f);
            e.rotation = Random.Range(0, 360);
            e.startColor = Color.white;
            if (topakMi) topak.Emit(e, 1); else toz.Emit(e, 1);
        }
    }

    /// <summary>
    /// Emits one short-lived particle far below the ground into each system and builds every model
    /// at its base width, so all of them have run once before real use.
    /// </summary>
    public void Isit()
    {
        var e = new ParticleSystem.EmitParams { position = new Vector3(0, -50, 0), startLifetime = 0.2f, startSize = 0.01f };
        topak.Emit(e, 1); toz.Emit(e, 1); jet.Emit(e, 1); parilti.Emit(e, 1);
        for (int i = 0; i < 5; i++) modeller[i].Kur(ModelGen((Alet)i, TemelGenislik((Alet)i)));
    }

    /// Önce zayıflatmayı kaldırır, sonra seviyeyi yükseltir; en üst seviyede altın üfleyici süresi eklenir.
    public string Yukselt()
    {
        // The order is: a running toy timer is cancelled first, then the level rises up to 3, and
        // only at level 3 is gold time added, capped at 60 s.
        if (zayifKalan > 0f) { zayifKalan = 0f; return Ad(Aktif) + " geldi!"; }
        if (seviye < 3) { seviye++; return Ad(Aktif) + " geldi!"; }
        superKalan = Mathf.Min(60f, superKalan + Ayarlar.V.aletGucSuresi); return "Altın üfleyici geldi! " + Mathf.CeilToInt(superKalan) + " sn";
    }
    /// <summary>
    /// Mirror of Yukselt: gold time is cancelled first, then the level drops down to 1, and only at
    /// level 1 is toy time added, capped at 60 s.
    /// </summary>
    public string Boz()
    {
        if (superKalan > 0f) { superKalan = 0f; return Ad(Aktif) + " geldi"; }
        if (seviye > 1) { seviye--; return Ad(Aktif) + " geldi"; }
        zayifKalan = Mathf.Min(60f, zayifKalan + Ayarlar.V.aletGucSuresi);
        return "Oyuncak kürek geldi! " + Mathf.CeilToInt(zayifKalan) + " sn";
    }
    public string HizX2() => HizDegis(1);
    public string Yavaslat() => HizDegis(-1);
    private string HizDegis(int yon)
    {
        float onceki = hizKalan;
        float ek = Ayarlar.V.hizSuresi, enCok = Ayarlar.V.hizEnCok;
        // The result is clamped to ±hizEnCok, and anything under half a second snaps to zero.
        hizKalan = Mathf.Clamp(hizKalan + yon * ek, -enCok, enCok);
        if (Mathf.Abs(hizKalan) < 0.5f) hizKalan = 0f;
        // Zıt yönde gelirse süreler birbirinden düşülür
        // A sum that flips sign leaves the new direction active, which the last line reports.
        if (onceki * yon < 0f && hizKalan * yon <= 0f)
            return hizKalan == 0f ? "Hız x2 ve Yavaşlat birbirini götürdü"
                : (yon > 0 ? "Yavaşlatma azaldı" : "Hız x2 azaldı");
        return yon > 0 ? "HIZ x2: +" + Mathf.RoundToInt(ek) + " sn" : "YAVAŞLAT x0,5: +" + Mathf.RoundToInt(ek) + " sn";
    }

    // Üst panelde altın üfleyici ya da zayıflatma süresi sayacı
    public string SayacMetni()
    {
        // Only the gold and toy timers are shown here; the speed timers are not, and neither
        // running gives an empty string.
        if (superKalan > 0f) return "ALTIN " + Mathf.CeilToInt(superKalan) + " sn";
        if (zayifKalan > 0f) return "OYUNCAK " + Mathf.CeilToInt(zayifKalan) + " sn";
        return "";
    }
}
