/*
 * Records signed kg changes with their Unity time. Negative changes add their size to Ekleyen and
 * positive ones to Silen. Kare, called regularly, drops entries older than PENCERE seconds and
 * takes them back out of the totals.
 */
using System.Collections.Generic;
using UnityEngine;

// Eksi ve artı kg değişimleri kayan bir pencerede ayrı ayrı toplanır.
public static class Rekabet
{
    public const float PENCERE = 180f;

    struct Kayit { public float t; public double kg; }
    static readonly Queue<Kayit> sira = new Queue<Kayit>();

    public static double Ekleyen, Silen;

    public static void Ekle(double kg)
    {
        if (kg == 0) return;
        sira.Enqueue(new Kayit { t = Time.time, kg = kg });
        // Subtracting a negative kg adds its magnitude, so Ekleyen holds a non-negative sum.
        if (kg < 0) Ekleyen -= kg;
        else Silen += kg;
    }

    public static void Kare()
    {
        while (sira.Count > 0 && Time.time - sira.Peek().t > PENCERE)
        {
            var k = sira.Dequeue();
            if (k.kg < 0) Ekleyen += k.kg; else Silen -= k.kg;
        }
        if (sira.Count == 0) { Ekleyen = 0; Silen = 0; } // birikmiş yuvarlama hatasını temizle
    }

    public static float Denge
    {
        get
        {
            var toplam = Ekleyen + Silen;
            // Ranges from -1 to 1: Silen 3 and Ekleyen 1 give (3-1)/4 = 0.5, while totals under 1
            // give 0.
            return toplam < 1 ? 0 : (float)((Silen - Ekleyen) / toplam);
        }
    }

    public static void Temizle() { sira.Clear(); Ekleyen = 0; Silen = 0; }
}
