using UnityEngine;

/// <summary>
/// While present on the player, hazards and falling off screen do not end the run. It is added
/// after a revive and when a hit breaks the shield, and removes itself after a short time.
/// </summary>
public class BInvulnerable : MonoBehaviour
{
    private const float duration = 2f;

    private void Awake()
    {
        Destroy(this, duration);
    }
}
