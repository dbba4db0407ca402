using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The block grid of the level: column x, then row y, to the one block in that cell. The player
/// is a block of the grid too. While the player is in a special (secret) room, Instance is the
/// room and the main world waits aside, hidden.
/// </summary>
public class World
{
	public static World Instance { get; private set; } = new World();
	public static bool InSpecial { get; private set; }

	private static World mainWorld;
	private static PlayerBlock mainPlayer;
	private static List<GameObject> hiddenVisuals;

	public Dictionary<int, Dictionary<uint, Block>> Blocks { get; } = new Dictionary<int, Dictionary<uint, Block>>();
	/// <summary>
	/// The blocks of the grid. Blocks are equal by cell, so this holds one block per cell.
	/// </summary>
	public HashSet<Block> AllBlocksSet { get; } = new HashSet<Block>();

	/// <summary>
	/// The door whose cell the player holds, out of the grid meanwhile. It goes back when the
	/// player moves on unless it was entered, so a door reached without a key can be opened later.
	/// </summary>
	private DoorBlock coveredDoor;

	/// <summary>
	/// The block in that cell, or null when it is empty.
	/// </summary>
	public Block this[int _x, uint _y]
	{
		get
		{
			Dictionary<uint, Block> column;
			Block block;
			return Blocks.TryGetValue(_x, out column) && column.TryGetValue(_y, out block) ? block : null;
		}
	}

	public bool Exists(int _x, uint _y)
	{
		return this[_x, _y] != null;
	}

	/// <summary>
	/// Puts the block in its cell. A different block already there is removed, visual included.
	/// </summary>
	public void AddBlock(Block _block)
	{
		Block old = this[_block.x, _block.y];
		if (old == _block)
		{
			return;
		}
		if (old != null)
		{
			RemoveBlock(old);
		}
		attach(_block);
	}

	/// <summary>
	/// As AddBlock, but an occupied cell keeps its block.
	/// </summary>
	public void SafeAddBlock(Block _block)
	{
		if (!Exists(_block.x, _block.y))
		{
			attach(_block);
		}
	}

	/// <summary>
	/// Takes the block out of the grid if it still holds its cell (a pickup, door or portal the
	/// player stepped into no longer does). With _releaseVisual its visual goes back to its pool,
	/// or is destroyed when it has none or while in a special room. The third argument is 0 at
	/// every call and has no effect.
	/// </summary>
	public void RemoveBlock(Block _block, bool _releaseVisual = true, int _ = 0)
	{
		if (_block == null)
		{
			return;
		}
		detach(_block);

		if (_releaseVisual)
		{
			releaseVisual(_block);
		}
	}

	/// <summary>
	/// Moves the block to another cell. What held that cell (a pickup, door or portal the player
	/// steps into) leaves the grid but keeps its visual, which its own handling removes; a door
	/// not entered comes back when the player moves on. With _moveTransform false the visual
	/// stays where it is, for callers that animate it themselves.
	/// </summary>
	public void MoveBlockTo(Block _block, int _x, uint _y, bool _moveTransform)
	{
		detach(_block);
		Block displaced = this[_x, _y];
		if (displaced != null)
		{
			detach(displaced);
		}
		relocate(_block, _x, _y, _moveTransform);
		attach(_block);

		if (_block is PlayerBlock)
		{
			if (coveredDoor != null && !coveredDoor.HasBeenEntered && !Exists(coveredDoor.x, coveredDoor.y))
			{
				attach(coveredDoor);
			}
			coveredDoor = displaced as DoorBlock;
		}
	}

	/// <summary>
	/// Moves the block and its visual one row down.
	/// </summary>
	public void MoveBlockDown(Block _block)
	{
		MoveBlockTo(_block, _block.x, _block.y - 1, true);
	}

	/// <summary>
	/// The unbroken stack of blocks right above the block, lowest first; it ends at the first
	/// empty cell.
	/// </summary>
	public List<Block> GetAllBlocksAbove(Block _block)
	{
		var above = new List<Block>();
		for (uint y = _block.y + 1; Exists(_block.x, y); ++y)
		{
			above.Add(this[_block.x, y]);
		}
		return above;
	}

