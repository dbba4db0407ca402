using UnityEngine;

/// <summary>
/// Coin or key visual that bobs in place. It is collected once the player has hopped into its
/// cell and the figure has landed there: the coin or key count rises, a coin pops with a sound,
/// and the pickup leaves the world.
/// </summary>
public class BPickup : MonoBehaviour
{
    private const float bobTime = 0.6f;
    private const float popTime = 0.3f;

    private static GameObject popPrefab;
    private static AudioClip pickupSound;

    /// <summary>
    /// Pool of the coins that pop where a coin was collected.
    /// </summary>
    public static ObjectPool Pool { get; private set; }

    private BReverseLookUp lookUp;
    private bool collected;

    /// <summary>
    /// Popped coins shrink to nothing, so each reuse takes the prefab's scale again.
    /// </summary>
    private static void init(GameObject _instance, GameObject _mimic)
    {
        _instance.transform.localScale = _mimic.transform.localScale;
    }

    public static void LoadResources()
    {
        // Loads once; later calls keep the existing pool.
        if (Pool == null)
        {
            popPrefab = Resources.Load<GameObject>("Prefabs/Pickups/Coin_Static");
            pickupSound = Resources.Load<AudioClip>("Audio/sfx_coinpickup");
            Pool = new ObjectPool(() => Instantiate(popPrefab), init);
        }
    }

    private void Start()
    {
        // A visual that is already being tweened into place gets its bob from that tween's
        // "oncomplete".
        if (!GetComponent<iTween>())
        {
            StartBobAnimation();
        }
    }

    /// <summary>
    /// Public and named so iTween's "oncomplete" can restart the bob after a move.
    /// </summary>
    public void StartBobAnimation()
    {
        iTween.MoveBy(gameObject, iTween.Hash("y", 0.1f * GameplayCameraSettings.BlockSize,
                                              "time", bobTime,
                                              "easetype", iTween.EaseType.easeInOutSine,
                                              "looptype", iTween.LoopType.pingPong));
    }

    public void StopBobAnimation()
    {
        iTween.Stop(gameObject);
    }

    private void Update()
    {
        if (collected || Player.PlayerBlock == null || Player.PlayerBlock.TransformHandle == null)
        {
            return;
        }

        if (!lookUp)
        {
            lookUp = GetComponent<BReverseLookUp>();
        }

        Block block = lookUp ? lookUp.BlockRef : null;

        // The player takes the cell when the hop starts; the pickup waits until the figure has
        // nearly reached its spot in that cell.
        if (block == null || Player.PlayerBlock.x != block.x || Player.PlayerBlock.y != block.y)
        {
            return;
        }

        Vector3 offset = Player.PlayerBlock.TransformHandle.position - PlayerBlock.PlayerToWorldSpace(block.x, block.y);
        offset.z = 0f;

        if (offset.magnitude > GameplayCameraSettings.BlockSize / 4f)
        {
            return;
        }

        collected = true;

        if (block is KeyBlock)
        {
            Player.KeyCount++;
        }
        else
        {
            Player.CoinCount++;
            pop();
        }

        BAudioManager.Instance.CreateAndPlayAudio(pickupSound, false);

        // The player's hop already took the cell; removing the pickup destroys this visual.
        World.Instance.RemoveBlock(block);
    }

    private void pop()
    {
        GameObject coin = Pool.Acquire(popPrefab);
        coin.transform.position = transform.position;

        iTween.MoveBy(coin, iTween.Hash("y", 0.5f * GameplayCameraSettings.BlockSize, "time", popTime, "easetype", iTween.EaseType.easeOutQuad));
        iTween.ScaleTo(coin, iTween.Hash("scale", Vector3.zero, "time", popTime, "easetype", iTween.EaseType.easeInQuad));

        BCoroutine.WaitAndPerform(() => Pool.Release(coin), popTime);
    }
}
