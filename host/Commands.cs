using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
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

    /// <summary>Starts clean (every object, asset and scene from an earlier boot is dropped), registers the
    /// scenes and prefabs, and loads the scene, as the engine does at start.</summary>
    public static GameHost Boot(string _scene = "Title")
    {
        Engine.Reset();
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
                frames(Math.Max(1, (int)Math.Round(seconds * frameRate)));
                break;
            case "pause":
            case "resume":
                say(cmd == "pause" ? "app paused (lost focus)" : "app resumed");
                Engine.SetApplicationPause(cmd == "pause");
                frames(1);
                break;
            case "scene":
                if (arg1 == null) { say("usage: scene <name>"); return; }
                loadScene(arg1);
                frames(1);
                break;
            case "state":
                say(State());
                break;
            case "quit":
                say("bye");
                Done = true;
                break;
            default:
                say("commands: left, right, click <object> <method> [arg], key escape, wait <seconds>, pause, resume, scene <name>, state, quit");
                break;
        }
    }

    private static readonly FieldInfo pingField = typeof(BInternetConnection).GetField("ping", BindingFlags.NonPublic | BindingFlags.Static);

    private static float frameRate => Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;

    /// <summary>What a menu button that loads a scene does: the game state its scene expects, then the load.</summary>
    private void loadScene(string _name)
    {
        switch (_name)
        {
            case "Title": BGameStateManager.CurrentGameState = GameState.Title; break;
            case "Gameplay":
                // The loading flag as the last run's clean-up (or the program's start) leaves it: the
                // scene's loading script checks it before its world sets it.
                BGameplayLoading.isLoading = true;
                BGameStateManager.CurrentGameState = GameState.Loading;
                break;
            case "Collection": BGameStateManager.CurrentGameState = GameState.Collection; break;
            case "Story": BGameStateManager.CurrentGameState = GameState.Story; break;
        }
        say("loading scene " + _name);
        SceneManager.LoadScene(_name);
    }

    /// <summary>One line: game state, score, best, coins, keys, player cell, environment, time scale.</summary>
    public static string State()
    {
        PlayerBlock p = Player.PlayerBlock;
        return string.Format(CultureInfo.InvariantCulture,
            "state={0} score={1} best={2} coins={3} keys={4} player={5} env={6} timeScale={7} scene={8}",
            BGameStateManager.CurrentGameState, ScoreManager.CurrentScore, ScoreManager.BestScore, Player.CoinCount,
            Player.KeyCount, p == null ? "none" : p.x + "," + p.y, EnvironmentManager.CurrentEnvironment, Time.timeScale,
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
            if (pingField.GetValue(null) is Ping ping && !ping.isDone)
            {
                int left = (int)(1000f / frameRate - frame.ElapsedMilliseconds);
                if (left > 0) System.Threading.Thread.Sleep(left);
            }
        }
        if (Engine.QuitRequested) say("[quit] the game quit");
    }

    private void report()
    {
        bool newScene = sceneLoads != lastSceneLoads;
        if (newScene)
        {
            say("[scene] " + LoadedScene);
            lastSceneLoads = sceneLoads;
        }
        if (BGameStateManager.CurrentGameState != lastState)
        {
            say("[state] " + lastState + " -> " + BGameStateManager.CurrentGameState);
            lastState = BGameStateManager.CurrentGameState;
        }
        if (ScoreManager.CurrentScore != lastScore)
        {
            say("[score] " + lastScore + " -> " + ScoreManager.CurrentScore);
            lastScore = ScoreManager.CurrentScore;
        }
        if (Player.CoinCount != lastCoins)
        {
            say("[coins] " + lastCoins + " -> " + Player.CoinCount);
            lastCoins = Player.CoinCount;
        }
        if (Player.KeyCount != lastKeys)
        {
            say("[keys] " + lastKeys + " -> " + Player.KeyCount);
            lastKeys = Player.KeyCount;
        }
        string cell = Player.PlayerBlock == null ? "none" : Player.PlayerBlock.x + "," + Player.PlayerBlock.y;
        if (cell != lastCell)
        {
            say("[player] " + lastCell + " -> " + cell);
            lastCell = cell;
        }
        if (EnvironmentManager.CurrentEnvironment != lastEnv)
        {
            say("[environment] " + lastEnv + " -> " + EnvironmentManager.CurrentEnvironment);
            lastEnv = EnvironmentManager.CurrentEnvironment;
        }
        HashSet<string> overlays = new HashSet<string>(liveObjects()
            .Where(g => g.transform.parent == null && (g.name.Contains("Overlay") || g.name.Contains("Canvas")))
            .Select(g => g.name));
        // A new scene's own canvases are part of the scene, not overlays opening.
        if (!newScene)
        {
            foreach (string name in overlays.Except(lastOverlays)) say("[opened] " + name);
            foreach (string name in lastOverlays.Except(overlays)) say("[closed] " + name);
        }
        lastOverlays = overlays;
    }

    /// <summary>The newest live active object with that name, or with that name plus "(Clone)".</summary>
    public static GameObject FindLive(string _name) =>
        liveObjects().LastOrDefault(g => g.name == _name || g.name == _name + "(Clone)");

    /// <summary>The live active objects that carry a component, in creation order.</summary>
    private static IEnumerable<GameObject> liveObjects() =>
        UnityEngine.Object.FindObjectsOfType<Component>().Select(c => c.gameObject).Distinct();

    /// <summary>What a button, toggle or dropdown wired to that method does when used: the method is
    /// looked for on the object's components, then on its parents' (a button wired to its screen's
    /// script). A control that is not interactable does nothing.</summary>
    private void click(string _object, string _method, string _arg)
    {
        GameObject go = FindLive(_object);
        if (go == null) { say("no active object named " + _object); return; }
        Selectable control = go.GetComponent<Selectable>();
        if (control != null && !control.interactable) { say(go.name + " is not interactable: nothing happens"); return; }
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            foreach (Component c in t.gameObject.GetComponents<Component>())
            {
                if (invoke(go, c, _method, _arg)) return;
            }
        }
        say("no component of " + go.name + " or its parents has a public " + _method + (_arg == null ? "()" : "(arg)"));
    }

    private bool invoke(GameObject _clicked, Component _c, string _method, string _arg)
    {
        string what = _clicked.name + " -> " + _c.name + "." + _c.GetType().Name + "." + _method;
        MethodInfo[] methods = _c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance);
        // A handler whose one argument the player does not give (a drag's PointerEventData) gets a blank one.
        MethodInfo m = methods.FirstOrDefault(x => x.Name == _method && x.GetParameters().Length == (_arg == null ? 0 : 1))
            ?? methods.FirstOrDefault(x => x.Name == _method && _arg == null && x.GetParameters().Length == 1
                && x.GetParameters()[0].ParameterType.GetConstructor(Type.EmptyTypes) != null);
        if (m != null)
        {
            Type p = m.GetParameters().Length == 1 ? m.GetParameters()[0].ParameterType : null;
            object[] args = p == null ? new object[0] : new[] { _arg == null ? Activator.CreateInstance(p) : convert(_arg, p, _clicked) };
            say("click " + what + (_arg == null ? "" : "(" + _arg + ")"));
            object result = m.Invoke(_c, args);
            if (m.ReturnType != typeof(void)) say("-> " + result);
            return true;
        }
        // A slider or scroll view sets a value: `click CollectionScrollView horizontalNormalizedPosition 0.5`.
        PropertyInfo prop = _arg == null ? null : _c.GetType().GetProperty(_method, BindingFlags.Public | BindingFlags.Instance);
        if (prop == null || !prop.CanWrite) return false;
        prop.SetValue(_c, convert(_arg, prop.PropertyType, _clicked));
        say("set " + what + " = " + _arg);
        return true;
    }

    private static object convert(string _arg, Type _type, GameObject _go)
    {
        if (_type == typeof(Button))
        {
            GameObject named = FindLive(_arg);
            return (named != null ? named.GetComponent<Button>() : null) ?? _go.GetComponent<Button>();
        }
        if (_type.IsEnum) return Enum.Parse(_type, _arg, true);
        return Convert.ChangeType(_arg, _type, CultureInfo.InvariantCulture);
    }
}
