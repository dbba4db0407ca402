using System;

/// <summary>
/// The game's local notifications: scheduled as the app goes to the background, cancelled when it
/// comes back.
/// </summary>
public static class GameNotifications
{
    /// <summary>
    /// Announces the free gift for the moment its wait ends; nothing is scheduled when it is
    /// already due. Earlier ones are cancelled first, so repeated pauses do not stack copies.
    /// </summary>
    public static void CreateNotifications()
    {
        ClearNotifications();

        DateTime giftReady = GiftSpawner.TimeSinceLastFreeGift + GiftSpawner.HoursTillFreeGift[GiftSpawner.FreeGiftWaitTier];
        if (giftReady > DateTime.UtcNow)
        {
            LocalNotifications.Schedule("Free gift", "Your free gift is ready!", giftReady);
        }
    }

    public static void ClearNotifications()
    {
        LocalNotifications.CancelAll();
    }
}
