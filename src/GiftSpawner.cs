using System;
using UnityEngine;

/// <summary>
/// Decides what the free, earned and prize gifts are, and keeps the free-gift timer and the
/// earn-opportunity counter (both saved by SaveLoadManager).
/// </summary>
public static class GiftSpawner
{
    /// <summary>
    /// Coins, or an unlock of a skin, trail or badge not yet owned (BGiftEvent picks which one).
    /// </summary>
    public enum GiftItem
    {
        Coin100,
        Coin200,
        Skin,
        Trail,
        Badge
    }

    private const int roundsTillEarnOpportunity = 4;
    /// <summary>
    /// Chance that a free gift is an unlock rather than coins, while something is left to unlock.
    /// </summary>
    private const float freeGiftUnlockChance = 0.25f;

    /// <summary>
    /// The wait before the next free gift grows with each gift claimed and stays at the last tier.
    /// </summary>
    public static readonly TimeSpan[] HoursTillFreeGift =
    {
        TimeSpan.FromHours(1), TimeSpan.FromHours(3), TimeSpan.FromHours(6), TimeSpan.FromHours(12)
    };

    /// <summary>
    /// Despite the name, the UTC time of the last free gift.
    /// </summary>
    public static DateTime TimeSinceLastFreeGift { get; set; } = DateTime.UtcNow;
    public static int FreeGiftWaitTier { get; set; }
    public static int RoundsSinceLastEarnOpportunity { get; set; }

    public static void ResetTimeSinceLastFreeGift()
    {
        TimeSinceLastFreeGift = DateTime.UtcNow;
        FreeGiftWaitTier = Mathf.Min(FreeGiftWaitTier + 1, HoursTillFreeGift.Length - 1);
        SaveLoadManager.Save();
    }

    /// <summary>
    /// Counts one round down, never below zero, and saves; zero means an earn offer. The debug
    /// flag makes every round an earn opportunity.
    /// </summary>
    public static int DecrementRoundsSinceLastEarnOpportunity()
    {
        RoundsSinceLastEarnOpportunity = Mathf.Max(RoundsSinceLastEarnOpportunity - 1, 0);
        SaveLoadManager.Save();
        return BDebugCallback.AlwaysEarnOpp ? 0 : RoundsSinceLastEarnOpportunity;
    }

    public static void ResetRoundsSinceLastEarnOpportunity()
    {
        // The int Range excludes the upper bound: the next offer comes 1 to 3 rounds later.
        RoundsSinceLastEarnOpportunity = UnityEngine.Random.Range(1, roundsTillEarnOpportunity);
        SaveLoadManager.Save();
    }

    public static GiftItem GetItemForFreeGift()
    {
        GiftItem? unlock = GiftDecider.RandomRemainingKind();
        return unlock.HasValue && UnityEngine.Random.value < freeGiftUnlockChance ? unlock.Value : GiftItem.Coin100;
    }

    /// <summary>
    /// An unlock when the results screen offered a gift, coins when it offered coins or nothing is
    /// left to unlock.
    /// </summary>
    public static GiftItem GetItemForEarnGift(bool _earnCoins)
    {
        GiftItem? unlock = GiftDecider.RandomRemainingKind();
        return _earnCoins || !unlock.HasValue ? GiftItem.Coin100 : unlock.Value;
    }

    /// <summary>
    /// Always something not yet owned; the machine is disabled once nothing is left, so the coins
    /// paid are only given back if the last item went in the meantime.
    /// </summary>
    public static GiftItem GetItemForWinAPrizeGift()
    {
        return GiftDecider.RandomRemainingKind() ?? GiftItem.Coin200;
    }
}
