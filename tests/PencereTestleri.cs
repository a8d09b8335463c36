// Pencere: boylar, kenarlıksız kipler (user32 yerine geçen kitaplıkla), siyah kenar bekçisi, FPS sınırı.
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

public class PencereTestleri
{
    /// <summary>
    /// Matches the Win32 RECT layout: left, top, right, bottom.
    /// </summary>
    struct RECT { public int L, T, R, B; }
    [DllImport("user32.dll")] static extern IntPtr GetActiveWindow();
    [DllImport("user32.dll")] static extern IntPtr GetWindowLongPtrW(IntPtr h, int i);
    [DllImport("user32.dll")] static extern bool GetClientRect(IntPtr h, out RECT r);
    [DllImport("user32.dll")] static extern bool SetWindowPos(IntPtr h, IntPtr sonra, int x, int y, int w, int hh, uint f);
    /// <summary>
    /// Only these two style bits are compared, so other style bits don't affect the checks.
    /// </summary>
    const long WS_CAPTION = 0x00C00000, WS_POPUP = 0x80000000;

    /// <summary>
    /// Index -16 reads the style (GWL_STYLE) of the active window.
    /// </summary>
    static long Stil => GetWindowLongPtrW(GetActiveWindow(), -16).ToInt64();
    /// <summary>
    /// Client size as WxH; for example, a rect of 0,0,540,960 gives 540x960. It is compared with
    /// the Screen buffer in Tampon.
    /// </summary>
    static string Istemci { get { GetClientRect(GetActiveWindow(), out RECT r); return (r.R - r.L) + "x" + (r.B - r.T); } }
    static string Tampon => Screen.width + "x" + Screen.height;

    [Fact]
    public void Kenarliksiz_kipler_ve_FPS_siniri_menuden_hatasiz_degisir()
    {
        Motor.YeniOyun("{\"pencere\": \"1080x1920_kenarliksiz\"}");
        Motor.Kare(3);
        // Borderless mode must set WS_POPUP and clear WS_CAPTION.
        Assert.Equal(WS_POPUP, Stil & (WS_POPUP | WS_CAPTION));
        Assert.Equal("540x960", Istemci);   // 1920 yükseklik bu ekrana sığmaz: otomatik boy
        Assert.Equal(Istemci, Tampon);

        Motor.Dugme("AYARLAR");
        Motor.Dugme("KONTROL VE GÖRÜNTÜ");
        // The quality button cycles the window setting. A press from kenarliksiz gives tam at full
        // 1080x1920, and the next press gives otomatik with a caption at 540x960.
        Motor.Dugme("Yayın kalitesi: EKRANA SIĞDIR");
        Motor.Kare(4);
        Assert.Equal("1080x1920_tam", Ayarlar.V.pencere);
        Assert.Equal(WS_POPUP, Stil & (WS_POPUP | WS_CAPTION));
        Assert.Equal("1080x1920", Istemci);
        Assert.Equal(Istemci, Tampon);

        Motor.Dugme("Yayın kalitesi: 1080x1920");
        Motor.Kare(4);
        Assert.Equal("otomatik", Ayarlar.V.pencere);
        Assert.Equal(WS_CAPTION, Stil & (WS_POPUP | WS_CAPTION));
        Assert.Equal("540x960", Istemci);
        Assert.Equal(Istemci, Tampon);

        Motor.Dugme("GERİ");
        // Each press toggles the cap: the button labelled 60 switches to 30, and the one labelled
        // 30 switches back to 60.
        Motor.Dugme("FPS sınırı: 60");
        Assert.Equal(30, Application.targetFrameRate);
        Motor.Dugme("FPS sınırı: 30");
        Assert.Equal(60, Application.targetFrameRate);
        // Two seconds of frames let the periodic window checks run before the log is scanned for
        // exceptions and black-gap reports.
        Motor.Kare(120);
        var g = Motor.Gunluk;
        Assert.Contains("Pencere: 1080x1920_tam -> 1080x1920", g);
        Assert.DoesNotContain("ISTISNA", g);
        Assert.DoesNotContain("SIYAH BOSLUK", g);
    }

    [Fact]
    public void Siyah_kenar_bekcisi_tamponu_istemciye_ve_kamerayi_tam_ekrana_ceker()
    {
        Motor.Hazirla();
        Oynatici.Sifirla();
        var kam = new GameObject("Kamera").AddComponent<Camera>();
        Ayarlar.PencereUygula("1080x1920_kenarliksiz");
        for (int i = 0; i < 3; i++) Ayarlar.Kare();
        // Frames of 1.1 s make each PencereDenetle call fall into a new one-second check slot.
        Motor.Kare(1, 1.1f);
        Ayarlar.PencereDenetle(kam, false);   // uyuşuyor: sayaç sıfırda
        int duzeltme = Ayarlar.BoslukDuzeltme;

        // Pencere dışarıdan boyutlanır; kamera alanı kapalıyken rect kaymıştır.
        SetWindowPos(GetActiveWindow(), IntPtr.Zero, 0, 0, 600, 1000, 0x0004);
        // The 0.7-high rect must be reset to full screen on the first check. The buffer stays
        // 540x960 after only one mismatch.
        kam.rect = new Rect(0, 0, 1, 0.7f);
        Motor.Kare(1, 1.1f);
        Ayarlar.PencereDenetle(kam, false);
        Assert.Equal(new Rect(0, 0, 1, 1), kam.rect);
        Assert.Equal("540x960", Tampon);

        // Üç ardışık uyuşmazlıkta (saniyede bir denetim) tampon istemciye eşitlenir.
        for (int i = 0; i < 2; i++) { Motor.Kare(1, 1.1f); Ayarlar.PencereDenetle(kam, false); }
        Assert.Equal("600x1000", Tampon);
        // Two more mismatches make three, so the buffer now follows the 600x1000 client, and
        // BoslukDuzeltme must end two above its start.
        Assert.Equal(duzeltme + 2, Ayarlar.BoslukDuzeltme);

        // Returns to otomatik so the captioned window is back for later tests.
        Ayarlar.PencereUygula("otomatik");
        Assert.Equal(WS_CAPTION, Stil & (WS_POPUP | WS_CAPTION));
    }
}
