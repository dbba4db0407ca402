/*
 * Builds the level procedurally. It lays a small stepped base at the origin, then grows a binary
 * tree of Chunk regions that fork left and right upward, each drawn as a sloped line of block
 * columns in the World. CreateCurrentEnvironment runs this as a coroutine in stages: base or
 * tutorial, origin fork, recursive forks for the requested levels, then cleanup and interactables
 * in 20-row bands across frames. After that it fills gaps beside the base and converts unsupported
 * edge blocks into floating ones. SemanticZeroPoint plus OriginYOffset gives the base row that
 * height-based difficulty and several skip rules measure from.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class ChunkGenerator
{
    /// <summary>
    /// Rows from SemanticZeroPoint to the base top, so the base pyramid has OriginYOffset + 1 rows.
    /// </summary>
    public const uint OriginYOffset = 3;

    private delegate LinkedList<Block> FillType(Chunk _parent, World _world, int _dir);

    /// <summary>
    /// Region of the fork tree, from Start (one column over and one row up from the parent's End)
    /// to End. Parent, NextLeft and NextRight are the tree links that createNewChunk sets.
    /// </summary>
    public class Chunk
    {
        public readonly IntVector Start, End;
        public Chunk Parent, NextLeft, NextRight;

        public Chunk(int _sx, int _sy, int _ex, int _ey)
        {
            Start = new IntVector(_sx, _sy);
            End = new IntVector(_ex, _ey);
        }

        public override string ToString()
        {
            return $"{Start} to {End}";
        }

        /// <summary>
        /// Hashes the Start/End text, so chunks that are equal under Equals fall into the same
        /// bucket of the Chunks HashSet.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        /// <summary>
        /// Value equality on both corners only, ignoring the links, so two chunks with the same
        /// bounds count as one in Chunks.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as Chunk;
            if (other != null) return other.Start.Equals(Start) && other.End.Equals(End);
            return false;
        }
    }

    /// <summary>
    /// Every chunk created here, including the origin, held in a HashSet under Chunk's value
    /// equality.
    /// </summary>
    public readonly ICollection<Chunk> Chunks;
    public ChunkGenerator()
    {
        Chunks = new HashSet<Chunk>();
        // Seeds Unity's global Random from the tick count and logs the seed, so each generator run
        // gives a different layout.
        Random.seed = Environment.TickCount;
        Debug.Log(Random.seed);
    }

    /// <summary>
    /// Bottom row of the base. It can be written from outside but only read here. With the tutorial
    /// on, CreateCurrentEnvironment overwrites it with the tutorial's top row.
    /// </summary>
    public static uint SemanticZeroPoint { private get; set; }

    /// <summary>
    /// The stages run in a fixed order because each later one reads the blocks the earlier ones
    /// left. The banded cleanup is awaited through BCoroutine before gap filling and floating
    /// conversion.
    /// </summary>
    public IEnumerator CreateCurrentEnvironment(World _world, int _levels)
    {
        var blocks = new HashSet<Block>();

        var upperBaseY = SemanticZeroPoint + OriginYOffset;

        // Stepped pyramid: maxX grows by one per row, so rows SemanticZeroPoint..+3 span x = 0,
        // ±1, ±2, ±3 (1, 3, 5 and 7 blocks). After the loop maxX is 4, which the gap filler below
        // reuses.
        var maxX = 0;
        for (var y = SemanticZeroPoint; y <= upperBaseY; y++)
        {
            for (var x = -maxX; x <= maxX; x++)
            {
                Block block = null;
                if (y == upperBaseY && x == 0) { block = new TraversableBlock(x, y); }
                else { block = new BreakableBlock(x, y, 1); }

                // Only blocks the set has not already seen, by Block's equality, reach the world.
                if (blocks.Add(block)) { _world.AddBlock(block); }
            }
            maxX++;
        }
        // The chained assignment sets both SemanticZeroPoint and upperBaseY to the tutorial's
        // returned row (17) and puts a traversable start block there. The origin chunk then grows
        // from above the tutorial, and later base-row checks use 17 + 3 = 20.
        if(GenerateTutorial) { _world.AddBlock(new TraversableBlock(0, upperBaseY = SemanticZeroPoint = createTutorialChunk(_world))); }

        // Zero-width origin chunk at the base top; its End is where the first two branches start.
        var origin = new Chunk(0, (int)upperBaseY, 0, (int)upperBaseY);
        Chunks.Add(origin);

        createForkInTheWorldAt(origin, _world);
        fillRecursiveLeftRight(origin, _world, _levels);

        // Go Go Gadget Random CleanUp
        yield return BCoroutine.Instance.StartCoroutine(cleanAndAddInteractables(_world));
        // Without the tutorial, each column x = -4..4 except 0 is filled with breakable blocks
        // from just above the base top up to the first existing block.
        if (!GenerateTutorial)
        {
            // BitBlock Filler
            for (var x = -maxX; x <= maxX; x++)
            {
                if (x == 0) continue;
                for (var y = upperBaseY + 1; !_world.Exists(x, y); y++)
                {
                    _world.AddBlock(new BreakableBlock(x, y, 1));
                }
            }
        }
        // Go Go Gadget Floating Islands
        var toConvert = new LinkedList<Block>();
        // A traversable-based block with nothing below it and a missing neighbour on at least one
        // side is queued as a FloatingBlock at the same cell, keeping its chunk.
        foreach (var p in _world.AllBlocksSet)
            if ((!_world.Blocks.ContainsKey(p.x) || !_world.Blocks[p.x].ContainsKey(p.y - 1)) && p.isBase<TraversableBlock>())
                if ((!_world.Blocks.ContainsKey(p.x + 1) || !_world.Blocks[p.x + 1].ContainsKey(p.y)) || (!_world.Blocks.ContainsKey(p.x - 1) || !_world.Blocks[p.x - 1].ContainsKey(p.y)))
                    toConvert.AddLast(new FloatingBlock(p.x, p.y) { ChunkHandle = p.ChunkHandle });

        // Adds happen after the scan so the world's block set isn't changed while it is being
        // enumerated.
        var cur = toConvert.First;
        while (cur != null)
        {
            _world.AddBlock(cur.Value);
            cur = cur.Next;
        }
        yield break;
    }

    /// <summary>
    /// Works upward from the base top in bands of 20 rows, yielding a frame before and after each
    /// band. Blocks are re-sorted by y for every band because cleanBlocks removes blocks. With a
    /// base of 3 and a top of 50, the bands are [3,23), [23,43) and the remainder [43,51).
    /// </summary>
    private static IEnumerator cleanAndAddInteractables(World _world)
    {
        var world = World.Instance;
        var maxY = _world.AllBlocksSet.Max(bl => bl.y);
        var baseY = SemanticZeroPoint + OriginYOffset;
        uint counter = baseY;

        while (counter + 20 < maxY)
        {
            var orderedBlocks =
                _world.AllBlocksSet.OrderBy(b => b.y)
                    .ToArray();
            yield return null;
            cleanBlocks(_world, orderedBlocks, counter, counter + 20);
            addInteractables(_world, orderedBlocks, counter, counter + 20);
            yield return null;
            counter += 20;
        }

        if (counter < maxY)
        {
            var orderedBlocks =
                _world.AllBlocksSet.OrderBy(b => b.y)
                    .ToArray();
            yield return null;
            cleanBlocks(_world, orderedBlocks, counter, maxY + 1);
            addInteractables(_world, orderedBlocks, counter, maxY + 1);
            yield return null;
        }

        // An elevator stays only if some block stands in its column at least
        // MinElevatorTravelDistance + 1 rows above it (y + 6 and up); otherwise it is replaced by
        // a plain traversable.
        var elevators = World.Instance.AllBlocksSet.OfType<ElevatorBlock>().ToList();
        foreach (var elev in elevators)
        {
            bool hasPath = false;
            for (uint i = elev.y + 1 + GeneratorValues.MinElevatorTravelDistance; i <= maxY; i++)
            {
                if (world.Exists(elev.x, i))
                {
                    hasPath = true;
                    break;
                }
            }
            if (!hasPath)
            {
                world.RemoveBlock(elev, true, 0);
                world.AddBlock(new TraversableBlock(elev.x, elev.y));
            }
        }

        // At most one portal per chunk. Each column's topmost block gets a portal above it when
        // its chunk has none yet, no portal lies within PortalConstraints of that cell, and the
        // block is traversable-based or floating.
        var chunksWithPortal = new HashSet<Chunk>();
        foreach (var column in World.Instance.Blocks)
        {
            var max = column.Value.Max(bl => bl.Key);
            var block = World.Instance[column.Key, max];
            if (!chunksWithPortal.Contains(block.ChunkHandle))
            {
                if (!blocksOfTypeInBuffer<PortalBlock>(_world, block.x, block.y + 1, GeneratorValues.PortalConstraints))
                {
                    if (block.isBase<TraversableBlock>() || block is FloatingBlock)
                    {
                        chunksWithPortal.Add(block.ChunkHandle);
                        World.Instance.AddBlock(new PortalBlock(block.x, block.y + 1));
                    }
                }
            }
        }
    }
    /// <summary>
    /// Chooses the tutorial start over the plain base, and also turns off the column filler.
    /// </summary>
    public static bool GenerateTutorial = true;

    /// <summary>
    /// Does nothing if the chunk isn't in Chunks. Otherwise it cuts links both ways: its children
    /// lose their Parent and the parent's matching branch is cleared. The chunk's own links are
    /// left as they are.
    /// </summary>
    public void RemoveChunk(Chunk _chunk)
    {
        if (!Chunks.Remove(_chunk)) return;
        if (_chunk.NextLeft != null) _chunk.NextLeft.Parent = null;

        if (_chunk.NextRight != null) _chunk.NextRight.Parent = null;

        if (_chunk.Parent != null)
        {
            if (_chunk.Parent.NextLeft == _chunk)
                _chunk.Parent.NextLeft = null;
            else if (_chunk.Parent.NextRight == _chunk)
                _chunk.Parent.NextRight = null;
        }
    }

    #region protected methods

    #region Generation Methods

    /// <summary>
    /// Grows two children from _parent, left (-1) then right (+1). The high-risk chance is lerped
    /// by the parent's middle row above the base row, clamped to 0 because the unsigned subtraction
    /// would wrap. When it hits, curRnd sends the high-risk chunk to one side and the other side
    /// gets a normal chunk, so a fork has at most one high-risk child.
    /// </summary>
    private void createForkInTheWorldAt(Chunk _parent, World _world)
    {
        var baseRowY = OriginYOffset + SemanticZeroPoint;
        var parentRow = (uint)((_parent.Start.y + _parent.End.y) / 2);

        bool renderHRHR =
            Random.value <= BDifficultyManager.Instance.GetLerpedValue(BDifficultyManager.Instance.CurrentDifficulty.HighRiskHighRewardChance,
                parentRow < baseRowY ? 0 : parentRow - baseRowY);
        bool curRnd = Random.value <= 0.5f;
        if (renderHRHR && curRnd)
        {
            fillChunkHRHR(_parent, _world, -1);
        }
        else
        {
            createWorldBlocksFromChunk(createNewChunk(_parent, -1), _world);
        }
        if (renderHRHR && !curRnd)
        {
            fillChunkHRHR(_parent, _world, 1);
        }
        else
        {
            createWorldBlocksFromChunk(createNewChunk(_parent, 1), _world);
        }
    }

    /// <summary>
    /// Forks both children of _cur, then recurses into them, adding depth levels of forking below
    /// the already-forked origin; depth 1 forks only the origin's two children.
    /// </summary>
    private void fillRecursiveLeftRight(Chunk _cur, World _world, int depth)
    {
        if (depth <= 0) return;

        var left = _cur.NextLeft;
        if (left != null) createForkInTheWorldAt(left, _world);

        var right = _cur.NextRight;
        if (right != null) createForkInTheWorldAt(right, _world);

        fillRecursiveLeftRight(left, _world, depth - 1);
        fillRecursiveLeftRight(right, _world, depth - 1);
    }

    /// <summary>
    /// Builds the tutorial at fixed rows, ignoring SemanticZeroPoint. At x = ±1..±4, rows 4–6 are
    /// breakable and row 7 traversable. Then come floating steps at (±3,8), (±2,9) and (±1,10), a
    /// floating block at (0,10) and an elevator at (0,11). space ends at 8, so it returns 8 + 3 + 5
    /// + 1 = 17, the first row the elevator check in cleanAndAddInteractables accepts.
    /// </summary>
    private uint createTutorialChunk(World _world)
    {
        uint space = 1;
        for (; space <= 4; space++)
        {
            for (var x = 1; x <= 4; x++)
            {
                if (space == 4)
                {
                    _world.AddBlock(new TraversableBlock(-x, space + OriginYOffset));
                    _world.AddBlock(new TraversableBlock(x, space + OriginYOffset));
                }
                else
                {
                    _world.AddBlock(new BreakableBlock(-x, space + OriginYOffset, 1));
                    _world.AddBlock(new BreakableBlock(x, space + OriginYOffset, 1));
                }
            }
        }
        for(int x = 3; x >= 1; x--)
        {
            _world.AddBlock(new FloatingBlock(-x, space + OriginYOffset));
            _world.AddBlock(new FloatingBlock(x, space + OriginYOffset));
            space++;
        }
        _world.AddBlock(new FloatingBlock(0, space + OriginYOffset - 1));
        _world.AddBlock(new ElevatorBlock(0, space + OriginYOffset));

        return space + OriginYOffset + GeneratorValues.MinElevatorTravelDistance + 1;
    }

    /// <summary>
    /// Uses a random slope, or _forceSlope when it is non-negative. The +1 makes MaxRowsBeforeFork
    /// reachable, since int Random.Range excludes its maximum. Example: 6 rows at slope 2 going
    /// left from End (0,10) gives Start (-1,11) and End (-3,16). The child is linked into _parent's
    /// matching branch and registered.
    /// </summary>
    private Chunk createNewChunk(Chunk _parent, int _dir, float _forceSlope = -1)
    {
        var slope = _forceSlope < 0
               ? Random.Range(BDifficultyManager.Instance.CurrentDifficulty.Generation.MinSlope, BDifficultyManager.Instance.CurrentDifficulty.Generation.MaxSlope)
               : _forceSlope;
        var maxRows = Random.Range(BDifficultyManager.Instance.CurrentDifficulty.Generation.MinRowsBeforeFork, BDifficultyManager.Instance.CurrentDifficulty.Generation.MaxRowsBeforeFork + 1);
        var maxX = _dir * (int)(maxRows / slope);

        var lastX = _parent.End.x;
        var lastY = _parent.End.y;

        var newChunk = new Chunk(lastX + _dir, lastY + 1, lastX + maxX, lastY + maxRows) { Parent = _parent };
        if (_dir == 1)
        {
            _parent.NextRight = newChunk;
        }
        else
        {
            _parent.NextLeft = newChunk;
        }

        Chunks.Add(newChunk);
        return newChunk;
    }

    enum HRHRType
    {
        KeyDoor,
        StackOCrates,
        Elevator
    }

    /// <summary>
    /// Builds a high-risk chunk at forced slope 1 with tall columns: lower cells are breakable with
    /// 2–4 hits (getBreakCount + 1), and the top cell may be a hazard. The last column holds the
    /// reward: an elevator top, a crate stack beneath, or a door above its top. For the door, a key
    /// goes above the second-to-last column's top when the player holds no key.
    /// </summary>
    private void fillChunkHRHR(Chunk _parent, World _world, int _dir)
    {
        var newChunk = createNewChunk(_parent, _dir, 1);

        var t = Random.value;
        // Picks the reward in roughly equal thirds: KeyDoor, StackOCrates, Elevator.
        var reward = (HRHRType)(t <= 0.33 ? 0 : t <= 0.66 ? 1 : 2);
        Block rewardTargetBlock = null;
        Block rewardKeyBlock = null;
        // Step from the last column back toward the one before it, used to find the key column.
        int dir = newChunk.End.x - newChunk.Start.x > 0 ? 1 : -1;
        // Counts consecutive hazard tops. A hazard is allowed only while this is below 2, and a
        // traversable resets it, so no more than two hazards appear in a row.
        int dangerCount = 0;
        BresenhamLine.Line(
            newChunk.Start.x,
            newChunk.Start.y,
            newChunk.End.x,
            newChunk.End.y,
            (sx, sy) =>
            {
                var yLen = (uint)Random.Range(BDifficultyManager.Instance.CurrentDifficulty.Generation.MinAddHeight, BDifficultyManager.Instance.CurrentDifficulty.Generation.MaxAddHeight + 1);
                for (uint y = 0; y <= yLen; y++)
                {
                    var actualY = (uint)(sy + y);

                    Block toAdd = null;
                    Action createMostOften = () =>
                    {
                        var rnd = Random.value;
                        if (dangerCount < 2)
                        {
                            // Spikes take rnd ≤ 0.2 and turrets 0.2–0.4, or also ≤ 0.2 when spikes
                            // are disallowed. Anything else, or a disallowed hazard, falls through
                            // to traversable.
                            if (rnd <= 0.2f && BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.Spikes)
                            {
                                toAdd = new SpikeBlock(sx, actualY);
                                dangerCount++;
                            }
                            else if (rnd <= 0.4 && BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.Turret) { 
                                toAdd = new TurretBlock(sx, actualY);
                                dangerCount++;
                            }
                        }
                        if (toAdd == null) { 
                            toAdd = new TraversableBlock(sx, actualY);
                            dangerCount = 0;
                        }
                    };

                    if (y == yLen)
                    {
                        if (sx == newChunk.End.x)
                        {
                            if (reward == HRHRType.Elevator) toAdd = new ElevatorBlock(sx, actualY);
                            else
                            {
                                createMostOften();
                                rewardTargetBlock = toAdd;
                            }
                        }
                        else
                        {
                            createMostOften();
                            if (newChunk.End.x - dir == sx) rewardKeyBlock = toAdd;
                        }
                    }
                    else
                    {
                        var breakCount = getBreakCount() + 1;
                        if (sx == newChunk.End.x && reward == HRHRType.StackOCrates)
                            toAdd = new CrateBlock(sx, actualY, 1);
                        else
                            toAdd = new BreakableBlock(sx, actualY, breakCount);
                    }
                    toAdd.ChunkHandle = newChunk;
                    _world.AddBlock(toAdd);
                }
                return true;
            }
        );

        // The door goes one row above rewardTargetBlock, the last column's top set in the loop.
        if (reward == HRHRType.KeyDoor)
        {
            var rewardBlock = new DoorBlock(rewardTargetBlock.x, rewardTargetBlock.y + 1, true) { ChunkHandle = newChunk };
            _world.AddBlock(rewardBlock);
            if (Player.KeyCount == 0)
            {
                var key = new KeyBlock(rewardKeyBlock.x, rewardKeyBlock.y + 1) { ChunkHandle = newChunk };
                _world.AddBlock(key);
            }
        }
    }


    /// <summary>
    /// Draws a normal chunk: each line point gets a column of yLen + 1 blocks from its row upward.
    /// The top block comes from determineTraverableType and the rest from determineBreakableType.
    /// Before each block, the difficulty manager is updated with that block's height above the base
    /// row (0 below it).
    /// </summary>
    private static void createWorldBlocksFromChunk(Chunk _chunk, World _world)
    {
        var baseRow = OriginYOffset + SemanticZeroPoint;
        BresenhamLine.Line(
            _chunk.Start.x,
            _chunk.Start.y,
            _chunk.End.x,
            _chunk.End.y,
            (sx, sy) =>
            {
                var yLen = (uint)Random.Range(BDifficultyManager.Instance.CurrentDifficulty.Generation.MinAddHeight, BDifficultyManager.Instance.CurrentDifficulty.Generation.MaxAddHeight + 1);
                for (uint y = 0; y <= yLen; y++)
                {
                    var actualY = (uint)(sy + y);

                    var diff = actualY < baseRow ? 0 : actualY - baseRow;
                    BDifficultyManager.Instance.UpdateMicroValues(diff);

                    Block toAdd = null;
                    if (y == yLen)
                    {
                        toAdd = determineTraverableType(_world, sx, actualY);
                    }
                    else
                    {
                        toAdd = determineBreakableType(_world, sx, actualY);
                    }
                    toAdd.ChunkHandle = _chunk;
                    _world.SafeAddBlock(toAdd);
                }
                return true;
            }
        );
    }

    /// <summary>
    /// Cumulative bands: rnd ≤ Crystal2 gives 2; otherwise rnd minus Crystal2 ≤ Crystal3 gives 3;
    /// else 1. With 0.1 and 0.05, rnd 0.12 becomes 0.02, giving 3.
    /// </summary>
    private static uint getBreakCount()
    {
        var rnd = Random.value;
        if (rnd <= GeneratorValues.Crystal2SpawnChance) return 2;

        rnd -= GeneratorValues.Crystal2SpawnChance;
        if (rnd <= GeneratorValues.Crystal3SpawnChance) return 3;

        return 1;
    }

    /// <summary>
    /// Crate with CrateSpawnChance, otherwise a plain breakable; the hit count comes from a
    /// separate draw in getBreakCount.
    /// </summary>
    private static Block determineBreakableType(World _world, int _x, uint _y, bool _skipCrate = false)
    {
        var rnd = Random.value;
        var i = getBreakCount();
        if (!_skipCrate && rnd <= GeneratorValues.CrateSpawnChance) return new CrateBlock(_x, _y, i);
        return new BreakableBlock(_x, _y, i);
    }

    /// <summary>
    /// Spike, elevator and turret bands are laid end to end on one roll. If the chosen band's
    /// condition fails (hazard not allowed, or one too near), the result is a traversable rather
    /// than the next band.
    /// </summary>
    private static Block determineTraverableType(World _world, int _x, uint _y)
    {
        var rnd = Random.value;
        if (rnd <= GeneratorValues.SpikeSpawnChance)
        {
            if(BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.Spikes)
                return new SpikeBlock(_x, _y);
        }
        else if ((rnd -= GeneratorValues.SpikeSpawnChance) <= GeneratorValues.ElevatorChance)
        {
            if (!blocksOfTypeInBuffer<ElevatorBlock>(_world, _x, _y, GeneratorValues.ElevatorConstraints))
                return new ElevatorBlock(_x, _y);
        }
        else if ((rnd -= GeneratorValues.ElevatorChance) <= GeneratorValues.TurretSpawnChance)
        {
            if (BDifficultyManager.Instance.CurrentDifficulty.AllowedHazards.Turret && !blocksOfTypeInBuffer<TurretBlock>(_world, _x, _y, GeneratorValues.TurretConstraints))
                return new TurretBlock(_x, _y);
        }

        return new TraversableBlock(_x, _y);
    }

    /// <summary>
    /// Walks the y-sorted array and stops at _endY. It skips rows below _startY, rows at or below
    /// the base row, and blocks no longer in their cell. It clears headroom above traversables and
    /// removes blocks resting directly on a traversable above the base, sparing pickups, enterables
    /// and the player's block.
    /// </summary>
    private static void cleanBlocks(World _world, Block[] _orderBlocks, uint _startY, uint _endY)
    {
        for (var i = 0; i < _orderBlocks.Length; i++)
        {
            var worldBlock = _orderBlocks[i];
            if (worldBlock.y >= _endY) break;
            if (worldBlock.y < _startY || worldBlock.y <= OriginYOffset + SemanticZeroPoint) continue;
            // Earlier removals in this pass may have emptied or replaced this cell.
            if (_world[worldBlock.x, worldBlock.y] != worldBlock) continue;

            var down = _world[worldBlock.x, worldBlock.y - 1];
            var up = _world[worldBlock.x, worldBlock.y + 1];

            if (Player.PlayerBlock != null && up == Player.PlayerBlock) continue;

            if (worldBlock is TraversableBlock && up != null && !(up is PickupBlock) && !(up is EnterableBlock))
                _world.RemoveBlock(up, true, 0);
            if (down is TraversableBlock && down.y > OriginYOffset + SemanticZeroPoint && !(worldBlock is PickupBlock) && !(worldBlock is EnterableBlock))
                _world.RemoveBlock(worldBlock, true, 0);
        }
    }

    /// <summary>
    /// Places at most one item in the empty cell above each traversable-based or floating block at
    /// least one row above the base row. In the key band, above KeyMinY and away from doors, it
    /// places a key if the player has none and no key is nearby, otherwise a door. The next band,
    /// CoinChance wide, gives a coin.
    /// </summary>
    private static void addInteractables(World _world, Block[] _orderedBlocks, uint _startY, uint _endY)
    {
        for (var i = 0; i < _orderedBlocks.Length; i++)
        {
            var block = _orderedBlocks[i];
            var rnd = Random.value;
            var keyX = block.x;
            var keyY = block.y + 1;

            if (block.y >= _endY) break;
            if (block.y < _startY) continue;
            if (!block.isBase<TraversableBlock>() && !(block is FloatingBlock)) continue;
            if (block.y < OriginYOffset + SemanticZeroPoint + 1) continue;

            if (_world.Exists(keyX, keyY)) continue;
            if (_world[block.x, block.y] != block) continue;

            Block spawn = null;
            if (rnd <= GeneratorValues.KeySpawnChance)
            {
                if (keyY - SemanticZeroPoint > BDifficultyManager.Instance.CurrentDifficulty.KeyMinY &&
                    !blocksOfTypeInBuffer<DoorBlock>(_world, keyX, keyY, GeneratorValues.KeyConstraints))
                {
                    if (Player.KeyCount == 0)
                    {
                        if (!blocksOfTypeInBuffer<KeyBlock>(_world, keyX, keyY, GeneratorValues.KeyConstraints))
                            spawn = new KeyBlock(keyX, keyY);
                    }
                    else
                        spawn = new DoorBlock(keyX, keyY, true);
                }
            }
            else if ((rnd -= GeneratorValues.KeySpawnChance) <= GeneratorValues.CoinChance)
                spawn = new CoinBlock(keyX, keyY);
            else
            {
                continue;
            }

            if (spawn != null) _world.SafeAddBlock(spawn);
        }
    }

    /// <summary>
    /// True if any T lies in the rectangle of ±BufferX columns and ±BufferY rows around (_x, _y),
    /// excluding the centre. PortalConstraints (5, 8) scans 11 columns by 17 rows.
    /// </summary>
    private static bool blocksOfTypeInBuffer<T>(World _world, int _x, uint _y, SpawnConstraints _buffer) where T : Block
    {
        for (var bufferX = 0; bufferX <= _buffer.BufferX; bufferX++)
        {
            for (uint bufferY = 0; bufferY <= _buffer.BufferY; bufferY++)
            {
                if (bufferX == 0 && bufferY == 0) continue;

                if (_world.Blocks.ContainsKey(_x + bufferX))
                {
                    var row = _world.Blocks[_x + bufferX];
                    if (row.ContainsKey(_y + bufferY) && row[_y + bufferY] is T) return true;
                    if (row.ContainsKey(_y - bufferY) && row[_y - bufferY] is T) return true;
                }

                if (_world.Blocks.ContainsKey(_x - bufferX))
                {
                    var row = _world.Blocks[_x - bufferX];
                    if (row.ContainsKey(_y + bufferY) && row[_y + bufferY] is T) return true;
                    if (row.ContainsKey(_y - bufferY) && row[_y - bufferY] is T) return true;
                }
            }
        }
        return false;
    }

    #endregion Generation Methods

    #endregion protected methods
}
