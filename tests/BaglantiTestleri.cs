// Bağlantı işleri: yedek sunucu (stubs/Sunucu) ayrı bir süreçte, oyun bu süreçte kendi başlangıcıyla.
// Geçerli koddan sonrası (soket mesajları, kapanış kodları) Baglanti'nın kendi işleyicisine yansımayla verilir:
// yedek sunucu hiçbir kodu onaylamaz.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Yedek sunucuyu daha yeni bir surum.json'la başlatır, Baglanti'yı ona yöneltir, oyunu bir kez kayıtlı bir kodla kurar.</summary>
public sealed class SunucuOrtami : IDisposable
{
    public readonly string Adres;
    /// <summary>
    /// Holds every stdout line of the server process. A background thread appends to it while the
    /// test thread reads it through Satirlar, so both sides lock it.
    /// </summary>
    readonly List<string> satirlar = new List<string>();
    readonly Process surec;
    /// <summary>
    /// A temporary copy of the server's veri folder, so writing surum.json leaves the built files
    /// untouched. Dispose deletes it.
    /// </summary>
    readonly string veri;
    const BindingFlags Gizli = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

    public SunucuOrtami()
    {
        // Varsayılan çıktı (tests/bin/...) ya da --artifacts-path (bin/KarKureme.Tests/...): sunucu kardeş klasörde.
        string b = AppContext.BaseDirectory;
        string dll = new[] { b.Replace("/tests/bin/", "/stubs/Sunucu/bin/"), b.Replace("/KarKureme.Tests/", "/Sunucu/") }
            .Select(k => Path.Combine(k, "Sunucu.dll")).First(File.Exists);
        veri = Directory.CreateTempSubdirectory("karsunucu").FullName;
        string kaynak = Path.Combine(Path.GetDirectoryName(dll), "veri");
        foreach (var f in Directory.GetFiles(kaynak, "*", SearchOption.AllDirectories))
        {
            string h = Path.Combine(veri, Path.GetRelativePath(kaynak, f));
            Directory.CreateDirectory(Path.GetDirectoryName(h));
            File.Copy(f, h);
        }
        File.WriteAllText(Path.Combine(veri, "surum.json"), "{\"ok\":true,\"surum\":\"1.0.10\"}");   // sayıyla 1.0.2'den büyük

        var bilgi = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
        { RedirectStandardOutput = true, RedirectStandardInput = true, UseShellExecute = false };
        // ArgumentList passes each item as a single argument, so a temp path that contains spaces
        // is not split.
        foreach (var a in new[] { dll, "0", veri }) bilgi.ArgumentList.Add(a);
        surec = Process.Start(bilgi);
        // The reader thread ends when ReadLine returns null, once the process closes its output.
        // IsBackground keeps it from holding the test host open.
        new Thread(() => { string s; while ((s = surec.StandardOutput.ReadLine()) != null) lock (satirlar) satirlar.Add(s); }) { IsBackground = true }.Start();
        var saat = Stopwatch.StartNew();
        while (Satirlar.Length == 0 && saat.Elapsed.TotalSeconds < 30) Thread.Sleep(20);

        try
        {
            Adres = Satirlar[0].Split(' ').First(a => a.StartsWith("http://127.0.0.1:"));
            Motor.Hazirla();
            string resimler = Path.Combine(Motor.Klasor, "HediyeResimleri");
            // Removing the cached gift images forces the game to download them again through the
            // server's /img path, which the image test counts.
            if (Directory.Exists(resimler)) Directory.Delete(resimler, true);
            SunucuYap(Adres);
            // The server rejects every code, so startup ends in YerelDemo. Waiting for that and
            // for the gift-image log line means each test starts only after the startup network
            // work has finished.
            Motor.YeniOyun("{\"baglantiKodu\":\"KR-ABCD-1234\"}");
            Assert.True(Bekle(() => Baglanti.I.YerelDemo && Motor.Gunluk.Contains("Hediye resimleri: ")));
        }
        catch (Exception) { Dispose(); throw; }
    }

    /// <summary>Sunucunun istek satırları (ilki açılış satırı).</summary>
    public string[] Satirlar { get { lock (satirlar) return satirlar.ToArray(); } }
    /// <summary>
    /// Substring match: "/durum" counts every /durum request, whatever its query. Tests read a
    /// count before acting and compare after, because the shared fixture and earlier tests have
    /// already added requests.
    /// </summary>
    public int Istek(string yol) => Satirlar.Count(s => s.Contains(" GET " + yol));

