/*
 * Registers a builder for every asset path the game's scripts load (the persistent managers, each
 * environment's blocks, hazards, backdrop, music and effects, the characters and collection items,
 * and every overlay) and builds each from Make's helpers. Register has to run before anything
 * loads; GameHost.Boot calls it after Engine.Reset and Scenes.Register. Controls built through
 * Btn, Switch or Wire record their one method in Wired, and the host's click command lets a press
 * reach only that method. Root names also drive the host: a root whose name contains "Overlay" or
 * "Canvas" is reported as opening and closing, and one with "Overlay" and a child can cover taps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Make;

/// <summary>
/// One registered asset per Resources.Load path, built on first load in asset mode. Art is a
/// blank placeholder; the components and the values the scripts read are real.
/// </summary>
public static class Prefabs
{
    /// <summary>The persistent managers, made once by each scene's BPersistentGameObjectMaker.</summary>
    public const string PersistentName = "PersistentManagers";

    /// <summary>
    /// Width, in world units, of the spike and turret hit boxes; their height is
    /// GameplayCameraSettings.BlockSize.
    /// </summary>
    private const int block = 100;

    /// <summary>The method each control is wired to and the value a button sends, by its screen's root name
    /// and its own (as its scene wires it).</summary>
    public static readonly Dictionary<string, (string method, string value)> Wired = new Dictionary<string, (string, string)>();

    /// <summary>The registered prefab at that path (built now if it was not yet).</summary>
    public static GameObject Load(string _path) => Resources.Load<GameObject>(_path);

    /// <summary>
    /// Each path in this class is registered once; the builder is passed along, not called here.
    /// </summary>
    private static void go(string _path, Func<GameObject> _build) => Engine.RegisterAsset(_path, _build);

    /// <summary>
    /// The clip is named after the text after the last slash: "Audio/sfx_coinpickup" gives a 0.3 s
    /// clip called "sfx_coinpickup". A path with no slash gives LastIndexOf -1, so the whole path
    /// becomes the name.
    /// </summary>
    private static void sound(string _path, float _seconds) =>
        Engine.RegisterAsset(_path, () => Sound(_path.Substring(_path.LastIndexOf('/') + 1), _seconds));

    public static void Register()
    {
        go("Prefabs/" + PersistentName, persistent);

        // Each GameEnvironment value gets its own folder of blocks, hazards, backdrop, sounds and
        // effects, so a new value is registered without further changes here.
        foreach (GameEnvironment env in Enum.GetValues(typeof(GameEnvironment))) environment(env);
        go("Prefabs/Environments/Scaffolding", () =>
        {
            GameObject s = SpriteObj("Scaffolding");
            BRepositionWhenFarFromCam r = s.AddComponent<BRepositionWhenFarFromCam>();
            r.CheckWidth = r.CheckHeight = true;
            r.WidthToUse = 384;
            r.HeightToUse = 683;
            return s;
        });
        go("Prefabs/Environments/DoorLocked", () => SpriteObj("DoorLocked"));
        go("Prefabs/Environments/DoorUnlocked", () => SpriteObj("DoorUnlocked"));
        go("Prefabs/Environments/PortalPrefab", () =>
        {
            GameObject p = SpriteObj("Portal");
            SpriteObj("PortalButton", p).transform.localPosition = new Vector3(0f, 40f, -1f);
            return p;
        });
        go("Prefabs/Pickups/Coin", () => pickup("Coin", true));
        go("Prefabs/Pickups/Key", () => pickup("Key", false));
        go("Prefabs/Pickups/Coin_Static", () => SpriteObj("Coin_Static"));
        go("Prefabs/Effects/ShieldPrefab", () => SpriteObj("Shield", null, "Shield"));
        go("Prefabs/Effects/RevivePfx", () => Obj("RevivePfx"));
        sound("Audio/sfx_coinpickup", 0.3f);

        // Each skin registers two assets: the in-world character and its collection entry. A
        // foreach variable is fresh for each pass, so each lambda builds its own skin whenever it
        // runs.
        foreach (Skin skin in Enum.GetValues(typeof(Skin)))
        {
            go("Prefabs/Characters/" + skin, () => character(skin));
            go("Prefabs/UI/Characters/" + skin, () => item(skin.ToString(), "A climber called " + skin + ".", 250, true));
        }
        foreach (Trail trail in Enum.GetValues(typeof(Trail)))
        {
            go("Prefabs/Trails/" + trail, () => SpriteObj("Trail" + trail));
            go("Prefabs/UI/Trails/" + trail, () => item(trail + " trail", "Leaves a " + trail.ToString().ToLowerInvariant() + " trail.", 150, false));
        }
        foreach (BoostBadge badge in Enum.GetValues(typeof(BoostBadge)))
        {
            // Only CoinBoost passes a discounted cost (150 against its 300); every other badge
            // passes 0.
            go("Prefabs/UI/Boosts/" + badge, () => item(badge.ToString(), "A boost for a few runs.", 300, true, badge == BoostBadge.CoinBoost ? 150u : 0u));
        }

        // CountdownCanvas has "Canvas" but not "Overlay" in its name, so the host reports it
        // opening but never treats it as covering a tap.
        go("Prefabs/UI/CountdownCanvas", countdown);
        go("Prefabs/UI/Spinner", () =>
        {
            GameObject s = SpriteObj("Spinner");
            s.transform.position = new Vector3(0f, 300f, -5f);
            s.AddComponent<BSpinner>().SpinTime = 2f;
            return s;
        });
        go("Prefabs/UI/ReviveOverlay", revive);
        go("Prefabs/UI/PauseOverlay", pause);
        go("Prefabs/UI/ResultsOverlayCanvas", () => results("ResultsOverlayCanvas"));
        go("Prefabs/UI/ResultsOverlayCanvasANDROID", () => results("ResultsOverlayCanvasANDROID"));
        go("Prefabs/UI/WinAPrizeOverlayCanvas", winAPrize);
        // The toggle goes on the panel after the two buttons and is wired under this overlay's
        // root, as "BuyPrizeConfirmOverlay/DontAskAgainToggle".
        go("Prefabs/UI/BuyPrizeConfirmOverlay", () => overlay<BBuyPrizeConfirmCallback>("BuyPrizeConfirmOverlay",
            (_, panel) => Switch("DontAskAgainToggle", panel, "SetHideOverlay"), ("YesButton", "BuyPrize"), ("NoButton", "DismissDialog")));
        go("Prefabs/UI/GiftOverlay", () => overlay<BGiftEvent>("GiftOverlay", (g, panel) => g.GiftText = Label("GiftText", panel), ("OkButton", "Dismiss")));
        go("Prefabs/UI/QuitConfirmOverlay", () => overlay<BQuitConfirmCallback>("QuitConfirmOverlay", null, ("YesButton", "QuitForReal"), ("NoButton", "DismissDialog")));
        go("Prefabs/UI/ResetConfirmOverlay", () => overlay<BResetConfirmCallback>("ResetConfirmOverlay", null, ("YesButton", "ResetDataForReal"), ("NoButton", "DismissDialog")));
        go("Prefabs/UI/AgreementOverlay", () => overlay<BFirstTimePPToUCallback>("AgreementOverlay", null, ("AcceptButton", "Accept"),
            ("PrivacyPolicyButton", "OpenPrivacyPolicy"), ("TermsOfUseButton", "OpenTermsOfUse")));
        go("Prefabs/UI/DebugOverlay", debug);
        go("Prefabs/UI/SponsorBadgeOverlay", () => overlay<BSponsorBadgeOverlayCallback>("SponsorBadgeOverlay", null, ("AcceptGiftButton", "AcceptGift")));
    }

    /// <summary>
    /// One root carries every manager. Its name contains neither "Overlay" nor "Canvas", so the
    /// host does not report it as an overlay, even though CanvasObj gives it a Canvas.
    /// </summary>
    private static GameObject persistent()
    {
        GameObject p = CanvasObj(PersistentName);
        p.AddComponent<BPersistentGameObject>();
        p.AddComponent<BCoroutine>();
        p.AddComponent<BSceneManager>();
        p.AddComponent<FreeWheelController>();
        p.AddComponent<BGameCenterManager>();
        BAudioManager a = p.AddComponent<BAudioManager>();
        a.ResultsSong = Sound("ResultsSong", 30f);
        // Sounds numbers the clips from 1: sfx_move1, sfx_move2 and sfx_move3, each 0.3 s.
        a.DefaultMoveSFX = Sounds("sfx_move", 3, 0.3f);
        a.WooshMoveSFX = Sounds("sfx_woosh", 3, 0.3f);
        a.CrystalBreakSFX = Sounds("sfx_crystal", 3, 0.4f);
        a.BlockBreakSFX = Sounds("sfx_break", 3, 0.4f);
        a.CrateBreakSFX = Sound("sfx_crate", 0.5f);
        a.ElevatorBurstSFX = Sound("sfx_elevator", 1f);
        return p;
    }

    private static void environment(GameEnvironment _env)
    {
        string folder = "Prefabs/Environments/" + _env + "/";
        // n is declared inside the loop body so each lambda captures its own string. A lambda
        // reading i would see whatever i holds when it runs (7 once this loop has ended). Sprites
        // are named environment plus variant, such as Normal1 to Normal6 and Top1 to Top3.
        for (int i = 1; i <= 6; i++) { string n = "Normal" + i; go(folder + n, () => SpriteObj(_env + n)); }
        for (int i = 1; i <= 3; i++) { string n = "Top" + i; go(folder + n, () => SpriteObj(_env + n)); }
        foreach (string n in new[] { "Crate1", "Crate2", "Crystal2Hit", "Crystal3Hit", "Floating", "ElevatorIdle", "ElevatorBase" })
        {
            go(folder + n, () => SpriteObj(_env + n));
        }
        go(folder + "ElevatorMid", () => elevatorPart("ElevatorMid"));
        go(folder + "ElevatorTop", () => elevatorPart("ElevatorTop"));
        go(folder + "Spike", () =>
        {
            // The pit is a child at the block's centre (its extend tween goes to local y 0); its box is
            // a block tall, so raised spikes reach the player standing on the block.
            GameObject b = SpriteObj(_env + "Spike");
            GameObject s = SpriteObj("Spikes", b);
            Box(s, block, GameplayCameraSettings.BlockSize).enabled = false; // on only while extended
            // The first clip, DownHold, is the default. A tk2d clip lasts its frames over its fps,
            // so Extend and Retract each take 4/24 s and Rattle loops every 6/12 = 0.5 s.
            Anim(s, Clip("DownHold", 12, 1, true), Clip("Rattle", 12, 6, true), Clip("Extend", 24, 4), Clip("UpHold", 12, 1, true), Clip("Retract", 24, 4));
            // The hazard script sits on the child that holds the box and animator, not on the
            // block sprite the builder returns.
            BSpikesHazard h = s.AddComponent<BSpikesHazard>();
            h.RattleSound = Sound("sfx_spike_rattle", 1f);
            h.ExtendSound = Sound("sfx_spike_extend", 0.3f);
            h.RetractSound = Sound("sfx_spike_retract", 0.3f);
            h.HitSound = Sound("sfx_spike_hit", 0.5f);
            return b;
        });
        go(folder + "Turret", () =>
        {
            GameObject t = SpriteObj(_env + "Turret");
            // A block tall, so the beam reaches the player standing on the turret.
            Box(t, block, GameplayCameraSettings.BlockSize).enabled = false; // on only while the beam is out
            BTurretHazard h = t.AddComponent<BTurretHazard>();
            // Beam and Cloud are children of the turret, so they move with it.
            h.Beam = SpriteObj("Beam", t);
            h.Cloud = SpriteObj("Cloud", t);
            h.TelegraphSound = Sound("sfx_turret_telegraph", 1f);
            h.ActiveSound = Sound("sfx_turret_active", 1.5f);
            h.CooldownSound = Sound("sfx_turret_cooldown", 0.5f);
            h.HitSound = Sound("sfx_turret_hit", 0.5f);
            return t;
        });
        go(folder + "Slime", () =>
        {
            GameObject s = SpriteObj(_env + "SlimeBall");
            // Unlike the spike and turret boxes, this box stays enabled from the start.
            Box(s, 80f, 80f);
            s.AddComponent<BProjectileHazard>().HitSound = Sound("sfx_slime_hit", 0.5f);
            return s;
        });
        go(folder + "Background", () => background(_env));
        // Three clips per environment: 60 s of music, a 4 s intro and 20 s of ambience, at paths
        // ending in the environment's name.
        sound("Audio/Music/" + _env, 60f);
        sound("Audio/Music/" + _env + "Intro", 4f);
        sound("Audio/Ambience/" + _env, 20f);

        string pfx = "Prefabs/Effects/Environments/" + _env + "/";
        go(pfx + "AmbientParticles", () =>
        {
            GameObject p = Obj(_env + "AmbientParticles");
            BRepositionWhenFarFromCam r = p.AddComponent<BRepositionWhenFarFromCam>();
            r.CheckWidth = r.CheckHeight = true;
            r.WidthToUse = 2000;
            r.HeightToUse = 4000;
            return p;
        });
        foreach (string n in new[] { "BreakPfx", "CratePfx", "CrystalPfx" })
        {
            go(pfx + n, () =>
            {
                GameObject e = SpriteObj(_env + n);
                // Each burst is 8 frames at 15 fps, about 0.53 s, and BFadeOutOverAnim is given a
                // fully transparent white as its fade colour.
                Anim(e, Clip("Burst", 15, 8));
                BFadeOutOverAnim f = e.AddComponent<BFadeOutOverAnim>();
                f.FadeOutColor = new Color(1f, 1f, 1f, 0f);
                return e;
            });
        }
    }

    /// <summary>An elevator segment: its slime flows in the "MidFlow" child.</summary>
    private static GameObject elevatorPart(string _name)
    {
        GameObject e = SpriteObj(_name);
        // The flow loops, unlike the once-only clips of the burst effects.
        Anim(SpriteObj("MidFlow", e), Clip("Flow", 12, 8, true));
        return e;
    }

    private static GameObject background(GameEnvironment _env)
    {
        GameObject b = SpriteObj(_env + "Background");
        // Held by the camera, the backdrop drifts slightly against its climb.
        BParallaxWithCamMovement p = b.AddComponent<BParallaxWithCamMovement>();
        // The backdrop moves on both axes at 0.05, while the ambience rig below sets only an x
        // scalar of 0.4.
        p.XDeltaScalar = 0.05f;
        p.HasVerticalParallax = true;
        p.YDeltaScalar = 0.05f;
        // The environment's ambient particles come and go with its backdrop.
        GameObject ambience = Obj("AmbientParticlesRig", b);
        ambience.AddComponent<BParticlesTiler>();
        BParallaxWithCamMovement ap = ambience.AddComponent<BParallaxWithCamMovement>();
        ap.XDeltaScalar = 0.4f;
        GameObject lights = Obj("Lights", b);
        // LightB starts inactive while LightA starts active, so the blinker begins with one light
        // in each state.
        lights.AddComponent<BLightsBlinker>().LightsToBlink = new[] { SpriteObj("LightA", lights), SpriteObj("LightB", lights, null, false) };
        GameObject decor = Obj("Decor", b);
        decor.AddComponent<MeshFilter>();
        decor.AddComponent<MeshRenderer>();
        decor.AddComponent<BTempCombine>();
        for (int i = 1; i <= 2; i++) Obj("DecorPiece" + i, decor).AddComponent<MeshFilter>();
        return b;
    }

    private static GameObject pickup(string _name, bool _coin)
    {
        GameObject p = SpriteObj(_name);
        p.AddComponent<BPickup>();
        if (_coin) p.AddComponent<BCoinPickup>();
        return p;
    }

    private static GameObject character(Skin _skin)
    {
        GameObject c = SpriteObj(_skin.ToString());
        Anim(c, Clip("Idle", 12, 4, true), Clip("Jump", 18, 6), Clip("BreakBlock", 18, 8), Clip("TakeHit", 12, 6));
        BJumpMotion j = c.AddComponent<BJumpMotion>();
        // The curve runs from 0 to 1 with keys at 0.1, 0.5 and 0.9 on the quarters, so the motion
        // is slow at both ends and fastest mid-jump. Idle is the default clip, and the host's
        // [anim] reports skip Idle.
        j.MotionPath = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 0.1f), new Keyframe(0.5f, 0.5f),
            new Keyframe(0.75f, 0.9f), new Keyframe(1f, 1f));
        if (_skin == Skin.Ghost)
        {
            // Only the Ghost skin gets Float motion and a 0.4 s AltJumpTime; every other skin
            // keeps the component's defaults.
            j.CharMotionType = MotionType.Float;
            j.AltJumpTime = 0.4f;
        }
        Box(c, 60f, 80f);
        return c;
    }

    /// <summary>A collection item with its info: skins and badges fade in by their image, trails by a
    /// CanvasGroup; the UI canvas is added when it is listed.</summary>
    private static GameObject item(string _name, string _description, uint _cost, bool _image, uint _discounted = 0)
    {
        // Only the object name loses its spaces; info.Name keeps the display text, so a trail
        // listed as "<trail> trail" builds an object named "<trail>trail".
        GameObject i = Ui(_name.Replace(" ", ""), null, 200f, 200f);
        if (_image) i.AddComponent<Image>();
        else i.AddComponent<CanvasGroup>();
        BCollectionItemInfo info = i.AddComponent<BCollectionItemInfo>();
        info.Name = _name;
        info.Description = _description;
        info.CoinCost = _cost;
        info.DiscountedCoinCost = _discounted;
        return i;
    }

    /// <summary>An overlay: the root holds the screen script, child 0 the panel that tweens in and out with
    /// its buttons, each wired to its method; _fill, when given, sets the script's fields and adds the rest to the panel.</summary>
    private static GameObject overlay<T>(string _name, Action<T, GameObject> _fill, params (string name, string method)[] _buttons) where T : MonoBehaviour
    {
        GameObject o = CanvasObj(_name);
        // The script sits on the root and the panel is its first child. Every button's topmost
        // ancestor is therefore this root, so each one is wired as "_name/button".
        T script = o.AddComponent<T>();
        GameObject panel = Ui("Panel", o, 900f, 900f);
        // The listed buttons are made before _fill runs, so whatever _fill adds to the panel comes
        // after them.
        foreach ((string name, string method) b in _buttons) Btn(b.name, panel, b.method);
        _fill?.Invoke(script, panel);
        return o;
    }

    private static GameObject countdown()
    {
        GameObject c = CanvasObj("CountdownCanvas");
        BCountdownCallback cb = c.AddComponent<BCountdownCallback>();
        cb.canvasGroup = c.AddComponent<CanvasGroup>();
        // The image starts inactive. The two blank sprites differ only in size: 400 by 200 and 200
        // by 200.
        cb.image = Picture("CountdownImage", c, false);
        cb.sprites = new[] { BlankSprite(400, 200), BlankSprite(200, 200) };
        cb.countdownVO = Sound("CountdownVO", 1.5f);
        return c;
    }

    private static GameObject revive() => overlay<BReviveCallback>("ReviveOverlay", (r, panel) =>
    {
        // Building this overlay loads the RevivePfx asset through Load, so that asset is built as
        // part of this build.
        r.revivePfx = Load("Prefabs/Effects/RevivePfx");
        r.reviveSfx = Sound("sfx_revive", 1f);
        r.AnnouncerReviveVOClips = Sounds("AnnouncerRevive", 3);
    }, ("WatchAdButton", "LaunchAd"), ("NoThanksButton", "DismissDialog"));

    private static GameObject pause() => overlay<BPauseCallback>("PauseOverlay", (p, panel) =>
    {
        // Each mute button gets an Image on the button object itself, and that Image is what the
        // script holds.
        p.MusicImage = Btn("MuteMusicButton", panel, "ToggleMuteMusic").gameObject.AddComponent<Image>();
        p.SfxImage = Btn("MuteSfxButton", panel, "ToggleMuteSfx").gameObject.AddComponent<Image>();
    }, ("ResumeButton", "ResumeGame"), ("RestartButton", "RestartGame"), ("QuitButton", "QuitGame"));

    /// <summary>
    /// One builder serves both results overlays. Each name is its own root, so the two wire their
    /// buttons under separate keys.
    /// </summary>
    private static GameObject results(string _name) => overlay<BResultsCallback>(_name, (r, panel) =>
    {
        r.EarnBanner = Ui("EarnBanner", panel, 900f, 200f);
        Btn("EarnButton", r.EarnBanner, "PlayEarnAd");
        r.EarnCoinImages = new[] { Picture("EarnCoinImage", r.EarnBanner).gameObject };
        r.EarnGiftImages = new[] { Picture("EarnGiftImage", r.EarnBanner).gameObject };
        r.FreeBanner = Ui("FreeBanner", panel, 900f, 200f);
        Label("FreeGiftTimerText", r.FreeBanner);
        Btn("FreeGiftButton", r.FreeBanner, "PlayFreeGift");
        // The free-gift icon starts hidden. A banner label is not a child of a button, so the host
        // reports its text once it settles.
        r.FreeGiftIcon = Ui("FreeGiftIcon", r.FreeBanner, 200f, 200f, false);
        r.WinAPrizeBanner = Ui("WinAPrizeBanner", panel, 900f, 200f);
        // The script shows one of the two banners once it knows the coins.
        r.ReadyBanner = Btn("WinAPrizeReadyButton", r.WinAPrizeBanner, "PlayWinAPrize").gameObject;
        r.ReadyBanner.SetActive(false);
        r.NotReadyBanner = Ui("WinAPrizeNotReady", r.WinAPrizeBanner, 900f, 200f, false);
        Label("CointCountText", r.NotReadyBanner);
        Label("MoreCoinsText", r.NotReadyBanner, "more coins needed");
        r.CrowdSmallCheerSound = Sound("CrowdSmallCheer", 3f);

        // The score texts component goes on the overlay root next to BResultsCallback; its labels
        // sit on the panel.
        BResultsScoreTexts s = r.gameObject.AddComponent<BResultsScoreTexts>();
        s.ScoreText = Label("ScoreText", panel);
        s.BestText = Label("BestText", panel);
        s.ScoreTickSound = Sound("ScoreTick", 1.5f);
        s.ScoreTickSingleSound = Sound("ScoreTickSingle", 0.1f);
        s.AnnouncerHighScoreVO = Sound("AnnouncerHighScore", 1.5f);
        s.CrowdCheerSound = Sound("CrowdCheer", 3f);
        s.NewRecordPfx = Obj("NewRecordPfx", panel).AddComponent<ParticleSystem>();
    }, ("RestartButton", "RestartGame"), ("HomeButton", "GoHome"), ("CollectionButton", "GoToCollection"),
        ("AchievementsButton", "OpenAchievements"), ("LeaderboardsButton", "OpenLeaderboards"));

    /// <summary>
    /// Built by hand rather than through overlay&lt;T&gt;. Its full-screen panel is still child 0
    /// and carries a Canvas of its own, and its buttons are wired under "WinAPrizeOverlayCanvas".
    /// </summary>
    private static GameObject winAPrize()
    {
        GameObject o = CanvasObj("WinAPrizeOverlayCanvas");
        BWinAPrizeEvent w = o.AddComponent<BWinAPrizeEvent>();
        GameObject panel = Ui("Panel", o, 1152f, 2048f);
        panel.AddComponent<Canvas>();
        w.EventButton = Btn("PrizeButton", panel, "OnEventButtonPressed");
        w.HomeButton = Btn("HomeButton", panel, "Close");
        w.CoinCount = Label("CoinCountText", panel);
        w.CostText = Label("CostText", panel);
        w.MachineObjectToScaleAndShake = Ui("PrizeMachine", panel, 800f, 1200f);
        w.TubeShaft = Ui("TubeShaft", w.MachineObjectToScaleAndShake, 100f, 600f);
        w.TubeSlime = SpriteObj("TubeSlime", w.MachineObjectToScaleAndShake, null, false);
        Anim(w.TubeSlime, Clip("Start", 12, 6), Clip("Hold", 12, 4, true), Clip("End", 12, 6));
        w.DriftingGifts = new[] { Ui("DriftingGift1", panel, 200f, 200f), Ui("DriftingGift2", panel, 200f, 200f) };
        GameObject lights = Ui("MachineLights", w.MachineObjectToScaleAndShake);
        BLightsBlinker blinker = lights.AddComponent<BLightsBlinker>();
        blinker.PrizeMachine = true;
        // Lights alternate On and Off by name, and the blinker is flagged for the prize machine.
        blinker.LightsToBlink = new[] { Ui("Light1On", lights), Ui("Light1Off", lights), Ui("Light2On", lights), Ui("Light2Off", lights) };
        w.BuyPrizeOverlayWidgetLauncher = o.AddComponent<BWidgetLauncher>();
        // The confirm overlay is loaded here as the launcher's widget, so building this overlay
        // also builds that one.
        w.BuyPrizeOverlayWidgetLauncher.WidgetPrefab = Load("Prefabs/UI/BuyPrizeConfirmOverlay");
        w.ButtonSfx = Sound("sfx_prize_button", 0.3f);
        w.MachineLoopSfx = Sound("sfx_prize_machine", 4f);
        w.PowerDownSfx = Sound("sfx_prize_powerdown", 1f);
        return o;
    }

    private static GameObject debug() => overlay<BDebugCallback>("DebugOverlay", (d, panel) =>
    {
        d.EnvironmentDropdown = Wire(Ui("EnvironmentDropdown", panel), "SetEnvironmentTo").AddComponent<Dropdown>();
        // Options follow Enum.GetNames order, so dropdown value n picks the nth environment name.
        // The click command sets dropdown.value from the typed number before SetEnvironmentTo
        // runs.
        foreach (string n in Enum.GetNames(typeof(GameEnvironment))) d.EnvironmentDropdown.options.Add(new Dropdown.OptionData(n));
        // For each toggle, click parses the typed value with bool.Parse and sets isOn before
        // calling the setter.
        d.InvulnerableToggle = Switch("InvulnerableToggle", panel, "SetInvulnerable");
        d.AlwaysPlayAdToggle = Switch("SkipAdsToggle", panel, "SetShouldSkipAds");
        d.AlwaysEarnOppToggle = Switch("AlwaysEarnOppToggle", panel, "SetShouldAlwaysEarnOpp");
        d.UnlockCharactersToggle = Switch("UnlockCharactersToggle", panel, "SetUnlockCharacters");
        d.UnlockBadgesToggle = Switch("UnlockBadgesToggle", panel, "SetUnlockBadges");
        d.UnlockTrailsToggle = Switch("UnlockTrailsToggle", panel, "SetUnlockTrails");
        d.ShowSponsorToggle = Switch("ShowSponsorToggle", panel, "SetShouldShowSponsor");
        d.AllHazardsToggle = Switch("AllHazardsToggle", panel, "SetAllHazards");
        Wire(Ui("CharSelectDropdown", panel), "UpdateSkin").AddComponent<Dropdown>().gameObject.AddComponent<BDebugCharSelectDropdown>();
        // Each room button sends its number as text. Click replaces any typed argument with the
        // wired value, so `click SpecialRoom2Button GoToSpecialWorld` always sends "2", converted
        // to the method's parameter type.
        for (int room = 1; room <= 3; room++) Btn("SpecialRoom" + room + "Button", panel, "GoToSpecialWorld", room.ToString());
    }, ("Add100CoinsButton", "Add100Coins"), ("ZeroOutGiftWaitButton", "ZeroOutWaitTimeForGift"), ("CloseButton", "CloseWidget"));
}
