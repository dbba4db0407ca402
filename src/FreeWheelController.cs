using UnityEngine;
using Ads;

/// <summary>
/// Wraps the video ad SDK: plays a preroll for the revive or results screen that asked, and tells
/// that screen when the ad has ended.
/// </summary>
public class FreeWheelController : MonoBehaviour
{
    public static FreeWheelController instance;

    private MonoBehaviour requester;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The requester is the results screen when it is open, else the revive overlay: a dismissed
    /// revive overlay lingers for two seconds and must not be revived from the results screen.
    /// With the debug skip the ad counts as watched at once.
    /// </summary>
    public void RequestPrerollAd()
    {
        requester = BResultsCallback.Instance != null ? (MonoBehaviour)BResultsCallback.Instance : FindObjectOfType<BReviveCallback>();

        if (BDebugCallback.SkipAds)
        {
            OnFreeWheelMessage("SHOW_ENDED");
            return;
        }

        VideoAdService.Quiet = BDebugCallback.HideSDKLogs;
        VideoAdService.PlayPreroll(this, OnFreeWheelMessage);
    }

    /// <summary>
    /// SDK messages; only the end of a show matters, and a requester destroyed meanwhile is
    /// skipped.
    /// </summary>
    public void OnFreeWheelMessage(string _message)
    {
        if (_message != "SHOW_ENDED")
        {
            return;
        }

        BReviveCallback revive = requester as BReviveCallback;
        BResultsCallback results = requester as BResultsCallback;
        requester = null;
        if (revive != null)
        {
            revive.OnAdWatched();
        }
        else if (results != null)
        {
            results.OnAdWatched();
        }
    }
}
