/* Stand-in for the seven user32.dll window calls in src/Ayarlar.cs, built as user32.dll.so
   (the first name .NET's DllImport("user32.dll") probes on Linux) by UnityEngine.csproj.
   Tek bir pencerenin durumunu tutar: tutamaç 1, stil, konum ve dış boy (Windows'taki gibi).
   Çerçeve (WS_CAPTION ya da WS_THICKFRAME varken): yanlarda ve altta 8 px, üstte 31 px.
   Stil değişince dış boy kalır, istemci alanı değişir (Windows'taki gibi).
   Ek: void pencere_boyut(int w, int h) — ev sahibi (Screen) pencerenin istemci boyunu verir;
   öğrenmek için GetClientRect(GetActiveWindow(), ...) yeter. */
#include <stdint.h>

#define GWL_STYLE (-16)
#define WS_CAPTION 0x00C00000u
#define WS_THICKFRAME 0x00040000u
#define WS_OVERLAPPEDWINDOW 0x00CF0000u
#define WS_VISIBLE 0x10000000u
#define SWP_NOSIZE 0x1u
#define SWP_NOMOVE 0x2u
#define KENAR 8
#define UST 31

typedef struct { int32_t L, T, R, B; } RECT;

static const intptr_t PENCERE = 1;
static intptr_t stil = WS_OVERLAPPEDWINDOW | WS_VISIBLE;
static int x, y, w = 1080 + 2 * KENAR, h = 1920 + UST + KENAR;   /* dış boy */

static int cerceveli(uintptr_t s) { return (s & (WS_CAPTION | WS_THICKFRAME)) != 0; }

intptr_t GetActiveWindow(void) { return PENCERE; }

intptr_t GetWindowLongPtrW(intptr_t p, int32_t i)
{
    return p == PENCERE && i == GWL_STYLE ? stil : 0;
}

intptr_t SetWindowLongPtrW(intptr_t p, int32_t i, intptr_t v)
{
    if (p != PENCERE || i != GWL_STYLE) return 0;
    intptr_t eski = stil;
    stil = v;
    return eski;
}

int32_t SetWindowPos(intptr_t p, intptr_t sonra, int32_t px, int32_t py, int32_t pw, int32_t ph, uint32_t f)
{
    if (p != PENCERE) return 0;
    if (!(f & SWP_NOMOVE)) { x = px; y = py; }
    if (!(f & SWP_NOSIZE)) { w = pw; h = ph; }
    return 1;
}

int32_t AdjustWindowRect(RECT *r, uint32_t s, int32_t menu)
{
    if (!r) return 0;
    if (cerceveli(s)) { r->L -= KENAR; r->T -= UST; r->R += KENAR; r->B += KENAR; }
    return 1;
}

int32_t GetClientRect(intptr_t p, RECT *r)
{
    if (p != PENCERE || !r) return 0;
    int c = cerceveli((uintptr_t)stil);
    int cw = w - (c ? 2 * KENAR : 0), ch = h - (c ? UST + KENAR : 0);
    r->L = 0; r->T = 0; r->R = cw > 0 ? cw : 0; r->B = ch > 0 ? ch : 0;
    return 1;
}

int32_t IsIconic(intptr_t p) { return 0; }

/* Ek: istemci boyu verilir, dış boy o anki stilin çerçevesiyle bulunur. */
void pencere_boyut(int32_t pw, int32_t ph)
{
    int c = cerceveli((uintptr_t)stil);
    w = pw + (c ? 2 * KENAR : 0);
    h = ph + (c ? UST + KENAR : 0);
}
