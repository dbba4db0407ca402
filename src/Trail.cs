/// <summary>
/// Jump trails, in collection order. Each name is the prefab name under Prefabs/UI/Trails/; the
/// first value is the default trail and is always owned.
/// </summary>
public enum Trail
{
    Plain,
    Sparkle,
    Bubbles,
    Stars
}
