/*
 * Gives outside callers two actions: set the alpha of the CanvasGroup cached in Awake, or destroy
 * the whole object.
 */
using UnityEngine;

public class BSelfDestroyer : MonoBehaviour
{
    //
    // Fields
    //
    private CanvasGroup canvasGroup;


    //
    // Unity Methods
    //
    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }


    //
    // Public Methods
    //
    public void DestroySelf()
    {
        Destroy(gameObject);
    }

    public void UpdateAlpha(float _alpha)
    {
        // Requires a CanvasGroup on the same object.
        canvasGroup.alpha = _alpha;
    }
}