    /// <summary>Baglanti'nın "-sunucu" ile okuyup sakladığı adres.</summary>
    public static void SunucuYap(string adres) => typeof(Baglanti).GetField("sunucu", Gizli).SetValue(null, adres);
    /// <summary>
    /// These reflection helpers reach private members of the Baglanti.I instance. If a field or
    /// method is renamed, GetField or GetMethod gives null and the helper throws
    /// NullReferenceException.
    /// </summary>
    public static T Alan<T>(string ad) => (T)typeof(Baglanti).GetField(ad, Gizli).GetValue(Baglanti.I);
    public static void Cagir(string ad, params object[] a) => typeof(Baglanti).GetMethod(ad, Gizli).Invoke(Baglanti.I, a);
    /// <summary>
    /// Feeds one JSON text to Baglanti's private Isle as if it had arrived over the socket. The
    /// test stays on this thread, so its effects can be checked right after the call.
    /// </summary>
    public static void Isle(string json) => Cagir("Isle", json);
    /// <summary>
    /// The colour is compared as a plain int: tests expect 3 for the connected text and 2 for the
    /// warning texts.
    /// </summary>
    public static (string yazi, int renk, bool dugme) Serit
        => (Alan<Text>("seritYazi").text, Alan<int>("seritRenk"), Alan<Button>("seritDugme").gameObject.activeSelf);

    /// <summary>Gerçek zamanla bekler (ağ istekleri kendi iş parçacıklarında biter), arada kare sürer.</summary>
    public static bool Bekle(Func<bool> kosul, double saniye = 20)
    {
        var saat = Stopwatch.StartNew();
        // Motor.Kare runs one frame on each pass, so results that network threads leave for the
        // main loop get processed. On timeout it returns false rather than throwing, so each
        // caller asserts on the result.
        while (!kosul()) { if (saat.Elapsed.TotalSeconds > saniye) return false; Motor.Kare(); Thread.Sleep(5); }
        return true;
    }

    public void Dispose()
    {
        SunucuYap(null);
        // The whole process tree is killed. Each cleanup step swallows its own exception, so a
        // failure there does not hide the test result.
        try { surec.Kill(true); surec.WaitForExit(5000); } catch (Exception) { }
        try { Directory.Delete(veri, true); Directory.Delete(Path.Combine(Motor.Klasor, "HediyeResimleri"), true); } catch (Exception) { }
    }
}

/// <summary>
/// IClassFixture gives every test in this class the same server and game. The constructor re-points
/// Baglanti because the unreachable-server test changes the address.
/// </summary>
public class BaglantiTestleri : IClassFixture<SunucuOrtami>
{
    const string Ret = "Oyun kodu geçerli değil (bu yerel yedek sunucu hiçbir kodu onaylamaz).";
    readonly SunucuOrtami s;
    public BaglantiTestleri(SunucuOrtami s) { this.s = s; SunucuOrtami.SunucuYap(s.Adres); }

    static Baglanti B => Baglanti.I;

    /// <summary>Menüde OYUN KODU paneli (açık değilse açılır).</summary>
    static void KodPaneli()
    {
        // Clicks OYUN KODU only when the KAYDET VE BAĞLAN text is not found, so an already open
        // panel is left as it is. The 40 frames let the UI build.
        if (!Oyun.O.GetComponentsInChildren<Text>().Any(t => t.text == "KAYDET VE BAĞLAN")) Motor.Dugme("OYUN KODU");
        Motor.Kare(40);
    }

    static void KodGir(string kod)
    {
        KodPaneli();
        // Single() fails the test if the panel holds other than exactly one InputField.
        Oyun.O.GetComponentsInChildren<InputField>().Single().text = kod;
        Motor.Dugme("KAYDET VE BAĞLAN");
    }

