/*
 * Oyun is the game's central component. Baslat creates either one Oyun or a gift-list window when
 * the game loads. Awake builds every subsystem as a child object in a fixed order and places the
 * player at the map start, and Update then runs input, walking, scraping, refills, lights, round
 * logic, camera and UI in that order each frame. The snow counter kalanKg falls through KarAzalt
 * and rises through KarEkle; once it drops below a small fraction of a layer, a countdown runs and
 * ends in Kazandi, whose celebration leads to YeniTur. HediyeUygula applies gift effects and
 * queues refills (dolumlar, firtinaKalan) that DolumKare drains each frame. Static kur* fields
 * carry the menu and start flags and the win count across the destroy-and-rebuild in YenidenKur.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.InputSystem;
using Random = UnityEngine.Random;

/// <summary>
/// Oyunun merkezi: parçaları kurar ve birbirine bağlar, her kare sürer. Oyuncu, kalan kar
/// sayacı, katmanlar, geri sayım, WIN ve hediye etkileri burada.
/// </summary>
public class Oyun : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy only if it still refers to the object being destroyed,
    /// so a newer instance that has already registered keeps it.
    /// </summary>
    public static Oyun O;

    public Sahne sahne;
    public Pist pist;
    public Itici itici;
    public Efektler fx;
    public Arayuz ui;
    public Heyecan heyecan;
    public Menu menu;
    public Sesler ses;
    Kombo kombo;
    OtomatikSurus oto;

    bool basladi;
    /// <summary>Oyun başladı ve menü kapalı: hediye kuyruğu ve demo yalnız bu sırada işler.</summary>
    public bool Oynaniyor => basladi && !(menu && menu.Acik);
    public bool demo;
    public bool zorlaSur;
    public bool OtomatikAktif;
    /// <summary>
    /// While true, Update neither moves the player nor runs the tool, and DolumKare refills the
    /// pist. YeniTur, Kazandi and the layer-end check in TurKare set it; DolumKare clears it once
    /// pist.DolumBitti.
    /// </summary>
    public bool YenidenDoluyor;
    public bool SayimYakin;
    /// <summary>
    /// The player's real speed this frame in m/s, taken from the position change in Sur and zero
    /// when not driving. It feeds the tool's moving flag (above 0.1) and the camera bob.
    /// </summary>
    public float hizBuyukluk;
    public Vector3 oyuncu;
    public float yon;
    public float SayiCarpan = 1f;
    public int win;
    /// <summary>Bir m³ karın kilosu: bir tam pist katmanı katmanKg gelir.</summary>
    public double kgM3;

    /// <summary>
    /// oncekiKg holds last frame's counter so Update can derive hizKg, a smoothed kg/s rate that is
    /// negative while snow is being removed.
    /// </summary>
    double kalanKg, oncekiKg, hizKg;
    /// <summary>Sayaçtaki kalan kar.</summary>
    public double KalanKg => kalanKg;

    // Yürüme
    const float YURUME = 2.4f;      // m/s, alet hız çarpanından önce
    const float IVME = 8f;          // m/s²
    const float BIRAKINCA = 8f;     // girdisiz geçen saniye, sonra otomatik sürüş
    Vector3 hizV;
    /// <summary>
    /// sonGirdi is the unscaled time of the last keyboard or mouse input; automatic driving starts
    /// BIRAKINCA seconds after it. sarsGuc is the camera shake strength, which decays by 0.6 per
    /// second.
    /// </summary>
    float sonGirdi, yurumeFaz, sarsGuc;

    // Tur
    /// <summary>Kalan kar bir katmanın bu oranına inince geri sayım başlar.</summary>
    const double SAYIM_ORANI = 0.005;
    /// <summary>Pistte bu orandan az kar kalınca katman bitmiş sayılır.</summary>
    const float KATMAN_BOS = 0.02f;
    const float DOLUM_HIZI = 0.15f;  // m/s
    const float KUTLAMA = 6.5f;      // WIN'den yeni tura kadar
    /// <summary>
    /// ilkHediye makes the first real gift of a round be announced only once; YeniTur resets it.
    /// </summary>
    bool sayimVar, ilkHediye;
    float sayimKalan, kutlamaT;
    /// <summary>
    /// The last whole second shown, so each second ticks only once.
    /// </summary>
    int sayimSn;
    /// <summary>
    /// Kilograms scraped since the last floating number; SayiKare empties it every 0.6 s.
    /// </summary>
    double sayiBirikim;
    float sayiT;
    /// <summary>Son dolum bitiminden (yeni tur da dolumla başlar) beri sayaçtan düşen kar.</summary>
    double katmanDusen;

    // Hediye etkileri
    const float ISIK_SURE = 12f, ISIK_DONUS = 1.5f;
    const float FIRTINA_SURE = 6f;
    /// <summary>
    /// A local refill queued by KarYagdir or BegeniKar. kalan is in cell units (kg / kgM3 /
    /// HucreHacim), and the entry is dropped when kalan or its 6 s sure runs out, whichever comes
    /// first.
    /// </summary>
    struct Dolum { public Vector3 merkez; public float r, sure; public double kalan; }
    readonly List<Dolum> dolumlar = new List<Dolum>();
    /// <summary>
    /// Cell units still to spread over the whole pist; several storms add together.
    /// </summary>
    double firtinaKalan;
    /// <summary>
    /// firtinaT counts down to the end of the heavy-snow visual, and isikT counts down the
    /// lights-out time.
    /// </summary>
    float firtinaT, isikT;

    // YenidenKur'dan yeni oyuna geçenler
    static bool kurMenuAcik = true, kurBasladi;
    static int kurWin;
    /// <summary>
    /// The year the new-year show last ran. Being static, it survives YenidenKur, so the show fires
    /// at most once per year.
    /// </summary>
    static int gosteriYil;

    /// <summary>Test tuşları: hediye etkisini yayın olmadan dener.</summary>
    static readonly (Key tus, Hediye h)[] testTuslari =
    {
        (Key.Digit1, Hediye.KarYagdir), (Key.Digit2, Hediye.Cig), (Key.Digit3, Hediye.Kartopu),
        (Key.Digit4, Hediye.IsiklarSondu), (Key.Digit5, Hediye.Tuz), (Key.Digit6, Hediye.HavaiFisek),
        (Key.Digit7, Hediye.Yukselt), (Key.Digit8, Hediye.Boz), (Key.Digit9, Hediye.HizX2),
        (Key.Digit0, Hediye.KarFirtinasi), (Key.Q, Hediye.SicakRuzgar), (Key.E, Hediye.Yavaslat),
        (Key.R, Hediye.BegeniKar), (Key.T, Hediye.TakipErit),
    };

    // Başlangıç: oyun ya da -hediyeListesi ile yalnız hediye listesi penceresi
    [RuntimeInitializeOnLoadMethod]
    static void Baslat()
    {
        // A process started for the gift list gets only that window and no game.
        if (HediyePenceresi.Istendi) new GameObject("HediyePenceresi").AddComponent<HediyePenceresi>();
        else new GameObject("Oyun").AddComponent<Oyun>();
    }

    /// <summary>Oyunu baştan kurar; menü ve oyun durumu iki bayrağa göre açılır.</summary>
    public static void YenidenKur(bool menuAcik, bool basladi)
    {
        Gunluk.Yaz("Oyun yeniden kuruluyor (menu " + (menuAcik ? "acik" : "kapali") + ", " + (basladi ? "oyun basladi" : "baslamadi") + ")");
        kurMenuAcik = menuAcik;
        kurBasladi = basladi;
        // The win count is carried over only when a game exists; otherwise the next Awake reads
        // the default of 0.
        if (O)
        {
            kurWin = O.win;
            Destroy(O.gameObject);
        }
        // The time scale and audio pause are global and outlive the destroyed object, so they are
        // reset before the rebuild.
        Time.timeScale = 1f;
        AudioListener.pause = false;
        new GameObject("YenidenKurucu").AddComponent<YenidenKurucu>();
    }

    void Awake()
    {
        // Set before any part is built, so anything the parts run during Kur already sees this
        // instance.
        O = this;
        var V = Ayarlar.V;
        demo = V.demo;
        win = kurWin;
        Ayarlar.FpsUygula();
        Ayarlar.PencereUygula(V.pencere);
        AudioListener.volume = V.ses;

        sahne = Parca<Sahne>("Sahne");
        sahne.Kur(V.yilbasiSusleri, V.kameraAlani);
        pist = Parca<Pist>("Pist");
        pist.Kur(new Material(Malzeme.KarS) { name = "Kar" });
        // A full pist layer of volume TamHacim weighs katmanKg; for example 1000 kg over 50 m³
        // gives 20 kg/m³. It needs pist.Kur to have run first.
        kgM3 = V.katmanKg / pist.TamHacim;
        itici = Parca<Itici>("Itici");
        itici.Kur();
        fx = Parca<Efektler>("Efektler");
        fx.Kur(sahne.kam);
        ses = Parca<Sesler>("Sesler");
        ses.Kur();
        sahne.kam.gameObject.AddComponent<SesOlcer>();
        ui = Parca<Arayuz>("Arayuz");
        ui.Kur(V.kameraAlani, sahne.UfukEkranUst);
        heyecan = Parca<Heyecan>("Heyecan");
        heyecan.Kur(this);
        kombo = Parca<Kombo>("Kombo");
        kombo.Kur(this);
        menu = Parca<Menu>("Menu");
        // The menu comes after the UI because it builds on ui.tuval and the UI font.
        menu.Kur(ui.tuval, ui.YaziTipiAl, kurMenuAcik, kurBasladi);
        Parca<HataEkrani>("HataEkrani").Kur(ui.tuval, ui.YaziTipiAl);
        oto = new OtomatikSurus(this);

        oyuncu = Harita.Baslangic;
        yon = Harita.BaslangicYon;
        pist.yerlesMerkez = oyuncu;
        // The tool area is opened at the start position before the first frame.
        itici.AlanAc(pist, oyuncu, yon);
        itici.Isit();
        fx.Isit();
        kalanKg = oncekiKg = V.baslangicKarKg;
        ui.Win(win, V.winHedef, false);
        // IsikAyarla is passed as the callback for the reflection pass.
        StartCoroutine(sahne.YansimalariCek(IsikAyarla));
        basladi = kurBasladi;
        // Yeniden kurma bayrakları bir kez kullanılır.
        kurMenuAcik = true; kurBasladi = false; kurWin = 0;
        Gunluk.Yaz("Oyun kuruldu: kar " + Arayuz.Kg(kalanKg) + ", katman " + Arayuz.Kg(V.katmanKg) + ", " + kgM3.ToString("0.0", CultureInfo.InvariantCulture) + " kg/m3, isik " + sahne.isik);
    }

    /// <summary>
    /// Each part is parented to Oyun, so destroying Oyun in YenidenKur removes all of them
    /// together.
    /// </summary>
    T Parca<T>(string ad) where T : Component
    {
        var go = new GameObject(ad);
        go.transform.SetParent(transform, false);
        return go.AddComponent<T>();
    }

    void OnDestroy()
    {
        if (O == this) O = null;
    }

    // ---------------------------------------------------------------- Tur

    /// <summary>İlk BAŞLA ya da Enter: oyun başlar, sunucuya HAZIR gider.</summary>
    public void OyunuBaslat()
    {
        basladi = true;
        // sonGirdi is refreshed so automatic driving doesn't switch on at the moment of starting.
        sonGirdi = Time.unscaledTime;
        if (Baglanti.I) Baglanti.I.HazirGonder();
        sahne.DroneAcilis(oyuncu, yon);
        Spiker.Soyle("tur_basi");
        Gunluk.Yaz("Oyun basladi: tur " + Ayarlar.V.tur + ", kar " + Arayuz.Kg(kalanKg));
    }

    /// <summary>Menüdeki YENİDEN BAŞLAT: tur baştan.</summary>
    public void YeniTurBaslat() => YeniTur("yeniden baslat");

    /// <summary>
    /// Resets the counter, effects, tool and player, and sets YenidenDoluyor so the pist refills
    /// before play resumes. katmanDusen is zeroed later, when DolumKare finishes the refill.
    /// </summary>
    void YeniTur(string neden)
    {
        kalanKg = oncekiKg = Ayarlar.V.baslangicKarKg;
        hizKg = 0;
        YenidenDoluyor = true;
        fx.Temizle();
        kombo.Temizle();
        Olaylar.Temizle();
        Rekabet.Temizle();
        Destek.Temizle();
        itici.seviye = 1;
        itici.superKalan = itici.zayifKalan = itici.hizKalan = 0f;
        itici.Sifirla();
        oto.Sifirla();
        OtomatikAktif = false;
        sonGirdi = Time.unscaledTime;
        oyuncu = Harita.Baslangic;
        yon = Harita.BaslangicYon;
        hizV = Vector3.zero;
        ui.sayim.Gizle();
        sayimVar = SayimYakin = false;
        kutlamaT = 0f;
        ilkHediye = false;
        dolumlar.Clear();
        firtinaKalan = 0;
        Spiker.Soyle("tur_basi");
        Gunluk.Yaz("Yeni tur (" + neden + "): tur " + Ayarlar.V.tur + ", kar " + Arayuz.Kg(kalanKg));
    }

    /// <summary>
    /// With a 1000 kg layer this comes to 5 kg.
    /// </summary>
    double SayimEsigi => Ayarlar.V.katmanKg * SAYIM_ORANI;

    /// <summary>Kürenen ya da eriyen kar sayaçtan düşer.</summary>
    void KarAzalt(double kg)
    {
        // The counter is clamped at zero, but katmanDusen and Rekabet still receive the full
        // amount.
        if (kg <= 0) return;
        kalanKg = Math.Max(0, kalanKg - kg);
        katmanDusen += kg;
        Rekabet.Ekle(kg);
    }

    /// <summary>Eklenen kar sayaca biner; süren geri sayım kırılır.</summary>
    void KarEkle(double kg)
    {
        // Rekabet receives added snow as a negative amount, the opposite of KarAzalt.
        if (kg <= 0) return;
        kalanKg += kg;
        Rekabet.Ekle(-kg);
        if (sayimVar)
        {
            sayimVar = false;
            ui.sayim.Kirildi();
            Spiker.Soyle("son_anda_kar");
            Gunluk.Yaz("Geri sayim kirildi: " + Arayuz.Kg(kg) + " kar geldi");
        }
    }

    /// <summary>
    /// The entry point for melting effects to lower the counter.
    /// </summary>
    public void Eridi(double kg) => KarAzalt(kg);

    public void EtkiBitti(double kg, string kim)
    {
        Olay((string.IsNullOrEmpty(kim) ? "" : kim + ": ") + Arayuz.Kg(kg) + " kar eridi");
    }

    public void Olay(string metin)
    {
        ui.Olay(metin);
        Gunluk.Yaz("Olay: " + metin);
    }

    public void Katildi(string kim)
    {
        // Empty names are ignored.
        if (string.IsNullOrEmpty(kim)) return;
        ui.OlayUzat(kim + " katıldı");
    }

    /// <summary>
    /// Runs only after the game has started. During the celebration it only melts and counts down,
    /// then returns early.
    /// </summary>
    void TurKare(float dt)
    {
        if (kutlamaT > 0f)
        {
            // Kutlamada kalan kar da erir; bitince yeni tur.
            pist.HepsiniErit(0.15f, dt);
            kutlamaT -= dt;
            if (kutlamaT <= 0f) YeniTur("WIN sonrasi");
            return;
        }
        // SayimYakin is true when the counter is at or below the threshold.
        SayimYakin = kalanKg <= SayimEsigi;
        // A layer ends when the pist is not already refilling, no avalanche is running, and either
        // less than 2% of the pist remains or a full layer's kilograms have fallen since the last
        // refill. It is skipped inside the countdown zone, so the last snow is never refilled away
        // mid-countdown.
        if (!YenidenDoluyor && !pist.CigSuruyor && (pist.Oran < KATMAN_BOS || katmanDusen >= Ayarlar.V.katmanKg) && !SayimYakin)
        {
            Gunluk.Yaz("Katman bitti, kalan " + Arayuz.Kg(kalanKg) + ": pist yeniden doluyor");
            heyecan.KatmanBitti();
            YenidenDoluyor = true;
        }
        if (sayimVar)
        {
            sayimKalan -= dt;
            // Rounding up shows the whole second under way; for example, 2.4 s left shows 3. Zero
            // is never shown.
            int s = Mathf.CeilToInt(sayimKalan);
            if (s != sayimSn && s > 0)
            {
                sayimSn = s;
                ui.sayim.Saniye(s, s <= 3);
                heyecan.SayimAtis();
                if (s == 3) Spiker.Soyle("son_saniye");
            }
            // The remaining fraction. The Max(1) guard keeps a zero setting from dividing by zero.
            ui.sayim.Oran(sayimKalan / Mathf.Max(1, Ayarlar.V.geriSayimSn));
            if (sayimKalan <= 0f)
            {
                sayimVar = false;
                ui.sayim.Patladi();
                Kazandi();
            }
        }
        else if (SayimYakin && !ui.sayim.Gorunur)
        {
            sayimVar = true;
            // The chained assignment stores the integer seconds in sayimSn and, as a float, in
            // sayimKalan.
            sayimKalan = sayimSn = Mathf.Max(1, Ayarlar.V.geriSayimSn);
            ui.sayim.Baslat(sayimSn);
            heyecan.SayimAtis();
            Gunluk.Yaz("Geri sayim basladi: " + sayimSn + " sn, kalan " + Arayuz.Kg(kalanKg));
        }
    }

    void Kazandi()
    {
        var V = Ayarlar.V;
        // The win count is per session, while zafer and tur are saved to the settings.
        win++;
        kalanKg = 0;
        V.zafer++;
        V.tur++;
        Ayarlar.Kaydet();
        ui.Win(win, V.winHedef, true);
        ui.Buyuk("TERTEMİZ!", "WIN " + win + "/" + V.winHedef, 4f);
        heyecan.Win();
        sahne.Kutlama();
        fx.Gosteri(5f, 24);
        Spiker.Soyle("tertemiz");
        // Makes TurKare take the celebration branch for 6.5 s before YeniTur.
        kutlamaT = KUTLAMA;
        // Kutlama erimesi katman yüzdesi sayılmaz; pist yeni turda dolar.
        YenidenDoluyor = true;
        Gunluk.Yaz("WIN " + win + "/" + V.winHedef + " (zafer " + V.zafer + ", yeni tur " + V.tur + ")");
    }

    // ------------------------------------------------------------- Kare

    void Update()
    {
        float dt = Time.deltaTime;
        Olaylar.Kare(dt);
        Rekabet.Kare();
        Ayarlar.Kare();
        Ayarlar.PencereDenetle(sahne.kam, Ayarlar.V.kameraAlani);
        // Demo viewers run only while the game is actually playing.
        if (demo && Oynaniyor) DemoIzleyici.Kare(dt);
        Tuslar();

        // Pist yeniden dolarken oyuncu ve alet bekler; alet çalışsa pist hiç dolmazdı.
        bool oyunda = Oynaniyor || zorlaSur;
        // zorlaSur lets the player drive even when the game isn't playing.
        if (oyunda && !YenidenDoluyor) Sur(dt);
        else
        {
            hizBuyukluk = 0f;
            // Outside play, sonGirdi is kept current so the idle timer starts fresh when play
            // begins.
            if (!oyunda) sonGirdi = Time.unscaledTime;
        }
        if (!YenidenDoluyor)
        {
            // itici.Kare returns the number of scraped cells.
            long birim = itici.Kare(dt, oyuncu, yon, hizBuyukluk, hizBuyukluk > 0.1f, pist);
            if (oyunda && birim > 0)
            {
                // Cells are converted to kilograms; for example, 30 cells × 0.001 m³ × 20 kg/m³ =
                // 0.6 kg. The counter drops only during play.
                double kg = birim * pist.HucreHacim * kgM3;
                KarAzalt(kg);
                sayiBirikim += kg;
            }
        }
        if (itici.pofOldu) sarsGuc = Mathf.Max(sarsGuc, 0.15f);
        SayiKare(dt);

        if (pist.CigSuruyor)
        {
            pist.CigKare(dt);
            if (pist.CigCephe(oyuncu, out Vector3 a, out Vector3 b, out Vector3 akis)) itici.CigToz(a, b, akis, dt, pist);
        }
        DolumKare(dt);
        IsikKare(dt);
        // The round logic waits for the start.
        if (basladi) TurKare(dt);
        YeniYilKare();

        // Updated after movement, so the pist settles around the player's new position.
        pist.yerlesMerkez = oyuncu;
        KameraKare(dt);
        pist.AyrintiGuncelle(sahne.kam.transform.position);
        fx.Kare(dt);

        // The UI uses unscaled time, so it keeps animating when the time scale changes.
        float udt = Time.unscaledDeltaTime;
        ui.Kare(udt);
        // This is exponential smoothing with a time constant of 0.25 s; at 60 fps each frame moves
        // about 6% toward the new rate. The rate includes gifts as well as scraping.
        if (dt > 0f) hizKg = Mathf.Lerp((float)hizKg, (float)((kalanKg - oncekiKg) / dt), 1f - Mathf.Exp(-dt * 4f));
        oncekiKg = kalanKg;
        ui.Sayac(kalanKg, hizKg, udt);
        ui.Hiz(itici.hizKalan);
        ui.AletSayac(itici.SayacMetni());
        ui.Otomatik(OtomatikAktif);
        // Zafer rozeti her kare: WIN ve menüdeki sıfırlama burada görünür.
        ui.Zafer(Ayarlar.V.zafer, Ayarlar.V.tur);
    }

    /// <summary>
    /// Esc always reaches the menu. Every other key is ignored while the menu is open, and the test
    /// keys work only when enabled in the settings; each sends one effect with the sender "Test".
    /// </summary>
    void Tuslar()
    {
        var kb = Keyboard.current;
        if (kb.escapeKey.wasPressedThisFrame) menu.Esc();
        if (menu.Acik) return;
        if (kb.hKey.wasPressedThisFrame)
        {
            Gunluk.Yaz("Tus: H (hediye tablosu)");
            ui.TabloGoster();
        }
        if (!Ayarlar.V.testTuslari) return;
        foreach (var (tus, h) in testTuslari)
            if (kb[tus].wasPressedThisFrame)
            {
                Gunluk.Yaz("Test tusu: " + h);
                Olaylar.EtkiGelen(h, 1, "Test", "");
            }
    }

    /// <summary>Oyuncuyu klavye/fare ya da otomatik sürüşle yürütür.</summary>
    void Sur(float dt)
    {
        var V = Ayarlar.V;
        var kb = Keyboard.current;
        var fare = Mouse.current;
        Vector2 fareD = fare.delta.ReadValue();
        if (kb.anyKey.isPressed || fareD.sqrMagnitude > 0f || fare.leftButton.isPressed || fare.rightButton.isPressed)
            sonGirdi = Time.unscaledTime;
        // The setting "hep" means always automatic and "kapali" means never; any other value
        // switches to automatic after 8 s without input.
        bool otomatik = V.otomatikSurus == "hep" || (V.otomatikSurus != "kapali" && Time.unscaledTime - sonGirdi >= BIRAKINCA);
        // Logging and oto.Basla happen only on a switch, not every frame.
        if (otomatik != OtomatikAktif)
        {
            OtomatikAktif = otomatik;
            if (otomatik) oto.Basla();
            Gunluk.Yaz("Otomatik surus " + (otomatik ? "acildi" : "birakildi"));
        }

        Vector2 istek = Vector2.zero;
        if (OtomatikAktif)
        {
            oto.Kare(dt, out istek, out float donus);
            yon += donus;
        }
        else
        {
            yon += fareD.x * V.fareHassasiyet;
            if (V.kontrol == "Klavye")
            {
                // W minus S gives forward movement and D minus A gives sideways movement. In mouse
                // mode, holding the left button walks forward.
                istek.y = (kb.wKey.isPressed ? 1 : 0) - (kb.sKey.isPressed ? 1 : 0);
                istek.x = (kb.dKey.isPressed ? 1 : 0) - (kb.aKey.isPressed ? 1 : 0);
            }
            else if (fare.leftButton.isPressed) istek.y = 1;
        }
        // Keeps the heading in the range 0 to 360.
        yon = Mathf.Repeat(yon, 360f);

        // Turns the local request into world space by the heading.
        Vector3 hedef = Quaternion.Euler(0, yon, 0) * new Vector3(istek.x, 0, istek.y);
        // A diagonal (1,1) has length 1.414 and is scaled down to 1, so moving diagonally is not
        // faster. Shorter requests are kept as they are.
        if (hedef.sqrMagnitude > 1f) hedef.Normalize();
        // The top speed is 2.4 m/s times the tool's multiplier. At 8 m/s², starting from rest
        // takes 0.3 s to reach 2.4 m/s.
        hizV = Vector3.MoveTowards(hizV, hedef * (YURUME * itici.HizCarpani), IVME * dt);
        Vector3 yeni = oyuncu + hizV * dt;
        // Yürünmez yere girilmez; engelde eksen boyunca kayar.
        if (!Harita.Yurunur(yeni.x, yeni.z))
        {
            // Moving only along x is tried first, then only along z; if both are blocked, the
            // player stops.
            if (Harita.Yurunur(yeni.x, oyuncu.z)) { yeni.z = oyuncu.z; hizV.z = 0; }
            else if (Harita.Yurunur(oyuncu.x, yeni.z)) { yeni.x = oyuncu.x; hizV.x = 0; }
            else { yeni = oyuncu; hizV = Vector3.zero; }
        }
        // The speed is taken from the actual displacement, so a blocked move reads as 0.
        hizBuyukluk = dt > 0f ? Vector3.Distance(yeni, oyuncu) / dt : 0f;
        oyuncu = yeni;
    }

    void KameraKare(float dt)
    {
        // The bob phase advances 2.6 radians per metre walked. Its 0.025 amplitude scales with
        // speed and reaches full size at 2 m/s.
        yurumeFaz += dt * hizBuyukluk * 2.6f;
        sarsGuc = Mathf.MoveTowards(sarsGuc, 0f, dt * 0.6f);
        bool salla = Ayarlar.V.kameraSallanti;
        float yay = salla ? Mathf.Sin(yurumeFaz) * 0.025f * Mathf.Clamp01(hizBuyukluk / 2f) : 0f;
        Vector3 sars = salla && sarsGuc > 0f ? Random.insideUnitSphere * sarsGuc : Vector3.zero;
        sahne.KameraKoy(oyuncu, yon, yay, sars);
    }

    // Kürenen kar aletin üstünde süzülen sayı olarak da görünür.
    void SayiKare(float dt)
    {
        sayiT += dt;
        if (sayiT < 0.6f) return;
        sayiT = 0f;
        // Amounts under 1 kg are discarded rather than carried into the next number.
        if (sayiBirikim >= 1)
            ui.Sayi("-" + Arayuz.Sayi(sayiBirikim), sahne.kam.WorldToScreenPoint(itici.Merkez + Vector3.up * 0.6f), SayiCarpan);
        sayiBirikim = 0;
    }

    void DolumKare(float dt)
    {
        // The loop runs backwards so RemoveAt doesn't skip the entry after the one removed.
        for (int i = dolumlar.Count - 1; i >= 0; i--)
        {
            var d = dolumlar[i];
            // DoldurYerel is capped by the entry's remaining amount, and what it returns is
            // subtracted. The struct is a copy, so it is written back below.
            d.kalan -= pist.DoldurYerel(d.merkez, d.r, dt * 0.4f, Time.frameCount % 3, d.kalan);
            d.sure -= dt;
            if (d.kalan <= 0 || d.sure <= 0f) dolumlar.RemoveAt(i);
            else dolumlar[i] = d;
        }
        if (firtinaKalan > 0)
        {
            firtinaKalan -= pist.Doldur(dt * 0.05f, 1f, false);
            // A full pist cancels any remaining storm snow.
            if (pist.DolumBitti) firtinaKalan = 0;
        }
        if (firtinaT > 0f)
        {
            firtinaT -= dt;
            // The heavy-snow visual returns to 1 when the storm time ends.
            if (firtinaT <= 0f) sahne.YogunKar(1f);
        }
        // The pist doesn't refill during the celebration.
        if (YenidenDoluyor && kutlamaT <= 0f)
        {
            pist.Doldur(dt * DOLUM_HIZI, 1f, false);
            if (pist.DolumBitti)
            {
                YenidenDoluyor = false;
                // Layer counting restarts from the full pist, and the tool area is reopened where
                // the player stands.
                katmanDusen = 0;
                itici.AlanAc(pist, oyuncu, yon);
                Gunluk.Yaz("Pist doldu");
            }
        }
    }

    /// <summary>Sokak lambaları, lamba parıltısı ve ortam ışığı birlikte: 0 sönük, 1 tam.</summary>
    void IsikAyarla(float k)
    {
        // Each lamp is scaled from its own base power.
        for (int i = 0; i < sahne.lambaIsiklari.Count; i++) sahne.lambaIsiklari[i].intensity = sahne.lambaGuc[i] * k;
        Shader.SetGlobalFloat("_YK_Lamba", k);
        sahne.IsikKarart(k);
    }

    void IsikKare(float dt)
    {
        if (isikT <= 0f) return;
        isikT -= dt;
        // The lights stay off until the last 1.5 s and then ramp up; for example, 0.75 s left
        // gives 0.5. When the time runs out they are set exactly to 1.
        IsikAyarla(isikT <= 0f ? 1f : 1f - Mathf.Clamp01(isikT / ISIK_DONUS));
    }

    void YeniYilKare()
    {
        // An empty or malformed setting turns the feature off for that frame.
        if (!DateTime.TryParseExact(Ayarlar.V.gosteriZamani, "MM-dd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime z)) return;
        DateTime an = DateTime.Now;
        // The banner shows for the whole matching minute, while gosteriYil limits the fireworks to
        // a single run.
        bool simdi = an.Month == z.Month && an.Day == z.Day && an.Hour == z.Hour && an.Minute == z.Minute;
        ui.YeniYil(simdi ? "MUTLU YILLAR!" : "");
        if (simdi && gosteriYil != an.Year)
        {
            gosteriYil = an.Year;
            fx.Gosteri(20f, 60);
            Gunluk.Yaz("Yeni yil gosterisi");
        }
    }

    // ----------------------------------------------------------- Hediyeler

    static string Anlatim(Hediye h)
    {
        // The default case covers TakipErit and any other value.
        switch (h)
        {
            case Hediye.KarYagdir: return "KAR YAĞDIRDI";
            case Hediye.Cig: return "ÇIĞ DÜŞÜRDÜ";
            case Hediye.Kartopu: return "KARTOPU ATTI";
            case Hediye.IsiklarSondu: return "IŞIKLARI SÖNDÜRDÜ";
            case Hediye.Tuz: return "TUZ SERPTİ";
            case Hediye.HavaiFisek: return "HAVAİ FİŞEK ATTI";
            case Hediye.Yukselt: return "ALETİ BÜYÜTTÜ";
            case Hediye.Boz: return "ALETİ BOZDU";
            case Hediye.HizX2: return "HIZ x2 VERDİ";
            case Hediye.KarFirtinasi: return "KAR FIRTINASI";
            case Hediye.SicakRuzgar: return "SICAK RÜZGÂR";
            case Hediye.Yavaslat: return "YAVAŞLATTI";
            case Hediye.BegeniKar: return "BEĞENİ KARI";
            default: return "TAKİPLE ERİTTİ";
        }
    }

    /// <summary>Kuyruktan gelen tek bir etkiyi uygular. hediye: beğeni/takip değil, gerçek hediye.</summary>
    public void HediyeUygula(Hediye h, string kim, string resim, bool hediye)
    {
        var V = Ayarlar.V;
        kim = kim ?? "";
        // The sign of kg also drives the pop-up, the counter flash and taraf below.
        double kg = 0;          // + kar ekler, − kar siler
        int taraf = 0;
        string mesaj = null;
        Vector3 ileri = Quaternion.Euler(0, yon, 0) * Vector3.forward;
        switch (h)
        {
            case Hediye.KarYagdir:
            case Hediye.BegeniKar:
                kg = h == Hediye.KarYagdir ? V.karYagdirKg : V.begeniKg;
                float r = h == Hediye.KarYagdir ? 4f : 2.5f;
                Vector3 m = oyuncu + ileri * 6f;
                // Kilograms are turned into cell units so the refill can count down what
                // DoldurYerel actually fills.
                dolumlar.Add(new Dolum { merkez = m, r = r, sure = 6f, kalan = kg / kgM3 / pist.HucreHacim });
                fx.KarSuzul(m, r, 3f, h == Hediye.KarYagdir ? 1f : 0.5f);
                break;
            case Hediye.Cig:
                kg = V.cigKg;
                // The avalanche volume is capped at cigEnCokCm centimetres spread over the pist
                // area.
                pist.CigBaslat(ileri, (float)Math.Min(kg / kgM3, V.cigEnCokCm * 0.01 * pist.Alan));
                sarsGuc = Mathf.Max(sarsGuc, 0.5f);
                Spiker.Soyle("cig");
                break;
            case Hediye.Kartopu:
                ui.Kartopu();
                break;
            case Hediye.IsiklarSondu:
                isikT = ISIK_SURE;
                IsikAyarla(0f);
                break;
            case Hediye.Tuz:
                // Melting effects only set a negative kg for display; the counter itself is not
                // changed here.
                kg = -V.tuzKg;
                fx.Tuz(V.tuzKg, kim);
                break;
            case Hediye.HavaiFisek:
                kg = -V.havaiFisekKg;
                fx.HediyeFisek((int)V.havaiFisekKivilcim, V.havaiFisekKg, kim);
                Spiker.Soyle("havai_fisek");
                break;
            case Hediye.Yukselt:
                taraf = 1;
                mesaj = itici.Yukselt();
                heyecan.Yukseltme();
                Spiker.Soyle("alet_buyudu");
                break;
            case Hediye.Boz:
                taraf = -1;
                mesaj = itici.Boz();
                heyecan.Nazar(sahne.kam.WorldToScreenPoint(itici.Merkez));
                Spiker.Soyle("alet_bozuldu");
                break;
            case Hediye.HizX2:
                taraf = 1;
                mesaj = itici.HizX2();
                break;
            case Hediye.Yavaslat:
                taraf = -1;
                mesaj = itici.Yavaslat();
                break;
            case Hediye.KarFirtinasi:
                kg = V.karFirtinasiKg;
                sahne.YogunKar(3f);
                firtinaT = FIRTINA_SURE;
                fx.KarSuzul(oyuncu + ileri * 8f, 14f, FIRTINA_SURE, 2f);
                firtinaKalan += kg / kgM3 / pist.HucreHacim;
                Spiker.Soyle("firtina");
                break;
            case Hediye.SicakRuzgar:
                kg = -V.sicakRuzgarKg;
                fx.SicakRuzgar(V.sicakRuzgarKg, kim);
                Spiker.Soyle("sicak_ruzgar");
                break;
            case Hediye.TakipErit:
                kg = -V.takipKg;
                fx.TakipErit(V.takipKg, kim);
                break;
        }
        // Adding snow counts as side -1 and removing snow as +1, overriding the value set in the
        // switch.
        if (kg != 0) taraf = kg > 0 ? -1 : 1;

        // Ortak: kenar parıltısı, kombo, tablo, isim kartı, sayaç.
        heyecan.Hediye(taraf, kim, resim, h == Hediye.Boz);
        kombo.Ekle(kim, h);
        ui.KartVurgula(h);
        // With names enabled, the ribbon is chosen by side. Otherwise a plain event is posted
        // unless the tool returned its own message.
        if (V.olaydaIsim) ui.BuyukIsim(kim, Anlatim(h), taraf < 0 ? Gorunum.KurdeleArtis : Gorunum.KurdeleAzalis, h);
        else if (mesaj == null) Olay((kim.Length > 0 ? kim + ": " : "") + Anlatim(h));
        if (mesaj != null) Olay(mesaj);
        if (kg != 0)
        {
            ui.HediyePop((kg > 0 ? "+" : "-") + Arayuz.Kg(Math.Abs(kg)), kim, kg > 0);
            ui.SayacFlas(kg > 0);
        }
        // Kar ekleyen sayaca hemen biner; eriten etkiler Eridi ile düşer.
        if (kg > 0)
        {
            // Added snow goes on the counter immediately and also breaks any running countdown.
            KarEkle(kg);
            oto.HediyeGeldi(h == Hediye.Cig);
        }
        // Only real gifts count as support; likes and follows do not.
        if (hediye) Destek.Ekle(kim, 1, resim);
        if (hediye && !ilkHediye)
        {
            ilkHediye = true;
            Spiker.Soyle("ilk_hediye");
        }
        Gunluk.Yaz("Etki: " + h + (kim.Length > 0 ? " (" + kim + ")" : "") + (kg != 0 ? " " + (kg > 0 ? "+" : "-") + Arayuz.Kg(Math.Abs(kg)) : "") + (mesaj != null ? " " + mesaj : ""));
    }
}
