/*
 * Debug panel whose setter methods write switches into static properties, so the values outlive
 * the panel and can be read without an instance. Start copies those values back into whichever
 * controls are assigned; other methods restart into a chosen environment, enter a special world,
 * grant coins or clear the free-gift wait.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BDebugCallback : MonoBehaviour
{
	public Dropdown EnvironmentDropdown;
	public Toggle InvulnerableToggle;
	public Toggle AlwaysPlayAdToggle;
	public Toggle AlwaysEarnOppToggle;
	public Toggle UnlockCharactersToggle;
	public Toggle UnlockBadgesToggle;
	public Toggle UnlockTrailsToggle;
	public Toggle ShowSponsorToggle;
	public Toggle AllHazardsToggle;

	public static int? ForceSpecial;
	public static bool HideSDKLogs = true;

	/// <summary>
	/// Each control is optional, so unassigned ones are skipped and the rest show the current
	/// static values when the panel opens.
	/// </summary>
	void Start()
	{
		if (EnvironmentDropdown)
			EnvironmentDropdown.value = (int) EnvironmentManager.CurrentEnvironment;

		if (AlwaysPlayAdToggle)
			AlwaysPlayAdToggle.isOn = SkipAds;

		if (AlwaysEarnOppToggle)
			AlwaysEarnOppToggle.isOn = AlwaysEarnOpp;

		if (ShowSponsorToggle)
			ShowSponsorToggle.isOn = ShowSponsor;

		if (UnlockCharactersToggle)
			UnlockCharactersToggle.isOn = UnlockCharacters;

		if (UnlockBadgesToggle)
			UnlockBadgesToggle.isOn = UnlockBadges;

		if (UnlockTrailsToggle)
			UnlockTrailsToggle.isOn = UnlockTrails;

		if (InvulnerableToggle)
			InvulnerableToggle.isOn = Invulnerable;

		if (AllHazardsToggle)
			AllHazardsToggle.isOn = AllHazards;
	}

	public void SetEnvironmentTo(int _to)
	{
		// Picking the environment already running does nothing, which also covers the value Start
		// writes into the dropdown.
		if (_to != (int) EnvironmentManager.CurrentEnvironment)
		{
			CloseWidget();
			OverlayInstantiater.TransitionOutCurrentOverlay(true);
			// The forced environment is stored after the overlays close and before the restart is
			// requested.
			EnvironmentManager.ForceNextEnvironment = (GameEnvironment) _to;
			BGameStateManager.DebugRestart();
			BUICallback.isPaused = false;
		}
	}

	public void GoToSpecialWorld(int _special)
	{
		if (!World.InSpecial)
		{
			// ForceSpecial stays set after this call, and the state becomes Transition while the
			// special world is built in a coroutine.
			ForceSpecial = _special;

			CloseWidget();

			BGameStateManager.CurrentGameState = GameState.Transition;
			StartCoroutine(World.CreateSpecialRoomWorld());

			BUICallback.isPaused = false;
		}
	}

	public void Add100Coins()
	{
		// Adds 10000 and saves right away so the coins persist.
		Player.CoinCount += 10000;

		SaveLoadManager.Save();
	}

	public static bool SkipAds { get; private set; }
	public void SetShouldSkipAds(bool _val)
	{
		SkipAds = _val;
	}

	public static bool AlwaysEarnOpp { get; private set; }
	public void SetShouldAlwaysEarnOpp(bool _val)
	{
		AlwaysEarnOpp = _val;
	}

	public static bool ShowSponsor { get; private set; }
	public void SetShouldShowSponsor(bool _val)
	{
		ShowSponsor = _val;
	}

	public void ZeroOutWaitTimeForGift()
	{
		// Backdates the stored time by the current tier's full wait; with a 4-hour tier it becomes
		// four hours before now.
		GiftSpawner.TimeSinceLastFreeGift = DateTime.UtcNow.Subtract(GiftSpawner.HoursTillFreeGift[GiftSpawner.FreeGiftWaitTier]);
	}

	public void CloseWidget()
	{
		OverlayInstantiater.TransitionOutCurrentOverlay(false);
	}

	public static bool UnlockCharacters { get; private set; }
	public void SetUnlockCharacters(bool _val)
	{
		UnlockCharacters = _val;
	}

	public static bool UnlockBadges { get; private set; }
	public void SetUnlockBadges(bool _val)
	{
		UnlockBadges = _val;
	}

	public static bool UnlockTrails { get; private set; }
	public void SetUnlockTrails(bool _val)
	{
		UnlockTrails = _val;
	}

	public static bool Invulnerable { get; private set; }
	public void SetInvulnerable(bool _val)
	{
		Invulnerable = _val;
	}

	public static bool AllHazards { get; private set; }
	public void SetAllHazards(bool _val)
	{
		AllHazards = _val;
	}
}
