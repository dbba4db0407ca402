using System.Collections;
using UnityEngine;

/// <summary>
/// The block prefabs of one environment, loaded from Resources/Prefabs/Environments/&lt;env&gt;/,
/// plus the environment's music and ambience. FillCache swaps CurrentCache only once every prefab
/// is loaded, so blocks of the old world keep a complete cache until then.
/// </summary>
public class PrefabCache
{
    public static PrefabCache CurrentCache { get; private set; }

    public static AudioClip CurrentSong { get; private set; }
    public static AudioClip CurrentIntro { get; private set; }
    public static AudioClip CurrentAmbience { get; private set; }

    private GameEnvironment environment;

    public GameObject Normal1, Normal2, Normal3, Normal4, Normal5, Normal6;
    public GameObject Top1, Top2, Top3;
    public GameObject Crate1, Crate2;
    public GameObject Crystal2Hit, Crystal3Hit;
    public GameObject Floating;
    public GameObject Spike, Turret, Slime;
    public GameObject ElevatorIdle, ElevatorBase, ElevatorMid, ElevatorTop;

    /// <summary>
    /// Loads the current environment's prefabs, a group per frame; does nothing when the cache
    /// already holds that environment.
    /// </summary>
    public static IEnumerator FillCache()
    {
        GameEnvironment env = EnvironmentManager.CurrentEnvironment;

        if (CurrentCache != null && CurrentCache.environment == env)
        {
            yield break;
        }

        string folder = "Prefabs/Environments/" + env + "/";
        PrefabCache cache = new PrefabCache();
        cache.environment = env;

        cache.Normal1 = Resources.Load<GameObject>(folder + "Normal1");
        cache.Normal2 = Resources.Load<GameObject>(folder + "Normal2");
        cache.Normal3 = Resources.Load<GameObject>(folder + "Normal3");
        cache.Normal4 = Resources.Load<GameObject>(folder + "Normal4");
        cache.Normal5 = Resources.Load<GameObject>(folder + "Normal5");
        cache.Normal6 = Resources.Load<GameObject>(folder + "Normal6");
        yield return null;

        cache.Top1 = Resources.Load<GameObject>(folder + "Top1");
        cache.Top2 = Resources.Load<GameObject>(folder + "Top2");
        cache.Top3 = Resources.Load<GameObject>(folder + "Top3");
        cache.Crate1 = Resources.Load<GameObject>(folder + "Crate1");
        cache.Crate2 = Resources.Load<GameObject>(folder + "Crate2");
        cache.Crystal2Hit = Resources.Load<GameObject>(folder + "Crystal2Hit");
        cache.Crystal3Hit = Resources.Load<GameObject>(folder + "Crystal3Hit");
        cache.Floating = Resources.Load<GameObject>(folder + "Floating");
        yield return null;

        cache.Spike = Resources.Load<GameObject>(folder + "Spike");
        cache.Turret = Resources.Load<GameObject>(folder + "Turret");
        cache.Slime = Resources.Load<GameObject>(folder + "Slime");
        cache.ElevatorIdle = Resources.Load<GameObject>(folder + "ElevatorIdle");
        cache.ElevatorBase = Resources.Load<GameObject>(folder + "ElevatorBase");
        cache.ElevatorMid = Resources.Load<GameObject>(folder + "ElevatorMid");
        cache.ElevatorTop = Resources.Load<GameObject>(folder + "ElevatorTop");
        yield return null;

        CurrentCache = cache;
    }

    /// <summary>
    /// Loads the current environment's song, its intro and its ambience loop.
    /// </summary>
    public static void LoadAudio()
    {
        GameEnvironment env = EnvironmentManager.CurrentEnvironment;

        CurrentSong = Resources.Load<AudioClip>("Audio/Music/" + env);
        CurrentIntro = Resources.Load<AudioClip>("Audio/Music/" + env + "Intro");
        CurrentAmbience = Resources.Load<AudioClip>("Audio/Ambience/" + env);
    }

    /// <summary>
    /// Drops the cache and the clips so the next run loads its environment afresh.
    /// </summary>
    public static void ClearCache()
    {
        CurrentCache = null;
        CurrentSong = null;
        CurrentIntro = null;
        CurrentAmbience = null;
    }

    /// <summary>
    /// A random normal block between _min and _max, both included.
    /// </summary>
    public GameObject RandomNormal(int _min, int _max)
    {
        switch (Random.Range(_min, _max + 1))
        {
            case 1: return Normal1;
            case 2: return Normal2;
            case 3: return Normal3;
            case 4: return Normal4;
            case 5: return Normal5;
            default: return Normal6;
        }
    }

    /// <summary>
    /// A random top block between _min and _max, both included.
    /// </summary>
    public GameObject RandomTop(int _min, int _max)
    {
        switch (Random.Range(_min, _max + 1))
        {
            case 1: return Top1;
            case 2: return Top2;
            default: return Top3;
        }
    }
}
