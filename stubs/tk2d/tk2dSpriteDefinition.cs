// Stand-in for 2D Toolkit's tk2dSpriteDefinition: only the sprite's name.
/// <summary>
/// One sprite of a collection; only its name is kept.
/// </summary>
public class tk2dSpriteDefinition
{
    public string name = "";
}
