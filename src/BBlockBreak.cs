using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

/// <summary>
/// Represents a motion of a block which not only moves, but has a brief moment of
/// movement and visual shaking before breaking
/// </summary>
public class BBlockBreak : MonoBehaviour
{
    /// <summary>
    /// A boolean flag representing whether this break motion ought to 
    /// be interrupted before breaking
    /// </summary>
    private bool interrupt = false;

    /// <summary>
    /// The <see cref="BreakPacket"/> associated with this 
    /// break motion
    /// </summary>
    private BreakPacket breakPacket;

    /// <summary>
    /// Tells the break motion logic to begin the motion on the block
    /// </summary>
    /// <param name="_target">The <see cref="GameObject"/> to break</param>
    /// <param name="_breakPacket">The motion's <see cref="BreakPacket"/></param>
    public static void SetBlockToBreak(Transform _target, BreakPacket _breakPacket)
    {
        // Only one break motion may run per block; a second request while one exists is dropped,
        // and its packet and callbacks are never used.
        if (!_target.GetComponent<BBlockBreak>())
        {
            var breakMotion = _target.gameObject.AddComponent<BBlockBreak>();
            breakMotion.breakPacket = _breakPacket;
        }
    }

    /// <summary>
    /// Tells this <see cref="BBlockBreak"/> to interrupt
    /// </summary>
    public void AttemptInterrupt()
    {
        interrupt = true;
    }

    private void Start()
    {
        StartCoroutine(doBreak());
    }

    /// <summary>
    /// Runs in two halves of the packet time: the first half waits (and can be cancelled), then the
    /// break happens, then the second half lets the effects play. OnMotionEnded fires even when
    /// interrupted.
    /// </summary>
    private IEnumerator doBreak()
    {
        float timer = 0;
        BreakableBlock targetBlock = breakPacket.Target;
        float time = breakPacket.Time;

        // call before routine
        if (breakPacket.OnMotionStarted != null)
            breakPacket.OnMotionStarted.Invoke();

        bool didTime = true;
        // With a Time of 1, the break lands at 0.5 seconds and the coroutine ends at about 1
        // second.
        while (timer < time / 2)
        {
            if (interrupt || !BGameStateManager.PlayerAllowedToPlay)
            {
                didTime = false;
                break;
            }

            yield return null;
            timer += Time.deltaTime;
        }

        // Re-checks interrupt because a request made during the last frame of the wait would
        // otherwise be missed.
        if (didTime && !interrupt)
        {
            // break block
            targetBlock.Break();

            // shake the block if it didn't break
            if (false == targetBlock.IsBroken)
            {
                BAudioManager.Instance.PlayRandomCrystalBreakSFX();

                GameObject pfx = PfxPoolManager.GetCrystalPfx();
                pfx.transform.position = targetBlock.TransformHandle.position;

                Vector3 shakeAmount = Vector3.right * 0.2F * GameplayCameraSettings.BlockSize;
                Vector3 rotateAmount = Vector3.forward * 20.0f;
                // The shake fills the remaining half of the motion so it ends with the coroutine.
                float shakeTime = time / 2.0f;

                iTween.ShakePosition(targetBlock.TransformHandle.gameObject, shakeAmount, shakeTime);
                iTween.ShakeRotation(targetBlock.TransformHandle.gameObject, rotateAmount, shakeTime);
            }
            else
            {
                if (targetBlock is CrateBlock)
                {
                    GameObject pfx = PfxPoolManager.GetCratePfx();
                    pfx.transform.position = targetBlock.TransformHandle.position
                                           + new Vector3(0, GameplayCameraSettings.BlockSize * .6f, 0);

                    BAudioManager.Instance.PlayCrateBreakSFX();

                    var coinsFromCratesGO = new GameObject("CoinsFromCrates instance");
                    coinsFromCratesGO.transform.position = targetBlock.TransformHandle.position;
                    coinsFromCratesGO.AddComponent<BCoinsFromCrates>();
                }
                else
                {
                    GameObject pfx = PfxPoolManager.GetBreakPfx();
                    pfx.transform.position = targetBlock.TransformHandle.position
                                           + new Vector3(0, GameplayCameraSettings.BlockSize * .6f, 0);

                    BAudioManager.Instance.PlayRandomBlockBreakSFX();
                }


                Action<Block, int> moveDown = (Block block, int offset) =>
                {
                    // save position
                    Vector3 oldPos = block.TransformHandle.position;

                    // move down
                    World.Instance.MoveBlockDown(block);

                    // ease down from the old position
                    iTween.MoveFrom(block.TransformHandle.gameObject, iTween.Hash(
                            "position", oldPos,
                            "time", time / 4,
                            "delay", offset * 0.05f,
                            "easeType", iTween.EaseType.easeInQuad
                        ));
                };


                BCameraShake.Instance.MediumShake();

                World world = World.Instance;

                // Blocks above are collected before removal, since the lookup starts from the
                // target block while it is still in the world.
                var chunk = world.GetAllBlocksAbove(targetBlock);

                world.RemoveBlock(targetBlock);

                // Falling blocks are staggered by 0.05 seconds per index, so index 3 starts 0.15
                // seconds after the first.
                int i = 0;
                for (; i < chunk.Count; i++)
                {
                    var block = chunk[i];
                    moveDown(block, i);

                    if (block is TraversableBlock)
                    {
                        // Stops after the first traversable block; the index moves past it so the
                        // block above can be checked next.
                        i += 1;
                        break;
                    }
                }

                if (i < chunk.Count)
                {
                    // after the for loop, theres possibly an extra block above the hole with collision
                    // (for example an enterable block or a crate)

                    var extraBlock = chunk[i];

                    // Only a block with collision directly above the stopping point follows it
                    // down; anything else higher stays put.
                    if (extraBlock != null && (extraBlock is PickupBlock || extraBlock is EnterableBlock || extraBlock is ElevatorBlock))
                    {

                        moveDown(extraBlock, i);
                    }
                }
            }

            // wait extra time to make sure the player had time to bask in the glory
            while (timer < time)
            {
                if (!BGameStateManager.PlayerAllowedToPlay)
                {
                    break;
                }
                yield return null;
                timer += Time.deltaTime;
            }
        }

        // call after routine
        if (breakPacket.OnMotionEnded != null)
            breakPacket.OnMotionEnded.Invoke();

        // Removes only this component, so a later break on the same block can add a fresh one.
        Destroy(this);
    }
}
