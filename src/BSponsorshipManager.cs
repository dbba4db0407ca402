using System.Collections.Generic;
using UnityEngine;
using Sponsor;

/// <summary>
/// Sponsor art for the collection screen, the coin boost badge and the gameplay banner. The
/// sponsor runs only while the debug flag ShowSponsor is on; otherwise there is no mapping.
/// </summary>
public static class BSponsorshipManager
{
    private static readonly Dictionary<string, string> sponsorImages = new Dictionary<string, string>
    {
        { "collection", "https://sponsor.invalid/images/collection.png" },
        { "boost", "https://sponsor.invalid/images/boost.png" },
        { "gameplay", "https://sponsor.invalid/images/gameplay.png" }
    };

    /// <summary>
    /// Image address per slot ("collection", "boost", "gameplay"); null when there is no sponsor.
    /// </summary>
    public static Dictionary<string, string> ImageMapping
    {
        get { return BDebugCallback.ShowSponsor ? sponsorImages : null; }
    }

    /// <summary>
    /// Rounds left before the gameplay banner may show again; BGameplaySponsorController counts it.
    /// </summary>
    public static int RoundsTilCanSeeGameplaySponsorship { get; set; }

    /// <summary>
    /// Fetches the slot's image, with an anti-cache key so the current art is always fetched, as a
    /// sprite over the whole texture.
    /// </summary>
    public static Sprite GetSponsorImage(string _key)
    {
        Texture2D texture = SponsorImageService.GetImage(ImageMapping[_key].URLAntiCacheRandomizer());
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}
