/*
 * Round flow is tested from the menu start through layer refill, countdown, win, restart and a
 * settings-driven rebuild, plus the timed show. AZ_KAR starts with 1000 kg and a 5 s countdown, so
 * the countdown opens right after BAŞLA. Tests read game state such as KalanKg, win and
 * YenidenDoluyor, and the log text returned by Motor.Gunluk.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TurTestleri
{
    // Başlangıç karı geri sayım eşiğinin altında: BAŞLA'dan hemen sonra geri sayım başlar.
    const string AZ_KAR = "{\"ayarSurumu\": 13, \"baslangicKarKg\": 1000, \"geriSayimSn\": 5}";

    [Fact]
    public void BASLA_turu_baslatir_ve_sunucuya_HAZIR_gider()
    {
        var o = Motor.Baslamis();

        Assert.True(o.Oynaniyor);
        Assert.False(o.menu.Acik);
        Assert.True(Baglanti.HazirBasildi);
        Assert.True(o.sahne.CekimVar);
        Assert.Contains("Oyun basladi", Motor.Gunluk);
    }

    [Fact]
    public void Katman_kadar_kar_dusunce_kar_kalmisken_pist_yeniden_dolar()
    {
        var o = Motor.Oyunda("{\"ayarSurumu\": 13, \"katmanKg\": 1000, \"baslangicKarKg\": 5000, \"otomatikSurus\": \"kapali\"}");
        // With katmanKg 1000, melting 600 must not start a refill; 400 more reaches 1000 and must.
        o.Eridi(600);
        Motor.Kare();
        Assert.False(o.YenidenDoluyor);

        o.Eridi(400);
        Motor.Kare();
        // The counter is read once the refill starts. It must stay the same while the pist fills
        // above 95%.
        double kalan = o.KalanKg;

        Assert.True(o.YenidenDoluyor);
        Assert.True(Motor.Bekle(() => !o.YenidenDoluyor, 10f, 0.1f));
        Assert.True(o.pist.Oran > 0.95f);
        Assert.Equal(kalan, o.KalanKg);
        Assert.Contains("Katman bitti", Motor.Gunluk);
    }

    [Fact]
    public void Sifira_inen_geri_sayim_WIN_verir_zafer_ve_tur_artar()
    {
        var o = Motor.Oyunda(AZ_KAR);
        Assert.True(o.SayimYakin && o.ui.SayimAcik);

        // Within 6 s the 5 s countdown must end: win 1, zafer 1, tur 2 and a counter of 0.
        Assert.True(Motor.Bekle(() => o.win == 1, 6f));
        Assert.Equal(1, Ayarlar.V.zafer);
        Assert.Equal(2, Ayarlar.V.tur);
        Assert.Equal(0, o.KalanKg);
        Assert.Contains("WIN 1/10", Motor.Gunluk);

        // Kutlamadan sonra yeni tur başlar; kutlama erimesi yüzde yazısı vermez.
        Assert.True(Motor.Bekle(() => o.KalanKg == 1000, 8f));
        Assert.DoesNotContain("Kutlama: %", Motor.Gunluk);
    }

    [Fact]
    public void Geri_sayimda_gelen_kar_sayimi_kirar()
    {
        var o = Motor.Oyunda(AZ_KAR);

        // Snow added during the countdown must break it and leave win at 0.
        o.HediyeUygula(Hediye.KarYagdir, "elif", "", true);
        Motor.Kare(60);

        Assert.Contains("Geri sayim kirildi", Motor.Gunluk);
        Assert.False(o.ui.SayimAcik);
        Assert.Equal(0, o.win);
    }

    [Fact]
    public void YENIDEN_BASLAT_sayaci_baslangica_dondurur()
    {
        var o = Motor.Oyunda();
        o.HediyeUygula(Hediye.KarYagdir, "elif", "", true);
        Assert.NotEqual(Ayarlar.V.baslangicKarKg, o.KalanKg);

        o.menu.Ac();
        Motor.Dugme("YENİDEN BAŞLAT");

        // YENİDEN BAŞLAT must reset the counter and move the player to Harita.Baslangic while play
        // continues.
        Assert.Equal(Ayarlar.V.baslangicKarKg, o.KalanKg);
        Assert.True(o.Oynaniyor);
        Assert.Equal(Harita.Baslangic, o.oyuncu);
    }

    [Fact]
    public void Goruntu_ayari_degisince_oyun_yeniden_kurulur()
    {
        var o = Motor.Oyunda();
        o.menu.Ac();
        Motor.Dugme("AYARLAR");
        // The camera-area button's label holds its current value, so it is found by prefix and
        // pressed by its full text.
        Motor.Dugme(o.GetComponentsInChildren<UnityEngine.UI.Text>().First(t => t.text.StartsWith("Kamera alanı")).text);
        Motor.Dugme("GERİ");
        // Three frames let a new Oyun replace the old one. The new one must open with the menu and
        // a camera rect 0.7 high.
        Motor.Kare(3);

        Assert.NotSame(o, Oyun.O);
        Assert.True(Oyun.O.menu.Acik);
        Assert.Equal(new Rect(0, 0, 1, 0.7f), Oyun.O.sahne.kam.rect);
    }

    [Fact]
    public void Gosteri_zamaninda_yeni_yil_gosterisi_baslar()
    {
        var o = Motor.YeniOyun();
        // Setting gosteriZamani to the current minute, in MM-dd HH:mm form, makes the next frame
        // start the show.
        Ayarlar.V.gosteriZamani = System.DateTime.Now.ToString("MM-dd HH:mm");
        Motor.Kare();

        Assert.Contains("Yeni yil gosterisi", Motor.Gunluk);
        Assert.True(o.fx.Aktif);
    }
}
