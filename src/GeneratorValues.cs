/*
 * Holds the spawn odds and spacing rules the generators read: fixed chances, static tunable
 * chances, and badge-boosted chances computed on each read.
 */
using UnityEngine;

public class GeneratorValues
{
    public const uint MinElevatorTravelDistance = 5;
    public const uint MaxElevatorTravelDistance = 10;
    public const float KeySpawnChance = 0.02f;
    public const float PortalSpawnChance = 1f;
    public const float DoorSpawnChance = 0.1f;
    public const float CrateSpawnChance = 0.06f;

    public static float ElevatorSpawnChance;

    public static float ElevatorChance
    {
        get
        {
            // Adds 0.05 while the elevator boost badge is usable.
            return ElevatorSpawnChance + (Player.IsBadgeUsable(BoostBadge.ElevatorBoost) ? 0.05f : 0);
        }
    }

    /// <summary>
    /// 0.12, or 0.27 while the coin boost badge is usable.
    /// </summary>
    public static float CoinChance { get { return 0.12f + (Player.IsBadgeUsable(BoostBadge.CoinBoost) ? 0.15f : 0); } }

    public static float Crystal2SpawnChance = 0.0f;

    public static float Crystal3SpawnChance = 0.0f;

    public static float SpikeSpawnChance = 0.0f;

    public static float TurretSpawnChance = 0.0f;

    public static float HRHRChance = 0.0f;

    public static SpawnConstraints PortalConstraints = new SpawnConstraints(5, 8);
    public static SpawnConstraints KeyConstraints = new SpawnConstraints(12, 10);
    public static SpawnConstraints ElevatorConstraints = new SpawnConstraints(12, 10);
    public static SpawnConstraints TurretConstraints = new SpawnConstraints(5, 7);
}

/// <summary>
/// Half-widths of the search rectangle for blocksOfTypeInBuffer: BufferX columns and BufferY rows
/// on each side.
/// </summary>
public struct SpawnConstraints
{
    public readonly int BufferX;
    public readonly uint BufferY;

    public SpawnConstraints(int _bufferX, uint _bufferY)
    {
        BufferX = _bufferX;
        BufferY = _bufferY;
    }
}
