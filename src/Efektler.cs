/*
 * Builds every particle system, material and flash light for fireworks, salt, hot wind, drifting
 * snow and melting in code, then drives them all from Kare, which must run each frame after Kur.
 * Public calls mostly queue work: Gosteri and HediyeFisek add launch times to sira, Tuz adds
 * delayed salt rings, SicakRuzgar, Erit and landed embers add melt points, and KarSuzul adds snow
 * areas. Kare launches rockets that are due, explodes them into sparks and embers, turns landed
 * embers into small melts with steam, and advances each melt through pist.Erit, adding the melted
 * kg to Oyun.O.Eridi. A shared Hesap counts the pending pieces of one gift, and Bitir settles its
 * total once that count reaches zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

/// Havai fişek ve ısı eritme efektlerini tamamen kodla kurar: prefab yok, asset dosyası yok.
public class Efektler : MonoBehaviour
{
    /// <summary>
    /// Bookkeeping for one gift. kalan counts the rockets, embers and melt points still tied to it,
    /// kg sums what they melted, and hedef is the amount Bitir settles on. A piece that spawns
    /// others adds their counts before releasing its own, so kalan only reaches zero after the last
    /// piece ends.
    /// </summary>
    public class Hesap { public string kim; public double kg; public double hedef; public int kalan; }
    /// <summary>
    /// A rocket flies in a straight line at constant v and explodes once t reaches patlaT. kor is
    /// the number of embers its explosion drops.
    /// </summary>
    struct Roket { public Vector3 p, v; public float t, patlaT; public Color renk; public int kor; public bool buyuk; public Hesap h; }
    /// <summary>
    /// Mirrors one ember particle in flight. kalan starts equal to the particle's lifetime, so when
    /// it runs out the particle has just reached hedef.
    /// </summary>
    struct Kor { public Vector3 hedef; public float kalan; public Hesap h; }
    struct EritmeNoktasi
    {
        /// <summary>
        /// r0 is the starting radius and r the final one. sure is the full duration and kalan the
        /// time left, and their ratio drives the growth. buhar is steam puffs per second and buharT
        /// carries the fraction between frames. halka marks a salt ring, whose steam and grains sit
        /// on the rim.
        /// </summary>
        public Vector3 p, v; public float r, r0, hiz, kalan, sure, buhar, buharT; public bool halka; public Hesap h;
    }
    /// <summary>
    /// A launch waiting in sira until zaman passes t.
    /// </summary>
    struct Sira { public float t; public bool buyuk; public int kor; public Hesap h; }

    private ParticleSystem roketIz, patlama, kor, tuz, buhar, pul;
    /// <summary>
    /// Three flash lights reused in turn. flasGuc holds each light's decaying intensity, which Kare
    /// applies.
    /// </summary>
    private readonly Light[] flas = new Light[3];
    private readonly float[] flasGuc = new float[3];
    private int flasSira;
    private Camera kam;
    private readonly List<Roket> roketler = new List<Roket>(32);
    private readonly List<Kor> korlar = new List<Kor>(256);
    private readonly List<Sira> sira = new List<Sira>(128);
    private readonly List<EritmeNoktasi> erimeler = new List<EritmeNoktasi>(64);
    /// <summary>
    /// Each entry becomes one expanding ring when zaman reaches its time. kol (0, 1 or 2) picks the
    /// ring's radius and its sound pitch.
    /// </summary>
    private readonly List<(float zaman, Vector3 nokta, int kol, Hesap h)> tuzSira = new List<(float, Vector3, int, Hesap)>();
    /// <summary>
    /// biriken carries the fractional particle count between frames, so low rates still emit.
    /// </summary>
    private readonly List<(Vector3 merkez, float r, float bitis, float yogunluk, float biriken)> suzulmeler
        = new List<(Vector3, float, float, float, float)>();
    /// <summary>
    /// Effect clock, advanced only by Kare. Every scheduled time is compared against it.
    /// </summary>
    private float zaman;

    /// <summary>
    /// Palette for rocket colours and for the second colour of two-tone bursts.
    /// </summary>
    static readonly Color[] renkler =
    {
        new Color(1f,0.25f,0.2f), new Color(1f,0.78f,0.3f), new Color(0.35f,1f,0.45f),
        new Color(0.4f,0.6f,1f), new Color(1f,0.4f,0.9f), new Color(1f,0.95f,0.85f), new Color(0.3f,0.95f,1f),
    };

    /// <summary>
    /// Must be called once before any other member, because every particle system and light is
    /// created here.
    /// </summary>
    public void Kur(Camera k)
    {
        kam = k;
        // One spark texture shared by the rocket trail, burst and ember systems.
        var doku = Dokular.Kivilcim(64);

        // Roket izi.
        roketIz = Sistem("RoketIz", doku, true, 2000, 0.6f, 2.4f);

        // Patlama ışıkları: büyük, parlak kıvılcımlar; yerçekimine göre hafifçe çöker.
        patlama = Sistem("Patlama", doku, true, 6000, 0.35f, 3.2f);
        // The colour keys stay white and only alpha changes, so each spark keeps the colour given
        // at Emit and fades out over the last 40% of its life.
        var pco = patlama.colorOverLifetime;
        pco.enabled = true;
        var g = new Gradient();
        g.SetKeys(new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) },
                  new[] { new GradientAlphaKey(1, 0f), new GradientAlphaKey(0.9f, 0.6f), new GradientAlphaKey(0, 1f) });
        pco.color = g;
        // Drag slows every spark by the same amount regardless of its size or speed, so the burst
        // expands and then hangs before gravity pulls it down.
        var sp = patlama.limitVelocityOverLifetime;
        sp.enabled = true;
        sp.drag = 1.6f;
        sp.multiplyDragByParticleSize = false;
        sp.multiplyDragByParticleVelocity = false;
        var pm = patlama.main;
        pm.gravityModifier = 0.22f;

        // Kıvılcımlar geride kısa bir kuyruk bıraksın.
        IzEkle(patlama, 0.3f);
        // The rocket trail reuses the same fade gradient g.
        var rco = roketIz.colorOverLifetime;
        rco.enabled = true;
        rco.color = g;

        // Köz: patlamadan düşen sıcak parçacıklar.
        kor = Sistem("Kor", doku, true, 1200, 0f, 3f);
        IzEkle(kor, 0.06f);
        // Patlat uses this same gravity factor to aim each ember, so the simulated fall lands on
        // the computed target.
        var km = kor.main;
        km.gravityModifier = KOR_G;

        // Tuz.
        tuz = Sistem("Tuz", Dokular.Leke(32, 0.85f, "Tuz"), false, 2000, 1f, 1f);
        var tm = tuz.main;
        tm.gravityModifier = 0.9f;
        tuz.GetComponent<ParticleSystemRenderer>().sharedMaterial.SetFloat("_Isik", 0.6f);

        // Eritme buharı: büyüyen, solan, yavaşça yükselen nemli küme.
        buhar = Sistem("EritBuhar", Dokular.Buhar(), false, 800, 0.3f, 1f);
        buhar.GetComponent<ParticleSystemRenderer>().sharedMaterial.SetFloat("_Isik", 0.5f);
        // Puffs grow from half to double their start size over their life.
        var sol = buhar.sizeOverLifetime;
        sol.enabled = true;
        sol.size = new ParticleSystem.MinMaxCurve(1f,
            AnimationCurve.Linear(0f, 0.5f, 1f, 2f));
        var sro = buhar.colorOverLifetime;
        sro.enabled = true;
        sro.color = new Gradient
        {
            colorKeys = new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) },
            alphaKeys = new[] { new GradientAlphaKey(0f, 0f), new GradientAlphaKey(0.45f, 0.12f)
                              , new GradientAlphaKey(0.2f, 0.6f), new GradientAlphaKey(0f, 1f) }
        };

        // Suzülen kar: ince, ağırlıksız pırıltı.
        pul = Sistem("SuzulenKar", Dokular.Leke(32, 0.45f, "Pul"), false, 4000, 0.4f, 1f);
        pul.GetComponent<ParticleSystemRenderer>().sharedMaterial.SetFloat("_Isik", 0.85f);
        var pro = pul.colorOverLifetime;
        pro.enabled = true;
        pro.color = new Gradient
        {
            colorKeys = new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) },
            alphaKeys = new[] { new GradientAlphaKey(0f, 0f), new GradientAlphaKey(0.95f, 0.12f)
                              , new GradientAlphaKey(0.9f, 0.85f), new GradientAlphaKey(0f, 1f) }
        };

        // Patlamalarda sırayla kullanılan kısa ömürlü ışıklar.
        for (int i = 0; i < flas.Length; i++)
        {
            // Lights start disabled at zero intensity. Patlat enables one, and Kare fades it out
            // and disables it.
            var o = new GameObject("FisekIsik" + i);
            o.transform.SetParent(transform, false);
            flas[i] = o.AddComponent<Light>();
            flas[i].type = LightType.Point;
            flas[i].range = 60;
            flas[i].intensity = 0;
            flas[i].shadows = LightShadows.None;
            flas[i].enabled = false;
        }
    }

    /// <summary>
    /// Creates a child object with a world-space particle system that emits nothing on its own:
    /// emission and shape are off, so particles appear only through Emit calls. It is cleared, then
    /// played with looping on so emitted particles keep simulating. enCok caps the live particles,
    /// and parlak becomes the grey tint passed to Malzeme.Parca.
    /// </summary>
    ParticleSystem Sistem(string ad, Texture doku, bool toplamali, int enCok, float yumusak, float parlak = 1f)
    {
        var go = new GameObject(ad);
        go.transform.SetParent(transform, false);
        var ps = go.AddComponent<ParticleSystem>();
        ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        var main = ps.main;
        main.loop = true;
        main.playOnAwake = false;
        main.simulationSpace = ParticleSystemSimulationSpace.World;
        main.maxParticles = enCok;
        var emission = ps.emission;
        emission.enabled = false;
        var shape = ps.shape;
        shape.enabled = false;

        var r = go.GetComponent<ParticleSystemRenderer>();
        r.sharedMaterial = Malzeme.Parca(doku, new Color(parlak, parlak, parlak), toplamali, yumusak);
        r.shadowCastingMode = ShadowCastingMode.Off;
        r.receiveShadows = false;
        // Caps each particle at half the screen size.
        r.maxParticleSize = 0.5f;

        ps.Play();
        return ps;
    }

    /// Sistemin her parçacığı kendi izini bırakır.
    void IzEkle(ParticleSystem ps, float omur)
    {
        // Each particle gets its own trail that takes the particle's colour and dies with it. The
        // trail narrows to zero width and fades from 0.8 alpha along its length. A new trail
        // material is built on each call.
        var iz = ps.trails;
        iz.enabled = true;
        iz.mode = ParticleSystemTrailMode.PerParticle;
        iz.ratio = 1f;
        iz.lifetime = omur;
        iz.minVertexDistance = 0.08f;
        iz.inheritParticleColor = true;
        iz.dieWithParticles = true;
        iz.sizeAffectsWidth = true;
        iz.widthOverTrail = new ParticleSystem.MinMaxCurve(1f,
            AnimationCurve.Linear(0f, 1f, 1f, 0f));
        iz.colorOverTrail = new Gradient
        {
            colorKeys = new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) },
            alphaKeys = new[] { new GradientAlphaKey(0.8f, 0f), new GradientAlphaKey(0f, 1f) }
        };
        ps.GetComponent<ParticleSystemRenderer>().trailMaterial = Malzeme.Parca(
            Dokular.Leke(32, 0.3f, "Iz"), new Color(2.2f, 2.2f, 2.2f), true, 0f);
    }

    /// Ekran noktasının fiziksel sahneye düştüğü düşey duvar noktası.
    Vector3 GokNokta(float vx, float vy, float uzaklik)
    {
        // Casts the viewport point into the scene and walks at most uzaklik along the ray,
        // stopping short of the walls x = ±32.5, z = 26 and z = -25. tmax is the ray parameter to
        // the nearest wall in the XZ plane. Multiplying it by the horizontal length gives the
        // horizontal distance, which is pulled 4 inward, clamped to 8–26 and turned back into ray
        // distance. Example: a level camera at the origin facing +z gives tmax 26 and dmax 22, so
        // a request of 24 returns 22.
        var ray = kam.ViewportPointToRay(new Vector3(vx, vy, 0f));
        var b = new Vector2(ray.origin.x, ray.origin.z);
        var u = new Vector2(ray.direction.x, ray.direction.z);
        float tmax = 1e9f;
        if (Mathf.Abs(u.x) > 1e-4f) tmax = Mathf.Min(tmax, ((u.x > 0 ? 32.5f : -32.5f) - b.x) / u.x);
        if (Mathf.Abs(u.y) > 1e-4f) tmax = Mathf.Min(tmax, ((u.y > 0 ? 26f : -25f) - b.y) / u.y);
        float dmax = Mathf.Clamp(tmax * u.magnitude - 4f, 8f, 26f) / Mathf.Max(0.2f, u.magnitude);
        return ray.origin + ray.direction * Mathf.Min(uzaklik, dmax);
    }

    /// Patlamalar ufkun biraz üstünde kalsın diye alt sınır.
    float GokAlt => Oyun.O.sahne.ufukY + 0.04f;

    // ----------------------------------------------------- Havai fişek

    public void HediyeFisek(int korToplam, double kg, string kim)
    {
        // Schedules five gift rockets about 0.65 s apart, each carrying an equal integer share of
        // the embers. korToplam 23 gives 4 each, so 3 are dropped. The shared Hesap counts one per
        // rocket.
        const int adet = 5;
        var h = new Hesap { kim = kim, kalan = 0, hedef = kg };
        for (int i = 0; i < adet; i++)
        {
            sira.Add(new Sira { t = zaman + i * 0.65f + Random.Range(0f, 0.2f),
                                kor = korToplam / adet, h = h });
            h.kalan++;
        }
    }

    /// <summary>
    /// Spreads adet launches over sure seconds using i/adet raised to 0.9, which packs them closer
    /// near the end. With adet 10 and sure 10, the first gap is about 1.26 s and the last about
    /// 0.91 s. About 35% are big. The finale adds min(8, adet/4) big rockets 0.12 s apart, so adet
    /// 10 adds 2. None of these carry a Hesap or embers.
    /// </summary>
    public void Gosteri(float sure, int adet)
    {
        for (int i = 0; i < adet; i++)
            sira.Add(new Sira { t = zaman + sure * Mathf.Pow(i / (float)adet, 0.9f) + Random.Range(0f, 0.35f),
                                buyuk = Random.value < 0.35f });
        // Finale birkaç büyük fişek daha.
        for (int i = 0; i < Mathf.Min(8, adet / 4); i++)
            sira.Add(new Sira { t = zaman + sure + 0.3f + i * 0.12f, buyuk = true });
    }

    /// <summary>
    /// True only while launches are queued or rockets are airborne. Embers, melts, salt and
    /// drifting snow are not counted.
    /// </summary>
    public bool Aktif => sira.Count > 0 || roketler.Count > 0;

    void Firlat(Sira s)
    {
        // The target lies in the middle 70% of the screen width, and in the upper three quarters
        // of the band between GokAlt and 0.97 of the height.
        float vx = Random.Range(0.15f, 0.85f);
        float vy = Random.Range(GokAlt + (0.97f - GokAlt) * 0.25f, 0.97f);
        var hedef = GokNokta(vx, vy, Random.Range(19f, 26f));
        // The launch point is at least 6 below the target, never above y = 6, and within 1.5 to
        // either side.
        var baslat = new Vector3(hedef.x + Random.Range(-1.5f, 1.5f),
                                 Mathf.Min(6f, hedef.y - 6f), hedef.z);
        float sure = Random.Range(1.0f, 1.35f);
        // The constant velocity covers the gap from launch to target in exactly sure seconds, and
        // patlaT = sure makes the rocket burst there.
        roketler.Add(new Roket
        {
            p = baslat, v = (hedef - baslat) / sure, t = 0, patlaT = sure,
            renk = renkler[Random.Range(0, renkler.Length)],
            kor = s.kor, buyuk = s.buyuk, h = s.h
        });
        Oyun.O.ses.Cal(Oyun.O.ses.fisekKalkis, 0.45f, Random.Range(0.9f, 1.12f));
    }

    void Patlat(Roket r)
    {
        // Big bursts emit 280 sparks at speed 13, small ones 180 at speed 10.
        int k = r.buyuk ? 280 : 180;
        float hiz = r.buyuk ? 13f : 10f;
        var ep = new ParticleSystem.EmitParams();
        var ikinci = renkler[Random.Range(0, renkler.Length)];
        // Çiçek başlığı varyantı: parçacıkların yarısı farklı renkte.
        bool iki = Random.value < 0.4f;
        for (int i = 0; i < k; i++)
        {
            ep.position = r.p;
            ep.velocity = Random.onUnitSphere * hiz * Random.Range(0.85f, 1f);
            // When iki holds, even-indexed sparks take ikinci, so half the burst shows the second
            // colour. Each spark is dimmed to 75–100%.
            ep.startColor = ((iki && (i & 1) == 0 ? ikinci : r.renk) * Random.Range(0.75f, 1f));
            ep.startSize = Random.Range(0.14f, 0.2f) * (r.buyuk ? 1.3f : 1f);
            ep.startLifetime = Random.Range(1.5f, 2.3f);
            patlama.Emit(ep, 1);
        }
        // Takes the next light in the ring, so with three lights a fourth burst reuses the oldest.
        // Only flasGuc is set here; Kare copies it to the light's intensity.
        var fl = flas[flasSira];
        flasGuc[flasSira] = r.buyuk ? 60 : 40;
        fl.color = Color.Lerp(r.renk, Color.white, 0.35f);
        fl.transform.position = r.p;
        fl.enabled = true;
        flasSira = (flasSira + 1) % flas.Length;

        Oyun.O.ses.Cal(Oyun.O.ses.fisekPatlama, r.buyuk ? 0.85f : 0.65f,
                       Random.Range(0.85f, 1.1f));

        // Köz: patlamadan ayrılan sıcak parçalar karlı zemine düşer.
        var pist = Oyun.O.pist;
        var bakis = Oyun.O.sahne.takip ? Oyun.O.sahne.takip : kam.transform;
        for (int i = 0; i < r.kor; i++)
        {
            var hedef = pist.KarliNokta(bakis, 0.6f);
            float dusme = Random.Range(2.2f, 3f);
            // Hız, yerçekimi hesaba katılarak parçacık tam hedefe düşecek şekilde seçilir.
            var eg = KOR_G * UnityEngine.Physics.gravity;
            kor.Emit(new ParticleSystem.EmitParams
            {
                position = r.p,
                velocity = (hedef - r.p - 0.5f * eg * dusme * dusme) / dusme,
                startLifetime = dusme,
                startColor = new Color(1f, 0.55f, 0.16f),
                startSize = 0.16f
            }, 1);
            // The Kor entry times the landing in Kare. Each ember adds one to the Hesap, so the
            // gift cannot finish while embers are still falling.
            korlar.Add(new Kor { hedef = hedef, kalan = dusme, h = r.h });
            if (r.h != null) r.h.kalan++;
        }
        // The rocket's own count is released only after its embers are added. With kor 0 this can
        // finish the Hesap right here.
        if (r.h != null) r.h.kalan--;
        Bitir(r.h);
    }

    // ------------------------------------------------------------ Eritme

    public void Erit(Vector3 p, float r, float hiz, float sure, Hesap h)
    {
        // A stationary melt with r0 = r, so it has full size from the start. It adds one to the
        // Hesap until it ends.
        erimeler.Add(new EritmeNoktasi { p = p, r = r, r0 = r, hiz = hiz, kalan = sure, sure = sure, h = h });
        if (h != null) h.kalan++;
    }

    void EritAkan(Vector3 p, Vector3 v, float r0, float r, float hiz, float sure, float buharHiz,
        bool halka, Hesap h)
    {
        // Like Erit, but the point moves by v each frame, grows from r0 to r, and emits buharHiz
        // steam puffs per second.
        erimeler.Add(new EritmeNoktasi { p = p, v = v, r = r, r0 = r0, hiz = hiz, kalan = sure,
            sure = sure, buhar = buharHiz, halka = halka, h = h });
        if (h != null) h.kalan++;
    }

    // ---------- Tuz, sıcak rüzgâr ve suzülen kar ----------

    Transform Bakis => Oyun.O.sahne.takip ? Oyun.O.sahne.takip : kam.transform;

    const float KOR_G = 0.32f;            // kor parçalarının yerçekimi çarpanı

    public void Tuz(double kg, string kim)
    {
        // Salt is centred on one snowy point 2.2 ahead of the view. The three rings are counted
        // into the Hesap at once, so the ring melts only release counts.
        var h = new Hesap { kim = kim, kalan = 0, hedef = kg };
        var merkez = Oyun.O.pist.KarliNokta(Bakis, 2.2f);
        for (int i = 0; i < 3; i++)
        {
            // Rings start 0.55, 1.1 and 1.65 s from now.
            tuzSira.Add((zaman + 0.55f + i * 0.55f, merkez, i, h));
        }
        h.kalan += 3;
        var ep = new ParticleSystem.EmitParams();
        // 520 grains fall from heights of 1.4–2.8 within 1.2 of the centre. Each grain lives 1 s.
        for (int i = 0; i < 520; i++)
        {
            var ofs = Random.insideUnitCircle * 1.2f;
            ep.position = new Vector3(merkez.x + ofs.x, Random.Range(1.4f, 2.8f),
                                      merkez.z + ofs.y);
            float dusme = Random.Range(1.4f, 2.2f);
            ep.velocity = new Vector3(Random.Range(-0.1f, 0.1f), -dusme, Random.Range(-0.1f, 0.1f));
            ep.startLifetime = 1f;
            ep.startSize = Random.Range(0.015f, 0.028f);
            ep.startColor = new Color(0.95f, 0.97f, 1f);
            tuz.Emit(ep, 1);
        }
        Oyun.O.ses.Cal(Oyun.O.ses.serpme, 0.55f, Random.Range(0.95f, 1.05f));
    }

    /// Sıcak rüzgâr: bakışın önünde yan yana, yana doğru kayan eritme şeritleri.
    public void SicakRuzgar(double kg, string kim)
    {
        // Seven strips, 2.6 apart and starting 2.5 ahead, begin 12 to the left of the view and
        // slide right at 12/1.4 per second. Over their 2.8 s life they cross about 24, ending
        // about 12 to the right. Each strip adds 1 to the Hesap.
        var h = new Hesap { kim = kim, kalan = 0, hedef = kg };
        var bakis = Bakis;
        // y is zeroed before normalizing, so the strips stay horizontal whatever the view's pitch.
        var ileri = bakis.forward; ileri.y = 0; ileri.Normalize();
        var sag = new Vector3(ileri.z, 0, -ileri.x);
        var taban = new Vector3(bakis.position.x, 0, bakis.position.z);
        for (int i = 0; i < 7; i++)
        {
            float d = 2.5f + i * 2.6f;
            var merkez = taban + ileri * d - sag * 12f;
            EritAkan(merkez, sag * (12f / 1.4f), 1.7f, 1.7f, 0.6f, 2.8f, 10f, false, h);
        }
        Oyun.O.ses.Cal(Oyun.O.ses.sicakRuzgar, 0.6f, 1f);
        Oyun.O.ses.Cal(Oyun.O.ses.cizirti, 0.32f, 0.7f);
    }

    public void KarSuzul(Vector3 merkez, float r, float sure, float yogunluk)
    {
        // biriken starts at 0, and the entry expires at zaman + sure.
        suzulmeler.Add((merkez, r, zaman + sure, yogunluk, 0));
    }

    void SuzulKare(float dt)
    {
        // Emits about 520 × yogunluk flakes per second for each active area and carries the
        // fraction in biriken. At yogunluk 0.5 and dt 0.016 that is 4.16 per frame: 4 are emitted
        // and 0.16 is carried. The "Az" effect setting drops all areas.
        if (Ayarlar.V.efekt == "Az") { suzulmeler.Clear(); return; }
        const float yogunluk = 520;
        var ep = new ParticleSystem.EmitParams();
        for (int i = suzulmeler.Count - 1; i >= 0; i--)
        {
            var s = suzulmeler[i];
            if (zaman > s.bitis) { suzulmeler.RemoveAt(i); continue; }
            s.biriken += dt * yogunluk * s.yogunluk;
            int adet = (int)s.biriken; s.biriken -= adet;
            for (int j = 0; j < adet; j++)
            {
                var o = Random.insideUnitCircle * s.r * 1.1f;
                // İrtifa/hız her parçacığa ayrı rastgele atanıyor; ömür ikisinden türüyor.
                float irti = Random.Range(4.5f, 10f);
                float hiz = Random.Range(1.6f, 2.6f);
                ep.position = new Vector3(s.merkez.x + o.x, irti, s.merkez.z + o.y);
                ep.velocity = new Vector3(Random.Range(-0.35f, 0.35f), -hiz,
                                          Random.Range(-0.35f, 0.35f));
                // Lifetime is height divided by fall speed, so each flake expires when its
                // straight fall reaches y = 0. For example, 6 / 2 gives 3 s.
                ep.startLifetime = irti / hiz;
                ep.startSize = Random.Range(0.035f, 0.075f);
                ep.startColor = new Color(1, 1, 1);
                ep.rotation = Random.Range(0, 360);
                pul.Emit(ep, 1);
            }
            // The tuple is a copy, so the updated biriken must be written back.
            suzulmeler[i] = s;
        }
    }

    public void TakipErit(double kg, string kim)
    {
        // One melt point at a snowy spot 1.2 ahead of the view, with radius 1.1, lasting 1.5 s.
        var h = new Hesap { kim = kim, kalan = 0, hedef = kg };
        Erit(Oyun.O.pist.KarliNokta(Oyun.O.sahne.takip ? Oyun.O.sahne.takip : kam.transform, 1.2f),
             1.1f, 0.12f, 1.5f, h);
    }

    void Bitir(Hesap h)
    {
        // Returns while any piece is still pending. After that, kalan becomes -999 as a settled
        // mark. Example: hedef 5 with kg 3.2 credits 1.8 more to Eridi and reports 5 to EtkiBitti.
        // Totals under 1 kg are not reported.
        if (h == null || h.kalan > 0) return;
        h.kalan = -999;
        if (h.hedef > 0)
        {
            // Any shortfall is credited here, so the total passed to Eridi for this gift reaches
            // at least hedef; an overshoot is not taken back.
            if (h.kg < h.hedef) Oyun.O.Eridi(h.hedef - h.kg);
            h.kg = h.hedef;
        }
        if (h.kg >= 1) Oyun.O.EtkiBitti(h.kg, h.kim);
    }

    // ------------------------------------------------------ Kare

    public void Kare(float dt)
    {
        // Every timer in this method counts down by dt, so it must be called once per frame.
        zaman += dt;
        var pist = Oyun.O.pist;

        // Sıradaki patlamalar
        for (int i = sira.Count - 1; i >= 0; i--)
        {
            // The loops run backwards so RemoveAt does not skip the next entry.
            if (sira[i].t > zaman) continue;
            Firlat(sira[i]);
            sira.RemoveAt(i);
        }

        // Roketler
        var ep = new ParticleSystem.EmitParams();
        for (int i = roketler.Count - 1; i >= 0; i--)
        {
            var r = roketler[i];
            r.t += dt;
            r.p += r.v * dt;
            for (int j = 0; j < 3; j++)
            {
                // Three trail particles are scattered along the segment covered this frame, so a
                // fast rocket leaves a continuous streak.
                ep.position = r.p - r.v * dt * Random.value;
                ep.velocity = Random.insideUnitSphere * 0.4f + Vector3.down * 0.5f;
                ep.startColor = new Color(1f, 0.7f, 0.38f);
                ep.startSize = Random.Range(0.07f, 0.12f);
                ep.startLifetime = Random.Range(0.35f, 0.7f);
                roketIz.Emit(ep, 1);
            }
            if (r.t >= r.patlaT)
            {
                // The rocket is removed before exploding. Patlat works on the local copy r.
                roketler.RemoveAt(i);
                Patlat(r);
            }
            else roketler[i] = r;
        }
        for (int i = 0; i < flas.Length; i++)
        {
            if (!flas[i].enabled) continue;
            // Exponential fade. From 60, the intensity drops below 0.05 after about ln(1200)/5.5 ≈
            // 1.3 s, when the light is switched off.
            flasGuc[i] *= Mathf.Exp(-dt * 5.5f);
            flas[i].intensity = flasGuc[i];
            if (flasGuc[i] < 0.05f) { flas[i].enabled = false; flas[i].intensity = 0; }
        }

        // Köz: yere düşen parça orada eritme ve buhar bırakır.
        for (int i = korlar.Count - 1; i >= 0; i--)
        {
            var k = korlar[i];
            k.kalan -= dt;
            if (k.kalan <= 0)
            {
                korlar.RemoveAt(i);
                // Landing leaves a small melt that grows from 0.2 to 0.6–0.85 and gives 6 steam
                // puffs per second. It is added to the Hesap before the ember's count is released,
                // so the gift stays open.
                EritAkan(k.hedef, Vector3.zero, 0.2f, Random.Range(0.6f, 0.85f), 0.3f, 1.5f, 6f, false, k.h);
                // Dokunca buharlaşma.
                for (int j = 0; j < 5; j++)
                {
                    ep.position = k.hedef + Vector3.up * 0.05f;
                    ep.velocity = new Vector3(Random.Range(-0.2f, 0.2f), Random.Range(0.4f, 0.8f), 0);
                    ep.startLifetime = Random.Range(1f, 1.6f);
                    ep.startSize = Random.Range(0.3f, 0.5f);
                    ep.startColor = new Color(0.9f, 0.92f, 0.95f);
                    ep.rotation = Random.Range(0, 360);
                    buhar.Emit(ep, 1);
                }
                Oyun.O.ses.Cal(Oyun.O.ses.cizirti, 0.3f, Random.Range(0.85f, 1.2f));
                if (k.h != null) { k.h.kalan--; Bitir(k.h); }
            }
            else korlar[i] = k;
        }

        // Zamanı gelen tuz kolları eriyen halkalara dönüşür.
        foreach (var t in tuzSira.ToArray())
        {
            // Iterates a ToArray snapshot, so entries can be removed inside the loop.
            if (t.zaman > zaman) continue;
            tuzSira.Remove(t);
            // Ring radius grows with kol: 1.6, 2.2 and 2.8. Each ring expands from 0.3 over 2 s,
            // and its Hesap count was already added in Tuz.
            float r = 1.6f + t.kol * 0.6f;
            erimeler.Add(new EritmeNoktasi
            { p = t.nokta, r = r, r0 = 0.3f, hiz = 0.16f, kalan = 2, sure = 2, halka = true, buhar = 3, h = t.h });
            Oyun.O.ses.Cal(Oyun.O.ses.cizirti, 0.22f, 0.8f + t.kol * 0.12f);
        }

        SuzulKare(dt);

        // Eritiliyor
        ep = new ParticleSystem.EmitParams();
        for (int i = erimeler.Count - 1; i >= 0; i--)
        {
            var e = erimeler[i];
            e.p += e.v * dt;
            // Growth progress reaches 1 at 80% of the duration (factor 1.25) and is eased with
            // smoothstep. Example: sure 2 and kalan 1 give 0.625, eased to about 0.68. A sure of
            // zero jumps straight to full size.
            float f = e.sure > 0 ? Mathf.Clamp01((1 - e.kalan / e.sure) * 1.25f) : 1;
            f = f * f * (3 - 2 * f);
            float r = Mathf.Lerp(e.r0, e.r, f);
            // Hedef tamamlandıysa artık eritilmez.
            double kg = (e.h != null && e.h.hedef > 0 && e.h.kg >= e.h.hedef ? 0 : pist.Erit(e.p, r, e.hiz, Mathf.Min(dt, e.kalan)))
                        * pist.HucreHacim * Oyun.O.kgM3;
            // Melting uses at most the remaining time, so the last frame does not overrun sure.
            // The result is scaled by pist.HucreHacim and kgM3, then added to the global total and
            // to the gift.
            Oyun.O.Eridi(kg);
            if (e.h != null) e.h.kg += kg;
            // Eriyen yerden buhar yükselir.
            if (e.buhar > 0 && Ayarlar.V.efekt != "Az")
            {
                // The steam rate accumulates across frames. At buhar 10 and dt 0.016, one puff
                // comes out about every six or seven frames, and a large dt can release several at
                // once.
                e.buharT += dt * e.buhar;
                while (e.buharT >= 1)
                {
                    e.buharT--;
                    var o = Random.insideUnitCircle * r * (e.halka ? 1f : 0.7f);
                    // Ring steam is pushed out to 85–100% of the radius, so it rises from the rim.
                    if (e.halka) o = o.normalized * r * Random.Range(0.85f, 1f);
                    // A squared speed above 0.01 means moving faster than 0.1 m/s. Only the
                    // hot-wind strips meet this, and they get the warmer tint.
                    bool hareket = e.v.sqrMagnitude > 0.01f;
                    ep.position = e.p + new Vector3(o.x, 0.08f, o.y);
                    ep.velocity = (hareket ? e.v * 0.35f : Vector3.zero)
                                  + new Vector3(Random.Range(-0.15f, 0.15f), Random.Range(0.5f, 1f),
                                                Random.Range(-0.15f, 0.15f));
                    ep.startLifetime = Random.Range(1.2f, 2f);
                    ep.startSize = Random.Range(0.35f, 0.65f) * (e.halka ? 0.6f : 1f);
                    ep.startColor = hareket
                        ? new Color(1, 0.92f, 0.82f) // sıcak rüzgâr
                        : new Color(0.92f, 0.94f, 0.97f); // durağan buhar
                    ep.rotation = Random.Range(0, 360);
                    buhar.Emit(ep, 1);
                }
            }
            // Tuz halkasının kenarından küçük tanecikler sıçrar.
            if (e.halka && Ayarlar.V.efekt != "Az")
                for (int j = 0; j < 2; j++)
                {
                    float a = Random.value * Mathf.PI * 2;
                    // Two grains per frame, at random angles on the current radius.
                    ep.position = e.p + new Vector3(Mathf.Cos(a) * r, 0.04f, Mathf.Sin(a) * r);
                    ep.velocity = new Vector3(0, Random.Range(0.15f, 0.4f), 0);
                    ep.startLifetime = 0.35f;
                    ep.startSize = Random.Range(0.012f, 0.022f);
                    ep.startColor = new Color(1, 1, 1);
                    tuz.Emit(ep, 1);
                }
            // The melt expires after sure. Its Hesap count is then released, and Bitir may settle
            // the gift.
            e.kalan -= dt;
            if (e.kalan <= 0)
            {
                erimeler.RemoveAt(i);
                if (e.h != null) { e.h.kalan--; Bitir(e.h); }
            }
            else erimeler[i] = e;
        }
    }

    /// İlk kullanımdaki takılmayı önlemek için tüm sistemleri ve ışıkları bir kez çalıştırır.
    public void Isit()
    {
        // Emits one tiny particle at y = -50 in each system and enables all three lights at
        // near-zero intensity. Because flasGuc is still 0, the next Kare drives each light below
        // 0.05 and disables it again.
        var ep = new ParticleSystem.EmitParams { position = new Vector3(0, -50, 0),
                                                 startLifetime = 0.2f, startSize = 0.01f };
        foreach (var ps in new[] { roketIz, patlama, kor, tuz, buhar, pul }) ps.Emit(ep, 1);
        foreach (var f in flas) { f.enabled = true; f.intensity = 0.001f; }
    }

    /// <summary>
    /// Drops all queued and running effect state, but not particles already emitted. A Hesap still
    /// pending never reaches Bitir, so no EtkiBitti is reported for it.
    /// </summary>
    public void Temizle()
    {
        sira.Clear();
        roketler.Clear();
        korlar.Clear();
        erimeler.Clear();
        tuzSira.Clear();
        suzulmeler.Clear();
    }
}
