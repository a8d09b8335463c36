using UnityEngine;

/// <summary>
/// Oyunun ses çaları: efektler, sayaç tıkı, müzik, ortam ve spiker. Kanal sesleri
/// Ayarlar'dan her kare okunur; spiker konuşurken diğer sesler kısılır.
/// </summary>
public class Sesler : MonoBehaviour
{
    public AudioClip tik, zil, kombo, kartopu, fisekKalkis, fisekPatlama, serpme, sicakRuzgar, cizirti;
    AudioClip muzikKlip, ruzgarKlip;

    const int EFEKT_SAYI = 8;
    /// <summary>
    /// Spiker konuşurken diğer kanalların çarpanı.
    /// </summary>
    const float KISIK = 0.35f;
    readonly AudioSource[] efekt = new AudioSource[EFEKT_SAYI];
    AudioSource sayac, muzik, ortam, spiker;
    int efektSira;
    float spikerBitis = -1f;
    float kisma = 1f;

    public void Kur()
    {
        // Projede ses dosyası yok: her ses kendi uzunluğunda sessiz bir yer tutucudur.
        tik = Bos("tik", 0.05f); zil = Bos("zil", 0.8f); kombo = Bos("kombo", 0.6f);
        kartopu = Bos("kartopu", 0.4f); fisekKalkis = Bos("fisekKalkis", 0.9f); fisekPatlama = Bos("fisekPatlama", 1.2f);
        serpme = Bos("serpme", 0.7f); sicakRuzgar = Bos("sicakRuzgar", 2.5f); cizirti = Bos("cizirti", 1f);
        muzikKlip = Bos("muzik", 30f); ruzgarKlip = Bos("ruzgar", 10f);

        for (int i = 0; i < EFEKT_SAYI; i++) efekt[i] = Kaynak("Efekt" + i, null, false);
        sayac = Kaynak("Sayac", tik, false);
        muzik = Kaynak("Muzik", muzikKlip, true);
        ortam = Kaynak("Ortam", ruzgarKlip, true);
        spiker = Kaynak("Spiker", null, false);
        Update();
        muzik.Play();
        ortam.Play();
    }

    static AudioClip Bos(string ad, float sn)
    {
        const int HZ = 44100;
        return AudioClip.Create(ad, Mathf.Max(1, Mathf.RoundToInt(sn * HZ)), 1, HZ, false);
    }

    AudioSource Kaynak(string ad, AudioClip klip, bool dongu)
    {
        var go = new GameObject(ad);
        go.transform.SetParent(transform, false);
        var a = go.AddComponent<AudioSource>();
        a.playOnAwake = false;
        a.spatialBlend = 0f;
        a.clip = klip;
        a.loop = dongu;
        return a;
    }

    /// <summary>Efekt kanalında tek seferlik ses; klip yoksa hiçbir şey yapmaz.</summary>
    public void Cal(AudioClip klip, float ses, float perde)
    {
        if (klip == null) return;
        var a = efekt[efektSira];
        efektSira = (efektSira + 1) % EFEKT_SAYI;
        a.pitch = perde;
        a.PlayOneShot(klip, ses);
    }

    public void SayacTik(float ses, float perde)
    {
        sayac.pitch = perde;
        sayac.PlayOneShot(tik, ses);
    }

    /// <summary>Spiker kaydını çalar; kayıt bitene dek diğer sesler kısılır.</summary>
    public void SpikerCal(AudioClip klip)
    {
        if (klip == null) return;
        spiker.PlayOneShot(klip, 1f);
        spikerBitis = Mathf.Max(spikerBitis, Time.unscaledTime + klip.length);
    }

    public bool SpikerKonusuyor => Time.unscaledTime < spikerBitis;

    void Update()
    {
        var V = Ayarlar.V;
        // Kısma yaklaşık 0.11 sn'de iner, 0.33 sn'de geri gelir.
        kisma = Mathf.MoveTowards(kisma, SpikerKonusuyor ? KISIK : 1f, Time.unscaledDeltaTime * (SpikerKonusuyor ? 6f : 2f));
        foreach (var a in efekt) a.volume = V.efektSes * kisma;
        sayac.volume = V.efektSes * kisma;
        muzik.volume = V.muzikSes * kisma;
        ortam.volume = V.ortamSes * kisma;
        spiker.volume = V.spikerSes;
    }
}
