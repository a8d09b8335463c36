/*
 * Checks a typed code against a prefix-plus-tail format and returns the normalized form through
 * the out parameter even when the check fails.
 */
using UnityEngine;

public static class SunucuBaglanti
{
    public const string KOD_ONEKI = "KR-";
    public const string TUM_ONEKI = "TO-";

    public static bool KodBicimiGecerli(string kod, out string duzgun)
    {
        // Example: " kr- 12 a" becomes "KR-12A".
        duzgun = (kod ?? "").Trim().Replace(" ", "").ToUpperInvariant();

        string onek = duzgun.StartsWith(KOD_ONEKI) ? KOD_ONEKI : duzgun.StartsWith(TUM_ONEKI) ? TUM_ONEKI : null;
        if (onek == null || duzgun.Length <= onek.Length) return false;

        for (int i = onek.Length; i < duzgun.Length; i++)
        {
            char c = duzgun[i];
            if ((c < 'A' || c > 'Z') && (c < '0' || c > '9') && c != '-') return false;
        }
        return true;
    }
}
