/*
 * Drives a booted game through GameHost text commands ("right", "wait", "click", "scene") and
 * reads the engine's static state back through Player, World, BGameStateManager, ScoreManager and
 * EnvironmentManager. The played tests start from TestGame.Playing, then place a door, portal or
 * hazard beside the player with put and groundRightWith before stepping into it. waitUntil polls a
 * condition between short waits and collects the printed output that some tests search. The rule
 * tests build their own World or BDifficultyManager and call the generators and managers directly.
 * Tests that turn every hazard on turn the flag back off in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 6, 7, 8 and 22 played through the host, then the rules under them: the designed room,
/// the difficulty, the environment switch and the hazard hit. The seeded world has no door,
/// portal or hazard next to the player, so those tests put one there first.
/// </summary>
public class WorldJobTests
{
    /// <summary>
    /// Expression-bodied, so each use reads Player.PlayerBlock again and follows the player's
    /// current block, including after a room or world switch.
    /// </summary>
    private static PlayerBlock me => Player.PlayerBlock;

    /// <summary>Puts a block with its visual in its cell, replacing what was there.</summary>
    private static T put<T>(T _block) where T : Block
    {
        // The block enters the world's grid before its visual is made; callers read
        // TransformHandle children (the portal's button, the turret's Beam) right after, so
        // CreateVisual must have run.
        World.Instance.AddBlock(_block);
        _block.CreateVisual();
        return _block;
    }

    /// <summary>Ground right of the player at its level, with _enter (door or portal) standing on it.</summary>
    private static void groundRightWith(Block _enter)
    {
        // The ground goes one column right and one row down, so an entering block placed at the
        // player's row stands on it: a player at (2,5) gets ground at (3,4) and the door at (3,5).
        put(new TraversableBlock(me.x + 1, me.y - 1));
        put(_enter);
    }

    /// <summary>Waits in steps of _step seconds until _done or _max seconds; returns what was printed.</summary>
    private static string waitUntil(GameHost _host, Func<bool> _done, float _max, float _step = 0.25f)
    {
        string text = "";
        // The condition is checked before every wait, so an already-true condition waits nothing
        // and returns "". Otherwise there are at most about _max/_step waits, e.g. 25/0.5 gives
        // 50.
        for (float t = 0; t < _max && !_done(); t += _step)
        {
            // Invariant culture keeps the decimal point a dot in the command whatever the
            // machine's locale, e.g. "wait 0.25".
            text += _host.Do("wait " + _step.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
        return text;
    }

    /// <summary>
    /// Sets the static AllHazards property through reflection, with null as the target because it
    /// is static.
    /// </summary>
    private static void setAllHazards(bool _on) => typeof(BDebugCallback).GetProperty("AllHazards").SetValue(null, _on);

    [Fact]
    public void Job6_DoorWithKey_EntersDesignedRoomAndLeavesByItsDoor()
    {
        GameHost host = TestGame.Playing();
        int doorX = me.x + 1;
        uint doorY = me.y;
        groundRightWith(new DoorBlock(doorX, doorY));
        // One key, which the door takes when the player walks into it.
        Player.KeyCount = 1;

        host.Do("right");
        host.Do("wait 0.5");
        Assert.Equal(0, Player.KeyCount);
        Assert.Equal(GameState.Transition, BGameStateManager.CurrentGameState);
        // The scene manager's CanvasGroup alpha above zero shows a fade has begun.
        Assert.True(BSceneManager.Instance.GetComponent<CanvasGroup>().alpha > 0f, "no fade");

        host.Do("wait 1.5");
        Assert.True(World.InSpecial);
        Assert.Equal(GameState.Gameplay, BGameStateManager.CurrentGameState);
        // valley1: nine columns centred on 0 over a row of plain base blocks; in on the left, the door out on the right.
        Assert.Equal(Enumerable.Range(-4, 9), World.Instance.Blocks.Keys.OrderBy(x => x));
        Assert.All(Enumerable.Range(-4, 9), x => Assert.Equal(typeof(Block), World.Instance[x, 0].GetType()));
        // The player enters at the room's leftmost column, -4.
        Assert.Equal(-4, me.x);
        Assert.Contains(World.Instance.AllBlocksSet, b => b is DoorBlock && b.x == 4);

        host.Do("right");
        host.Do("wait 0.7");
        Assert.Equal(-3, me.x);

        // Nine columns need about eight steps to reach the exit door at x 4; the cap of 30 stops a
        // stuck run from looping forever.
        for (int i = 0; i < 30 && World.InSpecial; i++)
        {
            host.Do("right");
            host.Do("wait 0.7");
        }
        host.Do("wait 1");
        Assert.False(World.InSpecial, "never left the room: " + GameHost.State());
        Assert.Equal(GameState.Gameplay, BGameStateManager.CurrentGameState);
        // Leaving puts the player back in the main world on the cell of the door it entered, and
        // its block now fills that cell.
        Assert.Equal((doorX, doorY), (me.x, me.y));
        Assert.Same(me, World.Instance[doorX, doorY]);
        Assert.True(me.TransformHandle.gameObject.activeInHierarchy);
    }

    [Fact]
    public void DoorWithoutKey_StaysShutAndOpensWhenComeBackToWithAKey()
    {
        GameHost host = TestGame.Playing();
        int doorX = me.x + 1;
        groundRightWith(new DoorBlock(doorX, me.y));
        Player.KeyCount = 0;

        host.Do("right");
        host.Do("wait 0.6");
        // Without a key the player still moves onto the door's column, but no transition starts.
        Assert.Equal(doorX, me.x);
        Assert.Equal(GameState.Gameplay, BGameStateManager.CurrentGameState);
        host.Do("left");
        host.Do("wait 0.6");
        // The door is still in its cell after the player steps back, so it can be used later.
        Assert.IsType<DoorBlock>(World.Instance[doorX, me.y]);

        Player.KeyCount = 1;
        host.Do("right");
        host.Do("wait 0.5");
        Assert.Equal(0, Player.KeyCount);
        Assert.Equal(GameState.Transition, BGameStateManager.CurrentGameState);
    }

    [Fact]
    public void Job7_Portal_SpinsCranesToNewEnvironmentAtHigherDifficulty()
    {
        GameHost host = TestGame.Playing();
        // Shows SDK logs so the achievement report lands in the printed text checked below;
        // finally hides them again.
        BDebugCallback.HideSDKLogs = false;
        try
        {
            GameEnvironment oldEnv = EnvironmentManager.CurrentEnvironment;
            float oldSpeed = BDifficultyManager.Instance.CurrentDifficulty.ScrollSpeed;
            uint oldRow = ScoreManager.HighestRow;
            PortalBlock portal = new PortalBlock(me.x + 1, me.y);
            groundRightWith(portal);
            // The portal's first child is the button whose drop and squash are checked.
            Transform button = portal.TransformHandle.GetChild(0);
            float buttonY = button.position.y;

            string text = host.Do("right") + host.Do("wait 1");
            Assert.Equal(GameState.Transition, BGameStateManager.CurrentGameState);
            Assert.True(button.position.y < buttonY && button.GetComponent<tk2dSprite>().scale.y < 1f, "button not depressed");
            Assert.NotNull(GameHost.FindLive("Spinner"));
            // Maps the environment being left to its survival achievement; an environment missing
            // from the map would throw here.
            string ach = new Dictionary<GameEnvironment, string>
            {
                { GameEnvironment.Grass, GameCenterConstants.AchSurvivedSlimeSlopes },
                { GameEnvironment.Ice, GameCenterConstants.AchSurvivedMountFrostbite },
                { GameEnvironment.Lava, GameCenterConstants.AchSurvivedTheFaceMelter },
                { GameEnvironment.Space, GameCenterConstants.AchSurvivedLaserBaseX }
            }[oldEnv];
            Assert.Contains("Progress of " + ach + " reported at 100", text);

            // The crane spin and world rebuild can take many seconds, so the wait is up to 25 s in
            // half-second steps.
            text = waitUntil(host, () => BGameStateManager.CurrentGameState == GameState.Gameplay, 25f, 0.5f);
            Assert.Equal(GameState.Gameplay, BGameStateManager.CurrentGameState);
            Assert.Contains("[environment] " + oldEnv + " -> ", text);
            Assert.NotEqual(oldEnv, EnvironmentManager.CurrentEnvironment);
            Assert.True(BDifficultyManager.Instance.CurrentDifficulty.ScrollSpeed > oldSpeed);
            Assert.True(BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.Spikes);
            // The new world starts above the old one's highest row, the player on its base.
            Assert.True(me.y > oldRow + 3, GameHost.State());
            Assert.True(me.TransformHandle.gameObject.activeInHierarchy);
            // Column 0 under the player holds walkable ground in the new world.
            Assert.IsAssignableFrom<TraversableBlock>(World.Instance[0, me.y - 1]);
            Assert.Null(GameHost.FindLive("Crane"));
        }
        finally
        {
            BDebugCallback.HideSDKLogs = true;
        }
    }

    [Fact]
    public void Job8_Hazards_CycleWhileVisible_FirstHitBreaksShieldSecondEndsRun()
    {
        GameHost host = TestGame.Playing();
        try
        {
            // Slime trains on from the debug panel. A train comes (the spawner ticks every 3-6 s) ten
            // rows up; it waits while the player is more than eight rows below and sweeps its row once
            // the player climbs within range.
            host.Do("click DebugButton LaunchWidget");
            host.Do("click AllHazardsToggle SetAllHazards true");
            host.Do("click CloseButton CloseWidget");
            GameObject train = null;
            // Seven seconds covers the spawner's 3-6 s tick; the train counts as ready only once
            // it has all 30 carriages.
            waitUntil(host, () => (train = GameHost.FindLive("SlimeTrain")) != null && train.transform.childCount == 30, 7f);
            float trainX = train.transform.position.x;
            host.Do("wait 0.5");
            // Half a second later the train has not moved, as the player is still too far below.
            Assert.Equal(trainX, train.transform.position.x);
            for (int i = 0; i < 3; i++)
            {
                // Clears twelve rows of the next column and puts one step at the player's row, so
                // each "right" climbs one row: three climbs take a train ten rows up to seven,
                // inside the eight-row range.
                for (uint y = me.y; y < me.y + 12; y++) World.Instance.RemoveBlock(World.Instance[me.x + 1, y]);
                put(new TraversableBlock(me.x + 1, me.y));
                host.Do("right");
                host.Do("wait 0.7");
            }
            Assert.NotEqual(trainX, train.transform.position.x);

            // A spike block one row up, free above, to hop onto, a turret in sight and spikes out of
            // sight.
            SpikeBlock spike = put(new SpikeBlock(me.x + 1, me.y));
            // Clears the cell above the spike so the hop onto it is not blocked.
            World.Instance.RemoveBlock(World.Instance[me.x + 1, me.y + 1]);
            GameObject beam = put(new TurretBlock(me.x - 1, me.y)).TransformHandle.Find("Beam").gameObject;
            bool beamSeen = false;
            // Thirty columns away, out of sight; the end checks it never played a clip.
            tk2dSpriteAnimator farSpikes = put(new SpikeBlock(me.x + 30, me.y)).TransformHandle.GetComponentInChildren<tk2dSpriteAnimator>();
            host.Do("wait 0.3");
            tk2dSpriteAnimator spikes = spike.TransformHandle.GetComponentInChildren<tk2dSpriteAnimator>();
            Assert.True(me.ShieldActive);

            host.Do("right");
            List<string> clips = new List<string>();
            // Samples every frame (1/60 s) the spike's clip and whether the turret's beam was ever
            // on, stopping when the shield breaks.
            waitUntil(host, () => { clips.Add(spikes.CurrentClip?.name); beamSeen |= beam.activeSelf; return !me.ShieldActive; }, 4f, 1f / 60);
            Assert.False(me.ShieldActive, "spikes never hit");
            // The spike must play Rattle before Extend, a warning before the hit.
            Assert.True(clips.IndexOf("Rattle") >= 0 && clips.IndexOf("Rattle") < clips.IndexOf("Extend"), string.Join(",", clips.Distinct()));
            Assert.True(Player.LostShieldThisRound);
            // Losing the shield makes the player invulnerable for a while, so the run goes on.
            Assert.NotNull(me.PlayerGameObject.GetComponent<BInvulnerable>());
            Assert.Equal(GameState.Gameplay, BGameStateManager.CurrentGameState);

            // Standing on the spikes, the next hit ends the run.
            waitUntil(host, () =>
            {
                beamSeen |= beam.activeSelf;
                return BGameStateManager.CurrentGameState != GameState.Gameplay;
            }, 5f);
            Assert.Equal(GameState.Purgatory, BGameStateManager.CurrentGameState);
            // The run must end from the spikes, not from the player dropping off the screen.
            Assert.False(BCameraCreepAndFollow.WillPlayerBeOffScreen(me.TransformHandle.position), "fell behind instead");
            Assert.True(beamSeen, "the turret never fired");
            Assert.Null(farSpikes.CurrentClip);
        }
        finally
        {
            // Restores the flag even if an assertion failed.
            setAllHazards(false);
        }
    }

    [Fact]
    public void Job22_Scenery_BackgroundParticlesParallaxLightsScaffoldingAndColour()
    {
        GameHost host = TestGame.Start();
        Camera cam = Camera.main;
        Color before = cam.backgroundColor;
        // On the title, the background button changes the camera's background colour.
        host.Do("click BackgroundButton RandomizeColorOnClick");
        Assert.NotEqual(before, cam.backgroundColor);

        host.Do("scene Gameplay");
        // Eight seconds lets the countdown finish, as in TestGame.Playing.
        host.Do("wait 8");
        string env = EnvironmentManager.CurrentEnvironment.ToString();
        Transform camT = Camera.main.transform;
        GameObject bg = GameHost.FindLive(env + "Background");
        Assert.NotNull(bg);
        // The background is a child of the camera, so it moves with it.
        Assert.Same(camT, bg.transform.parent);
        Assert.Equal(env + "Normal1", PrefabCache.CurrentCache.Normal1.name);
        Transform particles = bg.transform.Find("AmbientParticlesRig");
        Assert.Equal(9, particles.childCount);
        Assert.All(Enumerable.Range(0, 9), i => Assert.StartsWith(env + "AmbientParticles", particles.GetChild(i).name));
        Transform scaffolding = GameHost.FindLive("ScaffoldingRig").transform;
        Assert.Equal(9, scaffolding.childCount);
        // Nine scaffolding pieces, each at a different local position.
        Assert.Equal(9, Enumerable.Range(0, 9).Select(i => scaffolding.GetChild(i).localPosition).Distinct().Count());
        // The backdrop's decor is combined into one mesh; its pieces are switched off.
        Assert.Null(GameHost.FindLive("DecorPiece1"));

        // The lights toggle every half second; a hop leads the camera aside and the creep lifts it.
        GameObject lightA = bg.transform.Find("Lights/LightA").gameObject;
        Vector3 cam0 = camT.position, scaff0 = scaffolding.localPosition, part0 = particles.localPosition;
        int blinks = 0;
        host.Do("right");
        // Seventy frames of 0.016 s is 1.12 s; a toggle every half second gives two or three
        // changes depending on where in the cycle counting starts.
        for (int i = 0; i < 70; i++)
        {
            bool lit = lightA.activeSelf;
            host.Do("wait 0.016");
            if (lit != lightA.activeSelf) blinks++;
        }
        Assert.InRange(blinks, 2, 3);
        Vector3 moved = camT.position - cam0;
        Assert.True(Mathf.Abs(moved.x) > 1f && moved.y > 1f, "camera did not move: " + moved);
        // Against the camera by the rig's scalar (read in Update, so up to a frame behind).
        Assert.InRange((scaffolding.localPosition.y - scaff0.y) / moved.y, -0.22f, -0.18f);
        // Scaffolding moves against the camera by about a fifth: a camera 5 units right shifts it
        // about 1 unit left.
        Assert.InRange((scaffolding.localPosition.x - scaff0.x) / moved.x, -0.22f, -0.18f);
        // Particles move about twice as far as scaffolding on x, while their y stays put to two
        // decimals.
        Assert.InRange((particles.localPosition.x - part0.x) / moved.x, -0.44f, -0.36f);
        Assert.Equal(part0.y, particles.localPosition.y, 2);

        // A portal's new world brings its backdrop with its own particles; the old ones leave with the old backdrop.
        groundRightWith(new PortalBlock(me.x + 1, me.y));
        host.Do("right");
        host.Do("wait 1");
        waitUntil(host, () => BGameStateManager.CurrentGameState == GameState.Gameplay, 25f, 0.5f);
        string env2 = EnvironmentManager.CurrentEnvironment.ToString();
        Assert.NotEqual(env, env2);
        // No particle object of the old environment remains after the switch.
        Assert.Null(GameHost.FindLive(env + "AmbientParticles"));
        Transform particles2 = GameHost.FindLive(env2 + "Background").transform.Find("AmbientParticlesRig");
        // The new background's rig holds nine particle clones of the new environment.
        Assert.Equal(Enumerable.Repeat(env2 + "AmbientParticles(Clone)", 9), Enumerable.Range(0, particles2.childCount).Select(i => particles2.GetChild(i).name));
    }

    [Fact]
    public void DesignedRoom_EveryColumnTopIsWalkable_BaseIsSolid_FullWorldLeftAlone()
    {
        for (int seed = 0; seed < 40; seed++)
        {
            // Seeding Unity's random makes each of the forty rooms repeatable, so a failure names
            // a seed to replay.
            UnityEngine.Random.seed = seed;
            World room = new World();
            // An empty world receives the designed room.
            DesignedSetGenerator.UpdateChunk(room);
            Assert.Equal(Enumerable.Range(-4, 9), room.Blocks.Keys.OrderBy(x => x));
            foreach (KeyValuePair<int, Dictionary<uint, Block>> column in room.Blocks)
            {
                // A column's top is its block with the highest row key.
                Block top = column.Value[column.Value.Keys.Max()];
                Assert.True(top.isBase<TraversableBlock>(), "seed " + seed + ": top of column " + column.Key + " is " + top);
                // Row 0 of every column is a plain Block, the room's base.
                Assert.Equal(typeof(Block), column.Value[0].GetType());
            }
        }
        World full = new World();
        full.AddBlock(new Block(7, 3));
        DesignedSetGenerator.UpdateChunk(full);
        // A world that already has a block gets no room, keeping just that one block.
        Assert.Single(full.AllBlocksSet);
    }

    [Fact]
    public void Difficulty_LerpsRangesClimbsLevelsAndAllHazardsFlagAllowsAll()
    {
        BDifficultyManager d = new GameObject("Difficulty").AddComponent<BDifficultyManager>();
        FloatRange range = new FloatRange(0.1f, 0.5f);
        // Values lerp over 0 to 60: 30 gives 0.1 + 0.4 × 0.5 = 0.3, and 6000 is clamped to the
        // end, 0.5.
        Assert.Equal(0.1f, d.GetLerpedValue(range, 0), 4);
        Assert.Equal(0.3f, d.GetLerpedValue(range, 30), 4);
        Assert.Equal(0.5f, d.GetLerpedValue(range, 60), 4);
        Assert.Equal(0.5f, d.GetLerpedValue(range, 6000), 4);

        // At 60 the range ends are written into GeneratorValues.
        d.UpdateMicroValues(60);
        Assert.Equal(d.CurrentDifficulty.SpikeChance.End, GeneratorValues.SpikeSpawnChance, 4);
        Assert.Equal(d.CurrentDifficulty.ElevatorChance.End, GeneratorValues.ElevatorSpawnChance, 4);

        DifficultyHazards first = d.CurrentDifficulty.AllowedHazards;
        Assert.False(first.Spikes || first.Turret || first.Slime);
        setAllHazards(true);
        try
        {
            // The same value read earlier now allows every hazard, so its getters consult the flag
            // rather than a copy taken when it was read.
            Assert.True(first.Spikes && first.Turret && first.Slime);
        }
        finally
        {
            setAllHazards(false);
        }

        // Eleven speeds: the starting level and one after each of ten climbs.
        List<float> speeds = new List<float> { d.CurrentDifficulty.ScrollSpeed };
        for (int i = 0; i < 10; i++)
        {
            d.IncreaseBaseDifficulty();
            speeds.Add(d.CurrentDifficulty.ScrollSpeed);
        }
        // Every portal climbs a level until the last, which then holds.
        Assert.True(speeds.Take(5).Zip(speeds.Skip(1).Take(4), (a, b) => b > a).All(x => x), string.Join(",", speeds));
        // The first five speeds rise strictly and every speed from the fifth on is equal, so there
        // are five levels and the last holds.
        Assert.Single(speeds.Skip(4).Distinct());
        Assert.True(d.CurrentDifficulty.AllowedHazards.Slime);
        UnityEngine.Object.Destroy(d.gameObject);
    }

    [Fact]
    public void Environment_SwitchTakesForcedOnceThenAlwaysAnother()
    {
        // Forcing the current environment still takes it, even though unforced switches never
        // repeat.
        EnvironmentManager.CurrentEnvironment = GameEnvironment.Lava;
        EnvironmentManager.ForceNextEnvironment = GameEnvironment.Lava;
        EnvironmentManager.SwitchToNextEnvironment();
        Assert.Equal(GameEnvironment.Lava, EnvironmentManager.CurrentEnvironment);
        // The forced choice is used once and then cleared.
        Assert.Null(EnvironmentManager.ForceNextEnvironment);

        HashSet<GameEnvironment> seen = new HashSet<GameEnvironment>();
        for (int i = 0; i < 200; i++)
        {
            GameEnvironment was = EnvironmentManager.CurrentEnvironment;
            EnvironmentManager.SwitchToNextEnvironment();
            Assert.NotEqual(was, EnvironmentManager.CurrentEnvironment);
            seen.Add(EnvironmentManager.CurrentEnvironment);
        }
        // Two hundred switches reach all four environments.
        Assert.Equal(4, seen.Count);
    }

    [Fact]
    public void HazardHit_InvulnerableBlocks_ShieldAbsorbsOne_NextEndsRun()
    {
        GameHost host = TestGame.Playing();
        Func<GameObject> ballOnPlayer = () =>
        {
            // A slime ball spawned on the player's position stands in for a hazard hit.
            GameObject ball = UnityEngine.Object.Instantiate(PrefabCache.CurrentCache.Slime);
            ball.transform.position = me.TransformHandle.position;
            return ball;
        };

        // Riding an elevator, then invulnerable: no hit at all, the ball stays.
        Player.InElevator = true;
        GameObject riding = ballOnPlayer();
        host.Do("wait 0.1");
        Player.InElevator = false;
        BInvulnerable guard = me.PlayerGameObject.AddComponent<BInvulnerable>();
        GameObject first = ballOnPlayer();
        host.Do("wait 0.1");
        Assert.True(me.ShieldActive);
        // Blocked hits leave their balls in place.
        Assert.True(riding != null && first != null, "a blocked hit still used up the ball");
        UnityEngine.Object.Destroy(riding);
        UnityEngine.Object.Destroy(first);
        UnityEngine.Object.Destroy(guard);
        // The wait lets the destroys take effect before the next ball.
        host.Do("wait 0.1");

        // The first real hit breaks the shield, removes the ball and adds BInvulnerable.
        GameObject second = ballOnPlayer();
        host.Do("wait 0.1");
        Assert.False(me.ShieldActive);
        Assert.True(second == null, "the ball that hit is not removed");
        Assert.NotNull(me.PlayerGameObject.GetComponent<BInvulnerable>());
        Assert.Equal(GameState.Gameplay, BGameStateManager.CurrentGameState);

        // While invulnerable a second ball does not end the run.
        ballOnPlayer();
        host.Do("wait 0.1");
        Assert.Equal(GameState.Gameplay, BGameStateManager.CurrentGameState);

        // After two seconds the invulnerability is gone, so the next ball ends the run.
        host.Do("wait 2");
        Assert.Null(me.PlayerGameObject.GetComponent<BInvulnerable>());
        ballOnPlayer();
        host.Do("wait 0.1");
        Assert.Equal(GameState.Purgatory, BGameStateManager.CurrentGameState);
    }
}
