using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The player's side of the engine: boots a scene and runs typed commands on it, returning what each
/// printed (the command's own lines, the game's [log] lines, and the changes a player would see).
/// The program and the tests both drive the game through this class.
/// </summary>
public class GameHost
{
    /// <summary>The scene the last load built (set by the scene builders).</summary>
    public static string LoadedScene { get; private set; }

    private static int sceneLoads;
    private int lastSceneLoads = -1;

    /// <summary>Called by each scene builder as it starts.</summary>
    internal static void SceneLoading(string _name)
    {
        LoadedScene = _name;
        sceneLoads++;
    }

    /// <summary>True after `quit` or when the game called Application.Quit.</summary>
    public bool Done { get; private set; }

    private GameState lastState;
    private uint lastScore, lastCoins;
    private int lastKeys;
    private GameEnvironment lastEnv;
    private string lastCell = "none";
    private HashSet<string> lastOverlays = new HashSet<string>();
    private TextWriter output;
    private readonly Watch watch = new Watch();
    private World lastWorld;
    private bool worldShown, lastShield, lastInvulnerable, lastInElevator;
    private PlayerBlock lastShieldOwner;
    private int lastBottomRow = -1;
    private float lastFade, lastClipTime;
    private string lastClip;
    private HashSet<string> propsShown = new HashSet<string>();
    private HashSet<string> popups = new HashSet<string>();
    private Dictionary<Text, (string value, int frames, int age, string printed, int prints)> popupTexts = new Dictionary<Text, (string, int, int, string, int)>();
    private (string value, int frames, string printed) popupButtons;
    private float lastCurtains = -1f;
    private Dictionary<BreakableBlock, uint> breakables = new Dictionary<BreakableBlock, uint>();

    /// <summary>Starts clean (every object, asset and scene from an earlier boot is dropped), registers the
    /// scenes and prefabs, and loads the scene, as the engine does at start.</summary>
    public static GameHost Boot(string _scene = "Title")
    {
        Engine.Reset();
        // A program starts in the game's default state (a test's earlier boot may have left another).
        BGameStateManager.CurrentGameState = GameState.Title;
        Scenes.Register();
        Prefabs.Register();
        GameHost host = new GameHost();
        host.BootText = host.Do("scene " + _scene);
        return host;
    }

    private GameHost()
    {
        // Game statics outlive a boot; changes are reported from what they hold now.
        lastState = BGameStateManager.CurrentGameState;
        lastScore = ScoreManager.CurrentScore;
        lastCoins = Player.CoinCount;
        lastKeys = Player.KeyCount;
        lastEnv = EnvironmentManager.CurrentEnvironment;
    }

    /// <summary>What loading the first scene printed.</summary>
    public string BootText { get; private set; }

