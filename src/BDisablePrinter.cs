/*
 * Logs this object's name whenever it is disabled or destroyed.
 */
using UnityEngine;

public class BDisablePrinter : MonoBehaviour {
    void OnDestroy()
    {
        Debug.Log(name + " is being destroyed");
    }

    void OnDisable()
    {
        Debug.Log(name + " is being disabled");
    }
}
