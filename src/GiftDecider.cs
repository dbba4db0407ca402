using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Tells what is left to give: skins, trails and badges the player does not own yet. With a
/// debug unlock flag on, everything of that kind counts as owned.
/// </summary>
public static class GiftDecider
{
    public static bool AnySkinsRemaining { get { return remainingSkins.Count > 0; } }
    public static bool AnyTrailsRemaining { get { return remainingTrails.Count > 0; } }
    public static bool AnyBadgesRemaining { get { return remainingBadges.Count > 0; } }

    private static List<Skin> remainingSkins { get { return remaining(Player.UnlockedSkins); } }
    private static List<Trail> remainingTrails { get { return remaining(Player.UnlockedTrails); } }
    private static List<BoostBadge> remainingBadges { get { return remaining(Player.UnlockedBadges.Select(b => b.Type)); } }

    /// <summary>
    /// A random kind among those with something left (Skin, Trail or Badge), or null when
    /// everything is owned.
    /// </summary>
    public static GiftSpawner.GiftItem? RandomRemainingKind()
    {
        var kinds = new List<GiftSpawner.GiftItem>();
        if (AnySkinsRemaining) { kinds.Add(GiftSpawner.GiftItem.Skin); }
        if (AnyTrailsRemaining) { kinds.Add(GiftSpawner.GiftItem.Trail); }
        if (AnyBadgesRemaining) { kinds.Add(GiftSpawner.GiftItem.Badge); }
        return kinds.Count == 0 ? (GiftSpawner.GiftItem?)null : pickRandom(kinds);
    }

    /// <summary>
    /// Each of these throws when nothing of its kind is left; check Any*Remaining first.
    /// </summary>
    public static Skin RandomRemainingSkin() { return pickRandom(remainingSkins); }
    public static Trail RandomRemainingTrail() { return pickRandom(remainingTrails); }
    public static BoostBadge RandomRemainingBadge() { return pickRandom(remainingBadges); }

    private static List<T> remaining<T>(IEnumerable<T> _owned)
    {
        return EnumUtil.GetValues<T>().Except(_owned).ToList();
    }

    private static T pickRandom<T>(List<T> _from)
    {
        return _from[UnityEngine.Random.Range(0, _from.Count)];
    }
}
