/*
 * Builds and runs a full-screen settings and main menu drawn over the game's canvas, all from code
 * at runtime. Kur creates every panel, button, slider and the code field once; each control writes
 * straight into the shared Ayarlar.V settings and calls Ayarlar.Kaydet, then Yenile rewrites all
 * the dynamic labels from those settings. Only one panel is active at a time (Goster), and the
 * sub-panels return to the settings panel or the main panel. Opening the menu after the game has
 * started freezes Time.timeScale and pauses audio, and Kapat always restores both. Some settings
 * only mark a rebuild, which Geri carries out when leaving the settings panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.InputSystem.UI;

/// <summary>
/// Basit ayarlar menüsü. Açıkken oyun duraklar (Time.timeScale = 0).
/// Kapatmak için Esc kullanılır.
/// </summary>
public class Menu : MonoBehaviour
{
    /// <summary>
    /// True between Ac and Kapat; Update, Esc and PanelGoster all check it before acting.
    /// </summary>
    public bool Acik { get; private set; }

    const float W = 1080f;
    const float H = 1920f;

    bool oyunBasladi;
    RectTransform kok;       // Panellerin bulunduğu üst kısım (oyunla üst üste)
    RectTransform ana, ayar, emek, kontrolP, oynanisP, kodP, sesP;
    InputField kodGiris;
    Text kodDurum, kodSurum;
    Font yazi;
    Text btnBasla, tKamera, tSusler, tKar, tFps, tDuzen, tWin, tKontrol, tHassas, tSallanti, tEfekt, tYayin, tOto, tIsik, tTablo, tSayim, tRozet;
    GameObject btnYeniden;
    RectTransform[] anaDugmeler;
    Slider sGenel, sOrtam, sMuzik, sEfekt, sSpiker;

    /// <summary>
    /// Set by toggles whose effect needs the scene rebuilt (camera area, decorations, layout,
    /// light). Geri consumes it and calls Oyun.YenidenKur instead of simply returning to the main
    /// panel.
    /// </summary>
    bool yenidenKurGerekli;
    /// <summary>
    /// Countdown in unscaled seconds until the next refresh of the code status text while the code
    /// panel is open.
    /// </summary>
    float kodYenile;

    /// <summary>
    /// Must be called once before any other member, because every panel and label field is assigned
    /// here. f is the font for all texts, acik says whether to start open, and basladi whether a
    /// round is already running, which decides whether opening pauses the game.
    /// </summary>
    public void Kur(Canvas tuval, Font f, bool acik, bool basladi)
    {
        yazi = f;
        oyunBasladi = basladi;

        // UI clicks and keyboard navigation need an EventSystem. One is created only when the
        // scene has none, and it is parented under this object.
        if (!FindAnyObjectByType<EventSystem>())
        {
            GameObject es = new GameObject("EventSystem");
            es.AddComponent<EventSystem>();
            // AssignDefaultActions gives the new Input System UI module its built-in navigate,
            // submit and click actions, so no action asset is required.
            es.AddComponent<InputSystemUIInputModule>().AssignDefaultActions();
            es.transform.SetParent(transform, false);
        }
        // Without a GraphicRaycaster on the canvas, pointer clicks would never reach the buttons
        // built below.
        if (!tuval.GetComponent<GraphicRaycaster>()) tuval.gameObject.AddComponent<GraphicRaycaster>();

        // The root stretches over the whole canvas with a translucent dark image, which also
        // catches clicks meant for the game behind it. Hiding this one object hides every panel at
        // once.
        kok = new GameObject("Menu").AddComponent<RectTransform>();
        kok.SetParent(tuval.transform, false);
        kok.anchorMin = Vector2.zero; kok.anchorMax = Vector2.one;
        kok.offsetMin = kok.offsetMax = Vector2.zero;
        kok.gameObject.AddComponent<Image>().color = new Color(0.01f, 0.02f, 0.05f, 0.72f);

        ana = Panel("Ana");
        Yazi(ana, "KAR KÜREME", 300, 112, new Color(1f, 0.95f, 0.85f));
        if (Ayarlar.V.yilbasiOzelYazisi) Yazi(ana, "Yılbaşı Özel", 420, 42, new Color(0.72f, 0.87f, 1f));
        // Dugme returns the label Text, not the button. btnBasla is kept so Yenile can switch its
        // text between BAŞLA and DEVAM.
        btnBasla = Dugme(ana, "BAŞLA", 560, () => Basla());
        // The button game object, the label's parent, is stored so Yenile can hide the whole
        // restart button before a round has started.
        btnYeniden = Dugme(ana, "YENİDEN BAŞLAT", 690, () => { Kapat(); Oyun.O.YeniTurBaslat(); }).transform.parent.gameObject;
        // The y values given here are overwritten by Yenile, which restacks the active entries 130
        // units apart starting at 560, so two entries sharing 885 do not overlap.
        anaDugmeler = new[]
        {
            (RectTransform)btnBasla.transform.parent,
            (RectTransform)btnYeniden.transform,
            (RectTransform)Dugme(ana, "AYARLAR", 820, () => Goster(ayar)).transform.parent,
            (RectTransform)Dugme(ana, "OYUN KODU", 885, () => Goster(kodP)).transform.parent,
            (RectTransform)Dugme(ana, "HEDİYE LİSTESİ PENCERESİ", 885, () => HediyePenceresi.Ac(), 640f, 112f, 44).transform.parent,
            (RectTransform)Dugme(ana, "EMEĞİ GEÇENLER", 950, () => Goster(emek)).transform.parent,
            (RectTransform)Dugme(ana, "ÇIKIŞ", 1080, () => Cikis()).transform.parent,
        };

        //Ayarlar
        ayar = Panel("Ayarlar");
        Yazi(ayar, "AYARLAR", 300, 84, new Color(1f, 0.95f, 0.85f));
        // The slider applies the master volume to AudioListener at once and saves on every change
        // while dragging.
        sGenel = Kaydirac(ayar, "Genel ses", 420, Ayarlar.V.ses, v =>
        {
            Ayarlar.V.ses = v;
            AudioListener.volume = v;
            Ayarlar.Kaydet();
        });
        Dugme(ayar, "SES AYARLARI", 545, () => Goster(sesP), 680, 72, 36);
        // Toggle labels start empty and get their text from Yenile, which also runs after each
        // click so the label shows the new state.
        tKamera = Dugme(ayar, "", 630, () =>
        {
            Ayarlar.V.kameraAlani = !Ayarlar.V.kameraAlani;
            yenidenKurGerekli = true;
            Ayarlar.Kaydet();
            Yenile();
        }, 680, 72, 36);
        tSusler = Dugme(ayar, "", 712, () =>
        {
            Ayarlar.V.yilbasiSusleri = !Ayarlar.V.yilbasiSusleri;
            yenidenKurGerekli = true;
            Ayarlar.Kaydet();
            Yenile();
        }, 680, 72, 36);
        // Steps the starting snow amount forward through karSecenek, wrapping at the end.
        tKar = Dugme(ayar, "", 794, () => KarDegistir(+1), 680, 72, 34);
        tFps = Dugme(ayar, "", 876, () =>
        {
            // Any stored value other than 30 switches to 30, so the limit only ever alternates
            // between 30 and 60 after the first click.
            Ayarlar.V.fpsSiniri = Ayarlar.V.fpsSiniri == 30 ? 60 : 30;
            Ayarlar.FpsUygula(); Ayarlar.Kaydet(); Yenile();
        }, 680, 72, 36);
        tDuzen = Dugme(ayar, "", 958, () =>
        {
            // Only the exact string "Ayrıntılı" switches to "Sade"; any other stored value becomes
            // "Ayrıntılı".
            Ayarlar.V.ekranDuzeni = Ayarlar.V.ekranDuzeni == "Ayrıntılı" ? "Sade" : "Ayrıntılı";
            yenidenKurGerekli = true;
            Ayarlar.Kaydet(); Yenile();
        }, 680, 72, 36);
        // Cycles the win target through the fixed list. IndexOf returns -1 for a value outside the
        // list, which wraps to index 0. For example 10 is at index 2, so the next is 20, and 50 at
        // index 4 wraps to 3.
        tWin = Dugme(ayar, "", 1040, () =>
        {
            int[] c = { 3, 5, 10, 20, 50 };
            int i = System.Array.IndexOf(c, Ayarlar.V.winHedef);
            Ayarlar.V.winHedef = c[(i + 1) % c.Length];
            Ayarlar.Kaydet();
            // The HUD win counter is redrawn at once with the new target, but only when the game
            // and its UI exist.
            if (Oyun.O && Oyun.O.ui) Oyun.O.ui.Win(Oyun.O.win, Ayarlar.V.winHedef, false);
            Yenile();
        }, 680, 72, 36);
        Dugme(ayar, "OYNANIŞ", 1122, () => Goster(oynanisP), 680, 72, 36);
        Dugme(ayar, "KONTROL VE GÖRÜNTÜ", 1204, () => Goster(kontrolP), 680, 72, 36);
        Dugme(ayar, "GERİ", 1297, () => Geri(), 420, 86, 44);

        //Oynanış (otomatik sürüş, sayım, rozet)
        oynanisP = Panel("Oynanis");
        Yazi(oynanisP, "OYNANIŞ", 300, 72, new Color(1f, 0.95f, 0.85f));
        // Adding c.Length before the modulo keeps the index non-negative. An unknown value gives
        // (-1 + 1 + 3) % 3 = 0, so it becomes "birakinca".
        tOto = Dugme(oynanisP, "", 440, () =>
        {
            string[] c = { "birakinca", "hep", "kapali" };
            int i = System.Array.IndexOf(c, Ayarlar.V.otomatikSurus);
            Ayarlar.V.otomatikSurus = c[(i + 1 + c.Length) % c.Length]; Ayarlar.Kaydet(); Yenile();
        }, 760, 80, 34);
        Yazi(oynanisP, "Yorumlara bakarken ya da ara verirken oyun durmaz.", 545, 34, new Color(0.72f, 0.87f, 1f)).rectTransform.sizeDelta = new Vector2(760, 100);
        Yazi(oynanisP, "Ben bırakınca: 8 sn tuşa ve fareye dokunulmazsa başlar.\nBir tuş ya da fare hareketiyle kontrol hemen sende.", 650, 28, new Color(0.85f, 0.88f, 0.95f)).rectTransform.sizeDelta = new Vector2(780, 90);
        Yazi(oynanisP, "H tuşu: hediye tablosunu öne çıkarır (Kısa ayarında 8 sn).", 718, 26, new Color(0.85f, 0.88f, 0.95f)).rectTransform.sizeDelta = new Vector2(780, 40);
        // Same wrap-around cycle for the countdown seconds. An unknown value starts again at 5,
        // and 30 wraps to 5.
        tSayim = Dugme(oynanisP, "", 800, () =>
        {
            int[] c = { 5, 10, 15, 20, 30 };
            int i = System.Array.IndexOf(c, Ayarlar.V.geriSayimSn);
            Ayarlar.V.geriSayimSn = c[(i + 1 + c.Length) % c.Length]; Ayarlar.Kaydet(); Yenile();
        }, 760, 80, 36);
        tRozet = Dugme(oynanisP, "", 890, () => { Ayarlar.V.zaferRozeti = !Ayarlar.V.zaferRozeti; Ayarlar.Kaydet(); Yenile(); }, 760, 80, 36);
        // Resets the win count to 0 and the round to 1. Yenile then shows the new numbers on the
        // badge label.
        Dugme(oynanisP, "ZAFER SAYACINI SIFIRLA", 980, () => { Ayarlar.V.zafer = 0; Ayarlar.V.tur = 1; Ayarlar.Kaydet(); Yenile(); }, 760, 80, 34);
        Dugme(oynanisP, "GERİ", 1080, () => Goster(ayar), 420, 86, 44);

        //Ses seçenekleri
        sesP = Panel("Ses");
        Yazi(sesP, "SES AYARLARI", 300, 72, new Color(1f, 0.95f, 0.85f));
        // The four channel sliders only store and save their values; nothing here applies them to
        // audio sources.
        sMuzik = Kaydirac(sesP, "Müzik", 430, Ayarlar.V.muzikSes, v => { Ayarlar.V.muzikSes = v; Ayarlar.Kaydet(); });
        sEfekt = Kaydirac(sesP, "Efekt", 550, Ayarlar.V.efektSes, v => { Ayarlar.V.efektSes = v; Ayarlar.Kaydet(); });
        sOrtam = Kaydirac(sesP, "Ortam (rüzgâr, kar)", 670, Ayarlar.V.ortamSes, v => { Ayarlar.V.ortamSes = v; Ayarlar.Kaydet(); });
        sSpiker = Kaydirac(sesP, "Spiker", 790, Ayarlar.V.spikerSes, v => { Ayarlar.V.spikerSes = v; Ayarlar.Kaydet(); });
        Yazi(sesP, "Spiker konuşurken diğer sesler kendiliğinden kısılır.", 905, 26, new Color(0.85f, 0.88f, 0.95f)).rectTransform.sizeDelta = new Vector2(780, 40);
        Dugme(sesP, "GERİ", 1000, () => Goster(ayar), 420, 86, 44);

        //Kontrol ve görünüm
        kontrolP = Panel("Kontrol");
        Yazi(kontrolP, "KONTROL VE GÖRÜNTÜ", 300, 64, new Color(1f, 0.95f, 0.85f));
        tKontrol = Dugme(kontrolP, "", 440, () =>
        {
            // Only "Klavye" switches to "Fare"; any other value becomes "Klavye".
            Ayarlar.V.kontrol = Ayarlar.V.kontrol == "Klavye" ? "Fare" : "Klavye";
            Ayarlar.Kaydet();
            Yenile();
        }, 760, 80, 34);
        // Finds the current sensitivity among five levels with a 0.005 tolerance, because float
        // settings may not match exactly, then moves to the next level with wrap-around. A value
        // matching none leaves i at 0, so the next level is 0.09. For example 0.16 is at index 3,
        // so the next is 0.22, and 0.22 wraps to 0.06.
        tHassas = Dugme(kontrolP, "", 540, () =>
        {
            float[] seviyeler = { 0.06f, 0.09f, 0.12f, 0.16f, 0.22f };
            int i = 0;
            for (int k = 0; k < seviyeler.Length; k++)
                if (Mathf.Abs(seviyeler[k] - Ayarlar.V.fareHassasiyet) < 0.005f) i = k;
            Ayarlar.V.fareHassasiyet = seviyeler[(i + 1) % seviyeler.Length];
            Ayarlar.Kaydet();
            Yenile();
        }, 760, 80, 36);
        tSallanti = Dugme(kontrolP, "", 640, () =>
        {
            Ayarlar.V.kameraSallanti = !Ayarlar.V.kameraSallanti;
            Ayarlar.Kaydet();
            Yenile();
        }, 760, 80, 36);
        tEfekt = Dugme(kontrolP, "", 740, () =>
        {
            Ayarlar.V.efekt = Ayarlar.V.efekt == "Az" ? "Tam" : "Az";
            Ayarlar.Kaydet();
            Yenile();
        }, 760, 80, 36);
        tYayin = Dugme(kontrolP, "", 840, () =>
        {
            // Toggles between full 1080x1920 output and "otomatik". Any other stored value becomes
            // "1080x1920_tam". The window is changed at once via PencereUygula.
            Ayarlar.V.pencere = Ayarlar.V.pencere == "1080x1920_tam" ? "otomatik" : "1080x1920_tam";
            Ayarlar.Kaydet();
            Ayarlar.PencereUygula(Ayarlar.V.pencere);
            Yenile();
        }, 760, 80, 34);
        // Light presets cycle Aksamustu, Gece, Gunduz. Changing one needs a scene rebuild, so the
        // rebuild flag is set.
        tIsik = Dugme(kontrolP, "", 940, () =>
        {
            string[] c = { "Aksamustu", "Gece", "Gunduz" };
            int i = System.Array.IndexOf(c, Ayarlar.V.isik);
            Ayarlar.V.isik = c[(i + 1 + c.Length) % c.Length]; yenidenKurGerekli = true;
            Ayarlar.Kaydet();
            Yenile();
        }, 760, 80, 36);
        // Cycles the gift table mode Kenar, Kisa, Kapali; an unknown value becomes Kenar.
        tTablo = Dugme(kontrolP, "", 1040, () =>
        {
            string[] c = { "Kenar", "Kisa", "Kapali" };
            int i = System.Array.IndexOf(c, Ayarlar.V.hediyeTablosu);
            Ayarlar.V.hediyeTablosu = c[(i + 1 + c.Length) % c.Length];
            Ayarlar.Kaydet();
            Yenile();
        }, 760, 80, 36);
        Dugme(kontrolP, "GERİ", 1150, () => Goster(ayar), 420, 86, 44);

        //Oyun kodu (lisans)
        kodP = Panel("OyunKodu");
        Yazi(kodP, "OYUN KODU", 300, 72, new Color(1f, 0.95f, 0.85f));
        Yazi(kodP, "Oyun kodu e-postada (ör. KR-ABCD-1234)", 400, 32, new Color(0.72f, 0.87f, 1f));
        // The field starts with the saved code, or empty when none is stored.
        kodGiris = KodAlani(kodP, 490);
        Dugme(kodP, "KAYDET VE BAĞLAN", 600, () =>
        {
            //Kodu küçük-büyük harfe bakmadan düzelt, kutuda da göster
            Ayarlar.V.baglantiKodu = Baglanti.KodDuzelt(kodGiris.text);
            // The normalized code is written back into the field so the player sees exactly what
            // was saved.
            kodGiris.text = Ayarlar.V.baglantiKodu;
            Ayarlar.Kaydet();
            // The connection is restarted only if its instance exists, so the new code is used at
            // once.
            if (Baglanti.I) Baglanti.I.YenidenBasla();
        }, 640, 96, 44);
        // Status text under the field; Yenile fills it from the connection state and Update
        // refreshes it while the panel is open.
        kodDurum = Yazi(kodP, "", 710, 30, Color.white);
        kodDurum.rectTransform.sizeDelta = new Vector2(820, 120);
        Dugme(kodP, "SATIN AL", 830, () =>
        {
            if (Baglanti.I) Baglanti.I.SatinAl();
            else Application.OpenURL("https://studio.example/fiyatlar");
        }, 420, 80, 36);
        // Shows the version line, or a new-version notice, and opens the download page through the
        // connection when clicked.
        kodSurum = Dugme(kodP, "", 925, () =>
        {
            if (Baglanti.I) Baglanti.I.IndirmeSayfasi();
        }, 560, 76, 32);
        Dugme(kodP, "GERİ", 1030, () => Goster(ana), 420, 86, 44);

        //Emeği geçenler
        emek = Panel("Emek");
        Yazi(emek, "EMEĞİ GEÇENLER", 300, 72, new Color(1f, 0.95f, 0.85f));
        Yazi(emek,
            "Yapım: Örnek Stüdyo\n\nDokular, sokak lambası ve örtülü araba:\nPoly Haven (CC0) — cobblestone_square, snow_01,\nbrick_wall_006, white_plaster_02, brown_planks_05,\ngranite_tile, street_lamp_01, covered_car\n\nYazı tipleri: Paytone One — Vernon Adams,\nLilita One — Juan Montoreano (SIL Open Font License 1.1)\n\nKar itici, ağaç, süsler, mahalle, evler,\narabalar, sesler ve efektler: Örnek Stüdyo\n\nMotor: Unity",
            640, 34, Color.white).rectTransform.sizeDelta = new Vector2(853.2f, 560);
        Dugme(emek, "GERİ", 1100, () => Goster(ana), 420, 96, 46);

        // All labels must be filled before the menu is first shown.
        Yenile();
        // When starting closed, only the root is hidden. Kapat is not called, so time scale, audio
        // and the HUD are left untouched.
        if (acik) Ac(); else { kok.gameObject.SetActive(false); Acik = false; }
    }

    // --- Küçük arayüz yardımcıları ---

    //Paneller oyunla aynı uzayı paylaşır; kendi kapsayıcısında önde durur.
    RectTransform Panel(string ad)
    {
        // Each panel stretches over the whole root. Children are then placed against its top edge
        // by distance from the top.
        RectTransform r = new GameObject(ad).AddComponent<RectTransform>();
        r.SetParent(kok, false);
        r.anchorMin = Vector2.zero; r.anchorMax = Vector2.one;
        r.offsetMin = r.offsetMax = Vector2.zero;
        return r;
    }

    /// <summary>
    /// Places a centered label y units below the panel top. Its height is 1.4 times the font size,
    /// wrapping to 780 wide and overflowing vertically. Raycasts are off, so labels never block
    /// clicks on the controls behind them.
    /// </summary>
    Text Yazi(RectTransform p, string m, float y, int boy, Color c)
    {
        Text t = new GameObject("Yazi").AddComponent<Text>();
        t.transform.SetParent(p, false);
        t.font = yazi; t.fontSize = boy; t.fontStyle = Arayuz.Stil; t.color = c; t.text = m;
        t.alignment = TextAnchor.MiddleCenter;
        t.horizontalOverflow = HorizontalWrapMode.Wrap;
        t.verticalOverflow = VerticalWrapMode.Overflow;
        t.raycastTarget = false;
        RectTransform rt = t.rectTransform;
        rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 1);
        rt.pivot = new Vector2(0.5f, 0.5f);
        // The -16.2 horizontal offset is shared by every labeled element here, so all panel
        // content stays on one vertical axis.
        rt.anchoredPosition = new Vector2(-16.2f, -y);
        rt.sizeDelta = new Vector2(780, boy * 1.4f);
        //Başlık yazılarına süs, köşe ve sert gölge
        if (boy >= 64)
        {
            // Sizes 64 and above count as titles and get the decorated style plus a hat-shaped
            // ornament. Its width follows the rendered text width plus a margin, capped at 760.
            Gorunum.Suslu(t, Color.white, Gorunum.BuzAlt, Gorunum.Lacivert, boy / 13f, boy / 10f, 0.55f);
            Gorunum.SapkaEkle(t, Mathf.Min(760f, t.preferredWidth * 1.04f + 24), boy * 0.34f, boy * 0.56f);
        }
        else
            Gorunum.Suslu(t, Color.white, Color.white, Gorunum.Lacivert, Mathf.Max(2.5f, boy / 14f), boy / 12f, 0.5f);
        return t;
    }

    /// <summary>
    /// Creates a sliced-sprite button centered y units below the panel top, with a label that
    /// auto-fits between 24 and boy. It returns the label. Callers reach the button through its
    /// parent, and Yenile sets the text on many of them.
    /// </summary>
    Text Dugme(RectTransform p, string m, float y, System.Action tik, float gen = 640, float yuk = 112, int boy = 52)
    {
        Image ar = new GameObject("Dugme").AddComponent<Image>();
        ar.transform.SetParent(p, false);
        ar.sprite = Gorunum.Dugme(); ar.type = Image.Type.Sliced; ar.color = Color.white;
        RectTransform rt = ar.rectTransform;
        rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 1);
        rt.pivot = new Vector2(0.5f, 0.5f);
        rt.anchoredPosition = new Vector2(-16.2f, -y);
        rt.sizeDelta = new Vector2(gen, yuk);
        Button b = ar.gameObject.AddComponent<Button>();
        Vurgu(b, new Color(0.16f, 0.42f, 0.8f, 1f));
        ar.gameObject.AddComponent<DugmeVurgu>();
        // tRef is assigned only after the label exists. The click log therefore reads the label's
        // current text, which Yenile may have changed, and falls back to the original string m.
        Text tRef = null;
        // Every click is logged before its action runs.
        b.onClick.AddListener(() => { Gunluk.Yaz("Menu tik: " + (tRef ? tRef.text : m)); tik(); });
        Text t = new GameObject("Yazi").AddComponent<Text>();
        t.transform.SetParent(ar.transform, false);
        t.font = yazi; t.fontSize = boy; t.fontStyle = Arayuz.Stil; t.color = Color.white; t.text = m;
        t.alignment = TextAnchor.MiddleCenter; tRef = t;
        t.horizontalOverflow = HorizontalWrapMode.Wrap;
        t.verticalOverflow = VerticalWrapMode.Overflow;
        t.raycastTarget = false;
        t.resizeTextForBestFit = true;
        t.resizeTextMaxSize = boy; t.resizeTextMinSize = 24;
        RectTransform r = t.rectTransform;
        r.anchorMin = Vector2.zero; r.anchorMax = Vector2.one;
        r.offsetMin = new Vector2(20f, 6f); r.offsetMax = new Vector2(-20f, -6);
        //Üstte parlak süs, altta sert koyu gölge
        Gorunum.Suslu(t, Color.white, new Color(0.9f, 0.95f, 1f), Gorunum.Lacivert,
            Mathf.Max(2.5f, boy / 15f), boy / 14f, 0.45f);
        // The label Text is returned rather than the Button, so callers can change its text later.
        return t;
    }

    //Oyun kodu kutucuğu
    InputField KodAlani(RectTransform p, float y)
    {
        // Builds the code entry box: a light rounded background, a dark input text and a faded
        // placeholder, all stretched inside it with 20 by 6 padding.
        Image kutu = new GameObject("KodAlani").AddComponent<Image>();
        kutu.transform.SetParent(p, false);
        kutu.sprite = YuvarlakSprite(); kutu.type = Image.Type.Sliced;
        kutu.color = new Color(0.92f, 0.94f, 0.98f, 1f);
        RectTransform rt = kutu.rectTransform;
        rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 1);
        rt.pivot = new Vector2(0.5f, 0.5f);
        rt.anchoredPosition = new Vector2(-16.2f, -y);
        rt.sizeDelta = new Vector2(640, 100);

        Text gir = new GameObject("Yazi").AddComponent<Text>();
        gir.transform.SetParent(kutu.transform, false);
        gir.font = yazi; gir.fontSize = 52; gir.fontStyle = Arayuz.Stil; gir.color = new Color(0.05f, 0.07f, 0.12f);
        // Rich text is off, so markup typed into the code shows as plain characters.
        gir.alignment = TextAnchor.MiddleCenter; gir.supportRichText = false;
        RectTransform r1 = gir.rectTransform;
        r1.anchorMin = Vector2.zero; r1.anchorMax = Vector2.one;
        r1.offsetMin = new Vector2(20f, 6f); r1.offsetMax = new Vector2(-20f, -6);

        Text ornek = new GameObject("Ornek").AddComponent<Text>();
        ornek.transform.SetParent(kutu.transform, false);
        ornek.font = yazi; ornek.fontSize = 44; ornek.fontStyle = Arayuz.Stil; ornek.color = new Color(0.4f, 0.45f, 0.55f, 0.8f);
        ornek.alignment = TextAnchor.MiddleCenter; ornek.text = "KR-____-____";
        RectTransform r2 = ornek.rectTransform;
        r2.anchorMin = Vector2.zero; r2.anchorMax = Vector2.one;
        r2.offsetMin = new Vector2(20f, 6f); r2.offsetMax = new Vector2(-20f, -6);

        InputField f = kutu.gameObject.AddComponent<InputField>();
        // The input is one line and at most 16 characters.
        f.textComponent = gir; f.placeholder = ornek; f.characterLimit = 16; f.lineType = InputField.LineType.SingleLine;
        f.text = Ayarlar.V.baglantiKodu ?? "";
        Vurgu(f, new Color(0.92f, 0.94f, 0.98f, 1f));
        return f;
    }

    //Kaydırgaç: değer soldan sağa artar.
    Slider Kaydirac(RectTransform p, string ad, float y, float deger, System.Action<float> degisti)
    {
        // The caption sits 60 units above the slider track: it is placed at y - 30 and the track
        // at y + 30 below the top.
        Yazi(p, ad, y - 30, 34, new Color(0.72f, 0.87f, 1f));

        // This local kok is the slider's own root and is separate from the menu root field of the
        // same name.
        RectTransform kok = new GameObject("Kaydirac").AddComponent<RectTransform>();
        kok.SetParent(p, false);
        kok.anchorMin = kok.anchorMax = new Vector2(0.5f, 1);
        kok.pivot = new Vector2(0.5f, 0.5f);
        kok.anchoredPosition = new Vector2(-16.2f, -y - 30);
        kok.sizeDelta = new Vector2(600, 30);

        Image zemin = new GameObject("Zemin").AddComponent<Image>();
        zemin.transform.SetParent(kok, false);
        zemin.sprite = YuvarlakSprite(); zemin.type = Image.Type.Sliced;
        zemin.color = new Color(0.08f, 0.14f, 0.26f, 0.92f);
        Doldur(zemin.rectTransform);

        RectTransform dolguAlan = new GameObject("DolguAlan").AddComponent<RectTransform>();
        dolguAlan.SetParent(kok, false); Doldur(dolguAlan);
        dolguAlan.offsetMin = new Vector2(8, 8); dolguAlan.offsetMax = new Vector2(-8, -8);
        Image dolgu = new GameObject("Dolgu").AddComponent<Image>();
        dolgu.transform.SetParent(dolguAlan, false);
        dolgu.sprite = YuvarlakSprite(); dolgu.type = Image.Type.Sliced;
        dolgu.color = new Color(0.55f, 0.8f, 1f);
        Doldur(dolgu.rectTransform);

        RectTransform tutamakAlan = new GameObject("TutamakAlan").AddComponent<RectTransform>();
        tutamakAlan.SetParent(kok, false); Doldur(tutamakAlan);
        // The handle area is inset 18 units on each side, so the 40-wide handle stays inside the
        // track at 0 and at 1.
        tutamakAlan.offsetMin = new Vector2(18, 0); tutamakAlan.offsetMax = new Vector2(-18, 0);
        Image tutamak = new GameObject("Tutamak").AddComponent<Image>();
        tutamak.transform.SetParent(tutamakAlan, false);
        tutamak.sprite = YuvarlakSprite(); tutamak.type = Image.Type.Sliced;
        tutamak.color = Color.white;
        tutamak.rectTransform.sizeDelta = new Vector2(40, 46);

        Slider k = kok.gameObject.AddComponent<Slider>();
        k.fillRect = dolgu.rectTransform; k.handleRect = tutamak.rectTransform;
        k.targetGraphic = tutamak; k.direction = Slider.Direction.LeftToRight;
        // The range is 0 to 1, and the start value is clamped into it before the listener is
        // attached, so building the slider does not trigger a save.
        k.minValue = 0; k.maxValue = 1; k.value = Mathf.Clamp01(deger);
        Vurgu(k, Color.white);
        kok.gameObject.AddComponent<DugmeVurgu>();
        // Every value change, including while dragging, goes to the caller's callback.
        k.onValueChanged.AddListener(v => degisti(v));
        return k;
    }

    /// <summary>
    /// Makes a rect fill its parent exactly, with zero offsets.
    /// </summary>
    static void Doldur(RectTransform r)
    {
        r.anchorMin = Vector2.zero; r.anchorMax = Vector2.one;
        r.offsetMin = r.offsetMax = Vector2.zero;
    }

    //Yumuşak köşeli beyaz sprite (renk/dolgu işini oyun yapar). Tek seferlik önbellek.
    static Sprite sp;
    /// <summary>
    /// Creates, once, a 64×64 white rounded-rectangle texture with a corner radius of 26 and
    /// returns it as a 9-sliced sprite with 28-pixel borders, so it stretches to any size without
    /// distorting the corners. The result is cached in the static sp. The Unity null check rebuilds
    /// it if the sprite has been destroyed.
    /// </summary>
    static Sprite YuvarlakSprite()
    {
        if (sp) return sp;
        int n = 64; float yaricap = 26;
        var t = new Texture2D(n, n, TextureFormat.RGBA32, false) { filterMode = FilterMode.Bilinear, wrapMode = TextureWrapMode.Clamp, name = "MenuKose" };
        var renk = new Color32[n * n];
        for (int y = 0; y < n; y++)
            for (int x = 0; x < n; x++)
            {
                // dx and dy are how far the pixel center lies outside the inner square [26, 38] on
                // each axis. Inside that square both are 0, so d is 0.
                float dx = Mathf.Max(0, Mathf.Max(yaricap - x - 0.5f, x + 0.5f - (n - yaricap)));
                float dy = Mathf.Max(0, Mathf.Max(yaricap - y - 0.5f, y + 0.5f - (n - yaricap)));
                float d = Mathf.Sqrt(dx * dx + dy * dy);
                // Pixels within 3 units of the rounded edge (d > 23) are tinted bluish-gray as a
                // rim; the rest are white.
                byte g = (byte)(d > yaricap - 3f ? 200 : 255);
                // Alpha fades over one pixel at the corner edge: d = 26 gives 0.5 alpha, and d ≥
                // 26.5 is fully transparent.
                renk[y * n + x] = new Color32(g, g, 255, (byte)(Mathf.Clamp01(yaricap - d + 0.5f) * 255));
            }
        t.SetPixels32(renk); t.Apply();
        return sp = Sprite.Create(t, new Rect(0, 0, n, n), new Vector2(0.5f, 0.5f), 100f, 0,
            SpriteMeshType.FullRect, new Vector4(28, 28, 28, 28));
    }

    /// <summary>
    /// Starting snow choices in kilograms, stepped through by KarDegistir.
    /// </summary>
    static readonly long[] karSecenek = { 1000000, 2000000, 3000000, 5000000, 10000000, 25000000 };

    /// <summary>
    /// Steps the starting snow by yon choices with wrap-around. A stored amount not in the list is
    /// treated as index 2. For example, an unknown value with yon +1 gives index 3, 5,000,000, and
    /// 25,000,000 with +1 wraps to 1,000,000.
    /// </summary>
    void KarDegistir(int yon)
    {
        int i = System.Array.IndexOf(karSecenek, Ayarlar.V.baslangicKarKg);
        if (i < 0) i = 2;
        i = (i + yon + karSecenek.Length) % karSecenek.Length;
        Ayarlar.V.baslangicKarKg = karSecenek[i];
        Ayarlar.Kaydet();
        Yenile();
    }

    /// <summary>
    /// Rewrites every dynamic label from the current settings and connection state, restacks the
    /// main buttons and refits the glass backing of each panel. Every toggle calls it after
    /// changing a setting, and Goster calls it when showing the main or code panel.
    /// </summary>
    void Yenile()
    {
        AyarVeri a = Ayarlar.V;
        // The size tag makes the second line smaller. Best fit is turned off for this button and
        // the font set to 32 so the two-line text keeps fixed sizes.
        tKamera.text = "Kamera alanı: " + (a.kameraAlani ? "AÇIK" : "KAPALI")
            + "\n<size=21>LIVE Studio'da kameranızı üst kısma koymak için</size>";
        tKamera.resizeTextForBestFit = false;
        tKamera.fontSize = 32;
        tKamera.lineSpacing = 0.85f;
        tSusler.text = "Yılbaşı süsleri: " + (a.yilbasiSusleri ? "AÇIK" : "KAPALI");
        tKar.text = "Başlangıç karı: " + Arayuz.Kg(a.baslangicKarKg);
        tFps.text = "FPS sınırı: " + (a.fpsSiniri == 30 ? "30" : "60");
        tDuzen.text = "Ekran düzeni: " + (a.ekranDuzeni == "Ayrıntılı" ? "AYRINTILI" : "SADE");
        tWin.text = "WIN hedefi: " + a.winHedef;
        tKontrol.text = "Kontrol: " + (a.kontrol == "Klavye" ? "KLAVYE (W/A/S/D + fare)" : "FARE (sol tık ileri)");
        // Same five levels as the sensitivity button. A value matching none of them is shown as
        // level 3/5.
        float[] seviyeler = { 0.06f, 0.09f, 0.12f, 0.16f, 0.22f };
        int sira = 2;
        for (int i = 0; i < seviyeler.Length; i++)
            if (Mathf.Abs(seviyeler[i] - a.fareHassasiyet) < 0.005f) sira = i;
        tHassas.text = "Fare hassasiyeti: " + (sira + 1) + "/5";
        tSallanti.text = "Kamera sallantısı: " + (a.kameraSallanti ? "AÇIK" : "KAPALI");
        tEfekt.text = "Efekt yoğunluğu: " + (a.efekt == "Az" ? "AZ" : "TAM");
        tIsik.text = "Işık: " + (a.isik == "Gece" ? "GECE" : a.isik == "Gunduz" ? "GÜNDÜZ" : "AKŞAMÜSTÜ");
        tTablo.text = "Hediye tablosu: " + (a.hediyeTablosu == "Kapali" ? "KAPALI" : a.hediyeTablosu == "Kisa" ? "KISA (8 sn)" : "KENAR");
        tSayim.text = "Geri sayım: " + Ayarlar.V.geriSayimSn + " sn";
        tRozet.text = "Zafer rozeti: " + (Ayarlar.V.zaferRozeti ? "AÇIK" : "KAPALI") + "  (Zafer " + Ayarlar.V.zafer + " · Tur " + Ayarlar.V.tur + ")";
        // kodDurum is null only while Kur has not yet built the code panel, so the status is
        // skipped then.
        if (kodDurum != null)
        {
            Baglanti b = Baglanti.I;
            // No connection instance shows the trial-mode text. A valid code outside demo shows
            // its message. Otherwise any message is followed by which demo mode is active, if any.
            kodDurum.text = b == null ? "Bağlantı kapalı (deneme kipi)" :
                b.KodGecerli && !b.Demo ? "Kod geçerli: " + b.KodMesaji :
                (b.KodMesaji.Length > 0 ? b.KodMesaji + "\n" : "") +
                (b.Demo ? "Şu an DEMO: sahte izleyicilerle deneme." : b.YerelDemo ? "Şu an DEMO (sunucuya bağlı değil)." : "");
            kodSurum.text = b != null && b.YeniSurum.Length > 0
                ? "Yeni sürüm var: " + b.YeniSurum + " (indir)"
                : "Sürüm " + Application.version;
        }
        tOto.text = "Otomatik sürüş: " + (a.otomatikSurus == "kapali" ? "KAPALI" :
            a.otomatikSurus == "hep" ? "HEP AÇIK" : "BEN BIRAKINCA");
        tYayin.text = "Yayın kalitesi: " + (a.pencere == "1080x1920_tam" ? "1080x1920" : "EKRANA SIĞDIR");
        btnBasla.text = oyunBasladi ? "DEVAM" : "BAŞLA";
        // Restart is only offered once a round has started. Hiding it removes it from the restack
        // below.
        btnYeniden.SetActive(oyunBasladi);
        // Only active main buttons are stacked, 130 apart from 560. Before the game starts,
        // AYARLAR moves from 820 up to 690.
        float yk = 560f;
        foreach (RectTransform rr in anaDugmeler)
        {
            if (!rr.gameObject.activeSelf) continue;
            rr.anchoredPosition = new Vector2(rr.anchoredPosition.x, -yk);
            yk += 130f;
        }

        //Camın okunaksız olmaması için: panellerin arkasına açık buz levhası
        if (ana)
            foreach (RectTransform r in new[] { ana, ayar, oynanisP, kontrolP, kodP, emek, sesP })
                if (r) CamArka(r);
    }

    /// <summary>
    /// One glass backing image per panel, created on first use and then only resized.
    /// </summary>
    readonly Dictionary<RectTransform, Image> camlar = new Dictionary<RectTransform, Image>();

    //Paneldeki öğelerin arkasına beyaz buzlu cam levhası koyar
    void CamArka(RectTransform p)
    {
        float ust = float.MinValue, alt = float.MaxValue;
        foreach (Transform ch in p)
        {
            RectTransform r = ch as RectTransform;
            if (r == null || !ch.gameObject.activeSelf || ch.name == "CamArka") continue;
            if (r.anchorMin != r.anchorMax) continue;
            ust = Mathf.Max(ust, r.anchoredPosition.y + r.sizeDelta.y / 2);
            alt = Mathf.Min(alt, r.anchoredPosition.y - r.sizeDelta.y / 2);
        }
        // A panel with no measurable child leaves the starting values crossed, so no backing is
        // created.
        if (ust <= alt) return;
        if (!camlar.TryGetValue(p, out Image cam))
        {
            cam = Gorunum.Resim(p, "CamArka", Gorunum.BuzluCam(), new Color(1, 1, 1, 0.85f), true);
            // Being the first sibling makes the backing draw behind all other children of the
            // panel.
            cam.transform.SetAsFirstSibling();
            camlar[p] = cam;
            RectTransform r = cam.rectTransform;
            r.anchorMin = r.anchorMax = new Vector2(0.5f, 1);
            r.pivot = new Vector2(0.5f, 0.5f);
        }
        RectTransform rt = cam.rectTransform;
        rt.sizeDelta = new Vector2(900f, ust - alt + 100f);
        rt.anchoredPosition = new Vector2(-16.2f, (ust + alt) / 2 + 12f);
    }

    //Düğmelere canlı geçiş
    static void Vurgu(Selectable s, Color normal)
    {
        ColorBlock cb = s.colors;
        cb.normalColor = normal;
        cb.highlightedColor = new Color(0.98f, 0.62f, 0.14f, 1f);  //üzerine gelinen
        cb.selectedColor = new Color(0.94f, 0.55f, 0.1f, 1f);      //seçili
        cb.pressedColor = new Color(1f, 0.85f, 0.4f, 1f);          //basılı an
        cb.disabledColor = new Color(0.3f, 0.3f, 0.3f, 0.6f);
        cb.colorMultiplier = 1.0f;
        cb.fadeDuration = 0.06f;
        s.colors = cb;
        //Yukarı/aşağı ile dikey gezinme
        var nav = s.navigation;
        nav.mode = Navigation.Mode.Vertical;
        s.navigation = nav;
    }

    //Görünür panelde ilk düğmeyi seçili yapar → hemen üzerinde turuncu gelir
    void IlkSec(RectTransform p)
    {
        EventSystem es = EventSystem.current;
        if (!es) return;
        foreach (Selectable s in p.GetComponentsInChildren<Selectable>())
        {
            if (s.gameObject.activeInHierarchy && s.interactable)
            {
                es.SetSelectedGameObject(s.gameObject);
                return;
            }
        }
    }

    //Şu an açık olan panel
    RectTransform AcikPanel
    {
        // Returns the first active panel in this fixed order, and the main panel when none of the
        // others is active.
        get
        {
            if (ayar.gameObject.activeSelf) return ayar;
            if (emek.gameObject.activeSelf) return emek;
            if (kontrolP.gameObject.activeSelf) return kontrolP;
            if (oynanisP.gameObject.activeSelf) return oynanisP;
            if (sesP.gameObject.activeSelf) return sesP;
            if (kodP.gameObject.activeSelf) return kodP;
            return ana;
        }
    }

    /// <summary>Esc tam bir adım geri: alt panelden önceki panele (sonra ana),
    /// ana panelden ise menüyü kapatır. (Kurallar: geri gitmek her zaman bir
    /// adım olmalı ve klavye/fare kendiliğinden menüyü kapatmamalı.)</summary>
    public void Esc()
    {
        // The three sub-panels opened from the settings panel go back to it.
        if (Acik && (AcikPanel == kontrolP || AcikPanel == oynanisP || AcikPanel == sesP))
        {
            Gunluk.Yaz("Menu tus: Esc (geri)");
            Goster(ayar);
            return;
        }
        // Other non-main panels go through Geri, which may rebuild the scene if a setting required
        // it.
        if (Acik && AcikPanel != ana)
        {
            Gunluk.Yaz("Menu tus: Esc (geri)");
            Geri();
            return;
        }
        // On the main panel, or when closed, Esc only toggles the menu after a round has started.
        // Before that it does nothing.
        if (!oyunBasladi) return;
        Gunluk.Yaz("Menu tus: Esc");
        if (Acik) Kapat(); else Ac();
    }

    /// <summary>
    /// Runs only while the menu is open. Unscaled time is used because Time.timeScale is 0 while
    /// the paused menu is shown.
    /// </summary>
    void Update()
    {
        if (!Acik) return;
        if (kodP != null && kodP.gameObject.activeSelf)
        {
            kodYenile -= Time.unscaledDeltaTime;
            if (kodYenile <= 0)
            {
                kodYenile = 0.5f;
                // Refreshes about every 0.5 s, and not while the code field has focus.
                if (kodDurum != null && !kodGiris.isFocused) Yenile();
            }
        }
        var tusTakimi = UnityEngine.InputSystem.Keyboard.current;
        EventSystem es = EventSystem.current;
        if (tusTakimi == null || !es) return;

        // Keyboard shortcuts below apply only when no visible control is selected, so Enter on a
        // selected button still clicks that button.
        GameObject sec = es.currentSelectedGameObject;
        if (sec == null || !sec.activeInHierarchy)
        {
            //Seçili düğme yokken ana panelde Enter oyunu başlatır
            if (tusTakimi.enterKey.wasPressedThisFrame || tusTakimi.numpadEnterKey.wasPressedThisFrame)
                if (AcikPanel == ana) { Gunluk.Yaz("Menu tus: Enter (Basla)"); Basla(); return; }

            // The first arrow press selects the top control instead of moving, which starts
            // keyboard navigation.
            if (tusTakimi.upArrowKey.wasPressedThisFrame || tusTakimi.downArrowKey.wasPressedThisFrame)
                IlkSec(AcikPanel);
        }
    }

    /// <summary>
    /// Activates exactly one panel and deactivates all the others, which is what AcikPanel relies
    /// on. It then refreshes the labels for the main and code panels and selects the first control.
    /// </summary>
    void Goster(RectTransform p)
    {
        ana.gameObject.SetActive(p == ana);
        ayar.gameObject.SetActive(p == ayar);
        emek.gameObject.SetActive(p == emek);
        kontrolP.gameObject.SetActive(p == kontrolP);
        oynanisP.gameObject.SetActive(p == oynanisP);
        sesP.gameObject.SetActive(p == sesP);
        kodP.gameObject.SetActive(p == kodP);
        if (p == kodP) Yenile();
        if (p == ana) Yenile();
        IlkSec(p);
    }

    void Geri()
    {
        // The flag is cleared before the rebuild so it runs only once per change. Otherwise this
        // simply returns to the main panel.
        if (yenidenKurGerekli) { yenidenKurGerekli = false; Oyun.YenidenKur(true, oyunBasladi); }
        else Goster(ana);
    }

    /// <summary>Uzak kumanda: menüyü istenen panelle açar.</summary>
    public void PanelGoster(int i)
    {
        if (!Acik) Ac();
        // 3 opens the code panel, 2 the credits, 1 the settings, and any other number the main
        // panel.
        Goster(i == 3 ? kodP : i == 2 ? emek : i == 1 ? ayar : ana);
    }

    /// <summary>
    /// Shows the root on the main panel and hides the HUD. Time and audio are paused only when a
    /// round has started, so the scene keeps running behind the menu before the first start.
    /// </summary>
    public void Ac()
    {
        Gunluk.Yaz("Menu acildi");
        Acik = true;
        kok.gameObject.SetActive(true);
        Goster(ana);
        if (Oyun.O && Oyun.O.ui) Oyun.O.ui.HudGorunur(false);
        if (oyunBasladi)
        {
            Time.timeScale = 0f;
            AudioListener.pause = true;
        }
    }

    /// <summary>
    /// Always restores a time scale of 1 and unpauses audio, whether or not Ac paused them.
    /// </summary>
    public void Kapat()
    {
        Gunluk.Yaz("Menu kapandi");
        Acik = false;
        kok.gameObject.SetActive(false);
        Time.timeScale = 1f;
        AudioListener.pause = false;
        //Kapanınca seçim bırakılsın
        if (EventSystem.current) EventSystem.current.SetSelectedGameObject(null);
        if (Oyun.O && Oyun.O.ui) Oyun.O.ui.HudGorunur(true);
    }

    void Basla()
    {
        // ilk is read before the flag is set, so OyunuBaslat runs only on the first press. Later
        // presses act as DEVAM and just close the menu.
        bool ilk = !oyunBasladi;
        oyunBasladi = true;
        Kapat();
        if (ilk) Oyun.O.OyunuBaslat();
    }

    void Cikis()
    {
        // Settings are saved before quitting.
        Ayarlar.Kaydet();
        Application.Quit();
    }
}
