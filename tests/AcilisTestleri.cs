/*
 * Starts a fresh game and checks the startup state: scene, UI and menu objects exist, the settings
 * file and startup log lines are written, and an older settings file is migrated while the user's
 * choices are kept.
 */
using System.IO;
using System.Linq;
using UnityEngine.UI;
using Xunit;

public class AcilisTestleri
{
    [Fact]
    public void Oyun_kendi_baslangiciyla_kurulur_ve_menu_BASLA_sunar()
    {
        var o = Motor.YeniOyun();

        Assert.NotNull(o);
        Assert.True(o.sahne.kam && o.itici && o.ui.tuval);
        Assert.True(o.pist.Oran > 0.99f);
        Assert.True(o.menu.Acik);
        Assert.False(o.Oynaniyor);
        Assert.Contains(o.GetComponentsInChildren<Text>(), t => t.text == "BAŞLA");
        Assert.True(File.Exists(Ayarlar.Yol));
        Assert.Contains("---- acilis", Motor.TumGunluk);
        var g = Motor.Gunluk;
        Assert.Contains("Pencere: otomatik ->", g);
        Assert.Contains("Oyun kuruldu", g);
    }

    [Fact]
    public void Eski_semali_ayar_dosyasi_gocer_kullanici_secimleri_kalir()
    {
        Motor.Hazirla();
        File.WriteAllText(Ayarlar.Yol, "{\"katmanKg\": 5000, \"tuzKg\": 7, \"isik\": \"Gece\", \"winHedef\": 20}");

        Ayarlar.Yukle();

        // The file gave katmanKg 5000 and tuzKg 7, but both return to the defaults of a new
        // AyarVeri. isik "Gece" and winHedef 20 keep the file's values, and the file is rewritten
        // with the current ayarSurumu.
        Assert.Equal(new AyarVeri().katmanKg, Ayarlar.V.katmanKg);
        Assert.Equal(new AyarVeri().tuzKg, Ayarlar.V.tuzKg);
        Assert.Equal("Gece", Ayarlar.V.isik);
        Assert.Equal(20, Ayarlar.V.winHedef);
        Assert.Contains("\"ayarSurumu\": " + AyarVeri.SURUM, File.ReadAllText(Ayarlar.Yol));
    }
}
