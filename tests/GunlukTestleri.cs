// Günlük ve hata ekranı: karede istisna, DEVAM, YENİDEN BAŞLAT; 2 MB'ta sıra kaydırma.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GunlukTestleri
{
    /// <summary>
    /// Throws from Update on its first frame. Destroy(this) runs before the throw, so each instance
    /// raises the exception only once.
    /// </summary>
    class Patlayan : MonoBehaviour
    {
        void Update()
        {
            Destroy(this);
            throw new InvalidOperationException("deneme patlamasi");
        }
    }

    /// <summary>
    /// The error screen counts as open whenever any Text under the game reads DEVAM.
    /// </summary>
    static bool HataEkraniAcik => Oyun.O.GetComponentsInChildren<Text>().Any(t => t.text == "DEVAM");

    [Fact]
    public void Karedeki_istisna_hata_ekranini_acar_DEVAM_gizler_YENIDEN_BASLAT_oyunu_kurar_gunluk_doner()
    {
        var o = Motor.Baslamis();
        new GameObject("Patlayan").AddComponent<Patlayan>();
        Motor.Kare(2);
        Assert.Contains("ISTISNA System.InvalidOperationException: deneme patlamasi", Motor.Gunluk);
        Assert.True(HataEkraniAcik);

        Motor.Dugme("DEVAM");
        Motor.Kare(2);
        Assert.False(HataEkraniAcik);
        Assert.True(o.Oynaniyor);

        // A second instance checks that the screen opens again after being dismissed with DEVAM.
        new GameObject("Patlayan").AddComponent<Patlayan>();
        Motor.Kare(2);
        Assert.True(HataEkraniAcik);

        // Günlük 2 MB'ı geçmiş: sonraki yazı onu gunluk_1'e kaydırır, en eskisi (5) silinir.
        string k = Path.Combine(Motor.Klasor, "Gunluk"), ana = Path.Combine(k, "gunluk.txt");
        // Keeps the current log bytes so the finally block can put them back in front of whatever
        // the restart writes.
        byte[] eski = File.ReadAllBytes(ana);
        // Fills all five rotated slots. After the shift, slot 2 should hold what slot 1 held, slot
        // 5 what slot 4 held, and eski 5 should be gone.
        for (int i = 1; i <= 5; i++) File.WriteAllText(Path.Combine(k, "gunluk_" + i + ".txt"), "eski " + i);
        // Appending 2 MiB of filler pushes gunluk.txt past the size limit, so the first line
        // written after the restart should trigger the shift.
        File.AppendAllText(ana, new string('x', 2 * 1024 * 1024));
        try
        {
            Motor.Dugme("YENİDEN BAŞLAT");
            Motor.Kare(3);   // YenidenKurucu yeni oyunu ikinci karesinde kurar
            Assert.NotSame(o, Oyun.O);
            Assert.True(Oyun.O.Oynaniyor);
            Assert.False(HataEkraniAcik);

            // The restart line must open a fresh gunluk.txt. The old file, with the exception in
            // it, must now be gunluk_1.
            Assert.Contains(" Oyun yeniden kuruluyor (menu kapali, oyun basladi)", File.ReadLines(ana).First());
            Assert.Contains("ISTISNA", File.ReadAllText(Path.Combine(k, "gunluk_1.txt")));
            Assert.Equal("eski 1", File.ReadAllText(Path.Combine(k, "gunluk_2.txt")));
            Assert.Equal("eski 4", File.ReadAllText(Path.Combine(k, "gunluk_5.txt")));
        }
        finally
        {
            // Süreçteki öteki testler açılış satırını gunluk.txt'de arar.
            File.WriteAllBytes(ana, eski.Concat(File.ReadAllBytes(ana)).ToArray());
            // Removes the rotated files so the filler and the eski texts don't stay in the shared
            // folder.
            for (int i = 1; i <= 5; i++) File.Delete(Path.Combine(k, "gunluk_" + i + ".txt"));
        }
    }
}
