/*
 * Builds tileable textures procedurally at runtime: a worn surface, brushed metal and wood grain,
 * each filled pixel by pixel into a Color32 array, uploaded, and then given regenerated mipmaps.
 * The first two generators also return a second, linear texture through an out parameter, with a
 * per-pixel value in its green channel. Yeni is the shared factory that every texture goes
 * through.
 */
using UnityEngine;
public static class AletDoku {
    /// <summary>
    /// The lin flag makes the data textures linear, so their channels skip sRGB conversion; the
    /// colour textures pass false.
    /// </summary>
    static Texture2D Yeni(int b, string ad, bool lin){ var t=new Texture2D(b,b,TextureFormat.RGBA32,true,lin); t.name=ad; t.wrapMode=TextureWrapMode.Repeat; t.filterMode=FilterMode.Trilinear; t.anisoLevel=8; return t; }
    public static Texture2D Asinma(int b,int tohum, out Texture2D arm){
        var rnd=new System.Random(tohum);
        float[] yig=new float[b*b];
        for(int i=0;i<420;i++){
            // Squaring-like Pow(…, 2.2) biases stroke starts toward low rows. The angle stays
            // within ±0.25 rad, turned a quarter-turn in about 20% of strokes.
            float v=(float)System.Math.Pow(rnd.NextDouble(),2.2)*b, u=(float)rnd.NextDouble()*b, ac=(float)((rnd.NextDouble()-.5)*.5+(rnd.NextDouble()<.2?Mathf.PI*.5f:0f));
            int adim=6+rnd.Next(rnd.NextDouble()<.15?120:40); float gn=.3f+(float)rnd.NextDouble()*.7f;
            // x wraps horizontally, and the double modulo handles negative u, while y clamps. The
            // sine envelope fades each stroke in and out, giving 0 at step 0 and gn at the
            // midpoint. Max keeps the deepest overlap.
            for(int s=0;s<adim;s++){ u+=Mathf.Cos(ac); v+=Mathf.Sin(ac)*.6f; int x=((int)u%b+b)%b,y=Mathf.Clamp((int)v,0,b-1); yig[y*b+x]=Mathf.Max(yig[y*b+x],gn*Mathf.Sin(s/(float)adim*Mathf.PI)); }
        }
        var tex=Yeni(b,"Asinma",false); arm=Yeni(b,"AsinmaARM",true);
        var px=new Color32[b*b]; var a2=new Color32[b*b];
        for(int y=0;y<b;y++)for(int x=0;x<b;x++){
            float uu=(float)x/b, vv=(float)y/b, n=0;
            for(int k=0;k<3;k++)n+=Mathf.Sin(uu*6.283f*(2+k*3)+k*1.7f+tohum)*Mathf.Sin(vv*9f*(k+1)+k)/(k+1);
            // Decays exponentially away from row 0: at vv=0.1 the factor falls to about 0.37.
            float iz=Mathf.Exp(-vv/.1f)*(.55f+.45f*Mathf.Clamp01(n*.5f+.5f));
            float z=yig[y*b+x];
            float h=.86f+n*.025f-iz*.32f+z*.22f;
            byte g=(byte)Mathf.Clamp(h*255f,0,255); px[y*b+x]=new Color32(g,g,g,255);
            float puruz=.34f+z*.35f+iz*.35f+n*.02f;
            a2[y*b+x]=new Color32(255,(byte)Mathf.Clamp(puruz*255,0,255),0,255);
        }
        tex.SetPixels32(px); tex.Apply(true); arm.SetPixels32(a2); arm.Apply(true);
        return tex;
    }
    public static Texture2D Metal(int b, out Texture2D arm){
        var rnd=new System.Random(11);
        var tex=Yeni(b,"Metal",false); arm=Yeni(b,"MetalARM",true);
        var cat=new float[b*b];
        // The fixed seed 11 makes every call produce the same pattern. Streaks run along one row
        // and wrap in x.
        for(int i=0;i<160;i++){ int cy=rnd.Next(b),cx=rnd.Next(b), ln=8+rnd.Next(60); float t=(float)rnd.NextDouble();
            for(int k=0;k<ln;k++) cat[cy*b+((cx+k)%b)]=Mathf.Max(cat[cy*b+((cx+k)%b)],t); }
        // One random value per row gives horizontal banding.
        var boyl=new float[b]; for(int i=0;i<b;i++) boyl[i]=(float)rnd.NextDouble();
        var px=new Color32[b*b]; var a2=new Color32[b*b];
        for(int y=0;y<b;y++)for(int x=0;x<b;x++){
            float k=boyl[y]*.06f+cat[y*b+x]*.12f;
            byte g=(byte)Mathf.Clamp((.82f+k)*255,0,255); px[y*b+x]=new Color32(g,g,g,255);
            a2[y*b+x]=new Color32(255,(byte)Mathf.Clamp((.30f+boyl[y]*.12f+cat[y*b+x]*.25f)*255,0,255),255,255);
        }
        tex.SetPixels32(px); tex.Apply(true); arm.SetPixels32(a2); arm.Apply(true);
        return tex;
    }
    public static Texture2D Ahsap(int b){
        var tex=Yeni(b,"Ahsap",false);
        var px=new Color32[b*b];
        for(int y=0;y<b;y++)for(int x=0;x<b;x++){
            float u=(float)x/b, v=(float)y/b;
            float halka=Mathf.Sin((u*14f+Mathf.PerlinNoise(u*3f,v*1.5f)*2.5f)*6.283f)*.5f+.5f;
            // Cubing thins the rings: 0.5 becomes 0.125, while peaks near 1 survive.
            halka=Mathf.Pow(halka,3f);
            float gn=.92f-halka*.22f+(Mathf.PerlinNoise(u*20f,v*40f)-.5f)*.05f;
            // gn stays below 1, so scaling it into brown cannot overflow a byte.
            px[y*b+x]=new Color32((byte)(gn*214),(byte)(gn*168),(byte)(gn*112),255);
        }
        tex.SetPixels32(px); tex.Apply(true);
        return tex;
    }
}
