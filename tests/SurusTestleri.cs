/*
 * Driving is tested by setting the control mode through the settings JSON. The tests feed the
 * Input System keyboard and mouse with Bas/Birak, Kaydir and TusBas, run frames, then check the
 * player's position, heading, snow counter and auto-drive state. KLAVYE selects keyboard control
 * with auto-drive off, so the player moves only on input.
 */
using System.IO;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class SurusTestleri
{
    const string KLAVYE = "{\"ayarSurumu\": 13, \"kontrol\": \"Klavye\", \"otomatikSurus\": \"kapali\"}";

    [Fact]
    public void W_ile_yurunur_kurenen_kar_sayactan_duser()
    {
        var o = Motor.Oyunda(KLAVYE);
        Vector3 bas = o.oyuncu;
        double kg = o.KalanKg;

        Keyboard.current.Bas(Key.W);
        Motor.Kare(120);
        Keyboard.current.Birak(Key.W);

        Assert.True(Vector3.Distance(bas, o.oyuncu) > 2f);
        // Two seconds of W must move the player more than 2 units and clear more than 100 kg.
        Assert.True(o.KalanKg < kg - 100);
    }

    [Fact]
    public void Fare_kipinde_sol_tik_ileri_surer_fare_dondurur()
    {
        var o = Motor.Oyunda("{\"ayarSurumu\": 13, \"kontrol\": \"Fare\", \"otomatikSurus\": \"kapali\"}");
        Vector3 bas = o.oyuncu;
        float yon = o.yon;

        Mouse.current.Kaydir(new Vector2(100, 0));
        Mouse.current.TusBas(0);
        Motor.Kare(60);
        Mouse.current.TusBirak(0);

        // Heading must turn by the mouse delta times fareHassasiyet: 100 × sensitivity, to three
        // decimals.
        Assert.Equal(yon + 100 * Ayarlar.V.fareHassasiyet, o.yon, 3);
        Assert.True(Vector3.Distance(bas, o.oyuncu) > 1f);
    }

    [Fact]
    public void Birakinca_8_sn_girdisizlikte_otomatik_surus_baslar_tus_geri_alir()
    {
        var o = Motor.Oyunda("{\"ayarSurumu\": 13, \"otomatikSurus\": \"Birakinca\"}");

        // Seven idle seconds are under the 8 s delay; 1.5 s more crosses it.
        Motor.Kare(60 * 7);
        Assert.False(o.OtomatikAktif);
        Motor.Kare(90);
        Assert.True(o.OtomatikAktif);
        Vector3 p = o.oyuncu;
        Motor.Kare(60);
        Assert.NotEqual(p, o.oyuncu);

        // One frame of any key, here A, must hand control back.
        Keyboard.current.Bas(Key.A);
        Motor.Kare();
        Assert.False(o.OtomatikAktif);
    }

    [Fact]
    public void Kapali_iken_otomatik_surus_hic_baslamaz()
    {
        var o = Motor.Oyunda(KLAVYE);
        Vector3 p = o.oyuncu;

        Motor.Kare(60 * 12);

        Assert.False(o.OtomatikAktif);
        Assert.Equal(p, o.oyuncu);
    }

    [Fact]
    public void Esc_menuyu_acar_H_tabloyu_isaretler_test_tusu_etki_uygular()
    {
        var o = Motor.Oyunda(KLAVYE);

        Keyboard.current.Bas(Key.H);
        Motor.Kare();
        Keyboard.current.Birak(Key.H);
        // H must create the gift window's signal file.
        Assert.True(File.Exists(HediyePenceresi.SinyalYolu));

        double kg = o.KalanKg;
        Keyboard.current.Bas(Key.Digit1);
        Motor.Kare(2);
        Keyboard.current.Birak(Key.Digit1);
        // Duran alet yeni yağan karın ucunu hemen küreyebilir.
        Assert.InRange(o.KalanKg - kg, Ayarlar.V.karYagdirKg - 200, Ayarlar.V.karYagdirKg);

        Keyboard.current.Bas(Key.Escape);
        Motor.Kare();
        Assert.True(o.menu.Acik);
        // Escape must open the menu and freeze time with a timeScale of 0.
        Assert.Equal(0f, Time.timeScale);
    }
}
