using System.Collections;
using UnityEngine;

/// <summary>
/// The curtain loading screen: two curtains that meet in the middle to hide scene and world swaps.
/// Each curtain's position as built is its closed position; open, it sits a screen width further
/// out. Moves run in real time, since the pause menu closes the curtains while time is stopped.
/// The object stays active when open, because callers find it with FindObjectOfType.
/// </summary>
public class BLoadingScreen : MonoBehaviour
{
    public Transform LeftCurtain;
    public Transform RightCurtain;
    /// <summary>
    /// Open at start (menu scenes) or shut (the gameplay scene, opened once the world is loaded).
    /// </summary>
    public bool StartOpen;

    private const float curtainTime = 0.5f;

    private Vector3 leftClosedPos;
    private Vector3 rightClosedPos;
    /// <summary>
    /// 0 is fully open, 1 fully shut.
    /// </summary>
    private float closedAmount;
    private int moveId;

    void Awake()
    {
        leftClosedPos = LeftCurtain.localPosition;
        rightClosedPos = RightCurtain.localPosition;
        closedAmount = StartOpen ? 0f : 1f;
        placeCurtains();
    }

    public IEnumerator CloseCurtains()
    {
        return moveCurtains(1f);
    }

    public IEnumerator OpenCurtains()
    {
        return moveCurtains(0f);
    }

    /// <summary>
    /// Ends once the curtains reach the target; a later move takes over and ends this one. A move
    /// that starts part of the way there takes that part of the full time.
    /// </summary>
    private IEnumerator moveCurtains(float _target)
    {
        int id = ++moveId;
        float from = closedAmount;
        float duration = curtainTime * Mathf.Abs(_target - from);
        float startTime = Time.realtimeSinceStartup;

        float t = 0f;
        while (t < 1f)
        {
            if (id != moveId)
            {
                yield break;
            }

            t = duration > 0f ? Mathf.Clamp01((Time.realtimeSinceStartup - startTime) / duration) : 1f;
            // Smoothstep: the curtains ease in and out of each move.
            closedAmount = Mathf.Lerp(from, _target, t * t * (3f - 2f * t));
            placeCurtains();

            if (t < 1f)
            {
                yield return null;
            }
        }
    }

    private void placeCurtains()
    {
        float offset = (1f - closedAmount) * Screen.width;
        LeftCurtain.localPosition = leftClosedPos - new Vector3(offset, 0f, 0f);
        RightCurtain.localPosition = rightClosedPos + new Vector3(offset, 0f, 0f);
    }
}