    [Fact]
    public void Reddedilen_kod_yerel_demoya_duser_menude_sunucunun_sebebi_gorunur()
    {
        // The "&" after the code counts only requests whose kod parameter is exactly KR-ABCD-1234.
        int durum = s.Istek("/durum?kod=KR-ABCD-1234&"), deneme = s.Istek("/deneme");
        KodGir("kr abcd 1234");

        Assert.True(SunucuOrtami.Bekle(() => B.YerelDemo && s.Istek("/deneme") > deneme));
        // The lowercase, space-separated input "kr abcd 1234" shows up as one more request with
        // KR-ABCD-1234 and is saved in that form.
        Assert.Equal(durum + 1, s.Istek("/durum?kod=KR-ABCD-1234&"));
        Assert.Equal("KR-ABCD-1234", Ayarlar.V.baglantiKodu);
        Assert.False(B.KodGecerli);
        Assert.Equal(Ret, B.KodMesaji);
        Motor.Kare(40);
        // After 40 frames, the menu text is the server's reason followed by the demo line.
        Assert.Contains(Oyun.O.GetComponentsInChildren<Text>(), t => t.text == Ret + "\nŞu an DEMO (sunucuya bağlı değil).");
    }

    [Fact]
    public void Bicimi_bozuk_kod_KR_ipucu_verir_sunucuya_sorulmaz()
    {
        int durum = s.Istek("/durum"), deneme = s.Istek("/deneme");
        KodGir("AB-1234-5678");

        Assert.True(SunucuOrtami.Bekle(() => B.YerelDemo && s.Istek("/deneme") > deneme));
        Assert.Equal("Kar Küreme oyun kodu KR- ile başlar (ör. KR-ABCD-1234).", B.KodMesaji);
        // The /durum count is unchanged, so the KR- format check happens before any request. The
        // /deneme count still rises, so the demo still starts.
        Assert.Equal(durum, s.Istek("/durum"));
    }

    [Fact]
    public void Yeni_surum_fark_edilir_surum_dugmesi_indirme_SATIN_AL_satis_sayfasini_acar()
    {
        // The 5 s limit is enough because the version check already ran during fixture startup
        // against the 1.0.10 surum.json.
        Assert.True(SunucuOrtami.Bekle(() => B.YeniSurum.Length > 0, 5));
        Assert.Equal("1.0.10", B.YeniSurum);
        Assert.Contains("Baglanti: yeni surum var 1.0.10", Motor.Gunluk);
        KodPaneli();
        Motor.Dugme("Yeni sürüm var: 1.0.10 (indir)");
        // The stub's Application.SonAcilanAdres holds the last address the game asked to open.
        Assert.Equal(s.Adres + "/indir/karkureme", Application.SonAcilanAdres);
        Motor.Dugme("SATIN AL");
        Assert.EndsWith("/fiyatlar", Application.SonAcilanAdres);
    }

