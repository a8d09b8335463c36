/*
 * Drives the screen feedback for game events: an edge glow, a full-screen flash, speed lines,
 * celebration text, world-space confetti, a crack image, rising hearts and avatars that fly to a
 * counter. Kur must run first. It builds the overlays under the canvas and the confetti under the
 * camera, and Update does nothing until O and its ui exist. The public trigger methods only set
 * timers and colours or queue entries. Update then advances everything each frame on unscaled time
 * capped at 0.05 s, so effects keep their speed during the slow motion that Yukseltme starts.
 * While play is active or forced, Update also tracks continuous movement for streak celebrations
 * and cleared-layer milestones.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Heyecan : MonoBehaviour
{
    /// <summary>
    /// Set once in Kur. Every per-frame method reads game state through it.
    /// </summary>
    private Oyun O;

	private Arayuz ui;

	/// <summary>
	/// Reference canvas size in units. W places hearts horizontally, and H turns ui.SolAlt into a
	/// vertical offset in Kur.
	/// </summary>
	private const float W = 1080f;

	private const float H = 1920f;

	/// <summary>
	/// Seconds of continuous qualifying movement. SeritKare only watches for a streak while this is
	/// positive.
	/// </summary>
	private float kesintisiz;

	/// <summary>
	/// Seconds since the last qualifying movement. Above 0.6 it clears kesintisiz and any running
	/// streak.
	/// </summary>
	private float bos;

	/// <summary>
	/// Start point and heading of the current streak run. seritVar is true only while a run that
	/// began with a boundary close behind the player is being tracked.
	/// </summary>
	private Vector3 seritBas;

	private float seritYon;

	private bool seritVar;

	private Text kutYazi;

	private CanvasGroup kutGrup;

	/// <summary>
	/// Remaining seconds of the celebration text, counted down in Ekran.
	/// </summary>
	private float kutT;

	/// <summary>
	/// Number of 25% milestones already announced for the current layer, from 0 to 3.
	/// </summary>
	private int katmanAdim;

	private Image kenar;

	private Image flas;

	private RawImage cizgi;

	/// <summary>
	/// kenarT counts down from kenarSure, and flasT counts down from 0.5.
	/// </summary>
	private float kenarT;

	private float flasT;

	/// <summary>
	/// Current speed-line alpha, eased toward its target in Ekran.
	/// </summary>
	private float cizgiA;

	private Color kenarRenk;

	private Color flasRenk;

	private ParticleSystem konfeti;

	/// <summary>
	/// Remaining slow-motion time in unscaled seconds.
	/// </summary>
	private float agirT;

	private Image catlakIm;

	private Vector2 catlakYer;

	/// <summary>
	/// Only KomboKare writes this, and it sets 1 every active frame.
	/// </summary>
	public int Kombo { get; private set; } = 1;

	/// <summary>
	/// Highest pist.Oran seen since the layer started. -1 means not yet sampled. It is reset on
	/// layer end and while refilling.
	/// </summary>
	private float katmanBas = -1f;

	private float kenarSure = 0.7f;

	/// <summary>
	/// Active avatars, capped at 6 by Uc. Active hearts are capped at 8 by Begeni, and bosKalp
	/// pools hidden heart images for reuse.
	/// </summary>
	private readonly List<Heyecan.Ucan> ucanlar = new List<Heyecan.Ucan>();

	private readonly List<Heyecan.Kalp> kalpler = new List<Heyecan.Kalp>();

	private readonly Stack<RawImage> bosKalp = new Stack<RawImage>();

	/// <summary>
	/// -1 means no crack animation is running. Otherwise it holds seconds since Nazar.
	/// </summary>
	private float catlakT = -1f;

	private bool Az
    {
        get
        {
            return Ayarlar.V.efekt == "Az";
        }
    }

	/// <summary>
	/// Fraction of the current layer cleared. For example, katmanBas 0.8 and Oran 0.6 give 1 - 0.75
	/// = 0.25. The guard returns 0 while katmanBas is unset (-1) or at most 0.2.
	/// </summary>
	public float Ilerleme
    {
        get
        {
            if (!(katmanBas > 0.2f))
            {
                return 0f;
            }
            return 1f - O.pist.Oran / katmanBas;
        }
    }

	/// <summary>
	/// Speed lines and then the edge glow are each moved to first sibling, so the glow ends up
	/// first and the lines second, both behind existing canvas children. The flash is appended
	/// after them, on top. All overlays ignore raycasts so they never block touches.
	/// </summary>
	public void Kur(Oyun o)
    {
        O = o;
        ui = o.ui;
        var canvasRT = (RectTransform)ui.tuval.transform;
        cizgi = new GameObject("HizCizgileri").AddComponent<RawImage>();
        cizgi.transform.SetParent(canvasRT, false);
        cizgi.raycastTarget = false;
        cizgi.texture = HizDokusu(256);
        Doldur(cizgi.rectTransform);
        cizgi.color = new Color(1f, 1f, 1f, 0f);
        cizgi.transform.SetAsFirstSibling();
        kenar = new GameObject("KenarParlama").AddComponent<Image>();
        kenar.transform.SetParent(canvasRT, false);
        kenar.raycastTarget = false;
        kenar.sprite = KenarSprite();
        Doldur(kenar.rectTransform);
        kenar.color = new Color(1f, 1f, 1f, 0f);
        kenar.transform.SetAsFirstSibling();
        flas = new GameObject("EkranParlama").AddComponent<Image>();
        flas.transform.SetParent(canvasRT, false);
        flas.raycastTarget = false;
        Doldur(flas.rectTransform);
        flas.color = new Color(1f, 1f, 1f, 0f);
        // ui.SolAlt is scaled by the 1920-unit height, plus a 24-unit margin. The celebration text
        // is placed 96 units below that.
        float panelBas = ui.SolAlt * H + 24f;
        kutYazi = YaziKur("Kutlama", canvasRT, panelBas + 96f, 54, Color.white);
        kutGrup = kutYazi.gameObject.AddComponent<CanvasGroup>();
        kutGrup.alpha = 0f;
        KonfetiKur();
        Gorunum.Catlak();
    }

	/// <summary>
	/// Stretches the rect over its parent with no margins.
	/// </summary>
	private static void Doldur(RectTransform r)
    {
        r.anchorMin = Vector2.zero;
        r.anchorMax = Vector2.one;
        r.offsetMin = (r.offsetMax = Vector2.zero);
    }

	/// <summary>
	/// Anchored top-left with a left-middle pivot, so y is the distance from the canvas top to the
	/// text box. Example: boy 54 puts the centre at -(y + 32.4) with a 70.2-unit-tall box. Overflow
	/// modes keep long strings from being clipped.
	/// </summary>
	private Text YaziKur(string ad, RectTransform kok, float y, int boy, Color renk)
    {
        Text text = new GameObject(ad).AddComponent<Text>();
        text.transform.SetParent(kok, false);
        text.font = ui.YaziTipiAl;
        text.fontSize = boy;
        text.fontStyle = Arayuz.Stil;
        text.color = renk;
        text.alignment = TextAnchor.MiddleLeft;
        text.raycastTarget = false;
        text.horizontalOverflow = HorizontalWrapMode.Overflow;
        text.verticalOverflow = VerticalWrapMode.Overflow;
        RectTransform rectTransform = text.rectTransform;
        rectTransform.anchorMax = (rectTransform.anchorMin = new Vector2(0f, 1f));
        rectTransform.pivot = new Vector2(0f, 0.5f);
        rectTransform.anchoredPosition = new Vector2(103.2f, -y - boy * 0.6f);
        rectTransform.sizeDelta = new Vector2(440f, boy * 1.3f);
        Gorunum.Suslu(text, Color.white, new Color(0.82f, 0.88f, 0.98f), Gorunum.Lacivert, 5f, 7f, 0.5f);
        return text;
    }

	/// <summary>
	/// The sign of taraf picks the glow: negative gives reddish, 0.45 s and pitch 0.75; zero gives
	/// gold; positive gives green and pitch 1.3. nazar only overrides the colour to blue, while
	/// duration and pitch still follow taraf. An avatar flies only when kim is non-empty.
	/// </summary>
	public void Hediye(int taraf, string kim, string resim, bool nazar = false)
    {
        kenarRenk = ((!nazar) ? ((taraf >= 0) ? ((taraf <= 0) ? new Color(1f, 0.8f, 0.25f) : new Color(0.25f, 1f, 0.4f)) : new Color(0.92f, 0.52f, 0.48f)) : new Color(0.35f, 0.62f, 1f));
        kenarT = ((taraf >= 0) ? 0.7f : 0.45f);
        kenarSure = kenarT;
        O.ses.Cal(O.ses.tik, Az ? 0.35f : 0.55f, (taraf < 0) ? 0.75f : ((taraf > 0) ? 1.3f : 1f));
        if (!string.IsNullOrEmpty(kim))
        {
            Uc(kim, resim);
        }
    }

	public void Begeni(int adet)
    {
        if (Az || ui.HudGizli)
        {
            return;
        }
        // One heart per 8 likes, clamped to 1..3: adet 5 gives 1 (0 clamps up), 20 gives 2, and
        // 100 gives 3.
        int kalpSayi = Mathf.Clamp(adet / 8, 1, 3);
        for (int i = 0; i < kalpSayi; i++)
        {
            if (kalpler.Count >= 8)
            {
                break;
            }
            RawImage r;
            if (bosKalp.Count > 0)
            {
                r = bosKalp.Pop();
            }
            else
            {
                r = new GameObject("Kalp").AddComponent<RawImage>();
                r.transform.SetParent(ui.tuval.transform, false);
                r.raycastTarget = false;
                r.texture = HediyeTablo.Resim(global::Hediye.BegeniKar);
                RectTransform rectTransform = r.rectTransform;
                rectTransform.anchorMax = (rectTransform.anchorMin = new Vector2(0f, 1f));
                rectTransform.pivot = new Vector2(0.5f, 0.5f);
            }
            r.enabled = true;
            // A fixed sibling index keeps hearts low in the canvas draw order instead of on top of
            // all later UI.
            r.transform.SetSiblingIndex(3);
            // A negative start time staggers the batch. The second heart waits 0.18 s and the
            // third 0.36 s, and KalpKare keeps them invisible until t reaches 0.
            kalpler.Add(new Heyecan.Kalp
            {
                r = r,
                t = -i * 0.18f,
                x0 = Random.Range(0.72f, 0.78f) * W,
                faz = Random.value * 6.28f,
                boy = Random.Range(38f, 54f)
            });
        }
    }

	/// <summary>
	/// Iterates backwards so RemoveAt does not skip entries. Kalp is a struct, so each modified
	/// copy must be written back into the list. Over 1.8 s a heart rises 300 units from 1152 below
	/// the top and sways ±14 units.
	/// </summary>
	private void KalpKare(float udt)
    {
        for (int i = kalpler.Count - 1; i >= 0; i--)
        {
            Heyecan.Kalp kalp = kalpler[i];
            kalp.t += udt;
            if (kalp.t < 0f)
            {
                kalp.r.color = new Color(1f, 1f, 1f, 0f);
                kalpler[i] = kalp;
            }
            else
            {
                float ilerleme = kalp.t / 1.8f;
                RectTransform rectTransform = kalp.r.rectTransform;
                // Grows from 0.6 to full size during the first quarter of its life.
                rectTransform.sizeDelta = new Vector2(kalp.boy, kalp.boy) * Mathf.Lerp(0.6f, 1f, Mathf.Clamp01(ilerleme * 4f));
                rectTransform.anchoredPosition = new Vector2(kalp.x0 + Mathf.Sin(kalp.faz + kalp.t * 4f) * 14f, -(1152f - ilerleme * 300f));
                // Fades in over the first sixth and out over the last third, peaking at 0.9.
                // Example: progress 0.5 gives 0.9, and 0.9 gives 0.3 × 0.9 = 0.27.
                kalp.r.color = new Color(1f, 0.85f, 0.9f, Mathf.Clamp01(ilerleme * 6f) * Mathf.Clamp01((1f - ilerleme) * 3f) * 0.9f);
                if (ilerleme >= 1f)
                {
                    kalp.r.enabled = false;
                    // Finished hearts are hidden and pooled rather than destroyed, and Begeni pops
                    // them back.
                    bosKalp.Push(kalp.r);
                    kalpler.RemoveAt(i);
                }
                else
                {
                    kalpler[i] = kalp;
                }
            }
        }
    }

	/// <summary>
	/// Orange edge glow for 0.55 s, with no sound.
	/// </summary>
	public void SayimAtis()
    {
        kenarRenk = new Color(1f, 0.78f, 0.35f);
        kenarT = 0.55f;
        kenarSure = kenarT;
    }

	/// <summary>
	/// Slow motion is skipped when effects are reduced, but the flash still plays at half strength.
	/// </summary>
	public void Yukseltme()
    {
        Flas(new Color(1f, 0.85f, 0.4f), 0.28f);
        if (!Az)
        {
            agirT = 0.3f;
        }
    }

	public void Nazar(Vector3 ekran)
    {
        // The crack image is created lazily once and reused. The bottom-left anchor makes
        // catlakYer measured from the bottom-left, like screen coordinates.
        if (!catlakIm)
        {
            catlakIm = Gorunum.Resim(ui.tuval.transform, "NazarCatlak", Gorunum.Catlak(), new Color(1f, 1f, 1f, 0f), false);
            RectTransform rectTransform = catlakIm.rectTransform;
            rectTransform.anchorMax = (rectTransform.anchorMin = Vector2.zero);
            rectTransform.pivot = new Vector2(0.5f, 0.5f);
            rectTransform.sizeDelta = new Vector2(720f, 720f);
            catlakIm.transform.SetSiblingIndex(2);
        }
        // Converts screen pixels to canvas units by the canvas's own scale factor. The clamp keeps
        // the 720-unit crack from centring too near the screen edges.
        float olcek = ui.tuval.scaleFactor;
        catlakYer = new Vector2(Mathf.Clamp(ekran.x / olcek, 200f, 880f), Mathf.Clamp(ekran.y / olcek, 460.8f, 1152f));
        // Restarts the animation even if one is already running, with a new random rotation each
        // time.
        catlakT = 0f;
        catlakIm.rectTransform.localRotation = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f));
        Flas(new Color(0.45f, 0.65f, 1f), Az ? 0.12f : 0.2f);
    }

	/// <summary>
	/// The crack runs for 1.1 s. It scales from 0.35 to 1 in the first 0.12 s with a quadratic
	/// ease-out (at 0.06 s, 0.5 becomes 0.75). It stays opaque until 0.5 s and fades to 0 by 1.1 s,
	/// so at 0.8 s alpha is 0.5.
	/// </summary>
	private void NazarKare(float udt)
    {
        if (catlakT >= 0f && catlakIm)
        {
            catlakT += udt;
            float buyume = Mathf.Clamp01(catlakT / 0.12f);
            buyume = 1f - (1f - buyume) * (1f - buyume);
            float a = (catlakT < 0.5f) ? 1f : Mathf.Clamp01((1.1f - catlakT) / 0.6f);
            // Shake amplitude starts at 9 units and decays linearly to 0 by 0.4 s. The vertical
            // shake is 0.6 of the horizontal.
            float d = (catlakT < 0.4f) ? ((1f - catlakT / 0.4f) * 9f) : 0f;
            RectTransform rectTransform = catlakIm.rectTransform;
            rectTransform.anchoredPosition = catlakYer + new Vector2(Mathf.Sin(catlakT * 90f) * d, Mathf.Cos(catlakT * 77f) * d * 0.6f);
            rectTransform.localScale = Vector3.one * Mathf.Lerp(0.35f, 1f, buyume);
            catlakIm.color = new Color(0.55f, 0.78f, 1f, a * (Az ? 0.7f : 1f));
            if (catlakT >= 1.1f)
            {
                catlakT = -1f;
                catlakIm.color = new Color(1f, 1f, 1f, 0f);
            }
        }
    }

	/// <summary>
	/// White flash at 0.6 peak alpha (0.3 when reduced) plus confetti.
	/// </summary>
	public void Win()
    {
        Flas(Color.white, 0.6f);
        KonfetiAt(Az ? 60 : 220);
    }

	public void KatmanBitti()
    {
        Kutlama("KATMAN TAMAM!", new Color(1f, 0.88f, 0.35f), 2.6f);
        KonfetiAt(Az ? 40 : 160);
        O.fx.Gosteri(3f, Az ? 3 : 8);
        O.ses.Cal(O.ses.zil, 0.55f, 1.25f);
        // Makes YuzdeKare resample the next layer's starting ratio and count its milestones from 0
        // again.
        katmanBas = -1f;
    }

	/// <summary>
	/// guc is the peak alpha, halved when effects are reduced. Ekran fades it linearly over the 0.5
	/// s set here.
	/// </summary>
	private void Flas(Color c, float guc)
    {
        flasRenk = c;
        flasRenk.a = (Az ? (guc * 0.5f) : guc);
        flasT = 0.5f;
    }

	/// <summary>
	/// Replaces any text already showing. It starts at 1.3 scale, which Ekran shrinks back to 1.
	/// sure is in seconds.
	/// </summary>
	private void Kutlama(string metin, Color renk, float sure)
    {
        Gunluk.Yaz("Kutlama: " + metin);
        kutYazi.text = metin;
        kutYazi.color = renk;
        kutT = sure;
        kutYazi.rectTransform.localScale = Vector3.one * 1.3f;
    }

	private void Update()
    {
        if (O == null || O.ui == null)
        {
            return;
        }
        // In capture mode a fixed 1/captureFramerate step gives recorded frames even timing.
        // Otherwise a 0.05 cap stops a hitch from jumping effects ahead. Effects use this unscaled
        // step so the 0.35 time scale does not slow them, while the combo timer uses scaled dt.
        float udt = ((Time.captureFramerate > 0) ? (1f / Time.captureFramerate) : Mathf.Min(Time.unscaledDeltaTime, 0.05f));
        float dt = Time.deltaTime;
        AgirCekim(udt);
        if (O.Oynaniyor || O.zorlaSur)
        {
            KomboKare(dt);
            SeritKare();
            YuzdeKare();
        }
        Ekran(udt);
        NazarKare(udt);
        KalpKare(udt);
        UcanKare(udt);
    }

	/// <summary>
	/// While O.menu reports open, timeScale is left untouched but agirT still counts down. If it
	/// runs out during that time, the reset to 1 is skipped.
	/// </summary>
	private void AgirCekim(float udt)
    {
        if (!(agirT <= 0f))
        {
            agirT -= udt;
            bool menuAcik = O.menu && O.menu.Acik;
            if (!menuAcik)
            {
                Time.timeScale = ((agirT > 0f) ? 0.35f : 1f);
            }
            if (agirT <= 0f && !menuAcik)
            {
                Time.timeScale = 1f;
            }
        }
    }

	/// <summary>
	/// Qualifying movement means not automatic, itici.sonM3Sn above 0.05 and hizBuyukluk above 0.5.
	/// Up to 0.6 s of idle is tolerated before the run and streak are dropped.
	/// </summary>
	private void KomboKare(float dt)
    {
        if (O.OtomatikAktif)
        {
            kesintisiz = 0f;
        }
        if (!O.OtomatikAktif && O.itici.sonM3Sn > 0.05f && O.hizBuyukluk > 0.5f)
        {
            kesintisiz += dt;
            bos = 0f;
        }
        else
        {
            bos += dt;
            if (bos > 0.6f)
            {
                kesintisiz = 0f;
                seritVar = false;
            }
        }
        // The multipliers are reset to 1 on every active frame.
        Kombo = 1;
        O.itici.SavurCarpan = 1f;
        O.SayiCarpan = 1f;
    }

	/// <summary>
	/// A run starts where a boundary lies within 3 units behind the player. While no run is valid,
	/// the start point follows the player every frame. Turning more than 25° from the start heading
	/// restarts the run. Example: start with a wall 2 units behind, drive 10 units straight, and
	/// reach a wall 2.5 units ahead; that celebrates once and clears seritVar.
	/// </summary>
	private void SeritKare()
    {
        if (kesintisiz <= 0f)
        {
            seritVar = false;
            return;
        }
        Vector3 oyuncu = O.oyuncu;
        Vector3 ileri = Quaternion.Euler(0f, O.yon, 0f) * Vector3.forward;
        if (!seritVar || Mathf.Abs(Mathf.DeltaAngle(O.yon, seritYon)) > 25f)
        {
            seritVar = Bordur(oyuncu, -ileri) < 3f;
            seritBas = oyuncu;
            seritYon = O.yon;
        }
        else
        {
            float onUzaklik = Bordur(oyuncu, ileri);
            float katedilen = Vector3.Dot(oyuncu - seritBas, Quaternion.Euler(0f, seritYon, 0f) * Vector3.forward);
            if (onUzaklik < 2.7f && katedilen > 8f)
            {
                seritVar = false;
                Kutlama("ŞERİT!", new Color(0.6f, 0.95f, 1f), 1.8f);
                O.ses.Cal(O.ses.zil, 0.5f, 1.7f);
                KonfetiAt(Az ? 12 : 40);
            }
        }
    }

	/// <summary>
	/// Both streak checks go through here, so they share the same 200 argument to Harita.Uzaklik.
	/// </summary>
	private static float Bordur(Vector3 p, Vector3 d)
    {
        return Harita.Uzaklik(p, d, 200f);
    }

	/// <summary>
	/// Milestones come from the drop in ratio relative to the layer's highest ratio. Example:
	/// katmanBas 0.8 and oran 0.58 give (1 - 0.725) × 4 = 1.1, so step 1 and "%25". oran 0.2 gives
	/// 3, so "%75". Step 4 is never announced here. The 0.001 absorbs float error at exact
	/// quarters. A skipped step announces only the highest one reached, and layers starting at or
	/// below 0.2 get none.
	/// </summary>
	private void YuzdeKare()
    {
        float oran = O.pist.Oran;
        if (O.YenidenDoluyor || O.pist.CigSuruyor)
        {
            katmanBas = -1f;
            return;
        }
        // The first active frame of a layer only records the starting ratio.
        if (katmanBas < 0f)
        {
            katmanBas = oran;
            katmanAdim = 0;
            return;
        }
        if (oran > katmanBas)
        {
            katmanBas = oran;
        }
        if (katmanBas < 0.2f)
        {
            return;
        }
        int adim = Mathf.FloorToInt((1f - oran / katmanBas) * 4f + 0.001f);
        if (adim > katmanAdim && adim <= 3)
        {
            katmanAdim = adim;
            Kutlama("%" + (adim * 25).ToString() + " TEMİZ!", new Color(0.55f, 1f, 0.6f), 1.8f);
            KonfetiAt(Az ? 20 : 70);
            O.ses.Cal(O.ses.zil, 0.4f, 1.5f);
        }
    }

	private void Ekran(float udt)
    {
        if (kenarT > 0f)
        {
            kenarT -= udt;
            float alfa = Mathf.Clamp01(kenarT / kenarSure);
            // Quadratic fade: with half the time left, alpha is a quarter of the 0.5 peak (0.35
            // when reduced).
            alfa = alfa * alfa * (Az ? 0.35f : 0.5f);
            Color renk = kenarRenk;
            renk.a = alfa;
            kenar.color = renk;
        }
        else if (kenar.color.a > 0f)
        {
            kenar.color = new Color(1f, 1f, 1f, 0f);
        }
        if (flasT > 0f)
        {
            flasT -= udt;
            Color renk = flasRenk;
            renk.a *= Mathf.Clamp01(flasT / 0.5f);
            flas.color = renk;
        }
        else if (flas.color.a > 0f)
        {
            flas.color = new Color(1f, 1f, 1f, 0f);
        }
        if (kutT > 0f)
        {
            kutT -= udt;
            // Fades out over the last 0.4 s. The fade-in term only matters while kutT exceeds
            // 2.875, so the durations used here (at most 2.6) appear at full alpha at once.
            kutGrup.alpha = Mathf.Clamp01(kutT / 0.4f) * Mathf.Clamp01((3f - kutT) * 8f);
            float olcek = Mathf.MoveTowards(kutYazi.rectTransform.localScale.x, 1f, udt * 2.5f);
            kutYazi.rectTransform.localScale = new Vector3(olcek, olcek, 1f);
        }
        else
        {
            kutGrup.alpha = 0f;
        }
        // Speed lines need remaining boost time, speed above 1.5 and a closed menu. Alpha eases
        // toward 0.2 at 2.5 per second, which takes 0.08 s.
        bool hizli = O.itici.hizKalan > 0f && O.hizBuyukluk > 1.5f && (O.menu == null || !O.menu.Acik);
        cizgiA = Mathf.MoveTowards(cizgiA, (hizli && !Az) ? 0.2f : 0f, udt * 2.5f);
        cizgi.color = new Color(1f, 1f, 1f, cizgiA);
        if (cizgiA > 0.01f)
        {
            // A small random UV offset and tilt each frame make the lines flicker.
            cizgi.uvRect = new Rect(Random.Range(-0.01f, 0.01f), Random.Range(-0.01f, 0.01f), 1f, 1f);
            cizgi.rectTransform.localRotation = Quaternion.Euler(0f, 0f, Random.Range(-2f, 2f));
        }
        // Widening targets 1.07 when fast, 0.94 when SayimYakin and 1 otherwise. It moves at 0.08
        // per second near the count and 0.25 otherwise.
        O.sahne.GenisCarpan = Mathf.MoveTowards(O.sahne.GenisCarpan, hizli ? 1.07f : ((!O.SayimYakin) ? 1f : 0.94f), udt * ((!O.SayimYakin) ? 0.25f : 0.08f));
    }

	/// <summary>
	/// Emission and shape are off, so particles appear only through Emit in KonfetiAt. The system
	/// is left playing so emitted particles keep simulating. World space lets confetti stay behind
	/// as the camera moves. Alpha holds until 75% of lifetime, then fades. The 900 cap fits Win's
	/// 220 alongside other bursts.
	/// </summary>
	private void KonfetiKur()
    {
        GameObject go = new GameObject("Konfeti");
        go.transform.SetParent(O.sahne.kam.transform, false);
        go.layer = 1;
        konfeti = go.AddComponent<ParticleSystem>();
        konfeti.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        ParticleSystem.MainModule main = konfeti.main;
        main.loop = true;
        main.playOnAwake = false;
        main.simulationSpace = ParticleSystemSimulationSpace.World;
        main.maxParticles = 900;
        main.gravityModifier = 0.35f;
        ParticleSystem.EmissionModule emission = konfeti.emission;
        emission.enabled = false;
        ParticleSystem.ShapeModule shape = konfeti.shape;
        shape.enabled = false;
        ParticleSystem.LimitVelocityOverLifetimeModule limitVelocityOverLifetime = konfeti.limitVelocityOverLifetime;
        limitVelocityOverLifetime.enabled = true;
        limitVelocityOverLifetime.drag = 1.2f;
        limitVelocityOverLifetime.multiplyDragByParticleSize = false;
        ParticleSystem.RotationOverLifetimeModule rotationOverLifetime = konfeti.rotationOverLifetime;
        rotationOverLifetime.enabled = true;
        rotationOverLifetime.z = new ParticleSystem.MinMaxCurve(-6f, 6f);
        ParticleSystem.ColorOverLifetimeModule colorOverLifetime = konfeti.colorOverLifetime;
        colorOverLifetime.enabled = true;
        Gradient gradient = new Gradient();
        gradient.SetKeys(new GradientColorKey[]
        {
            new GradientColorKey(Color.white, 0f),
            new GradientColorKey(Color.white, 1f)
        }, new GradientAlphaKey[]
        {
            new GradientAlphaKey(1f, 0f),
            new GradientAlphaKey(1f, 0.75f),
            new GradientAlphaKey(0f, 1f)
        });
        colorOverLifetime.color = gradient;
        ParticleSystemRenderer gorsel = go.GetComponent<ParticleSystemRenderer>();
        gorsel.sharedMaterial = Malzeme.Parca(Dokular.Leke(16, 1f, "Konfeti"), Color.white, false, 0f, 0.15f);
        gorsel.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        gorsel.receiveShadows = false;
        gorsel.maxParticleSize = 0.05f;
        konfeti.Play();
    }

	private static readonly Color[] konfetiRenk = new Color[]
    {
        new Color(1f, 0.2f, 0.2f),
        new Color(1f, 0.8f, 0.2f),
        new Color(0.3f, 0.9f, 0.4f),
        new Color(0.3f, 0.6f, 1f),
        new Color(1f, 0.4f, 0.9f),
        Color.white
    };

	/// <summary>
	/// Even indices spawn on the left (-1.25) and odd on the right, each moving inward and upward.
	/// Positions are 2.2–3.2 units ahead in camera space, converted to world space.
	/// </summary>
	private void KonfetiAt(int adet)
    {
        Transform kam = O.sahne.kam.transform;
        ParticleSystem.EmitParams emitParams;
        emitParams = default(ParticleSystem.EmitParams);
        for (int i = 0; i < adet; i++)
        {
            float taraf = (i & 1) == 0 ? -1 : 1;
            emitParams.position = kam.TransformPoint(new Vector3(taraf * 1.25f, Random.Range(0.2f, 0.9f), Random.Range(2.2f, 3.2f)));
            emitParams.velocity = kam.TransformDirection(new Vector3(-taraf * Random.Range(0.4f, 1.6f), Random.Range(1f, 2.6f), Random.Range(-0.3f, 0.3f)));
            emitParams.startColor = konfetiRenk[Random.Range(0, konfetiRenk.Length)];
            emitParams.startSize = Random.Range(0.018f, 0.032f);
            emitParams.startLifetime = Random.Range(1.6f, 2.4f);
            // The int overload gives whole degrees from 0 to 359.
            emitParams.rotation = Random.Range(0, 360);
            konfeti.Emit(emitParams, 1);
        }
    }

	/// <summary>
	/// When 6 avatars are active, the oldest is destroyed first. Each avatar is a gold ring around
	/// a circle tinted from the name, showing its first letter. An optional downloaded picture is
	/// clipped by the circle's mask.
	/// </summary>
	private void Uc(string kim, string resim)
    {
        if (ucanlar.Count >= 6)
        {
            Destroy(ucanlar[0].r.gameObject);
            ucanlar.RemoveAt(0);
        }
        RectTransform canvasRT = (RectTransform)ui.tuval.transform;
        Image cerceve = new GameObject("Ucan").AddComponent<Image>();
        cerceve.transform.SetParent(canvasRT, false);
        cerceve.raycastTarget = false;
        cerceve.sprite = ArayuzResim.Daire();
        cerceve.color = new Color(1f, 0.82f, 0.3f);
        RectTransform ucanRT = cerceve.rectTransform;
        ucanRT.anchorMax = (ucanRT.anchorMin = new Vector2(0f, 1f));
        ucanRT.pivot = new Vector2(0.5f, 0.5f);
        ucanRT.sizeDelta = new Vector2(96f, 96f);
        Image daire = new GameObject("Daire").AddComponent<Image>();
        daire.transform.SetParent(ucanRT, false);
        daire.raycastTarget = false;
        daire.sprite = ArayuzResim.Daire();
        int ozet = 0;
        foreach (char c in kim)
        {
            // The hash may overflow. Masking with int.MaxValue clears the sign bit, so the hue
            // index falls in 0..359. Example: "A" gives 65, so hue 65/360.
            ozet = ozet * 31 + c;
        }
        daire.color = Color.HSVToRGB((ozet & int.MaxValue) % 360 / 360f, 0.55f, 0.78f);
        RectTransform daireRT = daire.rectTransform;
        daireRT.anchorMin = Vector2.zero;
        daireRT.anchorMax = Vector2.one;
        daireRT.offsetMin = new Vector2(6f, 6f);
        daireRT.offsetMax = new Vector2(-6f, -6f);
        daire.gameObject.AddComponent<Mask>().showMaskGraphic = true;
        Text harf = new GameObject("Harf").AddComponent<Text>();
        harf.transform.SetParent(daireRT, false);
        harf.font = ui.YaziTipiAl;
        harf.fontSize = 44;
        harf.fontStyle = Arayuz.Stil;
        harf.alignment = TextAnchor.MiddleCenter;
        harf.color = Color.white;
        harf.text = kim.Substring(0, 1).ToUpperInvariant();
        harf.raycastTarget = false;
        Doldur(harf.rectTransform);
        if (!string.IsNullOrEmpty(resim))
        {
            RawImage ri = new GameObject("Resim").AddComponent<RawImage>();
            ri.transform.SetParent(daireRT, false);
            ri.raycastTarget = false;
            Doldur(ri.rectTransform);
            ri.enabled = false;
            // The callback checks that both still exist, because the avatar can be destroyed after
            // 0.95 s or by the cap before the download ends.
            StartCoroutine(ArayuzResim.Indir(resim, delegate (Texture2D tex)
            {
                if (tex && ri)
                {
                    ri.texture = tex;
                    ri.enabled = true;
                }
            }));
        }
        Vector2 bas = new Vector2(890.4f, -902.4f);
        ucanRT.anchoredPosition = bas;
        ucanlar.Add(new Heyecan.Ucan
        {
            r = ucanRT,
            daire = daire,
            harf = harf,
            t = 0f,
            bas = bas
        });
    }

	/// <summary>
	/// Each avatar follows a quadratic Bezier from bas to ui.SayacMerkez, with the control point
	/// 120 units above the midpoint. Progress is eased by smoothstep over 0.75 s. Scale pops from
	/// 0.3 to 1 in 0.12 s, then shrinks toward 0.45. The avatar rests at the counter until it is
	/// destroyed after 0.95 s.
	/// </summary>
	private void UcanKare(float udt)
    {
        Vector2 sayacMerkez = ui.SayacMerkez;
        for (int i = ucanlar.Count - 1; i >= 0; i--)
        {
            Heyecan.Ucan ucan = ucanlar[i];
            ucan.t += udt;
            float ilerleme = Mathf.Clamp01(ucan.t / 0.75f);
            float t = ilerleme * ilerleme * (3f - 2f * ilerleme);
            Vector2 a = (ucan.bas + sayacMerkez) * 0.5f + new Vector2(0f, 120f);
            ucan.r.anchoredPosition = Vector2.Lerp(Vector2.Lerp(ucan.bas, a, t), Vector2.Lerp(a, sayacMerkez, t), t);
            float olcek = Mathf.Lerp(1f, 0.45f, t) * ((ucan.t < 0.12f) ? Mathf.Lerp(0.3f, 1f, ucan.t / 0.12f) : 1f);
            ucan.r.localScale = new Vector3(olcek, olcek, 1f);
            if (ucan.t > 0.95f)
            {
                Destroy(ucan.r.gameObject);
                ucanlar.RemoveAt(i);
            }
            else
            {
                ucanlar[i] = ucan;
            }
        }
    }

	/// <summary>
	/// Builds a 64×64 white texture whose alpha is highest at the border and reaches 0 within 0.05
	/// of the width, squared for a softer falloff. Vertical distance is scaled by the fixed factors
	/// before taking the nearer edge. Example: column 0 gives 0.5/64 ≈ 0.0078, so 0.844, squared ≈
	/// 0.71, or byte 181.
	/// </summary>
	private static Sprite KenarSprite()
    {
        int n = 64;
        Texture2D doku = new Texture2D(n, n, TextureFormat.RGBA32, false);
        doku.wrapMode = TextureWrapMode.Clamp;
        doku.filterMode = FilterMode.Bilinear;
        doku.name = "KenarParlama";
        Color32[] pikseller = new Color32[n * n];
        for (int i = 0; i < n; i++)
        {
            for (int j = 0; j < n; j++)
            {
                float yatay = Mathf.Min(j + 0.5f, (float)n - j - 0.5f) / n;
                float dikey = Mathf.Min(i + 0.5f, (float)n - i - 0.5f) / n;
                float uzaklik = Mathf.Min(yatay, dikey * 0.5625f * 1.8f);
                float alfa = Mathf.Clamp01(1f - uzaklik / 0.05f);
                alfa *= alfa;
                pikseller[i * n + j] = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, (byte)(alfa * 255f));
            }
        }
        doku.SetPixels32(pikseller);
        doku.Apply();
        return Sprite.Create(doku, new Rect(0f, 0f, n, n), new Vector2(0.5f, 0.5f));
    }

	/// <summary>
	/// The fixed seed 3 makes the streak pattern identical on every run. About 14% of 160 angular
	/// slices get a strength of 0.5–1, and a lit slice draws once per NextDouble call.
	/// </summary>
	private static Texture2D HizDokusu(int n)
    {
        Texture2D doku = new Texture2D(n, n, TextureFormat.RGBA32, false);
        doku.wrapMode = TextureWrapMode.Clamp;
        doku.filterMode = FilterMode.Bilinear;
        doku.name = "HizCizgileri";
        Color32[] pikseller = new Color32[n * n];
        System.Random random = new System.Random(3);
        float[] cizgiGuc = new float[160];
        for (int i = 0; i < cizgiGuc.Length; i++)
        {
            cizgiGuc[i] = ((random.NextDouble() < 0.14) ? (0.5f + 0.5f * (float)random.NextDouble()) : 0f);
        }
        for (int j = 0; j < n; j++)
        {
            for (int k = 0; k < n; k++)
            {
                float x = (k + 0.5f) / n * 2f - 1f;
                float y = (j + 0.5f) / n * 2f - 1f;
                float r = Mathf.Sqrt(x * x + y * y);
                // Maps the pixel's angle to a slice index. sapma is 0 at a slice centre and 1 at
                // its edges, so a line is visible only where sapma is below 1/3.2.
                float f = (Mathf.Atan2(y, x) / 6.2831855f + 0.5f) * cizgiGuc.Length;
                int dilim = Mathf.Clamp((int)f, 0, cizgiGuc.Length - 1);
                float sapma = Mathf.Abs(f - dilim - 0.5f) * 2f;
                // The radial term is 0 inside r = 0.93 and full from r = 1.13, so the lines appear
                // only toward the corners and edges.
                float alfa = ((cizgiGuc[dilim] > 0f) ? (Mathf.Clamp01(1f - sapma * 3.2f) * cizgiGuc[dilim]) : 0f) * Mathf.Clamp01((r - 0.93f) / 0.2f);
                pikseller[j * n + k] = new Color32(235, 245, byte.MaxValue, (byte)(Mathf.Clamp01(alfa) * 255f));
            }
        }
        doku.SetPixels32(pikseller);
        doku.Apply();
        return doku;
    }

	/// <summary>
	/// Value type, so UcanKare writes each updated copy back. t is seconds since launch, and bas is
	/// the start position.
	/// </summary>
	private struct Ucan
    {
        public RectTransform r;

        public Image daire;

        public Text harf;

        public float t;

        public Vector2 bas;
    }

	/// <summary>
	/// Value type written back by KalpKare. t is negative while delayed, x0 is the base horizontal
	/// position, faz is the sway phase and boy is the full size.
	/// </summary>
	private struct Kalp
    {
        public RawImage r;

        public float t;

        public float x0;

        public float faz;

        public float boy;
    }
}
