/*
 * Drives the game through a GameHost from TestGame with text commands such as "right", "left" and
 * "wait N", then checks both the text the host returns (lines like "[state] A -> B" and "[score] a
 * -> b") and the statics it changes: World.Instance, Player and ScoreManager. The generated world
 * is random, so each played test first empties columns with clear and places its own blocks with
 * put before tapping. The last five tests skip the host for most of their work, calling
 * ScoreManager, World, ObjectPool and ChunkGenerator directly to check the rules the played jobs
 * depend on. State lives in statics, so each test first starts a game, resets what it reads, or
 * builds its own World.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 1-5, 9 and 13 played through the host, then the grid, pool, pruning, tap-target and score
/// rules they rest on. The world is random, so each test sets up the cells it plays on.
/// </summary>
public class GameplayJobTests
{
    /// <summary>
    /// Both are expression-bodied properties, so they are read again on every use. After a host
    /// starts a new run, they return the current World.Instance and player block rather than
    /// objects kept from an earlier test.
    /// </summary>
    private static World world => World.Instance;
    private static PlayerBlock me => Player.PlayerBlock;

    /// <summary>
    /// Compares by distance, with a tolerance of half a world unit. A position that a hop or a fall
    /// has nearly finished therefore still passes, and the failure message shows both vectors.
    /// </summary>
    private static void near(Vector3 _expected, Vector3 _actual) =>
        Assert.True((_expected - _actual).magnitude < 0.5f, "expected " + _expected + ", was " + _actual);

    /// <summary>Puts a block with its visual in its cell (replacing what was there).</summary>
    private static T put<T>(T _block) where T : Block
    {
        // The block goes into the grid before its visual is made. Job3 counts the visual's
        // children right after put, so the visual must already be built by then.
        world.AddBlock(_block);
        _block.CreateVisual();
        return _block;
    }

    /// <summary>Empties the cells of column _x from row _from to row _to.</summary>
    private static void clear(int _x, uint _from, uint _to)
    {
        // Both bounds are inclusive, so clear(1, 4, 40) touches 37 cells. Empty cells are passed
        // on too, as whatever the indexer returns for them. The loop variable is a uint, so a
        // _from greater than _to skips the loop entirely.
        for (uint y = _from; y <= _to; y++) world.RemoveBlock(world[_x, y]);
    }

    /// <summary>A tap, then a wait long enough for its hop or break; nothing may throw meanwhile.</summary>
    private static string tap(GameHost _host, string _dir, float _wait = 1.2f)
    {
        // The wait is formatted with the invariant culture, so 1.2 is sent as "1.2" even under a
        // locale that writes a decimal comma. Both outputs are joined so that the exception check
        // below covers the tap and the wait together.
        string text = _host.Do(_dir) + _host.Do("wait " + _wait.ToString(System.Globalization.CultureInfo.InvariantCulture));
        Assert.DoesNotContain("[exception]", text);
        return text;
    }

    [Fact]
    public void Job1_StartRun_BuildsWorldBringsPlayerInAndCountsDown()
    {
        // Eight seconds is enough time for the whole start: loading, then the countdown, then
        // gameplay.
        GameHost host = TestGame.Start("Gameplay");
        string text = host.Do("wait 8");

        Assert.Contains("[state] Loading -> Countdown", text);
        Assert.Contains("[opened] CountdownCanvas", text);
        Assert.Contains("[state] Countdown -> Gameplay", text);
        // Base pyramid: rows 0-3 widening by one column a row, the walkable root on top; the player above it.
        Assert.IsType<BreakableBlock>(world[0, 0]);
        // Row 0 holds only column 0, while row 3 reaches out to column -3, so row r spans r
        // columns to the left. The player stands on the walkable root, one row above it at row 4.
        Assert.IsType<TraversableBlock>(world[0, 3]);
        Assert.IsType<BreakableBlock>(world[-3, 3]);
        Assert.Null(world[-1, 0]);
        Assert.Equal((0, 4u), (me.x, me.y));
        // The chunk tree with its crates, coins and portals rises well above the base.
        Assert.True(world.AllBlocksSet.Max(b => b.y) > 30);
        Assert.Contains(world.AllBlocksSet, b => b is CrateBlock);
        Assert.Contains(world.AllBlocksSet, b => b is CoinBlock);
        Assert.Contains(world.AllBlocksSet, b => b is PortalBlock);
        Assert.DoesNotContain(world.AllBlocksSet, b => b is HazardBlock); // the first difficulty allows none
        // Brought in by the crane, which has left; the curtains are open (a screen width out).
        near(PlayerBlock.PlayerToWorldSpace(0, 4), me.TransformHandle.position);
        Assert.Null(GameHost.FindLive("Crane"));
        Assert.Equal(-288f - Screen.width, GameHost.FindLive("LeftCurtain").transform.localPosition.x);
        Assert.Equal(GameState.Gameplay, BGameStateManager.CurrentGameState);
    }

    [Fact]
    public void Job2_Hop_ClimbsFacesAndScores_AndOppositeTapDropsQueued()
    {
        // Playing starts the player at (0, 4), as Job1 shows. Column 1 is emptied from row 4 up
        // and column 0 from row 5 up, so the only hop target is the walkable block placed next.
        GameHost host = TestGame.Playing();
        clear(1, 4, 40);
        clear(0, 5, 40);
        put(new TraversableBlock(1, 4));

        // After 0.1 s the hop is under way: the Jump clip is playing, and the plain trail is a
        // child of the player's transform.
        string text = host.Do("right") + host.Do("wait 0.1");
        Assert.Equal("Jump", me.PlayerAnimator.CurrentClip.name);
        Assert.NotNull(me.TransformHandle.Find("TrailPlain(Clone)"));
        text += host.Do("wait 1");
        // A hop onto the block at (1, 4) lands on top of it, one column right and one row up.
        // Rising from row 4 to row 5 is the first row gained, so the score goes from 0 to 1.
        Assert.Equal((1, 5u), (me.x, me.y));
        near(PlayerBlock.PlayerToWorldSpace(1, 5), me.TransformHandle.position);
        Assert.False(me.PlayerGameObject.GetComponent<tk2dSprite>().FlipX);
        Assert.Contains("[score] 0 -> 1", text);
        Assert.True(Camera.main.transform.position.x > 50f, "camera follows the player right");

        // right (a break starts), right (queued), left: the left drops the queued right.
        clear(2, 5, 40);
        put(new BreakableBlock(2, 5));
        put(new TraversableBlock(0, 5));
        host.Do("right");
        host.Do("right");
        host.Do("left");
        host.Do("wait 2");
        // The queued right never ran, so (2, 5) still holds a breakable block. The left hop onto
        // (0, 5) lands at (0, 6), the second row gained, which makes the score 2. The sprite is
        // flipped to face left.
        Assert.IsType<BreakableBlock>(world[2, 5]);
        Assert.Equal((0, 6u), (me.x, me.y));
        Assert.True(me.PlayerGameObject.GetComponent<tk2dSprite>().FlipX);
        Assert.Equal(2u, ScoreManager.CurrentScore);
    }

    [Fact]
    public void Job3_Break_CrystalTakesHitsStackFallsCrateGivesCoins()
    {
        GameHost host = TestGame.Playing();
        clear(1, 4, 40);
        // The third argument makes this a crystal that needs three taps. Its transform has one
        // child after the first hit and none after the second.
        BreakableBlock crystal = put(new BreakableBlock(1, 4, 3));
        CrateBlock crate = put(new CrateBlock(1, 5));
        TraversableBlock top = put(new TraversableBlock(1, 6));
        CoinBlock coin = put(new CoinBlock(1, 7));
        Assert.Equal(1, crystal.TransformHandle.childCount);
        // Its visual released and made again, the block leaves alone the crystal another took meanwhile.
        crystal.ReleaseInPool();
        BreakableBlock other = put(new BreakableBlock(-3, 30, 3));
        crystal.CreateVisual();
        Assert.Equal(1, other.TransformHandle.childCount);
        Assert.Equal(1, crystal.TransformHandle.childCount);
        // The other crystal is removed again, so only the stack in column 1 remains in play.
        world.RemoveBlock(other);

        tap(host, "right");
        Assert.Same(crystal, world[1, 4]);
        Assert.Equal(1, crystal.TransformHandle.childCount);
        tap(host, "right");
        Assert.Same(crystal, world[1, 4]);
        Assert.Equal(0, crystal.TransformHandle.childCount);
        tap(host, "right");
        Assert.True(crystal.IsBroken);
        // After the break the column drops one row: the crate to row 4, the walkable top to row 5
        // and the coin to row 6, leaving row 7 empty. Breaking never moves the player, who stays
        // at (0, 4).
        Assert.Same(crate, world[1, 4]);
        Assert.Same(top, world[1, 5]);
        Assert.Same(coin, world[1, 6]); // a pickup on the walkable top comes down with it
        Assert.Null(world[1, 7]);
        near(Block.BlockSpaceToWorldSpace(1, 5), top.TransformHandle.position);
        Assert.Equal((0, 4u), (me.x, me.y));

        uint coins = Player.CoinCount;
        // The short wait ends before the crate pays out. The crate is already gone and top has
        // fallen to row 4, yet CoinCount has not changed.
        string text = tap(host, "right", 0.5f);
        Assert.Same(top, world[1, 4]);
        Assert.Equal(coins, Player.CoinCount);
        text += host.Do("wait 3");
        // A crate pays between one and four coins, added one at a time, so the log shows the first
        // single step. Afterwards no live object named "CoinsFromCrates instance" remains.
        Assert.InRange(Player.CoinCount, coins + 1, coins + 4);
        Assert.Contains("[coins] " + coins + " -> " + (coins + 1), text);
        Assert.Null(GameHost.FindLive("CoinsFromCrates instance"));
    }

    [Fact]
    public void Job4_Collect_CoinAndKeyCountRiseAndPickupsLeave()
    {
        GameHost host = TestGame.Playing();
        clear(1, 4, 40);
        clear(2, 4, 40);
        put(new TraversableBlock(1, 4));
        CoinBlock coin = put(new CoinBlock(1, 5));
        // The GameObject is kept before the tap so it can be compared with == null later. For a
        // Unity object, that comparison is true once the object is destroyed.
        GameObject coinVisual = coin.TransformHandle.gameObject;
        put(new TraversableBlock(2, 5));
        KeyBlock key = put(new KeyBlock(2, 6));
        uint coins = Player.CoinCount;

        string text = tap(host, "right");
        Assert.Equal(coins + 1, Player.CoinCount);
        Assert.Contains("[coins]", text);
        // The player now holds the coin's old cell, and the coin is no longer among the world's
        // blocks.
        Assert.Same(me, world[1, 5]);
        Assert.DoesNotContain(coin, world.AllBlocksSet.Where(b => b is CoinBlock));
        Assert.True(coinVisual == null, "coin visual removed");

        text = tap(host, "right");
        Assert.Equal(1, Player.KeyCount);
        Assert.Contains("[keys] 0 -> 1", text);
        Assert.Same(me, world[2, 6]);
        Assert.Null(key.TransformHandle);
    }

    [Fact]
    public void Job5_Elevator_RidesUpCountingEachRowAndLandsAbove()
    {
        GameHost host = TestGame.Playing();
        clear(1, 4, 40);
        // The player hops from (0, 4) onto the elevator at (1, 4). The ride must stop on the
        // walkable block at (1, 12), eight rows higher.
        put(new ElevatorBlock(1, 4));
        TraversableBlock landing = put(new TraversableBlock(1, 12));

        string text = tap(host, "right", 1f);
        Assert.True(Player.InElevator);
        // GameObjects are reached through their components, and Distinct makes sure an object with
        // several components is counted only once.
        Assert.True(Object.FindObjectsOfType<Component>().Select(c => c.gameObject).Distinct()
            .Count(g => g.name.StartsWith("ElevatorMid")) > 3, "slime column grows");
        text += host.Do("wait 2.5");
        Assert.Equal((1, 13u), (me.x, me.y));
        Assert.Same(landing, world[1, 12]);
        near(PlayerBlock.PlayerToWorldSpace(1, 13), me.TransformHandle.position);
        Assert.False(Player.InElevator);
        // Going from row 4 to row 13 is nine rows, so the score is 9. The loop checks that every
        // single step from 1 -> 2 up to 8 -> 9 is logged, which shows the ride counts each row
        // separately.
        Assert.Equal(9u, ScoreManager.CurrentScore);
        for (uint s = 1; s <= 8; s++) Assert.Contains("[score] " + s + " -> " + (s + 1), text);
    }

    [Fact]
    public void Job9_CameraCreeps_PlayerLeftBelowScreenDies()
    {
        GameHost host = TestGame.Playing();
        float camY = Camera.main.transform.position.y;
        host.Do("wait 2");
        // The expected rise in world units per second is ScrollSpeed times BlockSize. Over the 2 s
        // wait the test allows ten percent either way. For example, a speed of 30 gives a range
        // from 54 to 66.
        float speed = BDifficultyManager.Instance.CurrentDifficulty.ScrollSpeed * GameplayCameraSettings.BlockSize;
        Assert.InRange(Camera.main.transform.position.y - camY, 1.8f * speed, 2.2f * speed);

        string text = "";
        // Waits one second at a time, for at most 40 s, and stops as soon as play is no longer
        // allowed. By then the text holds the switch to Purgatory.
        for (int i = 0; i < 40 && BGameStateManager.PlayerAllowedToPlay; i++) text += host.Do("wait 1");
        Assert.Contains("[state] Gameplay -> Purgatory", text);
        host.Do("wait 0.7");
        // Measures the top edge of the player, half a block above its centre. A screen y below 0
        // therefore means the whole block has left the bottom of the screen.
        Vector3 top = me.TransformHandle.position + Vector3.up * (GameplayCameraSettings.BlockSize / 2);
        Assert.True(Camera.main.WorldToScreenPoint(top).y < 0, "player below the screen");
        Assert.Contains("[state] Purgatory -> GameOver", host.Do("wait 3"));
    }

    [Fact]
    public void Job13_Tutorial_PromptsThenFirstElevatorEndsItSavesAndCountsDown()
    {
        // With false as the second argument, the run starts in the Tutorial state, as the asserts
        // after 6 s show, and its first elevator sits at (0, 11).
        GameHost host = TestGame.Start("Gameplay", false);
        host.Do("wait 6");
        Assert.Equal(GameState.Tutorial, BGameStateManager.CurrentGameState);
        Assert.IsType<ElevatorBlock>(world[0, 11]);

        host.Do("wait 4");
        Assert.Equal("Tap the sides of the screen to move and to break blocks.", GameHost.FindLive("BubbleText").GetComponent<UnityEngine.UI.Text>().text);
        // Samples both highlights every 0.05 s for 1.5 s and keeps the highest alpha seen, so a
        // blink is caught whatever phase it is in.
        float left = 0f, right = 0f;
        for (int i = 0; i < 30; i++)
        {
            host.Do("wait 0.05");
            left = System.Math.Max(left, GameHost.FindLive("LeftHighlight").GetComponent<UnityEngine.UI.Image>().color.a);
            right = System.Math.Max(right, GameHost.FindLive("RightHighlight").GetComponent<UnityEngine.UI.Image>().color.a);
        }
        Assert.True(left > 0f && right > 0f, "both sides blink");

        // Up the shelf: break into column 1, climb the steps, then the ledges to the elevator.
        foreach (string dir in "right right right right right right right right right right left left left left".Split(' '))
            tap(host, dir);
        // These 14 taps leave the player on the elevator at (0, 11). The 3 s ride then takes the
        // player six rows up, to (0, 18).
        Assert.Equal((0, 12u), (me.x, me.y));
        string text = host.Do("wait 3");
        Assert.Equal((0, 18u), (me.x, me.y));
        Assert.Contains("[state] Tutorial -> Countdown", text);
        Assert.False(ChunkGenerator.GenerateTutorial);
        // The flag is set back to true in memory and then reloaded. The save brings back false,
        // which proves that ending the tutorial wrote the flag to the save.
        ChunkGenerator.GenerateTutorial = true;
        SaveLoadManager.Load();
        Assert.False(ChunkGenerator.GenerateTutorial);
        Assert.Contains("[state] Countdown -> Gameplay", host.Do("wait 4"));
    }

    [Fact]
    public void TapTarget_BreaksAboveWalkable_StaysUnderSolid_DropsIntoOpenColumn()
    {
        GameHost host = TestGame.Playing();
        clear(1, 4, 40);
        clear(-1, 4, 40);
        // A walkable block at (1, 4) with a breakable block above it: the right tap breaks the
        // breakable one instead of hopping, and the player does not move.
        TraversableBlock walkable = put(new TraversableBlock(1, 4));
        put(new BreakableBlock(1, 5));
        tap(host, "right");
        Assert.Null(world[1, 5]);
        Assert.Same(walkable, world[1, 4]);
        Assert.Equal((0, 4u), (me.x, me.y));

        // With walkable blocks at both (-1, 4) and (-1, 5), the left tap neither moves the player
        // nor removes the block at (-1, 5).
        put(new TraversableBlock(-1, 4));
        put(new TraversableBlock(-1, 5));
        tap(host, "left");
        Assert.Equal((0, 4u), (me.x, me.y));
        Assert.NotNull(world[-1, 5]);

        // Open at the player's row: drop onto the highest solid block below, past a coin (not solid).
        clear(1, 2, 40);
        put(new TraversableBlock(1, 1));
        put(new CoinBlock(1, 3));
        tap(host, "right");
        // The player lands at (1, 2), on the block at (1, 1), two rows lower. Falling never
        // counts, so the score stays 0.
        Assert.Equal((1, 2u), (me.x, me.y));
        Assert.Equal(0u, ScoreManager.CurrentScore);
    }

    [Fact]
    public void Generation_PathRisesAtMostTheOneRowAHopClimbs()
    {
        TestGame.Playing();
        // A hop climbs one row, so a chunk's line may rise at most one row per column.
        foreach (ChunkGenerator.Chunk c in world.AllBlocksSet.Select(b => b.ChunkHandle).Where(c => c != null).Distinct())
            Assert.True(c.End.y - c.Start.y <= System.Math.Abs(c.End.x - c.Start.x), "chunk " + c);
        // Raising the base difficulty four times covers levels 2 to 5. Every level must keep
        // MaxSlope at one row per column or less.
        for (int level = 2; level <= 5; level++)
        {
            BDifficultyManager.Instance.IncreaseBaseDifficulty();
            Assert.True(BDifficultyManager.Instance.CurrentDifficulty.Generation.MaxSlope <= 1f, "level " + level);
        }
    }

    [Fact]
    public void Score_DropThenClimbBackCountsOnce_BestKept()
    {
        Player.Reset();
        ScoreManager.Reset();
        ScoreManager.BestScore = 7;
        // Each call is a row change. +2 reaches height 2 (score 2) and 0 changes nothing. Then -3,
        // +1 and +1 end at height 1, still below the highest row of 2. The final +2 reaches height
        // 3, so the score becomes 3: only rows above the highest reached so far add to it.
        ScoreManager.OnRowChange(2);
        ScoreManager.OnRowChange(0);
        Assert.Equal(2u, ScoreManager.CurrentScore);
        ScoreManager.OnRowChange(-3);
        ScoreManager.OnRowChange(1);
        ScoreManager.OnRowChange(1);
        Assert.Equal(2u, ScoreManager.CurrentScore);
        ScoreManager.OnRowChange(2);
        Assert.Equal(3u, ScoreManager.CurrentScore);
        Assert.Equal(0, ScoreManager.MovesDownCount);
        ScoreManager.Reset();
        Assert.Equal(0u, ScoreManager.CurrentScore);
        // The run's 3 never went past the best of 7, and Reset clears only the current score, so
        // the best stays 7.
        Assert.Equal(7u, ScoreManager.BestScore);
    }

    [Fact]
    public void Grid_MoveIntoPickupSafeAddRemoveAndStacks()
    {
        var w = new World();
        // The coin gets a bare GameObject's transform so that RemoveBlock has a handle to clear;
        // the test checks it is null afterwards.
        var coin = new CoinBlock(1, 5) { TransformHandle = new GameObject("coin").transform };
        var mover = new TraversableBlock(0, 5);
        w.AddBlock(coin);
        w.AddBlock(mover);
        // Moving onto the coin's cell with false takes over that cell. The coin leaves the block
        // set but keeps its transform until it is removed.
        w.MoveBlockTo(mover, 1, 5, false);
        Assert.Same(mover, w[1, 5]);
        Assert.False(w.Exists(0, 5));
        Assert.Same(mover, w.AllBlocksSet.Single());
        Assert.NotNull(coin.TransformHandle);
        // The pickup no longer holds its cell, so removing it leaves the mover there.
        w.RemoveBlock(coin);
        Assert.Same(mover, w[1, 5]);
        Assert.Null(coin.TransformHandle);

        var other = new BreakableBlock(1, 5);
        // SafeAddBlock leaves an occupied cell alone, while AddBlock replaces the block in it and
        // drops the old one from the set.
        w.SafeAddBlock(other);
        Assert.Same(mover, w[1, 5]);
        w.AddBlock(other);
        Assert.Same(other, w[1, 5]);
        Assert.Same(other, w.AllBlocksSet.Single());

        var a = new BreakableBlock(1, 6);
        var b = new BreakableBlock(1, 7);
        w.AddBlock(a);
        w.AddBlock(b);
        w.AddBlock(new BreakableBlock(1, 9));
        // Only the unbroken stack directly above is returned. Row 8 is empty, so the block at (1,
        // 9) is left out.
        Assert.Equal(new Block[] { a, b }, w.GetAllBlocksAbove(other));
        w.RemoveBlock(other, false);
        Assert.False(w.Exists(1, 5));
        // The move updates the grid and the block's own x and y. The three blocks left are a, b
        // and the one at row 9.
        w.MoveBlockDown(a);
        Assert.Same(a, w[1, 5]);
        Assert.Equal((1, 5u), (a.x, a.y));
        Assert.Equal(3, w.AllBlocksSet.Count);
    }

    [Fact]
    public void Pool_ReusesReleasedRunsInitUnparents_FillIgnoresNonPositive()
    {
        // The factory counts each new object, and the init callback records its second argument,
        // the object passed to Acquire.
        Engine.Reset();
        int created = 0;
        GameObject initFrom = null;
        var pool = new ObjectPool(() => { created++; return new GameObject("pooled"); }, (_i, _p) => initFrom = _p);
        pool.Fill(0);
        pool.Fill(-2);
        // Fill with zero or a negative count creates nothing. The enumerating form yields no step
        // at all.
        Assert.False(pool.Fill(-5, 10).MoveNext());
        Assert.Equal(0, created);

        GameObject a = pool.Acquire();
        a.transform.SetParent(new GameObject("holder").transform);
        pool.Release(a);
        Assert.False(a.activeSelf);
        Assert.Null(a.transform.parent);
        var prefab = new GameObject("prefab");
        // Acquire hands back the released instance, active again, runs init with the given prefab
        // and creates nothing new.
        Assert.Same(a, pool.Acquire(prefab));
        Assert.True(a.activeSelf);
        Assert.Same(prefab, initFrom);
        Assert.Equal(1, created);

        // A released instance destroyed meanwhile (a scene change) is not handed out.
        pool.Release(a);
        Object.Destroy(a);
        // Unity's Destroy takes effect at the end of a frame, so the step is needed before the
        // pool can see the object is dead. Acquire then skips it and creates a second object.
        Engine.Step();
        Assert.True(pool.Acquire() != null);
        Assert.Equal(2, created);
    }

    [Fact]
    public void Prune_DropsChunksWhollyBelowRowAndUnlinksThem()
    {
        var w = new World();
        var gen = new ChunkGenerator();
        // Going by the asserts, the constructor takes the start x and y, then the end x and y. low
        // ends at row 5, below 6, so it is pruned together with its blocks. high spans rows 6 to
        // 12 and stays.
        var low = new ChunkGenerator.Chunk(0, 2, 2, 5);
        var high = new ChunkGenerator.Chunk(3, 6, 5, 12) { Parent = low };
        low.NextRight = high;
        // emptyLow tops out at row 4, so it is pruned even though it holds no blocks.
        var emptyLow = new ChunkGenerator.Chunk(-1, 2, -3, 4);
        var emptyHigh = new ChunkGenerator.Chunk(-1, 5, -3, 6); // reaches the row: kept
        foreach (var c in new[] { low, high, emptyLow, emptyHigh }) gen.Chunks.Add(c);
        w.AddBlock(new BreakableBlock(0, 0));
        w.AddBlock(new BreakableBlock(0, 2) { ChunkHandle = low });
        w.AddBlock(new TraversableBlock(2, 5) { ChunkHandle = low });
        w.AddBlock(new TraversableBlock(3, 3) { ChunkHandle = high });
        w.AddBlock(new TraversableBlock(5, 12) { ChunkHandle = high });

        w.PruneChunks(6, gen);
        // Sorted by start x, highest first: high at 3, then emptyHigh at -1. Because low is gone,
        // high's Parent is cleared.
        Assert.Equal(new[] { high, emptyHigh }, gen.Chunks.OrderBy(c => c.Start.x).Reverse());
        Assert.Null(high.Parent);
        Assert.False(w.Exists(0, 2));
        Assert.False(w.Exists(2, 5));
        // The block at (0, 0) belongs to no chunk, and (3, 3) belongs to the kept chunk, so both
        // survive even though they sit below row 6.
        Assert.True(w.Exists(0, 0));
        Assert.True(w.Exists(3, 3));
        Assert.True(w.Exists(5, 12));
    }
}
