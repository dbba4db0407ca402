using System;
using System.IO;
using UnityEngine;
using Xunit;

// The game keeps its state in statics, as the engine's scripts do, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the program does (GameHost) with a save folder of the test's own, so every
/// test begins from a new player's progress unless it writes a save first.
/// </summary>
public static class TestGame
{
    /// <summary>Points the save folder at a new empty directory and returns it.</summary>
    public static string NewSaveFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        Environment.SetEnvironmentVariable("PING_ADDRESS", "127.0.0.1");
        return dir;
    }

    /// <summary>
    /// A new player at the title (which loads the save), then, when _scene is given, the scene a
    /// title button loads. With _tutorialDone the save says the tutorial was played and the
    /// agreement accepted; without, the player accepts the agreement first.
    /// </summary>
    public static GameHost Start(string _scene = null, bool _tutorialDone = true)
    {
        NewSaveFolder();
        clearLastRun();
        if (_tutorialDone)
        {
            SaveLoadManager.Load();
            ChunkGenerator.GenerateTutorial = false;
            Player.HasSeenAgreement = true;
            SaveLoadManager.Save();
        }
        GameHost host = GameHost.Boot("Title");
        if (!_tutorialDone)
        {
            host.Do("click AcceptButton Accept");
            host.Do("wait 1");
        }
        if (_scene != null)
        {
            host.Do("scene " + _scene);
        }
        return host;
    }

    /// <summary>
    /// The game's statics outlive a boot in one test process, as they would not in a new program: an
    /// earlier test's run is cleared the way BGameStateManager.CleanUpGameplayWorld clears it.
    /// </summary>
    private static void clearLastRun()
    {
        World.DestroySpecialRoomWorld().MoveNext();
        World.Instance.DestroyWorld();
        BHazardSpawner.Reset();
        ScoreManager.Reset();
        Player.Reset();
        BGameplayLoading.isLoading = true;
        ChunkGenerator.SemanticZeroPoint = 0;
        PrefabCache.ClearCache();
        BGameStateManager.hasSeenReviveThisRound = false;
        BGameStateManager.hasSeenTitle = false;
    }

    /// <summary>A run under way: the Gameplay scene loaded and played until the countdown is over.</summary>
    public static GameHost Playing(bool _tutorialDone = true)
    {
        GameHost host = Start("Gameplay", _tutorialDone);
        host.Do("wait 8");
        Assert.True(BGameStateManager.PlayerAllowedToPlay, GameHost.State());
        return host;
    }
}
