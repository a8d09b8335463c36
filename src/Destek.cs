/*
 * Keeps a running gift total and last non-empty picture per sender, and tracks the sender with the
 * highest total; readers compare Surum and LiderSurum with saved values to see what changed.
 */
using System.Collections.Generic;

// Hediye gönderenlerin sayacı ve o anki lider.
public static class Destek
{
    static readonly Dictionary<string, int> sayim = new Dictionary<string, int>();
    static readonly Dictionary<string, string> resimler = new Dictionary<string, string>();

    // Surum her değişiklikte, LiderSurum yalnız lider değişince artar.
    public static int Surum;
    public static string Lider = "";
    public static int LiderAdet;
    public static string LiderResim = "";
    public static int LiderSurum;

    public static void Ekle(string kim, int adet, string resim)
    {
        // Empty names and counts of zero or less are dropped before any state is touched.
        if (string.IsNullOrEmpty(kim) || adet <= 0) return;
        sayim.TryGetValue(kim, out var toplam);
        toplam += adet;
        sayim[kim] = toplam;
        if (!string.IsNullOrEmpty(resim)) resimler[kim] = resim;
        if (kim == Lider)
        {
            // Lider kendi sayısını artırınca liderlik değişmez.
            LiderAdet = toplam;
            if (resimler.TryGetValue(kim, out var lri)) LiderResim = lri;
            // Only leader changes or the leader's own gifts bump Surum; a non-leader who stays
            // behind does not.
            Surum++;
        }
        else if (toplam > LiderAdet)
        {
            Lider = kim; LiderAdet = toplam;
            LiderResim = resimler.TryGetValue(kim, out var r) ? r : "";
            Surum++;
            LiderSurum++;
        }
    }

    public static void Temizle()
    {
        sayim.Clear();
        resimler.Clear();
        Lider = ""; LiderAdet = 0; LiderResim = "";
        // Both counters advance so a reader watching either one sees the reset.
        Surum++;
        LiderSurum++;
    }
}
