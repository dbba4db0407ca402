using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The stack of open overlays (menus and dialogs), newest on top. An overlay's panel is its first
/// child, or the overlay itself when it has none; the panel scales in when the overlay opens and
/// out when it leaves. Both run in real time, because the pause menu stops game time while it is
/// open.
/// </summary>
public static class OverlayInstantiater
{
    /// <summary>
    /// Seconds an overlay takes to leave; callers wait this long for it to be gone.
    /// </summary>
    public const float TransitionOutTime = 0.3f;
    private const float transitionInTime = 0.3f;

    private static readonly List<GameObject> stack = new List<GameObject>();

    /// <summary>
    /// Creates the overlay on top of the stack. Its Awake runs inside Instantiate, so a pause menu
    /// has already stopped time when the intro tween starts; the intro therefore ignores the time
    /// scale (BPauseCallback waits for it to finish before pausing every tween).
    /// </summary>
    public static GameObject Instantiate(GameObject _prefab)
    {
        GameObject overlay = Object.Instantiate(_prefab);
        stack.Add(overlay);

        iTween.ScaleFrom(panelOf(overlay), iTween.Hash(
            "scale", Vector3.zero,
            "time", transitionInTime,
            "easetype", iTween.EaseType.easeOutBack,
            "ignoretimescale", true));

        return overlay;
    }

    /// <summary>
    /// Takes the top overlay off the stack at once, so a second call dismisses the one below it.
    /// Immediate removal is for overlays already hidden behind the curtains; otherwise the panel
    /// scales out and is removed after TransitionOutTime real seconds.
    /// </summary>
    public static void TransitionOutCurrentOverlay(bool _immediate)
    {
        GameObject overlay = pop();
        if (overlay == null)
        {
            return;
        }

        GameObject panel = panelOf(overlay);
        // The revive offer goes on after it is dismissed (it plays the revive effects, then
        // destroys itself), so only its panel is removed. Every other overlay goes as a whole,
        // which is what ends a pause menu: its OnDestroy restores time.
        GameObject toRemove = overlay;
        if (overlay.GetComponent<BReviveCallback>() != null)
        {
            toRemove = panel != overlay ? panel : null;
        }

        if (_immediate)
        {
            if (toRemove != null)
            {
                Object.Destroy(toRemove);
            }
            return;
        }

        // A leaving panel takes no more taps, so a double tap cannot dismiss the overlay below.
        foreach (Selectable button in panel.GetComponentsInChildren<Selectable>())
        {
            button.interactable = false;
        }

        iTween.ScaleTo(panel, iTween.Hash(
            "scale", Vector3.zero,
            "time", TransitionOutTime,
            "easetype", iTween.EaseType.easeInBack,
            "ignoretimescale", true));

        if (toRemove == null)
        {
            return;
        }

        // The removal waits on a script of the overlay itself, never on the tween (tweens are
        // paused under the pause menu and the iTween component leaves when done).
        MonoBehaviour runner = overlay.GetComponentsInChildren<MonoBehaviour>().First(b => !(b is iTween));
        runner.StartCoroutine(removeAfterTransition(toRemove));
    }

    /// <summary>
    /// Destroys every overlay still open and forgets them.
    /// </summary>
    public static void ClearStack()
    {
        foreach (GameObject overlay in stack)
        {
            if (overlay != null)
            {
                Object.Destroy(overlay);
            }
        }
        stack.Clear();
    }

    /// <summary>
    /// Overlays destroyed some other way (a scene load, their own Destroy) are skipped.
    /// </summary>
    private static GameObject pop()
    {
        while (stack.Count > 0)
        {
            GameObject top = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            if (top != null)
            {
                return top;
            }
        }
        return null;
    }

    private static GameObject panelOf(GameObject _overlay)
    {
        return _overlay.transform.childCount > 0 ? _overlay.transform.GetChild(0).gameObject : _overlay;
    }

    private static IEnumerator removeAfterTransition(GameObject _target)
    {
        yield return BCoroutine.WaitForRealSecondsImpl(TransitionOutTime);
        Object.Destroy(_target);
    }
}