	/// <summary>
	/// Creates Player.PlayerBlock one row above the lowest walkable block of column 0, the top of
	/// the base pyramid, where every run and every new world starts; whatever was generated in
	/// that cell gives way. The shield comes with it unless it was lost this round.
	/// </summary>
	public void AddPlayer()
	{
		uint baseTop = Blocks[0].Values.Where(b => b is TraversableBlock).Min(b => b.y);

		Player.PlayerBlock = new PlayerBlock(0, baseTop + 1, !Player.LostShieldThisRound);
		AddBlock(Player.PlayerBlock);
	}

	/// <summary>
	/// Drops every block of the chunks lying wholly below the row, visuals included, and unlinks
	/// those chunks from the generator. A chunk's height is that of its highest block; a chunk
	/// without blocks counts by its corners. Blocks of no chunk (base, pickups) stay.
	/// </summary>
	public void PruneChunks(uint _belowRow, ChunkGenerator _generator)
	{
		ILookup<ChunkGenerator.Chunk, Block> byChunk = AllBlocksSet.Where(b => b.ChunkHandle != null).ToLookup(b => b.ChunkHandle);

		foreach (ChunkGenerator.Chunk chunk in _generator.Chunks.ToList())
		{
			List<Block> blocks = byChunk[chunk].ToList();
			uint top = blocks.Count > 0 ? blocks.Max(b => b.y) : (uint)Math.Max(chunk.Start.y, chunk.End.y);
			if (top >= _belowRow)
			{
				continue;
			}

			blocks.ForEach(b => RemoveBlock(b));
			_generator.RemoveChunk(chunk);
		}
	}

	/// <summary>
	/// Releases or destroys every visual of the grid, the player's included, and empties it.
	/// </summary>
	public void DestroyWorld()
	{
		foreach (Block block in AllBlocksSet)
		{
			releaseVisual(block);
		}
		Blocks.Clear();
		AllBlocksSet.Clear();
		coveredDoor = null;
	}

	/// <summary>
	/// Sets the main world aside, hidden, and builds a special room from the designed set: the
	/// player enters on the leftmost walkable column and an open door back waits on the rightmost.
	/// The camera follows without creeping. A choice made with BDebugCallback.ForceSpecial seeds
	/// the room's random heights and hits, so it picks one variant; it is used once.
	/// </summary>
	public static IEnumerator CreateSpecialRoomWorld()
	{
		if (InSpecial)
		{
			yield break;
		}

		if (BDebugCallback.ForceSpecial.HasValue)
		{
			UnityEngine.Random.seed = BDebugCallback.ForceSpecial.Value;
			BDebugCallback.ForceSpecial = null;
		}

		// A visibility pass still walking the main world would show its blocks again.
		if (BWorldRenderer.Instance != null)
		{
			BWorldRenderer.Instance.StopCoroutine("hideUnSeeableBlocks");
		}

		mainWorld = Instance;
		mainPlayer = Player.PlayerBlock;
		hiddenVisuals = mainWorld.AllBlocksSet
			.Where(b => b != mainPlayer && b.TransformHandle && b.TransformHandle.gameObject.activeSelf)
			.Select(b => b.TransformHandle.gameObject).ToList();
		hiddenVisuals.ForEach(go => go.SetActive(false));
		// The door just used left the grid when the player stepped in, so it is hidden apart.
		BInputManager.Instance.SetDoorToSpecialVisible(false);

		InSpecial = true;
		Instance = new World();
		DesignedSetGenerator.UpdateChunk(Instance);

		List<Block> tops = Instance.Blocks.OrderBy(kv => kv.Key).Select(kv => kv.Value[kv.Value.Keys.Max()])
			.Where(b => b is TraversableBlock).ToList();

		// The player figure moves into the room with its shield, trail and jump.
		var player = new PlayerBlock(tops.First().x, tops.First().y + 1, mainPlayer.ShieldActive);
		player.PlayerGameObject = mainPlayer.PlayerGameObject;
		player.PlayerAnimator = mainPlayer.PlayerAnimator;
		player.TransformHandle = mainPlayer.TransformHandle;
		Player.PlayerBlock = player;
		Instance.AddBlock(player);

		var door = new DoorBlock(tops.Last().x, tops.Last().y + 1, false);
		Instance.AddBlock(door);
		BInputManager.Instance.SetDoorInSpecial(door);

		foreach (Block block in Instance.AllBlocksSet.Where(b => b != player))
		{
			GameObject visual = block.CreateVisual(true);
			if (visual != null && BWorldRenderer.Instance != null)
			{
				visual.transform.SetParent(BWorldRenderer.Instance.BlockParent, true);
			}
		}

		player.UpdateLocationAndTransform(player.x, player.y, true);
		followFrom(player, false);

		BGameCenterManager.ReportProgress(GameCenterConstants.AchFirstSecretRoom, 100.0f);
		BGameStateManager.CurrentGameState = GameState.Gameplay;
	}

