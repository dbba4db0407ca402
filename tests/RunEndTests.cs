/*
 * Drives the game through a GameHost by issuing text commands (waits, taps, clicks, key presses,
 * scene loads), then checks the log lines each command returns along with static game state. The
 * helpers at the top end a run in two ways: by dropping hazards on the player, or by standing
 * still until the state leaves Gameplay. The prize helper builds on the second of these. Every
 * fact starts from TestGame.Playing or TestGame.Start, and many steps depend on waits long enough
 * for animations and delayed screens to finish. Static fields are often set directly so that the
 * step after them reads a chosen state.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs 10, 11, 12 and 15 (death and revive, results, pause, prize machine) played through the
/// host, then the overlay, fade, mute, revive-countdown and network rules they rest on.
/// </summary>
public class RunEndTests
{
    /// <summary>
    /// Looks an object up by name among live objects through the host. Job11 and NoNetwork compare
    /// the result with null to tell whether an optional banner or image is shown.
    /// </summary>
    private static GameObject live(string _name) => GameHost.FindLive(_name);

    /// <summary>
    /// Dereferences both the lookup and GetComponent, so it only suits objects the step expects to
    /// exist and to carry a Text.
    /// </summary>
    private static string text(string _name) => live(_name).GetComponent<Text>().text;

    /// <summary>
    /// A gift or prize that unlocks exactly one item raises this total by one. Job11 and Job15
    /// compare it against a value taken before.
    /// </summary>
    private static int unlockedCount => Player.UnlockedSkins.Count + Player.UnlockedTrails.Count + Player.UnlockedBadges.Count;

    /// <summary>A slime ball lands on the player (a hazard hit).</summary>
    private static void slimeHit()
    {
        // The new slime is placed at the player's current position, so the hit comes from where
        // the player stands.
        GameObject slime = UnityEngine.Object.Instantiate(PrefabCache.CurrentCache.Slime);
        slime.transform.position = Player.PlayerBlock.PlayerGameObject.transform.position;
    }

    /// <summary>Hazard hits until the run ends: the first breaks the run's shield, the next one
    /// (after the shield's brief invulnerability) kills. Returns what the host printed.</summary>
    private static string dieByHazard(GameHost _h)
    {
        string t = "";
        // The 2.2 second wait between the two hits is what lets the second one count. A shorter
        // wait could land inside the shield's invulnerability, and the run would go on.
        if (Player.PlayerBlock.ShieldActive)
        {
            slimeHit();
            t += _h.Do("wait 2.2");
        }
        slimeHit();
        // The logs of all waits are joined, so a caller can search one string for the Gameplay to
        // Purgatory change.
        return t + _h.Do("wait 0.05");
    }

    /// <summary>Stands still until the camera creep leaves the player below the screen (no revive
    /// for that), then lets the results screen come in.</summary>
    private static string dieBehind(GameHost _h)
    {
        string t = "";
        // Waits one second at a time, for at most 40 seconds, and stops as soon as the state
        // leaves Gameplay. If it never does, the loop still ends after 40 rounds and the final
        // wait runs anyway.
        for (int i = 0; i < 40 && BGameStateManager.CurrentGameState == GameState.Gameplay; i++) t += _h.Do("wait 1");
        // The extra five seconds let the results screen come in, since callers click its buttons
        // right after.
        return t + _h.Do("wait 5");
    }

    /// <summary>A run ends, the player holds 250 coins, opens the prize machine from the results and
    /// presses its button; returns what that printed.</summary>
    private static string openPrizeConfirmation(GameHost _h)
    {
        // The death log is discarded; only what the prize clicks print is returned.
        dieBehind(_h);
        // 250 coins covers the 200-coin price that Job15 checks and leaves the 50 that test
        // expects after buying.
        Player.CoinCount = 250;
        _h.Do("wait 0.2");
        // The first click opens the machine from the results. The second presses the machine's
        // button, which brings up the buy confirmation in Job15.
        return _h.Do("click WinAPrizeReadyButton PlayWinAPrize") + _h.Do("wait 1.5")
            + _h.Do("click PrizeButton OnEventButtonPressed") + _h.Do("wait 0.5");
    }

    /// <summary>Taps left and right until the player has climbed a row or two, then lets an elevator
    /// reached on the way end its ride.</summary>
    private static void climb(GameHost _h)
    {
        // i % 4 gives 0 and 1 for left and 2 and 3 for right, so the taps go left, left, right,
        // right. The loop makes at most 12 taps and stops once the score reaches 2.
        for (int i = 0; i < 12 && ScoreManager.CurrentScore < 2; i++)
        {
            _h.Do(i % 4 < 2 ? "left" : "right");
            _h.Do("wait 0.6");
        }
        // Waits up to ten seconds, in half-second steps, so the caller's next step does not begin
        // during a ride.
        for (int i = 0; i < 20 && Player.InElevator; i++) _h.Do("wait 0.5");
    }

    [Fact]
    public void Job10_DeathPlaysHitOffersReviveAndTheAdRevivesInvulnerable()
    {
        GameHost h = TestGame.Playing();
        string t = dieByHazard(h);

        // The hit moves the state into Purgatory, and at that moment the animator is on TakeHit.
        Assert.Contains("[state] Gameplay -> Purgatory", t);
        Assert.Equal("TakeHit", Player.PlayerBlock.PlayerAnimator.CurrentClip.name);
        // A new player's countdown is at zero and 127.0.0.1 answers the network check.
        Assert.Contains("[opened] ReviveOverlay", h.Do("wait 2.5"));
        // Indexing at the player's x and y minus one picks the block below the player. The test
        // itself switches off its renderer, so it serves as the control for the checks after the
        // revive.
        Renderer hidden = World.Instance[Player.PlayerBlock.x, Player.PlayerBlock.y - 1].TransformHandle.GetComponent<Renderer>();
        hidden.enabled = false;
        // Four seconds cover the ad and the return to Gameplay.
        t = h.Do("click WatchAdButton LaunchAd") + h.Do("wait 4");
        Assert.Contains("[state] Purgatory -> Gameplay", t);
        // After the revive the player carries a BInvulnerable component and is back on the Idle
        // clip.
        Assert.NotNull(Player.PlayerBlock.PlayerGameObject.GetComponent<BInvulnerable>());
        Assert.Equal("Idle", Player.PlayerBlock.PlayerAnimator.CurrentClip.name);
        // What the ad hid is back; what was hidden before it stays hidden.
        Assert.True(live("HUDCanvas").GetComponent<Canvas>().enabled);
        Assert.True(Player.PlayerBlock.PlayerGameObject.GetComponent<Renderer>().enabled);
        Assert.False(hidden.enabled);
        Assert.True(Player.HasSeenFirstReviveOpp);
        // Taking a range keeps the test from fixing one exact countdown value after the offer has
        // been shown.
        Assert.InRange(BGameStateManager.RoundsSinceLastReviveOppurtunty, 1, 2);

        // Play goes on; one revive a round, so the next death ends the run.
        Assert.Contains("[closed] ReviveOverlay", h.Do("wait 2.2"));
        // The added five seconds let the game move on from Purgatory. With the round's revive
        // used, the log must show GameOver and no offer.
        t = dieByHazard(h) + h.Do("wait 5");
        Assert.DoesNotContain("[opened] ReviveOverlay", t);
        Assert.Contains("[state] Purgatory -> GameOver", t);

        // Two network checks started together each answer.
        int answers = 0;
        // Any live BGameStateManager will do as the MonoBehaviour that hosts the coroutines.
        MonoBehaviour owner = UnityEngine.Object.FindObjectOfType<BGameStateManager>();
        // Both checks start before either finishes, and together their callbacks must run exactly
        // twice.
        owner.StartCoroutine(BInternetConnection.IsInternetAvailable(_ => answers++));
        owner.StartCoroutine(BInternetConnection.IsInternetAvailable(_ => answers++));
        h.Do("wait 1.5");
        Assert.Equal(2, answers);
    }

    [Fact]
    public void Job11_DismissedReviveShowsResults_TallyBestGiftsPrize_AndRestartIsClean()
    {
        GameHost h = TestGame.Playing();
        // Climbing first gives a score above zero, so the SCORE and BEST texts can be told apart
        // from a fresh run.
        climb(h);
        uint score = ScoreManager.CurrentScore;
        // The message is the host's state dump, shown only if the climb scored nothing.
        Assert.True(score > 0, GameHost.State());
        // Kept so that after the restart the test can prove this block was replaced and dropped
        // rather than reused.
        Block oldRoot = World.Instance[0, 3];
        dieByHazard(h);
        h.Do("wait 2.5");
        // The 2.5 second wait lets the revive offer appear. Declining it with NoThanks must lead
        // to GameOver and the results within six seconds.
        string t = h.Do("click NoThanksButton DismissDialog") + h.Do("wait 6");

        Assert.Contains("[state] Purgatory -> GameOver", t);
        Assert.Contains("[closed] HUDCanvas", t);
        Assert.Contains("[closed] GameplayInputCanvas", t);
        Assert.Contains("[opened] ResultsOverlayCanvas", t);
        Assert.Equal("SCORE: " + score, text("ScoreText"));
        Assert.Equal("BEST: " + score, text("BestText"));
        // Clearing the best in memory before Load proves the new best was written to the save, not
        // just held in the static field.
        ScoreManager.BestScore = 0;
        SaveLoadManager.Load();
        Assert.Equal(score, ScoreManager.BestScore);
        // A new player's earn counter is at zero: the earn banner offers coins or a gift.
        Assert.True(live("EarnCoinImage") != null || live("EarnGiftImage") != null);
        Assert.True(live("EarnButton").GetComponent<Button>().interactable);
        // The free gift counts down its first hour; once due, it is given.
        Assert.StartsWith("Free  Gift  in  59m", text("FreeGiftTimerText"));
        Assert.False(live("FreeGiftButton").GetComponent<Button>().interactable);
        // Putting the last gift two hours back makes it due. The 0.1 second wait lets the button
        // pick that up.
        GiftSpawner.TimeSinceLastFreeGift = DateTime.UtcNow - TimeSpan.FromHours(2);
        h.Do("wait 0.1");
        uint coins = Player.CoinCount;
        int owned = unlockedCount;
        t = h.Do("click FreeGiftButton PlayFreeGift");
        Assert.Contains("[opened] GiftOverlay", t);
        // The gift gives either 100 coins or one new unlock, so either change is accepted.
        Assert.True(Player.CoinCount == coins + 100 || unlockedCount == owned + 1);
        h.Do("click OkButton Dismiss");
        h.Do("wait 0.2");
        // The prize banner asks for the 200 coins it lacks.
        Assert.Equal((200 - Player.CoinCount).ToString(), text("CointCountText"));

        // Restart reloads the Gameplay scene, and eight seconds cover the load.
        t = h.Do("click RestartButton RestartGame") + h.Do("wait 8");
        Assert.Contains("[scene] Gameplay", t);
        Assert.Equal(GameState.Gameplay, BGameStateManager.CurrentGameState);
        Assert.Equal(0u, ScoreManager.CurrentScore);
        // The new player starts at column 0, row 4, above the row-3 cell checked next.
        Assert.Equal((0, 4u), (Player.PlayerBlock.x, Player.PlayerBlock.y));
        Assert.NotNull(World.Instance[0, 3]);
        Assert.NotSame(oldRoot, World.Instance[0, 3]);
        // The old block must be gone from the world's set of all blocks too, not just from its
        // cell.
        Assert.DoesNotContain(World.Instance.AllBlocksSet, b => ReferenceEquals(b, oldRoot));
        // A second death after restart offers a revive again, because the restart began a new
        // round.
        dieByHazard(h);
        Assert.Contains("[opened] ReviveOverlay", h.Do("wait 2.5"));
    }

    [Fact]
    public void Job12_PauseFreezesTime_MutesResumesRestartsAndQuits()
    {
        GameHost h = TestGame.Playing();
        // The camera must not move while paused and must have risen after the resume.
        float camY = Camera.main.transform.position.y;
        Assert.Contains("[opened] PauseOverlay", h.Do("pause"));
        h.Do("wait 3");
        Assert.Equal(0f, Time.timeScale);
        // Three seconds of waiting under a zero time scale leave the camera exactly where it was.
        Assert.Equal(camY, Camera.main.transform.position.y);
        // Coming back to the app leaves the menu up; losing focus again does not stack a second.
        h.Do("resume");
        h.Do("pause");
        // Counting BPauseCallback objects is how the test tells one pause menu from two.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<BPauseCallback>());
        h.Do("click MuteSfxButton ToggleMuteSfx");
        h.Do("click MuteMusicButton ToggleMuteMusic");
        Assert.True(BAudioManager.SfxMuted && BAudioManager.MusicMuted);
        // A muted button is drawn at half alpha.
        Assert.Equal(0.5f, live("MuteSfxButton").GetComponent<Image>().color.a);
        Assert.Contains("[closed] PauseOverlay", h.Do("click ResumeButton ResumeGame") + h.Do("wait 0.5"));
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Camera.main.transform.position.y > camY);

        // Escape toggles the menu: the first press opens it and stops time, and the next press
        // closes it and sets the scale back to 1.
        Assert.Contains("[opened] PauseOverlay", h.Do("key escape") + h.Do("wait 0.1"));
        Assert.Equal(0f, Time.timeScale);
        // The music mute set before is still shown on the reopened menu.
        Assert.Equal(0.5f, live("MuteMusicButton").GetComponent<Image>().color.a);
        Assert.Contains("[closed] PauseOverlay", h.Do("key escape") + h.Do("wait 0.5"));
        Assert.Equal(1f, Time.timeScale);

        // Reopens the pause menu so that its restart button is available.
        h.Do("key escape");
        string t = h.Do("click RestartButton RestartGame") + h.Do("wait 8");
        Assert.Contains("[scene] Gameplay", t);
        Assert.Equal(GameState.Gameplay, BGameStateManager.CurrentGameState);
        // Restarting from the pause menu must leave time at 1, even though the menu had stopped
        // it.
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0u, ScoreManager.CurrentScore);
        AudioSource[] music = BAudioManager.Instance.transform.Find("Music").GetComponentsInChildren<AudioSource>();
        // At least one music source must exist under the manager's Music child, and all of them
        // must still be muted after the reload.
        Assert.True(music.Length > 0 && music.All(s => s.mute));

        h.Do("key escape");
        // Quitting from pause goes to Title with time restored and the static pause flag cleared.
        t = h.Do("click QuitButton QuitGame") + h.Do("wait 3");
        Assert.Contains("[scene] Title", t);
        Assert.Equal(GameState.Title, BGameStateManager.CurrentGameState);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(BUICallback.isPaused);
    }

    [Fact]
    public void Job15_PrizeMachineTakes200CoinsShakesAndGivesSomethingNew()
    {
        GameHost h = TestGame.Playing();
        string opened = openPrizeConfirmation(h);
        Assert.Contains("[opened] WinAPrizeOverlayCanvas", opened);
        Assert.Contains("[opened] BuyPrizeConfirmOverlay", opened);
        // Turns on the skip option before buying; the end of the test checks it through a save and
        // load.
        h.Do("click DontAskAgainToggle SetHideOverlay true");
        var skins = Player.UnlockedSkins.ToList();
        var trails = Player.UnlockedTrails.ToList();
        // Badges are compared by Type, so the new item can be found after the prize.
        var badges = Player.UnlockedBadges.Select(b => b.Type).ToList();
        Transform machine = live("WinAPrizeOverlayCanvas").GetComponent<BWinAPrizeEvent>().MachineObjectToScaleAndShake.transform;
        // The starting x of the machine is kept to detect the shake.
        float x = machine.position.x;

        string t = h.Do("click YesButton BuyPrize") + h.Do("wait 0.5");
        // That is 250 less the 200-coin price.
        Assert.Equal(50u, Player.CoinCount);
        // The back key does not leave the machine before it gives the gift.
        h.Do("key escape");
        Assert.Contains("[closed] BuyPrizeConfirmOverlay", t);
        bool shook = false;
        // Samples x ten times at 0.05 second steps; any change from the starting value counts as a
        // shake.
        for (int i = 0; i < 10; i++) { h.Do("wait 0.05"); shook |= machine.position.x != x; }
        Assert.True(shook);
        Assert.Contains("[opened] GiftOverlay", h.Do("wait 5"));
        // There must be exactly one more item, and it must be one not owned before.
        Assert.Equal(skins.Count + trails.Count + badges.Count + 1, unlockedCount);
        Assert.True(Player.UnlockedSkins.Except(skins).Any() || Player.UnlockedTrails.Except(trails).Any()
            || Player.UnlockedBadges.Select(b => b.Type).Except(badges).Any());
        Assert.Contains("[closed] WinAPrizeOverlayCanvas", h.Do("click OkButton Dismiss") + h.Do("wait 2"));
        // The choice to skip the confirmation was saved.
        Player.HideBuyPrizeOverlay = false;
        SaveLoadManager.Load();
        Assert.True(Player.HideBuyPrizeOverlay);
    }

    [Fact]
    public void PrizeConfirmation_NoKeepsTheCoins_BackKeyLeavesNoDialogBehind()
    {
        GameHost h = TestGame.Playing();
        openPrizeConfirmation(h);
        // Declining closes the confirmation, keeps all 250 coins and leaves the prize button
        // usable.
        Assert.Contains("[closed] BuyPrizeConfirmOverlay", h.Do("click NoButton DismissDialog") + h.Do("wait 0.5"));
        Assert.Equal(250u, Player.CoinCount);
        Assert.True(live("PrizeButton").GetComponent<Button>().interactable);

        h.Do("click PrizeButton OnEventButtonPressed");
        // Escape while the confirmation is up must close both it and the machine, and the results
        // must stay.
        string t = h.Do("wait 0.5") + h.Do("key escape") + h.Do("wait 2");
        Assert.Contains("[closed] WinAPrizeOverlayCanvas", t);
        Assert.Contains("[closed] BuyPrizeConfirmOverlay", t);
        Assert.Equal(250u, Player.CoinCount);
        Assert.NotNull(live("ResultsOverlayCanvas"));
    }

    [Fact]
    public void ResultsHomeAndCollection_FadeToCleanScenes_AndTheNextRunIsNew()
    {
        GameHost h = TestGame.Playing();
        // The fader's alpha must be back at 0 after each scene change, so the new scene is not
        // left covered.
        CanvasGroup black = BSceneManager.Instance.GetComponent<CanvasGroup>();
        dieBehind(h);
        string t = h.Do("click HomeButton GoHome") + h.Do("wait 3");
        Assert.Contains("[scene] Title", t);
        Assert.Equal(0f, black.alpha);
        // Going home empties the world's block set and clears the player.
        Assert.Empty(World.Instance.AllBlocksSet);
        Assert.Null(Player.PlayerBlock);

        // Loads gameplay directly through the host's scene command, with eight seconds for the
        // load.
        h.Do("scene Gameplay");
        h.Do("wait 8");
        Assert.Equal(GameState.Gameplay, BGameStateManager.CurrentGameState);
        Assert.Equal((0, 4u), (Player.PlayerBlock.x, Player.PlayerBlock.y));
        dieBehind(h);
        Assert.Contains("[scene] Collection", h.Do("click CollectionButton GoToCollection") + h.Do("wait 3"));
        Assert.Equal(0f, black.alpha);
        Assert.Empty(World.Instance.AllBlocksSet);
        h.Do("wait 2");
        // From Collection, PlayButton calls RestartGame. The run it starts must have score 0 and
        // hasSeenReviveThisRound cleared.
        h.Do("click PlayButton RestartGame");
        h.Do("wait 9");
        Assert.Equal(GameState.Gameplay, BGameStateManager.CurrentGameState);
        Assert.Equal(0u, ScoreManager.CurrentScore);
        Assert.False(BGameStateManager.hasSeenReviveThisRound);
    }

    [Fact]
    public void OverlayStack_TopLeavesFirst_DestroyedOnesAreSkipped_ClearStackEmptiesIt()
    {
        GameHost h = TestGame.Playing();
        GameObject prefab = Prefabs.Load("Prefabs/UI/QuitConfirmOverlay");
        // Three instances of one prefab are pushed in order, leaving c on top.
        GameObject a = OverlayInstantiater.Instantiate(prefab), b = OverlayInstantiater.Instantiate(prefab),
            c = OverlayInstantiater.Instantiate(prefab);
        h.Do("wait 0.5");

        // Under a stopped clock (the pause menu) the top one still leaves, in real time.
        Time.timeScale = 0f;
        // With the time scale at 0, the top overlay's button goes non-interactable at once, and
        // the overlay is gone within half a second of real time.
        OverlayInstantiater.TransitionOutCurrentOverlay(false);
        Assert.False(c.GetComponentInChildren<Button>().interactable);
        h.Do("wait 0.5");
        // Unity's overloaded == reports a destroyed object as null, which is how these checks see
        // a removal.
        Assert.True(c == null);
        Assert.True(a != null && b != null);
        Time.timeScale = 1f;

        // Destroying b directly leaves it behind in the stack; the next transition out must pass
        // over it and remove a.
        UnityEngine.Object.Destroy(b);
        h.Do("wait 0.05");
        OverlayInstantiater.TransitionOutCurrentOverlay(true);
        h.Do("wait 0.05");
        Assert.True(a == null);

        GameObject d = OverlayInstantiater.Instantiate(prefab), e = OverlayInstantiater.Instantiate(prefab);
        // ClearStack removes both d and e. Then f, pushed alone, shows the stack still works as
        // the top entry.
        OverlayInstantiater.ClearStack();
        h.Do("wait 0.05");
        Assert.True(d == null && e == null);
        GameObject f = OverlayInstantiater.Instantiate(prefab);
        OverlayInstantiater.TransitionOutCurrentOverlay(true);
        h.Do("wait 0.05");
        Assert.True(f == null);
    }

    [Fact]
    public void Fades_EndInTheirState_EvenWithTimeStopped_AndTheLaterOneWins()
    {
        GameHost h = TestGame.Start();
        BSceneManager fader = BSceneManager.Instance;
        CanvasGroup black = fader.GetComponent<CanvasGroup>();
        float alphaDuring = -1f;
        bool done = false;
        // The first callback runs while the screen is covered and records alpha 1. The second runs
        // after the fade back and records whether alpha reached 0.
        fader.StartFade(() => { alphaDuring = black.alpha; return null; }, () => { done = black.alpha == 0f; return null; });
        h.Do("wait 1");
        Assert.Equal(1f, alphaDuring);
        Assert.True(done);
        Time.timeScale = 0f;
        // Under a stopped clock, the fade-in begins at full black and still reaches 0 within a
        // second.
        fader.StartFadeInOnly(null);
        Assert.Equal(1f, black.alpha);
        h.Do("wait 1");
        Assert.Equal(0f, black.alpha);
        Time.timeScale = 1f;

        BLoadingScreen curtains = UnityEngine.Object.FindObjectOfType<BLoadingScreen>();
        Transform left = curtains.LeftCurtain, right = curtains.RightCurtain;
        // The left curtain's open position is -288 minus the screen width; once closed, it must
        // sit at -288 and the right one at 288.
        Assert.Equal(-288f - Screen.width, left.localPosition.x);
        float leftWhenCloseEnded = 0f;
        // Waits for CloseCurtains to finish and records the left curtain's x at that moment, so
        // the test can see the close end exactly on its target.
        IEnumerator closeThenLook()
        {
            yield return curtains.StartCoroutine(curtains.CloseCurtains());
            leftWhenCloseEnded = left.localPosition.x;
        }
        curtains.StartCoroutine(closeThenLook());
        h.Do("wait 1");
        Assert.Equal(-288f, leftWhenCloseEnded);
        Assert.Equal(288f, right.localPosition.x);
        // An open started part way through a close takes over and ends open.
        Time.timeScale = 0f;
        // Open, then a close 0.2 seconds in, then an open 0.1 seconds after that, all with time
        // stopped. The last open must end with both curtains at their open positions.
        curtains.StartCoroutine(curtains.OpenCurtains());
        h.Do("wait 0.2");
        curtains.StartCoroutine(curtains.CloseCurtains());
        h.Do("wait 0.1");
        curtains.StartCoroutine(curtains.OpenCurtains());
        h.Do("wait 1");
        Assert.Equal(-288f - Screen.width, left.localPosition.x);
        Assert.Equal(288f + Screen.width, right.localPosition.x);
    }

    [Fact]
    public void Mutes_AreSavedAndReachNewSources_AdMuteLeavesThemAsChosen()
    {
        GameHost h = TestGame.Start();
        BAudioManager audio = BAudioManager.Instance;
        AudioClip clip = AudioClip.Create("test", 5f);
        // Made before the mute, to show that the toggle reaches sources that already exist.
        AudioSource before = audio.CreateAndPlayAudio(clip, true);
        audio.ToggleMuteSound(AudioType.Sfx);
        Assert.True(before.mute);
        // A source created after the mute starts muted too.
        Assert.True(audio.CreateAndPlayAudio(clip, true).mute);
        audio.StartCoroutine(audio.PlayMusic(clip));
        AudioSource song = audio.transform.Find("Music").GetComponentInChildren<AudioSource>();
        // Music is its own channel, so the SFX mute leaves the song playing.
        Assert.False(song.mute);
        // The ad mute silences music only while forced. Lifting it must not unmute the SFX source
        // the player muted.
        audio.ForceMuteForAds(true);
        Assert.True(song.mute);
        audio.ForceMuteForAds(false);
        Assert.False(song.mute);
        Assert.True(before.mute);

        // Saved: the next start loads it, and the muted channel stays muted.
        BAudioManager.SfxMuted = false;
        h = GameHost.Boot("Title");
        Assert.True(BAudioManager.SfxMuted);
        Assert.False(BAudioManager.MusicMuted);
        Assert.True(BAudioManager.Instance.CreateAndPlayAudio(clip, true).mute);
        // Fetched again after the boot, so the toggle goes to the current manager.
        audio = BAudioManager.Instance;
        audio.ToggleMuteSound(AudioType.Sfx);
        Assert.False(audio.CreateAndPlayAudio(clip, true).mute);
    }

    [Fact]
    public void ReviveCountdown_ClampsAtZero_AndNoOfferWhileAboveZeroUnlessMatchingTheBest()
    {
        GameHost h = TestGame.Playing();
        BGameStateManager.RoundsSinceLastReviveOppurtunty = 2;
        // From 2, the decrement returns 1 and then 0, and after that it stays at 0 instead of
        // going negative.
        Assert.Equal(1, BGameStateManager.DecrementRoundsSinceLastReviveOpportunity());
        Assert.Equal(0, BGameStateManager.DecrementRoundsSinceLastReviveOpportunity());
        Assert.Equal(0, BGameStateManager.DecrementRoundsSinceLastReviveOpportunity());
        BGameStateManager.RoundsSinceLastReviveOppurtunty = 5;
        SaveLoadManager.Load();
        // After loading, the countdown is 0, not the 5 set just before.
        Assert.Equal(0, BGameStateManager.RoundsSinceLastReviveOppurtunty);

        // Countdown at 2: the death counts it to 1 and no revive is offered.
        BGameStateManager.RoundsSinceLastReviveOppurtunty = 2;
        string t = dieByHazard(h) + h.Do("wait 6");
        Assert.DoesNotContain("[opened] ReviveOverlay", t);
        Assert.Contains("[opened] ResultsOverlayCanvas", t);
        // The death counted the countdown down from 2 to 1.
        Assert.Equal(1, BGameStateManager.RoundsSinceLastReviveOppurtunty);

        // A player who has seen one is offered it anyway while matching the best.
        h.Do("click RestartButton RestartGame");
        h.Do("wait 8");
        BGameStateManager.RoundsSinceLastReviveOppurtunty = 2;
        Player.HasSeenFirstReviveOpp = true;
        // With the best at 0, a fresh run's score already matches it, so the offer must come
        // despite a countdown of 2.
        ScoreManager.BestScore = 0;
        dieByHazard(h);
        Assert.Contains("[opened] ReviveOverlay", h.Do("wait 2.5"));
    }

    [Fact]
    public void NoNetwork_NoReviveOfferAndNoEarnOffer()
    {
        GameHost h = TestGame.Playing();
        // Sets the engine's reachability to NotReachable before the death.
        Engine.InternetReachability = NetworkReachability.NotReachable;
        string t = dieByHazard(h) + h.Do("wait 6");
        Assert.DoesNotContain("[opened] ReviveOverlay", t);
        Assert.Contains("[state] Purgatory -> GameOver", t);
        Assert.Contains("[opened] ResultsOverlayCanvas", t);
        // No earn banner exists on the results, and the countdown reads 0 after the run.
        Assert.Null(live("EarnBanner"));
        Assert.Equal(0, BGameStateManager.RoundsSinceLastReviveOppurtunty);
    }
}
