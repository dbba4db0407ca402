/*
 * Pause menu overlay. Creating it freezes time and saves the previous time scale; destroying it
 * resumes iTween and restores that scale. Start waits for the menu's own intro tween to finish,
 * then saves and pauses every tween, so the menu animates in before everything stops. Restart and
 * quit close the curtains, tear down the gameplay world and the overlay, and only then run the
 * chosen game-state change. The static instance lets the Escape-key handler resume through the
 * menu that is currently open.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;

public class BPauseCallback : BUICallback
{
    private static BPauseCallback instance;
    private float oldTimeScale;
    public Image MusicImage;
    public Image SfxImage;

    protected override void Awake()
    {
        base.Awake();

        // The old value is kept so OnDestroy restores whatever scale was active instead of
        // assuming 1.
        oldTimeScale = Time.timeScale;
        Time.timeScale = 0;

        instance = this;
    }

    private IEnumerator Start()
    {
        // A muted channel shows its icon at half alpha. The last argument ignores time scale,
        // which is already zero here, so the fade still completes.
        SfxImage.CrossFadeAlpha(BAudioManager.SfxMuted ? 0.5f : 1, 0.01f, true);
        MusicImage.CrossFadeAlpha(BAudioManager.MusicMuted ? 0.5f : 1, 0.01f, true);

        // iTween removes its component when a tween completes, so this loop waits for the menu's
        // intro animation. Pausing earlier would freeze the menu halfway in.
        GameObject rig = gameObject.GetComponentInChildren<iTween>().gameObject;
        while (rig.GetComponent<iTween>() != null)
        {
            yield return null;
        }

        SaveLoadManager.Save();
        iTween.Pause();
    }

    void OnDestroy()
    {
        iTween.Resume();
        Time.timeScale = oldTimeScale;

        instance = null;
    }

    public void ToggleMuteSfx()
    {
        BAudioManager.Instance.ToggleMuteSound(AudioType.Sfx);
        SfxImage.CrossFadeAlpha(BAudioManager.SfxMuted ? 0.5f : 1, 0.01f, true);
    }

    public void ToggleMuteMusic()
    {
        BAudioManager.Instance.ToggleMuteSound(AudioType.Music);
        MusicImage.CrossFadeAlpha(BAudioManager.MusicMuted ? 0.5f : 1, 0.01f, true);
    }

    public void ResumeGame()
    {
        OverlayInstantiater.TransitionOutCurrentOverlay(false);
        BAudioManager.Instance.AdjustMusicVolume(1f);
        isPaused = false;
    }

    public void RestartGame()
    {
        StartCoroutine(curtainInAndPerform(BGameStateManager.RestartGame));
        isPaused = false;
    }

    public void QuitGame()
    {
        StartCoroutine(curtainInAndPerform(BGameStateManager.GoToTitle));
        isPaused = false;
    }

    /// <summary>
    /// Order matters: the curtains close fully before the world is cleaned up, which keeps the
    /// teardown hidden, and _action runs last, after the overlay is gone.
    /// </summary>
    private IEnumerator curtainInAndPerform(Action _action)
    {
        BAudioManager.Instance.StopMusic(1);
        BAudioManager.Instance.StopIntroMusic(1);
        BLoadingScreen loading = GameObject.FindObjectOfType<BLoadingScreen>();
        yield return StartCoroutine(loading.CloseCurtains());

        yield return StartCoroutine(BGameStateManager.CleanUpGameplayWorld());
        OverlayInstantiater.TransitionOutCurrentOverlay(true);

        BGameCenterManager.ResetEnvStreakBools();
        // Leaving a run by restart or quit counts as one use of the current boost badge.
        if (Player.CurrentBoostBadge != null)
        {
            Player.CurrentBoostBadge.DecrementUses();
        }

        _action();
    }

    public static void UnPauseFromEscapeKey()
    {
        instance.ResumeGame();
    }
}
