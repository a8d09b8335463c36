// Unity stand-in: objects, components, transforms, coroutines, time, logging, application and the frame loop.
// Written from the game's calls; nothing is drawn. Oynatici runs the frames (the host and the tests use it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool yok;              // yok edildi
        string ad = "";
        static int sayac;
        int kimlik = ++sayac;

        public virtual string name { get => ad; set => ad = value ?? ""; }
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object o) => o is Object b ? this == b : o == null && yok;
        public override int GetHashCode() => kimlik;

        static bool Bos(Object o) => o is null || o.yok;
        public static implicit operator bool(Object o) => !Bos(o);
        public static bool operator ==(Object a, Object b)
        {
            if (a is null || b is null) return Bos(a) && Bos(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        // Kopya: Instantiate bunu çağırır; GameObject ve ağ kendi kopyasını yapar.
        internal virtual Object Kopyala()
        {
            var k = (Object)MemberwiseClone();
            k.kimlik = ++sayac;
            return k;
        }

        public static T Instantiate<T>(T o) where T : Object
        {
            var k = (T)o.Kopyala();
            if (!(o is GameObject)) k.name = o.name + "(Clone)";
            return k;
        }

        public static GameObject Instantiate(GameObject o, Transform parent)
        {
            var k = Instantiate(o);
            k.transform.SetParent(parent, false);
            return k;
        }

        public static void Destroy(Object o) => Destroy(o, 0f);
        public static void Destroy(Object o, float t)
        {
            if (Bos(o)) return;
            if (t > 0) Oynatici.gecikmeli.Add((Time.time + t, o));
            else if (!Oynatici.silinecek.Contains(o)) Oynatici.silinecek.Add(o);
        }

        public static void DestroyImmediate(Object o) => Oynatici.Sil(o);
        /// <summary>
        /// Empty in this stub, so the call has no effect; in Unity it keeps the object's root and
        /// everything under it alive when a new scene is loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object o) { }

        public static T FindAnyObjectByType<T>() where T : Object
        {
            foreach (var g in Oynatici.nesneler.ToArray())
                if (g.activeInHierarchy)
                    foreach (var c in g.bilesenler)
                        if (c is T t && !(c is Behaviour b && !b.enabled)) return t;
            return null;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only runs the parameterless constructor here. Unity's CreateInstance also calls the new
        /// instance's Awake and OnEnable, and it needs no new() constraint.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad, AfterAssembliesLoaded, BeforeSplashScreen, SubsystemRegistration }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute() : this(RuntimeInitializeLoadType.AfterSceneLoad) { }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType t) { loadType = t; }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> bilesenler = new List<Component>();
        internal bool sahnede;          // false: Resources'tan gelen şablon
        bool aktif = true;
        public int layer;
        public string tag = "Untagged";

        public GameObject(string ad) : this(ad, true) { }
        internal GameObject(string ad, bool sahne)
        {
            name = ad;
            sahnede = sahne;
            Ekle(new Transform());
            if (sahne) Oynatici.nesneler.Add(this);
        }

        public Transform transform => (Transform)bilesenler[0];
        public bool activeSelf => aktif;
        public bool activeInHierarchy => aktif && !yok && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        // Transform'u RectTransform'a çevirir (UI bileşenleri eklenirken).
        internal void RectYap()
        {
            if (bilesenler[0] is RectTransform) return;
            var eski = transform;
            var r = new RectTransform();
            r.gameObject = this;
            r.DigerindenAl(eski);
            bilesenler[0] = r;
        }

        void Ekle(Component c)
        {
            c.gameObject = this;
            bilesenler.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type t)
        {
            if (t == typeof(Transform)) return transform;
            if (t == typeof(RectTransform)) { RectYap(); return transform; }
            // RequireComponent and DisallowMultipleComponent attributes are not read in this stub.
            // Unity first adds any required components and refuses a second copy of a component
            // marked as disallowed.
            var c = (Component)Activator.CreateInstance(t, true);
            Ekle(c);
            c.Eklendi();
            if (activeInHierarchy) Oynatici.Uyandir(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in bilesenler) if (c is T t && !c.yok) return t;
            return default;
        }
        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (var c in bilesenler) if (c is T t && !c.yok) l.Add(t);
            return l.ToArray();
        }
        public T[] GetComponentsInChildren<T>(bool inactive = false)
        {
            var l = new List<T>();
            Topla(this, l, inactive);
            return l.ToArray();
        }
        static void Topla<T>(GameObject g, List<T> l, bool inactive)
        {
            if (!inactive && !g.activeInHierarchy) return;
            foreach (var c in g.bilesenler) if (c is T t && !c.yok) l.Add(t);
            foreach (var ch in g.transform.cocuklar.ToArray()) Topla(ch.gameObject, l, inactive);
        }

        public void SetActive(bool a)
        {
            if (aktif == a) return;
            bool once = activeInHierarchy;
            aktif = a;
            bool sonra = activeInHierarchy;
            if (once != sonra) Oynatici.AktiflikDegisti(this, sonra);
        }

        internal override Object Kopyala()
        {
            var k = new GameObject(name + "(Clone)", true) { layer = layer, tag = tag, aktif = aktif };
            KopyaDoldur(this, k);
            return k;
        }

        static void KopyaDoldur(GameObject o, GameObject k)
        {
            var t = k.transform;
            t.localPosition = o.transform.localPosition;
            t.localRotation = o.transform.localRotation;
            t.localScale = o.transform.localScale;
            foreach (var c in o.bilesenler)
            {
                if (c is Transform) continue;
                // MemberwiseClone copies every field as it stands, so a field that points at an
                // object inside the original hierarchy still points at that original. Unity's
                // Instantiate points such references at the matching cloned objects.
                var y = (Component)c.Kopyala();
                k.Ekle(y);
                if (k.activeInHierarchy) Oynatici.Uyandir(y);
            }
            foreach (var ch in o.transform.cocuklar)
            {
                // Child clones keep the default "Untagged" here, because only layer and active
                // state are copied. Unity copies each child's tag.
                var kc = new GameObject(ch.name, true) { layer = ch.gameObject.layer, aktif = ch.gameObject.aktif };
                kc.transform.SetParent(t, false);
                KopyaDoldur(ch.gameObject, kc);
            }
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get => go; internal set => go = value; }
        public Transform transform => go.transform;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }

        // Oynatici'nın mesaj yöntemleri
        internal Action awake, onEnable, onDisable, start, update, lateUpdate, onDestroy, onQuit;
        internal Func<IEnumerator> startKorutin;
        internal bool uyandi, basladi, acik;
        internal List<Coroutine> korutinler;

        internal virtual void Eklendi() { }
        internal virtual void Yikildi() { }

        internal override Object Kopyala()
        {
            var k = (Component)base.Kopyala();
            k.uyandi = k.basladi = k.acik = false;
            k.korutinler = null;
            return k;
        }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool inactive = false) => go.GetComponentsInChildren<T>(inactive);
    }

    public class Behaviour : Component
    {
        bool etkin = true;
        public bool enabled
        {
            get => etkin;
            set
            {
                if (etkin == value) return;
                etkin = value;
                if (go != null && go.activeInHierarchy && uyandi) Oynatici.Etkinlik(this, value);
            }
        }
        public bool isActiveAndEnabled => etkin && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// On an inactive object, Adim ends the coroutine at once and logs nothing. Unity logs an
        /// error and does not start the coroutine.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator e)
        {
            var k = new Coroutine(this, e);
            (korutinler ??= new List<Coroutine>()).Add(k);
            Oynatici.korutinler.Add(k);
            k.Adim();
            return k;
        }
        public void StopCoroutine(Coroutine k) { if (k != null) k.bitti = true; }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform ebeveyn;
        internal readonly List<Transform> cocuklar = new List<Transform>();
        Vector3 yerel;
        Quaternion yerelDonus = Quaternion.identity;
        Vector3 yerelOlcek = Vector3.one;

        internal void DigerindenAl(Transform t)
        {
            ebeveyn = t.ebeveyn;
            if (ebeveyn != null) ebeveyn.cocuklar[ebeveyn.cocuklar.IndexOf(t)] = this;
            cocuklar.AddRange(t.cocuklar);
            foreach (var c in cocuklar) c.ebeveyn = this;
            localPosition = t.localPosition;
            yerelDonus = t.yerelDonus;
            yerelOlcek = t.yerelOlcek;
        }

        public virtual Vector3 localPosition { get => yerel; set => yerel = value; }
        public Quaternion localRotation { get => yerelDonus; set => yerelDonus = value; }
        public Vector3 localScale { get => yerelOlcek; set => yerelOlcek = value; }

        public Transform parent { get => ebeveyn; set => SetParent(value, true); }
        public Transform GetChild(int i) => cocuklar[i];
        public IEnumerator GetEnumerator() => cocuklar.ToArray().GetEnumerator();

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(localPosition, yerelDonus, yerelOlcek);
                return ebeveyn == null ? m : ebeveyn.localToWorldMatrix * m;
            }
        }
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 position
        {
            get => ebeveyn == null ? localPosition : ebeveyn.TransformPoint(localPosition);
            set => localPosition = ebeveyn == null ? value : ebeveyn.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => ebeveyn == null ? yerelDonus : ebeveyn.rotation * yerelDonus;
            set => yerelDonus = ebeveyn == null ? value : Quaternion.Inverse(ebeveyn.rotation) * value;
        }
        public Vector3 lossyScale
        {
            get
            {
                var s = yerelOlcek;
                return ebeveyn == null ? s : Vector3.Scale(ebeveyn.lossyScale, s);
            }
        }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);

        public void SetPositionAndRotation(Vector3 p, Quaternion q) { position = p; rotation = q; }
        public void Rotate(Vector3 eksen, float aci, Space uzay)
        {
            if (uzay == Space.Self) yerelDonus = yerelDonus * Quaternion.AngleAxis(aci, eksen);
            else rotation = Quaternion.AngleAxis(aci, eksen) * rotation;
        }

        public void SetParent(Transform p, bool dunyaKalsin)
        {
            if (p == ebeveyn) return;
            Vector3 dp = position; Quaternion dq = rotation; Vector3 ds = lossyScale;
            bool once = gameObject.activeInHierarchy;
            if (ebeveyn != null) ebeveyn.cocuklar.Remove(this);
            ebeveyn = p;
            if (p != null) p.cocuklar.Add(this);
            if (dunyaKalsin)
            {
                position = dp; rotation = dq;
                var ps = p == null ? Vector3.one : p.lossyScale;
                yerelOlcek = new Vector3(Bol(ds.x, ps.x), Bol(ds.y, ps.y), Bol(ds.z, ps.z));
            }
            bool sonra = gameObject.activeInHierarchy;
            if (once != sonra) Oynatici.AktiflikDegisti(gameObject, sonra);
        }
        static float Bol(float a, float b) => b == 0 ? a : a / b;

        public Transform Find(string yol)
        {
            Transform t = this;
            foreach (var parca in yol.Split('/'))
            {
                Transform bulunan = null;
                foreach (var c in t.cocuklar) if (c.name == parca) { bulunan = c; break; }
                if (bulunan == null) return null;
                t = bulunan;
            }
            return t;
        }

        public int GetSiblingIndex() => ebeveyn == null ? 0 : ebeveyn.cocuklar.IndexOf(this);
        public void SetSiblingIndex(int i)
        {
            if (ebeveyn == null) return;
            var l = ebeveyn.cocuklar;
            l.Remove(this);
            l.Insert(Math.Max(0, Math.Min(i, l.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    }

    /// <summary>
    /// Only Self is declared, with the value 0, so default(Space) is Self. Unity's Space also has
    /// World, and World is 0 there, while Self is 1.
    /// </summary>
    public enum Space { Self }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition, sizeDelta = new Vector2(100, 100), pivot = new Vector2(0.5f, 0.5f);
        float z;
        // Kök (Canvas) boyutu; yoksa kökün boyu sizeDelta'dır.
        internal Func<Vector2> KokBoyutu;

        Rect EbeveynRect => ebeveyn is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);

        public Rect rect
        {
            get
            {
                Vector2 boy;
                if (ebeveyn is RectTransform p)
                {
                    var pr = p.rect;
                    boy = new Vector2(pr.width * (anchorMax.x - anchorMin.x), pr.height * (anchorMax.y - anchorMin.y)) + sizeDelta;
                }
                else boy = KokBoyutu != null ? KokBoyutu() : sizeDelta;
                return new Rect(-pivot.x * boy.x, -pivot.y * boy.y, boy.x, boy.y);
            }
        }

        // Çapa noktası: ebeveyn dikdörtgeninde, çapalar arasında pivot oranındaki nokta.
        Vector2 Capa
        {
            get
            {
                if (!(ebeveyn is RectTransform)) return Vector2.zero;
                var pr = EbeveynRect;
                return new Vector2(pr.x + pr.width * (anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x),
                                   pr.y + pr.height * (anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y));
            }
        }

        public override Vector3 localPosition
        {
            get
            {
                var c = Capa + anchoredPosition;
                return new Vector3(c.x, c.y, z);
            }
            set
            {
                anchoredPosition = new Vector2(value.x, value.y) - Capa;
                z = value.z;
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                var d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                var d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += Vector2.Scale(d, pivot);
            }
        }
    }

    public class YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone => true;
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float sure;
        public WaitForSeconds(float s) { sure = s; }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float sure;
        public WaitForSecondsRealtime(float s) { sure = s; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour sahip;
        internal readonly IEnumerator kok;
        readonly Stack<IEnumerator> yigin = new Stack<IEnumerator>();
        internal bool bitti, kareSonu;
        object bekle;
        float bitis;

        internal Coroutine(MonoBehaviour s, IEnumerator e) { sahip = s; kok = e; yigin.Push(e); }

        // Bekleme bittiyse bir sonraki yield'e kadar ilerler.
        internal bool Hazir()
        {
            switch (bekle)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= bitis;
                case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= bitis;
                case AsyncOperation a: return a.isDone;
                case Coroutine k: return k.bitti;
                default: return true;
            }
        }

        internal void Adim()
        {
            kareSonu = false;
            while (!bitti)
            {
                if (!sahip || !sahip.gameObject.activeInHierarchy) { bitti = true; return; }
                var e = yigin.Peek();
                bool devam;
                try { devam = e.MoveNext(); }
                catch (Exception x) { Debug.LogException(x); bitti = true; return; }
                if (!devam)
                {
                    yigin.Pop();
                    if (yigin.Count == 0) { bitti = true; return; }
                    continue;
                }
                var c = e.Current;
                bekle = null;
                switch (c)
                {
                    case IEnumerator ic: yigin.Push(ic); continue;
                    case WaitForSeconds w: bekle = w; bitis = Time.time + w.sure; break;
                    case WaitForSecondsRealtime w: bekle = w; bitis = Time.realtimeSinceStartup + w.sure; break;
                    case WaitForEndOfFrame _: kareSonu = true; break;
                    default: bekle = c; break;
                }
                return;
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float maximumDeltaTime = 0.3333333f;
        public static float timeScale = 1f;
        public static int captureFramerate;
        public static int frameCount { get; internal set; }
    }

    /// <summary>
    /// There is no Assert member, so Warning, Log and Exception have the numbers 1, 2 and 3. In
    /// Unity they are 2, 3 and 4, with Assert at 1.
    /// </summary>
    public enum LogType { Error, Warning, Log, Exception }

    public static class Debug
    {
        public static void LogWarning(object m) => Yay(m?.ToString() ?? "Null", Yigin(), LogType.Warning);
        public static void LogError(object m) => Yay(m?.ToString() ?? "Null", Yigin(), LogType.Error);

        // Çağıranın yığını: Debug'ın kendi çerçeveleri ve kare döngüsü dışarıda kalır.
        static string Yigin()
        {
            var l = new List<string>();
            foreach (var c in new System.Diagnostics.StackTrace(2, true).GetFrames())
            {
                var m = c.GetMethod();
                if (m?.DeclaringType == null || m.DeclaringType.Namespace == "UnityEngine") break;
                l.Add(m.DeclaringType.FullName + ":" + m.Name);
            }
            return string.Join("\n", l);
        }
        public static void LogException(Exception e) => Yay(e.GetType().FullName + ": " + e.Message, e.StackTrace ?? "", LogType.Exception);

        static void Yay(string m, string yigin, LogType t)
        {
            if (t != LogType.Log) Console.Error.WriteLine(t + ": " + m);
            Application.Bildir(m, yigin, t);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceivedThreaded;
        public static event LogCallback logMessageReceived;

        public static string dataPath { get; internal set; } = Path.Combine(AppContext.BaseDirectory, "KarKureme_Data");
        // PlayerSettings'teki sürüm (bundleVersion)
        public static string version => "1.0.2";
        public static string unityVersion => "6000.0 (yedek)";
        public static bool isEditor => false;
        public static int targetFrameRate = -1;
        // Tarayıcı yok: açılması istenen son adres tutulur.
        public static string SonAcilanAdres { get; private set; }

        public static void OpenURL(string adres) { SonAcilanAdres = adres; Console.WriteLine("OpenURL: " + adres); }
        public static void Quit() => Oynatici.cikisIstendi = true;

        internal static void Bildir(string m, string yigin, LogType t)
        {
            logMessageReceivedThreaded?.Invoke(m, yigin, t);
            logMessageReceived?.Invoke(m, yigin, t);
        }
    }

    public static class SystemInfo
    {
        static string kimlik;
        // Makineye bağlı, değişmeyen kimlik: makine kimliğinin özeti.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (kimlik != null) return kimlik;
                string k = Environment.MachineName;
                try { if (File.Exists("/etc/machine-id")) k = File.ReadAllText("/etc/machine-id").Trim(); } catch (Exception) { }
                var h = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(k));
                return kimlik = Convert.ToHexString(h).ToLowerInvariant();
            }
        }
    }

    public enum FullScreenMode { Windowed }

    public struct Resolution
    {
        public int width, height;
        public int refreshRate;
    }

    public struct DisplayInfo
    {
        public int width, height;
        public RectInt workArea;
        public string name;
    }

    public static class Screen
    {
        // Bu makinedeki sanal ekran: 1920x1080, görev çubuğu payıyla çalışma alanı 1040.
        const int EKRAN_G = 1920, EKRAN_Y = 1080;
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
        public static Resolution currentResolution => new Resolution { width = EKRAN_G, height = EKRAN_Y, refreshRate = 60 };
        public static DisplayInfo mainWindowDisplayInfo => new DisplayInfo
        {
            width = EKRAN_G, height = EKRAN_Y, name = "Sanal ekran",
            workArea = new RectInt(0, 0, EKRAN_G, EKRAN_Y - 40)
        };

        [DllImport("user32.dll")] static extern void pencere_boyut(int w, int h);

        public static void SetResolution(int w, int h, FullScreenMode mod)
        {
            // The new size shows in width and height as soon as this runs. In Unity, Screen.width
            // and Screen.height change only from a later frame.
            width = Math.Max(1, w); height = Math.Max(1, h); fullScreenMode = mod;
            try { pencere_boyut(width, height); } catch (Exception) { }
        }
    }

    public static class Resources
    {
        // Oyunun Resources/ klasörü programın yanına kopyalanır.
        static string Kok => Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> yuklu = new Dictionary<string, Object>();

        public static T Load<T>(string yol) where T : Object
        {
            if (yuklu.TryGetValue(yol, out var o) && o) return o as T;
            string klasor = Path.GetDirectoryName(Path.Combine(Kok, yol));
            if (!Directory.Exists(klasor)) return null;
            string dosya = null;
            foreach (var f in Directory.GetFiles(klasor, Path.GetFileName(yol) + ".*")) { dosya = f; break; }
            if (dosya == null) return null;
            // Modeller boş birer yer tutucu: dönüşümü olan boş bir şablon.
            if (typeof(T) == typeof(GameObject)) o = new GameObject(Path.GetFileName(yol), false);
            else return null;
            yuklu[yol] = o;
            return o as T;
        }

        /// <summary>
        /// Nothing is unloaded, and the returned operation already reports isDone. In Unity the
        /// unload runs over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    // Unity oynatıcısının kare döngüsü: mesajlar, eşyordamlar, silme, çıkış.
    public static class Oynatici
    {
        internal static readonly List<GameObject> nesneler = new List<GameObject>();
        internal static readonly List<Object> silinecek = new List<Object>();
        internal static readonly List<(float t, Object o)> gecikmeli = new List<(float, Object)>();
        internal static readonly List<Coroutine> korutinler = new List<Coroutine>();
        static readonly List<Component> baslayacak = new List<Component>();
        internal static bool cikisIstendi;
        internal static event Action KareSonu;

        // Oyunun klasörü: Application.dataPath bunun altındaki KarKureme_Data olur.
        public static void Kur(string oyunKlasoru)
        {
            Application.dataPath = Path.Combine(Path.GetFullPath(oyunKlasoru), "KarKureme_Data");
        }

        // [RuntimeInitializeOnLoadMethod] yöntemleri: önce BeforeSceneLoad, sonra sahne sonrası olanlar.
        public static void Baslat(Assembly oyun)
        {
            var l = new List<(int sira, MethodInfo m)>();
            foreach (var t in oyun.GetTypes())
                foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (a == null) continue;
                    int sira = a.loadType switch
                    {
                        RuntimeInitializeLoadType.SubsystemRegistration => 0,
                        RuntimeInitializeLoadType.AfterAssembliesLoaded => 1,
                        RuntimeInitializeLoadType.BeforeSplashScreen => 2,
                        RuntimeInitializeLoadType.BeforeSceneLoad => 3,
                        _ => 4
                    };
                    l.Add((sira, m));
                }
            // The sort runs AfterSceneLoad methods straight after the earlier load types, with no
            // scene loaded in between. Unity runs them only after the first scene's objects have
            // received Awake.
            l.Sort((a, b) => a.sira.CompareTo(b.sira));
            foreach (var (_, m) in l)
            {
                try { m.Invoke(null, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        static Action Mesaj(Component c, string ad)
        {
            for (var t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                var m = t.GetMethod(ad, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) continue;
                if (m.ReturnType == typeof(void)) return (Action)Delegate.CreateDelegate(typeof(Action), c, m);
                if (ad == "Start" && m.ReturnType == typeof(IEnumerator))
                {
                    var f = (Func<IEnumerator>)Delegate.CreateDelegate(typeof(Func<IEnumerator>), c, m);
                    c.startKorutin = f;
                }
                return null;
            }
            return null;
        }

        static void Cagir(Action a)
        {
            if (a == null) return;
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // Etkin nesnede ilk kez: Awake, OnEnable; Start bir sonraki Update'ten önce.
        internal static void Uyandir(Component c)
        {
            if (c.uyandi || c.yok) return;
            c.uyandi = true;
            c.awake = Mesaj(c, "Awake"); c.onEnable = Mesaj(c, "OnEnable"); c.onDisable = Mesaj(c, "OnDisable");
            c.start = Mesaj(c, "Start"); c.update = Mesaj(c, "Update"); c.lateUpdate = Mesaj(c, "LateUpdate");
            c.onDestroy = Mesaj(c, "OnDestroy"); c.onQuit = Mesaj(c, "OnApplicationQuit");
            Cagir(c.awake);
            if (c.yok || !c.go.activeInHierarchy) return;
            if (!(c is Behaviour b) || b.enabled) Etkinlik(c, true);
        }

        internal static void Etkinlik(Component c, bool acik)
        {
            if (c.acik == acik) return;
            c.acik = acik;
            if (acik)
            {
                Cagir(c.onEnable);
                if (!c.basladi && !baslayacak.Contains(c)) baslayacak.Add(c);
            }
            else Cagir(c.onDisable);
        }

        internal static void AktiflikDegisti(GameObject g, bool aktif)
        {
            if (!aktif)
                foreach (var k in korutinler) if (k.sahip && k.sahip.go == g) k.bitti = true;
            foreach (var c in g.bilesenler.ToArray())
            {
                if (c.yok || c is Transform) continue;
                if (aktif && !c.uyandi) { Uyandir(c); continue; }
                if (!c.uyandi) continue;
                bool etkin = !(c is Behaviour b) || b.enabled;
                if (etkin) Etkinlik(c, aktif);
            }
            foreach (var ch in g.transform.cocuklar.ToArray())
                if (ch.gameObject.activeSelf) AktiflikDegisti(ch.gameObject, aktif);
        }

        // Hemen yok eder: alt nesneler ve bileşenler, OnDisable ve OnDestroy ile.
        internal static void Sil(Object o)
        {
            if (o is null || o.yok) return;
            if (o is GameObject g)
            {
                foreach (var ch in g.transform.cocuklar.ToArray()) Sil(ch.gameObject);
                for (int i = g.bilesenler.Count - 1; i >= 1; i--) BilesenSil(g.bilesenler[i]);
                g.yok = true;
                var t = g.transform;
                if (t.ebeveyn != null) t.ebeveyn.cocuklar.Remove(t);
                t.ebeveyn = null;
                t.yok = true;
                nesneler.Remove(g);
                foreach (var k in korutinler) if (k.sahip && k.sahip.go == g) k.bitti = true;
            }
            else if (o is Transform tr) Sil(tr.gameObject);
            else if (o is Component c) { BilesenSil(c); c.go.bilesenler.Remove(c); }
            else o.yok = true;
        }

        static void BilesenSil(Component c)
        {
            if (c.yok) return;
            if (c.acik) { c.acik = false; Cagir(c.onDisable); }
            if (c.uyandi) Cagir(c.onDestroy);
            c.yok = true;
            if (c.korutinler != null) foreach (var k in c.korutinler) k.bitti = true;
            try { c.Yikildi(); } catch (Exception e) { Debug.LogException(e); }
        }

        // Bir kare: Start, Update, eşyordamlar, LateUpdate, kare sonu eşyordamları, silme.
        public static void Kare(float dt)
        {
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            Time.realtimeSinceStartup += dt;
            float sdt = Time.captureFramerate > 0 ? 1f / Time.captureFramerate : Math.Min(dt, Time.maximumDeltaTime);
            Time.deltaTime = sdt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;

            for (int i = gecikmeli.Count - 1; i >= 0; i--)
                if (gecikmeli[i].t <= Time.time) { Object.Destroy(gecikmeli[i].o); gecikmeli.RemoveAt(i); }

            for (int n = 0; baslayacak.Count > 0 && n < 100; n++)
            {
                var l = baslayacak.ToArray();
                baslayacak.Clear();
                foreach (var c in l)
                {
                    if (c.yok || c.basladi || !c.acik) continue;
                    c.basladi = true;
                    Cagir(c.start);
                    if (c.startKorutin != null && c is MonoBehaviour mb)
                        Cagir(() => mb.StartCoroutine(c.startKorutin()));
                }
            }

            var hepsi = Etkinler();
            foreach (var c in hepsi) if (c.acik && c.basladi && !c.yok) Cagir(c.update);

            foreach (var k in korutinler.ToArray())
                if (!k.bitti && !k.kareSonu && k.Hazir()) k.Adim();

            foreach (var c in hepsi) if (c.acik && c.basladi && !c.yok) Cagir(c.lateUpdate);

            foreach (var k in korutinler.ToArray())
                if (!k.bitti && k.kareSonu) k.Adim();
            korutinler.RemoveAll(k => k.bitti);

            while (silinecek.Count > 0)
            {
                var l = silinecek.ToArray();
                silinecek.Clear();
                foreach (var o in l) Sil(o);
            }

            KareSonu?.Invoke();

            if (cikisIstendi && nesneler.Count > 0)
            {
                foreach (var c in Etkinler()) Cagir(c.onQuit);
                foreach (var g in nesneler.ToArray()) if (g.transform.parent == null) Sil(g);
            }
        }

        static List<Component> Etkinler()
        {
            var l = new List<Component>();
            foreach (var g in nesneler.ToArray())
                if (g.activeInHierarchy)
                    foreach (var c in g.bilesenler) if (c.acik) l.Add(c);
            return l;
        }

        // Gerçek zamanlı döngü: Application.Quit'e dek, targetFrameRate'e göre bekleyerek.
        public static void Calistir(Action kareOncesi = null)
        {
            var saat = System.Diagnostics.Stopwatch.StartNew();
            double onceki = 0;
            while (!cikisIstendi)
            {
                kareOncesi?.Invoke();
                double simdi = saat.Elapsed.TotalSeconds;
                float dt = (float)Math.Max(0.0001, simdi - onceki);
                onceki = simdi;
                Kare(dt);
                if (Application.targetFrameRate > 0)
                {
                    double hedef = simdi + 1.0 / Application.targetFrameRate;
                    double kalan = hedef - saat.Elapsed.TotalSeconds;
                    if (kalan > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(kalan));
                }
            }
            Kare(0.0001f);
        }

        // Testler için: sahnedeki her şeyi siler, zamanı ve çıkış isteğini sıfırlar.
        public static void Sifirla()
        {
            foreach (var g in nesneler.ToArray()) if (g.transform.parent == null) Sil(g);
            nesneler.Clear(); silinecek.Clear(); gecikmeli.Clear(); korutinler.Clear(); baslayacak.Clear();
            cikisIstendi = false;
            Time.timeScale = 1f; Time.captureFramerate = 0;
            AudioListener.pause = false;
            UnityEngine.InputSystem.GirdiSaati.Sifirla();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Has no members in this stub. Unity's SceneManager loads, unloads and looks up scenes.
    /// </summary>
    public static class SceneManager
    {
    }
}
