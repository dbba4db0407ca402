using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player manager: the block the player is, the current round's flags and the saved profile
/// (coins, keys, unlocked and equipped items). Saved members are restored by SaveLoadManager.
/// </summary>
public static class Player
{
	/// <summary>
	/// Finds the block a tap acts on; BInputManager queues these and calls each again when it runs.
	/// </summary>
	public delegate Block BlockGetter();

	public static event Action<uint> HandleCoinCountChange;

	private static uint coinCount;
	private static BJumpMotion currentJumpMotion;
	private static List<BoostBadgeEquipable> debugBadges;

	/// <summary>
	/// What was bought or won, which the save keeps; the Unlocked lists' setters set these.
	/// </summary>
	public static List<Skin> OwnedSkins { get; private set; } = new List<Skin> { default(Skin) };
	public static List<Trail> OwnedTrails { get; private set; } = new List<Trail> { default(Trail) };
	public static List<BoostBadgeEquipable> OwnedBadges { get; private set; } = new List<BoostBadgeEquipable>();
	public static PlayerBlock PlayerBlock { get; set; }
	public static BTrailController CurrentTrailController { get; set; }
	public static int KeyCount { get; set; }
	public static Skin CurrentSkin { get; set; }
	public static Trail CurrentTrail { get; set; }
	/// <summary>
	/// Null while no badge is equipped.
	/// </summary>
	public static BoostBadgeEquipable CurrentBoostBadge { get; set; }
	public static bool InElevator { get; set; }
	public static bool LostShieldThisRound { get; set; }
	public static bool HasSeenFirstReviveOpp { get; set; }
	public static bool HasSeenAgreement { get; set; }
	public static bool HideBuyPrizeOverlay { get; set; }

	/// <summary>
	/// Every change, even to the same value, is announced through HandleCoinCountChange.
	/// </summary>
	public static uint CoinCount
	{
		get { return coinCount; }
		set
		{
			coinCount = value;
			if (HandleCoinCountChange != null)
			{
				HandleCoinCountChange(coinCount);
			}
		}
	}

	/// <summary>
	/// Set when the player figure is built. From then on, while the debug flag Invulnerable is on,
	/// the figure always carries a BInvulnerable, so hazards and the fall check of a move spare it.
	/// </summary>
	public static BJumpMotion CurrentJumpMotion
	{
		get { return currentJumpMotion; }
		set
		{
			currentJumpMotion = value;
			if (value != null)
			{
				value.StartCoroutine(keepInvulnerableWhileDebugFlag(value.gameObject));
			}
		}
	}

	/// <summary>
	/// While the debug flag UnlockCharacters is on, every skin counts as owned.
	/// </summary>
	public static List<Skin> UnlockedSkins
	{
		get { return BDebugCallback.UnlockCharacters ? EnumUtil.GetValues<Skin>().ToList() : OwnedSkins; }
		set { OwnedSkins = value; }
	}

	/// <summary>
	/// While the debug flag UnlockTrails is on, every trail counts as owned.
	/// </summary>
	public static List<Trail> UnlockedTrails
	{
		get { return BDebugCallback.UnlockTrails ? EnumUtil.GetValues<Trail>().ToList() : OwnedTrails; }
		set { OwnedTrails = value; }
	}

	/// <summary>
	/// While the debug flag UnlockBadges is on, every badge counts as owned: a type not owned is
	/// given a badge kept for the session only.
	/// </summary>
	public static List<BoostBadgeEquipable> UnlockedBadges
	{
		get
		{
			if (!BDebugCallback.UnlockBadges) { return OwnedBadges; }
			debugBadges = debugBadges ?? EnumUtil.GetValues<BoostBadge>().Select(b => new BoostBadgeEquipable(b)).ToList();
			return OwnedBadges.Concat(debugBadges.Where(d => !OwnedBadges.Any(b => b.Type == d.Type))).ToList();
		}
		set { OwnedBadges = value; }
	}

	/// <summary>
	/// A badge works only while it is equipped and fully charged.
	/// </summary>
	public static bool IsBadgeUsable(BoostBadge _badge)
	{
		return CurrentBoostBadge != null && CurrentBoostBadge.Type == _badge && CurrentBoostBadge.IsFullyCharged;
	}

