using UnityEngine;

/// <summary>
/// Confirmation overlay of the prize machine: confirming buys the prize on the machine screen below
/// it, and the player may choose to skip this overlay from then on.
/// </summary>
public class BBuyPrizeConfirmCallback : BUICallback
{
    /// <summary>
    /// Set by the first way out, so a double tap or the back key cannot buy twice or dismiss the
    /// overlay below.
    /// </summary>
    private bool didClose;

    /// <summary>
    /// The back key also closes the machine screen (BWinAPrizeEvent), so this overlay leaves with
    /// it instead of staying behind over the results.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            DismissDialog();
        }
    }

    public void BuyPrize()
    {
        if (!didClose)
        {
            FindObjectOfType<BWinAPrizeEvent>().WinAPrize();
            DismissDialog();
        }
    }

    public void DismissDialog()
    {
        if (!didClose)
        {
            didClose = true;
            OverlayInstantiater.TransitionOutCurrentOverlay(false);
        }
    }

    /// <summary>
    /// The "don't ask again" toggle; saved at once.
    /// </summary>
    public void SetHideOverlay(bool _hide)
    {
        Player.HideBuyPrizeOverlay = _hide;
        SaveLoadManager.Save();
    }
}
