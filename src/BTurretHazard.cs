using System.Collections;
using UnityEngine;

/// <summary>
/// Turret that shows a telegraph cloud, then fires a beam whose collider does damage, with timings
/// scaled by difficulty.
/// </summary>
public class BTurretHazard : BHazard
{
    public GameObject Beam;
    public GameObject Cloud;

    public AudioClip TelegraphSound;
    public AudioClip ActiveSound;
    public AudioClip CooldownSound;

    // Cached components
    private Renderer rend;
    private const float scaleTime = .5f;
    private BoxCollider2D col;

    // Timing constants
    [SerializeField]
    private float downTime = 3f, cloudTime = 1f, beamTime = 1.5f;
    /// <summary>
    /// Stops the cycle, scales the parts away, and disables the object once the scale tween of
    /// scaleTime has ended.
    /// </summary>
    public void InterruptAndDisable()
    {
        StopAllCoroutines();
        BCoroutine.WaitAndPerform(doBail, -1f);
        BCoroutine.WaitAndPerform(() => { gameObject.SetActive(false); }, scaleTime + Time.deltaTime);
    }

    private void Awake()
    {
        col = GetComponent<BoxCollider2D>();
        rend = GetComponent<Renderer>();
    }

    private IEnumerator Start()
    {
        turnOffBeam();
        turnOffClouds();
        // Difficulty scaling comes 0.1 seconds after start, so the first wait in the loop can
        // still use unscaled values.
        yield return new WaitForSeconds(.1f);
        downTime /= BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.TurretDifficulty;
        cloudTime /= BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.TurretDifficulty;
        beamTime /= BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.TurretDifficulty;
    }

    private void OnEnable()
    {
        StartCoroutine(LoopTurretBeam());
    }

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

    private void turnOffClouds()
    {
        Cloud.SetActive(false);
        Cloud.transform.localScale = new Vector3(1, 0, 1);
    }

    private void turnOffBeam()
    {
        Beam.SetActive(false);
        Beam.transform.localScale = new Vector3(1, 0, 1);
    }

    private void doBail()
    {
        // The cloud is scaled to full and then hidden by its completion callback, while the beam
        // shrinks to zero.
        iTween.ScaleTo(Cloud, iTween.Hash("y", 1f, "time", scaleTime, "oncomplete", "turnOffClouds", "oncompletetarget", gameObject));
        iTween.ScaleTo(Beam, iTween.Hash("y", 0f, "time", scaleTime, "oncomplete", "turnOffBeam", "oncompletetarget", gameObject));

        col.enabled = false;
    }

    private bool checkIfShouldBail()
    {
        if (!BGameStateManager.PlayerAllowedToPlay)
        {
            doBail();

            return true;
        }

        return false;
    }

    private IEnumerator LoopTurretBeam()
    {
        // A looping subroutine should wait at the beginning for a random amount of time
        // That way, consecutive hazards are unlikely to open up at the same time.
        float delay = Random.Range(0f, 0.3f);
        yield return new WaitForSeconds(delay);

        while (true)
        {
            if (BGameStateManager.CurrentGameState == GameState.Gameplay && rend.isVisible)
            {
                // Each cycle resets the beam, cloud and collider so a bailed cycle begins from the
                // off state.
                turnOffBeam();
                turnOffClouds();
                col.enabled = false;
                yield return new WaitForSeconds(downTime / 2f);

                if (checkIfShouldBail())
                {
                    continue;
                }

                PlaySoundIfVisible(TelegraphSound, 1f);

                // Telegraph for a bit
                Cloud.SetActive(true);
                iTween.ScaleTo(Cloud, iTween.Hash("y", 1f, "time", scaleTime));

                yield return new WaitForSeconds(cloudTime);

                if (checkIfShouldBail())
                {
                    continue;
                }

                PlaySoundIfVisible(ActiveSound, 0.7f);

                // Activate the beam
                Beam.SetActive(true);
                // When the beam reaches full size its completion callback hides the cloud.
                iTween.ScaleTo(Beam, iTween.Hash("y", 1f, "time", scaleTime, "oncomplete", "turnOffClouds", "oncompletetarget", gameObject));
                // The collider waits a quarter of the scale time so the beam is partly grown
                // before it can hit.
                yield return new WaitForSeconds(scaleTime / 4f);

                iTween.MoveFrom(col.gameObject, iTween.Hash("y", col.transform.position.y + 1,
                    "time", Time.fixedDeltaTime)); // To make a gravitational jump
                col.enabled = true;

                yield return new WaitForSeconds(beamTime);

                if (checkIfShouldBail())
                {
                    continue;
                }

                PlaySoundIfVisible(CooldownSound, 0.7f);

                // Dissipate the beam
                iTween.ScaleTo(Beam, iTween.Hash("y", 0f, "time", scaleTime, "oncomplete", "turnOffBeam", "oncompletetarget", gameObject));
                // Damage stops as soon as the dissipation begins, not when it finishes.
                col.enabled = false;

                // Optionally wait; not stricly necessary as we assume each turret is disjoint
                yield return new WaitForSeconds(downTime / 2f);

                if (checkIfShouldBail())
                {
                    continue;
                }
            }

            // On naiveness - this polling mechanism is okay.
            // We could also make the Player script hold a static collection of the level's turrets
            // and have those turrets register their coroutines as objects in the collection that need to be stopped.
            yield return null;
        }
    }
}
