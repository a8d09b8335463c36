// Test yardımcısı: oyunu kendi başlangıcıyla, geçici bir oyun klasöründe kurar ve kare sürer.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Motor
{
    public static string Klasor;

    /// <summary>Sahneyi siler, ayar dosyasını verir (null: yok) ve oyunun başlangıç yöntemlerini çalıştırır.</summary>
    public static Oyun YeniOyun(string ayarJson = null)
    {
        Hazirla();
        Oynatici.Sifirla();
        gunlukBas = File.Exists(GunlukYolu) ? new FileInfo(GunlukYolu).Length : 0;
        if (ayarJson != null) File.WriteAllText(Ayarlar.Yol, ayarJson);
        else File.Delete(Ayarlar.Yol);
        Ayarlar.Yukle();
        Olaylar.Temizle();
        Oynatici.Baslat(typeof(Oyun).Assembly);
        Kare(2);
        return Oyun.O;
    }

    /// <summary>Oyun klasörü geçici bir klasördür; süreçte bir kez kurulur.</summary>
    public static void Hazirla()
    {
        if (Klasor != null) return;
        Klasor = Directory.CreateTempSubdirectory("karkureme").FullName;
        Oynatici.Kur(Klasor);
    }

    public static void Kare(int n = 1, float dt = 1f / 60f)
    {
        for (int i = 0; i < n; i++) Oynatici.Kare(dt);
    }

    /// <summary>Koşul sağlanana dek kare sürer (en çok saniye kadar oyun zamanı).</summary>
    public static bool Bekle(Func<bool> kosul, float saniye, float dt = 1f / 60f)
    {
        for (float t = 0; t < saniye; t += dt)
        {
            if (kosul()) return true;
            Oynatici.Kare(dt);
        }
        return kosul();
    }

    static string GunlukYolu => Path.Combine(Klasor, "Gunluk", "gunluk.txt");
    static long gunlukBas;
    /// <summary>Bu testin oyununun günlüğü; TumGunluk süreç boyunca yazılanın hepsi.</summary>
    /// <summary>Dosya ve ağ işleri beklenirken kareler gerçek zamanla ilerler (en çok saniye kadar).</summary>
    public static bool GercekBekle(Func<bool> kosul, float saniye)
    {
        var saat = System.Diagnostics.Stopwatch.StartNew();
        double once = 0;
        while (!kosul())
        {
            if (saat.Elapsed.TotalSeconds > saniye) return false;
            System.Threading.Thread.Sleep(5);
            double simdi = saat.Elapsed.TotalSeconds;
            Oynatici.Kare((float)(simdi - once));
            once = simdi;
        }
        return true;
    }

    public static string Gunluk
    {
        get
        {
            var b = File.ReadAllBytes(GunlukYolu);
            long bas = b.Length >= gunlukBas ? gunlukBas : 0;
            return System.Text.Encoding.UTF8.GetString(b, (int)bas, (int)(b.Length - bas));
        }
    }
    public static string TumGunluk => File.ReadAllText(GunlukYolu);

    /// <summary>Etkin bir düğmeye, yazısıyla basar.</summary>
    public static void Dugme(string yazi)
    {
        var t = Oyun.O.GetComponentsInChildren<Text>()
            .First(x => x.text == yazi && x.transform.parent.GetComponent<Button>() != null);
        t.transform.parent.GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>Bağlantısız (yerel demo izleyicileri olmadan) kurup menüden başlatır.</summary>
    public static Oyun Oyunda(string ayarJson = null)
    {
        var o = YeniOyun(ayarJson);
        UnityEngine.Object.DestroyImmediate(Baglanti.I.gameObject);
        Dugme("BAŞLA");
        Kare(2);
        return o;
    }

    /// <summary>Menüden oyunu başlatır.</summary>
    public static Oyun Baslamis(string ayarJson = null)
    {
        var o = YeniOyun(ayarJson);
        Dugme("BAŞLA");
        Kare(2);
        return o;
    }
}
