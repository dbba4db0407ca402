/*
 * Sets the main camera's background to a random opaque colour on each click, with red, green and
 * blue each drawn from 0 to 1. The camera is found by tag once.
 */
using UnityEngine;

public class BRandomizeCameraBackgroundColor : MonoBehaviour
{
    private Camera mainCam;

    void Awake()
    {
        mainCam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
    }

    public void RandomizeColorOnClick()
    {
        Color color = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
        mainCam.backgroundColor = color;
    }
}
