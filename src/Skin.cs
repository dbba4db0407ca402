/// <summary>
/// Playable characters, in collection order. Each name is the prefab name under
/// Prefabs/Characters/ and Prefabs/UI/Characters/; the first value is the default skin and is
/// always owned.
/// </summary>
public enum Skin
{
    Blocky,
    Hopper,
    Climber,
    Robot,
    Ghost
}
