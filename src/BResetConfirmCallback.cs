/*
 * Reset-data confirmation dialog. Confirming overwrites both save stores with default values, then
 * closes the curtains, clears the whole overlay stack and returns to the title. Dismissing only
 * closes this overlay.
 */
using UnityEngine;
using System.Collections;

public class BResetConfirmCallback : BUICallback
{
    public void ResetDataForReal()
    {
        SaveLoadManager.SaveDefaultValues();
        GameCenterSaveLoadManager.SaveDefaultValues();

        StartCoroutine(closerCurtainsAndGotoTitle());
    }

    private IEnumerator closerCurtainsAndGotoTitle()
    {
        BAudioManager.Instance.StopMusic(1);
        BLoadingScreen loading = GameObject.FindObjectOfType<BLoadingScreen>();
        yield return StartCoroutine(loading.CloseCurtains());

        OverlayInstantiater.ClearStack();
        BGameStateManager.GoToTitle();
    }

    public void DismissDialog()
    {
        OverlayInstantiater.TransitionOutCurrentOverlay(false);
    }
}
