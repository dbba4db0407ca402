// Stand-in for 2D Toolkit's tk2dSpriteAnimationClip: a named clip with its fps, frames and wrap mode.
/// <summary>
/// A named animation clip. The host builds one with an object initializer, for example
/// <c>new tk2dSpriteAnimationClip { name = "Jump", fps = 18, frames = new tk2dSpriteAnimationFrame[6], wrapMode = tk2dSpriteAnimationClip.WrapMode.Once }</c>.
/// </summary>
public class tk2dSpriteAnimationClip
{
    /// <summary>How a clip goes on after its last frame.</summary>
    public enum WrapMode { Loop, Once }

    public string name = "";
    public float fps = 30f;
    public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
    public WrapMode wrapMode = WrapMode.Loop;
}
