/*
 * Builds a countdown display under a canvas and animates it frame by frame. Kur creates every
 * object once and must run first. The caller then starts a count with Baslat, feeds it each second
 * through Saniye and the remaining share through Oran, and calls Kare every frame. The kip and t
 * fields pick which animation Kare runs and how far along it is. A count ends through Kirildi or
 * Patladi, and each of these animations calls Gizle once its timer runs out.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Geri sayim gostergesi: buz halka sayim boyunca azalir, rakam her saniyede
/// nabiz gibi buyur, son saniyelerde rakam ve halka altina doner; sayim
/// altin bir patlamayla ya da catlayip sarsilarak kaybolur.
/// </summary>
public class GeriSayimGorunum {
    /// <summary>
    /// kok holds the anchored placement and the CanvasGroup, while govde is the child that gets
    /// scaled and shaken, so the effects never move the root's anchor.
    /// </summary>
    RectTransform kok;
    RectTransform govde;
    CanvasGroup grup;
    Image iz, halka, parilti, catlak;
    Text rakam, ust;
    DikeyGradyan gRakam;

    readonly static Color Buz = new Color(0.75f, 0.92f, 1f);
    readonly static Color Altin = new Color(1f, 0.8f, 0.3f);

    enum Kip { Kapali, Sayiyor, Kirildi, Patladi }
    /// <summary>
    /// Starts as Kapali, so before Baslat Gorunur is false and Kare only keeps the group
    /// transparent.
    /// </summary>
    Kip kip;
    /// <summary>
    /// t counts seconds since the current mode began, nabiz is a pulse timer that decays from 0.32
    /// to 0, and oran is the fill the ring moves towards.
    /// </summary>
    float t, nabiz, oran = 1f;
    bool son3;

    /// <param name="yMerkez">Daire merkezinin tuvalin ust kenarindan asagi dogru uzakligi</param>
    public void Kur(RectTransform tuval, Font yazi, Font rakamYazi, float yMerkez) {
        kok = new GameObject("GeriSayim").AddComponent<RectTransform>();
        kok.SetParent(tuval, false);
        // The root is anchored to the top centre, so a negative y moves the circle down by yMerkez
        // from the canvas's top edge.
        kok.anchorMin = kok.anchorMax = new Vector2(0.5f, 1f);
        kok.pivot = new Vector2(0.5f, 0.5f);
        kok.anchoredPosition = new Vector2(0f, -yMerkez);
        kok.sizeDelta = new Vector2(420f, 420f);
        grup = kok.gameObject.AddComponent<CanvasGroup>();
        // Starts invisible and lets clicks pass through; Kare fades the group in while counting.
        grup.alpha = 0;
        grup.blocksRaycasts = false;
        grup.interactable = false;
        govde = new GameObject("Govde").AddComponent<RectTransform>();
        govde.SetParent(kok, false);
        govde.sizeDelta = new Vector2(420f, 420f);

        Texture2D parTex = Dokular.Leke(64, 0.2f, "SayimParilti");
        parilti = Gorunum.Resim(govde, "Parilti",
            Sprite.Create(parTex, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f)),
            new Color(1, 1, 1, 0));
        parilti.rectTransform.sizeDelta = new Vector2(520f, 520f);
        iz = Gorunum.Resim(govde, "Iz", Gorunum.Halka(), new Color(0.55f, 0.75f, 1f, 0.22f));
        iz.rectTransform.sizeDelta = new Vector2(300f, 300f);
        halka = Gorunum.Resim(govde, "Halka", Gorunum.Halka(), Buz);
        halka.rectTransform.sizeDelta = new Vector2(300f, 300f);
        // A radial fill starting at the top and running counterclockwise, so lowering fillAmount
        // empties the ring from the top.
        halka.type = Image.Type.Filled;
        halka.fillMethod = Image.FillMethod.Radial360;
        halka.fillOrigin = (int)Image.Origin360.Top;
        halka.fillClockwise = false;

        var sapka = Gorunum.Resim(govde, "KarSapka", Gorunum.KarSapka());
        RectTransform st = sapka.rectTransform;
        st.sizeDelta = new Vector2(190f, 46f);
        st.anchoredPosition = new Vector2(0, 140f);

        rakam = new GameObject("Rakam").AddComponent<Text>();
        rakam.transform.SetParent(govde, false);
        rakam.font = rakamYazi;
        rakam.fontSize = 170;
        rakam.fontStyle = FontStyle.Normal;
        rakam.alignment = TextAnchor.MiddleCenter;
        rakam.raycastTarget = false;
        rakam.horizontalOverflow = HorizontalWrapMode.Overflow;
        rakam.verticalOverflow = VerticalWrapMode.Overflow;
        rakam.rectTransform.sizeDelta = new Vector2(300f, 220f);
        rakam.rectTransform.anchoredPosition = new Vector2(0, 4f);
        gRakam = Gorunum.Suslu(rakam, Gorunum.BuzUst, Gorunum.BuzAlt, Gorunum.Lacivert,
            9f, 13f, 0.55f);

        ust = new GameObject("Ust").AddComponent<Text>();
        ust.transform.SetParent(govde, false);
        ust.font = yazi;
        ust.fontSize = 34;
        ust.fontStyle = Arayuz.Stil;
        ust.alignment = TextAnchor.MiddleCenter;
        ust.raycastTarget = false;
        ust.text = "TERTEMİZ OLMAK ÜZERE";
        ust.horizontalOverflow = HorizontalWrapMode.Overflow;
        ust.rectTransform.sizeDelta = new Vector2(600f, 50f);
        ust.rectTransform.anchoredPosition = new Vector2(0, 198f);
        Gorunum.Suslu(ust, Color.white, new Color(0.82f, 0.92f, 1f), Gorunum.Lacivert,
            4.5f, 5f, 0.5f);

        // The crack starts fully transparent; Kirildi gives it a random rotation and Kare fades it
        // in.
        catlak = Gorunum.Resim(govde, "Catlak", Gorunum.Catlak(), new Color(1, 1, 1, 0));
        catlak.rectTransform.sizeDelta = new Vector2(380f, 380f);

        // Tum rakamlari ve basligi bir kere hazirla (yanip sonmesinler)
        rakamYazi.RequestCharactersInTexture("0123456789", 170, FontStyle.Normal);
        yazi.RequestCharactersInTexture("TERTEMİZ OLMAK ÜZERE", 34, Arayuz.Stil);
    }

    public bool Gorunur => kip != Kip.Kapali;

    public void Baslat(int saniye) {
        kip = Kip.Sayiyor;
        t = 0;
        ust.enabled = true;
        oran = 1f;
        son3 = false;
        // Passing false resets the digit gradient to the ice colours and restarts the pulse.
        Saniye(saniye, false);
        halka.color = Buz;
        catlak.color = new Color(1, 1, 1, 0);
        govde.localScale = Vector3.one;
        govde.localRotation = Quaternion.identity;
        // An ending cut short by a new count leaves its shake offset and ring scale behind.
        govde.anchoredPosition = Vector2.zero;
        halka.rectTransform.localScale = Vector3.one;
    }

    /// <summary>Yeni saniye — rakam nabizla buyur, son saniyelerde renkler altina doner.</summary>
    public void Saniye(int s, bool sonUc) {
        rakam.text = s.ToString();
        // Kare divides by the same 0.32, so the pulse strength runs from 1 down to 0 over 0.32
        // seconds.
        nabiz = 0.32f;
        son3 = sonUc;
        gRakam.ust = sonUc ? Gorunum.AltinUst : Gorunum.BuzUst;
        gRakam.alt = sonUc ? Gorunum.AltinAlt : Gorunum.BuzAlt;
        gRakam.Yenile();
    }

    /// <summary>
    /// Clamped so the ring's target stays between 0 and 1; for example, 1.4 becomes 1.
    /// </summary>
    public void Oran(float o) => oran = Mathf.Clamp01(o);

    /// <summary>Sayim kesildi — catlak belirir, govde sarsilip soner.</summary>
    public void Kirildi() {
        // A closed display ignores the call, so an ending that arrives after Gizle does not bring
        // the display back.
        if (kip == Kip.Kapali) return;
        kip = Kip.Kirildi;
        t = 0;
        ust.enabled = false;
        catlak.rectTransform.localRotation = Quaternion.Euler(0, 0,
            UnityEngine.Random.Range(0f, 360f));
    }

    /// <summary>Sayimin sonu — altin dalga, rakam ve halka kabarip soner.</summary>
    public void Patladi() {
        if (kip == Kip.Kapali) return;
        kip = Kip.Patladi;
        t = 0;
        ust.enabled = false;
    }

    public void Gizle() {
        kip = Kip.Kapali;
        // Alpha is cleared at once instead of waiting for the next Kare.
        grup.alpha = 0f;
    }

    public void Kare(float dt, bool hudGizli) {
        if (kip == Kip.Kapali) { if (grup.alpha > 0) grup.alpha = 0; return; }
        t += dt;
        nabiz = Mathf.Max(0, nabiz - dt);
        if (kip == Kip.Sayiyor) {
            // Fades at 5 per second, so a full fade takes 0.2 s; with hudGizli set, the group
            // fades out while counting goes on.
            grup.alpha = Mathf.MoveTowards(grup.alpha, hudGizli ? 0f : 1f, dt * 5f);
            // Moves at 3 per second, so a drop from 1 to 0.8 takes about 0.07 s instead of
            // snapping.
            halka.fillAmount = Mathf.MoveTowards(halka.fillAmount, oran, dt * 3f);
            halka.color = Color.Lerp(halka.color, son3 ? Altin : Buz, dt * 6f);
            float nab = nabiz / 0.32f;
            // A quadratic ease: the digit starts at scale 1.22, and at nabiz 0.16 the strength is
            // 0.5, giving 1 + 0.22 × 0.25 = 1.055.
            float nabEl = 1f + 0.22f * nab * nab;
            rakam.rectTransform.localScale = new Vector3(nabEl, nabEl, 1f);
            parilti.color = son3
                ? new Color(1f, 0.75f, 0.3f, 0.55f * nab + 0.15f)
                : new Color(0.6f, 0.85f, 1f, 0.12f * nab);
            govde.localScale = Vector3.one * (son3 ? 1f + 0.04f * nab : 1f);
        } else if (kip == Kip.Kirildi) {
            // The break animation lasts 0.7 s.
            float a = Mathf.Clamp01(t / 0.7f);
            catlak.color = new Color(0.8f, 0.93f, 1f,
                Mathf.Clamp01(t / 0.06f) * (1f - Mathf.Clamp01((a - 0.5f) / 0.5f)));
            // The shake starts 12 units wide and shrinks linearly to 0 at t = 0.25, with half that
            // amplitude vertically.
            float sars = t < 0.25f ? (1f - t / 0.25f) * 12f : 0f;
            govde.anchoredPosition = new Vector2(
                Mathf.Sin(t * 95f) * sars, Mathf.Cos(t * 83f) * sars * 0.5f);
            // Scale holds at 1 while shaking. At t = 0.25, a ≈ 0.357, so (a - 0.36) / 0.64 is
            // slightly negative and Lerp clamps it to 0, giving scale 1; growth to 1.35 then
            // starts without a jump.
            govde.localScale = Vector3.one * (t < 0.25f ? 1f
                : Mathf.Lerp(1f, 1.35f, (a - 0.36f) / 0.64f));
            halka.color = Color.Lerp(Buz, new Color(0.7f, 0.85f, 1f), a);
            // Alpha starts dropping once a passes 0.35 (t ≈ 0.245) and reaches 0 at t = 0.7.
            grup.alpha = 1f - Mathf.Clamp01((a - 0.35f) / 0.65f);
            // The last shake offset is cleared here too, so a hidden countdown holds no offset.
            if (a >= 1f) { govde.anchoredPosition = Vector2.zero; Gizle(); }
        } else if (kip == Kip.Patladi) {
            // The burst lasts 0.5 s.
            float a = Mathf.Clamp01(t / 0.5f);
            // The digit starts at 1.2 rather than at its pulse scale and grows to 2.6.
            rakam.rectTransform.localScale = Vector3.one * Mathf.Lerp(1.2f, 2.6f, a);
            halka.fillAmount = 1f;
            halka.color = Altin;
            halka.rectTransform.localScale = Vector3.one * Mathf.Lerp(1f, 1.6f, a);
            parilti.color = new Color(1f, 0.85f, 0.4f, (1f - a) * 0.9f);
            // 1 − a² keeps the group bright early on; at a = 0.5 alpha is still 0.75.
            grup.alpha = 1f - a * a;
            if (a >= 1f) {
                // The ring's own scale is put back here too, not only when the next count starts.
                halka.rectTransform.localScale = Vector3.one;
                Gizle();
            }
        }
    }
}
