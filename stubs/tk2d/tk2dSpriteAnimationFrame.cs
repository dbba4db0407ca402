// Stand-in for 2D Toolkit's tk2dSpriteAnimationFrame: one frame of a clip (blank art, so it holds nothing).
/// <summary>
/// One frame of a <see cref="tk2dSpriteAnimationClip"/>. Only the number of frames matters.
/// </summary>
public class tk2dSpriteAnimationFrame
{
}
