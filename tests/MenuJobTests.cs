/*
 * Plays the menu jobs through GameHost with "click Object Method args", "scene", "wait", "key",
 * "pause" and "resume" commands. Each test then checks the returned log, UI components found with
 * GameHost.FindLive, the progress statics (Player, ScoreManager, GiftSpawner, BGameStateManager
 * and others), and the save.json text in Application.persistentDataPath. A restart is imitated by
 * overwriting statics with scramble or reload and then booting the Title scene, which must load
 * the saved values back. xUnit builds a new instance for each test and calls Dispose after it, so
 * the constructor and Dispose bracket every test: SDK logs are shown during it and hidden again
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs 14 and 16-21 (collection, save, achievements, title, credits, debug panel, sponsor and
/// notifications) played through the host, then the progress rules they rest on.
/// </summary>
public class MenuJobTests : IDisposable
{
    public MenuJobTests()
    {
        BDebugCallback.HideSDKLogs = false;
    }

    /// <summary>The debug flags are statics of the session: every test leaves them off.</summary>
    public void Dispose()
    {
        // A new component on its own GameObject is used, so the reset works even when no debug
        // panel exists in the scene.
        BDebugCallback d = new GameObject("FlagReset").AddComponent<BDebugCallback>();
        d.SetShouldShowSponsor(false);
        d.SetShouldAlwaysEarnOpp(false);
        d.SetInvulnerable(false);
        d.SetUnlockCharacters(false);
        d.SetUnlockTrails(false);
        d.SetUnlockBadges(false);
        d.SetAllHazards(false);
        d.SetShouldSkipAds(false);
        BDebugCallback.HideSDKLogs = true;
        // The sponsorship round counter and the sponsor-badge coin flag are set back to 0 and
        // false, because Job21 and the debug toggles change them.
        BSponsorshipManager.RoundsTilCanSeeGameplaySponsorship = 0;
        BSponsorBadgeOverlayCallback.ShouldEarnCoin = false;
    }

    private static GameObject live(string _name) => GameHost.FindLive(_name);

    /// <summary>
    /// The save file is read as raw text, so the tests can look for exact JSON fragments such as
    /// "\"CoinCount\": 321".
    /// </summary>
    private static string savePath => Path.Combine(Application.persistentDataPath, "save.json");

    /// <summary>Drags the list to near item _index of _count and lets go: it snaps to that item.</summary>
    private static void scrollTo(GameHost _host, int _index, int _count)
    {
        // Worked example: item 3 of 5 sits at 3/4 = 0.75. That is above 0.5, so the drag stops at
        // 0.65, and the release must snap to 0.75, checked to three decimal places. Item 0 is
        // dragged to 0.1. _count must be at least 2.
        float at = _index / (float)(_count - 1);
        at += at > 0.5f ? -0.1f : 0.1f;
        _host.Do("click CollectionScrollView OnDrag");
        _host.Do("click CollectionScrollView horizontalNormalizedPosition " + at.ToString(System.Globalization.CultureInfo.InvariantCulture));
        _host.Do("click CollectionScrollView OnEndDrag");
        _host.Do("wait 0.5");
        Assert.Equal(_index / (float)(_count - 1), live("CollectionScrollView").GetComponent<ScrollRect>().horizontalNormalizedPosition, 3);
    }

    [Fact]
    public void Job14_CollectionBuysRefusesEquipsAndShowsBoostInfo()
    {
        GameHost host = TestGame.Start("Collection");
        // One hundred coins is too few for the Hopper, so its purchase button is not interactable
        // and the skin stays locked.
        Player.CoinCount = 100;
        host.Do("wait 2.5");
        scrollTo(host, (int)Skin.Hopper, 5);
        Assert.Equal("Hopper", live("ItemName").GetComponent<Text>().text);
        Assert.Contains("not interactable", host.Do("click PurchaseButton PurchaseItem"));
        Assert.DoesNotContain(Skin.Hopper, Player.UnlockedSkins);

        Player.CoinCount = 1000;
        scrollTo(host, (int)Skin.Robot, 5);
        // The Robot costs 250, so 1000 becomes 750. Buying it equips it and reports the
        // first-character achievement.
        string bought = host.Do("click PurchaseButton PurchaseItem") + host.Do("wait 0.5");
        Assert.Contains(Skin.Robot, Player.UnlockedSkins);
        Assert.Equal(Skin.Robot, Player.CurrentSkin);
        Assert.Equal(1000u - 250u, Player.CoinCount);
        Assert.Contains("ach_1charunlocked reported at 100", bought);

        scrollTo(host, 0, 5);
        host.Do("click EquipButton EquipItem");
        Assert.Equal(default(Skin), Player.CurrentSkin);

        // The trails list has four entries and the boosts list three, hence the counts passed to
        // scrollTo.
        host.Do("click TrailsTab SwitchToTrails TrailsTab");
        scrollTo(host, (int)Trail.Stars, 4);
        Assert.Equal("Stars trail", live("ItemName").GetComponent<Text>().text);

        host.Do("click BoostsTab SwitchToBoosts BoostsTab");
        scrollTo(host, (int)BoostBadge.IronFist, 3);
        // Iron Fist costs 300, taking the 750 left down to 450. The badge is equipped at once,
        // fully charged with three uses.
        string boost = host.Do("click PurchaseButton PurchaseItem") + host.Do("wait 0.5");
        Assert.Equal(BoostBadge.IronFist, Player.CurrentBoostBadge.Type);
        Assert.Equal(750u - 300u, Player.CoinCount);
        Assert.Contains("ach_1boostunlocked reported at 100", boost);
        Assert.Equal("Charged!", live("ChargeText").GetComponent<Text>().text);
        Assert.Equal("Uses left: 3", live("UsesText").GetComponent<Text>().text);
    }

    [Fact]
    public void Job16_ProgressSurvivesARestartAndResetWritesDefaults()
    {
        GameHost host = TestGame.Start("Collection");
        Player.CoinCount = 1000;
        host.Do("wait 2.5");
        scrollTo(host, (int)Skin.Ghost, 5);
        // The Ghost also costs 250, leaving 750, which the restart below must bring back.
        host.Do("click PurchaseButton PurchaseItem");
        ScoreManager.BestScore = 42;
        // Each reset draws a counter value. The test records it so it can compare after the
        // restart, whatever value was drawn.
        BGameStateManager.ResetRoundsSinceLastReviveOpportunity();
        int revive = BGameStateManager.RoundsSinceLastReviveOppurtunty;
        GiftSpawner.ResetRoundsSinceLastEarnOpportunity();
        int earn = GiftSpawner.RoundsSinceLastEarnOpportunity;
        GiftSpawner.ResetTimeSinceLastFreeGift();

        scramble();
        host = GameHost.Boot("Title");
        Assert.Equal(750u, Player.CoinCount);
        Assert.Contains(Skin.Ghost, Player.UnlockedSkins);
        Assert.Equal(Skin.Ghost, Player.CurrentSkin);
        Assert.Equal(42u, ScoreManager.BestScore);
        Assert.False(ChunkGenerator.GenerateTutorial);
        Assert.Equal(revive, BGameStateManager.RoundsSinceLastReviveOppurtunty);
        Assert.Equal(earn, GiftSpawner.RoundsSinceLastEarnOpportunity);
        // One free-gift claim made before the restart raises the wait tier from 0 to 1, and the
        // save must keep it.
        Assert.Equal(1, GiftSpawner.FreeGiftWaitTier);

        // The achievement flag is saved to the achievements file before the reset. The boot below
        // must not report it, which shows the reset cleared that file as well.
        BGameCenterManager.SurvivedGrass = true;
        GameCenterSaveLoadManager.Save();
        host.Do("wait 1");
        host.Do("click ResetButton LaunchWidget");
        host.Do("wait 1");
        host.Do("click YesButton ResetDataForReal");
        host.Do("wait 3");
        scramble();
        Assert.DoesNotContain("ach_survivedslimeslopes", GameHost.Boot("Title").Do("wait 1.5"));
        Assert.Equal(0u, Player.CoinCount);
        Assert.Equal(new[] { default(Skin) }, Player.UnlockedSkins);
        Assert.Equal(default(Skin), Player.CurrentSkin);
        Assert.Equal(0u, ScoreManager.BestScore);
        // After the reset the defaults return, including the tutorial flag, which a new player has
        // set to true.
        Assert.True(ChunkGenerator.GenerateTutorial);
        Assert.Equal(0, GiftSpawner.FreeGiftWaitTier);
    }

    [Fact]
    public void RunCoinsSurviveLeavingTheResultsOffline()
    {
        GameHost host = TestGame.Playing();
        // Revived earlier this round, coins picked up since, and the network gone.
        BGameStateManager.hasSeenReviveThisRound = true;
        // The network is made unreachable and the revive already marked as seen, before the run is
        // left to end on its own during the 60 s wait.
        Engine.InternetReachability = NetworkReachability.NotReachable;
        Player.CoinCount += 7;
        host.Do("wait 60");
        Assert.Equal(GameState.GameOver, BGameStateManager.CurrentGameState);
        host.Do("click HomeButton GoHome");
        Assert.Contains("[scene] Title", host.Do("wait 4"));
        // Coins count from 0 in this run, so the 7 must still be there after going home from the
        // results while offline.
        Assert.Equal(7u, Player.CoinCount);
    }

    /// <summary>What a new process would hold before the title loads the save.</summary>
    private static void scramble()
    {
        // Every value differs from what the tests save. A later assert that passes therefore shows
        // the load replaced it, and flipping the tutorial flag keeps either saved value tellable.
        Player.CoinCount = 5;
        Player.UnlockedSkins = new List<Skin> { Skin.Climber };
        Player.CurrentSkin = Skin.Climber;
        ScoreManager.BestScore = 7;
        ChunkGenerator.GenerateTutorial = !ChunkGenerator.GenerateTutorial;
        BGameStateManager.RoundsSinceLastReviveOppurtunty = 9;
        GiftSpawner.RoundsSinceLastEarnOpportunity = 9;
        GiftSpawner.FreeGiftWaitTier = 3;
        BGameCenterManager.SurvivedGrass = false;
    }

    [Fact]
    public void Job17_SignInResendsSavedAchievementsAndGameOverReportsTheScore()
    {
        // The achievement is saved to the achievements file and then cleared in memory, so any
        // report of it after boot must come from that file.
        TestGame.NewSaveFolder();
        BGameCenterManager.SurvivedIce = true;
        GameCenterSaveLoadManager.Save();
        BGameCenterManager.SurvivedIce = false;
        Player.UnlockedSkins = new List<Skin> { Skin.Blocky, Skin.Hopper };
        Player.HasSeenAgreement = true;
        SaveLoadManager.Save();

        GameHost host = GameHost.Boot("Title");
        // Sign-in is in neither the boot text nor the first 0.5 s, and it comes within the next
        // second.
        Assert.DoesNotContain("Authenticated", host.BootText + host.Do("wait 0.5"));
        string signIn = host.Do("wait 1");
        Assert.Contains("Authenticated", signIn);
        Assert.Contains("ach_survivedmountfrostbite reported at 100", signIn);
        Assert.DoesNotContain("ach_survivedslimeslopes", signIn);
        Assert.Contains("ach_1charunlocked reported at 100", signIn);
        Assert.Contains("ach_everythingunlocked", signIn);

        // With the tutorial off, the Gameplay scene runs a normal round. Left alone for 90 s, it
        // reaches game over, and the high score is reported within 5 s more.
        ChunkGenerator.GenerateTutorial = false;
        host.Do("scene Gameplay");
        string run = host.Do("wait 90");
        Assert.Equal(GameState.GameOver, BGameStateManager.CurrentGameState);
        Assert.Contains("High Score reported", run + host.Do("wait 5"));
    }

    [Fact]
    public void Job18_TitleLoadsSaveAgreesLinksAndQuits()
    {
        TestGame.NewSaveFolder();
        // The agreement is unseen and 123 coins are saved, then the coins are set to 0 in memory.
        // The boot must restore 123 and open the agreement.
        Player.HasSeenAgreement = false;
        Player.CoinCount = 123;
        SaveLoadManager.Save();
        Player.CoinCount = 0;
        GameHost host = GameHost.Boot("Title");
        Assert.Equal(123u, Player.CoinCount);
        Assert.Contains("[opened] AgreementOverlay", host.BootText);
        host.Do("wait 0.5");
        Assert.Contains("[url] https://example.com/privacy", host.Do("click PrivacyPolicyButton OpenPrivacyPolicy"));
        Assert.Contains("[url] https://example.com/terms", host.Do("click TermsOfUseButton OpenTermsOfUse"));
        host.Do("click AcceptButton Accept");
        Assert.Contains("[closed] AgreementOverlay", host.Do("wait 1"));
        // Accepting writes the flag to the save file at once.
        Assert.Contains("\"HasSeenAgreement\": true", File.ReadAllText(savePath));

        host.Do("scene Collection");
        host.Do("wait 1");
        host.Do("scene Title");
        Assert.DoesNotContain("AgreementOverlay", host.Do("wait 1"));
        // After going to Collection and back, the agreement stays closed, and exactly one
        // persistent object exists, so returning to Title does not add a second one.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<BPersistentGameObject>());

        // The 321 is set without saving. It can only reach the file through the quit path, and the
        // host is not done until Yes is clicked.
        Player.CoinCount = 321;
        host.Do("click QuitButton LaunchWidget");
        host.Do("wait 1");
        Assert.False(host.Done);
        Assert.Contains("[quit]", host.Do("click YesButton QuitForReal"));
        Assert.True(host.Done);
        Assert.True(Engine.QuitRequested);
        Assert.Contains("\"CoinCount\": 321", File.ReadAllText(savePath));
    }

    [Fact]
    public void Job19_CreditsScrollFromBelowTheScreenAndEscapeReturnsToTitle()
    {
        GameHost host = TestGame.Start("Credits");
        host.Do("wait 1.6");
        Transform canvas = live("CreditsCanvas").transform;
        Transform first = canvas.GetChild(0);
        // Local y is measured from the canvas centre, so a value below minus half the screen
        // height lies under the bottom edge.
        float half = Screen.height / 2f;
        // The first line starts with its top at the bottom edge, out of sight.
        Assert.True(first.localPosition.y < -half, "first line at " + first.localPosition.y);
        float startY = first.localPosition.y;
        host.Do("wait 3");
        // Three seconds of scrolling must move the first line up by more than 1000 units.
        Assert.True(first.localPosition.y > startY + 1000f);
        Assert.NotNull(live("GameLogo"));
        Assert.NotNull(live("Header1"));
        Assert.NotNull(live("Header2"));
        Assert.Contains("Credits", live("Header1").GetComponent<Text>().text);

        host.Do("key escape");
        Assert.Contains("[scene] Title", host.Do("wait 3"));

        // A credits file that ends with a newline runs to its end and starts over.
        Engine.RegisterAsset("Prefabs/UI/credits", () => new TextAsset("credits_h1\tCredits\n"));
        string t = host.Do("scene Credits") + host.Do("wait 4");
        Assert.Contains("[scene] Credits", t);
        Assert.DoesNotContain("[exception]", t);
    }

    [Fact]
    public void Job20_DebugPanelCoinsFlagsSpecialRoomAndEnvironment()
    {
        GameHost host = TestGame.Playing();
        host.Do("click DebugButton LaunchWidget");
        host.Do("wait 0.5");
        uint coins = Player.CoinCount;
        // The character pick equips only an owned skin; while the flag is on, every one counts as owned.
        host.Do("click CharSelectDropdown UpdateSkin " + (int)Skin.Ghost);
        Assert.Equal(default(Skin), Player.CurrentSkin);
        host.Do("click UnlockCharactersToggle SetUnlockCharacters true");
        host.Do("click Add100CoinsButton Add100Coins");
        // The button adds 10000 coins even though it is named for 100, and it writes the new total
        // to the save at once.
        Assert.Equal(coins + 10000u, Player.CoinCount);
        Assert.Contains("\"CoinCount\": " + (coins + 10000u), File.ReadAllText(savePath));
        // While on, every character counts as owned; the save keeps only what was bought.
        Assert.Equal(all<Skin>(), Player.UnlockedSkins);
        Assert.DoesNotContain("Ghost", File.ReadAllText(savePath));
        host.Do("click CharSelectDropdown UpdateSkin " + (int)Skin.Ghost);
        // Once picked, the Ghost is saved as the current skin, even though it is missing from the
        // saved unlocked list.
        Assert.Contains("\"CurrentSkin\": \"Ghost\"", File.ReadAllText(savePath));
        host.Do("click InvulnerableToggle SetInvulnerable true");
        host.Do("click SpecialRoom1Button GoToSpecialWorld");
        // With invulnerability forced on, 5 s in the special room pass without it ending.
        Assert.DoesNotContain("[invulnerable] off", host.Do("wait 5"));
        Assert.True(World.InSpecial, GameHost.State());
        Assert.NotNull(Player.CurrentJumpMotion.GetComponent<BInvulnerable>());

        host.Do("click DebugButton LaunchWidget");
        host.Do("wait 0.5");
        // Turned off, the flag lets the usual 2 s end apply.
        host.Do("click InvulnerableToggle SetInvulnerable false");
        // Waits of 1.9 s and then 0.2 s bracket the 2 s mark.
        Assert.DoesNotContain("[invulnerable] off", host.Do("wait 1.9"));
        Assert.Contains("[invulnerable] off", host.Do("wait 0.2"));
        // Chooses an environment other than the current one, so the change can be seen after the
        // restart.
        GameEnvironment pick = EnvironmentManager.CurrentEnvironment == GameEnvironment.Lava ? GameEnvironment.Ice : GameEnvironment.Lava;
        host.Do("click EnvironmentDropdown SetEnvironmentTo " + (int)pick);
        string restart = host.Do("wait 10");
        Assert.Contains("[scene] Gameplay", restart);
        Assert.Equal(pick, EnvironmentManager.CurrentEnvironment);
        Assert.Equal(MotionType.Float, Player.CurrentJumpMotion.CharMotionType); // the Ghost floats
        Assert.False(World.InSpecial);
        // The fade-out before the restart is lifted: the new run is not played on a black screen.
        Assert.Equal(0f, BSceneManager.Instance.GetComponent<CanvasGroup>().alpha);

        host.Do("click DebugButton LaunchWidget");
        host.Do("wait 0.5");
        // Clicks these in order: unlock characters off, skip ads on, always earn offer on, gift
        // wait set to zero, then close. The 65 s wait lets the run reach the results.
        foreach (string c in new[] { "UnlockCharactersToggle SetUnlockCharacters false", "SkipAdsToggle SetShouldSkipAds true", "AlwaysEarnOppToggle SetShouldAlwaysEarnOpp true", "ZeroOutGiftWaitButton ZeroOutWaitTimeForGift", "CloseButton CloseWidget" })
            host.Do("click " + c);
        Assert.Equal(new[] { default(Skin) }, Player.UnlockedSkins);
        host.Do("wait 65");
        // At the results the free gift is ready now, and the earn offer is there and pays without an ad.
        Assert.True(live("FreeGiftButton").GetComponent<Button>().interactable);
        Assert.Contains("[opened] GiftOverlay", host.Do("click EarnButton PlayEarnAd") + host.Do("wait 0.5"));
    }

    /// <summary>
    /// The sponsor container on the gameplay controller; its activeSelf tells whether the banner is
    /// shown.
    /// </summary>
    private static GameObject banner() => UnityEngine.Object.FindObjectOfType<BGameplaySponsorController>().SponsorContainer;

    [Fact]
    public void Job21_SponsorArtBannerBadgeGiftAndNotifications()
    {
        // Without the sponsor the sale badge costs its price, which a new player cannot pay.
        GameHost host = TestGame.Start("Collection");
        host.Do("wait 2.5");
        // Without the sponsor, CoinBoost costs 300 and this player has 0 coins, so the purchase is
        // refused.
        Assert.Contains("[item] CoinBoost: A boost for a few runs. - buy for 300 (not enough coins)", host.Do("click BoostsTab SwitchToBoosts BoostsTab"));
        Assert.Contains("not interactable", host.Do("click PurchaseButton PurchaseItem"));
        host.Do("scene Title");
        host.Do("wait 1");
        host.Do("click DebugButton LaunchWidget");
        host.Do("wait 0.5");
        // The sponsor is turned on from the title's debug panel, and then the sponsor badge gift
        // is accepted.
        host.Do("click ShowSponsorToggle SetShouldShowSponsor true");
        host.Do("click CloseButton CloseWidget");
        host.Do("wait 1");
        host.Do("click SponsorBadgeButton LaunchWidget");
        host.Do("wait 0.5");
        host.Do("click AcceptGiftButton AcceptGift");
        host.Do("wait 1");

        host.Do("scene Collection");
        host.Do("wait 1");
        BCollectionsCallback collection = UnityEngine.Object.FindObjectOfType<BCollectionsCallback>();
        Assert.True(collection.SponsorContainer.activeSelf);
        // The sponsor art loads at its own sizes: a 512-pixel-wide sponsor image and
        // 256-pixel-wide CoinBoost badge art.
        Assert.Equal(512, collection.SponsorImage.sprite.texture.width);
        Assert.Equal(256, collection.BoostsContent.transform.GetChild((int)BoostBadge.CoinBoost).GetComponent<Image>().sprite.texture.width);
        // With it, the sale badge is free.
        Assert.Contains("[item] CoinBoost: A boost for a few runs. - buy for FREE!", host.Do("click BoostsTab SwitchToBoosts BoostsTab"));
        host.Do("click PurchaseButton PurchaseItem");
        Assert.Equal(BoostBadge.CoinBoost, Player.CurrentBoostBadge.Type);
        Assert.Equal(0u, Player.CoinCount);

        // The badge gift is given as the run's countdown ends.
        BSponsorshipManager.RoundsTilCanSeeGameplaySponsorship = 1;
        host.Do("scene Gameplay");
        string countdown = host.Do("wait 8");
        Assert.Contains("[opened] GiftOverlay", countdown);
        Assert.Contains("[coins] 0 -> 200", countdown);
        host.Do("click OkButton Dismiss");
        host.Do("wait 11");
        Assert.False(banner().activeSelf);
        Assert.Equal(0, BSponsorshipManager.RoundsTilCanSeeGameplaySponsorship);

        // Pausing schedules one local notification, and resuming removes it.
        Assert.Contains("[notification] scheduled", host.Do("pause"));
        Assert.Single(LocalNotifications.Pending);
        host.Do("resume");
        Assert.Empty(LocalNotifications.Pending);

        // After the restart and 20 s, the banner is shown again and the counter is reset to 3.
        host.Do("click RestartButton RestartGame");
        host.Do("wait 20");
        Assert.True(banner().activeSelf);
        Assert.Equal(3, BSponsorshipManager.RoundsTilCanSeeGameplaySponsorship);
    }

    /// <summary>
    /// Enum.GetValues returns the values in ascending order, so Job20's sequence compare relies on
    /// UnlockedSkins being in that same order.
    /// </summary>
    private static List<T> all<T>() => Enum.GetValues(typeof(T)).Cast<T>().ToList();

    [Fact]
    public void GiftChoiceNeverGivesWhatIsOwned()
    {
        TestGame.Start();
        // Everything is owned except the Ghost. Gift choice is random, so it is drawn 50 times,
        // and each draw must land on a kind that still has something left.
        Player.UnlockedSkins = all<Skin>().Where(k => k != Skin.Ghost).ToList();
        Player.UnlockedTrails = all<Trail>();
        Player.UnlockedBadges = all<BoostBadge>().Select(b => new BoostBadgeEquipable(b)).ToList();
        for (int i = 0; i < 50; i++)
        {
            Assert.Equal(GiftSpawner.GiftItem.Skin, GiftSpawner.GetItemForEarnGift(false));
            Assert.Equal(GiftSpawner.GiftItem.Skin, GiftSpawner.GetItemForWinAPrizeGift());
            Assert.Contains(GiftSpawner.GetItemForFreeGift(), new[] { GiftSpawner.GiftItem.Skin, GiftSpawner.GiftItem.Coin100 });
        }
        // With true, the earn gift gives 100 coins even though a skin is still left.
        Assert.Equal(GiftSpawner.GiftItem.Coin100, GiftSpawner.GetItemForEarnGift(true));

        // A gift of a kind with nothing left gives coins instead; the last skin goes to the skin gift.
        Player.CoinCount = 0;
        BGiftEvent.SpawnGiftEvent(GiftSpawner.GiftItem.Trail);
        // Every trail is owned, so the trail gift pays 200 coins and leaves the trail list
        // unchanged.
        Assert.Equal(200u, Player.CoinCount);
        Assert.Equal(all<Trail>().Count, Player.UnlockedTrails.Count);
        BGiftEvent.SpawnGiftEvent(GiftSpawner.GiftItem.Skin);
        Assert.Contains(Skin.Ghost, Player.UnlockedSkins);
        Assert.Equal(all<Skin>().Count, Player.UnlockedSkins.Distinct().Count());

        // Now that everything is owned, each gift kind falls back to coins.
        Assert.Equal(GiftSpawner.GiftItem.Coin200, GiftSpawner.GetItemForWinAPrizeGift());
        Assert.Equal(GiftSpawner.GiftItem.Coin100, GiftSpawner.GetItemForEarnGift(false));
        Assert.Equal(GiftSpawner.GiftItem.Coin100, GiftSpawner.GetItemForFreeGift());

        // With a debug unlock flag on, that kind counts as owned.
        Player.UnlockedSkins = new List<Skin> { default(Skin) };
        new GameObject("Debug").AddComponent<BDebugCallback>().SetUnlockCharacters(true);
        // Only the default skin is owned, yet the flag makes every skin count as owned.
        Assert.False(GiftDecider.AnySkinsRemaining);
    }

    [Fact]
    public void FreeGiftTiersAndEarnCounter()
    {
        TestGame.Start();
        Assert.Equal(0, GiftSpawner.FreeGiftWaitTier);
        for (int claim = 1; claim <= 5; claim++)
        {
            GiftSpawner.ResetTimeSinceLastFreeGift();
            // Each claim raises the tier by one, capped at the last index of HoursTillFreeGift.
            // With four entries, the tiers go 1, 2, 3, 3, 3.
            Assert.Equal(Math.Min(claim, GiftSpawner.HoursTillFreeGift.Length - 1), GiftSpawner.FreeGiftWaitTier);
        }
        // The notification fires when the last tier's wait is over, and not at all once it is due.
        GameNotifications.CreateNotifications();
        TimeSpan wait = LocalNotifications.Pending.Single().FireTimeUtc - DateTime.UtcNow;
        // Exactly one notification is pending, due 11.9 to 12 hours from now.
        Assert.InRange(wait.TotalHours, 11.9, 12.0);
        new GameObject("Debug").AddComponent<BDebugCallback>().ZeroOutWaitTimeForGift();
        GameNotifications.CreateNotifications();
        Assert.Empty(LocalNotifications.Pending);

        GiftSpawner.RoundsSinceLastEarnOpportunity = 2;
        // Each call lowers the counter by one and returns the new value, so 2 gives 1 then 0.
        // After that it stays at 0.
        Assert.Equal(1, GiftSpawner.DecrementRoundsSinceLastEarnOpportunity());
        Assert.Equal(0, GiftSpawner.DecrementRoundsSinceLastEarnOpportunity());
        Assert.Equal(0, GiftSpawner.DecrementRoundsSinceLastEarnOpportunity());
        Assert.Equal(0, GiftSpawner.RoundsSinceLastEarnOpportunity);
        for (int i = 0; i < 30; i++)
        {
            GiftSpawner.ResetRoundsSinceLastEarnOpportunity();
            // A reset draws a new value from 1 to 3, and 30 draws are checked.
            Assert.InRange(GiftSpawner.RoundsSinceLastEarnOpportunity, 1, 3);
        }
        GiftSpawner.RoundsSinceLastEarnOpportunity = 3;
        new GameObject("Debug").AddComponent<BDebugCallback>().SetShouldAlwaysEarnOpp(true);
        // With the always-earn flag on, the call returns 0 while the counter itself still drops
        // from 3 to 2.
        Assert.Equal(0, GiftSpawner.DecrementRoundsSinceLastEarnOpportunity());
        Assert.Equal(2, GiftSpawner.RoundsSinceLastEarnOpportunity);
    }

    [Fact]
    public void MissingOrUnreadableSaveGivesDefaults()
    {
        // Three cases: no file at all, text that is not JSON, and JSON with a null list, a null
        // badge and a negative tier.
        foreach (string contents in new[] { null, "{ not json", "{\"UnlockedSkins\": null, \"UnlockedBadges\": [null], \"FreeGiftWaitTier\": -5}" })
        {
            // A new badge saves at once, so the file is written after the statics are set.
            scramble();
            Player.UnlockedBadges = new List<BoostBadgeEquipable> { new BoostBadgeEquipable(BoostBadge.CoinBoost) };
            Player.HasSeenAgreement = true;
            TestGame.NewSaveFolder();
            // The null case writes no save at all.
            if (contents != null) File.WriteAllText(savePath, contents);
            // The achievements file holds only an empty array.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "gamecenter.json"), "[]");
            GameHost host = GameHost.Boot("Title");
            Assert.Equal(0u, Player.CoinCount);
            Assert.Equal(new[] { default(Skin) }, Player.UnlockedSkins);
            Assert.Equal(default(Skin), Player.CurrentSkin);
            Assert.Empty(Player.UnlockedBadges);
            Assert.Null(Player.CurrentBoostBadge);
            Assert.Equal(0u, ScoreManager.BestScore);
            Assert.True(ChunkGenerator.GenerateTutorial);
            Assert.Equal(0, BGameStateManager.RoundsSinceLastReviveOppurtunty);
            Assert.Equal(0, GiftSpawner.FreeGiftWaitTier);
            // A new player's last free gift must not be more than a minute in the past, so the
            // first gift is not ready at once.
            Assert.False(GiftSpawner.TimeSinceLastFreeGift < DateTime.UtcNow.AddMinutes(-1), "a new player waits for the first free gift");
            // The first-run agreement comes up, and sign-in gets past the unreadable achievements file.
            string title = host.BootText + host.Do("wait 1.5");
            Assert.Contains("[opened] AgreementOverlay", title);
            Assert.Contains("ach_everythingunlocked", title);
        }
    }

    [Fact]
    public void BoostBadgeChargeSurvivesSaveAndLoad()
    {
        TestGame.Start();
        Player.UnlockBadge(BoostBadge.IronFist);
        Player.UnlockBadge(BoostBadge.CoinBoost);
        Player.EquipBadgeIfUnlocked(BoostBadge.IronFist);
        // Iron Fist is equipped and one use is spent, taking it from 3 uses to 2.
        Player.CurrentBoostBadge.DecrementUses();
        reload();
        Assert.Equal(BoostBadge.IronFist, Player.CurrentBoostBadge.Type);
        // After loading, the equipped badge is the same object as its entry in the unlocked list,
        // so spending a use changes both.
        Assert.Same(Player.UnlockedBadges.Single(b => b.Type == BoostBadge.IronFist), Player.CurrentBoostBadge);
        Assert.Equal(2, Player.CurrentBoostBadge.RemainingUses);
        Assert.True(Player.IsBadgeUsable(BoostBadge.IronFist));

        // The last use starts the recharge: the badge stops working until it is charged again.
        Player.CurrentBoostBadge.DecrementUses();
        // The last two uses bring it to zero. After the reload it is recharging: its uses show 3
        // again, it cannot be used, and 14 to 15 minutes remain.
        Player.CurrentBoostBadge.DecrementUses();
        reload();
        Assert.False(Player.CurrentBoostBadge.IsFullyCharged);
        Assert.False(Player.IsBadgeUsable(BoostBadge.IronFist));
        Assert.Equal(3, Player.CurrentBoostBadge.RemainingUses);
        Assert.InRange(Player.CurrentBoostBadge.TimeLeftTilCharged.TotalMinutes, 14.0, 15.0);
        // The other badge was never used and stays fully charged.
        Assert.True(Player.UnlockedBadges.Single(b => b.Type == BoostBadge.CoinBoost).IsFullyCharged);
        Assert.Equal(2, Player.UnlockedBadges.Count);
    }

    /// <summary>A restart of the game: the statics lose their values, the title loads the save.</summary>
    private static void reload()
    {
        // Only the badge statics are cleared. The Title boot must rebuild them from the save.
        Player.UnlockedBadges = new List<BoostBadgeEquipable>();
        Player.CurrentBoostBadge = null;
        GameHost.Boot("Title");
    }
}
