/*
 * Holds an Inspector-edited curve and a context string, with no behaviour of its own.
 */
using UnityEngine;

public class BInspectorAnimationCurve : MonoBehaviour
{
    public string Context;
    public AnimationCurve Curve;
}
