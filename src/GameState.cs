/// <summary>
/// The scene-level states held in BGameStateManager.CurrentGameState. Title is the default, so a
/// fresh start is in the title state.
/// </summary>
public enum GameState
{
    Title,
    Loading,
    Tutorial,
    Gameplay,
    Countdown,
    Transition,
    Purgatory,
    GameOver,
    Story,
    Collection,
}
