/*
 * Holds every game setting as public fields that JsonUtility maps one to one onto keys of
 * Ayarlar.json, and the field initializers are the defaults a fresh instance carries.
 * Ayarlar.Yukle creates an instance, overwrites it with whatever keys the file has, and compares
 * the stored ayarSurumu against SURUM to decide whether to migrate. VarsayilanEsleme builds the
 * default gift-to-effect table, both for the field initializer and for Ayarlar when it migrates or
 * finds the table empty.
 */
using System;
using UnityEngine;

// Ayarlar.json'un bire bir aynası — tüm oyun ayarı burada; ikinci bir
// yerde sabit tutulmaz. Eksik alanlar varsayılanla gelir (JsonUtility
// olmayan alanı ellemez), bilinmeyen alanlar yok sayılır.
[Serializable]
public class AyarVeri
{
    public bool kameraAlani;
    public bool demo;

    /// <summary>
    /// Being const, this is not written to JSON; the persisted copy is ayarSurumu, and a stored
    /// value below this makes Ayarlar.Yukle reset the kg amounts, like/follow settings and gift
    /// table.
    /// </summary>
    public const int SURUM = 13; // şema sürümü
    public int zafer;
    public bool enCokDestek;
    public static HediyeEsleme[] VarsayilanEsleme()
    {
        // Each row pairs a gift name with an effect name, and several effects are listed under
        // more than one gift name, e.g. "Rose" and "Gül" both map to "KarYagdir".
        string[,] ciftler = {
            {"Rose", "KarYagdir"}, {"Gül", "KarYagdir"},
            {"Ice Cream Cone", "Tuz"}, {"Dondurma Külahı", "Tuz"},
            {"Perfume", "KarFirtinasi"}, {"Parfüm", "KarFirtinasi"},
            {"G.O.A.T. Busker", "SicakRuzgar"},
            {"Game Controller", "Cig"}, {"Oyun Kolu", "Cig"},
            {"Confetti", "HavaiFisek"}, {"Konfeti", "HavaiFisek"},
            {"Finger Heart", "Yukselt"}, {"Parmak Kalp", "Yukselt"},
            {"Blue Bead", "Boz"}, {"Nazar", "Boz"}, {"Nazar Boncuğu", "Boz"},
            {"TikTok", "Kartopu"}, {"Kiss", "IsiklarSondu"}, {"Öpücük", "IsiklarSondu"},
        };
        // The array length comes from the row count, so adding a row to the table needs no other
        // change.
        HediyeEsleme[] e = new HediyeEsleme[ciftler.GetLength(0)];
        // Every call builds a new array of new objects, so edits to one instance's table never
        // leak into later defaults.
        for (int i = 0; i < e.Length; i++)
            e[i] = new HediyeEsleme { hediye = ciftler[i, 0], etki = ciftler[i, 1] };
        return e;
    }
    public long baslangicKarKg = 3000000L;
    /// <summary>
    /// Ayarlar.Yukle raises any stored value below 1000 to 1000.
    /// </summary>
    public long katmanKg = 3000000L;
    public bool yilbasiSusleri = true;
    public string pencere = "otomatik"; // otomatik|540x960|720x1280|1080x1920
    public int fpsSiniri = 60; // 60|30|0(sınırsız)
    public float ses = 0.7f;
    public float ortamSes = 0.7f;
    public float muzikSes = 0.8f;
    public float efektSes = 0.85f;
    public float spikerSes = 1f;
    public bool testTuslari = true;
    public string gosteriZamani = "01-01 00:00"; // AA-GG SS:DD
    /// <summary>
    /// A fresh instance starts at the current schema, but Yukle sets this to 0 before reading so a
    /// file lacking the key is treated as old.
    /// </summary>
    public int ayarSurumu = SURUM;
    public long karYagdirKg = 20000L; // Kar Yağdır
    public long tuzKg = 20000L; // Tuz
    public long karFirtinasiKg = 200000L; // Kar Fırtınası
    public long sicakRuzgarKg = 200000L; // Sıcak Rüzgâr
    public long cigKg = 1000000L; // CIG
    public long havaiFisekKg = 1000000L; // Havai Fişek
    public long begeniKg = 5000L;
    public long takipKg = 5000L;
    /// <summary>
    /// Ayarlar.Yukle clamps the stored value into this range, e.g. 55 becomes 40.
    /// </summary>
    public float cigEnCokCm = 18f; // 2..40 cm
    public float tuzSuresi = 8f;
    public float havaiFisekKivilcim = 70f;
    public float aletGucSuresi = 10f;
    public float hizSuresi = 45f;
    public float hizEnCok = 300f;
    public float fareHassasiyet = 0.12f;
    public string kontrol = "Fare";
    public bool kameraSallanti = true;
    public string efekt = "Tam";
    public string isik = "Aksamustu";
    public string hediyeTablosu = "Kenar";
    public int geriSayimSn = 10;
    public int tur = 1;
    public bool zaferRozeti = true;
    public bool hediyeListesi = true;
    public string ekranDuzeni = "Sade";
    public string otomatikSurus = "birakinca";
    public bool yilbasiOzelYazisi = true;
    public string baglantiKodu = "";
    /// <summary>
    /// Values below 1 are raised to 1 on load.
    /// </summary>
    public int winHedef = 10;
    /// <summary>
    /// The initializer runs per instance, so each AyarVeri owns its own copy of the default table.
    /// </summary>
    public HediyeEsleme[] hediyeEslemesi = VarsayilanEsleme();
    public string begeniEtki = "BegeniKar";
    /// <summary>
    /// Raised to at least 1 on load.
    /// </summary>
    public int begeniEsik = 100;
    public string takipEtki = "TakipErit";
    public string bilinmeyenHediye = "";
    public bool olaydaIsim = true;
}
