/*
 * Quit confirmation dialog. Confirming saves and exits the application; dismissing closes the
 * overlay, and the flag makes repeated taps start only one transition.
 */
using UnityEngine;

public class BQuitConfirmCallback : BUICallback
{
    private bool didDismiss;

    public void QuitForReal()
    {
        SaveLoadManager.Save();
        Application.Quit();
    }

    public void DismissDialog()
    {
        if (!didDismiss)
        {
            didDismiss = true;
            OverlayInstantiater.TransitionOutCurrentOverlay(false);
        }
    }
}
