using UnityEngine;

/// <summary>
/// Holds one overlay prefab (revive offer, pause menu, a confirmation) and opens it on the overlay
/// stack.
/// </summary>
public class BWidgetLauncher : MonoBehaviour
{
    public GameObject WidgetPrefab;

    public void LaunchWidget()
    {
        OverlayInstantiater.Instantiate(WidgetPrefab);
    }
}
