/*
 * Runs delayed actions on a MonoBehaviour held in the scene. Awake stores the most recently woken
 * instance in Instance, OnDestroy clears it, and WaitAndPerform starts its coroutine on that
 * instance. When no instance is alive, the request is dropped and the action never runs.
 */
using System;
using System.Collections;
using UnityEngine;

public class BCoroutine : MonoBehaviour
{
    public static BCoroutine Instance { get; set; } // Follows singleton pattern so other classes may reference this manager script.

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public static IEnumerator WaitForRealSecondsImpl(float time)
    {
        float startTime = Time.realtimeSinceStartup;
        // Measures unscaled real time, so the wait still ends while Time.timeScale is zero.
        while (Time.realtimeSinceStartup - startTime < time)
            yield return 1;
    }

    public static void WaitAndPerform(Action _action, float _delay)
    {
        if(Instance != null)
        {
            Instance.StartCoroutine(waitAndPerform(_action, _delay));
        }
    }

    static IEnumerator waitAndPerform(Action _action, float _delay)
    {
        // A negative delay waits exactly one frame, while a zero delay still goes through
        // WaitForSeconds.
        if(_delay < 0)
        {
            yield return null;
        }
        else
        {
            yield return new WaitForSeconds(_delay);
        }
        _action();
    }
}
