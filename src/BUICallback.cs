using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the screen scripts: the shared pause flag, opening the pause menu, and locking the
/// screen's buttons while an ad plays.
/// </summary>
public class BUICallback : MonoBehaviour
{
    /// <summary>
    /// True from opening the pause menu until a pause-menu action leaves it.
    /// </summary>
    public static bool isPaused = false;

    private const float pausedMusicVolume = 0.3f;

    /// <summary>
    /// The buttons DisableAllButtons turned off, so EnableAllButtons restores only those and a
    /// button the screen had disabled itself (such as a free gift still counting down) stays off.
    /// </summary>
    private List<Selectable> disabledButtons;

    protected virtual void Awake()
    {
        // Made here rather than in a field initialiser, so every live copy of a screen has its own
        // list.
        disabledButtons = new List<Selectable>();
    }

    /// <summary>
    /// A zero time scale means the pause menu is already open (the BPauseHelper rule), so a focus
    /// loss while paused does not stack a second menu. The music drops while paused;
    /// BPauseCallback.ResumeGame brings it back to full volume.
    /// </summary>
    public void OpenPauseMenu(BWidgetLauncher _launcher)
    {
        if (Mathf.Approximately(Time.timeScale, 0f))
        {
            return;
        }

        isPaused = true;
        BAudioManager.Instance.AdjustMusicVolume(pausedMusicVolume);
        _launcher.LaunchWidget();
    }

    public void DisableAllButtons()
    {
        foreach (Selectable button in GetComponentsInChildren<Selectable>())
        {
            if (button.interactable)
            {
                button.interactable = false;
                disabledButtons.Add(button);
            }
        }
    }

    /// <summary>
    /// Buttons destroyed meanwhile (a panel that has left) are skipped.
    /// </summary>
    public void EnableAllButtons()
    {
        foreach (Selectable button in disabledButtons)
        {
            if (button)
            {
                button.interactable = true;
            }
        }
        disabledButtons.Clear();
    }
}
