// Host: does the Unity player's part. Loads the game's assembly, runs its [RuntimeInitializeOnLoadMethod]
// methods (BeforeSceneLoad first), then runs frames until Application.Quit(). When standard input is a
// terminal, its keys go to Keyboard.current.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.InputSystem;

static class Program
{
    // Terminal tuş bırakmayı bildirmez: yürüme tuşları otomatik tekrarın arasını kapatacak kadar basılı tutulur.
    const float YURUME_SURESI = 0.6f;
    static readonly ConcurrentQueue<Key> gelen = new ConcurrentQueue<Key>();
    static readonly Dictionary<Key, float> basili = new Dictionary<Key, float>();

    static int Main()
    {
        Oynatici.Kur(AppContext.BaseDirectory);
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; Application.Quit(); };
        Oynatici.Baslat(Assembly.Load("Assembly-CSharp"));
        // Hediye listesi penceresi tuş almaz: aynı terminaldeki oyunun tuşlarını çalmasın.
        if (!Console.IsInputRedirected && Array.IndexOf(Environment.GetCommandLineArgs(), "-hediyeListesi") < 0)
            new Thread(Oku) { IsBackground = true }.Start();
        Oynatici.Calistir(Tuslar);
        return 0;
    }

    static void Oku()
    {
        while (true)
        {
            Key k = Cevir(Console.ReadKey(true));
            if (k != Key.None) gelen.Enqueue(k);
        }
    }

    static void Tuslar()
    {
        var kb = Keyboard.current;
        foreach (var k in new List<Key>(basili.Keys))
            if (Time.unscaledTime >= basili[k]) { kb.Birak(k); basili.Remove(k); }
        while (gelen.TryDequeue(out var k))
        {
            bool yurume = k == Key.W || k == Key.A || k == Key.S || k == Key.D;
            if (!basili.ContainsKey(k)) kb.Bas(k);
            // Diğer tuşlar bir kare basılı kalır.
            basili[k] = Time.unscaledTime + (yurume ? YURUME_SURESI : 0f);
        }
    }

    static Key Cevir(ConsoleKeyInfo i)
    {
        switch (i.Key)
        {
            case ConsoleKey.Enter: return Key.Enter;
            case ConsoleKey.Escape: return Key.Escape;
            case ConsoleKey.UpArrow: return Key.UpArrow;
            case ConsoleKey.DownArrow: return Key.DownArrow;
            case ConsoleKey.LeftArrow: return Key.LeftArrow;
            case ConsoleKey.RightArrow: return Key.RightArrow;
            case ConsoleKey.Spacebar: return Key.Space;
        }
        if (i.Key >= ConsoleKey.A && i.Key <= ConsoleKey.Z) return Enum.Parse<Key>(i.Key.ToString());
        if (i.Key >= ConsoleKey.D0 && i.Key <= ConsoleKey.D9) return Enum.Parse<Key>("Digit" + (i.Key - ConsoleKey.D0));
        return Key.None;
    }
}
