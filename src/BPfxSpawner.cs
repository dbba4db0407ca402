/*
 * Sets the Space environment, fills the prefab cache and then the effect pools, and spawns one
 * pooled effect for each ticked inspector box.
 */
using UnityEngine;
using System.Collections;

public class BPfxSpawner : MonoBehaviour
{
    public bool SpawnBreak;
    public bool SpawnCrate;
    public bool SpawnCrystal;

    IEnumerator Start()
    {
        EnvironmentManager.CurrentEnvironment = GameEnvironment.Space;
        yield return StartCoroutine(PrefabCache.FillCache());
        PfxPoolManager.FillPoolForCurrent();
    }

    private void Update()
    {
        if (SpawnBreak)
        {
            // Each flag resets itself, so one tick spawns exactly one effect.
            SpawnBreak = false;
            PfxPoolManager.GetBreakPfx();
        }

        if (SpawnCrate)
        {
            SpawnCrate = false;
            PfxPoolManager.GetCratePfx();
        }

        if (SpawnCrystal)
        {
            SpawnCrystal = false;
            PfxPoolManager.GetCrystalPfx();
        }
    }
}
