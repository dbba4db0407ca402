using System.Collections;
using UnityEngine;

/// <summary>
/// The portal's spinner: appears over the player, spins for SpinTime seconds, then picks the next
/// environment and goes away. BInputManager waits SpinTime before the crane comes.
/// </summary>
public class BSpinner : MonoBehaviour
{
    public float SpinTime = 2f;

    private const float turns = 4f;

    public IEnumerator SpinAndDecide()
    {
        // The prefab's own position is its offset from the player.
        transform.position += Player.PlayerBlock.TransformHandle.position;

        iTween.RotateBy(gameObject, iTween.Hash("z", turns, "time", SpinTime, "easetype", iTween.EaseType.easeOutCubic));

        yield return new WaitForSeconds(SpinTime);

        EnvironmentManager.SwitchToNextEnvironment();
        Destroy(gameObject);
    }
}
