// Unity stand-in: events and the event system (UnityEngine.Events, UnityEngine.EventSystems).
// Nothing is clicked here: selection, Enter to submit and arrow navigation come from Keyboard.current.
using System.Collections.Generic;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> dinleyiciler = new List<UnityAction>();
        public void AddListener(UnityAction a) { dinleyiciler.Add(a); }
        // Çağrı sırasında eklenen/çıkarılan dinleyici bu çağrıyı etkilemez.
        public void Invoke() { foreach (var a in dinleyiciler.ToArray()) a(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> dinleyiciler = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> a) { dinleyiciler.Add(a); }
        public void Invoke(T0 arg0) { foreach (var a in dinleyiciler.ToArray()) a(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system passed in is dropped; Unity's BaseEventData keeps it for its
        /// selectedObject and currentInputModule.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    // Fare tıklaması benzetilmez; yalnızca işleyici imzaları için var.
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class BaseInputModule : UIBehaviour { }

    public class BaseRaycaster : UIBehaviour { }

    public class EventSystem : UIBehaviour
    {
        // Etkin olanlar, etkinleşme sırasıyla; current sonuncusu.
        static readonly List<EventSystem> etkinler = new List<EventSystem>();
        /// <summary>
        /// This stub returns the most recently enabled event system that still exists. Unity
        /// returns the earliest enabled one, which is first in its list, and it also lets current
        /// be set.
        /// </summary>
        public static EventSystem current
        {
            get
            {
                for (int i = etkinler.Count - 1; i >= 0; i--)
                    if (etkinler[i]) return etkinler[i];
                return null;
            }
        }

        GameObject secili;
        int secimKaresi = -1;   // seçimin son değiştiği kare (aynı karede ok/Enter bir daha işlenmesin)
        bool seciliyor;

        public GameObject firstSelectedGameObject;
        public GameObject currentSelectedGameObject => secili ? secili : null;

        void Awake() { Ekle(); }
        void OnEnable() { Ekle(); }
        void OnDisable() { etkinler.Remove(this); }
        void OnDestroy() { etkinler.Remove(this); }
        internal override void Yikildi() { etkinler.Remove(this); }

        void Ekle()
        {
            etkinler.Remove(this);
            etkinler.Add(this);
        }

        void Start()
        {
            if (firstSelectedGameObject && !secili) SetSelectedGameObject(firstSelectedGameObject);
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A nested selection call returns silently here, where Unity logs an error before it
            // returns.
            if (seciliyor) return;
            if (selected == null) selected = null;   // yok edilmiş nesne de boş sayılır
            if (ReferenceEquals(selected, secili)) return;
            seciliyor = true;
            try
            {
                var eski = secili;
                if (eski)
                    foreach (var h in Alicilar<IDeselectHandler>(eski)) h.OnDeselect(pointer);
                secili = selected;
                secimKaresi = Time.frameCount;
                if (selected)
                    foreach (var h in Alicilar<ISelectHandler>(selected)) h.OnSelect(pointer);
            }
            finally { seciliyor = false; }
        }

        // Unity gibi: olay yalnızca etkin (isActiveAndEnabled) bileşenlere gider.
        static List<T> Alicilar<T>(GameObject go) where T : class
        {
            var l = new List<T>();
            foreach (var c in go.GetComponents<Component>())
                if (c is T t && (!(c is Behaviour b) || b.isActiveAndEnabled)) l.Add(t);
            return l;
        }

        /// <summary>
        /// Klavyeyle arayüz: seçili bir Selectable varken yukarı/aşağı ok aynı tuvaldeki en yakın
        /// üst/alt etkin Selectable'a geçer, Enter düğmeye basar, sol/sağ kaydıracı onda bir oynatır.
        /// </summary>
        void Update()
        {
            // Unity's EventSystem hands navigation and submit to an input module. This stub reads
            // Keyboard.current itself and moves the selection only up and down, and Enter calls
            // onClick directly instead of sending a submit event.
            if (current != this) return;
            var k = Keyboard.current;
            var go = currentSelectedGameObject;
            // Seçim bu karede değiştiyse (ör. menü ilk düğmeyi seçti) aynı tuş ikinci kez işlenmez.
            if (go == null || !go.activeInHierarchy || secimKaresi == Time.frameCount) return;
            var s = go.GetComponent<Selectable>();
            if (s == null || !s.IsActive() || !s.IsInteractable()) return;

            if (k.enterKey.wasPressedThisFrame || k.numpadEnterKey.wasPressedThisFrame)
            {
                if (s is Button b) b.onClick.Invoke();
                return;
            }
            if (s is Slider sl)
            {
                int yon = (k.rightArrowKey.wasPressedThisFrame ? 1 : 0) - (k.leftArrowKey.wasPressedThisFrame ? 1 : 0);
                if (sl.direction == Slider.Direction.RightToLeft || sl.direction == Slider.Direction.TopToBottom) yon = -yon;
                if (yon != 0)
                {
                    // Unity'deki gibi: tam sayı kipinde adım 1, değilse aralığın onda biri.
                    float adim = sl.wholeNumbers ? 1f : (sl.maxValue - sl.minValue) / 10f;
                    sl.value += yon * adim;
                }
            }
            int dikey = (k.upArrowKey.wasPressedThisFrame ? 1 : 0) - (k.downArrowKey.wasPressedThisFrame ? 1 : 0);
            if (dikey == 0) return;
            var mod = s.navigation.mode;
            if (mod != Navigation.Mode.Vertical && mod != Navigation.Mode.Automatic) return;
            var hedef = s.Komsu(dikey > 0);
            if (hedef) SetSelectedGameObject(hedef.gameObject);
        }
    }
}
