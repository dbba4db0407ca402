/// <summary>
/// The worlds a run passes through. The names are the folder names under
/// Prefabs/Environments/ and Prefabs/Effects/Environments/, and the values match the debug
/// dropdown's option order.
/// </summary>
public enum GameEnvironment
{
    Grass,
    Ice,
    Lava,
    Space
}
