/// <summary>
/// How a character moves between blocks. Set per character on its BJumpMotion; Jump, the first
/// value, is the default, and Float characters play the woosh move sound instead.
/// </summary>
public enum MotionType
{
	Jump,
	Float
}
