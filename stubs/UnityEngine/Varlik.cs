// Unity stand-in: textures (Texture, Texture2D that keeps its pixels, PNG/JPEG load and PNG save)
// and audio clips (length from WAV / OGG / MPEG data).
using System;
using System.IO;
using System.Runtime.InteropServices;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, R16 = 9, BGRA32 = 14,
        RHalf = 15, RGBAHalf = 17, RFloat = 18, RGBAFloat = 20, R8 = 63,
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public class Texture : Object
    {
        protected Texture() { }
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;
    }

    // Pikseller ham baytlar olarak tutulur (dokunun biçiminde), satır 0 resmin ALTI.
    public class Texture2D : Texture
    {
        byte[] ham;
        int pb; // piksel başına bayt
        TextureFormat bicim;
        bool mip;

        // Çizim tarafı bağlar: ReadPixels'ın okuyacağı etkin hedeften (x, y, w, h) bölgesi,
        // alt satır önce; bağlı değilse ya da null dönerse doku değişmez.
        internal static Func<int, int, int, int, Color[]> HedefOku = null;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        /// <summary>
        /// The linear flag is ignored and mipChain is only stored in mip: this stub keeps one level
        /// of raw bytes, whereas Unity builds a mip chain and handles a linear texture without sRGB
        /// conversion.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            mip = mipChain;
            Kur(width, height, textureFormat);
        }

        void Kur(int w, int h, TextureFormat f)
        {
            base.width = w; base.height = h; bicim = f; pb = Boy(f);
            ham = new byte[Math.Max(0, w) * Math.Max(0, h) * pb];
        }

        internal TextureFormat Bicim => bicim;
        internal byte[] Ham => ham;
        internal bool Okunamaz { get; private set; }

        static int Boy(TextureFormat f)
        {
            switch (f)
            {
                case TextureFormat.Alpha8: case TextureFormat.R8: return 1;
                case TextureFormat.R16: case TextureFormat.RHalf: return 2;
                case TextureFormat.RGB24: return 3;
                case TextureFormat.RGBAHalf: return 8;
                case TextureFormat.RGBAFloat: return 16;
                default: return 4;
            }
        }

        static byte B(float v) => (byte)Math.Round((v < 0 ? 0 : v > 1 ? 1 : v) * 255f);
        static ushort U(float v) => (ushort)Math.Round((v < 0 ? 0 : v > 1 ? 1 : v) * 65535f);
        static float H(byte[] d, int i) => (float)BitConverter.UInt16BitsToHalf((ushort)(d[i] | d[i + 1] << 8));
        static void HY(byte[] d, int i, float v) { ushort u = BitConverter.HalfToUInt16Bits((Half)v); d[i] = (byte)u; d[i + 1] = (byte)(u >> 8); }

        // i: piksel sırası (y * width + x)
        Color Oku(int i)
        {
            int o = i * pb; var d = ham;
            switch (bicim)
            {
                case TextureFormat.Alpha8: return new Color(1, 1, 1, d[o] / 255f);
                case TextureFormat.R8: return new Color(d[o] / 255f, 0, 0, 1);
                case TextureFormat.R16: return new Color((d[o] | d[o + 1] << 8) / 65535f, 0, 0, 1);
                case TextureFormat.RHalf: return new Color(H(d, o), 0, 0, 1);
                case TextureFormat.RFloat: return new Color(BitConverter.ToSingle(d, o), 0, 0, 1);
                case TextureFormat.RGB24: return new Color(d[o] / 255f, d[o + 1] / 255f, d[o + 2] / 255f, 1);
                case TextureFormat.ARGB32: return new Color(d[o + 1] / 255f, d[o + 2] / 255f, d[o + 3] / 255f, d[o] / 255f);
                case TextureFormat.BGRA32: return new Color(d[o + 2] / 255f, d[o + 1] / 255f, d[o] / 255f, d[o + 3] / 255f);
                case TextureFormat.RGBAHalf: return new Color(H(d, o), H(d, o + 2), H(d, o + 4), H(d, o + 6));
                case TextureFormat.RGBAFloat:
                    return new Color(BitConverter.ToSingle(d, o), BitConverter.ToSingle(d, o + 4), BitConverter.ToSingle(d, o + 8), BitConverter.ToSingle(d, o + 12));
                default: return new Color(d[o] / 255f, d[o + 1] / 255f, d[o + 2] / 255f, d[o + 3] / 255f);
            }
        }

        void Yaz(int i, Color c)
        {
            int o = i * pb; var d = ham;
            switch (bicim)
            {
                case TextureFormat.Alpha8: d[o] = B(c.a); break;
                case TextureFormat.R8: d[o] = B(c.r); break;
                case TextureFormat.R16: { ushort u = U(c.r); d[o] = (byte)u; d[o + 1] = (byte)(u >> 8); break; }
                case TextureFormat.RHalf: HY(d, o, c.r); break;
                case TextureFormat.RFloat: BitConverter.TryWriteBytes(d.AsSpan(o), c.r); break;
                case TextureFormat.RGB24: d[o] = B(c.r); d[o + 1] = B(c.g); d[o + 2] = B(c.b); break;
                case TextureFormat.ARGB32: d[o] = B(c.a); d[o + 1] = B(c.r); d[o + 2] = B(c.g); d[o + 3] = B(c.b); break;
                case TextureFormat.BGRA32: d[o] = B(c.b); d[o + 1] = B(c.g); d[o + 2] = B(c.r); d[o + 3] = B(c.a); break;
                case TextureFormat.RGBAHalf: HY(d, o, c.r); HY(d, o + 2, c.g); HY(d, o + 4, c.b); HY(d, o + 6, c.a); break;
                case TextureFormat.RGBAFloat:
                    BitConverter.TryWriteBytes(d.AsSpan(o), c.r); BitConverter.TryWriteBytes(d.AsSpan(o + 4), c.g);
                    BitConverter.TryWriteBytes(d.AsSpan(o + 8), c.b); BitConverter.TryWriteBytes(d.AsSpan(o + 12), c.a); break;
                default: d[o] = B(c.r); d[o + 1] = B(c.g); d[o + 2] = B(c.b); d[o + 3] = B(c.a); break;
            }
        }

        static int Sar(int v, int n, TextureWrapMode m)
        {
            if (v >= 0 && v < n) return v;
            if (m == TextureWrapMode.Repeat) { v %= n; return v < 0 ? v + n : v; }
            if (m == TextureWrapMode.Mirror)
            {
                int p = v % (2 * n); if (p < 0) p += 2 * n;
                return p < n ? p : 2 * n - 1 - p;
            }
            if (m == TextureWrapMode.MirrorOnce && v < 0) v = -v - 1;
            return v < 0 ? 0 : v >= n ? n - 1 : v;
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            Yaz(y * width + x, color);
        }

        public Color GetPixel(int x, int y)
        {
            if (width <= 0 || height <= 0) return new Color(0, 0, 0, 0);
            return Oku(Sar(y, height, wrapMode) * width + Sar(x, width, wrapMode));
        }

        public void SetPixels(Color[] colors)
        {
            int n = Math.Min(colors.Length, width * height);
            for (int i = 0; i < n; i++) Yaz(i, colors[i]);
        }

        public Color[] GetPixels()
        {
            var c = new Color[width * height];
            for (int i = 0; i < c.Length; i++) c[i] = Oku(i);
            return c;
        }

        public void SetPixels32(Color32[] colors)
        {
            int n = Math.Min(colors.Length, width * height);
            if (bicim == TextureFormat.RGBA32) { MemoryMarshal.AsBytes(colors.AsSpan(0, n)).CopyTo(ham); return; }
            for (int i = 0; i < n; i++) { var k = colors[i]; Yaz(i, new Color(k.r / 255f, k.g / 255f, k.b / 255f, k.a / 255f)); }
        }

        public Color32[] GetPixels32()
        {
            var c = new Color32[width * height];
            if (bicim == TextureFormat.RGBA32) { ham.AsSpan(0, c.Length * 4).CopyTo(MemoryMarshal.AsBytes(c.AsSpan())); return c; }
            for (int i = 0; i < c.Length; i++) { var k = Oku(i); c[i] = new Color32(B(k.r), B(k.g), B(k.b), B(k.a)); }
            return c;
        }

        // Ham veri dokunun biçiminde, satır 0 altta; yalnızca mip 0 tutulur.
        public void SetPixelData<T>(T[] data, int mipLevel, int sourceDataStartIndex = 0) where T : struct
        {
            // Any mip level other than 0 is dropped without effect here, whereas Unity writes the
            // data into the requested mip level.
            if (mipLevel != 0) return;
            var kaynak = MemoryMarshal.AsBytes(data.AsSpan(sourceDataStartIndex));
            kaynak.Slice(0, Math.Min(kaynak.Length, ham.Length)).CopyTo(ham);
        }

        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
            // Nothing is uploaded here: Apply only records makeNoLongerReadable in Okunamaz.
            // GetPixel, GetPixels and GetPixels32 still read afterwards, whereas Unity refuses to
            // read a texture that was made non-readable.
            if (makeNoLongerReadable) Okunamaz = true;
        }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            int w = (int)source.width, h = (int)source.height;
            // Pixels come from the HedefOku hook, not from the active render target. With no hook,
            // or a null result, the texture is left unchanged; Unity would read the screen when no
            // render target is active. recalculateMipMaps is ignored.
            var p = HedefOku?.Invoke((int)source.x, (int)source.y, w, h);
            if (p == null) return;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    SetPixel(destX + x, destY + y, p[y * w + x]);
        }

        // Çözülmüş RGBA (satır 0 üstte) resmi alır: boyut ve biçim değişir, satırlar ters çevrilir.
        internal void Yukle(int w, int h, byte[] rgbaUstten)
        {
            Kur(w, h, TextureFormat.RGBA32);
            int satir = w * 4;
            for (int y = 0; y < h; y++) Buffer.BlockCopy(rgbaUstten, (h - 1 - y) * satir, ham, y * satir, satir);
        }

        // PNG için RGBA ya da RGB baytları, satır 0 üstte.
        internal byte[] Ustten(out int bilesen)
        {
            bilesen = bicim == TextureFormat.RGB24 ? 3 : 4;
            var c = GetPixels32();
            int w = width, h = height;
            var d = new byte[w * h * bilesen];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    var k = c[y * w + x]; int o = ((h - 1 - y) * w + x) * bilesen;
                    d[o] = k.r; d[o + 1] = k.g; d[o + 2] = k.b;
                    if (bilesen == 4) d[o + 3] = k.a;
                }
            return d;
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data) => LoadImage(tex, data, false);

        /// <summary>
        /// Every decoded image is stored as RGBA32 through Yukle, whatever the file held. Unity
        /// picks the format from the file instead, for example RGB24 for a JPEG.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            if (tex == null || data == null || data.Length == 0) return false;
            ImageResult r;
            try { r = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (r == null || r.Data == null) return false;
            tex.Yukle(r.Width, r.Height, r.Data);
            if (markNonReadable) tex.Apply(true, true);
            return true;
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            var d = tex.Ustten(out int n);
            using var m = new MemoryStream();
            new ImageWriter().WritePng(d, tex.width, tex.height,
                n == 3 ? StbImageWriteSharp.ColorComponents.RedGreenBlue : StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, m);
            return m.ToArray();
        }
    }

    public enum AudioType { UNKNOWN = 0, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    // Yalnızca süre bilgisi tutulur (örnek sayısı, kanal, hız); ses verisi saklanmaz.
    public sealed class AudioClip : Object
    {
        readonly int ornek, kanal, hz;

        internal AudioClip(string ad, int ornek, int kanal, int hz)
        {
            name = ad; this.ornek = ornek; this.kanal = kanal; this.hz = hz;
        }

        public float length => hz > 0 ? (float)ornek / hz : 0f;

        /// <summary>
        /// The stream argument is ignored and no sample storage exists, so the clip only reports
        /// length. A clip that Unity creates holds lengthSamples × channels samples.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip(name, lengthSamples, channels, frequency);

        // Başlıktan örnek sayısı/kanal/hız; her iş parçacığından çağrılabilir.
        internal static bool Coz(byte[] v, AudioType tip, out int ornek, out int kanal, out int hz)
        {
            ornek = kanal = hz = 0;
            if (v == null || v.Length < 4) return false;
            if (tip == AudioType.UNKNOWN)
                tip = Imza(v, 0, "RIFF") ? AudioType.WAV : Imza(v, 0, "OggS") ? AudioType.OGGVORBIS : AudioType.MPEG;
            try
            {
                switch (tip)
                {
                    case AudioType.WAV: return Wav(v, out ornek, out kanal, out hz);
                    case AudioType.OGGVORBIS:
                        using (var r = new NVorbis.VorbisReader(new MemoryStream(v), true))
                        {
                            ornek = (int)r.TotalSamples; kanal = r.Channels; hz = r.SampleRate;
                            return hz > 0 && kanal > 0;
                        }
                    case AudioType.MPEG: return Mpeg(v, out ornek, out kanal, out hz);
                    default: return false;
                }
            }
            catch (Exception) { return false; }
        }

        static bool Imza(byte[] v, int i, string s)
        {
            if (i + s.Length > v.Length) return false;
            for (int k = 0; k < s.Length; k++) if (v[i + k] != s[k]) return false;
            return true;
        }

        static bool Wav(byte[] v, out int ornek, out int kanal, out int hz)
        {
            ornek = kanal = hz = 0;
            if (v.Length < 12 || !Imza(v, 0, "RIFF") || !Imza(v, 8, "WAVE")) return false;
            int blok = 0, i = 12;
            while (i + 8 <= v.Length)
            {
                long boy = BitConverter.ToUInt32(v, i + 4);
                int d = i + 8;
                if (Imza(v, i, "fmt ") && d + 16 <= v.Length)
                {
                    kanal = BitConverter.ToUInt16(v, d + 2);
                    hz = BitConverter.ToInt32(v, d + 4);
                    blok = BitConverter.ToUInt16(v, d + 12);
                }
                else if (Imza(v, i, "data"))
                {
                    if (blok <= 0 || hz <= 0) return false;
                    // Akış kaydı: boyut dosyadan büyükse kalan bayt kadar sayılır.
                    long kalan = v.Length - d;
                    ornek = (int)(Math.Min(boy, kalan) / blok);
                    return true;
                }
                long son = d + boy + (boy & 1);
                if (son > v.Length) break;
                i = (int)son;
            }
            return false;
        }

        static readonly int[,] Bit = {
            { 32, 64, 96, 128, 160, 192, 224, 256, 288, 320, 352, 384, 416, 448 }, // MPEG1 katman I
            { 32, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 384 },    // MPEG1 katman II
            { 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 },     // MPEG1 katman III
            { 32, 48, 56, 64, 80, 96, 112, 128, 144, 160, 176, 192, 224, 256 },    // MPEG2/2.5 katman I
            { 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 },         // MPEG2/2.5 katman II, III
        };
        static readonly int[] Hiz1 = { 44100, 48000, 32000 };

        // MP3: çerçeveler tek tek sayılır (süre = çerçeve örnekleri toplamı / hız).
        static bool Mpeg(byte[] v, out int ornek, out int kanal, out int hz)
        {
            ornek = kanal = hz = 0;
            int i = 0;
            if (Imza(v, 0, "ID3") && v.Length >= 10)
                i = 10 + ((v[6] & 127) << 21 | (v[7] & 127) << 14 | (v[8] & 127) << 7 | (v[9] & 127)) + ((v[5] & 0x10) != 0 ? 10 : 0);
            long toplam = 0;
            while (i + 4 <= v.Length)
            {
                if (v[i] != 0xFF || (v[i + 1] & 0xE0) != 0xE0) { i++; continue; }
                int ver = (v[i + 1] >> 3) & 3, kat = (v[i + 1] >> 1) & 3;
                int bi = v[i + 2] >> 4, si = (v[i + 2] >> 2) & 3, dolgu = (v[i + 2] >> 1) & 1;
                if (ver == 1 || kat == 0 || bi == 0 || bi == 15 || si == 3) { i++; continue; }
                bool m1 = ver == 3;
                int k = 4 - kat; // 1: I, 2: II, 3: III
                int br = Bit[m1 ? k - 1 : (k == 1 ? 3 : 4), bi - 1] * 1000;
                int sr = Hiz1[si] >> (m1 ? 0 : ver == 2 ? 1 : 2);
                int orn = k == 1 ? 384 : (k == 3 && !m1) ? 576 : 1152;
                int boy = k == 1 ? (12 * br / sr + dolgu) * 4 : (orn / 8) * br / sr + dolgu;
                // Yanlış eşleşmeyi ele: sonraki çerçeve de eşleşme sözcüğüyle başlamalı.
                if (i + boy + 1 < v.Length && (v[i + boy] != 0xFF || (v[i + boy + 1] & 0xE0) != 0xE0)) { i++; continue; }
                if (hz == 0) { hz = sr; kanal = (v[i + 3] >> 6) == 3 ? 1 : 2; }
                toplam += orn;
                i += boy;
            }
            ornek = (int)toplam;
            return hz > 0;
        }
    }
}
