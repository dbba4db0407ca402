/*
 * Drives the scene from loading into play. Awake sets the Loading state; waitForLoad polls until
 * isLoading is false, then fills the door, portal, crate-coin and pickup pools in turn, opens the
 * curtains and runs the crane intro that lowers the player into view. Outside the tutorial the
 * state becomes Countdown before the crane, so the countdown spawns mid-intro; in the tutorial the
 * state becomes Tutorial afterwards and waitForTutorial spawns the countdown once the state later
 * reaches Countdown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class BGameplayLoading : MonoBehaviour
{
    public static bool isLoading = true;
    public GameObject CountdownPrefab;
    public BLoadingScreen LoadingScreenImpl;
    public GameObject CraneObject;

    void Awake()
    {
        BGameStateManager.CurrentGameState = GameState.Loading;
    }

    private void Start()
    {
        StartCoroutine(waitForLoad());

        // The tutorial always starts in grass, so the override is set before switching
        // environments.
        if (ChunkGenerator.GenerateTutorial)
        {
            EnvironmentManager.ForceNextEnvironment = GameEnvironment.Grass;
        }

        EnvironmentManager.SwitchToNextEnvironment();
    }

    IEnumerator waitForLoad()
    {
        while (true)
        {
            if (!isLoading)
            {
                DoorBlock.LoadResources();
                yield return StartCoroutine(DoorBlock.DoorPool.Fill(3, 3));

                PortalBlock.LoadResources();
                yield return StartCoroutine(PortalBlock.PortalPool.Fill(3, 3));

                BCoinsFromCrates.LoadResources();
                yield return StartCoroutine(BCoinsFromCrates.Pool.Fill(5, 5));

                BPickup.LoadResources();
                BPickup.Pool.Fill(15);

                // open curtains 
                StartCoroutine(LoadingScreenImpl.OpenCurtains());

                // outside the tutorial, go straight to the countdown
                if (!ChunkGenerator.GenerateTutorial)
                {
                    // Must precede bringInPlayerWithCrane, which spawns the countdown only when it
                    // sees this state.
                    BGameStateManager.CurrentGameState = GameState.Countdown;
                }

                yield return StartCoroutine(bringInPlayerWithCrane());

                // In tutorial cases, as long as the opening cinematic
                // is over, then begin the tutorial
                if (ChunkGenerator.GenerateTutorial)
                {
                    BGameStateManager.CurrentGameState = GameState.Tutorial;
                }

                // calls the countdown in tutorial
                // mode once the tutorial sequence begins
                if (ChunkGenerator.GenerateTutorial)
                    StartCoroutine(waitForTutorial());

                // exit loop
                break;
            }

            yield return null;
        }
    }

    IEnumerator bringInPlayerWithCrane()
    {
        GameObject crane = CraneObject;
        crane.SetActive(true); 
        var craneAnimator = crane.GetComponent<Animator>();
        craneAnimator.SetTrigger("ClampTrigger");

        var playerGO = Player.PlayerBlock.PlayerGameObject;
        var rend = playerGO.GetComponent<MeshRenderer>();
        // The player stays hidden for the half-second clamp animation, then reappears once the
        // crane is attached.
        rend.enabled = false;

        // get shield render if we must (danger close it could be null)
        var shieldGO = GameObject.FindGameObjectWithTag("Shield");
        MeshRenderer shieldRend = null;
        // The shield renderer is touched only when the player has children and a Shield-tagged
        // object exists.
        if (playerGO.transform.childCount > 0 && shieldGO != null)
        {
            shieldRend = shieldGO.GetComponent<MeshRenderer>();
            shieldRend.enabled = false;
        }

        yield return new WaitForSeconds(0.5f);

        // Saved before reparenting so the crane can return to its slot under the camera.
        Vector3 oldCamLocal = crane.transform.localPosition;
        // Parenting to the player makes the crane ride down with it during the drop.
        crane.transform.SetParent(Player.PlayerBlock.TransformHandle);
        crane.transform.localPosition = Vector3.zero;

        rend.enabled = true;
        if (shieldRend)
        {
            shieldRend.enabled = true;
        }

        if (BGameStateManager.CurrentGameState == GameState.Countdown)
        {
            Instantiate(CountdownPrefab);
        }

        // drop down from the top
        iTween.MoveFrom(Player.PlayerBlock.TransformHandle.gameObject, iTween.Hash
        (
        "position", PlayerBlock.PlayerToWorldSpace(0, 12),
        "time", 2f,
        "easeType", iTween.EaseType.easeOutExpo
        ));

        yield return new WaitForSeconds(2f);

        // move the boy back up, parent to camera
        craneAnimator.SetTrigger("UnclampTrigger");
        yield return new WaitForSeconds(.25f);

        // The crane's world position at release becomes the MoveFrom start, so it eases from the
        // player back to its camera slot.
        Vector3 cranePos = crane.transform.position;
        crane.transform.SetParent(Camera.main.transform);
        crane.transform.localPosition = oldCamLocal;

        iTween.MoveFrom(crane, iTween.Hash(
            "x", cranePos.x,
            "y", cranePos.y,
            "time", 1f,
            "easeType", iTween.EaseType.easeInBack
            ));

        

        yield return new WaitForSeconds(1f);

        crane.SetActive(false);

        // Restored again after the tween so the next activation starts from the camera slot.
        crane.transform.localPosition = oldCamLocal;

    }

    IEnumerator waitForTutorial()
    {
        while (true)
        {
            // The countdown is spawned once, on the first frame the state reads Countdown.
            if (BGameStateManager.CurrentGameState == GameState.Countdown)
            {
                Instantiate(CountdownPrefab);
                break;
            }

            yield return null;
        }
    }
}
