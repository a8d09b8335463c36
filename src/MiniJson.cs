/*
 * Parses JSON text by recursive descent into Dictionary, List, string, double, bool and null
 * values. Deger dispatches on the first non-space character, and MetinOku reads quoted strings.
 * Metin, Bool and Sayi then read typed fields from a parsed object, falling back when a key is
 * missing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

// Küçük bir JSON okuyucu.
public static class MiniJson
{
    /// <summary>
    /// Any exception while parsing yields null, and so does a top-level value that is not an
    /// object.
    /// </summary>
    public static Dictionary<string, object> Nesne(string s)
    {
        try
        {
            var i = 0;
            return Deger(s, ref i) as Dictionary<string, object>;
        }
        catch (Exception) { return null; }
    }

    public static string Metin(Dictionary<string, object> d, string k)
    {
        if (d == null || !d.TryGetValue(k, out var v) || v == null) return "";
        // Numbers are stored as double, so they are formatted with the invariant culture: 5 gives
        // "5" and 2.5 gives "2.5".
        return v is string s ? s : (v is double dbl ? dbl.ToString(CultureInfo.InvariantCulture) : v.ToString());
    }

    public static bool Bool(Dictionary<string, object> d, string k)
        => d != null && d.TryGetValue(k, out var v) && v is bool b && b;

    public static double Sayi(Dictionary<string, object> d, string k, double v)
    {
        if (d == null || !d.TryGetValue(k, out var o)) return v;
        if (o is double dd) return dd;
        // Numeric strings are accepted as well, so "3.5" and 3.5 both give 3.5; anything else
        // returns the supplied default v.
        return o is string s && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var dbl) ? dbl : v;
    }

    static void Bosluk(string s, ref int i)
    {
        while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
    }

    /// <summary>
    /// Each call leaves i just past the value it read, and objects and arrays call back into this
    /// method for each member.
    /// </summary>
    static object Deger(string s, ref int i)
    {
        Bosluk(s, ref i);
        switch (s[i])
        {
            case '{':
            {
                var d = new Dictionary<string, object>();
                i++; Bosluk(s, ref i);
                if (s[i] == '}') { i++; return d; }
                for (;;)
                {
                    Bosluk(s, ref i);
                    var k = MetinOku(s, ref i);
                    // Steps over the colon without checking which character it is.
                    Bosluk(s, ref i); i++; // :
                    d[k] = Deger(s, ref i);
                    Bosluk(s, ref i);
                    if (s[i] == ',') { i++; continue; }
                    break;
                }
                // Steps over the closing brace after the last member.
                i++;
                return d;
            }
            case '[':
            {
                var l = new List<object>();
                i++; Bosluk(s, ref i);
                if (s[i] == ']') { i++; return l; }
                for (;;)
                {
                    l.Add(Deger(s, ref i));
                    Bosluk(s, ref i);
                    if (s[i] == ',') { i++; continue; }
                    break;
                }
                i++;
                return l;
            }
            case '"': return MetinOku(s, ref i);
            default:
                if (s.Substring(i).StartsWith("true")) { i += 4; return true; }
                if (s.Substring(i).StartsWith("false")) { i += 5; return false; }
                if (s.Substring(i).StartsWith("null")) { i += 4; return null; }
                var bas = i;
                while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
                return double.Parse(s.Substring(bas, i - bas), CultureInfo.InvariantCulture);
        }
    }

    static string MetinOku(string s, ref int i)
    {
        var b = new StringBuilder();
        i++; // açılış tırnağı
        while (s[i] != '"')
        {
            var c = s[i++];
            if (c == '\\')
            {
                var k = s[i++];
                switch (k)
                {
                    case 'n': b.Append('\n'); break;
                    case 't': b.Append('\t'); break;
                    case 'r': b.Append('\r'); break;
                    case 'b': b.Append('\b'); break;
                    case 'f': b.Append('\f'); break;
                    case 'u': b.Append((char)Convert.ToInt32(s.Substring(i, 4), 16)); i += 4; break;
                    // Any other escaped character is appended as itself, which covers quote,
                    // backslash and slash.
                    default: b.Append(k); break; // \" \\ \/
                }
            }
            else b.Append(c);
        }
        i++; // kapanış tırnağı
        return b.ToString();
    }
}
