/// <summary>
/// Boost badges, in collection order (BCollectionsCallback's sale jump relies on it). Each name is
/// the prefab name under Prefabs/UI/Boosts/.
/// </summary>
public enum BoostBadge
{
    CoinBoost,
    IronFist,
    ElevatorBoost
}
