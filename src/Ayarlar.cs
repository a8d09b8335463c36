/*
 * Loads the AyarVeri settings from Ayarlar.json next to the game's data folder, migrates old
 * schemas, clamps out-of-range values and writes the result back, with V loading lazily on first
 * use. It also reads command-line flags (-test, -fps, -sigdirma) and applies the frame-rate cap.
 * On Windows it controls the game window: PencereUygula sets the windowed resolution and may queue
 * a borderless or resize request, which Kare, called every frame, carries out a few frames later
 * through user32 calls. PencereDenetle, throttled to once a second, snaps the camera rect to full
 * screen and resizes the back buffer when the client area disagrees with Screen for three checks
 * in a row.
 */
using System;
using System.IO;
using UnityEngine;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

// Tüm oyun ayarları Ayarlar.json'a bire bir yazılır/okunur; ikinci bir
// yerde tutulmaz. Pencere modu ve kare hızı da buradan uygulanır.
public static class Ayarlar
{
    /// <summary>
    /// Stays null until V or Yukle is first used; every Yukle call replaces it with a new instance.
    /// </summary>
    static AyarVeri veri;

    public static AyarVeri V
    {
        get
        {
            if (veri == null) Yukle();
            return veri;
        }
    }

    public static string Yol // oyunun yanındaki dosya
    {
        // Combining with ".." places the file beside the data folder rather than inside it.
        get { return Path.GetFullPath(Path.Combine(Application.dataPath, "..", "Ayarlar.json")); }
    }

    public static void Yukle()
    {
        // Starting from a fresh instance means keys absent from the file keep their class
        // defaults, because FromJsonOverwrite only touches keys it finds.
        veri = new AyarVeri();
        bool vardi = false, okundu = false;
        veri.ayarSurumu = 0; // dosyada sürüm anahtarı yoksa eski şema sayılır
        try
        {
            string yol = Yol;
            // vardi is set before reading, so a file that exists but throws while being read
            // counts as present yet unread.
            if (File.Exists(yol)) { vardi = true; JsonUtility.FromJsonOverwrite(File.ReadAllText(yol), veri); okundu = true; }
        }
        catch (Exception e) { Debug.LogWarning("Ayarlar.json okunamadi: " + e.Message); }
        // With no file there is nothing to migrate, so the fresh defaults are marked as already
        // current.
        if (!vardi) veri.ayarSurumu = AyarVeri.SURUM; // dosya yoksa göç gerekmez
        // For example a file saved with ayarSurumu 12 has its kg amounts, like/follow effects,
        // like threshold and gift table replaced by defaults, while keys such as ses or pencere
        // are kept.
        if (veri.ayarSurumu < AyarVeri.SURUM) // şema göçü
        {
            // ölçü anahtarları sınıfın yeni varsayılanına çekilir
            AyarVeri sablon = new AyarVeri();
            veri.baslangicKarKg = sablon.baslangicKarKg; veri.katmanKg = sablon.katmanKg;
            veri.karYagdirKg = sablon.karYagdirKg; veri.tuzKg = sablon.tuzKg;
            veri.karFirtinasiKg = sablon.karFirtinasiKg; veri.sicakRuzgarKg = sablon.sicakRuzgarKg;
            veri.cigKg = sablon.cigKg; veri.havaiFisekKg = sablon.havaiFisekKg;
            veri.begeniKg = sablon.begeniKg; veri.takipKg = sablon.takipKg;
            veri.begeniEtki = sablon.begeniEtki; veri.begeniEsik = sablon.begeniEsik;
            veri.takipEtki = sablon.takipEtki;
            veri.hediyeEslemesi = AyarVeri.VarsayilanEsleme();
            veri.ayarSurumu = AyarVeri.SURUM;
        }
        // Clamps run on every load, migrated or not: negative amounts become 0, katmanKg is at
        // least 1000, begeniEsik and winHedef at least 1, and cigEnCokCm is held within 2..40.
        if (veri.baslangicKarKg < 0) veri.baslangicKarKg = 0;
        if (veri.katmanKg < 1000) veri.katmanKg = 1000;
        veri.karYagdirKg = Math.Max(0, veri.karYagdirKg);
        veri.tuzKg = Math.Max(0, veri.tuzKg);
        veri.karFirtinasiKg = Math.Max(0, veri.karFirtinasiKg);
        veri.sicakRuzgarKg = Math.Max(0, veri.sicakRuzgarKg);
        veri.cigKg = Math.Max(0, veri.cigKg);
        veri.havaiFisekKg = Math.Max(0, veri.havaiFisekKg);
        veri.begeniKg = Math.Max(0, veri.begeniKg);
        veri.takipKg = Math.Max(0, veri.takipKg);
        veri.begeniEsik = Math.Max(1, veri.begeniEsik);
        veri.cigEnCokCm = Mathf.Clamp(veri.cigEnCokCm, 2f, 40f);
        veri.winHedef = Mathf.Max(1, veri.winHedef);
        // A file holding an empty or null gift list would leave no mappings, so the defaults are
        // restored.
        if (veri.hediyeEslemesi == null || veri.hediyeEslemesi.Length == 0)
            veri.hediyeEslemesi = AyarVeri.VarsayilanEsleme();
        // Writes when there was no file, creating it, or when it was read, which stores migrated
        // and clamped values and adds any new keys; a file that exists but could not be read is
        // left untouched.
        if (!vardi || okundu) Kaydet();
    }

