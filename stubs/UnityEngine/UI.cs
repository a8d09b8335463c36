// Unity stand-in: the UI (Canvas, CanvasGroup, UIVertex, text enums and UnityEngine.UI).
// Plain holders: nothing is drawn. Values set are read back; the mesh effects, VertexHelper, Slider
// value/onValueChanged, Button.onClick and the canvas size (through the CanvasScaler) are real.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay }
    /// <summary>
    /// UpperCenter and other anchors are absent, so UpperRight is 1 here but 2 in Unity, and the
    /// later members are shifted the same way.
    /// </summary>
    public enum TextAnchor { UpperLeft, UpperRight, MiddleLeft, MiddleCenter, MiddleRight }
    /// <summary>
    /// Italic is absent, so BoldAndItalic is 2 here but 3 in Unity.
    /// </summary>
    public enum FontStyle { Normal, Bold, BoldAndItalic }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    /// <summary>
    /// Only position and colour are held; Unity's UIVertex also has normal, tangent and UV
    /// channels.
    /// </summary>
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public int sortingOrder;
        internal UnityEngine.UI.CanvasScaler olcekci;
        float olcek = 1f;

        // Tuval ölçeği: ölçekleyici varsa ondan, yoksa elle verilen (varsayılan 1).
        public float scaleFactor
        {
            get => olcekci && olcekci.enabled ? olcekci.Olcek() : olcek;
            set => olcek = value;
        }

        /// <summary>
        /// Kök RectTransform'un boyu: ekran pikselleri bölü ölçek. ScaleWithScreenSize'da bu,
        /// referans çözünürlüğün ekranın en-boy oranına match ayarıyla uydurulmuş halidir
        /// (ör. 1080x1920 referans, 1920x1080 ekran, match 0.5 → yaklaşık 2560x1440 birim).
        /// </summary>
        internal Vector2 Boyut()
        {
            float s = scaleFactor;
            if (s <= 0) s = 1f;
            return new Vector2(Screen.width / s, Screen.height / s);
        }

        internal override void Eklendi()
        {
            gameObject.RectYap();
            ((RectTransform)gameObject.transform).KokBoyutu = Boyut;
            olcekci = GetComponent<UnityEngine.UI.CanvasScaler>();
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;

        internal override void Eklendi() { gameObject.RectYap(); }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Color renk = Color.white;
        /// <summary>
        /// The setter only stores the colour; Unity's setter also marks the vertices dirty when the
        /// value changes.
        /// </summary>
        public virtual Color color { get => renk; set => renk = value; }
        public virtual bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => (RectTransform)gameObject.transform;

        internal override void Eklendi() { gameObject.RectYap(); }

        // Çizim yok: kirli işaretleri boş.
        public virtual void SetVerticesDirty() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        /// <summary>
        /// Tiled and the other fill methods are absent, so Filled is 2 here but 3 in Unity, and
        /// Radial360 is 0 here but 4 in Unity.
        /// </summary>
        public enum Type { Simple, Sliced, Filled }
        public enum FillMethod { Radial360 }
        public enum Origin360 { Bottom, Right, Top }

        public Sprite sprite;
        public Type type = Type.Simple;
        public FillMethod fillMethod = FillMethod.Radial360;
        public int fillOrigin;
        public bool fillClockwise = true;
        float dolum = 1f;
        public float fillAmount { get => dolum; set => dolum = Mathf.Clamp01(value); }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
    }

    public class Text : MaskableGraphic
    {
        string yazi = "";
        public virtual string text { get => yazi; set => yazi = value ?? ""; }
        public Font font;
        public int fontSize = 14;
        public FontStyle fontStyle = FontStyle.Normal;
        public TextAnchor alignment = TextAnchor.UpperLeft;
        public float lineSpacing = 1f;
        public bool supportRichText = true;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize = 10;
        public int resizeTextMaxSize = 40;
        public HorizontalWrapMode horizontalOverflow = HorizontalWrapMode.Wrap;
        public VerticalWrapMode verticalOverflow = VerticalWrapMode.Truncate;

        /// <summary>
        /// Kaba tahmin (gerçek yazı tipi ölçülmez): en uzun satırın karakter sayısı × fontSize × 0.55
        /// (kalın yazıda 0.6). Zengin metin açıksa &lt;...&gt; etiketleri sayılmaz.
        /// </summary>
        public virtual float preferredWidth
        {
            get
            {
                int enUzun = 0;
                foreach (var satir in Satirlar()) if (satir.Length > enUzun) enUzun = satir.Length;
                bool kalin = fontStyle == FontStyle.Bold || fontStyle == FontStyle.BoldAndItalic;
                return enUzun * fontSize * (kalin ? 0.6f : 0.55f);
            }
        }

        string[] Satirlar() => Duz().Split('\n');

        // Zengin metin etiketleri atılmış yazı.
        string Duz()
        {
            if (!supportRichText || yazi.IndexOf('<') < 0) return yazi;
            return System.Text.RegularExpressions.Regex.Replace(yazi,
                "</?(b|i|size|color|material|quad)(=[^>]*)?>", "");
        }
    }

    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic = true;
        internal override void Eklendi() { gameObject.RectYap(); }
    }

    public class RectMask2D : UIBehaviour
    {
        internal override void Eklendi() { gameObject.RectYap(); }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }

        public ScaleMode uiScaleMode = ScaleMode.ConstantPixelSize;
        public Vector2 referenceResolution = new Vector2(800, 600);
        public ScreenMatchMode screenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        public float matchWidthOrHeight;
        public float scaleFactor = 1f;

        internal override void Eklendi()
        {
            var c = GetComponent<Canvas>();
            if (c) c.olcekci = this;
        }

        /// <summary>
        /// Ekran pikseli / tuval birimi. ScaleWithScreenSize: genişlik ve yükseklik oranlarının
        /// logaritmik (2 tabanlı) ortalaması, ağırlığı matchWidthOrHeight (0 genişlik, 1 yükseklik);
        /// Expand küçük oranı, Shrink büyük oranı alır.
        /// </summary>
        internal float Olcek()
        {
            if (uiScaleMode == ScaleMode.ConstantPixelSize) return scaleFactor;
            if (uiScaleMode != ScaleMode.ScaleWithScreenSize || referenceResolution.x <= 0 || referenceResolution.y <= 0) return 1f;
            float ow = Screen.width / referenceResolution.x, oh = Screen.height / referenceResolution.y;
            switch (screenMatchMode)
            {
                case ScreenMatchMode.Expand: return Mathf.Min(ow, oh);
                case ScreenMatchMode.Shrink: return Mathf.Max(ow, oh);
                default:
                    float lw = Mathf.Log(ow, 2), lh = Mathf.Log(oh, 2);
                    return Mathf.Pow(2, Mathf.Lerp(lw, lh, matchWidthOrHeight));
            }
        }
    }

    public class GraphicRaycaster : BaseRaycaster { }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        protected Graphic graphic => GetComponent<Graphic>();
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        // Çizim yok; gölge kopyaları üretilmez.
        public override void ModifyMesh(VertexHelper vh) { }
    }

    /// <summary>Gerçek köşe listesi ve üçgen indisleri.</summary>
    public class VertexHelper : System.IDisposable
    {
        readonly List<UIVertex> koseler = new List<UIVertex>();
        readonly List<int> indisler = new List<int>();

        public void Clear() { koseler.Clear(); indisler.Clear(); }
        public void Dispose() { Clear(); }

        public void AddTriangle(int idx0, int idx1, int idx2) { indisler.Add(idx0); indisler.Add(idx1); indisler.Add(idx2); }

        // Her üç köşe bir üçgen.
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            if (verts == null) return;
            int i = koseler.Count;
            koseler.AddRange(verts);
            for (int k = 0; k + 2 < verts.Count; k += 3) AddTriangle(i + k, i + k + 1, i + k + 2);
        }

        // Üçgen listesi: her indis için bir köşe (dörtgen başına altı köşe).
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            if (stream == null) return;
            stream.Clear();
            foreach (int k in indisler) stream.Add(koseler[k]);
        }
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public float colorMultiplier, fadeDuration;

        public static ColorBlock defaultColorBlock => new ColorBlock
        {
            normalColor = new Color(1f, 1f, 1f, 1f),
            highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
            pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
            selectedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
            disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
            colorMultiplier = 1f,
            fadeDuration = 0.1f,
        };
    }

    public struct Navigation
    {
        /// <summary>
        /// Horizontal and Explicit are absent, so Vertical is 1 and Automatic is 2 here, where
        /// Unity has 2 and 3.
        /// </summary>
        public enum Mode { None, Vertical, Automatic }
        public Mode mode;
        public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
    }

    public class Selectable : UIBehaviour
    {
        // Sahnedeki bütün Selectable'lar (klavye gezinmesi için).
        static readonly List<Selectable> tum = new List<Selectable>();

        public bool interactable = true;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public Navigation navigation = Navigation.defaultNavigation;
        public Graphic targetGraphic;

        internal override void Eklendi() { gameObject.RectYap(); tum.Add(this); }
        internal override void Yikildi() { tum.Remove(this); }

        /// <summary>Kendi interactable'ı ve üstlerdeki CanvasGroup'ların interactable'ı.</summary>
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                bool dur = false;
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) dur = true;
                }
                if (dur) break;
            }
            return true;
        }

        /// <summary>
        /// Klavye gezinmesi: aynı kök tuvaldeki etkin, tıklanabilir Selectable'lardan dünya y'si bu
        /// nesnenin üstünde (yukari) ya da altında olan en yakını; eşitlikte x'i en yakın olan.
        /// </summary>
        internal Selectable Komsu(bool yukari)
        {
            // Unity's navigation scores candidates by direction and distance rather than by the
            // vertical gap first, so the neighbour chosen here can differ from Unity's.
            Vector3 p = Merkez();
            Transform kok = Kok(transform);
            Selectable enIyi = null;
            float enDy = float.MaxValue, enDx = float.MaxValue;
            foreach (var s in tum)
            {
                if (s == null || s == this || !s.IsActive() || !s.IsInteractable()) continue;
                if (s.navigation.mode == Navigation.Mode.None || Kok(s.transform) != kok) continue;
                Vector3 q = s.Merkez();
                float dy = yukari ? q.y - p.y : p.y - q.y;
                if (dy <= 0.01f) continue;
                float dx = Mathf.Abs(q.x - p.x);
                if (dy < enDy - 0.01f || (dy < enDy + 0.01f && dx < enDx)) { enIyi = s; enDy = dy; enDx = dx; }
            }
            return enIyi;
        }

        Vector3 Merkez()
        {
            var rt = transform as RectTransform;
            if (rt == null) return transform.position;
            Vector2 c = rt.rect.center;
            return rt.TransformPoint(new Vector3(c.x, c.y, 0));
        }

        // En üstteki Canvas'ın nesnesi (yoksa en üst ebeveyn).
        static Transform Kok(Transform t)
        {
            Transform kok = t, tuval = null;
            for (; t != null; t = t.parent)
            {
                kok = t;
                if (t.GetComponent<Canvas>()) tuval = t;
            }
            return tuval ? tuval : kok;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        /// <summary>
        /// BottomToTop is absent, so TopToBottom is 2 here but 3 in Unity.
        /// </summary>
        public enum Direction { LeftToRight, RightToLeft, TopToBottom }
        public class SliderEvent : UnityEvent<float> { }

        /// <summary>
        /// Nothing moves these rects when the value changes; Unity's slider updates their anchors
        /// to show the value.
        /// </summary>
        public RectTransform fillRect, handleRect;
        public Direction direction = Direction.LeftToRight;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        float en = 0f, ust = 1f, deger;
        bool tam;

        public float minValue { get => en; set { en = value; Ayarla(deger, true); } }
        public float maxValue { get => ust; set { ust = value; Ayarla(deger, true); } }
        public bool wholeNumbers { get => tam; set { tam = value; Ayarla(deger, true); } }
        public virtual float value { get => deger; set => Ayarla(value, true); }

        // Sınırlar içine alır (tam sayı kipinde yuvarlar); değişince ve istenirse onValueChanged.
        void Ayarla(float v, bool bildir)
        {
            float alt = Mathf.Min(en, ust), ustS = Mathf.Max(en, ust);
            v = Mathf.Clamp(v, alt, ustS);
            if (tam) v = Mathf.Round(v);
            if (v == deger) return;
            deger = v;
            if (bildir) onValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        public enum LineType { SingleLine }

        public Text textComponent;
        public Graphic placeholder;
        public LineType lineType = LineType.SingleLine;
        int sinir;
        string yazi = "";

        // Klavyeden yazı girişi yok; odak hiç alınmaz.
        public bool isFocused => false;

        public int characterLimit { get => sinir; set { sinir = value; text = yazi; } }

        /// <summary>
        /// characterLimit'e kırpılır; görünen yazı (textComponent) güncellenir, boşken placeholder
        /// görünür.
        /// </summary>
        public string text
        {
            get => yazi;
            set
            {
                string v = value ?? "";
                if (sinir > 0 && v.Length > sinir) v = v.Substring(0, sinir);
                if (lineType == LineType.SingleLine) v = v.Replace("\n", "").Replace("\r", "");
                yazi = v;
                if (textComponent) textComponent.text = v;
                if (placeholder) placeholder.enabled = v.Length == 0;
            }
        }
    }
}