	public static void UnlockSkin(Skin _skin)
	{
		addMissing(OwnedSkins, new[] { _skin });
		SaveLoadManager.Save();
	}

	public static void UnlockTrail(Trail _trail)
	{
		addMissing(OwnedTrails, new[] { _trail });
		SaveLoadManager.Save();
	}

	public static void UnlockBadge(BoostBadge _badge)
	{
		if (!OwnedBadges.Any(b => b.Type == _badge))
		{
			OwnedBadges.Add(new BoostBadgeEquipable(_badge));
		}
		SaveLoadManager.Save();
	}

	public static void EquipSkinIfUnlocked(Skin _skin)
	{
		if (UnlockedSkins.Contains(_skin))
		{
			CurrentSkin = _skin;
			SaveLoadManager.Save();
		}
	}

	public static void EquipTrailIfUnlocked(Trail _trail)
	{
		if (UnlockedTrails.Contains(_trail))
		{
			CurrentTrail = _trail;
			SaveLoadManager.Save();
		}
	}

	/// <summary>
	/// Equips the unlocked badge object of that type, keeping its charge and uses.
	/// </summary>
	public static void EquipBadgeIfUnlocked(BoostBadge _badge)
	{
		BoostBadgeEquipable unlocked = UnlockedBadges.FirstOrDefault(b => b.Type == _badge);
		if (unlocked != null)
		{
			CurrentBoostBadge = unlocked;
			SaveLoadManager.Save();
		}
	}

	/// <summary>
	/// Clears the state of the round; the saved profile is kept.
	/// </summary>
	public static void Reset()
	{
		PlayerBlock = null;
		InElevator = false;
		LostShieldThisRound = false;
	}

	public static void MoveLeft()
	{
		queueMove(-1);
	}

	public static void MoveRight()
	{
		queueMove(1);
	}

	private static void queueMove(int _dir)
	{
		if (PlayerBlock != null && BInputManager.Instance != null)
		{
			BInputManager.Instance.AddInputToQueue(() => blockToActOn(PlayerBlock.x + _dir));
		}
	}

	/// <summary>
	/// The block a tap toward column _x acts on, seen from the player's row. A solid block level
	/// with the player is broken when breakable, or hopped onto when walkable with room above it
	/// (else the breakable block above it is broken). With that cell open, the player drops onto
	/// the highest solid block below it. Coins, keys, doors and portals are not solid: the player
	/// steps into their cells. When nothing can be done, the block under the player is returned,
	/// which BInputManager takes as a move of zero columns.
	/// </summary>
	private static Block blockToActOn(int _x)
	{
		World world = World.Instance;
		uint y = PlayerBlock.y;
		Block standing = world[PlayerBlock.x, y - 1];
		Block level = solid(world[_x, y]);

		if (level is BreakableBlock)
		{
			return level;
		}
		if (level is TraversableBlock)
		{
			Block above = solid(world[_x, y + 1]);
			return above == null ? level : (above as BreakableBlock) ?? standing;
		}
		if (level == null && world.Blocks.ContainsKey(_x))
		{
			for (uint below = y; below-- > 0;)
			{
				Block ground = solid(world[_x, below]);
				if (ground != null)
				{
					return (ground is TraversableBlock || ground is BreakableBlock) ? ground : standing;
				}
			}
		}
		return standing;
	}

	private static Block solid(Block _block)
	{
		return (_block is PickupBlock || _block is EnterableBlock) ? null : _block;
	}

	private static void addMissing<T>(List<T> _list, IEnumerable<T> _values)
	{
		foreach (T value in _values)
		{
			if (!_list.Contains(value)) { _list.Add(value); }
		}
	}

	/// <summary>
	/// Runs on the figure's BJumpMotion, so it ends with the figure.
	/// </summary>
	private static IEnumerator keepInvulnerableWhileDebugFlag(GameObject _figure)
	{
		while (true)
		{
			if (BDebugCallback.Invulnerable && !_figure.GetComponent<BInvulnerable>())
			{
				_figure.AddComponent<BInvulnerable>();
			}
			yield return null;
		}
	}
}
