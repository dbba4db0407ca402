/*
 * Base for hazard spawners. RestartSpawning starts a loop that calls the overridable spawnHazard
 * during Gameplay, then waits a random scaled-time interval before restarting itself.
 * StopHazardAndCleanUp ends that loop after a real-time delay and destroys the helper objects. The
 * static Reset clears the shared horizontal spawner levels and destroys helpers on every spawner
 * in the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class BHazardSpawner : MonoBehaviour
{
    public float MinSpawnTime = 3f;
    public float MaxSpawnTime = 6f;

    protected static LinkedList<uint> horizontalSpawners = new LinkedList<uint>();
    protected List<GameObject> helperAssets = new List<GameObject>();

    public static void Reset()
    {
        horizontalSpawners.Clear();

        BHazardSpawner[] spawners = FindObjectsOfType<BHazardSpawner>();

        foreach (BHazardSpawner spawner in spawners)
        {
            foreach (GameObject helper in spawner.helperAssets)
            {
                Destroy(helper);
            }
        }
    }

    public void StopHazardAndCleanUp(float _delay = 0f)
    {
        StartCoroutine(waitDelayAndPause(_delay));
    }

    public virtual void RestartSpawning()
    {
        StartCoroutine(waitDelayAndSpawn());
    }

    protected virtual void spawnHazard()
    {
    }

    protected virtual IEnumerator waitDelayAndSpawn()
    {
        if (Player.PlayerBlock != null && !World.InSpecial && BGameStateManager.CurrentGameState == GameState.Gameplay)
        {
            spawnHazard();
        }

        yield return new WaitForSeconds(Random.Range(MinSpawnTime, MaxSpawnTime));

        // Each round starts a new coroutine, so every RestartSpawning call adds an independent
        // loop.
        StartCoroutine(waitDelayAndSpawn());
    }

    protected static bool canSpawnHazard(uint _blockLevel)
    {
        // An empty list counts as level 0. With a last entry of 10, level 12 passes and 11 fails.
        uint latestBlockY = horizontalSpawners.Count > 0 ? horizontalSpawners.Last.Value : 0;

        return _blockLevel > latestBlockY + 1;
    }

    private IEnumerator waitDelayAndPause(float _delay)
    {
        yield return StartCoroutine(BCoroutine.WaitForRealSecondsImpl(_delay));

        foreach (GameObject helper in helperAssets)
        {
            Destroy(helper);
        }

        helperAssets.Clear();

        // Also stops the spawn loop started by RestartSpawning.
        StopAllCoroutines();
    }
}
