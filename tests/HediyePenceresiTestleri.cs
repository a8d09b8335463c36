// Hediye listesi penceresi: -hediyeListesi ile kurulan ayrı süreç ve oyunun H sinyali.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class HediyePenceresiTestleri
{
    /// <summary>Ev sahibi programın klasörü: düz "dotnet test" ya da --artifacts-path çıktısı.</summary>
    static string ProgramKlasoru()
    {
        // Trims a trailing separator so Path.GetFileName yields the last folder name of the test
        // output. That name is reused as the same folder name under the program's output.
        string b = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar), ad = Path.GetFileName(b);
        // Two layouts are tried in order. The first is a KarKureme folder two levels up. The
        // second is stubs/KarKureme/bin four levels up, with the test output's parent folder name
        // and its own name repeated below it.
        string[] adaylar =
        {
            Path.Combine(b, "..", "..", "KarKureme", ad),
            Path.Combine(b, "..", "..", "..", "..", "stubs", "KarKureme", "bin", Path.GetFileName(Path.GetDirectoryName(b)), ad),
        };
        foreach (var d in adaylar)
            if (File.Exists(Path.Combine(d, "KarKureme.dll"))) return Path.GetFullPath(d);
        // Lists every candidate path in the message, so a missing build shows where it was looked
        // for.
        throw new FileNotFoundException("KarKureme programi derlenmemis: " + string.Join(", ", adaylar));
    }

    [Fact]
    public void Hediye_listesi_kendi_surecinde_kurulur_iki_resmini_yazar_ve_kapanir()
    {
        string program = ProgramKlasoru(), cikti = Directory.CreateTempSubdirectory("liste").FullName;
        var bilgi = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { UseShellExecute = false, RedirectStandardInput = true };
        // ArgumentList passes each item as its own argument, so a temp folder path with spaces
        // stays one argument.
        foreach (var a in new[] { Path.Combine(program, "KarKureme.dll"), "-hediyeListesi", "-cikti", cikti, "-test", "1" })
            bilgi.ArgumentList.Add(a);

        using (var p = Process.Start(bilgi))
        {
            // Waits up to 60 s. On timeout the whole process tree is killed before the assertion
            // fails, so no window stays running.
            bool bitti = p.WaitForExit(60000);
            if (!bitti) p.Kill(true);
            Assert.True(bitti, "pencere -cikti ile kapanmadi");
            Assert.Equal(0, p.ExitCode);
        }

        foreach (var ad in new[] { "hediye_listesi_penceresi.png", "hediye_listesi_penceresi_sonra.png" })
        {
            byte[] png = File.ReadAllBytes(Path.Combine(cikti, ad));
            // The first four bytes must match the PNG signature, read big-endian.
            Assert.Equal(0x89504E47u, (uint)(png[0] << 24 | png[1] << 16 | png[2] << 8 | png[3]));
            // Width and height are big-endian 32-bit IHDR fields at offsets 16 and 20. Only their
            // low two bytes are compared; for example, 600 is 0x02 0x58 at bytes 18 and 19.
            Assert.Equal(600, png[18] << 8 | png[19]);    // IHDR genişlik
            Assert.Equal(860, png[22] << 8 | png[23]);    // IHDR yükseklik
        }
        string g = File.ReadAllText(Path.Combine(program, "Gunluk", "gunluk_liste.txt"));
        // The list log keeps earlier runs, so only the text after the last ---- acilis marker is
        // checked.
        g = g.Substring(g.LastIndexOf("---- acilis"));
        Assert.Contains("Hediye listesi penceresi kuruldu 600x860", g);
        Assert.Contains("Hediye listesi penceresi goruntusu 600x860", g);
        Assert.DoesNotContain("ISTISNA", g);
    }

    [Fact]
    public void Oyunda_H_sinyali_kaybolan_listeyi_yeniden_gosterir_ilk_sinyal_de()
    {
        var o = Motor.Baslamis();
        File.Delete(HediyePenceresi.SinyalYolu);   // pencere açılırken sinyal dosyası yok
        var p = new GameObject("HediyePenceresi").AddComponent<HediyePenceresi>();
        // icerikGrup is private, so its CanvasGroup is read by reflection to watch the list's
        // alpha.
        var grup = (CanvasGroup)typeof(HediyePenceresi).GetField("icerikGrup", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p);

        // Polls every 0.2 s of game time for up to 12 s, waiting for the list to fade to zero.
        Assert.True(Motor.Bekle(() => grup.alpha == 0f, 12f, 0.2f), "liste 10 sn sonra kaybolmadi");
        Keyboard.current.Bas(Key.H);
        Motor.Kare();
        Keyboard.current.Birak(Key.H);

        Assert.True(File.Exists(HediyePenceresi.SinyalYolu));
        // The first H must create the signal file and bring the list back to full alpha within 2
        // s, checked in 0.1 s steps.
        Assert.True(Motor.Bekle(() => grup.alpha == 1f, 2f, 0.1f), "ilk sinyal listeyi gostermedi");
        Assert.Contains("Tus: H", Motor.Gunluk);
        UnityEngine.Object.Destroy(p.gameObject);
    }
}
