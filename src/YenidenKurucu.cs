/*
 * Skips its first Update, then on the second creates a new Oyun object, unloads unused assets and
 * destroys itself.
 */
using UnityEngine;

public class YenidenKurucu : MonoBehaviour
{
    int kare;

    void Update()
    {
        if (++kare < 2) return;

        new GameObject("Oyun").AddComponent<Oyun>();

        Resources.UnloadUnusedAssets();
        Destroy(gameObject);
    }
}
