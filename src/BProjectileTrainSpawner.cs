using UnityEngine;

/// <summary>
/// Spawns slime trains: on each tick of the base timer, when the difficulty allows slime, a
/// BProjectileTrainGenerator is placed a few rows above the player, one empty row at least above
/// the last train.
/// </summary>
public class BProjectileTrainSpawner : BHazardSpawner
{
    /// <summary>
    /// More than the 8 blocks the generator measures, so the train waits above the player and
    /// sets going once the player climbs within range.
    /// </summary>
    private const uint rowsAbovePlayer = 10;

    private void Start()
    {
        RestartSpawning();
    }

    protected override void spawnHazard()
    {
        uint row = Player.PlayerBlock.y + rowsAbovePlayer;

        if (BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.Slime && canSpawnHazard(row))
        {
            // The generator keeps this y (the player's height on that row) and sets its own x.
            GameObject train = new GameObject("SlimeTrain");
            train.transform.position = PlayerBlock.PlayerToWorldSpace(0, row);
            train.AddComponent<BProjectileTrainGenerator>();

            horizontalSpawners.AddLast(row);
            helperAssets.Add(train);
        }
    }
}
