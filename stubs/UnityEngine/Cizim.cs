// Unity stand-in: rendering holders — meshes, materials, shaders, sprites, fonts, renderers, lights, cameras,
// reflection probes, render settings, render textures, post-processing volumes (URP overrides).
// Nothing is drawn. Real where the game computes: mesh arrays, bounds, normals, CombineMeshes, renderer bounds,
// camera projection (viewport/screen <-> world, rays).
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
        public int subMeshIndex;
    }

    public sealed class Mesh : Object
    {
        // Diziler hiç yerinde değiştirilmez, hep yenisi atanır: kopya (Instantiate) paylaşabilir.
        Vector3[] kose = new Vector3[0];
        Vector3[] normal = new Vector3[0];
        Color[] renk = new Color[0];
        Vector2[][] uvKanal = new Vector2[8][];
        List<int[]> alt = new List<int[]> { new int[0] };

        public IndexFormat indexFormat { get; set; } = IndexFormat.UInt16;
        public Bounds bounds { get; set; }
        public int vertexCount => kose.Length;
        public int subMeshCount
        {
            get => alt.Count;
            set { while (alt.Count < value) alt.Add(new int[0]); if (value >= 0 && alt.Count > value) alt.RemoveRange(value, alt.Count - value); }
        }

        public Vector3[] normals { get => (Vector3[])normal.Clone(); set => normal = Kopya(value); }
        public Color[] colors { get => (Color[])renk.Clone(); set => renk = Kopya(value); }
        public int[] triangles
        {
            get { var l = new List<int>(); foreach (var t in alt) l.AddRange(t); return l.ToArray(); }
            // No index check is made here, so out-of-range indices are stored as given; Unity
            // refuses to assign triangles that reference vertices beyond vertexCount and logs an
            // error instead.
            set { alt = new List<int[]> { Kopya(value) }; RecalculateBounds(); }
        }

        static T[] Kopya<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        public void SetVertices(List<Vector3> l) => kose = l.ToArray();
        public void SetNormals(List<Vector3> l) => normal = l.ToArray();
        public void SetColors(List<Color> l) => renk = l.ToArray();
        public void SetUVs(int kanal, List<Vector2> l) => uvKanal[kanal] = l.ToArray();
        public void SetTriangles(List<int> l, int submesh) => SetTriangles(l.ToArray(), submesh);
        public void SetTriangles(int[] t, int submesh)
        {
            // An index past the last submesh grows the submesh list to fit; Unity logs an
            // out-of-bounds error for such an index and leaves the mesh unchanged.
            if (submesh >= alt.Count) subMeshCount = submesh + 1;
            alt[submesh] = Kopya(t);
            RecalculateBounds();
        }

        public void RecalculateBounds()
        {
            if (kose.Length == 0) { bounds = new Bounds(); return; }
            Vector3 a = kose[0], b = kose[0];
            foreach (var p in kose) { a = Vector3.Min(a, p); b = Vector3.Max(b, p); }
            bounds = new Bounds((a + b) * .5f, b - a);
        }

        // Alan ağırlıklı: her üçgenin (normalize edilmemiş) çapraz çarpımı köşelerine eklenir.
        public void RecalculateNormals()
        {
            var n = new Vector3[kose.Length];
            foreach (var t in alt)
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    Vector3 c = Vector3.Cross(kose[t[i + 1]] - kose[t[i]], kose[t[i + 2]] - kose[t[i]]);
                    n[t[i]] += c; n[t[i + 1]] += c; n[t[i + 2]] += c;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normal = n;
        }

        // Teğetler tutulmaz (hiçbir şey çizilmez).
        public void RecalculateTangents() { }

        public void CombineMeshes(CombineInstance[] parcalar, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            int n = 0; bool nVar = false, rVar = false; var uvVar = new bool[8];
            foreach (var p in parcalar)
            {
                if (p.mesh == null) continue;
                n += p.mesh.kose.Length;
                nVar |= p.mesh.normal.Length > 0;
                rVar |= p.mesh.renk.Length > 0;
                for (int k = 0; k < 8; k++) uvVar[k] |= p.mesh.uvKanal[k] != null;
            }
            var v = new Vector3[n];
            var nr = nVar ? new Vector3[n] : new Vector3[0];
            var rk = rVar ? new Color[n] : new Color[0];
            var uvs = new Vector2[8][];
            for (int k = 0; k < 8; k++) if (uvVar[k]) uvs[k] = new Vector2[n];
            var birlesik = new List<int>();
            var altlar = new List<int[]>();
            int b = 0;
            foreach (var p in parcalar)
            {
                var m = p.mesh;
                if (m == null) continue;
                Matrix4x4 M = useMatrices ? p.transform : Matrix4x4.identity;
                // Normaller ters-devrik ile: sütunların çapraz çarpımları (det işaretiyle).
                Vector3 a0 = new Vector3(M.m00, M.m10, M.m20), a1 = new Vector3(M.m01, M.m11, M.m21), a2 = new Vector3(M.m02, M.m12, M.m22);
                Vector3 c0 = Vector3.Cross(a1, a2), c1 = Vector3.Cross(a2, a0), c2 = Vector3.Cross(a0, a1);
                float isaret = Vector3.Dot(a0, c0) < 0 ? -1f : 1f;
                int say = m.kose.Length;
                for (int i = 0; i < say; i++) v[b + i] = M.MultiplyPoint3x4(m.kose[i]);
                if (nVar)
                    for (int i = 0; i < say && i < m.normal.Length; i++)
                    {
                        Vector3 q = m.normal[i];
                        nr[b + i] = ((c0 * q.x + c1 * q.y + c2 * q.z) * isaret).normalized;
                    }
                if (rVar) for (int i = 0; i < say; i++) rk[b + i] = i < m.renk.Length ? m.renk[i] : Color.white;
                for (int k = 0; k < 8; k++)
                    if (uvVar[k] && m.uvKanal[k] != null) System.Array.Copy(m.uvKanal[k], 0, uvs[k], b, Mathf.Min(say, m.uvKanal[k].Length));
                var t = m.alt[Mathf.Clamp(p.subMeshIndex, 0, m.alt.Count - 1)];
                var tk = new int[t.Length];
                for (int i = 0; i < t.Length; i++) tk[i] = t[i] + b;
                if (mergeSubMeshes) birlesik.AddRange(tk); else altlar.Add(tk);
                b += say;
            }
            kose = v; normal = nr; renk = rk; uvKanal = uvs;
            if (mergeSubMeshes) altlar.Add(birlesik.ToArray());
            if (altlar.Count == 0) altlar.Add(new int[0]);
            alt = altlar;
            RecalculateBounds();
        }

        // Instantiate(mesh): diziler paylaşılabilir (yerinde değişmezler), liste kopyalanır.
        internal override Object Kopyala()
        {
            var k = (Mesh)base.Kopyala();
            k.uvKanal = (Vector2[][])uvKanal.Clone();
            k.alt = new List<int[]>(alt);
            return k;
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> bulunan = new Dictionary<string, Shader>();
        static readonly Dictionary<string, object> genel = new Dictionary<string, object>();

        // Hiç null dönmez: her ad için tek bir gölgelendirici.
        public static Shader Find(string ad)
        {
            // In Unity, Find returns null for a name that matches no shader; here an unknown name
            // produces a new, named Shader, so callers' null checks never fire.
            if (!bulunan.TryGetValue(ad, out var s) || !s) bulunan[ad] = s = new Shader { name = ad };
            return s;
        }

        public static void SetGlobalFloat(string ad, float v) => genel[ad] = v;
        public static void SetGlobalVector(string ad, Vector4 v) => genel[ad] = v;
        public static void SetGlobalVectorArray(string ad, Vector4[] v) => genel[ad] = v.Clone();
        public static void SetGlobalTexture(string ad, Texture v) => genel[ad] = v;
        public static float GetGlobalFloat(string ad) => genel.TryGetValue(ad, out var o) && o is float f ? f : 0f;
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> sayilar = new Dictionary<string, float>();
        readonly Dictionary<string, Color> renkler = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector4> vektorler = new Dictionary<string, Vector4>();
        readonly Dictionary<string, Texture> dokular = new Dictionary<string, Texture>();

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;

        public Material(Shader s) { shader = s; }
        public Material(Material m)
        {
            shader = m.shader; renderQueue = m.renderQueue; name = m.name;
            sayilar = new Dictionary<string, float>(m.sayilar);
            renkler = new Dictionary<string, Color>(m.renkler);
            vektorler = new Dictionary<string, Vector4>(m.vektorler);
            dokular = new Dictionary<string, Texture>(m.dokular);
        }

        public void SetFloat(string ad, float v) => sayilar[ad] = v;
        public void SetColor(string ad, Color v) => renkler[ad] = v;
        public void SetVector(string ad, Vector4 v) => vektorler[ad] = v;
        public void SetTexture(string ad, Texture v) => dokular[ad] = v;

        internal override Object Kopyala() => new Material(this);
    }

    public enum SpriteMeshType { FullRect, Tight }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }         // Unity'deki gibi piksel cinsinden
        public float pixelsPerUnit { get; private set; }
        public Vector4 border { get; private set; }         // sol, alt, sağ, üst

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0,
            SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default)
            => new Sprite
            {
                name = texture != null ? texture.name : "",
                texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, border = border,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height)
            };
    }

    public struct CharacterInfo
    {
        public int advance;
        public int maxY;
    }

    // Yazı tipi: yalnız ad; glif bilgisi yok (GetCharacterInfo false döner, oyun yedek ölçüye geçer).
    public class Font : Object
    {
        public Font(string name) { this.name = name; }

        // Sistem yazı tipi listesi boş: oyun son seçeneği ("Arial") ister, o da bir ad tutucudur.
        public static string[] GetOSInstalledFontNames() => new string[0];
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname);

        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal)
        {
            info = default;
            return false;
        }
    }

    public class Renderer : Component
    {
        Material[] malzemeler = new Material[0];

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;

        public Material sharedMaterial
        {
            get => malzemeler.Length > 0 ? malzemeler[0] : null;
            set { var m = malzemeler.Length > 0 ? (Material[])malzemeler.Clone() : new Material[1]; m[0] = value; malzemeler = m; }
        }
        public Material[] sharedMaterials
        {
            get => (Material[])malzemeler.Clone();
            set => malzemeler = value == null ? new Material[0] : (Material[])value.Clone();
        }

        // Dünya sınırı: ağın sınır kutusunun 8 köşesi localToWorldMatrix'ten geçer.
        public Bounds bounds
        {
            get
            {
                var mf = this is MeshRenderer ? GetComponent<MeshFilter>() : null;
                var m = mf != null ? mf.sharedMesh : null;
                if (m == null) return new Bounds(transform.position, Vector3.zero);
                Bounds y = m.bounds;
                Vector3 a = y.min, b = y.max;
                Matrix4x4 L = transform.localToWorldMatrix;
                var s = new Bounds(L.MultiplyPoint3x4(a), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    s.Encapsulate(L.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? b.x : a.x, (i & 2) != 0 ? b.y : a.y, (i & 4) != 0 ? b.z : a.z)));
                return s;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public enum LightType { Directional, Point }
    public enum LightShadows { None, Soft }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public LightShadows shadows { get; set; } = LightShadows.None;
        public float shadowStrength { get; set; } = 1f;
        public float shadowBias { get; set; } = .05f;
        public float shadowNormalBias { get; set; } = .4f;
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

    public class Camera : Behaviour
    {
        float? enBoy;
        Matrix4x4? izdusum;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = .3f;
        public float farClipPlane { get; set; } = 1000f;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(.19f, .3f, .47f, 0f);
        public bool allowMSAA { get; set; } = true;
        public bool allowHDR { get; set; } = true;
        public RenderTexture targetTexture { get; set; }

        int EkranG => targetTexture != null ? targetTexture.width : Screen.width;
        int EkranY => targetTexture != null ? targetTexture.height : Screen.height;
        public int pixelWidth => Mathf.Max(1, Mathf.RoundToInt(EkranG * Mathf.Clamp01(rect.width)));
        public int pixelHeight => Mathf.Max(1, Mathf.RoundToInt(EkranY * Mathf.Clamp01(rect.height)));
        public float aspect { get => enBoy ?? (float)pixelWidth / pixelHeight; set => enBoy = value; }

        // Atanmışsa özel izdüşüm (Sahne kaydırılmış frustum verir), yoksa fov ve en-boydan.
        public Matrix4x4 projectionMatrix
        {
            get => izdusum ?? Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            set => izdusum = value;
        }

        // Kamera uzayı: transform'un +Z'sine bakar; ölçek yok sayılır.
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 y = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            Matrix4x4 P = projectionMatrix;
            float vz = -y.z;
            float w = P.m30 * y.x + P.m31 * y.y + P.m32 * vz + P.m33;
            if (w == 0f) w = 1e-7f;
            float x = P.m00 * y.x + P.m01 * y.y + P.m02 * vz + P.m03;
            float yy = P.m10 * y.x + P.m11 * y.y + P.m12 * vz + P.m13;
            return new Vector3(x / w * .5f + .5f, yy / w * .5f + .5f, y.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Matrix4x4 P = projectionMatrix;
            float d = v.z, vz = -d;
            float w = P.m32 * vz + P.m33;
            float x = ((v.x * 2f - 1f) * w - P.m02 * vz - P.m03) / P.m00;
            float y = ((v.y * 2f - 1f) * w - P.m12 * vz - P.m13) / P.m11;
            return transform.position + transform.rotation * new Vector3(x, y, d);
        }

        public Vector3 ViewportToScreenPoint(Vector3 v)
            => new Vector3(rect.x * EkranG + v.x * pixelWidth, rect.y * EkranY + v.y * pixelHeight, v.z);
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));

        // Işın yakın düzlemden başlar.
        public Ray ViewportPointToRay(Vector3 v)
        {
            Vector3 a = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            Vector3 b = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane + 1f));
            return new Ray(a, (b - a).normalized);
        }
    }

    public class ReflectionProbe : Behaviour
    {
        int sonKimlik;
        public ReflectionProbeMode mode { get; set; } = ReflectionProbeMode.Baked;
        public ReflectionProbeRefreshMode refreshMode { get; set; } = ReflectionProbeRefreshMode.OnAwake;
        public ReflectionProbeTimeSlicingMode timeSlicingMode { get; set; } = ReflectionProbeTimeSlicingMode.AllFacesAtOnce;
        public int resolution { get; set; } = 128;
        public bool hdr { get; set; } = true;
        public Vector3 size { get; set; } = new Vector3(10, 10, 10);
        public int importance { get; set; } = 1;
        public ReflectionProbeClearFlags clearFlags { get; set; } = ReflectionProbeClearFlags.Skybox;
        public float farClipPlane { get; set; } = 1000f;
        public float nearClipPlane { get; set; } = .3f;
        public int cullingMask { get; set; } = -1;
        public RenderTexture realtimeTexture { get; set; }

        // Çizim yok: her istek hemen bitmiş sayılır.
        public int RenderProbe() => ++sonKimlik;
        public bool IsFinishedRendering(int renderId) => true;
    }

    public enum RenderTextureFormat { ARGB32 = 0, ARGBHalf = 2, Default = 7 }
    public enum RenderTextureReadWrite { Default, sRGB }

    // Çizim hedefi: boyut, ayarlar ve Blit'in yazdığı pikseller (satır 0 altta); Texture2D.ReadPixels buradan okur.
    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        internal Color[] pikseller;

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public TextureDimension dimension { get; set; } = TextureDimension.Tex2D;
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; } = true;

        static RenderTexture() { Texture2D.HedefOku = EtkindenOku; }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            this.width = width; this.height = height; this.depth = depth; this.format = format;
        }

        public bool Create() => true;

        /// <summary>
        /// Each call allocates a fresh texture and ReleaseTemporary does nothing, whereas Unity may
        /// hand back a previously released texture of matching settings from its pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0,
            RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default)
            => new RenderTexture(width, height, depthBuffer, format);
        public static void ReleaseTemporary(RenderTexture temp) { }

        internal Color[] Pikseller => pikseller ??= new Color[System.Math.Max(0, width * height)];

        // ReadPixels: etkin hedefin (x, y, w, h) bölgesi; hedef yoksa (ekran) null, doku değişmez.
        static Color[] EtkindenOku(int x, int y, int w, int h)
        {
            var rt = active;
            if (rt == null) return null;
            var kaynak = rt.Pikseller;
            var c = new Color[w * h];
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                {
                    int sx = x + i, sy = y + j;
                    if (sx >= 0 && sy >= 0 && sx < rt.width && sy < rt.height) c[j * w + i] = kaynak[sy * rt.width + sx];
                }
            return c;
        }
    }

    public static class Graphics
    {
        // Kaynağı hedefin boyutuna çift doğrusal örnekleyerek gerilmiş olarak kopyalar.
        public static void Blit(Texture source, RenderTexture dest)
        {
            Color[] k; int sw, sh;
            if (source is Texture2D t) { k = t.GetPixels(); sw = t.width; sh = t.height; }
            else if (source is RenderTexture r) { k = r.Pikseller; sw = r.width; sh = r.height; }
            else return;
            // A null dest makes Blit return without effect, whereas Unity draws to the screen in
            // that case; a source that is neither Texture2D nor RenderTexture is also skipped.
            if (dest == null || sw <= 0 || sh <= 0) return;
            var h = dest.Pikseller;
            for (int j = 0; j < dest.height; j++)
                for (int i = 0; i < dest.width; i++)
                {
                    float fx = (i + .5f) * sw / dest.width - .5f, fy = (j + .5f) * sh / dest.height - .5f;
                    int x0 = Mathf.FloorToInt(fx), y0 = Mathf.FloorToInt(fy);
                    float ax = fx - x0, ay = fy - y0;
                    int xa = Mathf.Clamp(x0, 0, sw - 1), xb = Mathf.Clamp(x0 + 1, 0, sw - 1);
                    int ya = Mathf.Clamp(y0, 0, sh - 1), yb = Mathf.Clamp(y0 + 1, 0, sh - 1);
                    Color alt = Color.LerpUnclamped(k[ya * sw + xa], k[ya * sw + xb], ax);
                    Color ust = Color.LerpUnclamped(k[yb * sw + xa], k[yb * sw + xb], ax);
                    h[j * dest.width + i] = Color.LerpUnclamped(alt, ust, ay);
                }
        }

        // Aynı biçimdeki iki Texture2D arasında bölge kopyası (ham baytlar, satır satır); başkası yok sayılır.
        public static void CopyTexture(Texture src, int srcElement, int srcMip, int srcX, int srcY, int srcWidth, int srcHeight,
            Texture dst, int dstElement, int dstMip, int dstX, int dstY)
        {
            if (!(src is Texture2D a) || !(dst is Texture2D b) || a.Bicim != b.Bicim || srcMip != 0 || dstMip != 0) return;
            int pb = a.width * a.height > 0 ? a.Ham.Length / (a.width * a.height) : 0;
            if (pb == 0) return;
            for (int j = 0; j < srcHeight; j++)
            {
                int sy = srcY + j, dy = dstY + j;
                if (sy < 0 || sy >= a.height || dy < 0 || dy >= b.height) continue;
                int x0 = System.Math.Max(0, System.Math.Max(-srcX, -dstX));
                int x1 = System.Math.Min(srcWidth, System.Math.Min(a.width - srcX, b.width - dstX));
                if (x1 <= x0) continue;
                System.Array.Copy(a.Ham, ((long)sy * a.width + srcX + x0) * pb, b.Ham, ((long)dy * b.width + dstX + x0) * pb, (long)(x1 - x0) * pb);
            }
        }
    }

    public static class ScreenCapture
    {
        // Boş bir ekran görüntüsü: ekran boyutunda.
        public static Texture2D CaptureScreenshotAsTexture() => new Texture2D(Screen.width, Screen.height, TextureFormat.RGBA32, false);
    }

    public enum FogMode { Exponential = 2, ExponentialSquared = 3 }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static Color fogColor { get; set; } = new Color(.5f, .5f, .5f, 1f);
        public static float fogDensity { get; set; } = .01f;
        public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;
        public static Color ambientSkyColor { get; set; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static DefaultReflectionMode defaultReflectionMode { get; set; } = DefaultReflectionMode.Skybox;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        public static bool realtimeReflectionProbes { get; set; } = true;
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
    }
}

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16, UInt32 }
    public enum ShadowCastingMode { Off, On }
    public enum ReflectionProbeUsage { Off, BlendProbes }
    public enum ReflectionProbeMode { Baked, Realtime }
    public enum ReflectionProbeRefreshMode { OnAwake, ViaScripting }
    public enum ReflectionProbeTimeSlicingMode { AllFacesAtOnce, NoTimeSlicing }
    public enum ReflectionProbeClearFlags { Skybox = 1 }
    public enum AmbientMode { Skybox = 0, Trilight = 1 }
    public enum DefaultReflectionMode { Skybox, Custom }
    public enum TextureDimension { Tex2D = 2, Cube = 4 }

    // Son işleme: yalnız ayar tutucular; hiçbir şey uygulanmaz.
    public abstract class VolumeParameter
    {
        public bool overrideState { get; set; }
    }

    public class VolumeParameter<T> : VolumeParameter
    {
        public T value { get; set; }
        public VolumeParameter(T value = default, bool overrideState = false) { this.value = value; this.overrideState = overrideState; }
        public void Override(T x) { overrideState = true; value = x; }
    }

    public class FloatParameter : VolumeParameter<float> { public FloatParameter(float value, bool overrideState = false) : base(value, overrideState) { } }
    public class BoolParameter : VolumeParameter<bool> { public BoolParameter(bool value, bool overrideState = false) : base(value, overrideState) { } }
    public class ColorParameter : VolumeParameter<Color> { public ColorParameter(Color value, bool overrideState = false) : base(value, overrideState) { } }

    public class VolumeComponent : ScriptableObject
    {
        // Add<T>(overrides) ile çağrılır: bileşenin bütün parametrelerinin geçersiz kılma durumu.
        public void SetAllOverridesTo(bool state)
        {
            foreach (var f in GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                if (f.GetValue(this) is VolumeParameter p) p.overrideState = state;
        }
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public T Add<T>(bool overrides = false) where T : VolumeComponent, new()
        {
            // Adding a type that is already in the list appends a second component here, whereas
            // URP's VolumeProfile.Add throws when the profile already holds that component type.
            var c = ScriptableObject.CreateInstance<T>();
            c.name = typeof(T).Name;
            c.SetAllOverridesTo(overrides);
            components.Add(c);
            return c;
        }
    }

    public class Volume : MonoBehaviour
    {
        public bool isGlobal = true;
        public float priority;
        public VolumeProfile sharedProfile;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public enum AntialiasingMode { None }
    public enum TonemappingMode { None, ACES }

    public class TonemappingModeParameter : VolumeParameter<TonemappingMode>
    {
        public TonemappingModeParameter(TonemappingMode value, bool overrideState = false) : base(value, overrideState) { }
    }

    public class Bloom : VolumeComponent
    {
        public FloatParameter threshold = new FloatParameter(.9f);
        public FloatParameter intensity = new FloatParameter(0f);
        public FloatParameter scatter = new FloatParameter(.7f);
        public BoolParameter highQualityFiltering = new BoolParameter(false);
    }

    public class Tonemapping : VolumeComponent
    {
        public TonemappingModeParameter mode = new TonemappingModeParameter(TonemappingMode.None);
    }

    public class ColorAdjustments : VolumeComponent
    {
        public FloatParameter postExposure = new FloatParameter(0f);
        public FloatParameter contrast = new FloatParameter(0f);
        public FloatParameter saturation = new FloatParameter(0f);
    }

    public class Vignette : VolumeComponent
    {
        public FloatParameter intensity = new FloatParameter(0f);
        public FloatParameter smoothness = new FloatParameter(.2f);
    }

    public class WhiteBalance : VolumeComponent
    {
        public FloatParameter temperature = new FloatParameter(0f);
    }

    public class SplitToning : VolumeComponent
    {
        public ColorParameter shadows = new ColorParameter(Color.grey);
        public ColorParameter highlights = new ColorParameter(Color.grey);
        public FloatParameter balance = new FloatParameter(0f);
    }

    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        public bool renderPostProcessing;
        public AntialiasingMode antialiasing = AntialiasingMode.None;
        public bool requiresDepthTexture;
    }
}