    public static void Kaydet()
    {
        // Arg only finds a flag that has another argument after it, so "-test" as the last
        // argument does not block writing.
        if (Arg("-test") != null) return; // test koşumunda dosyaya yazılmaz
        // Going through V rather than veri loads the settings first if Kaydet runs before any
        // load; when Yukle calls this, veri is already set, so it does not recurse.
        try { File.WriteAllText(Yol, JsonUtility.ToJson(V, true)); }
        catch (Exception e) { Debug.LogWarning("Ayarlar.json yazilamadi: " + e.Message); }
    }

    /// <summary>
    /// Returns the argument right after the first exact match, e.g. "-fps 30" gives "30"; a match
    /// in last position returns null.
    /// </summary>
    public static string Arg(string ad) // "-komut deger"
    {
        string[] a = Environment.GetCommandLineArgs();
        for (int i = 0; i < a.Length - 1; i++) if (a[i] == ad) return a[i + 1];
        return null;
    }

    /// <summary>
    /// Checks presence only, so a flag in last position also counts here.
    /// </summary>
    public static bool ArgVar(string ad)
    {
        foreach (string s in Environment.GetCommandLineArgs()) if (s == ad) return true;
        return false;
    }

    // Kare hızı sınırı: varsayılan 60; 0 = sınırsız. -fps argümanı ayarı ezer.
    public static void FpsUygula()
    {
        int hedef = V.fpsSiniri;
        string s = Arg("-fps");
        // On a non-numeric value TryParse leaves hedef at 0, which below means no cap.
        if (s != null) int.TryParse(s, out hedef);
        // Only 0, 30 and 60 pass; anything else, e.g. 144, becomes 60.
        if (hedef != 0 && hedef != 60 && hedef != 30) hedef = 60;
        // vSync is turned off because it would override targetFrameRate; -1 removes the fixed
        // target for the 0 case.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = hedef > 0 ? hedef : -1;
    }

