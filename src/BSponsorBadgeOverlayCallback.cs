/// <summary>
/// Sponsor badge overlay: accepting the sponsor's gift grants 200 coins when the next run's
/// countdown ends.
/// </summary>
public class BSponsorBadgeOverlayCallback : BUICallback
{
    /// <summary>
    /// Read and cleared by BCountdownCallback, which then spawns the coin gift.
    /// </summary>
    public static bool ShouldEarnCoin { get; set; }

    public void AcceptGift()
    {
        ShouldEarnCoin = true;
        OverlayInstantiater.TransitionOutCurrentOverlay(false);
    }
}
