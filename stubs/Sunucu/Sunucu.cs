// Stand-in for the live-stream server the game talks to (shared/notes/server.md), on 127.0.0.1 only.
// Lisans sunucusunun yerine geçtiği için her kodu reddeder: /durum ok:false, /deneme kod vermez,
// /ws 4001 ile kapanır, spiker dosyaları 403. Kod istemeyen uçlar gerçekten çalışır (veri klasöründen).
//
// Kullanım: dotnet run --project stubs/Sunucu -- [PORT] [VERI]
//   PORT: varsayılan 5080; 0 = boş bir port (açılış satırı gerçek adresi yazar).
//   VERI: veri klasörü; varsayılan programın yanındaki veri/ (stubs/Sunucu/veri kopyası).
// hediye-resimleri.json'daki {SUNUCU}, isteğin host:port'u ile değiştirilir. Oyun listede yalnız
// https:// adresleri kabul eder; burada TLS yok, bu yüzden /img kendi adresine giden https'i http ile okur.
using System.Net.WebSockets;
using Microsoft.AspNetCore.StaticFiles;

int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
string veri = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "veri"));
const string JSON = "application/json; charset=utf-8";

var b = WebApplication.CreateBuilder();
b.Logging.ClearProviders();
b.WebHost.UseUrls($"http://127.0.0.1:{port}");
var app = b.Build();
var istemci = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
var turler = new FileExtensionContentTypeProvider();

// her istek bir satır
app.Use(async (c, sonraki) =>
{
    try { await sonraki(); }
    finally { Console.WriteLine($"{DateTime.Now:HH:mm:ss} {c.Request.Method} {c.Request.Path}{c.Request.QueryString} -> {c.Response.StatusCode}"); }
});
app.UseWebSockets();

// Lisans: hiçbir kod geçerli değil
app.MapGet("/durum", () => Results.Text("{\"ok\":false,\"mesaj\":\"Oyun kodu geçerli değil (bu yerel yedek sunucu hiçbir kodu onaylamaz).\"}", JSON));
app.MapGet("/deneme", () => Results.Text("Deneme kodu yok.", statusCode: 404));
app.Map("/ws", async (HttpContext c) =>
{
    if (!c.WebSockets.IsWebSocketRequest) { c.Response.StatusCode = 400; return; }
    using var ws = await c.WebSockets.AcceptWebSocketAsync();
    try { await ws.CloseAsync((WebSocketCloseStatus)4001, "Oyun kodu geçersiz", new CancellationTokenSource(3000).Token); }
    catch { }   // oyun kapanışa cevap vermeden bırakabilir
});
app.MapGet("/oyna/karkureme/spiker/{**dosya}", () => Results.Text("Spiker için geçerli kod gerekir.", statusCode: 403));

// Kod istemeyenler
app.MapGet("/indir/karkureme/surum.json", () => Dosya("", "surum.json"));
app.MapGet("/indir/karkureme", () => Results.Content("<!doctype html><meta charset=\"utf-8\"><title>Kar Küreme</title>"
    + "<h1>Kar Küreme</h1><p>Yerel yedek sunucu: burada indirilecek kurulum yok.</p>", "text/html; charset=utf-8"));
app.MapGet("/api/hediye-resimleri", (HttpContext c) =>
{
    string yol = Path.Combine(veri, "hediye-resimleri.json");
    if (!File.Exists(yol)) return Results.NotFound();
    return Results.Text(File.ReadAllText(yol).Replace("{SUNUCU}", c.Request.Host.Value), JSON);
});
app.MapGet("/resim/{ad}", (string ad) => Dosya("resim", ad));
app.MapGet("/foto/{**yol}", (string yol) => Dosya("foto", yol));
app.MapGet("/img", async (HttpContext c, string? u) =>
{
    if (u == null || !(u.StartsWith("http://") || u.StartsWith("https://"))) return Results.BadRequest();
    if (u.StartsWith("https://" + c.Request.Host.Value + "/")) u = "http" + u.Substring(5);   // kendi resimlerimiz: TLS yok
    try
    {
        using var y = await istemci.GetAsync(u);
        if (!y.IsSuccessStatusCode) return Results.StatusCode(502);
        return Results.Bytes(await y.Content.ReadAsByteArrayAsync(), y.Content.Headers.ContentType?.ToString() ?? "application/octet-stream");
    }
    catch (Exception) { return Results.StatusCode(502); }
});

await app.StartAsync();
Console.WriteLine("Kar Küreme yedek sunucusu: " + string.Join(" ", app.Urls) + "  veri: " + veri);
await app.WaitForShutdownAsync();

// Veri klasöründen dosya; klasör dışına çıkan yol 404
IResult Dosya(string klasor, string ad)
{
    string kok = Path.Combine(veri, klasor) + Path.DirectorySeparatorChar;
    string yol = Path.GetFullPath(Path.Combine(kok, ad));
    if (!yol.StartsWith(kok) || !File.Exists(yol)) return Results.NotFound();
    return Results.File(yol, turler.TryGetContentType(yol, out var tur) ? tur : "application/octet-stream");
}
