using UnityEngine;

/// <summary>
/// While present on the player, hazards and falling off screen do not end the run. It is added
/// after a revive and when a hit breaks the shield, and removes itself after a short time; while
/// the debug flag Invulnerable is on, that time does not run.
/// </summary>
public class BInvulnerable : MonoBehaviour
{
    private const float duration = 2f;
    private float timeLeft = duration;

    private void Update()
    {
        timeLeft = BDebugCallback.Invulnerable ? duration : timeLeft - Time.deltaTime;
        if (timeLeft <= 0f)
        {
            Destroy(this);
        }
    }
}
