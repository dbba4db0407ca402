using UnityEngine;

/// <summary>
/// Row of slime balls that turns on when the player comes within range and then sweeps sideways
/// across the screen.
/// </summary>
public class BProjectileTrainGenerator : MonoBehaviour
{
    /// <summary>
    /// Static pool shared by every train, building from the current prefab cache.
    /// </summary>
    public static ObjectPool SlimeBallPool = new ObjectPool(() => { return Instantiate(PrefabCache.CurrentCache.Slime); });

    private const int projectileCount = 30;

    private Direction direction;

    private int spacingInterval = 6;
    private float speed = 300f;

    private bool inRange;

    /// <summary>
    /// Activation distance of 8 blocks in world units.
    /// </summary>
    private float inRangeWorldSpaceDeltaY = 8 * GameplayCameraSettings.BlockSize;

    private void Start()
    {
        // Slime difficulty of 1.1 or more tightens the spacing from 6 blocks to 5; speed also
        // scales with it.
        spacingInterval = BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.SlimeDifficulty >= 1.1 ? 5 : 6;
        speed *= BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.SlimeDifficulty;

        // Our train generator needs to be on X axis to get the train in the world, but Y axis needs to be where we activate it
        transform.position = new Vector2(0, transform.position.y);

        // Make the train
        int block = (spacingInterval * -projectileCount / 2) + (spacingInterval / 2);
        for (int i = 0; i < projectileCount; i++)
        {
            makeProjectileInstance(block);
            block += spacingInterval;
        }

        // Set the train to lines from the left or the right
        if (Random.value <= 0.5f)
        {
            direction = Direction.Right;
        }
        else
        {
            direction = Direction.Left;
        }

        // Modify the pieces and disable them
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            // A scale of -1 in x mirrors the ball sprites for trains that move left.
            child.transform.localScale = new Vector3((direction == Direction.Left) ? -1 : 1, 1, 1);
            child.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        if (BGameStateManager.CurrentGameState != GameState.Gameplay)
        {
            return;
        }

        if (!inRange)
        {
            // Wait for the player to come within 8 blocks below our "hazard spawner," then activate
            if (transform.position.y < Player.PlayerBlock.TransformHandle.position.y + inRangeWorldSpaceDeltaY)
            {
                inRange = true;

                // Move us on the X over to the point where the camera is so that we track it naturally
                Vector3 newPos = transform.position;
                newPos.x = Camera.main.transform.position.x;
                transform.position = newPos;
            }
        }

        if (inRange)
        {
            // By the way, we need to set active on pieces that are within a certain distance of the player
            // because otherwise the train stays on until the last piece is done
            // hacky? Maybe - but we don't have projectile count changed per position, nor can they all expire at the same time
            int PIECECULLDISTANCE = 6 * GameplayCameraSettings.BlockSize;

            float playerX = Player.PlayerBlock.TransformHandle.position.x;

            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i);

                float projectileX = child.gameObject.transform.position.x;

                child.gameObject.SetActive((Mathf.Abs(playerX - projectileX) < PIECECULLDISTANCE));
            }

            if (BGameStateManager.CurrentGameState == GameState.Gameplay)
            {
                transform.Translate(Vector2.right * (direction == Direction.Left ? -speed : speed) * Time.deltaTime);
            }

            // Dispose of the train when we've cleared it
            if (transform.position.y + inRangeWorldSpaceDeltaY < Player.PlayerBlock.TransformHandle.position.y)
            {
                // Loop ends only if Release removes the child from this transform; otherwise the
                // same last child is released again.
                while (transform.childCount > 0)
                {
                    BProjectileTrainGenerator.SlimeBallPool.Release(transform.GetChild(transform.childCount - 1).gameObject);
                }
            }
        }
    }

    private void makeProjectileInstance(int _xPos)
    {
        GameObject go = SlimeBallPool.Acquire();
        go.transform.parent = transform;

        // Convert the block position into World Space
        Vector3 positionInWorldSpace = Block.BlockSpaceToWorldSpace(_xPos, 0);
        // Only the x of the converted position is used; y stays on the train's row.
        go.transform.localPosition = new Vector2(positionInWorldSpace.x, 0);
    }
}
