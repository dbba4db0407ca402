/// <summary>
/// A horizontal direction, such as the way a slime train moves.
/// </summary>
public enum Direction
{
	Left,
	Right
}
