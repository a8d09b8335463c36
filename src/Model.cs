/// <summary>
/// Declares two enums of named values and a static class of string constants holding the game's
/// name in mixed and upper case, a subtitle, a short identifier and a version string.
/// </summary>
public enum Alet { Kurek, Itici, Ufleyici, Altin, Oyuncak }
public enum Hediye { KarYagdir, Cig, Kartopu, IsiklarSondu, Tuz, HavaiFisek, Yukselt, Boz, HizX2, KarFirtinasi, SicakRuzgar, Yavaslat, BegeniKar, TakipErit, AltinMadalya, GumusMadalya }

// Oyunun adı tek yerde.
public static class OyunAdi
{
    public const string AD = "Kar Küreme";
    public const string AD_BUYUK = "KAR KÜREME";
    public const string ALT = "Yılbaşı Özel";
    public const string EXE = "KarKureme";
    public const string SURUM = "1.0.2";
}
