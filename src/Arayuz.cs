/*
 * Builds and animates a portrait heads-up display on one screen-space overlay canvas scaled from a
 * 1080x1920 reference layout. Kur must run first: it creates every UI object, derives the top
 * offset ustY and the HUD bottom fraction hudAlt from whether a camera strip is reserved, and
 * switches to the simplified layout when the layout setting is not "Ayrıntılı". After that the
 * public methods such as Sayac, Olay, HediyePop, Buyuk, BuyukIsim, Zafer, Sayi and Kartopu mostly
 * store text, targets and timers. Kare, called once per frame, advances those countdown fields and
 * drives every fade, scale and position; a negative or zero timer means that element is idle.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD: sayaç, hediye popu, merkez bildirimi, pırtlayan sayılar. Tümü Canvas UI.
/// </summary>
public class Arayuz : MonoBehaviour
{
    /// <summary>Aktif HUD yazı tipi.</summary>
    public Font YaziTipiAl { get { return yazi; } }
    /// <summary>Sol sütunun alt kenarı, ekran yüksekliğine oranla.</summary>
    public float SolAlt { get { return sade ? (ustY + 420f) / H : (ustY + SAYAC_Y + 436f) / H; } }
    /// <summary>Kalan kar sayacının merkezi (canvas koordinatı).</summary>
    public Vector2 SayacMerkez { get { return sade ? new Vector2(540f, -(ustY + 118f)) : new Vector2(SOL + SOL_G / 2f, -(ustY + SAYAC_Y + 82f)); } }
    /// <summary>
    /// Created by Kur; Sayi divides screen positions by its scaleFactor, so Sayi must not be called
    /// before Kur.
    /// </summary>
    public Canvas tuval;
    Font yazi;
    /// <summary>
    /// Written by YaziTipiYukle: Normal when the embedded font loads, Bold for the system-font
    /// fallback. Yazi and the glyph prewarm in Kur read it, so the font must be loaded first.
    /// </summary>
    public static FontStyle Stil = FontStyle.Bold;

    Text etiket, sayi, yeniYil, olay, buyuk1, buyuk2;
    RectTransform sayacKok, buyukKok;
    Image panel;

    /// <summary>
    /// Digit group size used by Kg when inserting thousands separators.
    /// </summary>
    const int KN = 3;

    CanvasGroup olayGrup, buyukGrup, sayacGrup, popGrup;
    CanvasGroup popMiktarG, popAdG;
    Text popMiktar, popAd, hizYazi, aletYazi;
    Image hizPanel, aletPanel;

    /// <summary>
    /// Number of floating-number slots in the ring buffer; Kur also reuses it as the canvas sorting
    /// order.
    /// </summary>
    const int SN = 10;
    /// <summary>
    /// Parallel arrays per slot: sayiO is the size multiplier passed to Sayi, sayiT the elapsed
    /// time (-1 when the slot is idle), sayiP the start position the number rises from.
    /// </summary>
    Text[] sayilar = new Text[SN];
    float[] sayiO = new float[SN], sayiT = new float[SN];
    Vector2[] sayiP = new Vector2[SN];
    /// <summary>
    /// Index of the next slot Sayi writes; it wraps modulo SN, so an eleventh number overwrites the
    /// oldest slot.
    /// </summary>
    int sayiSira;

    /// <summary>
    /// Seconds left for the event line, the big central message and the gift pop; Kare counts each
    /// down.
    /// </summary>
    float olayKalan, buyukKalan, popKalan;
    float popSure = 2.2f;
    float ustBos;
    float sayacUstOran;
    /// <summary>
    /// SOL_G is the width of the left column, recomputed in Kur; hudAlt is the HUD bottom as a
    /// fraction of the 1920-unit height, used to keep snowballs and the side table below it.
    /// </summary>
    float SOL_G = 417f; float hudAlt = 0.5f;
    float ustY;            // üst bant yüksekliği

    /// <summary>
    /// Reference canvas size handed to the CanvasScaler; every hard-coded position below is in
    /// these units, with negative y going down from the top edge.
    /// </summary>
    const float W = 1080f, H = 1920f;
    const float SOL = 97.200005f, SAG = 129.59999f;

    /// <summary>
    /// True for the simplified layout, set in Kur from the layout setting; many methods branch on
    /// it.
    /// </summary>
    bool sade;
    float sadeUst;
    float flasT;
    Color flasRenk;
    /// <summary>
    /// Set by HudGorunur; while true most animations keep running but their alpha or activity is
    /// forced off.
    /// </summary>
    bool hudGizli;

    // ---- WIN rozeti ----
    CanvasGroup winGrup;
    Text winYazi; RectTransform winKok;
    /// <summary>
    /// Countdown for the WIN badge bounce, started at 1.2 s by Win when anim is true.
    /// </summary>
    float winT;

    // ---- en çok destek veren ----
    RectTransform destekKok; CanvasGroup destekGrup;
    Image destekRenk, destekHalka;
    RawImage destekResim;
    Text destekHarf, destekAd, destekAdet, destekBaslik;
    /// <summary>
    /// Last seen version numbers; -1 never matches, which forces DestekKare to rebuild on its next
    /// frame.
    /// </summary>
    float destekT; int destekSurum = -1, destekLiderSurum = -1;
    string destekResimAdres;

    // ---- rekabet şeridi ----
    RectTransform rekKok, rekCubuk, rekIsaret;
    Image rekDolgu;
    /// <summary>
    /// rekG is the bar width (recomputed from SOL_G in RekabetKur); rekKonum is the smoothed marker
    /// value that RekabetGoster eases toward the current balance.
    /// </summary>
    float rekG = 180f, rekKonum;

    // ---- hediye listesi ----
    struct Kart
    {
        public Hediye etki;
        public RectTransform resim;
        public Image zemin;
        public float t;
    }
    Kart[] kartlar;
    RectTransform listeKok;
    CanvasGroup listeGrup;
    KenarTablo kenar;
    float tabloT, tabloSure = 8f;

    /// <summary>
    /// Gift-list width, header height and row height; the list height in HediyeListesiKur is
    /// derived from them.
    /// </summary>
    const float LISTE_G = 420f, LISTE_UST = 50f, LISTE_SATIR = 100f;
    /// <summary>
    /// Vertical offset of the counter box below ustY, chip height and gap, chip icon size and
    /// support-badge width.
    /// </summary>
    const float SAYAC_Y = 70f, CIP_Y = 54f, CIP_ARA = 10f, CIP_IKON = 44f, DESTEK_G = 232f;

    /// <summary>
    /// The card background lerps from the fully transparent KartZemin to the translucent amber
    /// KartParla while a card is highlighted.
    /// </summary>
    static readonly Color KartZemin = new Color(1f, 1f, 1f, 0f), KartParla = new Color(1f, 0.75f, 0.2f, 0.45f);

    // ---- otomatik atış durum rozeti ----
    RectTransform otoKok;
    CanvasGroup otoGrup;
    bool otoAcik;

    // ---- geri sayım ----
    public GeriSayimGorunum sayim;

    /// <summary>
    /// Cached rounded-corner sprite shared by every panel; YuvarlakKose fills it once.
    /// </summary>
    static Sprite yuvarlak;
    KilometreSayaci odo;
    /// <summary>
    /// akisT is how long the counter stays tinted, tintNow the current tint strength and tikFaz the
    /// fractional progress toward the next tick sound.
    /// </summary>
    float akisT, tintNow, tikFaz;
    Image olayHap;
    string sonAlet;

    /// <summary>
    /// Builds the whole HUD once. Order matters: the font and Stil are loaded before any text is
    /// made, SOL_G is set before RekabetKur reads it, and SadeDuzen runs only after the counter,
    /// list, WIN and support objects exist because it moves and hides them.
    /// </summary>
    public void Kur(bool kameraAlani, float ufukUst) {
        ustBos = kameraAlani ? 0.3f : 0f;
        yazi = YaziTipiYukle();
        // Any layout value other than the exact string "Ayrıntılı" selects the simplified layout.
        sade = Ayarlar.V.ekranDuzeni != "Ayrıntılı";
        var yuvarlak = YuvarlakKose();
        var go = new GameObject("Arayuz");
        go.transform.SetParent(transform, false);
        tuval = go.AddComponent<Canvas>();
        tuval.renderMode = RenderMode.ScreenSpaceOverlay;
        tuval.sortingOrder = SN;                 // her şeyin üstünde HUD
        var olcekleyici = go.AddComponent<CanvasScaler>();
        olcekleyici.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        olcekleyici.referenceResolution = new Vector2(W, H);
        // A match of 0.5 weights width and height equally, so a screen with a different aspect
        // than 9:16 scales between the two.
        olcekleyici.matchWidthOrHeight = 0.5f;
        var kok = (RectTransform)tuval.transform;

        // Kamera alanı açıksa HUD onun altından başlar.
        float camBosluk = kameraAlani ? 594f : 297.6f;
        // Every later top-anchored element is placed relative to this offset: 594 below a camera
        // strip, 297.6 otherwise.
        ustY = camBosluk;
        float sagKenar = 530.4f;
        const float araBosluk = 16f;
        // 530.4 - 16 - 97.2 gives a left column 417.2 units wide, ending 16 units before the gift
        // list at x 530.4.
        SOL_G = sagKenar - araBosluk - SOL;
        // Top edge of the counter box as a fraction of screen height, e.g. (297.6 + 70) / 1920 ≈
        // 0.191.
        sayacUstOran = (camBosluk + SAYAC_Y) / H;
        // Mathf.Max(506, 662) is always 662, so without a camera strip hudAlt = 959.6 / 1920 ≈
        // 0.4998; SadeDuzen overwrites it later for the simplified layout.
        hudAlt = (camBosluk + Mathf.Max(506f, 662f)) / H;

        winKok = Kutu("Win", kok, new Vector2(SOL, -camBosluk), new Vector2(220f, 58f));
        var winZemin = new GameObject("WinPanel").AddComponent<Image>();
        winZemin.transform.SetParent(winKok, false);
        winZemin.sprite = yuvarlak; winZemin.type = Image.Type.Sliced;
        winZemin.color = new Color(0.02f, 0.04f, 0.09f, 0.6f);
        Doldur(winZemin.rectTransform);
        winYazi = Yazi("WinYazi", winKok, -5f, 38, new Color(1f, 0.86f, 0.4f), "");
        winYazi.alignment = TextAnchor.MiddleCenter;
        winGrup = winKok.gameObject.AddComponent<CanvasGroup>();
        // Fills the badge text with 0 wins toward the configured target, without the bounce.
        Win(0, Ayarlar.V.winHedef, false);

        // Counter box anchored at the top-left, 70 units below ustY; most counter texts below are
        // stretched across its width.
        sayacKok = Kutu("Sayac", kok, new Vector2(SOL, -(camBosluk + SAYAC_Y)), new Vector2(SOL_G, 520f));

        panel = new GameObject("Panel").AddComponent<Image>();
        panel.transform.SetParent(sayacKok, false);
        panel.sprite = yuvarlak; panel.type = Image.Type.Sliced;
        panel.color = new Color(0.02f, 0.04f, 0.09f, 0.5f);
        var pr = panel.rectTransform;
        pr.anchorMin = new Vector2(0, 1); pr.anchorMax = new Vector2(1, 1); pr.pivot = new Vector2(0.5f, 1);
        // The dark panel covers only the top 176 units, behind the label and the number, not the
        // pop and event lines further down.
        pr.anchoredPosition = new Vector2(0, 0); pr.sizeDelta = new Vector2(0, 176);

        etiket = Yazi("Etiket", sayacKok, -4f, 34, new Color(0.72f, 0.87f, 1f), "KALAN KAR");
        sayi = Yazi("Sayi", sayacKok, -40f, 84, Color.white, "3.000.000 kg");
        // Fixes the number's height at 96 so best-fit shrinking, not wrapping, handles long
        // values.
        sayi.rectTransform.sizeDelta = new Vector2(sayi.rectTransform.sizeDelta.x, 96f);
        // Sayı kutuyu taşırmaz; sığmıyorsa yazı küçültülür.
        sayi.verticalOverflow = VerticalWrapMode.Truncate;
        sayi.resizeTextMinSize = 40;
        sayi.resizeTextForBestFit = true; sayi.resizeTextMaxSize = 84; sayi.resizeTextMinSize = 50;
        // Leaves 12 units of padding on each side so best-fit kicks in before the digits touch the
        // panel edge.
        sayi.rectTransform.offsetMin = new Vector2(12, sayi.rectTransform.offsetMin.y);
        sayi.rectTransform.offsetMax = new Vector2(-12, sayi.rectTransform.offsetMax.y);

        yeniYil = Yazi("YeniYil", sayacKok, -134f, 32, new Color(1f, 0.84f, 0.55f), "");

        // Must run after SOL_G is set, because the bar width is derived from it.
        RekabetKur(-188f);
        DestekKur(kok, new Vector2(SOL, -(camBosluk + SAYAC_Y + 230f)));

        // Pop texts start 244 units from the left edge of the counter box in the detailed layout;
        // SadeDuzen resets the insets to 0.
        float popMinX = 244f;
        popMiktar = Yazi("PopMiktar", sayacKok, -230f, 44, Color.white, "");
        popAd = Yazi("PopAd", sayacKok, -280f, 28, new Color(0.9f, 0.92f, 0.96f), "");
        foreach (var t in new[] { popMiktar, popAd }) {
            var r = t.rectTransform;
            r.offsetMin = new Vector2(popMinX, r.offsetMin.y);
            r.offsetMax = new Vector2(0, r.offsetMax.y);
        }
        popMiktar.resizeTextForBestFit = true; popMiktar.resizeTextMaxSize = 44;
        popMiktar.resizeTextMinSize = 30;
        popMiktar.horizontalOverflow = HorizontalWrapMode.Wrap;
        popAd.horizontalOverflow = HorizontalWrapMode.Wrap;
        // Separate CanvasGroups let Kare fade the pop amount and name without touching the text
        // colours that PopGoster sets.
        popMiktarG = popMiktar.gameObject.AddComponent<CanvasGroup>();
        popAdG = popAd.gameObject.AddComponent<CanvasGroup>();
        popMiktarG.alpha = 0; popAdG.alpha = 0;

        // Olay satırı en altta.
        olay = Yazi("Olay", sayacKok, -326f, 34, Color.white, "");
        olay.resizeTextForBestFit = true; olay.resizeTextMaxSize = 34;
        olay.resizeTextMinSize = 26;
        olay.horizontalOverflow = HorizontalWrapMode.Wrap;
        olayGrup = olay.gameObject.AddComponent<CanvasGroup>();
        olayGrup.alpha = 0;
        olayHap = Gorunum.Resim(sayacKok, "OlayHap", Gorunum.Hap(), new Color(1, 1, 1, 0), true);
        // Taking the event text's sibling index moves the pill just before the text in draw order,
        // so the pill renders behind it.
        olayHap.transform.SetSiblingIndex(olay.transform.GetSiblingIndex());
        var orht = olayHap.rectTransform;
        orht.anchorMin = orht.anchorMax = new Vector2(0.5f, 1f); orht.pivot = new Vector2(0.5f, 0.5f);

        // Both chips start inactive; Hiz and AletSayac activate them and CipDiz lays them out.
        hizPanel = Cip("HizCip", out hizYazi, new Color(0.62f, 0.24f, 0.02f, 0.9f), new Color(1f, 0.93f, 0.55f));
        aletPanel = Cip("AletCip", out aletYazi, new Color(0.38f, 0.24f, 0.03f, 0.9f), new Color(1f, 0.9f, 0.55f));

        // Kare sets this group's alpha to the inverse of the big message alpha, so the counter
        // fades out while a big message is up.
        sayacGrup = sayacKok.gameObject.AddComponent<CanvasGroup>();
        HediyeListesiKur(kok, new Vector2(sagKenar, -camBosluk));
        // The floating numbers are anchored at the bottom-left, so a position converted from
        // screen pixels in Sayi maps directly onto them.
        for (int i = 0; i < SN; i++) {
            sayilar[i] = Yazi("Sayi" + i, kok, 0, 58, new Color(0.88f, 1f, 0.9f), "");
            sayilar[i].font = RakamYaziTipi(); sayilar[i].fontStyle = FontStyle.Normal;
            var pr2 = sayilar[i].rectTransform;
            pr2.anchorMin = pr2.anchorMax = new Vector2(0, 0);
            pr2.pivot = new Vector2(0.5f, 0.5f);
            pr2.sizeDelta = new Vector2(360, 76);
            Gorunum.Suslu(sayilar[i], new Color(0.92f, 1f, 0.94f), new Color(0.55f, 0.95f, 0.75f), Gorunum.Lacivert,
                3.5f, 5f, 0.5f);
            sayilar[i].enabled = false;
            // A negative time marks the slot as idle; Kare skips it until Sayi assigns it.
            sayiT[i] = -1;
        }

        float merkezY = camBosluk + 60f;
        // Central big-message box, 60 units below ustY and as wide as the area between the
        // margins.
        buyukKok = Kutu("Buyuk", kok, new Vector2(SOL, -merkezY), new Vector2(853.2f, 330f));
        buyuk1 = Yazi("Buyuk1", buyukKok, 0, 150, new Color(1f, 0.95f, 0.8f), "");
        buyuk1.resizeTextForBestFit = true; buyuk1.resizeTextMaxSize = 150; buyuk1.resizeTextMinSize = 60;
        buyuk1.rectTransform.sizeDelta = new Vector2(0, 175);
        buyuk2 = Yazi("Buyuk2", buyukKok, -175, 92, new Color(1f, 0.82f, 0.45f), "");
        buyuk2.resizeTextForBestFit = true; buyuk2.resizeTextMaxSize = 92; buyuk2.resizeTextMinSize = 50;
        buyuk2.rectTransform.sizeDelta = new Vector2(0, 115);
        // Ana mesaj: büyük uyarılar için altın süs.
        Gorunum.Suslu(buyuk1, Gorunum.AltinUst, Gorunum.AltinAlt, Gorunum.Lacivert, 9f, 12f, 0.55f);
        Gorunum.Suslu(buyuk2, Color.white, Gorunum.BuzAlt, Gorunum.Lacivert, 6f, 8f, 0.5f);
        // The cap object is kept so Buyuk can resize it to the width of each new message.
        buyukSapka = Gorunum.SapkaEkle(buyuk1, 500f, 56f, 52f);
        buyukGrup = buyukKok.gameObject.AddComponent<CanvasGroup>();
        buyukGrup.alpha = 0;

        // HUD karakter kümesini önceden iste: dinamik atlas büyümesi oyun sırasında kare düşürmesin.
        string _hudHarfler = "0123456789.,:+-−·!?()/→✓…@ kgsnSNdkHIZxXKMWabcçdefgğhıijklmnoöprsştuüvyzwqABCÇDEFGĞHIİJKLMNOÖPRSŞTUÜVYZWQ";
        // Requests each listed size with the current Stil, so it depends on YaziTipiYukle having
        // set Stil above.
        foreach (int bp in new[] { 19, 20, 22, 24, 26, 28, 30, 32, 34, 36, 38, 40, 44, 46, 50, 52, 56, 58, 60, 64, 68, 70, 72, 76, 80, 84, 88, 92, 96, 98, 100, 104, 112, 120, 132, 150 })
            yazi.RequestCharactersInTexture(_hudHarfler, bp, Stil);

        // Runs after every object it rearranges exists; it also overwrites hudAlt before the side
        // table reads it below.
        if (sade) SadeDuzen(camBosluk);

        HediyeTablo.OnYukle();
        OtomatikKur(kok, camBosluk);
        BuyukIsimKur(kok);

        float kenarUst = Mathf.Max(451.2f, kameraAlani ? camBosluk + 138f : 0);
        float kenarAlt = 1219.2f;
        if (!sade) kenarUst = Mathf.Max(kenarUst, hudAlt * H + 12f);
        kenar = new KenarTablo();
        kenar.Kur(kok, yazi, RakamYaziTipi(), kenarUst, kenarAlt);

        ZaferKur(kok, camBosluk);

        // The decorative camera strip is only built when a camera area is reserved;
        // KameraAlaniKare returns early otherwise.
        if (kameraAlani) KameraAlaniKur(kok);

        sayim = new GeriSayimGorunum();
        // The countdown sits at least at y 921.6 and at least 500 units below ustY.
        sayim.Kur(kok, yazi, RakamYaziTipi(), Mathf.Max(921.6f, ustY + 500f));

        // ---- kartopu ----
        // Uçan top ve çarpınca kalan kartopu ayrı katmanlar.
        var kartopuDoku = Dokular.Kartopu(512);
        // The splat images (kartopu array) use the Kartopu texture, while the flying ball images
        // (kartopuTop array) use the Leke texture made on the next line.
        Sprite sprKartopu = Sprite.Create(kartopuDoku, new Rect(0, 0, kartopuDoku.width, kartopuDoku.height), new Vector2(0.5f, 0.5f));
        Sprite sprLeke = Sprite.Create(Dokular.Leke(128, 0.9f, "KartopuTop"), new Rect(0, 0, 128, 128), new Vector2(0.5f, 0.5f));
        // Three slots, matching the three-element arrays declared near Kartopu; Kartopu reuses the
        // oldest slot when all are busy.
        for (int i = 0; i < 3; i++) {
            kartopu[i] = new GameObject("KartopuLeke" + i).AddComponent<Image>();
            kartopu[i].transform.SetParent(kok, false);
            kartopu[i].sprite = sprKartopu;
            kartopu[i].raycastTarget = false;
            kartopu[i].rectTransform.anchorMin = kartopu[i].rectTransform.anchorMax = new Vector2(0, 1);
            kartopu[i].rectTransform.sizeDelta = new Vector2(640, 640);
            kartopu[i].enabled = false;
            kartopuTop[i] = new GameObject("KartopuTop" + i).AddComponent<Image>();
            kartopuTop[i].transform.SetParent(kok, false);
            kartopuTop[i].sprite = sprLeke;
            kartopuTop[i].raycastTarget = false;
            kartopuTop[i].rectTransform.anchorMin = kartopuTop[i].rectTransform.anchorMax = new Vector2(0, 1);
            kartopuTop[i].color = new Color(0.93f, 0.95f, 1f, 1f);
            kartopuTop[i].enabled = false;
        }
    }

    /// <summary>Yazı tipi: 1) gömülü Paytone One (Resources/Fonts), 2) sistemde kurulu tercih edilen tip.</summary>
    public static Font YaziTipiYukle() {
        // Unity objects test false when null, so a missing resource falls through to the system
        // font.
        var gomulu = Resources.Load<Font>("Fonts/PaytoneOne-Regular");
        // The embedded font is used without synthetic bold; the system fallback below is drawn
        // bold.
        if (gomulu) { Stil = FontStyle.Normal; return gomulu; }
        Stil = FontStyle.Bold;
        return YaziTipi();
    }

    /// <summary>Rakamlar için gömülü Lilita One. Yoksa ana yazı tipine döner.</summary>
    public static Font RakamYaziTipi() {
        // Cached after the first call, so the prewarm below runs once per session.
        if (rakamYazi) return rakamYazi;
        rakamYazi = Resources.Load<Font>("Fonts/LilitaOne-Regular");
        // The fallback also rewrites the shared Stil, as YaziTipiYukle always does.
        if (!rakamYazi) rakamYazi = YaziTipiYukle();
        // Prewarms only the digits and sign characters used by the numeric displays, in the sizes
        // those displays use.
        foreach (int bp in new[] { 50, 58, 60, 64, 76, 84, 88, 96, 132 })
            rakamYazi.RequestCharactersInTexture("0123456789.,+-−x", bp, FontStyle.Normal);
        return rakamYazi;
    }
    static Font rakamYazi;

    static Font YaziTipi() {
        // Checked in this order; the first name present in the installed set wins.
        string[] tercih = { "Bahnschrift SemiBold", "Bahnschrift", "Segoe UI Black", "Segoe UI", "Arial" };
        var kurulu = new System.Collections.Generic.HashSet<string>(Font.GetOSInstalledFontNames());
        foreach (var ad in tercih) if (kurulu.Contains(ad)) return Font.CreateDynamicFontFromOSFont(ad, 64);
        // Used when none of the preferred names is installed.
        return Font.CreateDynamicFontFromOSFont("Arial", 64);
    }

    /// <summary>
    /// Creates a box pinned by its top-left corner; solUst is the offset from the parent's
    /// top-left, so y is negative downward.
    /// </summary>
    static RectTransform Kutu(string ad, RectTransform ebeveyn, Vector2 solUst, Vector2 boy) {
        var rt = new GameObject(ad).AddComponent<RectTransform>();
        rt.SetParent(ebeveyn, false);
        rt.anchorMin = rt.anchorMax = new Vector2(0, 1);
        rt.pivot = new Vector2(0, 1);
        rt.anchoredPosition = solUst;
        rt.sizeDelta = boy;
        return rt;
    }

    /// <summary>Kutunun yatayda ortalı, dikeyde konumlu metni.</summary>
    Text Yazi(string ad, RectTransform ebeveyn, float y, int boy, Color renk, string metin) {
        var t = new GameObject(ad).AddComponent<Text>();
        t.transform.SetParent(ebeveyn, false);
        t.font = yazi; t.fontSize = boy; t.fontStyle = Stil;
        t.color = renk; t.text = metin;
        t.alignment = TextAnchor.MiddleCenter;
        t.horizontalOverflow = HorizontalWrapMode.Wrap; t.verticalOverflow = VerticalWrapMode.Overflow;
        t.raycastTarget = false;
        var rt = t.rectTransform;
        rt.anchorMin = new Vector2(0, 1); rt.anchorMax = new Vector2(1, 1);
        rt.pivot = new Vector2(0.5f, 1f);
        rt.anchoredPosition = new Vector2(0, y);
        // Height is 1.25 times the font size, e.g. 42.5 units for size 34.
        rt.sizeDelta = new Vector2(0, boy * 1.25f);
        // İnce koyu kontur + yumuşak gölge.
        Gorunum.Suslu(t, Color.white, Color.white, Gorunum.Lacivert, Mathf.Max(2, boy / 22f), boy / 14f, 0.5f);
        return t;
    }

    /// <summary>
    /// Stretches a RectTransform to fill its parent exactly.
    /// </summary>
    static void Doldur(RectTransform r) { r.anchorMin = Vector2.zero; r.anchorMax = Vector2.one; r.offsetMin = r.offsetMax = Vector2.zero; }

    /// <summary>
    /// Updates the badge text and switches to the brighter colour once n reaches the target; with
    /// anim it starts the 1.2 s bounce that Kare plays.
    /// </summary>
    public void Win(int n, int hedef, bool anim) {
        winYazi.text = "WIN " + n + "/" + hedef;
        winYazi.color = n >= hedef ? new Color(1f, 0.95f, 0.6f) : new Color(1f, 0.86f, 0.4f);
        if (anim) winT = 1.2f;
    }

    /// <summary>Hareket olunca sayacın rengini bir süre akışa göre boyar.</summary>
    public void SayacFlas(bool ekleme, float sure = 2.5f) {
        akisT = Mathf.Max(akisT, sure);
    }

    // ---- en çok destek veren ----

    void DestekKur(RectTransform kok, Vector2 solUst) {
        destekKok = Kutu("EnCokDestek", kok, solUst, new Vector2(DESTEK_G, 84f));
        var zemin = new GameObject("Panel").AddComponent<Image>();
        zemin.transform.SetParent(destekKok, false);
        zemin.sprite = YuvarlakKose(); zemin.type = Image.Type.Sliced;
        zemin.color = new Color(0.02f, 0.04f, 0.09f, 0.55f);
        Doldur(zemin.rectTransform);

        destekHalka = Resim("Halka", destekKok, ArayuzResim.Daire(), new Vector2(42, -42), 72, new Color(1f, 0.8f, 0.3f));
        destekRenk = Resim("Daire", destekKok, ArayuzResim.Daire(), new Vector2(42, -42), 64, Color.gray);
        // The mask clips the avatar image to the circle sprite while the circle itself stays
        // visible.
        destekRenk.gameObject.AddComponent<Mask>().showMaskGraphic = true;
        destekResim = new GameObject("Resim").AddComponent<RawImage>();
        destekResim.transform.SetParent(destekRenk.transform, false);
        Doldur(destekResim.rectTransform);
        destekResim.raycastTarget = false;
        destekResim.enabled = false;
        destekHarf = Yazi("Harf", destekRenk.transform as RectTransform, 0, 38, Color.white, "");
        var hr = destekHarf.rectTransform;
        hr.anchorMin = Vector2.zero; hr.anchorMax = Vector2.one; hr.offsetMin = hr.offsetMax = Vector2.zero;

        destekBaslik = YaziSol("Baslik", destekKok, 86, -3, 18, new Color(1f, 0.82f, 0.45f), "EN ÇOK DESTEK");
        destekAd = YaziSol("Ad", destekKok, 86, -22, 28, Color.white, "");
        destekAdet = YaziSol("Adet", destekKok, 86, -50, 30, new Color(1f, 0.86f, 0.4f), "");

        destekGrup = destekKok.gameObject.AddComponent<CanvasGroup>();
        destekKok.gameObject.SetActive(false);
    }

    /// <summary>
    /// Square image pinned to the parent's top-left, placed by its centre.
    /// </summary>
    Image Resim(string ad, RectTransform ebeveyn, Sprite s, Vector2 merkez, float boy, Color c) {
        var img = new GameObject(ad).AddComponent<Image>();
        img.transform.SetParent(ebeveyn, false);
        img.sprite = s; img.color = c; img.raycastTarget = false;
        var rt = img.rectTransform;
        rt.anchorMin = rt.anchorMax = new Vector2(0, 1);
        rt.pivot = new Vector2(0.5f, 0.5f);
        rt.anchoredPosition = merkez;
        rt.sizeDelta = new Vector2(boy, boy);
        return img;
    }

    /// <summary>
    /// Left-aligned variant of Yazi: x is the left inset, the right inset is fixed at 8, and
    /// overflow is allowed so the text never wraps.
    /// </summary>
    Text YaziSol(string ad, RectTransform ebeveyn, float x, float y, int boy, Color renk, string metin) {
        var t = Yazi(ad, ebeveyn, y, boy, renk, metin);
        t.alignment = TextAnchor.MiddleLeft;
        t.horizontalOverflow = HorizontalWrapMode.Overflow;
        var rt = t.rectTransform;
        rt.offsetMin = new Vector2(x, rt.offsetMin.y);
        rt.offsetMax = new Vector2(-8, rt.offsetMax.y);
        Gorunum.Cizgi(t, boy / 22f, boy / 14f);
        return t;
    }

    /// <summary>
    /// Work in the version block happens only when Destek.Surum differs from the last value seen;
    /// HudGorunur resets destekSurum to -1 so showing the HUD forces one pass.
    /// </summary>
    void DestekKare(float dt) {
        if (hudGizli || sade) return;
        if (destekSurum != Destek.Surum) {
            destekSurum = Destek.Surum;
            // Destek rozeti kapalı.
            bool goster = false;
            destekKok.gameObject.SetActive(goster);
            if (goster) {
                string ad = Destek.Lider;
                if (ad.Length > 12) ad = ad.Substring(0, 11) + "…";
                destekAd.text = ad;
                destekAdet.text = "x" + Destek.LiderAdet;
                if (destekLiderSurum != Destek.LiderSurum) {
                    destekLiderSurum = Destek.LiderSurum;
                    destekT = 0.8f;
                    destekHarf.text = Destek.Lider.Substring(0, 1).ToUpperInvariant();
                    // Aynı kullanıcı adı hep aynı renk (ad'dan türetme).
                    unchecked { int h = 0; foreach (char c in Destek.Lider) h = h * 31 + c; h &= int.MaxValue;
                        destekRenk.color = Color.HSVToRGB((h % 360) / 360f, 0.55f, 0.75f); }
                    destekResim.enabled = false;
                    destekResimAdres = null;
                }
                if (Destek.LiderResim != destekResimAdres) {
                    destekResimAdres = Destek.LiderResim;
                    string adres = destekResimAdres, kim = Destek.Lider;
                    if (!string.IsNullOrEmpty(adres))
                        StartCoroutine(ArayuzResim.Indir(adres, t => {
                            if (t && kim == Destek.Lider) { destekResim.texture = t; destekResim.enabled = true; }
                        }));
                }
            }
        }
        if (destekT > 0) {
            destekT = Mathf.Max(0, destekT - dt);
            float u = destekT / 0.8f;
            // Over 0.8 s the scale swells by about 10% (0.18 · u · sin πu) and settles back to 1.
            float ol = 1f + 0.18f * Mathf.Sin(u * Mathf.PI) * u;
            destekKok.localScale = new Vector3(ol, ol, 1);
            destekHalka.color = Color.Lerp(new Color(1f, 0.8f, 0.3f), new Color(1f, 1f, 0.85f), u);
        }
    }

    // ---- Köstek / Yardım canlı oranı ----

    void RekabetKur(float y) {
        var kok = new GameObject("Rekabet").AddComponent<RectTransform>();
        kok.SetParent(sayacKok, false);
        rekKok = kok;
        kok.anchorMin = new Vector2(0, 1); kok.anchorMax = new Vector2(1, 1);
        kok.pivot = new Vector2(0.5f, 1);
        kok.anchoredPosition = new Vector2(0, y);
        kok.sizeDelta = new Vector2(0, 30);
        // With SOL_G 417.2 this is 185.2, leaving room for the 100-unit labels at both ends.
        rekG = SOL_G - 200f - 32f;

        var sol = YaziSol("Kostek", kok, 0, 0, 26, new Color(1f, 0.45f, 0.4f), "KÖSTEK");
        sol.rectTransform.anchorMax = new Vector2(0, 1);
        sol.rectTransform.offsetMin = new Vector2(0, sol.rectTransform.offsetMin.y);
        // The left label is narrowed to the first 100 units of the strip; the right one mirrors it
        // at the other end.
        sol.rectTransform.offsetMax = new Vector2(100, sol.rectTransform.offsetMax.y);
        var sag = YaziSol("Yardim", kok, 0, 0, 26, new Color(0.5f, 1f, 0.6f), "YARDIM");
        sag.alignment = TextAnchor.MiddleRight;
        sag.rectTransform.anchorMin = new Vector2(1, 1);
        sag.rectTransform.offsetMin = new Vector2(-100, sag.rectTransform.offsetMin.y);
        sag.rectTransform.offsetMax = new Vector2(0, sag.rectTransform.offsetMax.y);

        var zemin = new GameObject("Zemin").AddComponent<Image>();
        zemin.transform.SetParent(kok, false);
        zemin.raycastTarget = false;
        zemin.sprite = YuvarlakKose(); zemin.type = Image.Type.Sliced;
        zemin.color = new Color(0.02f, 0.04f, 0.09f, 0.8f);
        rekCubuk = zemin.rectTransform;
        rekCubuk.anchorMin = rekCubuk.anchorMax = new Vector2(0.5f, 0.5f);
        rekCubuk.anchoredPosition = new Vector2(0, -2);
        rekCubuk.sizeDelta = new Vector2(rekG, 14);

        var dolgu = new GameObject("Dolgu").AddComponent<Image>();
        dolgu.transform.SetParent(rekCubuk, false);
        dolgu.raycastTarget = false;
        rekDolgu = dolgu;
        rekDolgu.rectTransform.anchorMin = rekDolgu.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        // Pivot at the left edge so a positive width grows rightward from the centre;
        // RekabetGoster flips it for negative values.
        dolgu.rectTransform.pivot = new Vector2(0, 0.5f);
        dolgu.rectTransform.sizeDelta = new Vector2(0, 10);
        var orta = new GameObject("Orta").AddComponent<Image>();
        orta.transform.SetParent(rekCubuk, false);
        orta.raycastTarget = false;
        orta.color = new Color(1, 1, 1, 0.6f);
        orta.rectTransform.sizeDelta = new Vector2(2, 18);
        var isaret = new GameObject("Isaret").AddComponent<Image>();
        isaret.transform.SetParent(rekCubuk, false);
        isaret.raycastTarget = false;
        isaret.sprite = ArayuzResim.Daire(); isaret.color = Color.white;
        rekIsaret = isaret.rectTransform;
        rekIsaret.sizeDelta = new Vector2(24, 24);
        // A zero dt makes RekabetGoster snap, so the marker starts exactly at the centre.
        RekabetGoster(0, 0);
    }

    /// <summary>
    /// Eases rekKonum toward denge and maps it to a marker offset from the bar centre, with a fill
    /// from the centre to the marker that is red on the left and green on the right.
    /// </summary>
    void RekabetGoster(float denge, float dt) {
        // Frame-rate independent easing: at dt = 1/60 the factor is 1 - e^-0.05 ≈ 0.049, so about
        // 5% of the gap closes each frame; dt of 0 or less snaps.
        rekKonum = dt > 0 ? Mathf.Lerp(rekKonum, denge, 1f - Mathf.Exp(-dt * 3f)) : denge;
        // With rekG 185.2 the half travel is 80.6 units, so a rekKonum of 1 puts the marker 80.6
        // units right of centre and -1 the same distance left.
        float x = rekKonum * (rekG - 24f) * 0.5f;
        rekIsaret.anchoredPosition = new Vector2(x, 0);
        var rt = rekDolgu.rectTransform;
        // Pivot 1 anchors the fill's right edge at the centre so it grows leftward for negative x.
        rt.pivot = new Vector2(x < 0 ? 1 : 0, 0.5f);
        rt.sizeDelta = new Vector2(Mathf.Abs(x), 10);
        rekDolgu.color = x < 0 ? new Color(1f, 0.35f, 0.3f, 0.95f) : new Color(0.4f, 1f, 0.5f, 0.95f);
        // Within 0.05 of the centre the marker stays white; otherwise it is tinted toward the side
        // it leans to.
        var renk = Mathf.Abs(rekKonum) < 0.05f ? Color.white
                 : x < 0 ? new Color(1f, 0.7f, 0.65f) : new Color(0.75f, 1f, 0.8f);
        rekIsaret.GetComponent<Image>().color = renk;
    }

    /// <summary>543209 → "543,2K", 2100000 → "2,1M"; küçük sayılar tam.</summary>
    static string Kisa(long kg) {
        var tr = System.Globalization.CultureInfo.GetCultureInfo("tr-TR");
        if (kg >= 1000000) return (kg / 1000000.0).ToString("0.#", tr) + "M";
        if (kg >= 1000) return (kg / 1000.0).ToString("0.#", tr) + "K";
        return kg.ToString();
    }

    // ---- hediye listesi ----

    void HediyeListesiKur(RectTransform kok, Vector2 solUst) {
        var v = Ayarlar.V;
        // Sol yarı köstek (kar ekleyen), sağ yarı yardım (kar eriten) hediyeleri.
        Color kostekRenk = new Color(1f, 0.42f, 0.36f), yardimRenk = new Color(0.45f, 1f, 0.55f);
        // Each tuple holds the left gift (effect, label, value text, box body colour, ribbon
        // colour) in Item1 to Item5 and the right gift in Item6 to Item10; values come from the
        // current settings at build time.
        var satirlar = new[] {
            (Hediye.KarYagdir, "Kar yağdır", "+" + Kisa(v.karYagdirKg), new Color(0.55f, 0.78f, 1f), Color.white,
                Hediye.Tuz, "Tuz serp", "−" + Kisa(v.tuzKg), new Color(0.95f, 0.95f, 0.98f), new Color(0.2f, 0.75f, 0.4f)),
            (Hediye.KarFirtinasi, "Kar fırtınası", "+" + Kisa(v.karFirtinasiKg), new Color(0.45f, 0.55f, 0.9f), new Color(0.9f, 0.95f, 1f),
                Hediye.SicakRuzgar, "Sıcak rüzgâr", "−" + Kisa(v.sicakRuzgarKg), new Color(1f, 0.45f, 0.15f), new Color(1f, 0.85f, 0.3f)),
            (Hediye.Cig, "Çığ", "+" + Kisa(v.cigKg), new Color(0.85f, 0.9f, 1f), new Color(0.35f, 0.55f, 0.95f),
                Hediye.HavaiFisek, "Havai fişek", "−" + Kisa(v.havaiFisekKg), new Color(0.9f, 0.2f, 0.5f), new Color(1f, 0.82f, 0.25f)),
            (Hediye.Boz, "Aleti boz", "−1", new Color(0.55f, 0.35f, 0.8f), new Color(0.95f, 0.95f, 0.95f),
                Hediye.Yukselt, "Aleti büyüt", "+1", new Color(1f, 0.6f, 0.1f), new Color(0.9f, 0.1f, 0.1f)),
            (Hediye.Yavaslat, "Yavaşlat", "x0,5", new Color(0.35f, 0.45f, 0.6f), new Color(0.8f, 0.9f, 1f),
                Hediye.HizX2, "Hız", "x2", new Color(0.15f, 0.7f, 0.95f), new Color(1f, 0.85f, 0.2f)),
        };
        // Beğeni ve takip etkileri kapalıyken beğeni listede çıkmaz.
        if (string.IsNullOrEmpty(v.begeniEtki) && string.IsNullOrEmpty(v.takipEtki))
            satirlar = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(satirlar, x => x.Item1 != Hediye.BegeniKar));
        // Yalnız TikTok hediyesine bağlı satırlar kalır.
        satirlar = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(satirlar, x =>
            x.Item1 == Hediye.BegeniKar || HediyeTablo.TikTokAdi(x.Item1) != null || HediyeTablo.TikTokAdi(x.Item6) != null));
        // Height grows with the rows kept, e.g. 5 rows give 50 + 500 + 8 = 558 units.
        listeKok = Kutu("HediyeListesi", kok, solUst, new Vector2(LISTE_G, LISTE_UST + satirlar.Length * LISTE_SATIR + 8f));
        var zemin = new GameObject("Panel").AddComponent<Image>();
        zemin.transform.SetParent(listeKok, false);
        zemin.raycastTarget = false;
        zemin.sprite = YuvarlakKose(); zemin.type = Image.Type.Sliced;
        zemin.color = new Color(0.02f, 0.04f, 0.09f, 0.62f);
        Doldur(zemin.rectTransform);
        YaziSol("Kostek", listeKok, 14, -6, 34, kostekRenk, "KÖSTEK");
        var yar = YaziSol("Yardim", listeKok, 14, -6, 34, yardimRenk, "YARDIM");
        yar.alignment = TextAnchor.MiddleRight;
        yar.rectTransform.offsetMax = new Vector2(-14, yar.rectTransform.offsetMax.y);
        var ayirici = new GameObject("Ayirici").AddComponent<Image>();
        ayirici.transform.SetParent(listeKok, false);
        ayirici.raycastTarget = false;
        ayirici.color = new Color(1, 1, 1, 0.18f);
        var ar = ayirici.rectTransform;
        ar.anchorMin = ar.anchorMax = new Vector2(0.5f, 1);
        ar.pivot = new Vector2(0.5f, 1);
        // The divider starts under the header and spans exactly the rows.
        ar.anchoredPosition = new Vector2(0, -LISTE_UST);
        ar.sizeDelta = new Vector2(2, satirlar.Length * LISTE_SATIR);

        // Cards are interleaved: index 2i is the left half of row i and 2i + 1 the right half.
        kartlar = new Kart[satirlar.Length * 2];
        for (int i = 0; i < satirlar.Length; i++) {
            var s = satirlar[i];
            float y0 = -(LISTE_UST + i * LISTE_SATIR);
            kartlar[i * 2]     = Yarim(s.Item1, s.Item2, s.Item3, s.Item4, s.Item5, kostekRenk, y0, false);
            kartlar[i * 2 + 1] = Yarim(s.Item6, s.Item7, s.Item8, s.Item9, s.Item10, yardimRenk, y0, true);
        }

        listeGrup = listeKok.gameObject.AddComponent<CanvasGroup>();
        // The list object starts inactive.
        listeKok.gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds one half-row: a highlight background, an icon and the value and label texts, mirrored
    /// for the right half when sag is true.
    /// </summary>
    Kart Yarim(Hediye etki, string ad, string deger, Color govde, Color serit, Color degerRenk, float y0, bool sag) {
        float yar = LISTE_G / 2f;
        var zemin = new GameObject("Parla_" + etki).AddComponent<Image>();
        zemin.transform.SetParent(listeKok, false);
        zemin.raycastTarget = false;
        zemin.sprite = YuvarlakKose(); zemin.type = Image.Type.Sliced;
        zemin.color = KartZemin;
        var zr = zemin.rectTransform;
        zr.anchorMin = zr.anchorMax = new Vector2(0, 1);
        zr.pivot = new Vector2(0, 1);
        // The left half starts 4 units in, the right half 3 units past the centre; each background
        // is 7 units narrower than half the list.
        zr.anchoredPosition = new Vector2(sag ? yar + 3 : 4, y0 + 2);
        zr.sizeDelta = new Vector2(yar - 7, 96);

        // Like and follow effects take their icon from HediyeTablo; others load a file named after
        // the enum, then a cached name, and finally a generated coloured gift box.
        var ikon = etki == Hediye.BegeniKar || etki == Hediye.TakipErit ? HediyeTablo.Resim(etki) : ArayuzResim.DosyadanHediye(etki.ToString());
        if (!ikon && HediyeTablo.OnbellekAdi(etki) != null) ikon = ArayuzResim.DosyadanHediye(HediyeTablo.OnbellekAdi(etki));
        if (!ikon) ikon = ArayuzResim.HediyeKutusu(128, govde, serit);   // resim yoksa renkli kutu
        var resim = new GameObject("Resim_" + etki).AddComponent<RawImage>();
        resim.transform.SetParent(listeKok, false);
        resim.texture = ikon;
        resim.raycastTarget = false;
        var ir = resim.rectTransform;
        ir.anchorMin = ir.anchorMax = new Vector2(0, 1);
        ir.pivot = new Vector2(0.5f, 0.5f);
        // Icons sit 40 units from the left edge for the left half and at 380 for the right half,
        // 32 units below the row top.
        ir.anchoredPosition = new Vector2(sag ? 380f : 40f, y0 - 32);
        ir.sizeDelta = new Vector2(CIP_Y, CIP_Y);

        var d = YaziSol("Deger", listeKok, 0, y0 - 6, 36, degerRenk, deger);
        var r = d.rectTransform;
        // The value text keeps 76 units clear on the icon side and stops 8 units short of the
        // centre line.
        if (sag) { d.alignment = TextAnchor.MiddleRight; r.offsetMin = new Vector2(yar + 8, r.offsetMin.y); r.offsetMax = new Vector2(-76, r.offsetMax.y); }
        else { r.offsetMin = new Vector2(76, r.offsetMin.y); r.offsetMax = new Vector2(-(yar + 8), r.offsetMax.y); }
        var isim = YaziSol("Ad", listeKok, 0, y0 - 58, 28, Color.white, ad);
        var rt = isim.rectTransform;
        if (sag) { isim.alignment = TextAnchor.MiddleRight; rt.offsetMin = new Vector2(yar + 6, rt.offsetMin.y); rt.offsetMax = new Vector2(-12, rt.offsetMax.y); }
        else { rt.offsetMin = new Vector2(12, rt.offsetMin.y); rt.offsetMax = new Vector2(-(yar + 6), rt.offsetMax.y); }
        return new Kart { etki = etki, resim = ir, zemin = zemin, t = 0f };
    }

    /// <summary>
    /// Only forwards to the side table and the gift window; the sure argument goes to the side
    /// table.
    /// </summary>
    public void TabloGoster(float sure = 8f) {
        if (kenar != null) kenar.KisaGoster(sure);
        HediyePenceresi.SinyalVer();   // hediye penceresi de kısa süre açık kalsın
    }

    /// <summary>
    /// Restarts the 0.8 s highlight on every card whose effect matches, which can be more than one,
    /// and forwards the gift to the side table.
    /// </summary>
    public void KartVurgula(Hediye h) {
        if (kenar != null) kenar.Vurgula(h);
        if (kartlar == null) return;
        for (int i = 0; i < kartlar.Length; i++)
            if (kartlar[i].etki == h) kartlar[i].t = 0.8f;
    }

    /// <summary>
    /// Plays each card's highlight: the icon scales to 1 + 0.22 sin(πu) and the background fades
    /// from the highlight colour back to transparent.
    /// </summary>
    void KartKare(float dt) {
        if (kartlar == null) return;
        for (int i = 0; i < kartlar.Length; i++) {
            if (kartlar[i].t <= 0) continue;
            kartlar[i].t = Mathf.Max(0, kartlar[i].t - dt);
            float u = kartlar[i].t / 0.8f;
            // u runs from 1 down to 0, so the icon is largest, 1.22 times, halfway through at 0.4
            // s and back at 1 when the timer ends.
            float ol = 1f + 0.22f * Mathf.Sin(u * Mathf.PI);
            kartlar[i].resim.localScale = new Vector3(ol, ol, 1);
            kartlar[i].zemin.color = Color.Lerp(KartZemin, KartParla, u);
        }
    }

    // ---- yardımcılar ----

    Image Cip(string ad, out Text yazi, Color zemin, Color renk) {
        var c = new GameObject(ad).AddComponent<Image>();
        c.transform.SetParent(sayacKok, false);
        c.raycastTarget = false;
        c.sprite = YuvarlakKose(); c.type = Image.Type.Sliced;
        c.color = zemin;
        var rt = c.rectTransform;
        rt.anchorMin = rt.anchorMax = new Vector2(0, 1);
        rt.pivot = new Vector2(0.5f, 0.5f);
        rt.sizeDelta = new Vector2(200, CIP_Y);
        yazi = Yazi(ad + "Yazi", rt, -4, 34, renk, "");
        yazi.horizontalOverflow = HorizontalWrapMode.Overflow;
        yazi.fontSize = 34;
        // The icon stays disabled until the simplified layout fills it in Hiz or AletSayac.
        var ikon = new GameObject("Ikon").AddComponent<RawImage>();
        ikon.transform.SetParent(rt, false);
        ikon.raycastTarget = false;
        var ig = ikon.rectTransform;
        ig.anchorMin = ig.anchorMax = new Vector2(0, 0.5f);
        ig.pivot = new Vector2(0, 0.5f);
        ig.anchoredPosition = new Vector2(8, 0);
        ig.sizeDelta = new Vector2(CIP_IKON, CIP_IKON);
        ikon.enabled = false;
        c.gameObject.SetActive(false);
        return c;
    }

    /// <summary>
    /// Finds the child named "Ikon" that Cip created.
    /// </summary>
    static RawImage Ikon(Image cip) { return cip.transform.Find("Ikon").GetComponent<RawImage>(); }

    // ---- otomatik rozet ----

    void OtomatikKur(RectTransform kok, float ust) {
        var konum = sade ? new Vector2(SOL, -(ust - 2)) : new Vector2(SOL, -(ust + SAYAC_Y + 452f));
        otoKok = Kutu("Otomatik", kok, konum, new Vector2(212, 50));
        Doldur(Gorunum.Resim(otoKok, "Panel", Gorunum.Hap(), Color.white, true).rectTransform);
        Yazi("OtomatikYazi", otoKok, -4f, 32, new Color(0.82f, 0.92f, 1f), "OTOMATİK").alignment = TextAnchor.MiddleCenter;
        otoGrup = otoKok.gameObject.AddComponent<CanvasGroup>();
        otoGrup.alpha = 0;
    }

    /// <summary>
    /// Only stores the flag; Kare fades the badge toward it at 4 units of alpha per second of
    /// unscaled time.
    /// </summary>
    public void Otomatik(bool acik) { otoAcik = acik; }

    // ---- ekran ortasında büyük isim duyurusu (isim + hediye + kurdele) ----
    Text biAd, biOlay, biHarf;
    Image biRozet;
    Image biKurdele;
    RawImage biHediye;
    RectTransform biKok, biSatir;
    CanvasGroup biGrup;
    RectTransform biKurdeleR;
    float biT = -1;
    Image buyukSapka;

    /// <summary>
    /// Builds the central name announcement: a row holding a round initial badge, the name and the
    /// gift icon, with a ribbon below; everything is centred horizontally and BuyukIsim does the
    /// layout.
    /// </summary>
    void BuyukIsimKur(RectTransform kok) {
        // Top edge at least 768 units down and at least 430 below ustY.
        biKok = Kutu("BuyukIsim", kok, new Vector2(0, -Mathf.Max(768f, ustY + 430f)), new Vector2(853.2f, 230));
        biKok.anchorMin = biKok.anchorMax = new Vector2(0.5f, 1);
        biKok.pivot = new Vector2(0.5f, 1);
        biSatir = new GameObject("Satir").AddComponent<RectTransform>();
        biSatir.SetParent(biKok, false);
        biSatir.anchorMin = biSatir.anchorMax = new Vector2(0.5f, 1);
        biSatir.pivot = new Vector2(0.5f, 0.5f);
        biSatir.anchoredPosition = new Vector2(0, -62);
        biSatir.sizeDelta = new Vector2(10, 124);

        biAd = Yazi("Ad", biSatir, 0, 100, Color.white, "");
        biAd.horizontalOverflow = HorizontalWrapMode.Overflow; biAd.alignment = TextAnchor.MiddleCenter;
        biAd.rectTransform.anchorMin = biAd.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        biAd.rectTransform.pivot = new Vector2(0.5f, 0.5f);
        biAd.rectTransform.sizeDelta = new Vector2(10, 124);
        Gorunum.Cizgi(biAd, 7, 9);

        biRozet = Gorunum.Resim(biSatir, "Rozet", ArayuzResim.Daire(), Color.white, false);
        biRozet.rectTransform.anchorMin = biRozet.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        biRozet.rectTransform.sizeDelta = new Vector2(96, 96);
        var ic = Gorunum.Resim(biRozet.transform, "Ic", ArayuzResim.Daire(), Color.white, false);
        ic.rectTransform.anchorMin = Vector2.zero; ic.rectTransform.anchorMax = Vector2.one;
        ic.rectTransform.offsetMin = new Vector2(6, 6); ic.rectTransform.offsetMax = new Vector2(-6, -6);
        biHarf = Yazi("Harf", ic.transform as RectTransform, 0, 56, Color.white, "");
        biHarf.rectTransform.anchorMin = Vector2.zero; biHarf.rectTransform.anchorMax = Vector2.one;
        biHarf.rectTransform.offsetMax = biHarf.rectTransform.offsetMin = Vector2.zero;
        biHarf.alignment = TextAnchor.MiddleCenter;
        Gorunum.Cizgi(biHarf, 3, 3);

        biHediye = new GameObject("Hediye").AddComponent<RawImage>();
        biHediye.transform.SetParent(biSatir, false);
        biHediye.raycastTarget = false;
        biHediye.rectTransform.anchorMin = biHediye.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        biHediye.rectTransform.sizeDelta = new Vector2(104, 104);

        biKurdele = Gorunum.Resim(biKok, "Kurdele", Gorunum.Kurdele(), Gorunum.KurdeleArtis, true);
        biKurdeleR = biKurdele.rectTransform;
        biKurdeleR.anchorMin = biKurdeleR.anchorMax = new Vector2(0.5f, 1);
        biKurdeleR.pivot = new Vector2(0.5f, 0.5f);
        biKurdeleR.anchoredPosition = new Vector2(0, -170);
        biKurdeleR.sizeDelta = new Vector2(400, 84);   // genişlik metne göre ayarlanır
        biOlay = Yazi("Olay", biKurdeleR, 0, 58, Color.white, "");
        biOlay.rectTransform.anchorMin = Vector2.zero; biOlay.rectTransform.anchorMax = Vector2.one;
        biOlay.rectTransform.offsetMin = new Vector2(0, 4); biOlay.rectTransform.offsetMax = new Vector2(0, 0);
        biOlay.alignment = TextAnchor.MiddleCenter;
        biOlay.resizeTextForBestFit = true; biOlay.resizeTextMaxSize = 58; biOlay.resizeTextMinSize = 34;
        biOlay.horizontalOverflow = HorizontalWrapMode.Wrap;
        biOlay.verticalOverflow = VerticalWrapMode.Truncate;

        biGrup = biKok.gameObject.AddComponent<CanvasGroup>();
        biGrup.alpha = 0;
    }

    /// <summary>
    /// Fills and lays out the announcement, then sets biT to 0 so BuyukIsimKare plays it for 2.4 s.
    /// </summary>
    public void BuyukIsim(string ad, string olay, Color renk, Hediye h) {
        // Names longer than 16 characters are cut to 15 plus an ellipsis, so they stay at 16
        // characters.
        if (!string.IsNullOrEmpty(ad) && ad.Length > 16) ad = ad.Substring(0, 15) + "…";
        bool adVar = !string.IsNullOrEmpty(ad);
        // Ribbon colour is chosen by gift group; any gift not listed falls through to
        // KurdeleAzalis.
        biKurdele.color = (h == Hediye.Cig || h == Hediye.KarFirtinasi || h == Hediye.KarYagdir || h == Hediye.BegeniKar ? Gorunum.KurdeleArtis :
                           h == Hediye.Boz ? Gorunum.KurdeleNazar :
                           h == Hediye.HizX2 || h == Hediye.Yavaslat ? Gorunum.KurdeleHiz :
                           h == Hediye.Yukselt ? Gorunum.KurdeleAlet :
                           h == Hediye.Kartopu || h == Hediye.IsiklarSondu ? Gorunum.KurdeleEglence :
                           Gorunum.KurdeleAzalis);

        // Olay metni beyaz; kontur kurdele renginin koyusu.
        Gorunum.Suslu(biOlay, Color.white, new Color(1f, 0.95f, 0.85f), new Color(biKurdele.color.r * 0.35f, biKurdele.color.g * 0.35f, biKurdele.color.b * 0.35f, 1f),
            4.5f, 5f, 0.35f);
        biOlay.text = olay;
        // Kurdele metne göre genişler, en fazla 700px.
        biKurdeleR.sizeDelta = new Vector2(Mathf.Min(700f, biOlay.preferredWidth + 110f), 84);
        biAd.text = adVar ? ad : "";
        biAd.fontSize = 100;
        // The gift icon is hidden when HediyeTablo returns no texture, and the layout below then
        // leaves its slot out.
        var gorsel = HediyeTablo.Resim(h);
        biHediye.texture = gorsel;
        biHediye.enabled = gorsel != null;
        biRozet.gameObject.SetActive(adVar);
        if (adVar) {
            // Aynı kullanıcı adı hep aynı renk.
            int ho = 0; foreach (char c in ad) ho = ho * 31 + c;
            biRozet.transform.GetChild(0).GetComponent<Image>().color = Color.HSVToRGB((ho & 0x7fffffff) % 360 / 360f, 0.55f, 0.82f);
            // Uppercases the first letter with Turkish rules, so a leading "i" becomes "İ".
            biHarf.text = ad.Substring(0, 1).ToUpper(new CultureInfo("tr-TR"));
        }
        // Rozet + ad + hediye satıra sığana dek ad küçülür; üçü birlikte ortalanır.
        float sinir = Mathf.Min(833.2f, 700f);
        // Tries sizes 100, 92, 84, 76, 68 and 60 and stops at the first where 114 + name width +
        // 18 + 104 ≤ 700, that is a name at most 464 units wide; size 60 is kept even if it still
        // does not fit.
        for (int boy = 100; boy >= 60; boy -= 8) {
            biAd.fontSize = boy;
            if (114f + biAd.preferredWidth + 18f + 104f <= sinir) break;
        }
        float adW = adVar ? biAd.preferredWidth : 0;
        // Starts at minus half the total row width. Example with a name 300 wide and a gift: total
        // 536, so sol is -268, the badge centre is at -220, the name centre at -4 and the gift
        // centre at 216.
        float sol = -((adVar ? 114 : 0) + adW + (biHediye.enabled ? (adVar ? 18 : 0) + 104 : 0)) / 2f;
        if (adVar) {
            // The badge slot is 114 wide; its 96-unit circle is centred 48 units in.
            biRozet.rectTransform.anchoredPosition = new Vector2(sol + 48, 0);
            sol += 114; biAd.rectTransform.anchoredPosition = new Vector2(sol + adW / 2f, 0);
            biAd.rectTransform.sizeDelta = new Vector2(adW + 20, 124);
            sol += adW + 18;
        }
        biHediye.rectTransform.anchoredPosition = new Vector2(sol + 52, 0);
        // Kurdele satırın altında; satır boşsa yukarı çıkar.
        biKurdeleR.anchoredPosition = new Vector2(0, (adVar || biHediye.enabled) ? -170 : -62);
        biT = 0f;
    }

    /// <summary>Büyük isim kartı: satır zıplayarak girer, kurdele ardından açılır.</summary>
    void BuyukIsimKare(float dt) {
        if (biT < 0) { biGrup.alpha = 0; return; }
        biT += dt;
        // Multiplying by 0 when the HUD is hidden keeps the timer running while nothing shows.
        biGrup.alpha = Mathf.Clamp01(biT / 0.15f) * Mathf.Clamp01((2.4f - biT) / 0.4f) * (hudGizli ? 0 : 1);
        // Scale rises from 0.5 to 1 with a sine bump of up to 0.22, so it overshoots to about 1.0
        // by the middle and settles at 1 at 0.35 s.
        float aS = biT < 0.35f ? Mathf.Lerp(0.5f, 1f, biT / 0.35f) + 0.22f * Mathf.Sin(biT / 0.35f * Mathf.PI) : 1f;
        biSatir.localScale = new Vector3(aS, aS, 1);
        // Ease-out: u is 0 before 0.12 s and 1 after 0.37 s, moving fastest at the start.
        float u = Mathf.Clamp01((biT - 0.12f) / 0.25f); u = 1 - (1 - u) * (1 - u);
        // Only the x scale changes, from 0.2 to 1, with an extra 6% bulge between 0.37 and 0.57 s.
        biKurdeleR.localScale = new Vector3(Mathf.Lerp(0.2f, 1f, u) * (1f + 0.06f * Mathf.Sin(Mathf.Clamp01((biT - 0.37f) / 0.2f) * Mathf.PI)), 1, 1);
        biKok.localScale = Vector3.one;
        // A negative timer marks the announcement as finished; BuyukIsimAcik reports false from
        // then on.
        if (biT >= 2.4f) biT = -1;
    }

    // ---- Kameranın üstündeki alan ----

    struct Tane { public RectTransform r; public float hiz, faz; }

    float alanY;
    Tane[] alanKar;
    RectTransform alanKok;
    /// <summary>
    /// Builds the decorative strip at the top: a sky gradient, soft glow blobs, falling flakes and
    /// a bright bottom line.
    /// </summary>
    void KameraAlaniKur(RectTransform kok) {
        alanY = 576;
        alanKok = new GameObject("KameraAlani").AddComponent<RectTransform>();
        alanKok.SetParent(kok, false);
        // First sibling so every other HUD element draws over the strip.
        alanKok.SetAsFirstSibling();
        alanKok.anchorMin = new Vector2(0, 1); alanKok.anchorMax = new Vector2(1, 1);
        alanKok.pivot = new Vector2(0.5f, 1f);
        alanKok.anchoredPosition = Vector2.zero;
        alanKok.sizeDelta = new Vector2(0, alanY);

        // Sahne ışığına göre gökyüzü gradyanı.
        string _isik = Oyun.O && Oyun.O.sahne ? Oyun.O.sahne.isik : "Aksamustu";
        // Any light value other than "Gece" and "Gunduz", including the default when no scene is
        // set, uses the third colour pair.
        Color ust = _isik == "Gece" ? new Color(0.012f, 0.018f, 0.05f) : _isik == "Gunduz" ? new Color(0.22f, 0.42f, 0.8f) : new Color(0.06f, 0.08f, 0.2f);
        Color alt = _isik == "Gece" ? new Color(0.07f, 0.07f, 0.15f) : _isik == "Gunduz" ? new Color(0.6f, 0.72f, 0.92f) : new Color(0.32f, 0.27f, 0.46f);
        var doku = new Texture2D(1, 64, TextureFormat.RGBA32, false);
        doku.wrapMode = TextureWrapMode.Clamp; doku.filterMode = FilterMode.Bilinear;
        doku.name = "AlanGok";
        // Smoothstep blend from the bottom colour at row 0 to the top colour at row 63.
        for (int y = 0; y < 64; y++) { float u = y / 63f; doku.SetPixel(0, y, Color.Lerp(alt, ust, u * u * (3f - 2f * u))); }
        doku.Apply();
        var gok = new GameObject("Gok").AddComponent<RawImage>();
        gok.transform.SetParent(alanKok, false);
        gok.texture = doku; gok.raycastTarget = false;
        Doldur(gok.rectTransform);

        // Arkadan yumuşak ışık lekeleri.
        var beyaz = Sprite.Create(Dokular.Leke(64, 0.1f, "AlanIsik"), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
        // A fixed seed makes the blob and flake layout identical every run.
        var tohum = new System.Random(11);
        for (int i = 0; i < 14; i++) {
            // About 70% of the 14 blobs are warm and slightly stronger; the rest are cool blue.
            bool sicak = tohum.NextDouble() < 0.7;
            var ist = Gorunum.Resim(alanKok, "Isik", beyaz,
                sicak ? new Color(1f, 0.72f, 0.4f, 0.16f + (float)tohum.NextDouble() * 0.12f)
                      : new Color(0.55f, 0.75f, 1f, 0.12f), false);
            var ir = ist.rectTransform;
            ir.anchorMin = ir.anchorMax = new Vector2(0, 1);
            float boy = 90 + (float)tohum.NextDouble() * 170f;
            ir.sizeDelta = new Vector2(boy, boy);
            // Blobs are spread over the full width and between 45% and 95% of the strip's depth.
            ir.anchoredPosition = new Vector2((float)tohum.NextDouble() * W, -(alanY * (0.45f + (float)tohum.NextDouble() * 0.5f)));
        }

        // Yağan kar taneleri.
        var tane = Sprite.Create(Dokular.Leke(16, 0.5f, "AlanKar"), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f));
        alanKar = new Tane[46];
        for (int i = 0; i < alanKar.Length; i++) {
            var im = Gorunum.Resim(alanKok, "Kar", tane, new Color(1, 1, 1, 0.55f + (float)tohum.NextDouble() * 0.35f), false);
            var r = im.rectTransform;
            r.anchorMin = r.anchorMax = new Vector2(0, 1);
            float boy = 4 + (float)tohum.NextDouble() * 7f;
            r.sizeDelta = new Vector2(boy, boy);
            r.anchoredPosition = new Vector2((float)tohum.NextDouble() * W, -(float)tohum.NextDouble() * alanY);
            // Larger flakes fall faster: a flake of size 10 moves at 25 + 60 plus up to 20, so 85
            // to 105 units per second.
            alanKar[i] = new Tane { r = r, hiz = 25f + boy * 6f + (float)tohum.NextDouble() * 20f, faz = (float)tohum.NextDouble() * 6.3f };
        }

        // Alt kenarda parlak çizgi.
        var parilti = Gorunum.Resim(alanKok, "CizgiParilti", beyaz, new Color(0.6f, 0.85f, 1f, 0.45f), false);
        var pr = parilti.rectTransform;
        pr.anchorMin = new Vector2(0, 0); pr.anchorMax = new Vector2(1, 0);
        pr.pivot = new Vector2(0.5f, 0.5f); pr.sizeDelta = new Vector2(80, 34); pr.anchoredPosition = Vector2.zero;
        var cizgi = Gorunum.Resim(alanKok, "Cizgi", null, new Color(0.9f, 0.97f, 1f, 0.95f), false);
        var cr = cizgi.rectTransform;
        cr.anchorMin = new Vector2(0, 0); cr.anchorMax = new Vector2(1, 0);
        cr.pivot = new Vector2(0.5f, 0.5f); cr.sizeDelta = new Vector2(0, 4); cr.anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// Moves each flake down and sways it sideways; Kare passes the capped delta, so a long frame
    /// moves flakes at most 0.05 s worth.
    /// </summary>
    void KameraAlaniKare(float dt) {
        if (alanKar == null) return;
        float zaman = Time.unscaledTime;
        for (int i = 0; i < alanKar.Length; i++) {
            var t = alanKar[i];
            var p = t.r.anchoredPosition;
            p.y -= t.hiz * dt;
            p.x += Mathf.Sin(zaman * 0.8f + t.faz) * 14f * dt;
            // A flake that passes the strip bottom restarts just above the top at a random x, so
            // the count stays constant.
            if (p.y < -alanY) { p.y = 6; p.x = Random.Range(0f, W); }
            t.r.anchoredPosition = p;
        }
    }

    // ---- geri sayım ----

    public bool SayimAcik { get { return sayim != null && sayim.Gorunur; } }

    // ---- Zafer rozeti ----
    RectTransform zKok, zHucre;
    Image zParilti;
    Text zSayiA, zSayiB, zTur;
    /// <summary>
    /// -1 means no value has been applied yet, so the first Zafer call always counts as first.
    /// </summary>
    int zGoster = -1, zHedef = -1, zTurSon = -1;
    /// <summary>
    /// zRoll is -1 when idle and 0 to 1 during the digit roll; zParT is the remaining glow time
    /// after an increase.
    /// </summary>
    float zRoll = -1, zParT;

    /// <summary>
    /// Win-streak badge pinned to the top-right corner, just above ustY, with a glow, a frosted
    /// plate, a crown, a title, a round label and a clipped digit cell.
    /// </summary>
    void ZaferKur(RectTransform kok, float ust) {
        zKok = new GameObject("ZaferRozeti").AddComponent<RectTransform>();
        zKok.SetParent(kok, false);
        zKok.anchorMin = zKok.anchorMax = new Vector2(1, 1);
        zKok.pivot = new Vector2(1, 1);
        zKok.anchoredPosition = new Vector2(-64.799995f, -(ust - 4));
        zKok.sizeDelta = new Vector2(250, 92);
        var hale = Dokular.Leke(64, 0.2f, "ZaferParilti");
        zParilti = Gorunum.Resim(zKok, "Parilti",
            Sprite.Create(hale, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f)), new Color(1f, 0.8f, 0.3f, 0), false);
        zParilti.rectTransform.sizeDelta = new Vector2(360, 190);
        var zemin = Gorunum.Resim(zKok, "Plaka", Gorunum.BuzluCam(), Color.white, true);
        Doldur(zemin.rectTransform);
        // Plakanın üstünde kar şapkası
        var karS = Gorunum.Resim(zKok, "KarSapka", Gorunum.KarSapka(), Color.white, false);
        var krt = karS.rectTransform;
        krt.anchorMin = krt.anchorMax = new Vector2(0.5f, 1);
        krt.sizeDelta = new Vector2(262, 28);
        krt.anchoredPosition = new Vector2(0, 2);
        var tac = Gorunum.Resim(zKok, "Tac", Gorunum.Tac(), Color.white, false);
        var tr = tac.rectTransform;
        tr.anchorMin = tr.anchorMax = new Vector2(0, 0.5f);
        tr.sizeDelta = new Vector2(58, 58);
        tr.anchoredPosition = new Vector2(42, 2);
        var yazi = Yazi("Zafer", zKok, 0, 32, Color.white, "ZAFER");
        var yr = yazi.rectTransform;
        yr.anchorMin = yr.anchorMax = new Vector2(0, 0.5f);
        yr.pivot = new Vector2(0, 0.5f);
        yr.anchoredPosition = new Vector2(80, 13);
        yr.sizeDelta = new Vector2(110, 40);
        yazi.alignment = TextAnchor.MiddleLeft;
        Gorunum.Suslu(yazi, Color.white, Gorunum.AltinUst, Gorunum.Lacivert, 3.5f, 4, 0.5f);
        zTur = Yazi("Tur", zKok, 0, 22, Color.white, "TUR 1");
        var tr2 = zTur.rectTransform;
        tr2.anchorMin = tr2.anchorMax = new Vector2(0, 0.5f);
        tr2.pivot = new Vector2(0, 0.5f);
        tr2.anchoredPosition = new Vector2(82, -22);
        tr2.sizeDelta = new Vector2(150, 30);
        zTur.alignment = TextAnchor.MiddleLeft;
        // Rakam hücresi: sağa yaslı, taşanı kırpan bölge.
        zHucre = new GameObject("Sayi").AddComponent<RectTransform>();
        zHucre.SetParent(zKok, false);
        zHucre.anchorMin = zHucre.anchorMax = new Vector2(1, 0.5f);
        zHucre.pivot = new Vector2(1, 0.5f);
        zHucre.anchoredPosition = new Vector2(-12, 12);
        zHucre.sizeDelta = new Vector2(76, 50);
        // Clips the two digit texts to the 76 by 50 cell, so the rolling digits vanish at its
        // edges.
        zHucre.gameObject.AddComponent<RectMask2D>();
        // Two texts take turns: A shows the current value and B slides in with the new one during
        // a roll.
        zSayiA = ZaferRakam();
        zSayiB = ZaferRakam();
    }

    /// <summary>
    /// Right-aligned digit text that fills the cell with a 4-unit right inset.
    /// </summary>
    Text ZaferRakam() {
        var t = new GameObject("Rakam").AddComponent<Text>();
        t.transform.SetParent(zHucre, false);
        t.font = RakamYaziTipi();
        t.fontSize = 42; t.fontStyle = FontStyle.Normal;
        t.alignment = TextAnchor.MiddleRight;
        t.raycastTarget = false;
        t.horizontalOverflow = HorizontalWrapMode.Overflow;
        t.verticalOverflow = VerticalWrapMode.Overflow;
        var rt = t.rectTransform;
        rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one;
        rt.offsetMin = new Vector2(0, 0); rt.offsetMax = new Vector2(-4, 0);
        Gorunum.Suslu(t, Gorunum.AltinUst, Gorunum.AltinAlt, Gorunum.Lacivert, 4f, 4f, 0.5f);
        return t;
    }

    /// <summary>Zafer sayacı: sarma animasyonuyla artar (eski sayı yukarı, yeni sayı aşağıdan gelir).</summary>
    public void Zafer(int zafer, int tur) {
        // The round label updates whenever the round changes, even when the win value is
        // unchanged.
        if (tur != zTurSon) { zTurSon = tur; zTur.text = "TUR " + tur; }
        // Repeating the current target does nothing, so calling this every frame does not restart
        // the roll.
        if (zafer == zHedef) return;
        bool ilk = zHedef < 0;
        zHedef = zafer;
        if (ilk || zafer < zGoster) {   // ilk kez ya da sayı azaldı: animasyonsuz
            zGoster = zafer;
            zSayiA.text = zafer.ToString();
            zRoll = -1;
            return;
        }
        // Only B gets the new number; A keeps the old text until the roll completes. A new
        // increase during a roll restarts it from 0.
        zSayiB.text = zafer.ToString();
        zRoll = 0; zParT = 1.6f;   // artışta parıltı
    }

    /// <summary>
    /// Sets the badge visibility from the setting and the hidden flag, runs the digit roll and
    /// fades the glow and bump.
    /// </summary>
    void ZaferKare(float dt) {
        if (!zKok) return;   // henüz kurulmadı
        bool goster = Ayarlar.V.zaferRozeti && !hudGizli;
        if (zKok.gameObject.activeSelf != goster) zKok.gameObject.SetActive(goster);
        float h = zHucre.sizeDelta.y;
        if (zRoll >= 0) {
            zRoll = Mathf.Min(1f, zRoll + dt / 0.75f);
            // Smoothstep of the roll progress, so the digits ease in and out over the 0.75 s.
            float u = zRoll * zRoll * (3f - 2f * zRoll);
            zSayiA.rectTransform.anchoredPosition = new Vector2(0, u * h);       // eski sayı yukarı çıkar
            zSayiB.rectTransform.anchoredPosition = new Vector2(0, u * h - h);   // yeni sayı aşağıdan gelir
            // At the end A takes the new value and returns to rest, and B is parked one cell
            // height below, ready for the next roll.
            if (zRoll >= 1) {
                zGoster = zHedef;
                zSayiA.text = zGoster.ToString();
                zSayiA.rectTransform.anchoredPosition = Vector2.zero;
                zSayiB.rectTransform.anchoredPosition = new Vector2(0, -h);
                zRoll = -1;
            }
        } else {
            zSayiB.rectTransform.anchoredPosition = new Vector2(0, -h);
        }
        // Glow alpha falls from 0.9 to 0 over 1.6 s.
        zParT = Mathf.Max(0, zParT - dt);
        float par = zParT / 1.6f;
        zParilti.color = new Color(1f, 0.8f, 0.3f, par * 0.9f);
        // The badge bulges up to 12% during the first 0.4 s of the glow and returns to 1 when the
        // glow ends.
        float ol = 1f + 0.12f * Mathf.Sin(Mathf.Clamp01((1.6f - zParT) / 0.4f) * Mathf.PI) * (zParT > 0 ? 1 : 0);
        zKok.localScale = new Vector3(ol, ol, 1);
    }

    /// <summary>Sade düzen: sayaç ortada iri tek odak, altında pop ve olay satırı; liste, WIN,
    /// rekabet ve destek gizli.</summary>
    void SadeDuzen(float ust) {
        sadeUst = ust;
        // Example without a camera strip: (297.6 + 430) / 1920 ≈ 0.379, which later keeps snowball
        // targets and the side table further up.
        hudAlt = (ust + 430f) / H;
        sayacKok.anchorMin = sayacKok.anchorMax = new Vector2(0.5f, 1);
        sayacKok.pivot = new Vector2(0.5f, 1);
        sayacKok.anchoredPosition = new Vector2(0, -ust);
        sayacKok.sizeDelta = new Vector2(840, 560);
        panel.enabled = false;
        yeniYil.gameObject.SetActive(false);
        rekKok.gameObject.SetActive(false);
        popAd.gameObject.SetActive(false);
        winKok.gameObject.SetActive(false);
        listeKok.gameObject.SetActive(false);
        destekKok.gameObject.SetActive(false);
        // The list is recentred under the counter even though it stays hidden here.
        listeKok.anchorMin = listeKok.anchorMax = new Vector2(0.5f, 1);
        listeKok.pivot = new Vector2(0.5f, 1);
        listeKok.anchoredPosition = new Vector2(0, -(ust + 372f));
        SadeYazi(etiket, 0, 34);
        etiket.color = Color.white;
        Gorunum.Cizgi(etiket, 3.5f, 4);
        // Must follow the resize of the label above, because the plate width is measured from the
        // label's preferred width.
        PlakaKur();

        SadeYazi(sayi, -40, 132);
        sayi.resizeTextMaxSize = 132; sayi.resizeTextMinSize = 70;
        // Sade modda sayı kilometre sayacı gibi dönen rakamlarla gösterilir.
        odo = new KilometreSayaci();
        // Once odo exists, Sayac sends values to it, and the disabled text below is no longer
        // updated.
        odo.Kur(sayacKok, RakamYaziTipi(), FontStyle.Normal, 132, -122.5f, 700);
        sayi.enabled = false;
        SadeYazi(popMiktar, -198, 84);
        popMiktar.resizeTextMaxSize = 84; popMiktar.resizeTextMinSize = 50;
        // With best fit off and overflow allowed, a long pop amount keeps its size and extends
        // past the box instead of shrinking.
        popMiktar.resizeTextForBestFit = false;
        popMiktar.horizontalOverflow = HorizontalWrapMode.Overflow;
        popMiktar.font = RakamYaziTipi();
        popMiktar.fontStyle = FontStyle.Normal;
        SadeYazi(olay, -300, 44);
        olay.resizeTextMaxSize = 44; olay.resizeTextMinSize = 30;
        var olayRt = olay.rectTransform;
        olayRt.offsetMin = new Vector2(70, olayRt.offsetMin.y);
        olayRt.offsetMax = new Vector2(-70, olayRt.offsetMax.y);
        olay.verticalOverflow = VerticalWrapMode.Truncate;
        Gorunum.Cizgi(sayi, 6f, 9f);
    }

    /// <summary>Kalan Kar başlığının arkasına buzlu plaka: solda kar tanesi, üstünde kar şapkası.</summary>
    void PlakaKur() {
        // Plate width is the label width plus 34 for the snowflake plus 54 of padding.
        float etiketGen = etiket.preferredWidth + 34f + CIP_Y;
        // Half the label height below the top, which is the label's vertical centre since its
        // pivot is at the top.
        float top = -((RectTransform)etiket.transform).sizeDelta.y / 2f;
        var zemin = Gorunum.Resim(sayacKok, "Plaka", Gorunum.BuzluCam(), Color.white, true);
        // Taking the label's sibling index places the plate just before the label, so it draws
        // behind the text.
        zemin.transform.SetSiblingIndex(etiket.transform.GetSiblingIndex());
        var rt = zemin.rectTransform;
        rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 1);
        rt.pivot = new Vector2(0.5f, 0.5f);
        rt.anchoredPosition = new Vector2(0, top);
        rt.sizeDelta = new Vector2(etiketGen, CIP_Y);

        var kar = Gorunum.Resim(zemin.transform, "KarTanesi", Gorunum.KarTanesi(), Color.white, false);
        var km = kar.rectTransform;
        km.anchorMin = km.anchorMax = new Vector2(0.5f, 0.5f);
        km.sizeDelta = new Vector2(34, 34);
        km.anchoredPosition = new Vector2(-etiketGen / 2f + 30f, 0);
        var sapka = Gorunum.Resim(zemin.transform, "KarSapka", Gorunum.KarSapka(), Color.white, false);
        var sr = sapka.rectTransform;
        sr.anchorMin = sr.anchorMax = new Vector2(0.5f, 0.5f);
        sr.sizeDelta = new Vector2(etiketGen + 14, 30);
        sr.anchoredPosition = new Vector2(0, 27);
        // Başlık kar tanesine yer açmak için 17px sağa kayar.
        etiket.rectTransform.anchoredPosition = new Vector2(17, etiket.rectTransform.anchoredPosition.y);
    }

    /// <summary>
    /// Re-applies the full-width top-anchored layout used by Yazi at a new size and y, and clears
    /// any side insets set earlier.
    /// </summary>
    void SadeYazi(Text t, float y, int boy) {
        t.fontSize = boy;
        var rt = t.rectTransform;
        rt.anchorMin = new Vector2(0, 1); rt.anchorMax = new Vector2(1, 1);
        rt.pivot = new Vector2(0.5f, 1f);
        rt.offsetMin = new Vector2(0, rt.offsetMin.y); rt.offsetMax = new Vector2(0, rt.offsetMax.y);
        rt.sizeDelta = new Vector2(0, boy * 1.25f);
        rt.anchoredPosition = new Vector2(0, y);
        t.alignment = TextAnchor.MiddleCenter;
        Gorunum.Cizgi(t, Mathf.Max(2.5f, boy / 20f), boy / 13f);
    }

    /// <summary>
    /// In the detailed layout the visible chips are placed left to right at y -409 inside the
    /// counter box.
    /// </summary>
    void CipDiz() {   // rozetler içeriğine göre boyutlanır, soldan yan yana dizilir
        if (sade) { SadeCipDiz(); return; }
        float aY = -409f;
        var aktif = new System.Collections.Generic.List<(Image pano, Text yazi)>();
        if (hizPanel.gameObject.activeSelf) aktif.Add((hizPanel, hizYazi));
        if (aletPanel.gameObject.activeSelf) aktif.Add((aletPanel, aletYazi));
        // Sığmazsa yazıyı küçült.
        foreach (int boy in new[] { 34, 32, 30 }) {
            float g = 0f;
            foreach (var x in aktif) { x.yazi.fontSize = boy; g += x.yazi.preferredWidth + 22f; }
            g += CIP_ARA * Mathf.Max(0, aktif.Count - 1);
            // Stops at the first size whose total width fits the column; if none fits the chips
            // stay at size 30 and may overrun.
            if (g <= SOL_G) break;
        }
        // Chips are placed by centre. Example with widths 150 and 120: the first centre is at 75
        // and the second at 150 + 10 + 60 = 220.
        float toplam = 0f;
        foreach (var x in aktif) {
            float g = x.yazi.preferredWidth + 22f;
            x.pano.rectTransform.sizeDelta = new Vector2(g, CIP_Y);
            x.pano.rectTransform.anchoredPosition = new Vector2(toplam + g / 2f, aY);
            toplam += g + CIP_ARA;
        }
    }

    // Sade: hız ve alet rozetleri yan yana, sayaç kutusunda ortalı; solda simge.
    void SadeCipDiz() {
        float aY = -395f;
        var aktif = new System.Collections.Generic.List<(Image pano, Text yazi)>();
        if (hizPanel.gameObject.activeSelf) aktif.Add((hizPanel, hizYazi));
        if (aletPanel.gameObject.activeSelf) aktif.Add((aletPanel, aletYazi));
        float toplam = 0f; var genler = new System.Collections.Generic.List<float>();
        foreach (var x in aktif) {
            x.yazi.fontSize = 34;
            float g = 60f + x.yazi.preferredWidth + 16f;   // simge + metin
            genler.Add(g); toplam += g;
            var rtm = x.yazi.rectTransform;
            rtm.offsetMin = new Vector2(58, rtm.offsetMin.y); rtm.offsetMax = new Vector2(-10, rtm.offsetMax.y);
        }
        toplam += CIP_ARA * Mathf.Max(0, aktif.Count - 1);
        // Left start that centres the row, e.g. chips 200 and 180 wide in the 840-wide box give
        // (840 - 390) / 2 = 225.
        float x0 = (sayacKok.sizeDelta.x - toplam) / 2f;
        for (int i = 0; i < aktif.Count; i++) {
            var pano = aktif[i].pano;
            pano.rectTransform.sizeDelta = new Vector2(genler[i], CIP_Y);
            pano.rectTransform.anchoredPosition = new Vector2(x0 + genler[i] / 2f, aY);
            x0 += genler[i] + CIP_ARA;
        }
    }

    /// <summary>
    /// Builds a 64-pixel white texture with 28-pixel rounded corners once and caches it as a
    /// 9-sliced sprite.
    /// </summary>
    static Sprite YuvarlakKose() {
        if (yuvarlak) return yuvarlak;
        // 9-dilimli yuvarlak köşeli beyaz doku.
        const int boy = 64; const float r = 28f;
        var t = new Texture2D(boy, boy, TextureFormat.RGBA32, false) { name = "YuvarlakKose", filterMode = FilterMode.Bilinear, wrapMode = TextureWrapMode.Clamp };
        var px = new Color32[boy * boy];
        for (int y = 0; y < boy; y++)
            for (int x = 0; x < boy; x++) {
                // Distance of the pixel centre outside the inner rectangle on each axis; it is 0
                // for pixels in the middle cross of the texture.
                float dx = Mathf.Max(0f, Mathf.Max(r - x - 0.5f, x + 0.5f - (boy - r)));
                float dy = Mathf.Max(0f, Mathf.Max(r - y - 0.5f, y + 0.5f - (boy - r)));
                float d = Mathf.Sqrt(dx * dx + dy * dy);
                // Alpha is 1 inside the radius and ramps to 0 over about one pixel at the edge,
                // which anti-aliases the corner.
                px[y * boy + x] = new Color32(255, 255, 255, (byte)(Mathf.Clamp01(r - d + 0.5f) * 255));
            }
        t.SetPixels32(px); t.Apply();
        // A 30-pixel border on every side keeps the corners intact when the sprite is stretched.
        yuvarlak = Sprite.Create(t, new Rect(0, 0, boy, boy), new Vector2(0.5f, 0.5f), 100f, 0, SpriteMeshType.FullRect, new Vector4(30f, 30f, 30f, 30f));
        return yuvarlak;
    }

    /// <summary>"4.321.653 kg" stilinde, noktalı.</summary>
    public static string Kg(double kg) {
        long v = (long)System.Math.Round(System.Math.Max(0, kg));
        string d = v.ToString(CultureInfo.InvariantCulture);
        var sb = new System.Text.StringBuilder();
        for (int i = 0; i < d.Length; i++) {
            // Inserts a dot before each digit whose distance from the end is a multiple of 3:
            // "4321653" becomes "4.321.653".
            if (i > 0 && (d.Length - i) % KN == 0) sb.Append('.');
            sb.Append(d[i]);
        }
        return sb.Append(" kg").ToString();
    }

    /// <summary>
    /// Last value written to the text; -1 forces the first update.
    /// </summary>
    long sonGosterilen = -1;

    /// <summary>
    /// Called every frame with the remaining amount and its rate of change: it decays the flow
    /// timer, eases the tint, plays ticks and writes the number.
    /// </summary>
    public void Sayac(double kg, double hiz, float dt) {
        akisT = Mathf.Max(0, akisT - dt);
        float mutlak = (float)System.Math.Abs(hiz);
        // Renk yavaş yavaş oturur; akış bitince beyaza döner.
        float hedef = akisT > 0 ? Mathf.Clamp01(mutlak / 20000f) * 0.8f : 0f;
        tintNow = Mathf.MoveTowards(tintNow, hedef, dt * 3.5f);
        // A positive or zero rate tints red, a negative rate tints green.
        Color akis = hiz >= 0 ? new Color(1f, 0.42f, 0.38f) : new Color(0.45f, 1f, 0.55f);
        // Sayaç akarken hızla sıklaşan tık sesi.
        if (akisT > 0 && mutlak > 250f && dt > 0 && Oyun.O && Oyun.O.ses && !hudGizli) {
            // Tick rate is |hiz| / 2500 per second, kept between 3 and 22; |hiz| 10000 gives 4
            // ticks per second.
            tikFaz += Mathf.Clamp(mutlak / 2500f, 3f, 22f) * dt;
            if (tikFaz >= 1f) {
                // Any leftover above 0.5 is dropped, so a long frame produces at most one tick.
                tikFaz = Mathf.Min(tikFaz - 1f, 0.5f);
                float f = Mathf.Clamp01(mutlak / 50000f);
                Oyun.O.ses.SayacTik(0.11f + 0.05f * f, (hiz >= 0 ? 0.92f : 1.05f) + 0.25f * f);
            }
        }
        if (odo != null) odo.Goster(kg, hiz, tintNow, akis);
        else {
            long deger = (long)System.Math.Round(System.Math.Max(0, kg));
            // The text is rebuilt only when the rounded value changes; the simplified layout omits
            // the " kg" suffix.
            if (deger != sonGosterilen) { sonGosterilen = deger; sayi.text = sade ? Sayi(deger) : Kg(deger); }
            sayi.color = Color.Lerp(Color.white, akis, tintNow);
        }
    }

    /// <summary>
    /// Shows or hides the HUD. Hiding clears floating numbers and the support badge; showing sets
    /// destekSurum to -1 so DestekKare refreshes.
    /// </summary>
    public void HudGorunur(bool g) {
        hudGizli = !g;
        if (!g) SayilariTemizle();
        sayacKok.gameObject.SetActive(g); buyukKok.gameObject.SetActive(g);
        winKok.gameObject.SetActive(g && !sade);  // WIN rozeti sade ekranda gösterilmez
        // The list comes back only if its display time is still running.
        listeKok.gameObject.SetActive(g && tabloT > 0);
        if (!g) destekKok.gameObject.SetActive(false); else destekSurum = -1;
    }

    public bool HudGizli { get { return hudGizli; } }
    /// <summary>
    /// The line counts as free once less than 0.3 s remain.
    /// </summary>
    public bool OlaySatiriBos { get { return olayKalan <= 0.3f; } }
    public float UstY { get { return ustY; } }
    public bool BuyukIsimAcik { get { return biT >= 0; } }

    /// <summary>HUD'un alt kenarı, piksel.</summary>
    public float HudAltPiksel { get { return hudAlt * H; } }

    /// <summary>
    /// Assigns only when the text differs, avoiding a rebuild of an unchanged text.
    /// </summary>
    public void YeniYil(string metin) { if (yeniYil.text != metin) yeniYil.text = metin; }

    float popY0 = float.NaN;   // pop miktarının dinlenme Y'si; NaN = henüz okunmadı

    /// <summary>
    /// Shows the event line for 3.2 s and sizes the pill behind it to the text.
    /// </summary>
    public void Olay(string metin) {
        olay.text = metin; olayKalan = 3.2f;
        var olayRt = olay.rectTransform;
        // Arka hap metne göre genişler, HUD genişliğiyle sınırlı.
        float olayW = Mathf.Min(olay.preferredWidth + 52, sade ? 720f : sayacKok.sizeDelta.x);
        ((RectTransform)olayHap.transform).anchoredPosition = new Vector2(0, olayRt.anchoredPosition.y - olayRt.sizeDelta.y / 2f);
        ((RectTransform)olayHap.transform).sizeDelta = new Vector2(olayW, olay.fontSize * 1.45f);
    }

    /// <summary>
    /// The same text still showing has its time raised to at least 1 s; a different text replaces
    /// the current one only when 0.4 s or less remain, otherwise it is dropped.
    /// </summary>
    public void OlayUzat(string metin) { if (olay.text == metin && olayKalan > 0) { olayKalan = Mathf.Max(olayKalan, 1f); return; } if (olayKalan <= 0.4f) Olay(metin); }

    /// <summary>Bin ayırıcı noktalı tam değer: "4.321.653".</summary>
    public static string Sayi(double v) {
        string kg = Kg(v); return kg.Substring(0, kg.Length - 3);
    }

    /// <summary>
    /// Pops waiting while a younger pop shows; HediyePop keeps at most 3.
    /// </summary>
    readonly System.Collections.Generic.Queue<(string miktar, string ad, bool ekleme)> popSira = new System.Collections.Generic.Queue<(string, string, bool)>();

    /// <summary>
    /// A pop younger than 0.6 s is not interrupted: the new one is queued, and when 3 are already
    /// waiting the oldest is dropped.
    /// </summary>
    public void HediyePop(string miktar, string ad, bool ekleme) {
        if (popYas >= 0f && popYas < 0.6f) { if (popSira.Count >= 3) popSira.Dequeue(); popSira.Enqueue((miktar, ad, ekleme)); }
        else PopGoster(miktar, ad, ekleme);
    }

    /// <summary>
    /// Age of the current pop in seconds; -1 means none is showing.
    /// </summary>
    float popYas = -1f;

    void PopGoster(string miktar, string ad, bool ekleme) {
        // Replaces the ASCII hyphen with the typographic minus sign.
        if (sade) miktar = miktar.Replace('-', '−');
        popMiktar.text = miktar;
        Gorunum.Suslu(popMiktar, ekleme ? Gorunum.ArtisUst : Gorunum.AzalisUst, ekleme ? Gorunum.ArtisAlt : Gorunum.AzalisAlt,
            Color.white, sade ? 5.5f : 4f, sade ? 9f : 6f, 0.5f);
        // The resting y is read on the first pop only, so the rise applied by Kare is never taken
        // as the new rest position.
        if (float.IsNaN(popY0)) popY0 = ((RectTransform)popMiktar.transform).anchoredPosition.y;
        popAd.text = string.IsNullOrEmpty(ad) ? "" : ad;
        // The simplified layout shows each pop for 1.9 s, the detailed one for 2.4 s.
        popSure = sade ? 1.9f : 2.4f;
        popKalan = popSure;
        popYas = 0f;
    }
    /// <summary>
    /// An empty or null text hides the chip; repeating the current text returns at once.
    /// </summary>
    public void AletSayac(string metin) {
        if (metin == sonAlet) return;
        sonAlet = metin;
        bool g = !string.IsNullOrEmpty(metin);
        aletPanel.gameObject.SetActive(g);
        if (g) {
            aletYazi.text = metin;
            if (sade) {    // sade: ilk kelime yerine madalya simgesi
                var ikon = Ikon(aletPanel); ikon.enabled = true;
                // The icon is chosen by whether the text starts with "ALTIN"; the text after the
                // first space is then shown, or the whole text if it has no space.
                ikon.texture = HediyeTablo.Resim(metin.StartsWith("ALTIN") ? Hediye.AltinMadalya : Hediye.GumusMadalya); int bo = metin.IndexOf(' ');
                aletYazi.text = bo > 0 ? metin.Substring(bo + 1) : metin;
            }
        }
        CipDiz();
    }

    int sonHiz = -1;
    /// <summary>
    /// kalan is signed: positive shows the speed-up chip, negative the slow-down chip, and a value
    /// that rounds up to 0 hides it.
    /// </summary>
    public void Hiz(float kalan) {
        // Rounding up means -75.3 becomes -75, shown as "1:15", and 0.2 becomes 1 second.
        int n = Mathf.CeilToInt(kalan);
        // The chip is rebuilt only when the whole-second value changes.
        if (n == sonHiz) return;
        sonHiz = n;
        hizPanel.gameObject.SetActive(n != 0);
        int d = Mathf.Abs(n);
        string sure = d >= 60 ? (d / 60) + ":" + (d % 60).ToString("00") : d + " sn";
        if (sade && n != 0) {   // sade: rozette hediye simgesi
            var ikon = Ikon(hizPanel); ikon.enabled = true;
            ikon.texture = HediyeTablo.Resim(n > 0 ? Hediye.HizX2 : Hediye.Yavaslat);
        }
        if (n > 0) {
            hizYazi.text = (sade ? "x2  " : "HIZ x2 ") + sure;
            hizPanel.color = new Color(0.62f, 0.24f, 0.02f, 0.88f);
            hizYazi.color = new Color(1f, 0.93f, 0.55f);
        } else if (n < 0) {
            hizYazi.text = (sade ? "x0,5  " : "YAVAŞ ") + sure;
            hizPanel.color = new Color(0.1f, 0.22f, 0.45f, 0.9f);
            hizYazi.color = new Color(0.75f, 0.9f, 1f);
        }
        CipDiz();
    }

    /// <summary>
    /// Starts a floating number at a screen position; buyukluk scales it for its whole life.
    /// </summary>
    public void Sayi(string metin, Vector3 ekran, float buyukluk = 1f) {
        // A non-positive z means the point is behind the camera, so no number is shown.
        if (ekran.z <= 0) return;
        // The canvas's own scale factor, which blends width and height half and half. Example: on
        // a 540x960 screen, olcek is 0.5, so screen y 480 becomes canvas y 960.
        float olcek = tuval.scaleFactor;   // ekran pikselinden canvas birimine
        var p = new Vector2(ekran.x / olcek, ekran.y / olcek);
        // Keeps the whole 360-wide text on the 1080-wide canvas by limiting its centre x.
        p.x = Mathf.Clamp(p.x, 177.20001f, 870.4f);
        // Takes the next ring slot, overwriting the oldest number when all 10 are busy.
        int i = sayiSira; sayiSira = (sayiSira + 1) % SN;
        sayilar[i].text = metin;
        sayilar[i].enabled = true;
        sayiT[i] = 0; sayiP[i] = p; sayiO[i] = buyukluk;
        sayilar[i].rectTransform.anchoredPosition = p;
    }

    /// <summary>
    /// Hides every floating number and marks its slot idle.
    /// </summary>
    public void SayilariTemizle() {
        for (int i = 0; i < SN; i++) { sayilar[i].enabled = false; sayiT[i] = -1f; }
    }

    /// <summary>
    /// Sets the two lines of the central message for sure seconds; Kare fades the counter out
    /// against it.
    /// </summary>
    public void Buyuk(string a, string b, float sure) {
        if (sade && b != null && b.StartsWith("WIN")) b = ""; // Sade HUD'da WIN satırı yok.
        buyuk1.text = a; buyuk2.text = b;
        buyukKalan = sure;
        // The cap width follows the text but never exceeds the text box; e.g. text 400 wide gives
        // 400 × 1.04 + 30 = 446.
        float metinGenislik = Mathf.Min(buyuk1.preferredWidth, ((RectTransform)buyuk1.transform).rect.width);
        ((RectTransform)buyukSapka.transform).sizeDelta = new Vector2(metinGenislik * 1.04f + 30f, 50);
        ((RectTransform)buyukSapka.transform).anchoredPosition = new Vector2(0, buyuk1.fontSize * 0.5f);
    }

    readonly Image[] kartopu = new Image[3];
    readonly Image[] kartopuTop = new Image[3];
    /// <summary>
    /// Elapsed time per snowball slot; -1 means the slot is free.
    /// </summary>
    readonly float[] kartopuT = { -1f, -1f, -1f };
    readonly Vector2[] kartopuHedef = new Vector2[3];

    /// <summary>
    /// Starts a snowball in a free slot; the target position is picked once here and KartopuKare
    /// plays the flight and the splat.
    /// </summary>
    public void Kartopu() {
        // Boş yuva yoksa en eski kartopu yeniden kullanılır.
        int yuva = 0; float maxt = -1f;
        for (int i = 0; i < 3; i++) {
            // A free slot is taken at once; otherwise the loop keeps the slot with the largest
            // elapsed time, which is the oldest throw.
            if (kartopuT[i] < 0) { yuva = i; maxt = -2f; break; }
            if (kartopuT[i] > maxt) { maxt = kartopuT[i]; yuva = i; }
        }
        kartopuT[yuva] = 0f;
        // Hedef HUD'un altında, ekranın alt yarısında rastgele.
        float hudLimit = hudAlt + 0.02f + 0.175f;
        kartopuHedef[yuva] = new Vector2(Random.Range(330f, 750f), -Random.Range(Mathf.Max(hudLimit, 0.56f), Mathf.Max(hudLimit + 0.03f, 0.74f)) * H);
        // En son atılan en üstte çizilsin
        kartopu[yuva].transform.SetAsLastSibling();
        kartopuTop[yuva].transform.SetAsLastSibling();
    }

    /// <summary>
    /// True while any slot has a non-negative timer.
    /// </summary>
    public bool KartopuGorunur { get { foreach (var t in kartopuT) if (t >= 0) return true; return false; } }

    /// <summary>
    /// Per-frame driver; dt drives most timers, while the announcement, flakes, countdown and side
    /// table use their own deltas computed below.
    /// </summary>
    public void Kare(float dt) {
        // During frame capture both deltas become exactly one capture frame, so recorded
        // animations run at a fixed step.
        float kayitDt = Time.captureFramerate > 0 ? 1f / Time.captureFramerate : Time.unscaledDeltaTime;
        // Outside capture this delta is capped at 0.05 s so a stall does not jump animations
        // forward.
        float sinirliDt = Time.captureFramerate > 0 ? 1f / Time.captureFramerate : Mathf.Min(Time.unscaledDeltaTime, 0.05f);

        if (olayKalan > 0) {
            olayKalan -= dt;
            // Fades in from 0.2 to full over 0.12 s and fades out over the last 0.4 s; e.g. with
            // 0.2 s left the alpha is 0.5.
            olayGrup.alpha = Mathf.Clamp01(olayKalan / 0.4f) * Mathf.Clamp01((3.2f - olayKalan) / 0.15f + 0.2f);
        } else olayGrup.alpha = 0;
        olayHap.color = new Color(1, 1, 1, olayGrup.alpha);

        if (buyukKalan > 0) {
            buyukKalan -= dt;
            // The big message fades out over its last 0.6 s while the counter fades back in as its
            // complement.
            buyukGrup.alpha = Mathf.Clamp01(buyukKalan / 0.6f);
            sayacGrup.alpha = 1f - buyukGrup.alpha;
            // Uses scaled time, so the 3% pulse follows the game's time scale.
            float nabiz = 1f + 0.03f * Mathf.Sin(Time.time * 3f);
            buyukKok.localScale = new Vector3(nabiz, nabiz, 1);
        } else {
            buyukGrup.alpha = Mathf.MoveTowards(buyukGrup.alpha, 0, dt * 3f);
            sayacGrup.alpha = 1f - buyukGrup.alpha;
        }
        // The WIN badge hides and shows together with the counter.
        winGrup.alpha = sayacGrup.alpha;

        if (tabloT > 0) {
            tabloT -= dt;
            float gorunurluk = Mathf.Clamp01((tabloSure - tabloT) / 0.35f) * Mathf.Clamp01(tabloT / 0.9f);
            listeGrup.alpha = gorunurluk * sayacGrup.alpha;
            float lo = (sade ? 1.15f : 1f) * Mathf.Lerp(0.6f, 1f, Mathf.Clamp01(tabloT / 0.9f));
            listeKok.localScale = new Vector3(lo, lo, 1);
            if (tabloT <= 0) listeKok.gameObject.SetActive(false);
        }
        if (destekGrup) destekGrup.alpha = sayacGrup.alpha;

        // Hediye popu: zıplayarak girer, sönerken hafifçe yukarı kayar.
        if (popYas >= 0f) {
            popYas += dt;
            // When another pop is waiting and this one is older than 0.6 s, its remaining time is
            // cut to 0.3 s so the queue moves on.
            if (popSira.Count > 0 && popYas > 0.6f) popKalan = Mathf.Min(popKalan, 0.3f);   // sırada bekleyen varsa kısalt
            popKalan -= dt;
            float son = Mathf.Clamp01(popKalan / 0.55f);
            // Fades in over 0.1 s, and out over the last 0.55 s through son.
            float pa = Mathf.Clamp01(popYas / 0.1f) * son;
            popMiktarG.alpha = pa; popAdG.alpha = pa;
            // Scale curve: ease-out from 0.4 to 1.25 in 0.22 s, then down toward 0.96, then
            // settling at 1.
            float po = popYas < 0.22f ? Mathf.Lerp(0.4f, 1.25f, 1f - (1f - popYas / 0.22f) * (1f - popYas / 0.22f))
                     : popYas < 0.45f ? Mathf.Lerp(1.25f, 0.96f, (popYas - 0.22f) / 0.12f)
                     : Mathf.Lerp(0.96f, 1f, Mathf.Clamp01((popYas - 0.34f) / 0.11f));
            // Between 0.34 and 0.45 s this overrides the curve above, easing from 0.96 back to 1.
            if (popYas >= 0.34f && popYas < 0.45f) po = Mathf.Lerp(0.96f, 1f, (popYas - 0.34f) / 0.11f);
            popMiktar.rectTransform.localScale = new Vector3(po, po, 1);
            if (!float.IsNaN(popY0))
                popMiktar.rectTransform.anchoredPosition = new Vector2(popMiktar.rectTransform.anchoredPosition.x, popY0 + (1f - son) * 34f);
            if (popKalan <= 0f) {
                popYas = -1f;
                popMiktarG.alpha = 0; popAdG.alpha = 0;
                // When a pop ends, the next queued one starts immediately.
                if (popSira.Count > 0) { var s = popSira.Dequeue(); PopGoster(s.miktar, s.ad, s.ekleme); }
            }
        } else { popMiktarG.alpha = 0; popAdG.alpha = 0; }

        // Pırtlayan sayılar: yukarı süzülüp söner.
        for (int i = 0; i < SN; i++) {
            if (sayiT[i] < 0) continue;
            sayiT[i] += dt;
            float u = sayiT[i] / 1.1f;
            // Ease-out over 1.1 s: the number rises 130 units, fastest at the start.
            float e = 1f - (1f - u) * (1f - u);
            sayilar[i].rectTransform.anchoredPosition = sayiP[i] + new Vector2(0, e * 130f);
            // Pops from 0.6 to 1.15 in 0.12 s, then settles to 1 by 0.32 s, before the size
            // multiplier is applied.
            float so = sayiT[i] < 0.12f ? Mathf.Lerp(0.6f, 1.15f, sayiT[i] / 0.12f) : Mathf.Lerp(1.15f, 1f, Mathf.Clamp01((sayiT[i] - 0.12f) / 0.2f));
            sayilar[i].rectTransform.localScale = new Vector3(so, so, 1) * sayiO[i];
            // Alpha stays full for the first two thirds of the life and then falls to 0 by 1.1 s.
            var renk = sayilar[i].color; renk.a = Mathf.Clamp01((1f - u) * 3f); sayilar[i].color = renk;
            if (u >= 1f) { sayilar[i].enabled = false; sayiT[i] = -1f; }
        }

        if (winT > 0) {
            winT = Mathf.Max(0, winT - dt);
            // The scale bulges up to 25% and returns to 1 as winT reaches 0.
            float wo = 1f + 0.25f * Mathf.Sin(winT / 1.2f * Mathf.PI);
            winKok.localScale = new Vector3(wo, wo, 1);
        }
        if (hizPanel.gameObject.activeSelf) {
            // A steady 3.5% pulse while the speed chip is visible, on unscaled time.
            float ho = 1f + 0.035f * Mathf.Sin(Time.unscaledTime * 6.5f);
            hizPanel.rectTransform.localScale = new Vector3(ho, ho, 1);
        }
        // The announcement uses the uncapped or capture delta, so its 2.4 s span follows real time
        // even across a long frame.
        if (biGrup) BuyukIsimKare(kayitDt);
        // Fades toward 0 when the flag is off or the HUD is hidden, and toward 1 otherwise.
        if (otoGrup) otoGrup.alpha = Mathf.MoveTowards(otoGrup.alpha, !otoAcik || hudGizli ? 0 : 1, Time.unscaledDeltaTime * 4f);
        DestekKare(dt);
        ZaferKare(dt);
        KameraAlaniKare(sinirliDt);
        if (sayim != null) sayim.Kare(sinirliDt, hudGizli);
        if (kenar != null) kenar.Kare(sinirliDt, hudGizli);
        KartKare(dt);
        // Pulls the current balance each frame; the marker eases toward it.
        if (rekIsaret) RekabetGoster(Rekabet.Denge, dt);
        for (int i = 0; i < 3; i++) KartopuKare(i, dt);
    }

    /// <summary>
    /// Plays one snowball slot: a 0.28 s flight of the ball, then a splat that sags, squashes and
    /// fades until 2.8 s after impact.
    /// </summary>
    void KartopuKare(int i, float dt) {
        if (kartopuT[i] < 0) return;
        kartopuT[i] += dt;
        var top = kartopuTop[i];
        var leke = kartopu[i];
        if (kartopuT[i] < 0.28f) {   // uçuş: top büyüyerek hedefe gelir
            float e = kartopuT[i] / 0.28f;
            top.enabled = true; leke.enabled = false;
            // The ball rises from 140 units below the target and arrives exactly on it at 0.28 s.
            top.rectTransform.anchoredPosition = kartopuHedef[i] + new Vector2(0, (1 - e) * -140);
            // Quadratic growth from 30 to 260 units, so the ball seems to approach faster near the
            // end.
            float boy = Mathf.Lerp(30f, 260f, e * e);
            top.rectTransform.sizeDelta = new Vector2(boy, boy);
        } else {   // çarpış: kartopu ses ile belirir, sarkar, sonra erir
            // The splat image is disabled during flight, so the impact sound and the random tilt
            // of up to 25 degrees happen once per throw.
            if (!leke.enabled) { leke.enabled = true;
                Oyun.O.ses.Cal(Oyun.O.ses.kartopu, 0.9f, Random.Range(0.92f, 1.06f));
                leke.rectTransform.localRotation = Quaternion.Euler(0, 0, Random.Range(-25f, 25f)); }
            top.enabled = false;
            float t = kartopuT[i] - 0.28f;
            // Slides 18 units per second for 2 s, then falls with growing speed: at 2.5 s after
            // impact it is 36 + 0.25 × 900 = 261 units down.
            float sarkma = t < 2f ? t * 18f : 36f + (t - 2f) * (t - 2f) * 900f;
            leke.rectTransform.anchoredPosition = kartopuHedef[i] + new Vector2(0, -sarkma);
            float ez = t < 0.12f ? Mathf.Lerp(0.82f, 1.04f, t / 0.12f) : Mathf.Lerp(1.04f, 1f, Mathf.Clamp01((t - 0.12f) / 0.2f));
            // The y scale is the inverse of the x scale, so the squash keeps the splat's area.
            leke.rectTransform.localScale = new Vector3(ez, 1f / ez, 1);
            // Fully opaque for 2 s, then fades out over 0.8 s.
            float a = t < 2f ? 1 : Mathf.Clamp01(1 - (t - 2f) / 0.8f);
            leke.color = new Color(1, 1, 1, a);
            // After 2.8 s the slot is freed for the next throw.
            if (t > 2.8f) { leke.enabled = false; kartopuT[i] = -1f; }
        }
    }
}
