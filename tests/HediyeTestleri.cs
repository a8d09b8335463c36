/*
 * Gift effects are driven both through Olaylar.Gelen events and through direct HediyeUygula calls.
 * The tests check the snow counter, pist fill, tool level, speed multiplier, snowball overlay,
 * lamps and the event queue. Gelsin builds a gift event from one fixed user, so each test only
 * picks the gift name. Most tests start from Motor.Oyunda, a started round without a live
 * connection. The melt test uses YeniOyun so that no clearing by the tool changes the counter.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HediyeTestleri
{
    static void Gelsin(string hediyeAdi) =>
        Olaylar.Gelen(new OlayVeri { tur = "hediye", hediyeAdi = hediyeAdi, kullanici = "elif" });

    [Fact]
    public void Kar_ekleyen_hediyeler_sayaca_biner_pist_karlanir()
    {
        var o = Motor.Oyunda();
        var V = Ayarlar.V;

        // Each gift name is paired with the kilograms it should add. The counter may rise by up to
        // 200 kg less than that, since the tool can clear the edge of the new snow within the two
        // frames.
        foreach (var (ad, kg) in new[] { ("Rose", V.karYagdirKg), ("Game Controller", V.cigKg), ("Perfume", V.karFirtinasiKg) })
        {
            double once = o.KalanKg;
            long pist = o.pist.toplam;
            Gelsin(ad);
            Motor.Kare(2);
            Assert.InRange(o.KalanKg - once, kg - 200, kg);
            // Ninety more frames give the pist time to show the added snow.
            Motor.Kare(90);
            Assert.True(o.pist.toplam > pist, ad);
        }
        // Rekabet.Ekleyen must have counted at least the three amounts together.
        Assert.True(Rekabet.Ekleyen >= V.karYagdirKg + V.cigKg + V.karFirtinasiKg);
        // The log must name the Cig effect with the user and show the amount dot-grouped, as
        // 1.000.000 kg.
        Assert.Contains("Etki: Cig (elif) +1.000.000 kg", Motor.Gunluk);
    }

    [Fact]
    public void Eriten_hediyeler_tam_kendi_kilosu_kadar_eritir()
    {
        // Oyun başlamadan alet küreneni saymaz: sayaçtaki düşüş yalnız erimedir.
        var o = Motor.YeniOyun();
        var V = Ayarlar.V;

        foreach (var (h, kg) in new[] { (Hediye.Tuz, V.tuzKg), (Hediye.SicakRuzgar, V.sicakRuzgarKg), (Hediye.HavaiFisek, V.havaiFisekKg), (Hediye.TakipErit, V.takipKg) })
        {
            double once = o.KalanKg;
            o.HediyeUygula(h, "elif", "", true);
            // Waits up to 20 s of game time for the melt line, whose amount is formatted by
            // Arayuz.Kg. The counter must then be down by exactly that amount, to three decimals.
            Assert.True(Motor.Bekle(() => Motor.Gunluk.Contains("elif: " + Arayuz.Kg(kg) + " kar eridi"), 20f), h.ToString());
            Assert.Equal(once - kg, o.KalanKg, 3);
        }
    }

    [Fact]
    public void Alet_buyur_ve_bozulur()
    {
        var o = Motor.Oyunda();

        // One Yukselt must raise the tool to Itici, and two Boz calls must bring it down to
        // Oyuncak.
        o.HediyeUygula(Hediye.Yukselt, "elif", "", true);
        Assert.Equal(Alet.Itici, o.itici.Aktif);
        o.HediyeUygula(Hediye.Boz, "can", "", true);
        o.HediyeUygula(Hediye.Boz, "can", "", true);
        Assert.Equal(Alet.Oyuncak, o.itici.Aktif);
        Assert.Contains("Oyuncak kürek geldi!", Motor.Gunluk);
    }

    [Fact]
    public void Hiz_x2_ve_yavaslat_hizi_degistirir_birbirini_goturur()
    {
        var o = Motor.Oyunda();
        float normal = o.itici.HizCarpani;

        // HizX2 doubles the multiplier and each Yavaslat halves it. With a normal value of 1, the
        // steps are 1 → 2 → 1 → 0.5.
        o.HediyeUygula(Hediye.HizX2, "elif", "", true);
        Assert.Equal(normal * 2, o.itici.HizCarpani);
        o.HediyeUygula(Hediye.Yavaslat, "can", "", true);
        Assert.Equal(normal, o.itici.HizCarpani);
        o.HediyeUygula(Hediye.Yavaslat, "can", "", true);
        Assert.Equal(normal / 2, o.itici.HizCarpani);
    }

    [Fact]
    public void Kartopu_ekrana_carpar()
    {
        var o = Motor.Oyunda();

        // The TikTok gift name should bring up the snowball overlay.
        Gelsin("TikTok");
        Motor.Kare(2);

        Assert.True(o.ui.KartopuGorunur);
    }

    [Fact]
    public void Isiklar_soner_ve_bir_sure_sonra_geri_gelir()
    {
        var o = Motor.Oyunda();
        Motor.Kare(10);
        var lamba = o.sahne.lambaIsiklari[0];

        // Kiss must switch the lamp off at once, both the Light intensity and the global _YK_Lamba
        // shader value. After 60 × 13 frames, both must be back to lambaGuc[0] and 1.
        Gelsin("Kiss");
        Motor.Kare(2);
        Assert.Equal(0f, lamba.intensity);
        Assert.Equal(0f, Shader.GetGlobalFloat("_YK_Lamba"));

        Motor.Kare(60 * 13);
        Assert.Equal(o.sahne.lambaGuc[0], lamba.intensity);
        Assert.Equal(1f, Shader.GetGlobalFloat("_YK_Lamba"));
    }

    [Fact]
    public void Begeniler_esikte_etki_olur_artan_sonrakine_kalir()
    {
        // Menü açıkken kuyruk beklemede kalır.
        Motor.Oyunda("{\"ayarSurumu\": 13, \"begeniEsik\": 10}").menu.Ac();

        // With begeniEsik 10, 25 likes queue two effects and keep 5 over. The next 5 bring the
        // leftover to 10, which queues a third.
        Olaylar.Gelen(new OlayVeri { tur = "begeni", adet = 25, kullanici = "elif" });
        Assert.Equal(2, Olaylar.BekleyenSayi);
        Olaylar.Gelen(new OlayVeri { tur = "begeni", adet = 5, kullanici = "elif" });
        Assert.Equal(3, Olaylar.BekleyenSayi);
    }

    [Fact]
    public void Ayni_takipci_ikinci_kez_sayilmaz()
    {
        Motor.Oyunda().menu.Ac();

        Olaylar.Gelen(new OlayVeri { tur = "takip", kullanici = "Defne" });
        // This name differs only in case and surrounding spaces, yet it must be rejected as a
        // repeat. The log keeps the raw name, spaces included.
        Olaylar.Gelen(new OlayVeri { tur = "takip", kullanici = " defne " });

        Assert.Equal(1, Olaylar.BekleyenSayi);
        Assert.Contains("Takip tekrar, sayilmadi:  defne ", Motor.Gunluk);
    }

    [Fact]
    public void Yerel_demo_oyun_basladiktan_sonra_hediye_uretir()
    {
        var o = Motor.Baslamis();
        // GercekBekle runs frames in real time, since the switch to the local demo waits on work
        // outside the frame loop.
        Assert.True(Motor.GercekBekle(() => Baglanti.I.YerelDemo, 20f));
        Assert.True(Motor.Bekle(() => Motor.Gunluk.Contains("Etki: "), 20f));

        // Oyunun kendi demosu: bağlantı olmadan da izleyiciler gelir.
        Motor.Oyunda("{\"ayarSurumu\": 13, \"demo\": true}");
        Assert.True(Motor.Bekle(() => Motor.Gunluk.Contains("Etki: "), 20f));
    }
}
