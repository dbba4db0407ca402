/// <summary>
/// Which hazards a difficulty level may generate, and how hard each one is. The debug flag
/// BDebugCallback.AllHazards allows every hazard whatever the level says.
/// </summary>
public class DifficultyHazards
{
    private bool spikes, turret, slime;

    /// <summary>
    /// Divisors of the hazard timings (speed factor for slime), so 1 is the normal pace; they stay
    /// at least 1 even for a hazard that is not allowed, since the debug flag can turn it on.
    /// </summary>
    public float SpikesDifficulty, TurretDifficulty, SlimeDifficulty;

    public DifficultyHazards(bool _spikes, bool _turret, bool _slime, float _spikesDifficulty = 1f, float _turretDifficulty = 1f, float _slimeDifficulty = 1f)
    {
        spikes = _spikes;
        turret = _turret;
        slime = _slime;
        SpikesDifficulty = _spikesDifficulty;
        TurretDifficulty = _turretDifficulty;
        SlimeDifficulty = _slimeDifficulty;
    }

    public bool Spikes { get { return spikes || BDebugCallback.AllHazards; } }
    public bool Turret { get { return turret || BDebugCallback.AllHazards; } }
    public bool Slime { get { return slime || BDebugCallback.AllHazards; } }
}
