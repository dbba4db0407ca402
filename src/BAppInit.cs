using UnityEngine;

public class BAppInit : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Requests a 60 fps cap for the whole app.
        Application.targetFrameRate = 60;
    }
}
