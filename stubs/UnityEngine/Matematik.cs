// Unity stand-in: math — Mathf, vectors, Quaternion, Matrix4x4, colors, Rect, RectInt, Bounds, Ray, Random, Gradient, AnimationCurve.
// Written from Unity's documented behaviour; only what the game and the other stand-in files call.
using System.Globalization;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = 3.14159265358979f;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public const float Infinity = float.PositiveInfinity;
        public static readonly float Epsilon = float.Epsilon;

        public static float Sin(float f) => System.MathF.Sin(f);
        public static float Cos(float f) => System.MathF.Cos(f);
        public static float Tan(float f) => System.MathF.Tan(f);
        public static float Asin(float f) => System.MathF.Asin(f);
        public static float Acos(float f) => System.MathF.Acos(f);
        public static float Atan(float f) => System.MathF.Atan(f);
        public static float Atan2(float y, float x) => System.MathF.Atan2(y, x);
        public static float Sqrt(float f) => System.MathF.Sqrt(f);
        public static float Abs(float f) => System.Math.Abs(f);
        public static int Abs(int i) => System.Math.Abs(i);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Pow(float f, float p) => System.MathF.Pow(f, p);
        public static float Exp(float p) => System.MathF.Exp(p);
        public static float Log(float f, float p) => System.MathF.Log(f, p);
        public static float Log10(float f) => System.MathF.Log10(f);
        public static float Floor(float f) => System.MathF.Floor(f);
        public static float Round(float f) => System.MathF.Round(f); // yarıda çifte yuvarlar
        public static int CeilToInt(float f) => (int)System.MathF.Ceiling(f);
        public static int FloorToInt(float f) => (int)System.MathF.Floor(f);
        public static int RoundToInt(float f) => (int)System.MathF.Round(f);
        public static float Sign(float f) => f >= 0f ? 1f : -1f;
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => v < 0f ? 0f : v > 1f ? 1f : v;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float LerpAngle(float a, float b, float t) => a + DeltaAngle(a, b) * Clamp01(t);
        public static float InverseLerp(float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0f;
        public static float MoveTowards(float cur, float target, float maxDelta)
            => Abs(target - cur) <= maxDelta ? target : cur + Sign(target - cur) * maxDelta;
        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t); t = t * t * (3f - 2f * t);
            return from + (to - from) * t;
        }
        public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0f, length);
        public static float DeltaAngle(float cur, float target)
        {
            float d = Repeat(target - cur, 360f);
            return d > 180f ? d - 360f : d;
        }

        // Kritik sönümlü yay (üstel yaklaşımla); hedefi aşmaz.
        public static float SmoothDamp(float cur, float target, ref float vel, float smoothTime, float maxSpeed, float deltaTime)
        {
            smoothTime = Max(0.0001f, smoothTime);
            float w = 2f / smoothTime, x = w * deltaTime;
            float e = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            float fark = cur - target, asil = target, sinir = maxSpeed * smoothTime;
            fark = Clamp(fark, -sinir, sinir);
            target = cur - fark;
            float g = (vel + w * fark) * deltaTime;
            vel = (vel - w * g) * e;
            float o = target + (fark + g) * e;
            if ((asil - cur > 0f) == (o > asil)) { o = asil; vel = deltaTime > 0f ? (o - asil) / deltaTime : 0f; }
            return o;
        }
        public static float SmoothDampAngle(float cur, float target, ref float vel, float smoothTime, float maxSpeed, float deltaTime)
            => SmoothDamp(cur, cur + DeltaAngle(cur, target), ref vel, smoothTime, maxSpeed, deltaTime);

        // Klasik 2-B gradyan gürültüsü; sabit karışım tablosu, [0,1]'e taşınır.
        static readonly int[] karisim = new int[512];
        static readonly float[] gx = new float[512], gy = new float[512]; // karisim[i]'nin gradyanı
        static Mathf()
        {
            int[] p = karisim;
            for (int i = 0; i < 256; i++) p[i] = i;
            uint s = 0x9E3779B9u;
            for (int i = 255; i > 0; i--)
            {
                s ^= s << 13; s ^= s >> 17; s ^= s << 5;
                int j = (int)(s % (uint)(i + 1));
                int t = p[i]; p[i] = p[j]; p[j] = t;
            }
            float[] ax = { 1, -1, 1, -1, 1, -1, 0, 0 }, ay = { 1, 1, -1, -1, 0, 0, 1, -1 };
            for (int i = 0; i < 512; i++) { p[i] = p[i & 255]; gx[i] = ax[p[i] & 7]; gy[i] = ay[p[i] & 7]; }
        }
        public static float PerlinNoise(float x, float y)
        {
            int X = (int)x, Y = (int)y;
            if (x < X) X--; if (y < Y) Y--;
            x -= X; y -= Y; X &= 255; Y &= 255;
            float u = x * x * x * (x * (x * 6f - 15f) + 10f), v = y * y * y * (y * (y * 6f - 15f) + 10f);
            int[] p = karisim;
            int a = p[X] + Y, b = p[X + 1] + Y;
            float x1 = x - 1f, y1 = y - 1f;
            float n0 = gx[a] * x + gy[a] * y, n1 = gx[b] * x1 + gy[b] * y;
            float n2 = gx[a + 1] * x + gy[a + 1] * y1, n3 = gx[b + 1] * x1 + gy[b + 1] * y1;
            float l0 = n0 + (n1 - n0) * u, l1 = n2 + (n3 - n2) * u;
            float n = (l0 + (l1 - l0) * v) * 0.5f + 0.5f;
            return n < 0f ? 0f : n > 1f ? 1f : n;
        }
    }

    static class MatBicim // ToString yardımcıları
    {
        internal static readonly CultureInfo K = CultureInfo.InvariantCulture;
        internal static string S(float f, string b) => f.ToString(b, K);
    }

    public struct Vector2 : System.IEquatable<Vector2>
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
        public static Vector2 up => new Vector2(0, 1);
        public float sqrMagnitude => x * x + y * y;
        public float magnitude => Mathf.Sqrt(x * x + y * y);
        public Vector2 normalized { get { var v = this; v.Normalize(); return v; } }
        public void Normalize() { float m = magnitude; if (m > 1e-5f) { x /= m; y /= m; } else { x = 0; y = 0; } }
        public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
        public static Vector2 LerpUnclamped(Vector2 a, Vector2 b, float t) => new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        public static Vector2 Scale(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public bool Equals(Vector2 o) => x == o.x && y == o.y;
        public override bool Equals(object o) => o is Vector2 v && Equals(v);
        public override int GetHashCode() => System.HashCode.Combine(x, y);
        public override string ToString() => ToString("F2");
        public string ToString(string f) => "(" + MatBicim.S(x, f) + ", " + MatBicim.S(y, f) + ")";
    }

    public struct Vector3 : System.IEquatable<Vector3>
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 left => new Vector3(-1, 0, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 back => new Vector3(0, 0, -1);
        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => Mathf.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized { get { var v = this; v.Normalize(); return v; } }
        public void Normalize() { float m = magnitude; if (m > 1e-5f) { x /= m; y /= m; z /= m; } else { x = 0; y = 0; z = 0; } }
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
        public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t)
            => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        public static Vector3 MoveTowards(Vector3 cur, Vector3 target, float maxDelta)
        {
            Vector3 d = target - cur; float m = d.magnitude;
            return m <= maxDelta || m == 0f ? target : cur + d / m * maxDelta;
        }
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z));
        public static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z));
        public static Vector3 ClampMagnitude(Vector3 v, float max) { float m = v.magnitude; return m > max ? v * (max / m) : v; }
        public static Vector3 SmoothDamp(Vector3 cur, Vector3 target, ref Vector3 vel, float smoothTime, float maxSpeed, float deltaTime)
        {
            // Mathf.SmoothDamp'ın vektör hâli: hız sınırı uzunluğa uygulanır.
            smoothTime = Mathf.Max(0.0001f, smoothTime);
            float w = 2f / smoothTime, x = w * deltaTime;
            float e = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            Vector3 asil = target, fark = ClampMagnitude(cur - target, maxSpeed * smoothTime);
            target = cur - fark;
            Vector3 g = (vel + w * fark) * deltaTime;
            vel = (vel - w * g) * e;
            Vector3 o = target + (fark + g) * e;
            if (Dot(asil - cur, o - asil) > 0f) { o = asil; vel = deltaTime > 0f ? (o - asil) / deltaTime : zero; }
            return o;
        }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public bool Equals(Vector3 o) => x == o.x && y == o.y && z == o.z;
        public override bool Equals(object o) => o is Vector3 v && Equals(v);
        public override int GetHashCode() => System.HashCode.Combine(x, y, z);
        public override string ToString() => ToString("F2");
        public string ToString(string f) => "(" + MatBicim.S(x, f) + ", " + MatBicim.S(y, f) + ", " + MatBicim.S(z, f) + ")";
    }

    public struct Vector4 : System.IEquatable<Vector4>
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static implicit operator Vector4(Vector3 v) => new Vector4(v.x, v.y, v.z, 0);
        public bool Equals(Vector4 o) => x == o.x && y == o.y && z == o.z && w == o.w;
        public override bool Equals(object o) => o is Vector4 v && Equals(v);
        public override int GetHashCode() => System.HashCode.Combine(x, y, z, w);
        public override string ToString() => "(" + MatBicim.S(x, "F2") + ", " + MatBicim.S(y, "F2") + ", " + MatBicim.S(z, "F2") + ", " + MatBicim.S(w, "F2") + ")";
    }

    public struct Vector2Int : System.IEquatable<Vector2Int>
    {
        public int x, y;
        public Vector2Int(int x, int y) { this.x = x; this.y = y; }
        public static bool operator ==(Vector2Int a, Vector2Int b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(Vector2Int a, Vector2Int b) => !(a == b);
        public bool Equals(Vector2Int o) => this == o;
        public override bool Equals(object o) => o is Vector2Int v && this == v;
        public override int GetHashCode() => System.HashCode.Combine(x, y);
        public override string ToString() => "(" + x.ToString(MatBicim.K) + ", " + y.ToString(MatBicim.K) + ")";
    }

    public struct RectInt
    {
        public int x, y, width, height;
        public RectInt(int x, int y, int width, int height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Quaternion : System.IEquatable<Quaternion>
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // v' = v + 2w(u×v) + 2u×(u×v)
            float tx = 2f * (q.y * v.z - q.z * v.y), ty = 2f * (q.z * v.x - q.x * v.z), tz = 2f * (q.x * v.y - q.y * v.x);
            return new Vector3(v.x + q.w * tx + (q.y * tz - q.z * ty),
                               v.y + q.w * ty + (q.z * tx - q.x * tz),
                               v.z + q.w * tz + (q.x * ty - q.y * tx));
        }

        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        public static Quaternion Inverse(Quaternion q)
        {
            float n = Dot(q, q);
            return n > 0f ? new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n) : identity;
        }
        public Quaternion normalized
        {
            get
            {
                float m = Mathf.Sqrt(Dot(this, this));
                return m < Mathf.Epsilon ? identity : new Quaternion(x / m, y / m, z / m, w / m);
            }
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            axis = axis.normalized;
            if (axis.sqrMagnitude == 0f) return identity;
            float h = angle * Mathf.Deg2Rad * 0.5f, s = Mathf.Sin(h);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, Mathf.Cos(h));
        }
        // Önce Z, sonra X, sonra Y ekseni etrafında döndürür: q = qY * qX * qZ.
        public static Quaternion Euler(float x, float y, float z)
        {
            float hx = x * Mathf.Deg2Rad * 0.5f, hy = y * Mathf.Deg2Rad * 0.5f, hz = z * Mathf.Deg2Rad * 0.5f;
            var qx = new Quaternion(Mathf.Sin(hx), 0, 0, Mathf.Cos(hx));
            var qy = new Quaternion(0, Mathf.Sin(hy), 0, Mathf.Cos(hy));
            var qz = new Quaternion(0, 0, Mathf.Sin(hz), Mathf.Cos(hz));
            return qy * qx * qz;
        }
        public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
        public Vector3 eulerAngles
        {
            get
            {
                // Döndürme matrisinin öğeleri (satır, sütun).
                float m12 = 2f * (y * z - w * x);
                float ax, ay, az;
                if (m12 < -0.999999f || m12 > 0.999999f)
                {
                    ax = (m12 < 0 ? 90f : -90f);
                    float m00 = 1f - 2f * (y * y + z * z), m20 = 2f * (x * z - w * y);
                    ay = Mathf.Atan2(-m20, m00) * Mathf.Rad2Deg; az = 0f;
                }
                else
                {
                    ax = Mathf.Asin(-m12) * Mathf.Rad2Deg;
                    float m02 = 2f * (x * z + w * y), m22 = 1f - 2f * (x * x + y * y);
                    float m10 = 2f * (x * y + w * z), m11 = 1f - 2f * (x * x + z * z);
                    ay = Mathf.Atan2(m02, m22) * Mathf.Rad2Deg;
                    az = Mathf.Atan2(m10, m11) * Mathf.Rad2Deg;
                }
                return new Vector3(Aci360(ax), Aci360(ay), Aci360(az));
            }
            set => this = Euler(value);
        }
        static float Aci360(float a) { a %= 360f; if (a < 0f) a += 360f; return a >= 360f || a == 0f ? 0f : a; }

        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
        public static Quaternion LookRotation(Vector3 forward, Vector3 up)
        {
            Vector3 f = forward.normalized;
            if (f.sqrMagnitude == 0f) return identity;
            Vector3 r = Vector3.Cross(up, f);
            if (r.sqrMagnitude < 1e-12f) // yukarı ileriyle aynı doğrultuda: en kısa dönüş
                return FromToRotation(Vector3.forward, f);
            r = r.normalized;
            return Eksenlerden(r, Vector3.Cross(f, r), f);
        }
        // Sütunları r, u, f olan döndürme matrisinden dördey.
        internal static Quaternion Eksenlerden(Vector3 r, Vector3 u, Vector3 f)
        {
            float m00 = r.x, m10 = r.y, m20 = r.z, m01 = u.x, m11 = u.y, m21 = u.z, m02 = f.x, m12 = f.y, m22 = f.z;
            float iz = m00 + m11 + m22;
            Quaternion q;
            if (iz > 0f)
            {
                float s = Mathf.Sqrt(iz + 1f) * 2f;
                q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
            }
            else if (m00 > m11 && m00 > m22)
            {
                float s = Mathf.Sqrt(1f + m00 - m11 - m22) * 2f;
                q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
            }
            else if (m11 > m22)
            {
                float s = Mathf.Sqrt(1f + m11 - m00 - m22) * 2f;
                q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
            }
            else
            {
                float s = Mathf.Sqrt(1f + m22 - m00 - m11) * 2f;
                q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
            }
            return q.normalized;
        }
        public static Quaternion FromToRotation(Vector3 from, Vector3 to)
        {
            Vector3 a = from.normalized, b = to.normalized;
            float d = Vector3.Dot(a, b);
            if (d < -0.999999f)
            {
                Vector3 ek = Vector3.Cross(Vector3.right, a);
                if (ek.sqrMagnitude < 1e-6f) ek = Vector3.Cross(Vector3.up, a);
                return AngleAxis(180f, ek);
            }
            Vector3 c = Vector3.Cross(a, b);
            return new Quaternion(c.x, c.y, c.z, 1f + d).normalized;
        }
        public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            if (Dot(a, b) < 0f) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            return new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t).normalized;
        }
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => SlerpUnclamped(a, b, Mathf.Clamp01(t));
        public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            a = a.normalized; b = b.normalized;
            float d = Dot(a, b);
            if (d < 0f) { d = -d; b = new Quaternion(-b.x, -b.y, -b.z, -b.w); }
            if (d > 0.9995f) return LerpUnclamped(a, b, t);
            float th = Mathf.Acos(d), s = Mathf.Sin(th);
            float ka = Mathf.Sin((1f - t) * th) / s, kb = Mathf.Sin(t * th) / s;
            return new Quaternion(a.x * ka + b.x * kb, a.y * ka + b.y * kb, a.z * ka + b.z * kb, a.w * ka + b.w * kb);
        }
        public bool Equals(Quaternion o) => x == o.x && y == o.y && z == o.z && w == o.w;
        public override bool Equals(object o) => o is Quaternion q && Equals(q);
        public override int GetHashCode() => System.HashCode.Combine(x, y, z, w);
        public override string ToString() => "(" + MatBicim.S(x, "F5") + ", " + MatBicim.S(y, "F5") + ", " + MatBicim.S(z, "F5") + ", " + MatBicim.S(w, "F5") + ")";
    }

    // mRC: R satır, C sütun. [i] sütun sırasıyla: i = satır + 4*sütun.
    public struct Matrix4x4 : System.IEquatable<Matrix4x4>
    {
        public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;

        public float this[int r, int c] { get => this[r + c * 4]; set => this[r + c * 4] = value; }
        public float this[int i]
        {
            get => i switch
            {
                0 => m00, 1 => m10, 2 => m20, 3 => m30, 4 => m01, 5 => m11, 6 => m21, 7 => m31,
                8 => m02, 9 => m12, 10 => m22, 11 => m32, 12 => m03, 13 => m13, 14 => m23, 15 => m33,
                _ => throw new System.IndexOutOfRangeException()
            };
            set
            {
                switch (i)
                {
                    case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
                    case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
                    case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
                    case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
                    default: throw new System.IndexOutOfRangeException();
                }
            }
        }
        public static Matrix4x4 identity => new Matrix4x4 { m00 = 1, m11 = 1, m22 = 1, m33 = 1 };

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            var m = new Matrix4x4();
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
            return m;
        }

        public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(
            m00 * p.x + m01 * p.y + m02 * p.z + m03,
            m10 * p.x + m11 * p.y + m12 * p.z + m13,
            m20 * p.x + m21 * p.y + m22 * p.z + m23);

        public static Matrix4x4 Translate(Vector3 p) { var m = identity; m.m03 = p.x; m.m13 = p.y; m.m23 = p.z; return m; }
        public static Matrix4x4 TRS(Vector3 p, Quaternion q, Vector3 s)
        {
            float x = q.x, y = q.y, z = q.z, w = q.w;
            var m = new Matrix4x4
            {
                m00 = (1f - 2f * (y * y + z * z)) * s.x, m01 = 2f * (x * y - w * z) * s.y, m02 = 2f * (x * z + w * y) * s.z, m03 = p.x,
                m10 = 2f * (x * y + w * z) * s.x, m11 = (1f - 2f * (x * x + z * z)) * s.y, m12 = 2f * (y * z - w * x) * s.z, m13 = p.y,
                m20 = 2f * (x * z - w * y) * s.x, m21 = 2f * (y * z + w * x) * s.y, m22 = (1f - 2f * (x * x + y * y)) * s.z, m23 = p.z,
                m33 = 1f
            };
            return m;
        }
        // OpenGL biçimi izdüşüm (görüş uzayı -z'ye bakar).
        public static Matrix4x4 Perspective(float fov, float aspect, float near, float far)
        {
            float c = 1f / Mathf.Tan(fov * Mathf.Deg2Rad * 0.5f);
            return new Matrix4x4
            {
                m00 = c / aspect, m11 = c,
                m22 = -(far + near) / (far - near), m23 = -2f * far * near / (far - near), m32 = -1f
            };
        }
        public static Matrix4x4 Frustum(float left, float right, float bottom, float top, float near, float far)
            => new Matrix4x4
            {
                m00 = 2f * near / (right - left), m02 = (right + left) / (right - left),
                m11 = 2f * near / (top - bottom), m12 = (top + bottom) / (top - bottom),
                m22 = -(far + near) / (far - near), m23 = -2f * far * near / (far - near), m32 = -1f
            };

        public Matrix4x4 inverse => Inverse(this);
        // Eşçarpanlarla tersi; tekil matriste sıfır matris döner.
        public static Matrix4x4 Inverse(Matrix4x4 m)
        {
            var a = new float[16]; for (int i = 0; i < 16; i++) a[i] = m[i]; // sütun sırası
            var v = new float[16];
            v[0] = a[5] * a[10] * a[15] - a[5] * a[11] * a[14] - a[9] * a[6] * a[15] + a[9] * a[7] * a[14] + a[13] * a[6] * a[11] - a[13] * a[7] * a[10];
            v[4] = -a[4] * a[10] * a[15] + a[4] * a[11] * a[14] + a[8] * a[6] * a[15] - a[8] * a[7] * a[14] - a[12] * a[6] * a[11] + a[12] * a[7] * a[10];
            v[8] = a[4] * a[9] * a[15] - a[4] * a[11] * a[13] - a[8] * a[5] * a[15] + a[8] * a[7] * a[13] + a[12] * a[5] * a[11] - a[12] * a[7] * a[9];
            v[12] = -a[4] * a[9] * a[14] + a[4] * a[10] * a[13] + a[8] * a[5] * a[14] - a[8] * a[6] * a[13] - a[12] * a[5] * a[10] + a[12] * a[6] * a[9];
            v[1] = -a[1] * a[10] * a[15] + a[1] * a[11] * a[14] + a[9] * a[2] * a[15] - a[9] * a[3] * a[14] - a[13] * a[2] * a[11] + a[13] * a[3] * a[10];
            v[5] = a[0] * a[10] * a[15] - a[0] * a[11] * a[14] - a[8] * a[2] * a[15] + a[8] * a[3] * a[14] + a[12] * a[2] * a[11] - a[12] * a[3] * a[10];
            v[9] = -a[0] * a[9] * a[15] + a[0] * a[11] * a[13] + a[8] * a[1] * a[15] - a[8] * a[3] * a[13] - a[12] * a[1] * a[11] + a[12] * a[3] * a[9];
            v[13] = a[0] * a[9] * a[14] - a[0] * a[10] * a[13] - a[8] * a[1] * a[14] + a[8] * a[2] * a[13] + a[12] * a[1] * a[10] - a[12] * a[2] * a[9];
            v[2] = a[1] * a[6] * a[15] - a[1] * a[7] * a[14] - a[5] * a[2] * a[15] + a[5] * a[3] * a[14] + a[13] * a[2] * a[7] - a[13] * a[3] * a[6];
            v[6] = -a[0] * a[6] * a[15] + a[0] * a[7] * a[14] + a[4] * a[2] * a[15] - a[4] * a[3] * a[14] - a[12] * a[2] * a[7] + a[12] * a[3] * a[6];
            v[10] = a[0] * a[5] * a[15] - a[0] * a[7] * a[13] - a[4] * a[1] * a[15] + a[4] * a[3] * a[13] + a[12] * a[1] * a[7] - a[12] * a[3] * a[5];
            v[14] = -a[0] * a[5] * a[14] + a[0] * a[6] * a[13] + a[4] * a[1] * a[14] - a[4] * a[2] * a[13] - a[12] * a[1] * a[6] + a[12] * a[2] * a[5];
            v[3] = -a[1] * a[6] * a[11] + a[1] * a[7] * a[10] + a[5] * a[2] * a[11] - a[5] * a[3] * a[10] - a[9] * a[2] * a[7] + a[9] * a[3] * a[6];
            v[7] = a[0] * a[6] * a[11] - a[0] * a[7] * a[10] - a[4] * a[2] * a[11] + a[4] * a[3] * a[10] + a[8] * a[2] * a[7] - a[8] * a[3] * a[6];
            v[11] = -a[0] * a[5] * a[11] + a[0] * a[7] * a[9] + a[4] * a[1] * a[11] - a[4] * a[3] * a[9] - a[8] * a[1] * a[7] + a[8] * a[3] * a[5];
            v[15] = a[0] * a[5] * a[10] - a[0] * a[6] * a[9] - a[4] * a[1] * a[10] + a[4] * a[2] * a[9] + a[8] * a[1] * a[6] - a[8] * a[2] * a[5];
            float det = a[0] * v[0] + a[1] * v[4] + a[2] * v[8] + a[3] * v[12];
            var o = new Matrix4x4();
            if (det == 0f) return o;
            for (int i = 0; i < 16; i++) o[i] = v[i] / det;
            return o;
        }
        public bool Equals(Matrix4x4 o) { for (int i = 0; i < 16; i++) if (this[i] != o[i]) return false; return true; }
        public override bool Equals(object o) => o is Matrix4x4 m && Equals(m);
        public override int GetHashCode() { var h = new System.HashCode(); for (int i = 0; i < 16; i++) h.Add(this[i]); return h.ToHashCode(); }
        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            for (int r = 0; r < 4; r++)
                sb.Append(MatBicim.S(this[r, 0], "F5")).Append('\t').Append(MatBicim.S(this[r, 1], "F5")).Append('\t')
                  .Append(MatBicim.S(this[r, 2], "F5")).Append('\t').Append(MatBicim.S(this[r, 3], "F5")).Append('\n');
            return sb.ToString();
        }
    }

    public struct Color : System.IEquatable<Color>
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1f; }
        public static Color white => new Color(1, 1, 1, 1);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1);
        public static Color grey => new Color(0.5f, 0.5f, 0.5f, 1);

        public static Color Lerp(Color x, Color y, float t) => LerpUnclamped(x, y, Mathf.Clamp01(t));
        public static Color LerpUnclamped(Color x, Color y, float t)
            => new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        public static Color HSVToRGB(float H, float S, float V) => HSVToRGB(H, S, V, true);
        public static Color HSVToRGB(float H, float S, float V, bool hdr)
        {
            if (S == 0f) return new Color(V, V, V);
            float h = (H - Mathf.Floor(H)) * 6f;
            int i = (int)h; float f = h - i;
            float p = V * (1f - S), q = V * (1f - S * f), t = V * (1f - S * (1f - f));
            Color c = i switch
            {
                0 => new Color(V, t, p), 1 => new Color(q, V, p), 2 => new Color(p, V, t),
                3 => new Color(p, q, V), 4 => new Color(t, p, V), _ => new Color(V, p, q)
            };
            if (!hdr) { c.r = Mathf.Clamp01(c.r); c.g = Mathf.Clamp01(c.g); c.b = Mathf.Clamp01(c.b); }
            return c;
        }
        public static Color operator *(Color x, float d) => new Color(x.r * d, x.g * d, x.b * d, x.a * d);
        public bool Equals(Color o) => r == o.r && g == o.g && b == o.b && a == o.a;
        public override bool Equals(object o) => o is Color c && Equals(c);
        public override int GetHashCode() => System.HashCode.Combine(r, g, b, a);
        public override string ToString() => "RGBA(" + MatBicim.S(r, "F3") + ", " + MatBicim.S(g, "F3") + ", " + MatBicim.S(b, "F3") + ", " + MatBicim.S(a, "F3") + ")";
    }

    public struct Color32 : System.IEquatable<Color32>
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        static byte Bayt(float f) => (byte)Mathf.Round(Mathf.Clamp01(f) * 255f);
        public static implicit operator Color32(Color c) => new Color32(Bayt(c.r), Bayt(c.g), Bayt(c.b), Bayt(c.a));
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        public bool Equals(Color32 o) => r == o.r && g == o.g && b == o.b && a == o.a;
        public override bool Equals(object o) => o is Color32 c && Equals(c);
        public override int GetHashCode() => System.HashCode.Combine(r, g, b, a);
        public override string ToString() => "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
    }

    public struct Rect : System.IEquatable<Rect>
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
        // Kenar ayarlanınca karşı kenar yerinde kalır.
        public float xMin { get => x; set { float m = xMax; x = value; width = m - x; } }
        public float yMin { get => y; set { float m = yMax; y = value; height = m - y; } }
        public float xMax { get => x + width; set => width = value - x; }
        public float yMax { get => y + height; set => height = value - y; }
        public Vector2 center { get => new Vector2(x + width / 2f, y + height / 2f); set { x = value.x - width / 2f; y = value.y - height / 2f; } }
        // Küçük kenar dahil, büyük kenar hariç: [min, max).
        public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
        public bool Equals(Rect o) => x == o.x && y == o.y && width == o.width && height == o.height;
        public override bool Equals(object o) => o is Rect r && Equals(r);
        public override int GetHashCode() => System.HashCode.Combine(x, y, width, height);
        public override string ToString() => "(x:" + MatBicim.S(x, "F2") + ", y:" + MatBicim.S(y, "F2") + ", width:" + MatBicim.S(width, "F2") + ", height:" + MatBicim.S(height, "F2") + ")";
    }

    public struct Bounds : System.IEquatable<Bounds>
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 size { get => extents * 2f; set => extents = value * 0.5f; }
        public Vector3 min { get => center - extents; set => SetMinMax(value, max); }
        public Vector3 max { get => center + extents; set => SetMinMax(min, value); }
        public void SetMinMax(Vector3 min, Vector3 max) { extents = (max - min) * 0.5f; center = min + extents; }
        public void Encapsulate(Vector3 p) => SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p));
        public void Encapsulate(Bounds b) { Encapsulate(b.center - b.extents); Encapsulate(b.center + b.extents); }
        public bool Equals(Bounds o) => center.Equals(o.center) && extents.Equals(o.extents);
        public override bool Equals(object o) => o is Bounds b && Equals(b);
        public override int GetHashCode() => System.HashCode.Combine(center, extents);
        public override string ToString() => "Center: " + center + ", Extents: " + extents;
    }

    public struct Ray
    {
        public Vector3 origin;
        Vector3 yon;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; yon = direction.normalized; }
        public Vector3 direction { get => yon; set => yon = value.normalized; }
    }

    public static class Random
    {
        static System.Random r = new System.Random();
        // [0,1], 1 dahil.
        public static float value => (float)(r.Next() / 2147483646.0);
        public static float Range(float min, float max) => min + (max - min) * value;
        // max hariç; min == max ise min.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            return min < max ? r.Next(min, max) : max + 1 + r.Next(min - max);
        }
        public static Vector2 insideUnitCircle
        {
            get { float a = value * 2f * Mathf.PI, d = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * d, Mathf.Sin(a) * d); }
        }
        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f), a = value * 2f * Mathf.PI, s = Mathf.Sqrt(Mathf.Max(0f, 1f - z * z));
                return new Vector3(Mathf.Cos(a) * s, Mathf.Sin(a) * s, z);
            }
        }
        public static Vector3 insideUnitSphere => onUnitSphere * Mathf.Pow(value, 1f / 3f);
    }

    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }
    public struct GradientAlphaKey
    {
        public float alpha; public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public class Gradient
    {
        GradientColorKey[] renkler = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] alfalar = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])renkler.Clone();
            set { renkler = (GradientColorKey[])value.Clone(); System.Array.Sort(renkler, (p, q) => p.time.CompareTo(q.time)); }
        }
        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])alfalar.Clone();
            set { alfalar = (GradientAlphaKey[])value.Clone(); System.Array.Sort(alfalar, (p, q) => p.time.CompareTo(q.time)); }
        }
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }
    }

    public class AnimationCurve
    {
        // Anahtarlar arasında doğrusal; uçların dışında uç değeri.
        readonly float[] zaman, deger;
        AnimationCurve(float[] t, float[] v) { zaman = t; deger = v; }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
            => new AnimationCurve(new[] { timeStart, timeEnd }, new[] { valueStart, valueEnd });
    }
}
