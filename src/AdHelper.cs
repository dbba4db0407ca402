/*
 * Hides the whole scene while an ad plays and brings it back afterwards. DisableRendering takes a
 * snapshot of every Renderer, Canvas, coin pickup and light blinker that is enabled at that
 * moment, stores them in static arrays and disables them. EnableRendering re-enables only those
 * objects, skipping any destroyed in between, and then clears the arrays. Calls must pair up: a
 * second DisableRendering before EnableRendering rebuilds the snapshot from what is still enabled,
 * so objects hidden by the first call would be left out.
 */
using System.Linq;
using UnityEngine;

public static class AdHelper
{
    /// <summary>
    /// The four arrays are the snapshot shared by both methods; null means nothing is waiting to be
    /// restored.
    /// </summary>
    private static Renderer[] AllRenderers;
    private static Canvas[] AllCanvas;
    private static BCoinPickup[] AllCoins;
    private static BLightsBlinker[] AllLights;

    public static void DisableRendering()
    {
        // Only objects found enabled here are restored, so ones hidden before the ad stay hidden and
        // ones created during the ad keep whatever state they were given.
        AllRenderers = Object.FindObjectsOfType<Renderer>().Where(r => r.enabled).ToArray();
        AllCanvas = Object.FindObjectsOfType<Canvas>().Where(c => c.enabled).ToArray();
        AllCoins = Object.FindObjectsOfType<BCoinPickup>().Where(c => c.enabled).ToArray();
        AllLights = Object.FindObjectsOfType<BLightsBlinker>().Where(l => l.enabled).ToArray();

        for (int i = 0; i < AllRenderers.Length; i++)
        {
            AllRenderers[i].enabled = false;
        }

        for (int i = 0; i < AllCanvas.Length; i++)
        {
            AllCanvas[i].enabled = false;
        }

        for (int i = 0; i < AllCoins.Length; i++)
        {
            AllCoins[i].enabled = false;
        }

        for (int i = 0; i < AllLights.Length; i++)
        {
            AllLights[i].enabled = false;
        }
    }

    public static void EnableRendering()
    {
        // Checking only AllRenderers is enough because all four arrays are assigned together in
        // DisableRendering and cleared together below.
        if (AllRenderers == null)
        {
            return;
        }

        for (int i = 0; i < AllRenderers.Length; i++)
        {
            // Unity's overloaded null check is true for objects destroyed while the ad was
            // showing, so those are skipped rather than throwing.
            if (AllRenderers[i] != null)
            {
                AllRenderers[i].enabled = true;
            }
        }

        for (int i = 0; i < AllCanvas.Length; i++)
        {
            if (AllCanvas[i] != null)
            {
                AllCanvas[i].enabled = true;
            }
        }

        for (int i = 0; i < AllCoins.Length; i++)
        {
            if (AllCoins[i] != null)
            {
                AllCoins[i].enabled = true;
            }
        }

        for (int i = 0; i < AllLights.Length; i++)
        {
            if (AllLights[i] != null)
            {
                AllLights[i].enabled = true;
            }
        }

        // Clearing turns a repeated call into a no-op and drops the references to the snapshotted
        // objects.
        AllRenderers = null;
        AllCanvas = null;
        AllCoins = null;
        AllLights = null;
    }
}
