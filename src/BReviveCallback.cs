/*
 * Revive offer dialog. Accepting hides the scene, locks the back button and the buttons, mutes
 * audio and requests an ad. OnAdWatched undoes those steps, closes the overlay, re-enables the
 * buttons after the overlay transition and plays the revive effect before gameplay resumes.
 * Declining closes the curtains and sets the game-over state. clickedYesButton and justGaveReward
 * let each path run at most once per dialog.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Analytics;

public class BReviveCallback : BUICallback
{
    public GameObject revivePfx;
    public AudioClip reviveSfx;
    public AudioClip[] AnnouncerReviveVOClips;

    private bool clickedYesButton;
    private bool justGaveReward;

    public void LaunchAd()
    {
        if (!clickedYesButton)
        {
            if (!Player.HasSeenFirstReviveOpp)
            {
                Player.HasSeenFirstReviveOpp = true;
            }

            AdHelper.DisableRendering();

            BPauseHelper.FreezeBackButton = true;
            clickedYesButton = true;
            // The revive counter is reset as soon as the offer is accepted, before the ad result
            // is known.
            BGameStateManager.ResetRoundsSinceLastReviveOpportunity();

            BAudioManager.Instance.ForceMuteForAds(true);
            DisableAllButtons();
            Analytics.CustomEvent("Freewheel_Ad_Type", new System.Collections.Generic.Dictionary<string, object>() { { "type", "Revive" } });
            FreeWheelController.instance.RequestPrerollAd();
        }
    }

    public void OnAdWatched()
    {
        if (!justGaveReward)
        {
            AdHelper.EnableRendering();

            BPauseHelper.FreezeBackButton = false;
            justGaveReward = true;
            BAudioManager.Instance.ForceMuteForAds(false);

            OverlayInstantiater.TransitionOutCurrentOverlay(false);
            // Buttons come back only after the overlay's transition time, so they cannot be
            // pressed while it animates out.
            StartCoroutine(waitAndPerform(EnableAllButtons, OverlayInstantiater.TransitionOutTime));

            StartCoroutine(waitForEffects());
        }
    }

    public void DismissDialog()
    {
        StartCoroutine(closeCurtainsAndDismissDialog());
    }

    private IEnumerator closeCurtainsAndDismissDialog()
    {
        BLoadingScreen loading = GameObject.FindObjectOfType<BLoadingScreen>();
        yield return StartCoroutine(loading.CloseCurtains());

        OverlayInstantiater.TransitionOutCurrentOverlay(true);

        BGameStateManager.CurrentGameState = GameState.GameOver;
        Destroy(gameObject, 2f);
    }

    private IEnumerator waitForEffects()
    {
        // Timeline after the ad: the effect and sound play at 0.7 s, the gameplay state resumes at
        // 0.8 s, an announcer line plays at 1.2 s, and the dialog is destroyed 2 s after that.
        yield return new WaitForSeconds(0.7f);

        // The effect spawns 70 units above the player block and is parented to it, so it follows
        // the player.
        GameObject pfx = Instantiate(revivePfx, new Vector3(Player.PlayerBlock.TransformHandle.position.x, Player.PlayerBlock.TransformHandle.position.y + 70f, Player.PlayerBlock.TransformHandle.position.z), Quaternion.identity);
        pfx.transform.parent = Player.PlayerBlock.TransformHandle;
        BAudioManager.Instance.CreateAndPlayAudio(reviveSfx, false, 1f, AudioType.Sfx, 0);

        yield return new WaitForSeconds(0.1f);

        BGameStateManager.CurrentGameState = GameState.Gameplay;

        yield return new WaitForSeconds(0.4f);
        // Integer Random.Range excludes the maximum, so any index from 0 to Length − 1 can be
        // picked.
        BAudioManager.Instance.CreateAndPlayAudio(AnnouncerReviveVOClips[UnityEngine.Random.Range(0, AnnouncerReviveVOClips.Length)], false, 1f, AudioType.Sfx, 0);

        Destroy(gameObject, 2f);
    }

    private IEnumerator waitForFakeAdTime()
    {
        yield return new WaitForSeconds(1f);
        FreeWheelController.instance.OnFreeWheelMessage("SHOW_ENDED");
    }

    private IEnumerator waitAndPerform(System.Action _action, float _time)
    {
        yield return BCoroutine.WaitForRealSecondsImpl(_time);
        _action();
    }
}
