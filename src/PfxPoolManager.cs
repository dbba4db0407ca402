using UnityEngine;

/// <summary>
/// Pools of the current environment's break, crate and crystal effects, loaded from
/// Resources/Prefabs/Effects/Environments/&lt;env&gt;/. Each effect fades out with BFadeOutOverAnim,
/// which hands it back to the pool it came from.
/// </summary>
public static class PfxPoolManager
{
    private const int poolSize = 5;

    private static ObjectPool breakPool;
    private static ObjectPool cratePool;
    private static ObjectPool crystalPool;

    public static GameObject GetBreakPfx() { return acquire(breakPool); }

    public static GameObject GetCratePfx() { return acquire(cratePool); }

    public static GameObject GetCrystalPfx() { return acquire(crystalPool); }

    /// <summary>
    /// Makes fresh pools for the current environment, so a new world never shows the old one's
    /// effects; effects still fading go back to the pool they came from.
    /// </summary>
    public static void FillPoolForCurrent()
    {
        string folder = "Prefabs/Effects/Environments/" + EnvironmentManager.CurrentEnvironment + "/";

        breakPool = createPool(Resources.Load<GameObject>(folder + "BreakPfx"));
        cratePool = createPool(Resources.Load<GameObject>(folder + "CratePfx"));
        crystalPool = createPool(Resources.Load<GameObject>(folder + "CrystalPfx"));
    }

    private static ObjectPool createPool(GameObject _prefab)
    {
        ObjectPool pool = new ObjectPool(() => Object.Instantiate(_prefab));
        pool.Fill(poolSize);
        return pool;
    }

    private static GameObject acquire(ObjectPool _pool)
    {
        GameObject pfx = _pool.Acquire();

        // BFadeOutOverAnim clears its handle when it releases the object, so it is given again on
        // every use.
        pfx.GetComponent<BFadeOutOverAnim>().PoolHandle = _pool;
        return pfx;
    }
}
