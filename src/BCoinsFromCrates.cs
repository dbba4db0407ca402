/*
 * Spawns a handful of pooled coins at this object's position, scatters them, flies each to the
 * on-screen coin counter, then adds to the coin count and returns the coin to the pool.
 * LoadResources must have run before any instance starts, since Start draws from Pool; each coin
 * runs its own animateCoin coroutine, staggered by a delay that grows per coin.
 */
using UnityEngine;

public class BCoinsFromCrates : MonoBehaviour
{
    private static GameObject prefab;

    private const int lowCoinPotential = 1;
    private const int highCoinPotential = 5;
    private const float staggerDelayIncrement = 0.03f;

    private static GameObject coinHud;
    private static AudioClip coinSound;

    public static ObjectPool Pool { get; private set; }

    private static void init(GameObject _instance, GameObject _mimic)
    {
        // The pool is handed this to copy _mimic's local scale onto _instance.
        _instance.transform.localScale = _mimic.transform.localScale;
    }


    public static void LoadResources()
    {
        // Repeat calls keep the first pool and prefab.
        if (Pool == null)
        {
            prefab = Resources.Load<GameObject>(@"Prefabs/Pickups/Coin_Static");
            Pool = new ObjectPool(() => Instantiate(prefab), init);
        }
    }


    private void Start()
    {
        if (!coinHud)
        {
            coinHud = GameObject.FindGameObjectWithTag("CoinHUD");   
        }
        
        if (!coinSound)
        {
            coinSound = Resources.Load<AudioClip>(@"Audio/sfx_coinpickup");
        }
        
        // With int arguments Random.Range excludes the upper bound, so 1 to 4 coins appear.
        float numCoins = Random.Range(lowCoinPotential, highCoinPotential);

        for (int i = 0; i < numCoins; i++)
        {
            GameObject coin = Pool.Acquire(prefab);
            coin.transform.position = transform.position;
            coin.transform.parent = transform;

            StartCoroutine(animateCoin(coin));

            // Each coroutine has already read staggerDelay at its first wait, so the coins wait
            // 0.3, 0.33, 0.36 and 0.39 s.
            staggerDelay += staggerDelayIncrement;
        }

        // Three seconds outlasts every coin's run: the fourth coin finishes after about 0.39 +
        // 0.51 s.
        Destroy(gameObject, 3f);
    }

    private float staggerDelay = 0.3f;

    private System.Collections.IEnumerator animateCoin(GameObject _coin)
    {
        // scale up from zero
        iTween.ScaleFrom(_coin, iTween.Hash
        (       "scale", Vector3.zero,
                "time", 0.3f,
                "easetype", iTween.EaseType.easeOutBack
        ));

        // move somewhere random on top of the box
        Vector3 newPos = _coin.transform.position + new Vector3(Random.Range(-175, 175), Random.Range(-175, 175), 0);
        iTween.MoveTo(_coin, iTween.Hash
        (       "position", newPos,
                "time", 0.3f,
                "easetype", iTween.EaseType.easeOutBack
        ));

        yield return new WaitForSeconds(staggerDelay);

        // shrink down a bit in preperation
        iTween.ScaleTo(_coin, iTween.Hash
        (       "scale", new Vector3(0.8f, 0.8f, 0.8f),
                "time", 0.5f,
                "easetype", iTween.EaseType.easeInQuad
        ));

        // move to hud
        StartCoroutine(moveCoinToHUD(_coin));

        // Slightly longer than the 0.5 s flight, so the coin arrives before it is counted and
        // released.
        yield return new WaitForSeconds(0.51f);

        // increment counter
        Player.CoinCount++;
        Pool.Release(_coin);

        // play sfx:
        BAudioManager.Instance.CreateAndPlayAudio(coinSound, false);
    }

    private System.Collections.IEnumerator moveCoinToHUD(GameObject _coin)
    {
        float timer = 0;
        Vector3 originalPos = _coin.transform.position;
        while (timer <= 0.5f)
        {
            // The HUD's position is read as screen coordinates and converted each frame, so the
            // target follows camera movement.
            Vector3 newPos = easeInQuad(originalPos, Camera.main.ScreenToWorldPoint(coinHud.transform.position), timer / 0.5f);
            _coin.transform.position = new Vector3(newPos.x, newPos.y, _coin.transform.position.z);

            timer += Time.deltaTime;
            yield return null;
        }
    }

    // Taken from iTween's easing plugin
    private Vector3 easeInQuad(Vector3 start, Vector3 end, float value)
    {
        // Quadratic ease-in: at value 0.5 the result is a quarter of the way from start to end.
        end -= start;
        return end * value * value + start;
    }
}