    // İstemci→tampon bütünlük denetimi (saniyede bir): tamponla pencere
    // uyuşmazsa sistem ekranın geri kalanını siyah kenar olarak doldurur.
    // İstemci≠tampon üst üste tespit edilirse tampon istemciye eşitlenir.
    public static int BoslukDuzeltme { get; private set; }
    public static void PencereDenetle(Camera kam, bool kameraAlani)
    {
        // Uses unscaled time so the check still runs when timeScale is 0.
        if (Time.unscaledTime < denetimT) return;
        denetimT = Time.unscaledTime + 1f;
        // Kamera alanı kapalıyken rect tam değilse oyun alanı kayıyordu —
        // kamera tam ekrana çekilir.
        if (kam != null && !kameraAlani) {
            Rect r = kam.rect;
            if (r.x != 0 || r.y != 0 || r.width != 1 || r.height != 1) {
                Gunluk.Yaz("SIYAH BOSLUK: kamera alani kapali ama kamera rect " + r.ToString() + " -> tam ekran");
                kam.rect = new Rect(0, 0, 1, 1);
                BoslukDuzeltme++;
            }
        }
        // Prefers the handle cached by the borderless or resize paths, falling back to the process
        // main window.
        IntPtr hw = pencere != IntPtr.Zero ? pencere : System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
        RECT rc;
        // A missing, minimized or unreadable window ends the current mismatch streak.
        if (hw == IntPtr.Zero || IsIconic(hw) || !GetClientRect(hw, out rc)) { uyusmazSay = 0; return; }
        int ew = rc.R - rc.L, eh = rc.B - rc.T;
        if (ew < 100 || eh < 100) { uyusmazSay = 0; return; } // geçiş bekçisi
        // Allows 2 pixels of slack, e.g. client 1080x1920 against buffer 1080x1919 is accepted
        // while 1080x1900 counts as a mismatch.
        if (Mathf.Abs(ew - Screen.width) > 2 || Mathf.Abs(eh - Screen.height) > 2)
        {
            // Logs only the first mismatch of a streak.
            if (++uyusmazSay == 1)
                Gunluk.Yaz("Pencere/tampon uyusmazligi: istemci " + ew + "x" + eh
                    + ", tampon " + Screen.width + "x" + Screen.height);
            // At the third consecutive mismatch, about three seconds, the buffer is resized to the
            // client area and the streak restarts.
            if (uyusmazSay >= 3) {
                Gunluk.Yaz("SIYAH BOSLUK onlemi: tampon istemci alanina esitlendi " + ew + "x" + eh);
                Screen.SetResolution(ew, eh, Screen.fullScreenMode); uyusmazSay = 0; BoslukDuzeltme++;
            }
        }
        else uyusmazSay = 0;
    }

    // Kenarlıksız pencere: çerçeve bitleri kaldırılır, stil WS_POPUP|WS_VISIBLE
    // olur (SetWindowLongPtr, GWL_STYLE); pencere ekranın ortasına alınır.
    const int GWL_STYLE = -16;
    const uint WS_POPUP = 0x80000000, WS_VISIBLE = 0x10000000, WS_CAPTION = 0x00C00000,
        WS_THICKFRAME = 0x00040000, WS_SYSMENU = 0x00080000, WS_MINIMIZEBOX = 0x00020000,
        WS_MAXIMIZEBOX = 0x00010000;
    const uint SWP_FRAMECHANGED = 0x0020, SWP_NOZORDER = 0x0004, SWP_SHOWWINDOW = 0x0040;
    /// <summary>
    /// Field order must match the Win32 RECT layout (left, top, right, bottom) for the marshalling
    /// to fill it correctly.
    /// </summary>
    struct RECT { public int L, T, R, B; }
    [DllImport("user32.dll", EntryPoint = "GetActiveWindow")] static extern IntPtr GetActiveWindow();
    [DllImport("user32.dll", EntryPoint = "GetWindowLongPtrW")] static extern IntPtr GetWindowLongPtr(IntPtr h, int i);
    [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW")] static extern IntPtr SetWindowLongPtr(IntPtr h, int i, IntPtr v);
    [DllImport("user32.dll", EntryPoint = "SetWindowPos")] static extern bool SetWindowPos(IntPtr h, IntPtr after, int x, int y, int w, int hh, uint f);
    [DllImport("user32.dll", EntryPoint = "AdjustWindowRect")] static extern bool AdjustWindowRect(ref RECT r, uint stil, bool menu);
    [DllImport("user32.dll", EntryPoint = "GetClientRect")] static extern bool GetClientRect(IntPtr h, out RECT r);
    [DllImport("user32.dll", EntryPoint = "IsIconic")] static extern bool IsIconic(IntPtr h);
    /// <summary>
    /// eskiStil holds the framed style captured before the first borderless change; stilDegisti
    /// tells KenarlikGeriAl there is a style to restore.
    /// </summary>
    static IntPtr eskiStil; static bool stilDegisti;
    static IntPtr pencere;
    static float denetimT;
    static int uyusmazSay;
    /// <summary>
    /// Frame countdown before PencereBoyVer runs; Kare fires it when it reaches 0.
    /// </summary>
    static int boyIstek;

    // Stil değiştirilip hemen ardından boy verilirse pencere eski stile göre
    // boyutlanıyordu; istenen boy birkaç kare sonra Kare() içinde verilir.
    static Vector2Int istenenBoy;
    /// <summary>
    /// Set by KenarlikGeriAl and consumed and cleared by PencereUygula in the same call.
    /// </summary>
    static bool kenarlikGeriAlindi;

    public static void PencereUygula(string mod)
    {
        // Any earlier borderless style is restored first, so every mode starts from a framed
        // window.
        KenarlikGeriAl();
        Vector2Int hedef;
        switch (mod)
        {
            case "540x960":  hedef = Sigdir(540, 960); Screen.SetResolution(hedef.x, hedef.y, FullScreenMode.Windowed); break;
            case "720x1280": hedef = Sigdir(720, 1280); Screen.SetResolution(hedef.x, hedef.y, FullScreenMode.Windowed); break;
            case "1080x1920": hedef = Sigdir(1080, 1920); Screen.SetResolution(hedef.x, hedef.y, FullScreenMode.Windowed); break;
            // The Sigdir-fitted size is kept for Kare, which applies the borderless style and size
            // three frames later.
            case "1080x1920_kenarliksiz": hedef = Sigdir(1080, 1920); Screen.SetResolution(hedef.x, hedef.y, FullScreenMode.Windowed); kenarliksizBoy = hedef; kenarliksizIstek = 3; break;
            // Like a hand-given GxY, this mode skips Sigdir; it always asks for 1080x1920.
            case "1080x1920_tam": hedef = new Vector2Int(1080, 1920); Screen.SetResolution(hedef.x, hedef.y, FullScreenMode.Windowed); kenarliksizBoy = hedef; kenarliksizIstek = 3; break;
            default: // otomatik ya da elle verilen GxY
                     // Each side must have 3 or 4 digits, e.g. "800x1280" is used as given without
                     // Sigdir, while "otomatik", null or "12345x900" fall back to OtomatikBoy.
                     Match m = Regex.Match(mod ?? "", @"^(\d{3,4})x(\d{3,4})$");
                     hedef = m.Success ? new Vector2Int(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value))
                                       : OtomatikBoy();
                     Screen.SetResolution(hedef.x, hedef.y, FullScreenMode.Windowed); break;
        }
        // kenarlık geri alındıysa pencere boyu birkaç kare sonra elle verilir
        if (kenarlikGeriAlindi && kenarliksizIstek <= 0)
        { istenenBoy = hedef; boyIstek = 3; }
        // Cleared on every call, so a restored border queues a resize only once, and not at all
        // when a borderless request will size the window itself.
        kenarlikGeriAlindi = false;
        Gunluk.Yaz("Pencere: " + mod + " -> " + hedef.x + "x" + hedef.y);
    }

