// Stand-in for 2D Toolkit's tk2dSprite (tk2dBaseSprite members): keeps the sprite name, colour, scale and FlipX; nothing is drawn.
using UnityEngine;

/// <summary>
/// A sprite with blank art. It only remembers what the game set on it.
/// </summary>
public class tk2dSprite : MonoBehaviour
{
    public Color color = Color.white;
    public Vector3 scale = Vector3.one;
    public bool FlipX;

    /// <summary>The sprite last set with <see cref="SetSprite"/>; its name is empty until then.</summary>
    public tk2dSpriteDefinition CurrentSprite { get; private set; } = new tk2dSpriteDefinition();

    /// <summary>
    /// Switches to the named sprite. A new definition is made each time, so a clone made by
    /// Instantiate never shares it with its original.
    /// </summary>
    public void SetSprite(string _spriteName)
    {
        CurrentSprite = new tk2dSpriteDefinition { name = _spriteName };
    }
}
