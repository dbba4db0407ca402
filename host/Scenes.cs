/*
 * Registers five named scene builders with the engine and supplies the code that builds each one.
 * Every builder starts from the shared pieces: common creates the persistent maker and the static
 * helpers, and menu adds the two cameras on top of that. manager and loading add a game manager
 * and the curtains where a scene needs them. Gameplay is the largest builder. It makes its own
 * cameras so it can hang the scaffolding, crane and speed lines under the main camera, and it
 * hands a single crane object to both the loading script and the input manager. Inside each
 * builder, objects are created in the order the code lists them.
 */
using UnityEngine;
using UnityEngine.UI;
using static Make;

/// <summary>
/// One builder per scene: the objects that the scripts find by tag, name or type, with their
/// inspector fields set. The engine runs Awake/OnEnable on them once the builder returns.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Each name is paired with its builder here; nothing is built yet, because reg only hands the
    /// engine a lambda.
    /// </summary>
    public static void Register()
    {
        reg("Title", title);
        reg("Gameplay", gameplay);
        reg("Collection", collection);
        reg("Story", story);
        reg("Credits", credits);
    }

    /// <summary>
    /// The registered lambda calls GameHost.SceneLoading with the scene's name before the builder
    /// runs, so the host is told which scene is loading before any of that scene's objects exist.
    /// </summary>
    private static void reg(string _name, System.Action _build) =>
        Engine.RegisterScene(_name, () => { GameHost.SceneLoading(_name); _build(); });

    /// <summary>Every scene makes the persistent managers once (first, so their singletons exist
    /// before the scene's own Awake calls) and has the shared static helpers.</summary>
    private static void common()
    {
        // common runs in all five builders, either directly (gameplay) or through menu, so every
        // scene has this maker, checking the name given by Prefabs.PersistentName.
        Obj("PersistentObjectMaker").AddComponent<BPersistentGameObjectMaker>().NameToCheck = Prefabs.PersistentName;
        GameObject statics = Obj("Static Behaviours");
        statics.AddComponent<BAppInit>();
        // The curve runs from 0 at time 0 to 1 at time 1 and is flat at both ends. Unity's
        // EaseInOut is symmetric, so its value at time 0.5 is 0.5.
        BInspectorAnimationCurve curve = statics.AddComponent<BInspectorAnimationCurve>();
        curve.Context = "Elevator ride";
        curve.Curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    }

    /// <summary>What every scene but gameplay starts with: the shared objects and the two cameras, the main one listening.</summary>
    private static void menu()
    {
        common();
        // Only the main camera gets the AudioListener, so each menu scene has one listener.
        camera("Main Camera", "MainCamera").gameObject.AddComponent<AudioListener>();
        camera("UI Camera", "UICamera");
    }

    private static Camera camera(string _name, string _tag)
    {
        GameObject go = Obj(_name, null, _tag);
        // Both cameras sit 1000 units back on z, so a default forward-facing camera has the scene
        // plane at z = 0 ahead of it.
        go.transform.position = new Vector3(0f, 0f, -1000f);
        // The check is on the tag, so only the camera tagged MainCamera gets a tk2dCamera. Its
        // native resolution is the screen size read when the scene is built.
        if (_tag == "MainCamera") go.AddComponent<tk2dCamera>().NativeResolution = new Vector2(Screen.width, Screen.height);
        return go.AddComponent<Camera>();
    }

    /// <summary>A game manager: tagged GameManager except in the story (whose manager is untagged).</summary>
    private static GameObject manager(bool _tagged)
    {
        // Passing false gives a null tag, so the object is made without a tag (the story's case).
        GameObject go = Obj("GameManager", null, _tagged ? "GameManager" : null);
        BGameStateManager gsm = go.AddComponent<BGameStateManager>();
        gsm.GameOverJingle = Sound("GameOverJingle", 2f);
        gsm.AnnouncerTakeHitVOClips = Sounds("AnnouncerTakeHit", 3);
        go.AddComponent<BUIInputCallbackManager>();
        // The revive overlay's launcher sits on the same object as the state manager and the input
        // callback manager.
        go.AddComponent<BWidgetLauncher>().WidgetPrefab = Prefabs.Load("Prefabs/UI/ReviveOverlay");
        return go;
    }

    /// <summary>The curtains: open, except in gameplay, which opens them once the world is built.</summary>
    private static BLoadingScreen loading(bool _open = true)
    {
        GameObject canvas = CanvasObj("LoadingScreenCanvas");
        BLoadingScreen l = canvas.AddComponent<BLoadingScreen>();
        // StartOpen comes from the parameter: gameplay passes false, and the other scenes take the
        // default, true.
        l.StartOpen = _open;
        l.LeftCurtain = Picture("LeftCurtain", canvas).transform;
        l.RightCurtain = Picture("RightCurtain", canvas).transform;
        // The curtains are placed symmetrically about the canvas centre: the left one at x = -288
        // and the right one at +288, so their positions are 576 units apart.
        l.LeftCurtain.localPosition = new Vector3(-288f, 0f, 0f);
        l.RightCurtain.localPosition = new Vector3(288f, 0f, 0f);
        return l;
    }

    private static void gameplay()
    {
        common();
        Obj("DifficultyManager").AddComponent<BDifficultyManager>();
        // The loading script starts first: its Start picks the environment that the world's caches
        // and the scenery then load (the loading flag it checks was set by the last run's clean-up).
        GameObject gm = manager(true);
        BGameplayLoading gl = gm.AddComponent<BGameplayLoading>();
        Obj("HazardSpawner").AddComponent<BProjectileTrainSpawner>();

        // Gameplay builds its cameras itself rather than calling menu, because its main camera
        // also carries BBackgroundPicker and parents the objects below. The UI camera is made the
        // same way as in menu.
        Camera main = camera("Main Camera", "MainCamera");
        main.gameObject.AddComponent<BBackgroundPicker>();
        main.gameObject.AddComponent<AudioListener>();
        camera("UI Camera", "UICamera");

        // The scaffolding is a child of the main camera and is tagged Scaffolding. Its parallax
        // uses the same 0.2 scalar on both axes, while the sponsor banner below uses 1 on the
        // vertical axis only.
        GameObject scaffolding = Obj("ScaffoldingRig", main.gameObject, "Scaffolding");
        scaffolding.AddComponent<BScaffoldingTiler>();
        BParallaxWithCamMovement sp = scaffolding.AddComponent<BParallaxWithCamMovement>();
        sp.XDeltaScalar = 0.2f;
        sp.HasVerticalParallax = true;
        sp.YDeltaScalar = 0.2f;

        GameObject crane = SpriteObj("Crane", main.gameObject, null, false);
        // The crane is a child of the camera, 1300 units up and 10 units forward of it. With the
        // camera at z = -1000, that puts the crane at world z = -990, in front of the camera.
        crane.transform.localPosition = new Vector3(0f, 1300f, 10f);
        crane.AddComponent<Animator>();
        GameObject speedLines = SpriteObj("SpeedLines", main.gameObject, null, false);
        // The speed lines get a white tint with alpha 0, so they start invisible.
        speedLines.GetComponent<tk2dSprite>().color = new Color(1f, 1f, 1f, 0f);

        Obj("World").AddComponent<BWorldRenderer>();
        // Passing false leaves the gameplay curtains closed. They go to the loading script as its
        // LoadingScreenImpl.
        BLoadingScreen curtains = loading(false);
        gl.CountdownPrefab = Prefabs.Load("Prefabs/UI/CountdownCanvas");
        gl.LoadingScreenImpl = curtains;
        gl.CraneObject = crane;

        BInputManager im = Obj("InputManager").AddComponent<BInputManager>();
        im.DoorUnlock = Sound("DoorUnlock");
        im.DoorOpen = Sound("DoorOpen");
        im.DoorClose = Sound("DoorClose");
        im.CraneButton = Sound("CraneButton");
        im.CraneEnter = Sound("CraneEnter");
        im.CraneClamp = Sound("CraneClamp");
        im.CraneRushStart = Sound("CraneRushStart");
        im.CraneRushLoop = Sound("CraneRushLoop", 2f);
        im.CraneRushEnd = Sound("CraneRushEnd");
        im.CraneExit = Sound("CraneExit");
        im.SpinnerPrefab = Prefabs.Load("Prefabs/UI/Spinner");
        im.CraneObject = crane;
        im.SpeedLinesObject = speedLines;

        GameObject hud = CanvasObj("HUDCanvas", "HUDCanvas");
        GameObject pause = Btn("PauseButton", hud, "OpenPauseMenu").gameObject;
        // The PauseButton tag is set after the button is made, and the pause helper and the
        // overlay launcher go on that same object.
        pause.tag = "PauseButton";
        pause.AddComponent<BUICallback>();
        pause.AddComponent<BPauseHelper>();
        pause.AddComponent<BWidgetLauncher>().WidgetPrefab = Prefabs.Load("Prefabs/UI/PauseOverlay");
        GameObject coinHud = Ui("CoinHUD", hud);
        coinHud.tag = "CoinHUD";
        // The coin HUD is placed by its world position, at x = 150, y = 1950.
        coinHud.transform.position = new Vector3(150f, 1950f, 0f);
        GameObject debug = Btn("DebugButton", hud, "LaunchWidget").gameObject;
        debug.AddComponent<BWidgetLauncher>().WidgetPrefab = Prefabs.Load("Prefabs/UI/DebugOverlay");

        GameObject input = CanvasObj("GameplayInputCanvas", "InputCanvas");
        input.AddComponent<BGameplayInputCallbackManager>();
        Btn("LeftButton", input, "OnLeftButtonClicked");
        // Both direction buttons sit on the input canvas, next to the
        // BGameplayInputCallbackManager that their handler names point to.
        Btn("RightButton", input, "OnRightButtonClicked");
        // The blink removes its own object outside the tutorial, so it sits apart from the buttons.
        GameObject highlights = Ui("TutorialButtonBlink", input);
        BTutorialButtonBlink blink = highlights.AddComponent<BTutorialButtonBlink>();
        blink.LeftButton = Picture("LeftHighlight", highlights);
        blink.RightButton = Picture("RightHighlight", highlights);
        // Unlit until the blink fades them in.
        blink.LeftButton.color = blink.RightButton.color = Color.clear;

        GameObject tut = CanvasObj("TutorialCanvas");
        BTutorialController tc = tut.AddComponent<BTutorialController>();
        // Every tutorial element is a child of the tutorial canvas, except RefBottom1 and
        // RefBottom2, which sit under RefBottomParent, and BubbleText, which sits inside the
        // speech bubble.
        tc.Host = Ui("TutorialHost", tut, 200f, 200f, false);
        tc.SpeechBubble = Ui("SpeechBubble", tut, 600f, 300f, false);
        tc.BubbleText = Label("BubbleText", tc.SpeechBubble);
        tc.RefSide = Ui("RefSide", tut, 300f, 600f, false);
        tc.RefBottomParent = Ui("RefBottom", tut, 1152f, 300f, false);
        tc.RefBottom1 = Ui("RefBottom1", tc.RefBottomParent);
        tc.RefBottom2 = Ui("RefBottom2", tc.RefBottomParent, 200f, 100f, false);
        tc.HandsOnDevice = Ui("HandsOnDevice", tut, 600f, 600f, false);

        GameObject sponsor = CanvasObj("SponsorCanvas");
        BGameplaySponsorController sc = sponsor.AddComponent<BGameplaySponsorController>();
        sc.SponsorContainer = Ui("SponsorContainer", sponsor, 600f, 200f, false);
        sc.SponsorImage = Picture("SponsorImage", sc.SponsorContainer);
        // The banner stays where the world was when it appeared: it moves down as the camera climbs,
        // until the controller hides it 1500 units down.
        BParallaxWithCamMovement bp = sc.SponsorContainer.AddComponent<BParallaxWithCamMovement>();
        bp.HasHorizontalParallax = false;
        bp.HasVerticalParallax = true;
        bp.YDeltaScalar = 1f;
    }

    private static void title()
    {
        menu();
        // The title's manager is tagged, and its curtains use the default, open.
        manager(true);
        loading();
        GameObject canvas = CanvasObj("TitleCanvas");
        // The canvas carries this launcher, and BTitleCallback is given a reference to that same
        // component as its AgreementWidgetLauncher.
        BWidgetLauncher agreement = canvas.AddComponent<BWidgetLauncher>();
        agreement.WidgetPrefab = Prefabs.Load("Prefabs/UI/AgreementOverlay");
        canvas.AddComponent<BTitleCallback>().AgreementWidgetLauncher = agreement;
        canvas.AddComponent<BRandomizeCameraBackgroundColor>();
        // A tap on the backdrop, behind the title's other buttons.
        Btn("BackgroundButton", canvas, "RandomizeColorOnClick");
        // The quit, reset, debug and sponsor-badge buttons all use the LaunchWidget handler. Each
        // button gets its own launcher holding a different overlay.
        Btn("QuitButton", canvas, "LaunchWidget").gameObject.AddComponent<BWidgetLauncher>().WidgetPrefab = Prefabs.Load("Prefabs/UI/QuitConfirmOverlay");
        Btn("ResetButton", canvas, "LaunchWidget").gameObject.AddComponent<BWidgetLauncher>().WidgetPrefab = Prefabs.Load("Prefabs/UI/ResetConfirmOverlay");
        Btn("DebugButton", canvas, "LaunchWidget").gameObject.AddComponent<BWidgetLauncher>().WidgetPrefab = Prefabs.Load("Prefabs/UI/DebugOverlay");
        Btn("SponsorBadgeButton", canvas, "LaunchWidget").gameObject.AddComponent<BWidgetLauncher>().WidgetPrefab = Prefabs.Load("Prefabs/UI/SponsorBadgeOverlay");
        GameObject lights = Ui("TitleLights", canvas);
        BLightsBlinker blinker = lights.AddComponent<BLightsBlinker>();
        // The blinker gets exactly two lights, both children of TitleLights.
        blinker.LightsToBlink = new[] { Ui("Light1", lights), Ui("Light2", lights, 200f, 100f, false) };
    }

    private static void collection()
    {
        menu();
        manager(true);
        BLoadingScreen curtains = loading();
        GameObject canvas = CanvasObj("CollectionCanvas");
        BCollectionsCallback cc = canvas.AddComponent<BCollectionsCallback>();
        ScrollRect scroll = Wire(Ui("CollectionScrollView", canvas, 1152f, 600f), "horizontalNormalizedPosition").AddComponent<ScrollRect>();
        // The drag handler goes on the same object as the ScrollRect. The three content panels
        // below are children of it and share its 1152 by 600 size.
        scroll.gameObject.AddComponent<BDragEventHandler>();
        cc.CollectionScrollRect = scroll;
        cc.CharactersContent = Ui("CharactersContent", scroll.gameObject, 1152f, 600f);
        cc.TrailsContent = Ui("TrailsContent", scroll.gameObject, 1152f, 600f);
        cc.BoostsContent = Ui("BoostsContent", scroll.gameObject, 1152f, 600f);
        GameObject info = Ui("BoostInfo", canvas, 800f, 300f, false);
        cc.BoostInfo = info.AddComponent<BBoostInfoCallback>();
        cc.BoostInfo.ChargeText = Label("ChargeText", info);
        cc.BoostInfo.UsesText = Label("UsesText", info);
        // The price label sits on the button itself: it is written while the button is hidden.
        cc.PurchaseButton = Wire(Ui("PurchaseButton", canvas), "PurchaseItem");
        // Button, Text and Animator all go on the purchase button object itself, and the coin
        // image is made as its child.
        cc.PurchaseButton.AddComponent<Button>();
        cc.PurchaseButton.AddComponent<Text>();
        cc.PurchaseButton.AddComponent<Animator>();
        cc.PurchaseButtonCoinImage = Ui("PurchaseButtonCoinImage", cc.PurchaseButton, 200f, 200f);
        cc.EquipButton = Btn("EquipButton", canvas, "EquipItem").gameObject;
        cc.EquipButton.AddComponent<Animator>();
        cc.ScrollSound = Sound("CollectionScroll", 0.2f);
        cc.PurchaseSound = Sound("CollectionPurchase", 1f);
        cc.EquipSound = Sound("CollectionEquip", 0.5f);
        cc.Name = Label("ItemName", canvas);
        cc.Description = Label("ItemDescription", canvas);
        // The sponsor container here has no parallax component, unlike the gameplay banner.
        cc.SponsorContainer = Ui("SponsorContainer", canvas, 600f, 200f, false);
        cc.SponsorImage = Picture("SponsorImage", cc.SponsorContainer);
        // The tab buttons are stored in the order characters, trails, boosts, which matches the
        // content panels created above.
        cc.TabButtons = new[]
        {
            Btn("CharactersTab", canvas, "SwitchToCharacters").gameObject,
            Btn("TrailsTab", canvas, "SwitchToTrails").gameObject,
            Btn("BoostsTab", canvas, "SwitchToBoosts").gameObject
        };
        cc.PlayButton = Btn("PlayButton", canvas, "RestartGame").gameObject;
        cc.PlayButton.AddComponent<Animator>();
        cc.HomeButton = Btn("HomeButton", canvas, "GoHome").gameObject;
        cc.HomeButton.AddComponent<Animator>();
        cc.RaysObject = Ui("Rays", canvas, 200f, 200f, false);
        cc.PurchasePfx = Obj("PurchasePfx", canvas).AddComponent<ParticleSystem>();
        // The curtains made by loading are kept on the collection callback.
        cc.LoadingScreen = curtains;
    }

    private static void story()
    {
        menu();
        // The story scene consists only of the menu objects, an untagged manager and open
        // curtains.
        manager(false);
        loading();
    }

    private static void credits()
    {
        menu();
        // The credits scene has no game manager; its curtains are handed to the scroller at the
        // end.
        BLoadingScreen curtains = loading();
        GameObject canvas = CanvasObj("CreditsCanvas");
        BCreditTextScroll scroll = canvas.AddComponent<BCreditTextScroll>();
        canvas.AddComponent<BCreditsScene>();
        scroll.ScrollSpeed = 150f;
        // The three text prefabs differ only in height (120, 90 and 60) and share a width of 1000.
        // Each one is a node made by Ui with a Text added.
        scroll.Header1Prefab = Prefab(() => { GameObject go = Ui("Header1", null, 1000f, 120f); go.AddComponent<Text>(); return go; });
        scroll.Header2Prefab = Prefab(() => { GameObject go = Ui("Header2", null, 1000f, 90f); go.AddComponent<Text>(); return go; });
        scroll.NormalTextPrefab = Prefab(() => { GameObject go = Ui("NormalText", null, 1000f, 60f); go.AddComponent<Text>(); return go; });
        scroll.GameLogoPrefab = Prefab(() => Picture("GameLogo", null).gameObject);
        scroll.DevLogosPrefab = Prefab(() => Picture("DevLogos", null).gameObject);
        scroll.CNLogoPrefab = Prefab(() => Picture("PublisherLogo", null).gameObject);
        scroll.LoadingScreen = curtains;
    }
}
