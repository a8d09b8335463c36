// Unity stand-in: UnityEngine.Networking — UnityWebRequest over real HTTP (System.Net.Http) and
// file:// URLs; the request runs on a Task and the frame loop polls isDone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using StbImageSharp;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }          // saniye; 0 = sınırsız
        public int redirectLimit { get; set; } = 32;
        public DownloadHandler downloadHandler { get; set; }

        readonly Dictionary<string, string> istekBaslik = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> yanitBaslik;
        volatile bool bitti;
        Result sonuc = Result.InProgress;
        long kod;
        string hata;
        volatile bool durduruldu;
        CancellationTokenSource iptal;
        UnityWebRequestAsyncOperation islem;

        internal UnityWebRequest(string url, string method, DownloadHandler downloadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer());

        public bool isDone => bitti;
        public Result result => bitti ? sonuc : Result.InProgress;
        public long responseCode => bitti ? kod : 0;
        public string error => bitti ? hata : null;

        public string GetResponseHeader(string name)
        {
            if (!bitti || yanitBaslik == null) return null;
            return yanitBaslik.TryGetValue(name, out string v) ? v : null;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (islem != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
            islem = new UnityWebRequestAsyncOperation(this);
            iptal = new CancellationTokenSource();
            if (timeout > 0) iptal.CancelAfter(TimeSpan.FromSeconds(timeout));
            var basliklar = new Dictionary<string, string>(istekBaslik);
            string u = url, m = method ?? "GET";
            int sinir = redirectLimit;
            var dh = downloadHandler;
            var belirtec = iptal.Token;
            Task.Run(() => Calis(u, m, sinir, basliklar, dh, belirtec));
            return islem;
        }

        public void Abort()
        {
            if (bitti || iptal == null) return;
            durduruldu = true;
            iptal.Cancel();
        }

        public void Dispose()
        {
            Abort();
            downloadHandler?.Dispose();
        }

        // İşçi iş parçacığında: istek, gövde, sonra indirme işleyicisinin çözmesi.
        async Task Calis(string u, string m, int sinir, Dictionary<string, string> basliklar, DownloadHandler dh, CancellationToken belirtec)
        {
            Result r; long k = 0; string h = null; byte[] veri = null; Dictionary<string, string> yb = null;
            try
            {
                var adres = new Uri(u);
                if (adres.IsFile)
                {
                    veri = await File.ReadAllBytesAsync(adres.LocalPath, belirtec);
                    k = 200; r = Result.Success;
                }
                else
                {
                    using var istek = new HttpRequestMessage(new HttpMethod(m), adres);
                    foreach (var b in basliklar) istek.Headers.TryAddWithoutValidation(b.Key, b.Value);
                    using var yanit = await Istemci(sinir).SendAsync(istek, HttpCompletionOption.ResponseContentRead, belirtec);
                    k = (int)yanit.StatusCode;
                    yb = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var b in yanit.Headers) yb[b.Key] = string.Join(", ", b.Value);
                    foreach (var b in yanit.Content.Headers) yb[b.Key] = string.Join(", ", b.Value);
                    veri = await yanit.Content.ReadAsByteArrayAsync(belirtec);
                    if (k >= 400) { r = Result.ProtocolError; h = "HTTP/1.1 " + k + " " + yanit.ReasonPhrase; }
                    else r = Result.Success;
                }
            }
            catch (OperationCanceledException)
            {
                r = Result.ConnectionError; h = durduruldu ? "Request aborted" : "Request timeout";
            }
            catch (Exception)
            {
                // Every other failure, including an unresolvable host name, a malformed URL or a
                // missing local file, is reported with this one message, whereas Unity gives
                // distinct error texts for cases such as a host that cannot be resolved.
                r = Result.ConnectionError; h = "Cannot connect to destination host";
            }
            if (dh != null)
            {
                dh.Veri = veri;
                if (r == Result.Success)
                {
                    string ch = dh.Isle(veri ?? new byte[0]);
                    if (ch != null) { r = Result.DataProcessingError; h = ch; }
                }
            }
            kod = k; hata = h; sonuc = r; yanitBaslik = yb;
            bitti = true;
        }

        // Yönlendirme sınırı başına bir istemci (0: yönlendirme izlenmez, 3xx olduğu gibi döner).
        static readonly Dictionary<int, HttpClient> istemciler = new Dictionary<int, HttpClient>();

        static HttpClient Istemci(int sinir)
        {
            // A negative limit is replaced by 32 here, so at most 32 redirects are followed; in
            // Unity a negative redirectLimit removes the redirect limit altogether.
            if (sinir < 0) sinir = 32;
            lock (istemciler)
            {
                if (!istemciler.TryGetValue(sinir, out var c))
                {
                    var el = new SocketsHttpHandler
                    {
                        AllowAutoRedirect = sinir > 0,
                        MaxAutomaticRedirections = Math.Max(1, sinir),
                        AutomaticDecompression = DecompressionMethods.All,
                    };
                    c = new HttpClient(el) { Timeout = Timeout.InfiniteTimeSpan };
                    istemciler[sinir] = c;
                }
                return c;
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest istek;
        internal UnityWebRequestAsyncOperation(UnityWebRequest istek) { this.istek = istek; }
        public override bool isDone => istek.isDone;
    }

    public class DownloadHandler : IDisposable
    {
        internal volatile byte[] Veri;

        public string text
        {
            get
            {
                var v = Veri;
                if (v == null) return "";
                // Always decodes as UTF-8 after skipping a UTF-8 byte-order mark; Unity picks the
                // text encoding from the charset in the response's Content-Type header and uses
                // UTF-8 only as its default.
                int bas = v.Length >= 3 && v[0] == 0xEF && v[1] == 0xBB && v[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(v, bas, v.Length - bas);
            }
        }

        // İşçi iş parçacığında çağrılır; hata metni ya da null döner.
        internal virtual string Isle(byte[] veri) => null;

        /// <summary>
        /// Nothing is released here; in Unity, disposing a download handler frees the native memory
        /// behind its data.
        /// </summary>
        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public DownloadHandlerBuffer() { }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        readonly bool okunur;
        ImageResult cozulen;
        Texture2D doku;

        public DownloadHandlerTexture(bool readable) { okunur = readable; }

        internal override string Isle(byte[] veri)
        {
            try { cozulen = ImageResult.FromMemory(veri, ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { cozulen = null; }
            return cozulen != null && cozulen.Data != null ? null : "Failed to decode texture";
        }

        // Doku ana iş parçacığında, ilk istendiğinde kurulur.
        public Texture2D texture
        {
            get
            {
                if ((object)doku == null && cozulen != null)
                {
                    doku = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                    doku.Yukle(cozulen.Width, cozulen.Height, cozulen.Data);
                    if (!okunur) doku.Apply(false, true);
                }
                return doku;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www) => ((DownloadHandlerTexture)www.downloadHandler).texture;
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly AudioType tip;
        int ornek, kanal, hz;
        bool tamam;
        AudioClip klip;

        public DownloadHandlerAudioClip(string url, AudioType audioType) { tip = audioType; }

        public bool streamAudio { get; set; }

        internal override string Isle(byte[] veri)
        {
            tamam = AudioClip.Coz(veri, tip, out ornek, out kanal, out hz);
            return tamam ? null : "Failed to decode audio";
        }

        public AudioClip audioClip
        {
            get
            {
                if ((object)klip == null && tamam) klip = AudioClip.Create("", ornek, kanal, hz, streamAudio);
                return klip;
            }
        }

        public static AudioClip GetContent(UnityWebRequest www) => ((DownloadHandlerAudioClip)www.downloadHandler).audioClip;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);
        public static UnityWebRequest GetTexture(string uri, bool nonReadable)
            => new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(!nonReadable));
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
            => new UnityWebRequest(uri, "GET", new DownloadHandlerAudioClip(uri, audioType));
    }
}