    /// <summary>Runs one command line and returns everything it printed.</summary>
    public string Do(string _commandLine)
    {
        TextWriter console = Console.Out;
        StringWriter captured = new StringWriter();
        TextWriter errors = Console.Error;
        Console.SetOut(captured);
        Console.SetError(captured);
        output = captured;
        try
        {
            run(_commandLine.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
        }
        catch (Exception e)
        {
            say("error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
        }
        finally
        {
            Console.SetOut(console);
            Console.SetError(errors);
        }
        if (Engine.QuitRequested) Done = true;
        return captured.ToString();
    }

    private void say(string _line) => output.WriteLine(_line);

    private void run(string[] _w)
    {
        if (_w.Length == 0) return;
        string cmd = _w[0].ToLowerInvariant(), arg1 = _w.Length > 1 ? _w[1] : null;
        switch (cmd)
        {
            case "left":
            case "right":
                BGameplayInputCallbackManager input = UnityEngine.Object.FindObjectOfType<BGameplayInputCallbackManager>();
                if (input == null) { say("no gameplay buttons here"); return; }
                if (covered(input.gameObject) is string cover) { say(cmd + " (ignored: " + cover + ")"); frames(1); break; }
                say(cmd + (BGameStateManager.PlayerAllowedToPlay ? "" : " (ignored in " + BGameStateManager.CurrentGameState + ")"));
                // Each button also stops its tutorial blink.
                BTutorialButtonBlink blink = UnityEngine.Object.FindObjectOfType<BTutorialButtonBlink>();
                if (cmd == "left") input.OnLeftButtonClicked(); else input.OnRightButtonClicked();
                if (blink != null && cmd == "left") blink.StopBlinkLeft();
                if (blink != null && cmd == "right") blink.StopBlinkRight();
                frames(1);
                break;
            case "click":
                if (_w.Length < 3) { say("usage: click <object> <method> [arg]"); return; }
                click(_w[1], _w[2], _w.Length > 3 ? string.Join(" ", _w.Skip(3)) : null);
                frames(1);
                break;
            case "key":
                if (arg1 == null || !Enum.TryParse(arg1, true, out KeyCode key)) { say("usage: key escape"); return; }
                say("key " + key);
                Engine.PressKey(key);
                frames(1);
                break;
            case "wait":
                if (!float.TryParse(arg1, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) { say("usage: wait <seconds>"); return; }
                say("wait " + seconds.ToString(CultureInfo.InvariantCulture) + " s");
                frames(Math.Max(1, (int)Math.Round(seconds * Application.targetFrameRate)));
                break;
            case "pause":
            case "resume":
                say(cmd == "pause" ? "app paused (lost focus)" : "app resumed");
                Engine.SetApplicationPause(cmd == "pause");
                frames(1);
                break;
            case "scene":
                if (arg1 == null) { say("usage: scene <name>"); return; }
                // It stands for a title or menu button, so what covers the screen stops it (not the engine's first load).
                if (lastSceneLoads >= 0 && covered(null) is string hidden) { say("scene " + arg1 + " (ignored: " + hidden + ")"); frames(1); break; }
                bool first = lastSceneLoads < 0;
                loadScene(arg1);
                // The first screen has drawn its second frame (where the title's agreement opens) before a tap can come.
                frames(first ? 2 : 1);
                break;
            case "state":
                say(State());
                break;
            case "look":
                look();
                break;
            case "quit":
                say("bye");
                Done = true;
                break;
            default:
                say("commands: left, right, click <object> <method> [arg], key escape, wait <seconds>, pause, resume, scene <name>, state, look, quit");
                break;
        }
    }

    /// <summary>What a title or menu button that loads a scene does, through the game's own methods. The
    /// engine opens the program's first title itself; nothing of the game loads the credits but the scene.</summary>
    private void loadScene(string _name)
    {
        say("loading scene " + _name);
        switch (_name)
        {
            case "Title" when lastSceneLoads >= 0: BGameStateManager.GoToTitle(); break;
            case "Gameplay": BGameStateManager.RestartGame(); break;
            case "Collection": BGameStateManager.GoToCollection(); break;
            case "Story": BGameStateManager.GoToStory(); break;
            default: SceneManager.LoadScene(_name); break;
        }
    }

    /// <summary>One line: game state, score, best, coins, keys, player cell, environment, time scale.</summary>
    public static string State()
    {
        return string.Format(CultureInfo.InvariantCulture,
            "state={0} score={1} best={2} coins={3} keys={4} player={5} env={6} timeScale={7} scene={8}",
            BGameStateManager.CurrentGameState, ScoreManager.CurrentScore, ScoreManager.BestScore, Player.CoinCount,
            Player.KeyCount, playerCell(), EnvironmentManager.CurrentEnvironment, Time.timeScale,
            LoadedScene);
    }

    /// <summary>Steps frames, reporting after each what a player would notice.</summary>
    private void frames(int _count)
    {
        for (int i = 0; i < _count && !Engine.QuitRequested; i++)
        {
            System.Diagnostics.Stopwatch frame = System.Diagnostics.Stopwatch.StartNew();
            Engine.Step();
            report();
            // Frames run as fast as they can, but a network check answers in real time: while one is
            // out, frames keep the device's pace so the game's one-second budget is one real second.
            if (Engine.PingInFlight)
            {
                int left = (int)(1000f / Application.targetFrameRate - frame.ElapsedMilliseconds);
                if (left > 0) System.Threading.Thread.Sleep(left);
            }
        }
        if (Engine.QuitRequested) say("[quit] the game quit");
    }

    /// <summary>Says "[what] last -> now" when the value changed, and keeps the new one.</summary>
    private void change<T>(string _what, ref T _last, T _now)
    {
        if (EqualityComparer<T>.Default.Equals(_last, _now)) return;
        say("[" + _what + "] " + _last + " -> " + _now);
        _last = _now;
    }

    private static string playerCell() => Player.PlayerBlock == null ? "none" : Player.PlayerBlock.x + "," + Player.PlayerBlock.y;

    private void report()
    {
        bool newScene = sceneLoads != lastSceneLoads;
        if (newScene)
        {
            say("[scene] " + LoadedScene);
            lastSceneLoads = sceneLoads;
        }
        change("state", ref lastState, BGameStateManager.CurrentGameState);
        change("score", ref lastScore, ScoreManager.CurrentScore);
        change("coins", ref lastCoins, Player.CoinCount);
        change("keys", ref lastKeys, Player.KeyCount);
        change("player", ref lastCell, playerCell());
        change("environment", ref lastEnv, EnvironmentManager.CurrentEnvironment);
        reportWorld();
        HashSet<string> overlays = new HashSet<string>(liveObjects()
            .Where(g => g.transform.parent == null && (g.name.Contains("Overlay") || g.name.Contains("Canvas")))
            .Select(g => g.name));
        // A new scene's own canvases are part of the scene, not overlays opening.
        if (!newScene)
        {
            foreach (string name in overlays.Except(lastOverlays)) { say("[opened] " + name); popups.Add(name); }
            foreach (string name in lastOverlays.Except(overlays)) { say("[closed] " + name); popups.Remove(name); }
        }
        else popups.Clear();
        lastOverlays = overlays;
        reportPopups();
        foreach (string line in watch.Changes()) say(line);
    }

    private static readonly FieldInfo hitsField = typeof(BreakableBlock).GetField("breakCount", BindingFlags.NonPublic | BindingFlags.Instance);
    private static readonly FieldInfo curtainsField = typeof(BLoadingScreen).GetField("closedAmount", BindingFlags.NonPublic | BindingFlags.Instance);

    /// <summary>What a player sees of the world: a new world (or room) as the player lands in it, the crane
    /// and curtains, and each block hit or broken.</summary>
    private void reportWorld()
    {
        CanvasGroup fade = BSceneManager.Instance == null ? null : BSceneManager.Instance.GetComponent<CanvasGroup>();
        float faded = fade == null ? 0f : fade.alpha;
        if ((faded == 0f || faded == 1f) && faded != lastFade) say(faded == 1f ? "[fade] to black" : "[fade] back in");
        if (faded == 0f || faded == 1f) lastFade = faded;
        World world = World.Instance;
        if (world != lastWorld || world.AllBlocksSet.Count == 0)
        {
            lastWorld = world;
            worldShown = false;
            breakables.Clear();
        }
        PlayerBlock p = Player.PlayerBlock;
        if (!worldShown && p != null && ReferenceEquals(world[p.x, p.y], p))
        {
            worldShown = true;
            say("[world] " + (World.InSpecial ? "secret room: " : "") + string.Join(", ", world.AllBlocksSet.Where(b => b != p)
                .GroupBy(kind).OrderByDescending(g => g.Count()).Select(g => g.Count() + " " + g.Key)));
        }
        if (worldShown)
        {
            foreach (KeyValuePair<BreakableBlock, uint> was in breakables)
            {
                BreakableBlock b = was.Key;
                if (b.IsBroken && !ReferenceEquals(world[b.x, b.y], b))
                {
                    int fell = 0;
                    while (world[b.x, (uint)(b.y + fell)] is Block above && above != p) fell++;
                    say("[break] " + (b is CrateBlock ? "crate" : "block") + " at " + b.x + "," + b.y + " broke" + (fell > 0 ? ", " + fell + " above fell a row" : ""));
                }
                else if ((uint)hitsField.GetValue(b) < was.Value) say("[hit] crystal at " + b.x + "," + b.y + ", hits left " + hitsField.GetValue(b));
            }
            breakables = world.AllBlocksSet.OfType<BreakableBlock>().ToDictionary<BreakableBlock, BreakableBlock, uint>(b => b, b => (uint)hitsField.GetValue(b), ReferenceEqualityComparer.Instance);
        }
        string[] propNames = { "Crane", "Spinner", "SlimeTrain" };
        HashSet<string> props = new HashSet<string>(liveObjects().Select(g => g.name.Replace("(Clone)", "")).Where(propNames.Contains));
        foreach (string prop in propNames)
        {
            if (props.Contains(prop) == propsShown.Contains(prop)) continue;
            if (!propsShown.Add(prop)) { propsShown.Remove(prop); say("[" + prop.ToLowerInvariant() + "] gone"); }
            else if (prop == "SlimeTrain") say("[slimetrain] on row " + Math.Round((FindLive(prop).transform.position.y - PlayerBlock.PlayerToWorldSpace(0, 0).y) / GameplayCameraSettings.BlockSize));
            else say(prop == "Crane" ? "[crane] comes for the player" : "[spinner] spins for the next world");
        }
        bool shield = p != null && p.ShieldActive;
        if (p != null && p == lastShieldOwner && lastShield && !shield) say("[shield] broken");
        lastShield = shield;
        lastShieldOwner = p;
        bool invulnerable = p != null && p.PlayerGameObject != null && p.PlayerGameObject.GetComponent<BInvulnerable>() != null;
        if (invulnerable != lastInvulnerable) say(invulnerable ? "[invulnerable] on" : "[invulnerable] off");
        lastInvulnerable = invulnerable;
        tk2dSpriteAnimator anim = p == null ? null : p.PlayerAnimator;
        string clip = anim == null || anim.CurrentClip == null ? null : anim.CurrentClip.name;
        float clipTime = clip == null ? 0f : anim.ClipTimeSeconds;
        if (clip != null && clip != "Idle" && (clip != lastClip || clipTime < lastClipTime))
        {
            say("[anim] " + clip + ", facing " + (p.PlayerGameObject.GetComponent<tk2dSprite>().FlipX ? "left" : "right"));
        }
        lastClip = clip;
        lastClipTime = clipTime;
        if (Player.InElevator != lastInElevator) say(Player.InElevator ? "[elevator] rides up, slime column growing" : "[elevator] ride over");
        lastInElevator = Player.InElevator;
        // The row at the bottom edge of the view: it rises as the camera creeps and follows.
        int bottom = p == null || Camera.main == null ? -1
            : (int)Math.Floor((Camera.main.ScreenToWorldPoint(Vector3.zero).y - Block.BlockSpaceToWorldSpace(0, 0).y) / GameplayCameraSettings.BlockSize);
        if (bottom != lastBottomRow && bottom >= 0) say("[camera] bottom edge at row " + bottom);
        lastBottomRow = bottom;
        BLoadingScreen curtains = UnityEngine.Object.FindObjectOfType<BLoadingScreen>();
        float closed = curtains == null ? -1f : (float)curtainsField.GetValue(curtains);
        if ((closed == 0f || closed == 1f) && closed != lastCurtains && curtains.LeftCurtain != null)
        {
            say(closed == 0f ? "[curtains] open" : "[curtains] shut");
        }
        if (closed == 0f || closed == 1f) lastCurtains = closed;
    }

    /// <summary>What an opened overlay shows: each text a second after it appears and again once it settles
    /// on another value (a score tally), and the buttons it offers.</summary>
    private void reportPopups()
    {
        List<GameObject> roots = popups.Count == 0 ? new List<GameObject>()
            : liveObjects().Where(g => g.transform.parent == null && popups.Contains(g.name)).ToList();
        if (roots.Count == 0) popupTexts.Clear();
        foreach (Text t in roots.SelectMany(r => r.GetComponentsInChildren<Text>())
            .Where(t => !string.IsNullOrEmpty(t.text) && t.transform.parent.GetComponent<Button>() == null))
        {
            popupTexts.TryGetValue(t, out var was);
            var now = (value: t.text, frames: was.value == t.text ? was.frames + 1 : 0, age: was.age + 1, was.printed, was.prints);
            // A clock ticking in real time settles between its ticks: it is shown at most twice.
            if (now.printed != now.value && now.prints < 2 && (now.frames >= 75 || now.printed == null && now.age >= 60))
            {
                say("[text] " + t.name + ": " + t.text.Replace("\n", " / "));
                now.printed = now.value;
                now.prints++;
            }
            popupTexts[t] = now;
        }
        string buttons = string.Join(", ", roots.SelectMany(r => r.GetComponentsInChildren<Button>()).Where(b => b.interactable).Select(b => b.name));
        popupButtons = buttons == popupButtons.value ? (buttons, popupButtons.frames + 1, popupButtons.printed) : (buttons, 0, popupButtons.printed);
        if (popupButtons.frames == 90 && buttons != popupButtons.printed)
        {
            if (buttons != "") say("[buttons] " + buttons);
            popupButtons.printed = buttons;
        }
    }

    private static string kind(Block _b) =>
        _b is CrateBlock ? "crates" : _b is BreakableBlock b ? ((uint)hitsField.GetValue(b) > 1 ? "crystals" : "breakable")
        : _b is CoinBlock ? "coins" : _b is KeyBlock ? "keys" : _b is DoorBlock ? "doors" : _b is PortalBlock ? "portals"
        : _b is ElevatorBlock ? "elevators" : _b is SpikeBlock ? "spikes" : _b is TurretBlock ? "turrets" : "solid";

    /// <summary>The newest live active object with that name, or with that name plus "(Clone)".</summary>
    public static GameObject FindLive(string _name) =>
        liveObjects().LastOrDefault(g => g.name == _name || g.name == _name + "(Clone)");

    /// <summary>The live active objects that carry a component, in creation order.</summary>
    private static IEnumerable<GameObject> liveObjects() =>
        UnityEngine.Object.FindObjectsOfType<Component>().Select(c => c.gameObject).Distinct();

    /// <summary>What a button, toggle, dropdown, scroll view or drag handler does when used: only the one
    /// method its scene wired it to (a scroll view also takes the drag handlers on its own object). The
    /// method is looked for on the object's components, then on its parents' (a button wired to its
    /// screen's script). A button sends only the value it was wired with, or itself to a method that takes
    /// a component; a toggle or dropdown is set to the typed value before its setter runs. Anything else,
    /// a control that is not interactable, and one the topmost screen does not show do nothing.</summary>
    private void click(string _object, string _method, string _arg)
    {
        // The tap lands in the next frame, after the Start of what the last one opened.
        Engine.DeliverStarts();
        GameObject go = FindLive(_object);
        if (go == null) { say("no active object named " + _object); return; }
        if (!go.GetComponents<Component>().Any(c => c is Selectable || c is ScrollRect || c is IDragHandler || c is IEndDragHandler))
        {
            say(go.name + " is not a control a player can press: nothing happens");
            return;
        }
        Selectable control = go.GetComponent<Selectable>();
        if (control != null && !control.interactable) { say(go.name + " is not interactable: nothing happens"); return; }
        if (covered(go) is string cover) { say(go.name + " is out of reach (" + cover + "): nothing happens"); return; }
        (string method, string value) wired = default;
        for (Transform t = go.transform; t != null && wired.method == null; t = t.parent) Prefabs.Wired.TryGetValue(t.name.Replace("(Clone)", "") + "/" + go.name, out wired);
        bool scroll = go.GetComponent<ScrollRect>() != null;
        bool handler = scroll && go.GetComponents<Component>().SelectMany(c => c.GetType().GetInterfaces()).Any(i => i.Namespace == typeof(IDragHandler).Namespace && i.GetMethod(_method) != null);
        if (_method != wired.method && !handler) { say(go.name + " is wired to " + (wired.method ?? "nothing") + ", not " + _method + ": nothing happens"); return; }
        if (go.GetComponent<Button>() != null) _arg = wired.value;
        if (_arg != null && go.GetComponent<Toggle>() is Toggle toggle) toggle.isOn = bool.Parse(_arg);
        if (_arg != null && go.GetComponent<Dropdown>() is Dropdown dropdown) dropdown.value = int.Parse(_arg, CultureInfo.InvariantCulture);
        for (Transform t = go.transform; t != null; t = scroll ? null : t.parent)
        {
            foreach (Component c in t.gameObject.GetComponents<Component>())
            {
                if (invoke(go, c, _method, _arg)) return;
            }
        }
        say("no component of " + go.name + " or its parents has a public " + _method + (_arg == null ? "()" : "(arg)"));
    }

    /// <summary>Why a tap on that object cannot reach it, or null when it can: a fade or the curtains cover
    /// the screen, or an open overlay (the newest one still holding its panel) lies over everything else
    /// (over everything, for no object: a scene's own button).</summary>
    private static string covered(GameObject _target)
    {
        CanvasGroup fade = BSceneManager.Instance == null ? null : BSceneManager.Instance.GetComponent<CanvasGroup>();
        if (fade != null && fade.alpha > 0f) return "the screen is faded";
        BLoadingScreen curtains = UnityEngine.Object.FindObjectOfType<BLoadingScreen>();
        if (curtains != null && (float)curtainsField.GetValue(curtains) > 0f) return "the curtains cover the screen";
        GameObject top = liveObjects().LastOrDefault(g => g.transform.parent == null && g.name.Contains("Overlay") && g.transform.childCount > 0);
        Transform root = _target == null ? null : _target.transform;
        while (root != null && root.parent != null) root = root.parent;
        return top == null || root != null && root.gameObject == top ? null : top.name.Replace("(Clone)", "") + " covers it";
    }

    private static readonly string[] kinds = { "crates", "crystals", "breakable", "coins", "keys", "doors", "portals", "elevators", "spikes", "turrets", "solid" };

    /// <summary>The rows the camera shows, top first, one character a cell (the README has the legend).</summary>
    private void look()
    {
        if (Player.PlayerBlock == null || Camera.main == null) { say("no world to look at"); return; }
        Vector3 low = Camera.main.ScreenToWorldPoint(Vector3.zero) - Block.BlockSpaceToWorldSpace(0, 0);
        Vector3 high = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0f)) - Block.BlockSpaceToWorldSpace(0, 0);
        int size = GameplayCameraSettings.BlockSize;
        int left = (int)Math.Ceiling(low.x / size), right = (int)Math.Floor(high.x / size);
        // A row half in view is shown.
        for (int y = (int)Math.Round(high.y / size); y >= Math.Max(0, (int)Math.Round(low.y / size)); y--)
        {
            string row = "";
            for (int x = left; x <= right; x++)
            {
                Block b = World.Instance[x, (uint)y];
                row += b == null ? '.' : b is PlayerBlock ? 'P' : "xcbokDOE^T#"[Array.IndexOf(kinds, kind(b))];
            }
            say(string.Format(CultureInfo.InvariantCulture, "{0,3} {1}", y, row));
        }
        say("    columns " + left + " to " + right);
    }

    private bool invoke(GameObject _clicked, Component _c, string _method, string _arg)
    {
        string what = _clicked.name + " -> " + _c.name + "." + _c.GetType().Name + "." + _method;
        MethodInfo[] methods = _c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance);
        // A handler whose one argument the player does not give (a drag's PointerEventData) gets a blank one,
        // or the clicked control's own component; a method that takes none reads the control's value.
        MethodInfo m = methods.FirstOrDefault(x => x.Name == _method && x.GetParameters().Length == (_arg == null ? 0 : 1))
            ?? methods.FirstOrDefault(x => x.Name == _method && _arg == null && x.GetParameters().Length == 1
                && x.GetParameters()[0].ParameterType.GetConstructor(Type.EmptyTypes) != null)
            ?? methods.FirstOrDefault(x => x.Name == _method && x.GetParameters().Length == 0);
        if (m != null)
        {
            Type p = m.GetParameters().Length == 1 ? m.GetParameters()[0].ParameterType : null;
            object[] args = p == null ? new object[0] : new[] { _arg != null ? convert(_arg, p)
                : typeof(Component).IsAssignableFrom(p) ? _clicked.GetComponents<Component>().FirstOrDefault(p.IsInstanceOfType) : Activator.CreateInstance(p) };
            say("click " + what + (_arg == null ? "" : "(" + _arg + ")"));
            object result = m.Invoke(_c, args);
            if (m.ReturnType != typeof(void)) say("-> " + result);
            return true;
        }
        // A slider or scroll view sets a value: `click CollectionScrollView horizontalNormalizedPosition 0.5`.
        PropertyInfo prop = _arg == null ? null : _c.GetType().GetProperty(_method, BindingFlags.Public | BindingFlags.Instance);
        if (prop == null || !prop.CanWrite) return false;
        prop.SetValue(_c, convert(_arg, prop.PropertyType));
        say("set " + what + " = " + _arg);
        return true;
    }

    private static object convert(string _arg, Type _type)
    {
        if (_type.IsEnum) return Enum.Parse(_type, _arg, true);
        return Convert.ChangeType(_arg, _type, CultureInfo.InvariantCulture);
    }
}