    // Ekrana göre otomatik 9:16 pencere boyu: ekran yüksekliğinin %90'ı,
    // çalışma alanını aşmadan, en çok 1920 ve 16'nın katı.
    static int kenarliksizIstek;
    const int DEFAULT_SCREENH = 1920;
    static Vector2Int kenarliksizBoy = new Vector2Int(1080, DEFAULT_SCREENH);

    /// <summary>
    /// Example: a 1080-pixel-tall display with a 1040-pixel work area gives calisH 1000 and 90% of
    /// 1080 is 972; the minimum 972 rounds down to 960, so the result is 540x960.
    /// </summary>
    public static Vector2Int OtomatikBoy()
    {
        int ekranH = DEFAULT_SCREENH, calisH = DEFAULT_SCREENH;
        try
        {
            // If the display query throws, the current resolution height is used for both limits.
            DisplayInfo ekran = Screen.mainWindowDisplayInfo;
            if (ekran.height > 0) ekranH = ekran.height;
            calisH = ekran.workArea.height > 0 ? ekran.workArea.height - 40 : ekranH; // görev çubuğu payı
        }
        catch (Exception) { ekranH = Screen.currentResolution.height; calisH = ekranH; }
        int h = Mathf.Min(DEFAULT_SCREENH, Mathf.Min(Mathf.RoundToInt(ekranH * 0.9f), calisH));
        // Rounding down to a multiple of 16 makes h * 9 / 16 an exact integer width.
        h -= h % 16;
        return new Vector2Int(h * 9 / 16, h);
    }

    // -test ya da -sigdirma yoksa ekrana sığmayan boy otomatik boya indirilir
    static Vector2Int Sigdir(int w, int h)
    {
        // Under -test with a value or -sigdirma the requested size is returned unchanged.
        if (Arg("-test") != null || ArgVar("-sigdirma")) return new Vector2Int(w, h);
        Vector2Int o = OtomatikBoy();
        // Only the height is compared, e.g. 1080x1920 on the display above exceeds 960 and becomes
        // 540x960.
        return h <= o.y ? new Vector2Int(w, h) : o; // sığmıyorsa otomatik boy
    }

