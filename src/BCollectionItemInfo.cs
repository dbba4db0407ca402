using UnityEngine;

/// <summary>
/// Inspector data of one collection item prefab; the collection screen sets Equipped and Unlocked
/// from the player's profile when it builds the lists.
/// </summary>
public class BCollectionItemInfo : MonoBehaviour
{
    public string Name;
    public string Description;
    public bool Equipped;
    public bool Unlocked;
    public uint CoinCost;
    /// <summary>
    /// Non-zero marks the sponsor sale item, which is free while a sponsor boost image is mapped.
    /// </summary>
    public uint DiscountedCoinCost;
}
