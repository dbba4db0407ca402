using UnityEngine;

/// <summary>
/// Singleton controller for Camera Shaking
/// </summary>
public class BCameraShake : MonoBehaviour
{
    /// <summary>
    /// The singleton instance of this BCameraShaker object
    /// </summary>
    private static BCameraShake instance;


    /// <summary>
    /// The game object with Camera.main attached to it
    /// </summary>
    private GameObject mainEncounterCamera;


    /// <summary>
    /// Gets the singleton instance
    /// </summary>
    public static BCameraShake Instance
    {
        get
        {
            if (instance == null)
            {
                // Creates "Static Behaviours" if absent, so the first access always yields an
                // instance.
                var go = GameObject.Find("Static Behaviours");
                if (go == null){
                    go = new GameObject("Static Behaviours");
                }
            
                instance = go.AddComponent<BCameraShake>();
            }

            return instance;
        }
    }


    /// <summary>
    /// Shakes the object tagged "Scaffolding"; if it is missing, every shake only logs a warning.
    /// </summary>
    void Awake()
    {
        // Get the main Encounter Camera to shake
        mainEncounterCamera = GameObject.FindGameObjectWithTag("Scaffolding");
    }


    /// <summary>
    /// Clean up
    /// </summary>
    void OnDestroy()
    {
        // Clearing the reference lets the next access create a fresh instance after a scene
        // change.
        instance = null; // Free the instance element up
    }


    /// <summary>
    /// Performs a small camera shake for .08 secs
    /// </summary>
    public void SmallShake()
    {
        // The amount in x, y to shake
        Vector3 shakeAmount = new Vector3(5, 5, 0);

        if (mainEncounterCamera != null)
        {
            // The amounts are in world units and are not scaled by block size.
            iTween.ShakePosition(mainEncounterCamera, shakeAmount, .08f);
        }
        else
        {
            Debug.LogWarning("CANNOT SHAKE CAMERA - camera reference is null");
        }
    }


    /// <summary>
    /// Performs a small medium shake for .1 secs
    /// </summary>
    public void MediumShake()
    {
        // The amount in x, y to shake
        Vector3 shakeAmount = new Vector3(10, 10, 0);

        if (mainEncounterCamera != null)
        {
            iTween.ShakePosition(mainEncounterCamera, shakeAmount, .1f);
        }
        else
        {
            Debug.LogWarning("CANNOT SHAKE CAMERA - camera reference is null");
        }
    }


    /// <summary>
    /// Performs a small big shake for .4 secs
    /// </summary>
    public void BigShake()
    {
        // The amount in x, y to shake
        Vector3 shakeAmount = new Vector3(30, 30, 0);

        if (mainEncounterCamera != null)
        {
            iTween.ShakePosition(mainEncounterCamera, shakeAmount, .4f);
        }
        else
        {
            Debug.LogWarning("CANNOT SHAKE CAMERA - camera reference is null");
        }
    }


    /// <summary>
    /// Performs a custom-determined big shake
    /// </summary>
    /// <param name="_shakeAmount">How much the camera should shake</param>
    /// <param name="_shakeDuration">How long the camera should shake</param>
    public void CustomShake(Vector3 _shakeAmount, float _shakeDuration)
    {

        if (mainEncounterCamera != null)
        {
            iTween.ShakePosition(mainEncounterCamera, _shakeAmount, _shakeDuration);
        }
        else
        {
            Debug.LogWarning("CANNOT SHAKE CAMERA - camera reference is null");
        }
    }

}