    /// <summary>
    /// AdjustWindowRect grows the wanted client size into the outer size for the window's current
    /// style, which is then centered horizontally on the display and vertically within the work
    /// area, never at a negative position.
    /// </summary>
    static void PencereBoyVer()
    {
        if (pencere == IntPtr.Zero) pencere = GetActiveWindow();
        if (pencere == IntPtr.Zero) return;
        RECT dis = new RECT { L = 0, T = 0, R = istenenBoy.x, B = istenenBoy.y };
        // The style is read live, so the frame just restored by KenarlikGeriAl is what gets
        // accounted for.
        AdjustWindowRect(ref dis, (uint)GetWindowLongPtr(pencere, GWL_STYLE).ToInt64(), false);
        int w2 = dis.R - dis.L, h2 = dis.B - dis.T;
        int ex = 0, ey = 0;
        try
        {
            // pencere çalışma alanında ortalanır
            DisplayInfo e = Screen.mainWindowDisplayInfo;
            ex = Mathf.Max(0, (e.width - w2) / 2);
            ey = Mathf.Max(0, (e.workArea.height - h2) / 2);
        }
        catch (Exception) { }
        SetWindowPos(pencere, IntPtr.Zero, ex, ey, w2, h2, SWP_FRAMECHANGED | SWP_NOZORDER | SWP_SHOWWINDOW);
    }

    static void KenarlikGeriAl()
    {
        if (stilDegisti && pencere != IntPtr.Zero)
        {
            SetWindowLongPtr(pencere, GWL_STYLE, eskiStil);
            // The frame-changed flag makes Windows recompute the frame for the restored style
            // without moving or resizing the window.
            SetWindowPos(pencere, IntPtr.Zero, 0, 0, 0, 0, 0x0002 | 0x0001 | SWP_NOZORDER | SWP_FRAMECHANGED); // SWP_NOMOVE|SWP_NOSIZE
            stilDegisti = false;
            kenarlikGeriAlindi = true;
        }
    }

    // Her kare çağrılır: bekleyen pencere boyu ve kenarlık kaldırma
    // istekleri birkaç kare gecikmeyle uygulanır.
    public static void Kare()
    {
        // Fires once, on the call that takes the counter from 1 to 0, e.g. a value of 3 runs
        // PencereBoyVer on the third Kare.
        if (boyIstek > 0 && --boyIstek == 0) PencereBoyVer();
        if (kenarliksizIstek <= 0) return;
        // Likewise, a request set to 3 proceeds only on the third frame.
        if (--kenarliksizIstek > 0) return;
        pencere = GetActiveWindow();
        if (pencere == IntPtr.Zero) return;
        // The style is captured only once, so repeated borderless requests keep the original
        // framed style rather than an already stripped one.
        if (!stilDegisti) { eskiStil = GetWindowLongPtr(pencere, GWL_STYLE); stilDegisti = true; }
        long yeni = eskiStil.ToInt64();
        // Removes the caption, sizing border, system menu and minimize/maximize bits, then marks
        // the window as a visible popup.
        yeni &= ~(long)(WS_CAPTION | WS_THICKFRAME | WS_SYSMENU | WS_MINIMIZEBOX | WS_MAXIMIZEBOX);
        yeni |= WS_POPUP | WS_VISIBLE;
        SetWindowLongPtr(pencere, GWL_STYLE, new IntPtr(yeni));
        int ex = 0, ey = 0;
        try
        {
            // kenarlıksız pencere ekranın ortasına alınır
            DisplayInfo e = Screen.mainWindowDisplayInfo;
            ex = Mathf.Max(0, (e.width - kenarliksizBoy.x) / 2);
            // Centers against the full display height, unlike PencereBoyVer, which uses the work
            // area.
            ey = Mathf.Max(0, (e.height - kenarliksizBoy.y) / 2);
        }
        catch (Exception) { }
        // Test runs always place the borderless window at the top-left corner.
        if (Arg("-test") != null) { ex = 0; ey = 0; }
        // With no frame, the stored size is passed directly as the window size.
        SetWindowPos(pencere, IntPtr.Zero, ex, ey, kenarliksizBoy.x, kenarliksizBoy.y,
            SWP_FRAMECHANGED | SWP_NOZORDER | SWP_SHOWWINDOW);
    }

}
