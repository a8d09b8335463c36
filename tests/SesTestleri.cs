// Ses: spiker kayıtları, kanal sesleri, menüde duraklama.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SesTestleri
{
    /// <summary>
    /// Finds a named AudioSource under the game's sound object. First throws if the name is
    /// missing, which fails the test.
    /// </summary>
    static AudioSource Kaynak(Oyun o, string ad) => o.ses.GetComponentsInChildren<AudioSource>().First(a => a.name == ad);

    /// <summary>Açık paneldeki kaydıraç, üstündeki yazısıyla.</summary>
    static Slider Kaydirac(string yazi)
    {
        var t = Oyun.O.GetComponentsInChildren<Text>().First(x => x.text == yazi).transform;
        // The slider is taken to be the sibling right after its label Text.
        return t.parent.GetChild(t.GetSiblingIndex() + 1).GetComponent<Slider>();
    }

    /// <summary>Sessiz, 16 bit tek kanallı WAV.</summary>
    static byte[] Wav(float saniye)
    {
        const int HZ = 8000;
        int n = (int)(HZ * saniye);
        var m = new MemoryStream();
        var w = new BinaryWriter(m);
        // Writes a 44-byte RIFF/WAVE header, then all-zero samples. The RIFF size is 36 plus the
        // data length, and the fmt chunk is 16-byte PCM: 1 channel at 8000 Hz, 16000 bytes per
        // second, 2-byte blocks. For 1.5 s, n = 12000, data is 24000 bytes and the RIFF size is
        // 24036.
        w.Write("RIFF"u8); w.Write(36 + n * 2); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
        w.Write(HZ); w.Write(HZ * 2); w.Write((short)2); w.Write((short)16); w.Write("data"u8); w.Write(n * 2); w.Write(new byte[n * 2]);
        return m.ToArray();
    }

    [Fact]
    public void Spiker_klasordeki_kaydi_tur_basinda_soyler_konusurken_digerleri_kisilir()
    {
        Motor.Hazirla();
        string k = Path.Combine(Motor.Klasor, "spiker");   // -spikerKlasor yokken dataPath/../spiker
        Directory.CreateDirectory(k);
        // tur_basi lists one file and cig lists two, but yok.ogg is never written. The log should
        // therefore report 2 anahtar and 2 kayit hazir.
        File.WriteAllText(Path.Combine(k, "liste.json"), "{\"tur_basi\": [\"tur_1.wav\"], \"cig\": [\"cig_1.wav\", \"yok.ogg\"]}");
        File.WriteAllBytes(Path.Combine(k, "tur_1.wav"), Wav(1.5f));
        File.WriteAllBytes(Path.Combine(k, "cig_1.wav"), Wav(1f));
        // Izin is switched on just before the try, so the finally turns it off and deletes the
        // folder even when an assertion fails.
        Spiker.Izin = true;
        try
        {
            var o = Motor.Oyunda();   // BAŞLA: "tur_basi"
            Assert.True(Motor.GercekBekle(() => o.ses.SpikerKonusuyor, 10f), "spiker konusmadi");
            Motor.Kare(30);
            var V = Ayarlar.V;
            // While the announcer talks, music and effects must sit at 35% of their settings, and
            // the announcer at its own setting.
            Assert.Equal(V.muzikSes * 0.35f, Kaynak(o, "Muzik").volume, 3);
            Assert.Equal(V.efektSes * 0.35f, Kaynak(o, "Efekt0").volume, 3);
            Assert.Equal(V.spikerSes, Kaynak(o, "Spiker").volume, 3);

            // Kayıt 1,5 sn: bitince sesler geri gelir.
            Assert.True(Motor.Bekle(() => !o.ses.SpikerKonusuyor, 1.5f));
            // Sixty more frames let the volumes come back before music is compared with its full
            // setting.
            Motor.Kare(60);
            Assert.Equal(V.muzikSes, Kaynak(o, "Muzik").volume, 3);
            var g = Motor.Gunluk;
            Assert.Contains("Spiker: 2 anahtar (file://", g);
            Assert.Contains("Spiker: 2 kayit hazir", g);
            Assert.Contains("Spiker: tur_basi -> tur_1.wav", g);
        }
        finally
        {
            Spiker.Izin = false;
            Directory.Delete(k, true);
        }
    }

    [Fact]
    public void Genel_ses_ve_kanal_sesleri_canli_uygulanir_menu_oyunda_sesi_duraklatir()
    {
        var o = Motor.Baslamis();
        // The scene's AudioListener must carry a SesOlcer component.
        Assert.True(Object.FindAnyObjectByType<AudioListener>().GetComponent<SesOlcer>());
        Assert.False(AudioListener.pause);

        // Opening the menu during play must pause all audio through AudioListener.pause.
        o.menu.Esc();
        Assert.True(AudioListener.pause);
        Motor.Dugme("AYARLAR");
        Kaydirac("Genel ses").value = 0.4f;
        Assert.Equal(0.4f, AudioListener.volume);
        Motor.Dugme("SES AYARLARI");
        Kaydirac("Müzik").value = 0.5f;
        Kaydirac("Efekt").value = 0.25f;
        Kaydirac("Ortam (rüzgâr, kar)").value = 0.1f;
        Kaydirac("Spiker").value = 0.6f;
        Motor.Kare();

        Assert.Equal(0.5f, Kaynak(o, "Muzik").volume);
        // Efekt3 and Sayac both follow the Efekt slider. The change must also be saved to the
        // settings file.
        Assert.Equal(0.25f, Kaynak(o, "Efekt3").volume);
        Assert.Equal(0.25f, Kaynak(o, "Sayac").volume);
        Assert.Equal(0.1f, Kaynak(o, "Ortam").volume);
        Assert.Equal(0.6f, Kaynak(o, "Spiker").volume);
        Assert.Contains("\"muzikSes\": 0.5", File.ReadAllText(Ayarlar.Yol));

        o.menu.Esc(); o.menu.Esc(); o.menu.Esc();   // ses -> ayarlar -> ana -> kapalı
        Assert.False(o.menu.Acik);
        Assert.False(AudioListener.pause);
    }

    [Fact]
    public void Sinirlayici_tepeleri_bastirir_sessize_donunce_kazanc_geri_gelir()
    {
        // 2400 samples at 48000 Hz are 50 ms of ±1.5 peaks, followed by one second of steady 0.3.
        var d = new float[48000 + 2400];
        for (int i = 0; i < d.Length; i++) d[i] = i < 2400 ? (i % 2 == 0 ? 1.5f : -1.5f) : 0.3f;

        SesOlcer.SinirlaDizi(d, 48000);

        // No sample may reach 0.96 in size. By the end, the gain must have recovered so the last
        // 0.3 sample is unchanged to three decimals.
        Assert.All(d, v => Assert.True(Mathf.Abs(v) < 0.96f));
        Assert.Equal(0.3f, d[^1], 3);
    }
}