    [Fact]
    public void Hediye_resimleri_img_uzerinden_indirilir_PNG_saklanir_tabloda_gorunur()
    {
        Assert.True(s.Istek("/img?u=https%3A%2F%2F127.0.0.1%3A") >= 10);
        string dosya = Path.Combine(Motor.Klasor, "HediyeResimleri", "tiktok", "rose.png");
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(dosya).Take(4));
        // The same downloaded image is reached twice: by file path, and through the gift table for
        // Hediye.KarYagdir.
        foreach (var t in new[] { ArayuzResim.DosyadanHediye("tiktok/rose"), HediyeTablo.Resim(Hediye.KarYagdir) })
        {
            Assert.Equal(128, t.width);
            var p = t.GetPixel(64, 64);                      // stubs/Sunucu/veri/resim/rose.png: (220, 40, 70)
            // The summed channel error on the 0–255 scale must stay under 6, which allows for
            // rounding in decoding and conversion.
            Assert.True(Math.Abs(p.r * 255 - 220) + Math.Abs(p.g * 255 - 40) + Math.Abs(p.b * 255 - 70) < 6, p.ToString());
        }
    }

    [Fact]
    public void Durum_lisans_begeni_takip_katilim_isler_chat_share_yok_sayilir()
    {
        // HazirBasildi must be true for events to be queued (the HAZIR test shows the opposite).
        // With begeniEsik at 100, a like count of 150 gives one pending event. The GUID gives a
        // follower name not sent before to the shared game.
        Baglanti.HazirBasildi = true;
        Olaylar.Temizle();
        Ayarlar.V.begeniEsik = 100;
        int yok = B.YokSayilan;
        string takipci = "takipci" + Guid.NewGuid().ToString("N");

        SunucuOrtami.Isle("{\"type\":\"status\",\"durum\":\"bagli\",\"ok\":true,\"text\":\"Yayına bağlandı\"}");
        Assert.Equal(("Yayına bağlandı", 3, false), SunucuOrtami.Serit);
        SunucuOrtami.Isle("{\"type\":\"status\",\"durum\":\"yayinYok\",\"ok\":false,\"text\":\"yok\"}");
        Assert.Equal(("Yayın bulunamadı. Yayın açılınca: Yeniden bağlan", 2, true), SunucuOrtami.Serit);
        SunucuOrtami.Isle("{\"type\":\"lisans\",\"demo\":false,\"spiker\":false,\"kullanici\":\"elif\"}");
        Assert.Equal("elif", B.Kullanici);

        SunucuOrtami.Isle("{\"type\":\"like\",\"count\":150,\"user\":{\"name\":\"elif\"}}");
        Assert.Equal(1, Olaylar.BekleyenSayi);
        SunucuOrtami.Isle("{\"type\":\"follow\",\"user\":{\"name\":\"" + takipci + "\"}}");
        Assert.Equal(2, Olaylar.BekleyenSayi);
        SunucuOrtami.Isle("{\"type\":\"member\",\"user\":{\"id\":\"77\"}}");
        Assert.Contains(Oyun.O.GetComponentsInChildren<Text>(true), t => t.text == "77 katıldı");   // menü açıkken HUD gizli
        SunucuOrtami.Isle("{\"type\":\"chat\",\"text\":\"selam\"}");
        SunucuOrtami.Isle("{\"type\":\"share\"}");
        Assert.Equal(2, Olaylar.BekleyenSayi);
        // chat and share queue nothing: the pending count stays 2 and YokSayilan rises by exactly
        // 2.
        Assert.Equal(yok + 2, B.YokSayilan);
    }

    [Fact]
    public void Sunucu_eslemesi_hediyeyi_kuyruga_koyar_bilinmeyen_aksiyonlu_hediye_yok_sayilir()
    {
        Baglanti.HazirBasildi = true;
        Olaylar.Temizle();
        try
        {
            SunucuOrtami.Isle("{\"type\":\"ayarlar\",\"ayarlar\":{\"hediyeler\":[{\"hediye\":\"Rose\",\"hediyeId\":\"5655\",\"aksiyon\":\"Tuz\"},"
                + "{\"hediye\":\"Kiss\",\"hediyeId\":\"\",\"aksiyon\":\"Uydurma\"}],\"bilinmeyenHediye\":\"Kartopu\"}}");
            // The name "Gül" differs from "Rose", but giftId 5655 matches the server entry. count
            // 3 therefore queues 3 Tuz events, and the log marks the server mapping.
            SunucuOrtami.Isle("{\"type\":\"gift\",\"giftName\":\"Gül\",\"giftId\":5655,\"count\":3,\"user\":{\"name\":\"elif\",\"foto\":\"/foto/elif.png\"}}");
            Assert.Equal(3, Olaylar.BekleyenSayi);
            Assert.Contains("Baglanti: hediye Gül x3 -> Tuz (elif) [sunucu eslemesi]", Motor.Gunluk);

            SunucuOrtami.Isle("{\"type\":\"gift\",\"giftName\":\"kiss\",\"giftId\":1,\"count\":1}");   // yerelde IsiklarSondu
            // Still 3: the server's Kiss entry matches "kiss" despite the case and carries the
            // unknown action Uydurma, so the gift is ignored and neither the local mapping nor
            // Kartopu applies.
            Assert.Equal(3, Olaylar.BekleyenSayi);
            SunucuOrtami.Isle("{\"type\":\"gift\",\"giftName\":\"Galaxy\",\"giftId\":2,\"count\":1}");
            // Galaxy has no entry, so it falls to bilinmeyenHediye and queues one Kartopu event,
            // giving 4.
            Assert.Equal(4, Olaylar.BekleyenSayi);
            Assert.Contains("Baglanti: hediye Galaxy x1 -> Kartopu", Motor.Gunluk);
        }
        finally { SunucuOrtami.Isle("{\"type\":\"ayarlar\",\"ayarlar\":{}}"); }
    }

    [Fact]
    public void HAZIR_oncesi_olaylar_yok_sayilir()
    {
        Baglanti.HazirBasildi = false;
        Olaylar.Temizle();
        int yok = B.YokSayilan;

        SunucuOrtami.Isle("{\"type\":\"gift\",\"giftName\":\"Rose\",\"giftId\":5655,\"count\":2}");
        SunucuOrtami.Isle("{\"type\":\"like\",\"count\":500}");
        SunucuOrtami.Isle("{\"type\":\"follow\",\"user\":{\"name\":\"x" + Guid.NewGuid().ToString("N") + "\"}}");
        SunucuOrtami.Isle("{\"type\":\"member\",\"user\":{\"name\":\"mert\"}}");

        Assert.Equal(0, Olaylar.BekleyenSayi);
        // Gift, like, follow and member each count once toward YokSayilan (4 in all), and none is
        // queued.
        Assert.Equal(yok + 4, B.YokSayilan);
    }

    [Fact]
    public void Kapanis_4001_yeniden_baglanmayi_durdurur_serit_ve_dugmesi_akisi_yeniden_kurar()
    {
        int ws = s.Istek("/ws?"), kapandi = Kapandi4001();
        // Calls the private WsBaslat directly with the code, since the server never validates a
        // code through /durum.
        SunucuOrtami.Cagir("WsBaslat", "KR-ABCD-1234");   // geçerli koddan sonrası

        Assert.True(SunucuOrtami.Bekle(() => Kapandi4001() > kapandi));
        Assert.Equal(("Oyun kodu geçersiz ya da süresi doldu. Menü > OYUN KODU", 2, true), SunucuOrtami.Serit);
        Assert.True(SunucuOrtami.Bekle(() => s.Istek("/ws?") > ws, 5));
        // Running frames for 2.5 s with a condition that never holds lets any reconnect attempt
        // happen. Exactly one /ws request and one 4001 log line prove that none did.
        SunucuOrtami.Bekle(() => false, 2.5);                // geri çekilme 1 sn: döngü sürseydi yeniden bağlanırdı
        Assert.Equal(ws + 1, s.Istek("/ws?"));
        Assert.Equal(kapandi + 1, Kapandi4001());

        int durum = s.Istek("/durum");
        // Single() expects the strip's button to be the only Button under Baglanti. Clicking it
        // starts over with a /durum request.
        B.GetComponentsInChildren<Button>().Single().onClick.Invoke();   // "Yeniden bağlan"
        Assert.True(SunucuOrtami.Bekle(() => B.YerelDemo && s.Istek("/durum") > durum));
    }

    /// <summary>
    /// Counts matches in the whole log, so callers compare before and after rather than checking
    /// absolute values.
    /// </summary>
    static int Kapandi4001() => System.Text.RegularExpressions.Regex.Matches(Motor.Gunluk, "Baglanti: kapandi 4001").Count;

    [Fact]
    public void Kapanis_4002_baska_cihaz_seridini_gosterir()
    {
        // Puts the close code straight into the private queue that Baglanti drains on the main
        // thread. One frame is enough to show the strip.
        SunucuOrtami.Alan<ConcurrentQueue<int>>("kapanis").Enqueue(4002);
        Motor.Kare();
        Assert.Equal(("Bu kod başka bir cihazda açıldı. 30 sn sonra yeniden bağlanılacak.", 2, false), SunucuOrtami.Serit);
    }

    [Fact]
    public void Ulasilamayan_sunucu_kirmizi_serit_gosterir_ve_10_sn_sonra_yeniden_dener()
    {
        var l = new TcpListener(IPAddress.Loopback, 0); l.Start();
        // Binding port 0 gets a free port from the system. Stopping the listener right away leaves
        // an address that refuses connections.
        int kapali = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
        SunucuOrtami.SunucuYap("http://127.0.0.1:" + kapali);
        Ayarlar.V.baglantiKodu = "KR-ABCD-1234";
        B.YenidenBasla();

        Assert.True(SunucuOrtami.Bekle(() => SunucuOrtami.Serit.yazi == "İnternet bağlantısı yok, yeniden deneniyor…"));
        Assert.Equal(2, SunucuOrtami.Serit.renk);
        // While the server is unreachable, the game does not fall back to the local demo.
        Assert.False(B.YerelDemo);

        SunucuOrtami.SunucuYap(s.Adres);                    // sunucu geri geldi
        int durum = s.Istek("/durum");
        Motor.Kare(300);
        // The 300 frames must stay short of the 10 s retry, while the 620 frames in all must reach
        // it. After that, exactly one /durum request arrives and the rejected code leads to demo
        // with Ret.
        Assert.Equal(durum, s.Istek("/durum"));             // 10 sn dolmadan sorulmaz
        Motor.Kare(320);
        Assert.True(SunucuOrtami.Bekle(() => B.YerelDemo && B.KodMesaji == Ret));
        Assert.Equal(durum + 1, s.Istek("/durum"));
    }
}
