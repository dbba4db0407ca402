/// <summary>
/// One difficulty level: world shape, allowed hazards, spawn chances that grow with the height
/// above the base row, camera creep speed and the lowest row for keys.
/// </summary>
public class Difficulty
{
    public DifficultyGeneration Generation;
    public DifficultyHazards AllowedHazards;

    public FloatRange HighRiskHighRewardChance;
    public FloatRange ElevatorChance;
    public FloatRange Crystal2Chance;
    public FloatRange Crystal3Chance;
    public FloatRange SpikeChance;
    public FloatRange TurretChance;

    /// <summary>
    /// Camera creep in blocks per second.
    /// </summary>
    public float ScrollSpeed;

    /// <summary>
    /// Keys are only placed more than this many rows above the zero point.
    /// </summary>
    public uint KeyMinY;
}
