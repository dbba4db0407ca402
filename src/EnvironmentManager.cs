using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the environment being played. Every gameplay load and every portal spin moves on to the
/// next environment: the forced one when set, otherwise a random environment other than the
/// current one, so a portal always leads somewhere new.
/// </summary>
public static class EnvironmentManager
{
    public static GameEnvironment CurrentEnvironment { get; set; }

    /// <summary>
    /// Taken by the next SwitchToNextEnvironment call only, then cleared.
    /// </summary>
    public static GameEnvironment? ForceNextEnvironment { get; set; }

    public static void SwitchToNextEnvironment()
    {
        if (ForceNextEnvironment.HasValue)
        {
            CurrentEnvironment = ForceNextEnvironment.Value;
            ForceNextEnvironment = null;
            return;
        }

        List<GameEnvironment> others = new List<GameEnvironment>(EnumUtil.GetValues<GameEnvironment>());
        others.Remove(CurrentEnvironment);

        // The int overload excludes the upper bound, so every other environment is equally likely.
        CurrentEnvironment = others[Random.Range(0, others.Count)];
    }
}
