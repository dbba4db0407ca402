using System;
using UnityEngine;

/// <summary>
/// Spawner of blocks that come in at the player. Its hit event ends the run like a hazard hit;
/// BGameStateManager binds its parameterless onPlayerHit to it.
/// </summary>
public class BIncomingBlockSpawner : MonoBehaviour
{
    public static event Action HandleIncomingBlockHitPlayer;
}
