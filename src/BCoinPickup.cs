using UnityEngine;

/// <summary>
/// Spins the world coin about its upright axis; AdHelper disables it while an ad plays.
/// </summary>
public class BCoinPickup : MonoBehaviour
{
    private const float degreesPerSecond = 180f;

    private void Update()
    {
        transform.Rotate(Vector3.up * (degreesPerSecond * Time.deltaTime));
    }
}
