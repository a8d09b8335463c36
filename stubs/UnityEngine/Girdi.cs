// Unity stand-in: the input system (Keyboard, Mouse, their controls, the UI input module).
// The state is set from outside: the host (terminal keys) and tests call Bas/Birak/Kaydir/TusBas/TusBirak.
// A press made between two frames shows as wasPressedThisFrame during
// exactly the next frame; the per-frame flags and the mouse delta are cleared at Oynatici.KareSonu.
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum Key
    {
        None,
        Space, Enter,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        Escape, LeftArrow, RightArrow, UpArrow, DownArrow,
        NumpadEnter,
    }

    // Cihazların kare sonu temizliği; ilk kullanımda bir kez KareSonu'na abone olur.
    internal static class GirdiSaati
    {
        static readonly List<System.Action> temizleyiciler = new List<System.Action>();

        static GirdiSaati() { Oynatici.KareSonu += KareBitti; }

        internal static void Kaydet(System.Action temizle) { temizleyiciler.Add(temizle); }

        static void KareBitti() { foreach (var t in temizleyiciler) t(); }

        // Testler arası (ör. Oynatici.Sifirla'dan): cihazlar atılır, ilk kullanımda boş durumla yeniden kurulur.
        internal static void Sifirla()
        {
            temizleyiciler.Clear();
            Keyboard.simdiki = null;
            Mouse.simdiki = null;
        }
    }

    public class Keyboard
    {
        internal static Keyboard simdiki;
        public static Keyboard current => simdiki ??= new Keyboard();

        readonly KeyControl[] tuslar;
        readonly ButtonControl herhangi = new ButtonControl();
        int basiliSayisi;

        Keyboard()
        {
            var degerler = (Key[])System.Enum.GetValues(typeof(Key));
            tuslar = new KeyControl[degerler.Length];
            foreach (var k in degerler) tuslar[(int)k] = new KeyControl(k);
            GirdiSaati.Kaydet(KareSonu);
        }

        public KeyControl this[Key key] => tuslar[(int)key];

        /// <summary>Tuşa basar (test/host): isPressed olur; sonraki karede wasPressedThisFrame.</summary>
        public void Bas(Key k)
        {
            if (k == Key.None || tuslar[(int)k].isPressed) return;
            tuslar[(int)k].Degis(true);
            if (++basiliSayisi == 1) herhangi.Degis(true);
        }

        /// <summary>Tuşu bırakır (test/host).</summary>
        public void Birak(Key k)
        {
            if (k == Key.None || !tuslar[(int)k].isPressed) return;
            tuslar[(int)k].Degis(false);
            if (--basiliSayisi == 0) herhangi.Degis(false);
        }

        void KareSonu()
        {
            foreach (var t in tuslar) t.KareSonu();
            herhangi.KareSonu();
        }

        public ButtonControl anyKey => herhangi;

        public KeyControl enterKey => this[Key.Enter];
        public KeyControl numpadEnterKey => this[Key.NumpadEnter];
        public KeyControl escapeKey => this[Key.Escape];
        public KeyControl upArrowKey => this[Key.UpArrow];
        public KeyControl downArrowKey => this[Key.DownArrow];
        public KeyControl leftArrowKey => this[Key.LeftArrow];
        public KeyControl rightArrowKey => this[Key.RightArrow];

        public KeyControl aKey => this[Key.A];
        public KeyControl dKey => this[Key.D];
        public KeyControl hKey => this[Key.H];
        public KeyControl sKey => this[Key.S];
        public KeyControl wKey => this[Key.W];

    }

    public class Mouse
    {
        internal static Mouse simdiki;
        public static Mouse current => simdiki ??= new Mouse();

        public Vector2Control position { get; } = new Vector2Control();
        public Vector2Control delta { get; } = new Vector2Control();
        public Vector2Control scroll { get; } = new Vector2Control();
        public ButtonControl leftButton { get; } = new ButtonControl();
        public ButtonControl rightButton { get; } = new ButtonControl();
        public ButtonControl middleButton { get; } = new ButtonControl();

        Mouse()
        {
            // İmleç ekranın ortasından başlar.
            position.deger = new Vector2(Screen.width / 2f, Screen.height / 2f);
            GirdiSaati.Kaydet(() => { delta.deger = Vector2.zero; scroll.deger = Vector2.zero;
                leftButton.KareSonu(); rightButton.KareSonu(); middleButton.KareSonu(); });
        }

        /// <summary>Fareyi oynatır (test/host): bu karenin delta'sına eklenir, konum da kayar.</summary>
        public void Kaydir(Vector2 d)
        {
            delta.deger += d;
            position.deger += d;
        }

        /// <summary>Fare tuşuna basar: 0 sol, 1 sağ, 2 orta.</summary>
        public void TusBas(int i) { Tus(i)?.Degis(true); }

        /// <summary>Fare tuşunu bırakır: 0 sol, 1 sağ, 2 orta.</summary>
        public void TusBirak(int i) { Tus(i)?.Degis(false); }

        ButtonControl Tus(int i) => i == 0 ? leftButton : i == 1 ? rightButton : i == 2 ? middleButton : null;
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        bool basili, basildi;

        public bool isPressed => basili;
        public bool wasPressedThisFrame => basildi;

        // Durum değişince bu karenin bayrağını koyar.
        internal void Degis(bool bas)
        {
            if (bas == basili) return;
            basili = bas;
            if (bas) basildi = true;
        }

        internal void KareSonu() { basildi = false; }
    }

    public class KeyControl : ButtonControl
    {
        public Key keyCode { get; }
        internal KeyControl(Key k) { keyCode = k; }
    }

    public class Vector2Control
    {
        internal Vector2 deger;
        public Vector2 ReadValue() => deger;
    }
}

namespace UnityEngine.InputSystem.UI
{
    // Girdiyi EventSystem'in kendisi okur (bkz. EventSystem.Update); bu modül yalnızca tutucu.
    public class InputSystemUIInputModule : UnityEngine.EventSystems.BaseInputModule
    {
        public void AssignDefaultActions() { }
    }
}
