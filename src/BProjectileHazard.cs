/*
 * Hazard that destroys itself after the base hit handling runs.
 */
using UnityEngine;

public class BProjectileHazard : BHazard
{
    protected override void handleHitPlayer()
    {
        base.handleHitPlayer();
        Destroy(gameObject);
    }
}
