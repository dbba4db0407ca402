/*
 * Blinks a set of light objects using real-time waits, so blinking continues while scaled time is
 * paused. PrizeMachine mode steps through the array in on/off pairs every 0.25 seconds; otherwise
 * every light toggles every 0.5 seconds. With PersistOnDisable, the routine runs on
 * BCoroutine.Instance from one frame after Start until this object is destroyed. Without it, the
 * routine lives on this component between OnEnable and OnDisable.
 */
using System.Collections;
using UnityEngine;

public class BLightsBlinker : MonoBehaviour
{
    public bool PrizeMachine;

    public GameObject[] LightsToBlink;

    public bool PersistOnDisable;

    private Coroutine persistRoutine;

    private IEnumerator Start()
    {
        yield return null;

        if (PersistOnDisable)
        {
            // Hosted on the shared instance so disabling this object does not stop it; the handle
            // lets OnDestroy stop it.
            persistRoutine = BCoroutine.Instance.StartCoroutine
                (PrizeMachine ? blinkLightsInARow(BCoroutine.Instance, LightsToBlink) :
                 blinkLightsAtInterval(BCoroutine.Instance, LightsToBlink));
        }
    }

    private void OnDestroy()
    {
        if (persistRoutine != null && BCoroutine.Instance != null)
        {
            BCoroutine.Instance.StopCoroutine(persistRoutine);
        }
    }

    private void OnDisable()
    {
        if (!PersistOnDisable)
        {
            StopAllCoroutines();
        }
    }

    private void OnEnable()
    {
        if (!PersistOnDisable)
        {
            StartCoroutine(PrizeMachine ? blinkLightsInARow(this, LightsToBlink) : blinkLightsAtInterval(this, LightsToBlink));
        }
    }

    private static IEnumerator blinkLightsInARow(MonoBehaviour _instance, GameObject[] _lightsToBlink)
    {
        while (true)
        {
            // Needs an even array length because each step reads index i + 1. With six lights, the
            // step for i = 2 turns light 2 off and light 3 on, and sets pairs (0,1) and (4,5) the
            // other way.
            for (int i = 0; i < _lightsToBlink.Length; i += 2)
            {
                _lightsToBlink[i].SetActive(false);
                _lightsToBlink[i + 1].SetActive(true);

                for (int a = 0; a < _lightsToBlink.Length; a += 2)
                {
                    if (i != a)
                    {
                        _lightsToBlink[a].SetActive(true);
                        _lightsToBlink[a + 1].SetActive(false);
                    }
                }

                yield return _instance.StartCoroutine(BCoroutine.WaitForRealSecondsImpl(0.25f));
            }
        }
    }

    // Replacement for Invoke;
    // Invoke uses Time.time which can be paused when the game state is set to Paused.
    private static IEnumerator blinkLightsAtInterval(MonoBehaviour _instance, GameObject[] LightsToBlink)
    {
        while (true)
        {
            foreach (GameObject go in LightsToBlink)
            {
                go.SetActive(!go.activeSelf);
            }

            yield return _instance.StartCoroutine(BCoroutine.WaitForRealSecondsImpl(0.5f));
        }
    }
}
