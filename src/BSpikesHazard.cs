using System.Collections;
using UnityEngine;

/// <summary>
/// Spike pit that cycles down, rattle, extend, hold and retract, with timings scaled by difficulty.
/// </summary>
public class BSpikesHazard : BHazard
{
    public AudioClip RattleSound;
    public AudioClip ExtendSound;
    public AudioClip RetractSound;

    // Cached components
    private tk2dSpriteAnimator animator;
    private BoxCollider2D col;
    private Renderer rend;

    // Timing constants
    [SerializeField]
    private float DownTime = 2f, RattleTime = 1f, UpTime = 0.5f;

    private void Awake()
    {
        animator = GetComponent<tk2dSpriteAnimator>();
        col = GetComponent<BoxCollider2D>();
        rend = GetComponent<Renderer>();
    }

    private void Start()
    {
        // A higher SpikesDifficulty shortens every phase, e.g. 2 halves a 2-second DownTime to 1
        // second.
        DownTime /= BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.SpikesDifficulty;
        RattleTime /= BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.SpikesDifficulty;
        UpTime /= BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.SpikesDifficulty;
    }

    private void OnEnable()
    {
        StartCoroutine(LoopSpikes());
    }

    /// <summary>
    /// The collider is forced off every frame while play is not allowed, so the spikes cannot hit
    /// during that time.
    /// </summary>
    private void Update()
    {
        if (!BGameStateManager.PlayerAllowedToPlay)
        {
            col.enabled = false;
        }
    }

    private void PlaySoundIfVisible(AudioClip _sound, float _volume)
    {
        if (rend.isVisible)
        {
            BAudioManager.Instance.CreateAndPlayAudio(_sound, false, _volume, AudioType.Sfx, 0.0f);
        }
    }

    // If the game gets paused, each individual hazard is responsible for putting itself away.

    private bool checkIfShouldBail()
    {
        // Returns the spikes to a safe state: retracting if up or extending, otherwise snapping
        // down.
        if (!BGameStateManager.PlayerAllowedToPlay)
        {
            if (animator.CurrentClip != null)
            {
                if (animator.CurrentClip.name == "UpHold" || animator.CurrentClip.name == "Extend")
                {
                    PlaySoundIfVisible(RetractSound, 0.5f);
                    animator.Play("Retract");
                }
                else
                {
                    animator.Play("DownHold");
                }
            }

            col.enabled = false;

            return true;
        }

        return false;
    }

    private IEnumerator LoopSpikes()
    {
        // Waits for gameplay so the random offset and the loop start together.
        while (BGameStateManager.CurrentGameState != GameState.Gameplay)
        {
            yield return null;
        }

        // A looping subroutine should wait at the beginning for a random amount of time
        // That way, consecutive hazards are unlikely to open up at the same time.
        yield return new WaitForSeconds(Random.value);

        // We're looping, so we need to know how long the retract animation takes.
        // If we know how it will take to retract/extend, then we can delay that amount of time
        // and save CPU cycles spent wating in update checks
        float extendTime = animator.GetClipByName("Extend").frames.Length / animator.GetClipByName("Extend").fps;
        // Frame count over fps, e.g. 8 frames at 16 fps gives 0.5 seconds; the loop waits this
        // long rather than polling.
        float retractTime = animator.GetClipByName("Retract").frames.Length / animator.GetClipByName("Retract").fps;

        while (BGameStateManager.CurrentGameState == GameState.Gameplay)
        {
            // Spikes off screen do not cycle; the loop only polls each frame until they come into
            // view.
            if (BGameStateManager.CurrentGameState == GameState.Gameplay && rend.isVisible)
            {
                // In the down loop, the spike pit is invisible.
                yield return new WaitForSeconds(DownTime / 2f);
                if (checkIfShouldBail())
                {
                    // continue rechecks the state, and the loop exits when gameplay has ended.
                    continue;
                }

                // Rattle and wait
                PlaySoundIfVisible(RattleSound, 0.7f);
                animator.Play("Rattle");
                yield return new WaitForSeconds(RattleTime);
                if (checkIfShouldBail())
                {
                    continue;
                }

                // Play the extend animation while letting gravity ease us out
                PlaySoundIfVisible(ExtendSound, 0.5f);
                animator.Play("Extend");
                iTween.MoveFrom(col.gameObject, iTween.Hash("y", col.transform.position.y + 1,
                    "time", Time.fixedDeltaTime)); // To make a gravitational jump
                // Turned on only when extending, and turned off again at retract, so the spikes
                // hurt only while up.
                col.enabled = true;

                // Send it to the top
                iTween.MoveTo(gameObject,
                    iTween.Hash("y", 0,
                    "time", extendTime,
                    "islocal", true));

                yield return new WaitForSeconds(extendTime);
                if (checkIfShouldBail())
                {
                    continue;
                }

                // Hold at the top so the player looks twice
                animator.Play("UpHold");

                // Stink at top for a wee bit
                yield return new WaitForSeconds(UpTime);
                if (checkIfShouldBail())
                {
                    continue;
                }

                // Retract
                PlaySoundIfVisible(RetractSound, 0.5f);
                animator.Play("Retract");
                col.enabled = false;

                yield return new WaitForSeconds(retractTime);
                if (checkIfShouldBail())
                {
                    continue;
                }

                animator.Play("DownHold");

                // Optionally wait; not stricly necessary as we assume each spike is disjoint
                yield return new WaitForSeconds(DownTime / 2f);
                if (checkIfShouldBail())
                {
                    continue;
                }
            }

            // On naiveness - this polling mechanism is okay.
            // We could also make the Player script hold a static collection of the level's spikes
            // and have those spikes register their coroutines as objects in the collection that need to be stopped.
            yield return null;
        }

        // Once gameplay ends the loop restarts and waits at the top for the next round of
        // gameplay.
        StartCoroutine(LoopSpikes());
    }
}
