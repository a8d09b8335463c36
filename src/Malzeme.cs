/*
 * Finds the custom YK shaders by name and builds materials on them. Yukle must run first, because
 * every factory passes one of the static shader fields to new Material; a missing shader is only
 * logged. Pbr pulls base, normal and ARM textures through Doku, while Duz, Parlak and Parca set
 * only colour, glow or particle parameters.
 */
using UnityEngine;

/// <summary>YK malzemelerini Resources'tan kur: dokulu PBR/kar/zemin + ışık/gök/parçacık shader'ları.</summary>
public static class Malzeme
{
    public static Shader Lit, KarS, Zemin, Agac, Isik, Gok, Parcacik;
    public static void Yukle()
    {
        Lit = Shader.Find("YK/Lit"); KarS = Shader.Find("YK/Kar"); Zemin = Shader.Find("YK/Zemin");
        Agac = Shader.Find("YK/Agac"); Isik = Shader.Find("YK/Isik"); Gok = Shader.Find("YK/Gok"); Parcacik = Shader.Find("YK/Parcacik");
        if (!Lit || !KarS || !Zemin || !Agac || !Isik || !Gok || !Parcacik) Debug.LogError("YK shader bulunamadi");
    }
    public static Texture2D Doku(string id, string tur, string coz)
    {
        // Example: Doku("tas", "diff", "1k") loads Indirilen/tas/tas_diff_1k. A missing texture is
        // logged, and null is returned and still assigned by Pbr.
        Texture2D t = Resources.Load<Texture2D>("Indirilen/" + id + "/" + id + "_" + tur + "_" + coz);
        if (!t) Debug.LogError("Doku yok: " + id + " " + tur);
        return t;
    }
    public static Material Pbr(string id, string coz, float doseme, bool dunyaUV, Color renk, float metal = 0)
    {
        Material m = new Material(Lit); m.name = id;
        m.SetTexture("_BaseMap", Doku(id, "diff", coz));
        m.SetTexture("_BumpMap", Doku(id, "nor_gl", coz));
        m.SetTexture("_ARMMap", Doku(id, "arm", coz)); m.SetFloat("_ARM", 1);
        m.SetFloat("_Metal", metal);
        m.SetFloat("_DunyaUV", dunyaUV ? 1 : 0); m.SetFloat("_Doseme", doseme);
        m.SetColor("_Color", renk);
        return m;
    }
    public static Material Duz(Color renk, float parlak, float metal = 0, float karUst = 0)
    {
        Material m = new Material(Lit); m.name = "Duz";
        m.SetColor("_Color", renk); m.SetFloat("_Smooth", parlak); m.SetFloat("_Metal", metal); m.SetFloat("_KarUst", karUst);
        return m;
    }
    /// <summary>Parlayan malzeme (YK/Isik): renk, tür, pırıltı ve taban parlaklığı shader'a aktarılır; doku verilirse _BaseMap olur.</summary>
    public static Material Parlak(Color hdr, int tur, float piril = 0, Texture doku = null, float taban = .04f)
    {
        Material m = new Material(Isik); m.name = "Parlak";
        m.SetColor("_Color", hdr); m.SetFloat("_Tur", tur); m.SetFloat("_Piril", piril); m.SetFloat("_Taban", taban);
        if (doku) m.SetTexture("_BaseMap", doku);
        return m;
    }
    public static Material Parca(Texture doku, Color renk, bool toplamali, float yumusak, float isik = 0)
    {
        Material m = new Material(Parcacik); m.name = "Parcacik"; m.SetTexture("_BaseMap", doku); m.SetColor("_Color", renk);
        // Blend values follow Unity's BlendMode: One/One gives additive blending, while
        // SrcAlpha/OneMinusSrcAlpha gives ordinary alpha blending.
        m.SetFloat("_SrcBlend", toplamali ? 1 : 5); m.SetFloat("_DstBlend", toplamali ? 1 : 10); m.SetFloat("_Yumusak", yumusak); m.SetFloat("_Isik", isik);
        // 3000 is Unity's Transparent queue, so particles draw after opaque geometry.
        m.renderQueue = 3000; return m;
    }
}
