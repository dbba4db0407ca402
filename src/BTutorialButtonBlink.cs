/*
 * Pulses the left and then the right tutorial button image while the tutorial is generated. Start
 * destroys the object outside the tutorial. Otherwise it waits for
 * BTutorialController.CanStartBlinkingHalves and starts doBlink. doBlink fades each enabled side
 * in and out, then restarts itself until both sides are stopped or the cycle cap is passed.
 * StopBlinkLeft and StopBlinkRight clear a side only when stopBlinksOnTap is set.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BTutorialButtonBlink : MonoBehaviour
{
    public Image LeftButton;
    public Image RightButton;

    private int blinkCount;
    // this lets us quit out after blinking a few times because we only blink as many times as they take to
    // confirm they saw the tutorial once, and shouldn't be annoying after that
    private const int blinkCountCap = 5;
    private bool stopBlinksOnTap;
    private float r = 255f;
    private float g = 255f;
    private float b = 255f;
    private float a = 0.5f;
    private bool blinkLeft = true;
    private bool blinkRight = true;

    public void StopBlinkLeft()
    {
        if (stopBlinksOnTap)
        {
            blinkLeft = false;
            LeftButton.color = Color.clear;
        }
    }

    public void StopBlinkRight()
    {
        if (stopBlinksOnTap)
        {
            blinkRight = false;
            RightButton.color = Color.clear;
        }
    }

    private IEnumerator Start()
    {
        if (!ChunkGenerator.GenerateTutorial)
        {
            blinkLeft = blinkRight = false;
            Destroy(gameObject);
        }

        while (!BTutorialController.CanStartBlinkingHalves)
        {
            yield return null;
        }

        StartCoroutine(doBlink());
    }

    private IEnumerator doBlink()
    {
        // blinkCount is checked before it is incremented, so cycles run with counts 0 through 5
        // and the call after the sixth cycle destroys the object. stopBlinksOnTap lifts the cap.
        if ((!blinkLeft && !blinkRight) || (blinkCount > blinkCountCap && !stopBlinksOnTap))
        {
            Destroy(gameObject);

            yield break;
        }

        float time = 0;

        // blink the left
        if (blinkLeft)
        {
            // t = 2 * time / 0.5 reaches 1 at 0.25 s, so each fade takes a quarter second; at time
            // 0.1, t is 0.4 and alpha is 0.2.
            while (time < (0.25f))
            {
                LeftButton.color = Color.Lerp(
                    new Color(r, g, b, 0),
                    new Color(r, g, b, a),
                    (2 * time / 0.5f));

                yield return null;
                time += Time.deltaTime;
            }
            time = 0;
            while (time < (0.25f))
            {
                LeftButton.color = Color.Lerp(
                    new Color(r, g, b, a),
                    new Color(r, g, b, 0),
                    (2 * time / 0.5f));

                yield return null;
                time += Time.deltaTime;
            }
            // A full cycle with both sides takes 0.25 + 0.25 + 0.3 seconds per side, 1.6 seconds
            // of scaled time in all.
            yield return new WaitForSeconds(0.3f);
        }

        // blink the right after
        if (blinkRight)
        {
            time = 0;
            while (time < (0.25f))
            {
                RightButton.color = Color.Lerp(
                    new Color(r, g, b, 0),
                    new Color(r, g, b, a),
                    (2 * time / 0.5f));

                yield return null;
                time += Time.deltaTime;
            }
            time = 0;
            while (time < (0.25f))
            {
                RightButton.color = Color.Lerp(
                    new Color(r, g, b, a),
                    new Color(r, g, b, 0),
                    (2 * time / 0.5f));

                yield return null;
                time += Time.deltaTime;
            }
            yield return new WaitForSeconds(0.3f);
        }
        blinkCount++;

        // Each cycle runs as a fresh coroutine, and this one ends right after.
        StartCoroutine(doBlink());
        yield break;
    }
}
