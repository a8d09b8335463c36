/*
 * Connects the game to a live-stream relay server, turns the server's messages into in-game
 * events, and shows the connection state on an overlay strip. Start builds the strip and runs the
 * Akis coroutine. Akis normalizes the game code and checks it over HTTP at /durum. On success it
 * starts a background WebSocket task; an invalid or empty code falls back to a server-issued demo
 * code read from a redirect, or to a local demo when none comes. The background task makes no
 * Unity calls: it pushes complete text messages into gelen and close codes into kapanis, and
 * Update drains both on the main thread. Gifts are applied only after HazirBasildi is set, and
 * WsBaslat and YenidenBasla call Durdur first so any earlier socket task sees its token cancelled
 * and stops.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Canlı yayın aktarımı: sunucudan WebSocket ile gelen hediye/beğeni/takip/katılım olaylarını oyuna verir,
/// bağlantı durumunu şeritte gösterir.
///
/// Sunucu → oyun: "status", "lisans", "ayarlar", "gift", "like", "follow", "member"; "chat"/"share" yok sayılır.
///   Kod/süre biterse sunucu socketi 4001 ile kapatır; kod başka cihazda açılınca 4002.
///
/// Oyun → sunucu: { "type":"hazir" } — hediye ekranı HAZIR basılınca.
/// </summary>
public class Baglanti : MonoBehaviour
{
    /// <summary>
    /// Set only by Olustur, so it stays null when Olustur returns early because the gift window was
    /// requested or a test run has no explicit server.
    /// </summary>
    public static Baglanti I;
    /// <summary>Varsayılan yayın sunucusu. Test için "-sunucu URL" ile ezilir.</summary>
    public const string VarsayilanSunucu = "https://canli.oyunevi.example";
    /// <summary>Bu oyunun sunucudaki adı.</summary>
    public const string OYUN = "karkureme";
    /// <summary>
    /// Lazily cached by the Sunucu property; cihaz below is likewise computed once by Cihaz and
    /// reused.
    /// </summary>
    static string sunucu;
    static string cihaz;
    /// <summary>Hediye ekranında HAZIR basıldı mı; basılmadan gelen olaylar yok sayılır.</summary>
    public static bool HazirBasildi;

    /// <summary>
    /// GelenHediye counts every gift message, including ignored ones. UygulananHediye counts only
    /// gifts that reached Olaylar.EtkiGelen. YokSayilan counts gifts, likes and follows dropped
    /// before HAZIR, unmappable gifts, and chat/share messages.
    /// </summary>
    public int GelenHediye, UygulananHediye, YokSayilan;

    /// <summary>
    /// Written by the background receive task and read in Update; a concurrent queue is needed
    /// because producer and consumer run on different threads.
    /// </summary>
    readonly ConcurrentQueue<string> gelen = new ConcurrentQueue<string>();
    /// <summary>
    /// One entry per ended connection attempt: the server's close status, or 0 when connecting or
    /// receiving threw or no close status was given.
    /// </summary>
    readonly ConcurrentQueue<int> kapanis = new ConcurrentQueue<int>();
    /// <summary>
    /// Durdur cancels it and sets it to null; HazirGonder restarts the connection only while it is
    /// null.
    /// </summary>
    CancellationTokenSource iptal;
    /// <summary>
    /// Non-null only between a successful connect and the end of that socket's receive loop, so a
    /// null value means no usable socket.
    /// </summary>
    volatile ClientWebSocket aktifWs;            // HazirGonder ana iş parçacığından buna gönderir
    /// <summary>
    /// Kept so YenidenBasla can stop a still-running Akis before starting a new one, leaving at
    /// most one code check in flight.
    /// </summary>
    Coroutine akis;

    /// <summary>Sunucunun "ayarlar" mesajından: hediye adı/kimliği → aksiyon, ve bilinmeyenin yedeği.</summary>
    List<(string ad, string hediyeId, string aksiyon)> sunucuEsleme;
    /// <summary>
    /// When null, Hediye falls back to Ayarlar.V.bilinmeyenHediye; an empty string from the server
    /// disables the fallback entirely.
    /// </summary>
    string sunucuBilinmeyen;

    Canvas tuval;
    RectTransform serit;
    Image seritZemin;
    Text seritYazi;
    Button seritDugme;
    CanvasGroup seritGrup;
    Text demoYazi;
    /// <summary>
    /// Countdown in seconds for the green message only; SeritKare hides the strip when it reaches
    /// zero.
    /// </summary>
    float seritT;
    /// <summary>
    /// Current strip colour code as used by Serit: 0 means hidden, whatever text is set.
    /// </summary>
    int seritRenk;
    /// <summary>
    /// Kept so Serit can shrink the text's right inset when the reconnect button is visible.
    /// </summary>
    RectTransform seritYaziRT;

    /// <summary>
    /// These properties are reset at the start of Akis and then filled from /durum and from
    /// "status" and "lisans" messages; they expose connection state to other code.
    /// </summary>
    public string Kod { get; private set; } = "";
    public string KodMesaji { get; private set; } = "";                  // geçerliyse ✓ ile
    public string Kullanici { get; private set; } = "";
    /// <summary>
    /// -1 means the server gave no remaining-day count.
    /// </summary>
    public int KalanGun { get; private set; } = -1;
    public bool KodGecerli { get; private set; }
    public bool Demo { get; private set; }
    public bool YerelDemo { get; private set; }
    public string DurumKodu { get; private set; } = "";
    public string DurumYazi { get; private set; } = "";
    /// <summary>Bu oturumda fark edilen yeni sürüm — boşsa yok.</summary>
    public string YeniSurum { get; private set; } = "";

    /// <summary>
    /// Runs before the first scene loads, and DontDestroyOnLoad keeps the object alive across scene
    /// changes.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void Olustur()
    {
        if (HediyePenceresi.Istendi) return;
        // An explicit -sunucu argument overrides the test-mode silence, so tests can still connect
        // to a chosen server.
        if (Ayarlar.Arg("-test") != null && Ayarlar.Arg("-sunucu") == null) return;   // testte sessiz
        var go = new GameObject("Baglanti");
        DontDestroyOnLoad(go);
        I = go.AddComponent<Baglanti>();
    }

    public static string Sunucu
    {
        get
        {
            if (sunucu == null) sunucu = (Ayarlar.Arg("-sunucu") ?? VarsayilanSunucu).TrimEnd('/');
            return sunucu;
        }
    }

    /// <summary>Anonim cihaz kimliği: ham kimliğin SHA256 özetinin başı — ham kimlik iletilmez.</summary>
    public static string Cihaz
    {
        get
        {
            if (cihaz != null) return cihaz;
            using var sha = SHA256.Create();
            // The fixed prefix is hashed together with the device identifier, so the same device
            // yields the same value on every run.
            var ham = sha.ComputeHash(Encoding.UTF8.GetBytes("kr-cihaz|" + SystemInfo.deviceUniqueIdentifier));
            var sb = new StringBuilder();
            // Keeps the first 16 of the 32 hash bytes as 32 lowercase hex characters.
            for (int i = 0; i < 16; i++) sb.Append(ham[i].ToString("x2"));
            cihaz = sb.ToString();
            return cihaz;
        }
    }

    /// <summary>
    /// Sent with /durum and the WebSocket URL, and compared in SurumSor against the server's latest
    /// version.
    /// </summary>
    static string Surum => Application.version;

    string AkisAdresi(string kod)
    {
        var s = Sunucu;
        string ws = s.StartsWith("https://") ? "wss://" + s.Substring(8)
                  : s.StartsWith("http://") ? "ws://" + s.Substring(7) : s;
        // Only kod and surum are escaped; Cihaz is hex and OYUN is a constant, so neither needs
        // escaping.
        return ws + "/ws?kod=" + Uri.EscapeDataString(kod) + "&cihaz=" + Cihaz + "&oyun=" + OYUN
             + "&surum=" + Uri.EscapeDataString(Surum);
    }

    /// <summary>Büyük harfe çevirir, harf/rakam dışını atar; iki harfle başlayan 10 karakterlik kodu XX-XXXX-XXXX biçimine getirir. ("kr-ab12-cd34" → "KR-AB12-CD34")</summary>
    public static string KodDuzelt(string k)
    {
        var ayir = new StringBuilder();
        // A null input is treated as empty, so the result is "".
        foreach (char c in (k ?? "").ToUpperInvariant())
            if (char.IsLetterOrDigit(c) && c < 128) ayir.Append(c);
        var saf = ayir.ToString();
        // Example: "kr ab12 cd34" becomes "KRAB12CD34", which has length 10 and starts with two
        // letters, so it returns "KR-AB12-CD34"; a 9-character result would be returned without
        // dashes.
        if (saf.Length == 10 && char.IsLetter(saf[0]) && char.IsLetter(saf[1]))
            return saf.Substring(0, 2) + "-" + saf.Substring(2, 4) + "-" + saf.Substring(6);
        return saf;
    }

    /// <summary>Bağlantıyı baştan kurar.</summary>
    public void YenidenBasla()
    {
        // The socket task is cancelled before the coroutine is replaced, so an old socket cannot
        // keep delivering messages after the restart.
        Durdur();
        if (akis != null) StopCoroutine(akis);
        akis = StartCoroutine(Akis());
    }

    void Durdur()
    {
        // Any exception from Cancel is swallowed so teardown from OnDestroy or OnApplicationQuit
        // still clears the fields.
        try { iptal?.Cancel(); } catch { }
        iptal = null;
        // Clearing aktifWs stops HazirGonder from sending on the old socket; the old task disposes
        // that socket through its using declaration.
        aktifWs = null;
    }

    void Start()
    {
        // The strip is built first because Serit returns early while seritYazi is missing, which
        // would drop the first status texts from Akis.
        SeritKur();
        YenidenBasla();
        StartCoroutine(SurumSor());                  // güncelleme bildirimi — beklenmez, arayüzü kilitlemez
        StartCoroutine(HediyeTablo.ResimleriIndir(null));
    }

    /// <summary>
    /// Both handlers cancel the background socket loop so it does not keep reconnecting after the
    /// component or the application is gone.
    /// </summary>
    void OnDestroy() => Durdur();
    void OnApplicationQuit() => Durdur();

    IEnumerator Akis()
    {
        // Resets everything a previous run may have set, since YenidenBasla can run Akis many
        // times per session.
        Demo = false; YerelDemo = false; KodGecerli = false; KodMesaji = ""; Kullanici = ""; KalanGun = -1;

        // A -kod command-line argument takes priority over the saved code, and the normalized
        // result is written back to the settings.
        Kod = KodDuzelt(Ayarlar.Arg("-kod") ?? Ayarlar.V.baglantiKodu);
        Ayarlar.V.baglantiKodu = Kod;

        // A badly formed code is cleared, so the while loop is skipped and the demo path below
        // runs while the explanatory message stays visible.
        if (Kod.Length > 0 && !SunucuBaglanti.KodBicimiGecerli(Kod, out _))
        {
            KodMesaji = "Kar Küreme oyun kodu KR- ile başlar (ör. KR-ABCD-1234).";
            Kod = "";                       // boş kod → demo
        }

        // The loop repeats only on network failure. A valid code ends the coroutine with yield
        // break, and a server rejection breaks out into the demo path.
        while (Kod.Length > 0)
        {
            bool ulasildi = false;
            Dictionary<string, object> y = null;
            yield return Getir("/durum?kod=" + Uri.EscapeDataString(Kod) + "&oyun=" + OYUN + "&cihaz=" + Cihaz + "&surum=" + Uri.EscapeDataString(Surum),
                  (ok, m) => { ulasildi = ok; if (ok) y = MiniJson.Nesne(m); });
            // An unparsed response is treated like no network and retried after a 10-second
            // real-time wait, which Time.timeScale does not affect.
            if (!ulasildi || y == null)
            {
                Serit("İnternet bağlantısı yok, yeniden deneniyor…", 2, false);
                yield return new WaitForSecondsRealtime(10f);
                continue;
            }
            if (MiniJson.Bool(y, "ok"))
            {
                KodGecerli = true;
                Demo = MiniJson.Bool(y, "demo");
                Spiker.Izin = MiniJson.Bool(y, "spiker");
                if (Spiker.Izin) Spiker.Hazirla();
                Kullanici = MiniJson.Metin(y, "kullanici");
                KalanGun = (int)MiniJson.Sayi(y, "kalanGun", -1);
                // Because + binds tighter than ?:, the day suffix is added only in the non-demo
                // branch. Example: user "abc", kalanGun 12, sinirsiz false gives "@abc ✓ · 12
                // gün"; in a demo it is just "Deneme kodu".
                KodMesaji = Demo ? "Deneme kodu" : (Kullanici.Length > 0 ? "@" + Kullanici + " ✓" : "Geçerli ✓")
                          + (KalanGun >= 0 && !MiniJson.Bool(y, "sinirsiz") ? " · " + KalanGun + " gün" : "");
                Gunluk.Yaz("Baglanti: kod gecerli " + Kod + " demo=" + Demo);
                // From here the background task handles reconnection, so Akis ends.
                WsBaslat(Kod);
                yield break;
            }
            // The server's own rejection text is shown, with a generic message when it sends none,
            // before falling back to demo.
            KodMesaji = MiniJson.Metin(y, "mesaj");
            if (KodMesaji.Length == 0) KodMesaji = "Oyun kodu geçersiz.";
            Gunluk.Yaz("Baglanti: kod gecersiz: " + KodMesaji);
            break;
        }

        string demoKod = null; bool cevap = false;
        // cevap is true when the server answered at all, which separates "no demo offered" from
        // "server unreachable" in the log below.
        yield return DemoKodu((k, ulasti) => { demoKod = k; cevap = ulasti; });
        if (!string.IsNullOrEmpty(demoKod))
        {
            Demo = true;
            Gunluk.Yaz("Baglanti: demo kodu alindi");
            WsBaslat(demoKod);
        }
        else
        {
            // In local demo no socket is opened; Update drives DemoIzleyici instead, and the strip
            // is hidden.
            YerelDemo = true;
            Gunluk.Yaz("Baglanti: sunucu demosu yok (" + (cevap ? "oyun satista degil" : "ulasilamadi") + "), yerel demo");
            Serit("", 0, false);
        }
    }

    /// <summary>Sunucunun verdiği demo kodunu ister. Yoksa/ulaşılamazsa null — o zaman yerel demo.</summary>
    IEnumerator DemoKodu(Action<string, bool> sonuc)
    {
        using (var r = UnityWebRequest.Get(Sunucu + "/deneme?oyun=" + OYUN))
        {
            // With redirects disabled, the 302 response itself arrives and its Location header can
            // be read for the code.
            r.redirectLimit = 0;     // 302 Location okunacak
            r.timeout = 10;
            yield return r.SendWebRequest();
            // Both header spellings are tried, and a missing header becomes "" so IndexOf simply
            // finds nothing.
            var konum = r.GetResponseHeader("Location") ?? r.GetResponseHeader("location") ?? "";
            int i = konum.IndexOf("kod=", StringComparison.Ordinal);
            if (i >= 0)
            {
                // Example: Location "...?kod=kr-abcd-1234&x=1" gives "kr-abcd-1234" after cutting
                // at '&', which is then unescaped and normalized to "KR-ABCD-1234".
                var k = konum.Substring(i + 4);
                int a = k.IndexOf('&'); if (a >= 0) k = k.Substring(0, a);
                sonuc(KodDuzelt(Uri.UnescapeDataString(k)), true);
            }
            else sonuc(null, r.responseCode > 0);
        }
    }

    IEnumerator Getir(string yol, Action<bool, string> sonuc)
    {
        using (var r = UnityWebRequest.Get(Sunucu + yol))
        {
            r.timeout = 10;
            yield return r.SendWebRequest();
            // 4xx yanıtları da gövdeleriyle okunur
            bool ok = r.result != UnityWebRequest.Result.ConnectionError
                   && r.result != UnityWebRequest.Result.DataProcessingError
                   && r.responseCode > 0 && r.responseCode < 500;
            sonuc(ok, ok ? r.downloadHandler.text : null);
        }
    }

    IEnumerator SurumSor()
    {
        Dictionary<string, object> y = null;
        // Any failure leaves y null, so YeniSurum stays empty and nothing is shown.
        yield return Getir("/indir/karkureme/surum.json", (ok, m) => { if (ok) y = MiniJson.Nesne(m); });
        if (y != null && MiniJson.Bool(y, "ok"))
        {
            string en = MiniJson.Metin(y, "surum");
            if (SurumBuyuk(en, Surum))
            {
                YeniSurum = en;
                Gunluk.Yaz("Baglanti: yeni surum var " + en);
            }
        }
    }

    /// <summary>"2026.7.25" &gt; "2026.7.5" türü sayı karşılaştırma (string karşılaştırma 2026.7.25 &lt; 2026.7.5 der).</summary>
    static bool SurumBuyuk(string a, string b)
    {
        var pa = (a ?? "").Split('.');
        var pb = (b ?? "").Split('.');
        // Missing or non-numeric parts count as 0, so "1.2" equals "1.2.0". Example: "2026.7.25"
        // against "2026.7.5" matches until the third part, where 25 > 5 returns true.
        for (int i = 0; i < Math.Max(pa.Length, pb.Length); i++)
        {
            int na = int.TryParse(i < pa.Length ? pa[i] : "0", out int x) ? x : 0;
            int nb = int.TryParse(i < pb.Length ? pb[i] : "0", out int x2) ? x2 : 0;
            if (na != nb) return na > nb;
        }
        // Equal versions return false, so only a strictly newer server version is reported.
        return false;
    }

    /// <summary>Ayarlar'daki "İndir" — son sürüm kurulum sayfası.</summary>
    public void IndirmeSayfasi() => Application.OpenURL(Sunucu + "/indir/karkureme");

    /// <summary>Ayarlar'daki satın alma sayfası.</summary>
    public void SatinAl() => Application.OpenURL("https://oyunevi.example/fiyatlar");

    // ---------- WebSocket ----------

    void WsBaslat(string kod)
    {
        Durdur();
        // Each task captures its own token, so an older loop still sees its own cancellation after
        // iptal has been replaced.
        iptal = new CancellationTokenSource();
        var tok = iptal.Token;
        string url = AkisAdresi(kod);
        Serit("Sunucuya bağlanılıyor…", 1, false);

        Task.Run(async () =>
        {
            // Reconnect delay in milliseconds. It is reset to 1000 after each successful connect,
            // so it grows only across consecutive failures: 1000, 2000, 4000, 8000, then a cap of
            // 15000.
            int bekle = 1000;
            while (!tok.IsCancellationRequested)
            {
                int kodc = 0;
                try
                {
                    using var ws = new ClientWebSocket();
                    // A failed connect throws into the catch below and is reported as close code
                    // 0.
                    await ws.ConnectAsync(new Uri(url), tok);
                    bekle = 1000;
                    aktifWs = ws;
                    // "hazir" is resent on every reconnect once HAZIR has been pressed, so a fresh
                    // server session knows gifts may be applied.
                    if (HazirBasildi) await Gonder(ws, "{\"type\":\"hazir\"}", tok);

                    // A message larger than the 64 KB buffer arrives in several receives, which sb
                    // joins until EndOfMessage.
                    var tampon = new byte[64 * 1024];
                    var sb = new StringBuilder();
                    while (ws.State == WebSocketState.Open && !tok.IsCancellationRequested)
                    {
                        var seg = await ws.ReceiveAsync(new ArraySegment<byte>(tampon), tok);
                        // A close frame ends the loop; the status it carried is read from
                        // CloseStatus just after.
                        if (seg.MessageType == WebSocketMessageType.Close) break;
                        sb.Append(Encoding.UTF8.GetString(tampon, 0, seg.Count));
                        if (seg.EndOfMessage)
                        {
                            gelen.Enqueue(sb.ToString());
                            sb.Clear();
                        }
                    }
                    // Server-defined codes such as 4001 and 4002 arrive here; a socket closed
                    // without a status leaves kodc at 0.
                    if (ws.CloseStatus.HasValue) kodc = (int)ws.CloseStatus.Value;
                    aktifWs = null;
                }
                catch (Exception) { aktifWs = null; }

                // A cancelled loop ends without reporting to Update, so a deliberate restart shows
                // no "connection lost" message.
                if (tok.IsCancellationRequested) break;
                // Every other ending is reported, including exceptions (code 0), so Update can
                // pick the strip message.
                kapanis.Enqueue(kodc);

                // After 4001 no reconnect is attempted until YenidenBasla runs again; Update shows
                // the reason and re-queries /durum.
                if (kodc == 4001) break;                 // geçersiz/süresi dolmuş kod → kapat
                // Task.Delay throws when cancelled, and that ends the wait early. Code 4002 waits
                // a fixed 30 seconds instead of the backoff; the backoff still doubles afterwards.
                try { await Task.Delay(kodc == 4002 ? 30_000 : bekle, tok); } catch { }   // başka cihaz açtıysa 30 sn, değilse artan bekleme
                // Cap sequence: 1000, 2000, 4000, 8000, then 15000 ms for every later failure.
                bekle = Math.Min(bekle * 2, 15000);
            }
        }, tok);
    }

    static async Task Gonder(ClientWebSocket ws, string metin, CancellationToken tok)
    {
        // All exceptions are swallowed so a send on a closing socket neither faults the unobserved
        // Task.Run nor stops the receive loop.
        try
        {
            var b = Encoding.UTF8.GetBytes(metin);
            await ws.SendAsync(new ArraySegment<byte>(b), WebSocketMessageType.Text, true, tok);
        }
        catch (Exception) { }
    }

    /// <summary>Hediye ekranı HAZIR basıldı: sunucuya bildirir; bundan sonra gelen hediyeler uygulanır.</summary>
    public void HazirGonder()
    {
        // The flag is set before the socket check so that, if no socket is open, the next
        // successful connect sends "hazir" itself.
        HazirBasildi = true;
        // A local copy is used because the background task can set aktifWs to null between the
        // check and the send.
        var ws = aktifWs;
        if (ws == null || ws.State != WebSocketState.Open)
        {
            // Bağlantı yoksa yeniden kurulur; bağlanınca "hazir" gönderilir
            if (!YerelDemo && iptal == null) YenidenBasla();
            return;
        }
        // CancellationToken.None keeps this send independent of the session token.
        Task.Run(() => Gonder(ws, "{\"type\":\"hazir\"}", CancellationToken.None));
        Gunluk.Yaz("Baglanti: hazir gonderildi");
    }

    // ---------- Ana iş parçacığı ----------

    void Update()
    {
        // At most 60 messages per frame bounds the frame cost of a burst; the rest wait for later
        // frames.
        for (int i = 0; i < 60 && gelen.TryDequeue(out var msg); i++) Isle(msg);

        // Close codes are drained completely each frame, since there are few of them.
        while (kapanis.TryDequeue(out var k))
        {
            if (k == 4001)
            {
                // On 4001 the last "hata" status text from the server is preferred over the
                // generic expiry message.
                Serit(DurumKodu == "hata" && DurumYazi.Length > 0 ? DurumYazi
                      : "Oyun kodu geçersiz ya da süresi doldu. Menü > OYUN KODU", 2, true);
                KodGecerli = false;
                // Re-asks /durum so KodMesaji gets the server's reason for rejecting the code.
                StartCoroutine(DurumYenidenSor());
            }
            else if (k == 4002) Serit("Bu kod başka bir cihazda açıldı. 30 sn sonra yeniden bağlanılacak.", 2, false);
            else Serit("Bağlantı koptu, yeniden deneniyor…", 2, true);
            Gunluk.Yaz("Baglanti: kapandi " + k);
        }

        // Yerel demoda izleyici senaryosu oyun sırasında burada işler
        if (YerelDemo && HazirBasildi && Oyun.O != null && Oyun.O.Oynaniyor && !Oyun.O.demo)
            DemoIzleyici.Kare(Time.deltaTime);

        // Runs every frame so fading and the green-message timeout keep advancing.
        SeritKare();
    }

    IEnumerator DurumYenidenSor()
    {
        Dictionary<string, object> y = null;
        yield return Getir("/durum?kod=" + Uri.EscapeDataString(Kod) + "&oyun=" + OYUN + "&cihaz=" + Cihaz,
                           (ok, m) => { if (ok) y = MiniJson.Nesne(m); });
        // Only a reachable server that says ok false overwrites the message; a network failure
        // leaves it as it was.
        if (y != null && !MiniJson.Bool(y, "ok"))
        {
            KodGecerli = false;
            KodMesaji = MiniJson.Metin(y, "mesaj");
        }
    }

    void Isle(string json)
    {
        var m = MiniJson.Nesne(json);
        // Unparseable messages are dropped, and types not listed in the switch fall through
        // without being counted.
        if (m == null) return;
        var tur = MiniJson.Metin(m, "type");
        switch (tur)
        {
            case "status":
            {
                var durum = MiniJson.Metin(m, "durum");
                bool ok = MiniJson.Bool(m, "ok");
                var text = MiniJson.Metin(m, "text");
                // With no "durum" field the code is derived from ok: "bagli" when true,
                // "baglaniyor" when false. DurumYazi keeps its earlier text when none is sent.
                DurumKodu = durum.Length > 0 ? durum : (ok ? "bagli" : "baglaniyor");
                if (text.Length > 0) DurumYazi = text;
                Gunluk.Yaz("Baglanti: durum " + DurumKodu + " \"" + text + "\"");
                // In demo sessions the strip stays hidden whatever the status says.
                if (Demo || DurumKodu == "demo") Serit("", 0, false);
                else if (ok) Serit(text.Length > 0 ? text : "Bağlandı ✓", 3, false);
                else if (text.Length > 0)
                {
                    // Waiting states show yellow (1) and all other problems red (2). Example:
                    // "uyku" is yellow with the button, "limit" is yellow without it, "hata" is
                    // red with it. A not-ok status with no text leaves the strip unchanged.
                    bool bekliyor = DurumKodu == "bekleniyor" || DurumKodu == "baglaniyor"
                                 || DurumKodu == "limit" || DurumKodu == "uyku";
                    bool dugme = DurumKodu == "yayinYok" || DurumKodu == "uyku"
                              || DurumKodu == "bekleniyor" || DurumKodu == "koptu" || DurumKodu == "hata";
                    Serit(DurumKodu == "yayinYok" ? "Yayın bulunamadı. Yayın açılınca: Yeniden bağlan" : text,
                          bekliyor ? 1 : 2, dugme);
                }
                break;
            }
            case "lisans":
            {
                // A "lisans" message can switch Demo either way mid-session; Kullanici is replaced
                // only by a non-empty name.
                Demo = MiniJson.Bool(m, "demo");
                Spiker.Izin = MiniJson.Bool(m, "spiker");
                if (Spiker.Izin) Spiker.Hazirla();
                var kul = MiniJson.Metin(m, "kullanici");
                if (kul.Length > 0) Kullanici = kul;
                break;
            }
            case "ayarlar":
            {
                Ayarlarla(m);
                break;
            }
            case "gift":
            {
                Hediye(m);
                break;
            }
            case "like":
            case "follow":
            case "member":
            {
                BegeniTakip(m, tur);
                break;
            }
            case "chat":
            case "share":
            {
                YokSayilan++;
                Gunluk.Yaz("Baglanti: " + tur + " yok sayildi");
                break;
            }
        }
    }

    void Ayarlarla(Dictionary<string, object> m)
    {
        Dictionary<string, object> a = null;
        if (m.TryGetValue("ayarlar", out var ob))
            a = ob as Dictionary<string, object>;
        // A missing or empty settings object drops the server mapping and fallback, so gifts go
        // back to the local lookup.
        if (a == null || a.Count == 0)
        {
            sunucuEsleme = null;
            sunucuBilinmeyen = null;
            Gunluk.Yaz("Baglanti: ayarlar bos, yerel esleme");
            return;
        }
        // If "hediyeler" is missing or not a list, the previous mapping is kept; list items that
        // are not objects are skipped.
        if (a.TryGetValue("hediyeler", out var hb))
        {
            var arr = hb as List<object>;
            if (arr != null)
            {
                sunucuEsleme = new List<(string, string, string)>();
                foreach (var o in arr)
                {
                    var d = o as Dictionary<string, object>;
                    if (d != null)
                    {
                        sunucuEsleme.Add((MiniJson.Metin(d, "hediye"), MiniJson.Metin(d, "hediyeId"), MiniJson.Metin(d, "aksiyon")));
                    }
                }
            }
        }
        // The fallback is replaced only when its key is present, and an empty value disables the
        // local fallback in Hediye.
        if (a.ContainsKey("bilinmeyenHediye")) sunucuBilinmeyen = MiniJson.Metin(a, "bilinmeyenHediye");
        Gunluk.Yaz("Baglanti: sunucu eslemesi " + (sunucuEsleme != null ? sunucuEsleme.Count + " hediye" : "yerel")
                   + ", bilinmeyen=" + (sunucuBilinmeyen ?? "-"));
    }

    /// <summary>Beğeni / takip / katılım akışı. Hazır basılmamışsa yok sayar.</summary>
    void BegeniTakip(Dictionary<string, object> m, string tur)
    {
        // Before HAZIR, likes, follows and joins are only counted as ignored.
        if (!HazirBasildi) { YokSayilan++; return; }
        string isim = "";
        if (m.TryGetValue("user", out var ob) && ob is Dictionary<string, object> um)
        {
            isim = MiniJson.Metin(um, "name");
            if (isim.Length == 0) isim = MiniJson.Metin(um, "id");
        }
        // Longer names are cut to 29 characters plus an ellipsis, 30 characters in total.
        if (isim.Length > 30) isim = isim.Substring(0, 29) + "…";
        // A missing, zero or negative count becomes 1.
        var adet = Mathf.Max(1, (int)MiniJson.Sayi(m, "count", 1));
        // Maps the server type to the game's event name: like becomes begeni, member becomes
        // katilim, and follow becomes takip.
        Olaylar.Gelen(new OlayVeri
        {
            tur = tur == "like" ? "begeni" : (tur == "member" ? "katilim" : "takip"),
            adet = adet,
            kullanici = isim
        });
        Gunluk.Yaz("Baglanti: " + tur + " x" + adet + " (" + isim + ")");
    }

    void Hediye(Dictionary<string, object> m)
    {
        // Counted before the HAZIR check, so this total includes gifts that are later ignored.
        GelenHediye++;

        // Hazır basılmadan gelen hediye yok sayılır
        if (!HazirBasildi)
        {
            YokSayilan++;
            Gunluk.Yaz("Baglanti: hazir oncesi hediye yok sayildi");
            return;
        }

        var ad = MiniJson.Metin(m, "giftName");
        var id = MiniJson.Metin(m, "giftId");
        var adet = Mathf.Max(1, (int)MiniJson.Sayi(m, "count", 1));

        string aksiyon = null;
        // The first matching entry wins. A match is an equal non-empty id or a case-insensitive
        // equal non-empty name, so blank fields never match.
        if (sunucuEsleme != null)
            foreach (var t in sunucuEsleme)
                if ((t.hediyeId.Length > 0 && t.hediyeId == id) || (t.ad.Length > 0 && string.Equals(t.ad, ad, StringComparison.OrdinalIgnoreCase)))
                { aksiyon = t.aksiyon; break; }

        Hediye h;
        if (aksiyon != null)
        {
            // A server action that is not a Hediye name drops the gift without trying the local
            // lookup.
            if (!Enum.TryParse(aksiyon, out h)) { YokSayilan++; return; }
        }
        else if (!Olaylar.EtkiBul(ad, out h))
        {
            // A null server fallback defers to the local setting; an empty one, or a name that
            // does not parse, drops the gift.
            var bil = sunucuBilinmeyen ?? Ayarlar.V.bilinmeyenHediye;
            if (string.IsNullOrEmpty(bil) || !Enum.TryParse(bil, out h))
            { YokSayilan++; Gunluk.Yaz("Eslemesiz hediye: " + ad); return; }
        }

        // İsim yoksa kimlik; göreli foto sunucu adresiyle, dış avatar sunucu üzerinden alınır.
        string isim = "", foto = "";
        if (m.TryGetValue("user", out var ob) && ob is Dictionary<string, object> um)
        {
            isim = MiniJson.Metin(um, "name"); if (isim.Length == 0) isim = MiniJson.Metin(um, "id");
            var f = MiniJson.Metin(um, "foto"); var av = MiniJson.Metin(um, "avatar");
            if (f.StartsWith("/")) foto = Sunucu + f;
            else if (av.StartsWith("http")) foto = Sunucu + "/img?u=" + Uri.EscapeDataString(av);
        }
        if (isim.Length > 30) isim = isim.Substring(0, 29) + "…";

        // Counted only after a Hediye value was found, just before it is handed on.
        UygulananHediye++;
        Gunluk.Yaz("Baglanti: hediye " + ad + " x" + adet + " -> " + h + " (" + isim + ")" + (aksiyon != null ? " [sunucu eslemesi]" : ""));
        Olaylar.EtkiGelen(h, adet, isim, foto);
    }

    // ---------- Durum şeridi ----------

    void SeritKur()
    {
        var go = new GameObject("BaglantiSeridi");
        go.transform.SetParent(transform, false);
        tuval = go.AddComponent<Canvas>();
        tuval.renderMode = RenderMode.ScreenSpaceOverlay;
        // The screen-space overlay with sorting order 30 draws above overlay canvases with lower
        // orders.
        tuval.sortingOrder = 30;
        var sc = go.AddComponent<CanvasScaler>();
        sc.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        sc.referenceResolution = new Vector2(1080, 1920);
        // Scales from a 1080x1920 reference, weighting width and height equally.
        sc.matchWidthOrHeight = 0.5f;
        go.AddComponent<GraphicRaycaster>();

        var ttf = Arayuz.YaziTipiYukle();

        serit = new GameObject("Serit").AddComponent<RectTransform>();
        serit.SetParent(go.transform, false);
        serit.anchorMin = serit.anchorMax = new Vector2(0.5f, 1f);
        serit.pivot = new Vector2(0.5f, 1f);
        // Anchored to the top centre and hanging 169.6 units below the top edge, at 860x60.
        serit.anchoredPosition = new Vector2(0, -169.6f);
        serit.sizeDelta = new Vector2(860, 60);
        seritZemin = serit.gameObject.AddComponent<Image>();
        seritZemin.sprite = Gorunum.Hap();
        seritZemin.type = Image.Type.Sliced;
        seritZemin.color = new Color(1f, 1f, 1f, 0.95f);
        // The background takes no clicks, so only the button inside the strip reacts.
        seritZemin.raycastTarget = false;

        seritYazi = new GameObject("Yazi").AddComponent<Text>();
        seritYazi.transform.SetParent(serit, false);
        seritYazi.font = ttf;
        seritYazi.fontStyle = Arayuz.Stil;
        seritYazi.fontSize = 28;
        seritYazi.alignment = TextAnchor.MiddleCenter;
        seritYazi.raycastTarget = false;
        // Dar ekranda yazı 18-28 arası sığdırılır
        seritYazi.resizeTextForBestFit = true;
        seritYazi.resizeTextMinSize = 18;
        seritYazi.resizeTextMaxSize = 28;
        seritYazi.horizontalOverflow = HorizontalWrapMode.Wrap;
        seritYazi.verticalOverflow = VerticalWrapMode.Overflow;
        var rt = seritYazi.rectTransform;
        rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one;
        // 16-unit side padding; Serit changes the right inset when the button is shown.
        rt.offsetMin = new Vector2(16, 2); rt.offsetMax = new Vector2(-16, -2);
        seritYaziRT = rt;
        Gorunum.Suslu(seritYazi, Color.white, Color.white, Gorunum.Lacivert, 3f, 3f, 0.45f);

        var db = new GameObject("YenidenBagla").AddComponent<Image>();
        db.transform.SetParent(serit, false);
        db.sprite = Gorunum.Dugme();
        db.type = Image.Type.Sliced;
        db.color = new Color(0.98f, 0.62f, 0.14f);
        var drt = db.rectTransform;
        drt.anchorMin = drt.anchorMax = new Vector2(1f, 0.5f);
        drt.pivot = new Vector2(1f, 0.5f);
        drt.anchoredPosition = new Vector2(-6, 0);
        drt.sizeDelta = new Vector2(250, 48);
        seritDugme = db.gameObject.AddComponent<Button>();
        seritDugme.onClick.AddListener(() =>
        {
            Gunluk.Yaz("Menu tik: Yeniden bağlan");
            // With a valid or demo code, "hazir" is resent, and HazirGonder may itself restart
            // when no socket is open; the restart below covers every case without a live socket.
            if (KodGecerli || Demo) HazirGonder();
            if (aktifWs == null) YenidenBasla();
        });
        var dy = new GameObject("Yazi").AddComponent<Text>();
        dy.transform.SetParent(db.transform, false);
        dy.font = ttf;
        dy.fontStyle = Arayuz.Stil;
        dy.fontSize = 26;
        dy.color = Color.white;
        dy.alignment = TextAnchor.MiddleCenter;
        dy.text = "Yeniden bağlan";
        dy.raycastTarget = false;
        var dyrt = dy.rectTransform;
        dyrt.anchorMin = Vector2.zero; dyrt.anchorMax = Vector2.one;
        dyrt.offsetMin = dyrt.offsetMax = Vector2.zero;
        Gorunum.Suslu(dy, Color.white, Color.white, Gorunum.Lacivert, 3f, 3f, 0.4f);

        seritGrup = serit.gameObject.AddComponent<CanvasGroup>();
        // Starts fully transparent; SeritKare fades it toward visible only when seritRenk is
        // non-zero.
        seritGrup.alpha = 0;

        demoYazi = new GameObject("Demo").AddComponent<Text>();
        demoYazi.transform.SetParent(go.transform, false);
        demoYazi.font = ttf;
        demoYazi.fontStyle = Arayuz.Stil;
        demoYazi.fontSize = 24;
        demoYazi.color = new Color(1f, 0.85f, 0.45f, 0.9f);
        demoYazi.alignment = TextAnchor.UpperRight;
        demoYazi.raycastTarget = false;
        demoYazi.text = "DEMO";
        var dmrt = demoYazi.rectTransform;
        dmrt.anchorMin = dmrt.anchorMax = new Vector2(1f, 1f);
        dmrt.pivot = new Vector2(1f, 1f);
        // Placed near the top-right corner, below the strip's band.
        dmrt.anchoredPosition = new Vector2(-129.6f, -257.6f);
        dmrt.sizeDelta = new Vector2(700, 34);
        Gorunum.Suslu(demoYazi, Color.white, Color.white, Gorunum.Lacivert, 3f, 3f, 0.45f);
        demoYazi.color = new Color(1f, 0.85f, 0.45f, 0.95f);     // üstteki renk Suslu ile ezilir
        // Starts hidden: empty text sets seritRenk to 0.
        Serit("", 0, false);
    }

    /// <summary>renk: 0 gizli, 1 sarı (bekliyor), 2 kırmızı (sorun), 3 yeşil (bağlı)</summary>
    void Serit(string metin, int renk, bool dugme)
    {
        if (!seritYazi) return;                             // SeritKur'dan önce çağrılabilir
        // Empty text forces the hidden state, whatever colour is passed.
        seritRenk = string.IsNullOrEmpty(metin) ? 0 : renk;
        seritYazi.text = metin ?? "";
        // Codes 0 and 1 share the yellow tint; 0 is invisible anyway.
        seritYazi.color = renk == 3 ? new Color(0.50f, 1f, 0.60f)
                        : renk == 2 ? new Color(1f, 0.55f, 0.50f) : new Color(1f, 0.88f, 0.50f);
        if (seritDugme) seritDugme.gameObject.SetActive(dugme && seritRenk != 0);
        // With the button shown, the right inset is 264: the 250-wide button, its 6-unit margin
        // and an 8-unit gap.
        if (seritYaziRT) seritYaziRT.offsetMax = new Vector2(dugme && seritRenk != 0 ? -264 : -16, -2);
        seritT = renk == 3 ? 3f : 0;                        // yeşil mesaj 3 sn sonra söner
    }

    void SeritKare()
    {
        if (!seritGrup) return;
        if (seritRenk == 3)
        {
            // Unscaled time keeps the countdown running when Time.timeScale is 0.
            seritT -= Time.unscaledDeltaTime;
            if (seritT <= 0) seritRenk = 0;
        }
        bool acik = Oyun.O != null && Oyun.O.menu != null && Oyun.O.menu.Acik;
        // At a rate of 4 per second, a full fade takes 0.25 s. An open menu hides the strip.
        seritGrup.alpha = Mathf.MoveTowards(seritGrup.alpha, seritRenk != 0 && !acik ? 1f : 0f, Time.unscaledDeltaTime * 4f);
        // Raycasts are blocked only while the strip is meant to show, so an invisible button
        // cannot be clicked.
        seritGrup.blocksRaycasts = seritRenk != 0 && !acik;
        // Demo rozeti: menü kapalıyken ve oyunun kendi demosu dışında görünür
        bool demoRozet = (Demo || YerelDemo) && (Oyun.O == null || !Oyun.O.demo) && !acik;
        // SetActive is called only when the state actually changes.
        if (demoYazi.gameObject.activeSelf != demoRozet) demoYazi.gameObject.SetActive(demoRozet);
    }
}