	/// <summary>
	/// Tears the special room down and brings back the main world, with the player where it
	/// entered and the camera following and creeping again. Does nothing outside a special room.
	/// </summary>
	public static IEnumerator DestroySpecialRoomWorld()
	{
		if (!InSpecial)
		{
			yield break;
		}

		// The figure belongs to the main player, so the room must not destroy it.
		Instance.RemoveBlock(Player.PlayerBlock, false);
		Instance.DestroyWorld();

		Instance = mainWorld;
		InSpecial = false;
		Player.PlayerBlock = mainPlayer;
		mainWorld = null;
		mainPlayer = null;

		hiddenVisuals.Where(go => go != null).ToList().ForEach(go => go.SetActive(true));
		hiddenVisuals = null;

		if (BInputManager.Instance != null)
		{
			BInputManager.Instance.SetDoorToSpecialVisible(true);
			BInputManager.Instance.SetDoorInSpecial(null);
		}

		if (Player.PlayerBlock != null && Player.PlayerBlock.TransformHandle)
		{
			Player.PlayerBlock.UpdateLocationAndTransform(Player.PlayerBlock.x, Player.PlayerBlock.y, true);
			followFrom(Player.PlayerBlock, true);
		}
	}

	/// <summary>
	/// Puts the camera at once where its follow settles for the player, and follows from there.
	/// The follow being replaced is switched off first: it would still run this frame and take
	/// the figure, moved far from its old cell, for fallen off screen.
	/// </summary>
	private static void followFrom(PlayerBlock _player, bool _doCreep)
	{
		BCameraCreepAndFollow oldFollow = Camera.main.GetComponent<BCameraCreepAndFollow>();
		if (oldFollow)
		{
			oldFollow.enabled = false;
		}

		Transform cam = Camera.main.transform;
		Vector3 focal = PlayerBlock.PlayerToWorldSpace(_player.x, _player.y + BCameraCreepAndFollow.FocalPointDeltaY);
		cam.position = new Vector3(focal.x, focal.y, cam.position.z);
		BCameraCreepAndFollow.Go(_player, _doCreep);
	}

	private void attach(Block _block)
	{
		Dictionary<uint, Block> column;
		if (!Blocks.TryGetValue(_block.x, out column))
		{
			Blocks[_block.x] = column = new Dictionary<uint, Block>();
		}
		column[_block.y] = _block;
		AllBlocksSet.Add(_block);
	}

	private void detach(Block _block)
	{
		if (this[_block.x, _block.y] != _block)
		{
			return;
		}
		Blocks[_block.x].Remove(_block.y);
		if (Blocks[_block.x].Count == 0)
		{
			Blocks.Remove(_block.x);
		}
		AllBlocksSet.Remove(_block);
	}

	/// <summary>
	/// Blocks change cell only through UpdateLocationAndTransform, which needs a visual; a block
	/// without one gets its cell set directly.
	/// </summary>
	private static void relocate(Block _block, int _x, uint _y, bool _moveTransform)
	{
		if (!_block.TransformHandle)
		{
			typeof(Block).GetProperty("x").SetValue(_block, _x);
			typeof(Block).GetProperty("y").SetValue(_block, _y);
			return;
		}

		Vector3 position = _block.TransformHandle.position;
		_block.UpdateLocationAndTransform(_x, _y, true);
		if (!_moveTransform)
		{
			_block.TransformHandle.position = position;
		}
	}

	private static void releaseVisual(Block _block)
	{
		if (!_block.TransformHandle)
		{
			return;
		}
		if (InSpecial || !_block.ReleaseInPool())
		{
			GameObject.Destroy(_block.TransformHandle.gameObject);
		}
		_block.TransformHandle = null;
	}
}
