using UnityEngine;

/// <summary>
/// Difficulty of the current run, one per Gameplay scene: a run starts at the first level and
/// every portal moves one level up, staying at the last. Chances are lerped from their Start at
/// the base row to their End lerpRows rows higher.
/// </summary>
public class BDifficultyManager : MonoBehaviour
{
    private const float lerpRows = 60f;

    public static BDifficultyManager Instance { get; private set; }

    /// <summary>
    /// Slopes (rows per column) stay at most 1, the one row a hop climbs, or the path soon rises
    /// out of the player's reach; the high-risk chunks use the steepest, 1.
    /// The first level spawns no hazards, so a first run only has to climb, break and ride;
    /// spikes come with the second world, turrets with the third and slime trains with the fourth.
    /// </summary>
    private readonly Difficulty[] levels =
    {
        new Difficulty
        {
            Generation = new DifficultyGeneration { MinAddHeight = 1, MaxAddHeight = 2, MinSlope = 0.6f, MaxSlope = 0.9f, MinRowsBeforeFork = 5, MaxRowsBeforeFork = 8, Forks = 4 },
            AllowedHazards = new DifficultyHazards(false, false, false),
            HighRiskHighRewardChance = new FloatRange(0.1f, 0.3f),
            ElevatorChance = new FloatRange(0.03f, 0.06f),
            Crystal2Chance = new FloatRange(0.05f, 0.12f),
            Crystal3Chance = new FloatRange(0f, 0.04f),
            SpikeChance = new FloatRange(0.04f, 0.08f),
            TurretChance = new FloatRange(0.02f, 0.05f),
            ScrollSpeed = 0.3f,
            KeyMinY = 10
        },
        new Difficulty
        {
            Generation = new DifficultyGeneration { MinAddHeight = 1, MaxAddHeight = 3, MinSlope = 0.65f, MaxSlope = 0.95f, MinRowsBeforeFork = 5, MaxRowsBeforeFork = 9, Forks = 5 },
            AllowedHazards = new DifficultyHazards(true, false, false),
            HighRiskHighRewardChance = new FloatRange(0.15f, 0.4f),
            ElevatorChance = new FloatRange(0.04f, 0.07f),
            Crystal2Chance = new FloatRange(0.1f, 0.18f),
            Crystal3Chance = new FloatRange(0.03f, 0.08f),
            SpikeChance = new FloatRange(0.05f, 0.1f),
            TurretChance = new FloatRange(0.03f, 0.06f),
            ScrollSpeed = 0.4f,
            KeyMinY = 8
        },
        new Difficulty
        {
            Generation = new DifficultyGeneration { MinAddHeight = 1, MaxAddHeight = 3, MinSlope = 0.7f, MaxSlope = 1f, MinRowsBeforeFork = 6, MaxRowsBeforeFork = 10, Forks = 5 },
            AllowedHazards = new DifficultyHazards(true, true, false, 1.2f),
            HighRiskHighRewardChance = new FloatRange(0.2f, 0.5f),
            ElevatorChance = new FloatRange(0.05f, 0.08f),
            Crystal2Chance = new FloatRange(0.12f, 0.2f),
            Crystal3Chance = new FloatRange(0.05f, 0.1f),
            SpikeChance = new FloatRange(0.06f, 0.12f),
            TurretChance = new FloatRange(0.04f, 0.08f),
            ScrollSpeed = 0.5f,
            KeyMinY = 6
        },
        new Difficulty
        {
            Generation = new DifficultyGeneration { MinAddHeight = 1, MaxAddHeight = 4, MinSlope = 0.75f, MaxSlope = 1f, MinRowsBeforeFork = 6, MaxRowsBeforeFork = 10, Forks = 5 },
            AllowedHazards = new DifficultyHazards(true, true, true, 1.4f, 1.2f, 1f),
            HighRiskHighRewardChance = new FloatRange(0.25f, 0.55f),
            ElevatorChance = new FloatRange(0.05f, 0.09f),
            Crystal2Chance = new FloatRange(0.15f, 0.22f),
            Crystal3Chance = new FloatRange(0.07f, 0.12f),
            SpikeChance = new FloatRange(0.08f, 0.14f),
            TurretChance = new FloatRange(0.05f, 0.1f),
            ScrollSpeed = 0.6f,
            KeyMinY = 5
        },
        new Difficulty
        {
            Generation = new DifficultyGeneration { MinAddHeight = 2, MaxAddHeight = 4, MinSlope = 0.8f, MaxSlope = 1f, MinRowsBeforeFork = 7, MaxRowsBeforeFork = 11, Forks = 5 },
            AllowedHazards = new DifficultyHazards(true, true, true, 1.6f, 1.4f, 1.2f),
            HighRiskHighRewardChance = new FloatRange(0.3f, 0.6f),
            ElevatorChance = new FloatRange(0.06f, 0.1f),
            Crystal2Chance = new FloatRange(0.18f, 0.25f),
            Crystal3Chance = new FloatRange(0.1f, 0.15f),
            SpikeChance = new FloatRange(0.1f, 0.16f),
            TurretChance = new FloatRange(0.06f, 0.12f),
            ScrollSpeed = 0.7f,
            KeyMinY = 5
        }
    };

    private int level;

    public Difficulty CurrentDifficulty { get { return levels[level]; } }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        // A manager from the next Gameplay scene may already have taken over.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Lerps from the range's Start at the base row to its End lerpRows rows above it, then holds
    /// the End value.
    /// </summary>
    public float GetLerpedValue(FloatRange _range, uint _rowsAboveBase)
    {
        return Mathf.Lerp(_range.Start, _range.End, _rowsAboveBase / lerpRows);
    }

    /// <summary>
    /// Sets the generator's chances for a cell this many rows above the base row. Hazard chances
    /// are set even when the hazard is not allowed; the generator then falls back to plain ground.
    /// </summary>
    public void UpdateMicroValues(uint _rowsAboveBase)
    {
        Difficulty difficulty = CurrentDifficulty;

        GeneratorValues.ElevatorSpawnChance = GetLerpedValue(difficulty.ElevatorChance, _rowsAboveBase);
        GeneratorValues.Crystal2SpawnChance = GetLerpedValue(difficulty.Crystal2Chance, _rowsAboveBase);
        GeneratorValues.Crystal3SpawnChance = GetLerpedValue(difficulty.Crystal3Chance, _rowsAboveBase);
        GeneratorValues.SpikeSpawnChance = GetLerpedValue(difficulty.SpikeChance, _rowsAboveBase);
        GeneratorValues.TurretSpawnChance = GetLerpedValue(difficulty.TurretChance, _rowsAboveBase);
    }

    public void IncreaseBaseDifficulty()
    {
        if (level < levels.Length - 1)
        {
            level++;
        }
    }
}
