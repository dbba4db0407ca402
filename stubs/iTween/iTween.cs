// Stand-in for iTween 2.0 (Hashtable-driven tweens): a working replacement of the functions, keys and ease types the game uses.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One running tween. The static functions add one to the tweened object; it removes itself
/// (Destroy(this)) when done, or, with a looptype, runs until <see cref="Stop"/>.
/// Keys are read in any case, and int and double values count as float. Time is scaled
/// (Time.deltaTime) unless "ignoretimescale" is true.
/// </summary>
public class iTween : MonoBehaviour
{
    /// <summary>The easing equations (the ones the game uses).</summary>
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInSine, easeInOutSine,
        easeOutExpo, easeOutCirc, linear, easeInBack, easeOutBack, easeOutBounce, easeInElastic
    }

    /// <summary>What a tween does when it ends: stop, start over, or run back.</summary>
    public enum LoopType { none, loop, pingPong }

    /// <summary>Every live tween, for <see cref="Pause"/> and <see cref="Resume"/>.</summary>
    private static readonly List<iTween> tweens = new List<iTween>();

    /// <summary>Slack for float sums of frame times when deciding that a time has passed.</summary>
    private const float timeTolerance = 1e-4f;

    private Hashtable args;
    private string type;
    private string method;
    private float time;
    private float delay;
    private float delayTimer;
    private float runningTime;
    private float percentage;
    private float lastRealTime;
    private EaseType easeType;
    private LoopType loopType;
    private bool started;
    private bool isRunning;
    private bool isPaused;
    private bool reverse;
    private bool loop;
    private bool disposed;
    private bool isLocal;
    private bool ignoreTimeScale;
    private Vector3 from3;
    private Vector3 to3;
    private Vector3 current3;
    private Vector3 applied3;
    private AudioSource audioSource;

    #region Public functions

    /// <summary>Builds the argument table from key, value pairs.</summary>
    public static Hashtable Hash(params object[] _args)
    {
        Hashtable table = new Hashtable(_args.Length / 2);
        for (int i = 0; i < _args.Length; i += 2)
        {
            table.Add(_args[i], _args[i + 1]);
        }
        return table;
    }

    /// <summary>Moves to "position" (or only the axes "x", "y", "z"); world space unless "islocal".</summary>
    public static void MoveTo(GameObject _target, Hashtable _args)
    {
        launch(_target, cleanArgs(_args), "move", "to");
    }

    /// <summary>Jumps to "position" (or "x", "y", "z") at once, then moves back to where it was.</summary>
    public static void MoveFrom(GameObject _target, Hashtable _args)
    {
        _args = cleanArgs(_args);
        Vector3 original = _target.transform.position;
        _target.transform.position = readVector(_args, "position", original);
        _args["position"] = original;
        launch(_target, _args, "move", "to");
    }

    /// <summary>Moves by "amount" (or "x", "y", "z") in the object's own space.</summary>
    public static void MoveBy(GameObject _target, Hashtable _args)
    {
        launch(_target, cleanArgs(_args), "move", "by");
    }

    /// <summary>Scales to "scale" (or only the axes "x", "y", "z").</summary>
    public static void ScaleTo(GameObject _target, Hashtable _args)
    {
        launch(_target, cleanArgs(_args), "scale", "to");
    }

    /// <summary>Jumps to "scale" (or "x", "y", "z") at once, then scales back to the original.</summary>
    public static void ScaleFrom(GameObject _target, Hashtable _args)
    {
        _args = cleanArgs(_args);
        Vector3 original = _target.transform.localScale;
        _target.transform.localScale = readVector(_args, "scale", original);
        _args["scale"] = original;
        launch(_target, _args, "scale", "to");
    }

    /// <summary>Turns by "amount" (or "x", "y", "z") whole turns, 360 degrees each, about those axes.</summary>
    public static void RotateBy(GameObject _target, Hashtable _args)
    {
        launch(_target, cleanArgs(_args), "rotate", "by");
    }

    /// <summary>Shakes the position by up to "amount" (or "x", "y", "z"), fading to nothing.</summary>
    public static void ShakePosition(GameObject _target, Hashtable _args)
    {
        launch(_target, cleanArgs(_args), "shake", "position");
    }

    public static void ShakePosition(GameObject _target, Vector3 _amount, float _time)
    {
        ShakePosition(_target, Hash("amount", _amount, "time", _time));
    }

    /// <summary>Shakes the rotation by up to "amount" (or "x", "y", "z") degrees, fading to nothing.</summary>
    public static void ShakeRotation(GameObject _target, Hashtable _args)
    {
        launch(_target, cleanArgs(_args), "shake", "rotation");
    }

    public static void ShakeRotation(GameObject _target, Vector3 _amount, float _time)
    {
        ShakeRotation(_target, Hash("amount", _amount, "time", _time));
    }

    /// <summary>Fades the "volume" of the target's own AudioSource (linear unless told).</summary>
    public static void AudioTo(GameObject _target, Hashtable _args)
    {
        _args = cleanArgs(_args);
        if (!_args.ContainsKey("easetype"))
        {
            _args["easetype"] = EaseType.linear;
        }
        launch(_target, _args, "audio", "to");
    }

    /// <summary>
    /// Tweens from "from" to "to" (float, Vector2 or Vector3; linear unless told) and sends each
    /// value, boxed as that type, to "onupdate" on "onupdatetarget" every frame.
    /// </summary>
    public static void ValueTo(GameObject _target, Hashtable _args)
    {
        _args = cleanArgs(_args);
        if (!_args.ContainsKey("easetype"))
        {
            _args["easetype"] = EaseType.linear;
        }
        object from = _args["from"];
        launch(_target, _args, "value", from is Vector3 ? "vector3" : from is Vector2 ? "vector2" : "float");
    }

    /// <summary>Ends every tween on the object (not on its children), where they are.</summary>
    public static void Stop(GameObject _target)
    {
        foreach (iTween tween in _target.GetComponents<iTween>())
        {
            tween.dispose();
        }
    }

    /// <summary>Freezes every tween running now; later tweens run.</summary>
    public static void Pause()
    {
        foreach (iTween tween in tweens)
        {
            tween.isPaused = true;
        }
    }

    /// <summary>Lets every paused tween go on.</summary>
    public static void Resume()
    {
        foreach (iTween tween in tweens)
        {
            tween.isPaused = false;
        }
    }

    #endregion

    #region Set-up

    /// <summary>Lowercases the keys and turns int and double values into float.</summary>
    private static Hashtable cleanArgs(Hashtable _args)
    {
        Hashtable cleaned = new Hashtable(_args.Count);
        foreach (DictionaryEntry entry in _args)
        {
            object value = entry.Value;
            if (value is int i)
            {
                value = (float)i;
            }
            else if (value is double d)
            {
                value = (float)d;
            }
            cleaned[entry.Key.ToString().ToLowerInvariant()] = value;
        }
        return cleaned;
    }

    private static void launch(GameObject _target, Hashtable _args, string _type, string _method)
    {
        iTween tween = _target.AddComponent<iTween>();
        tween.args = _args;
        tween.type = _type;
        tween.method = _method;
    }

    /// <summary>The Vector3 under the key, else the baseline with the "x", "y", "z" given.</summary>
    private static Vector3 readVector(Hashtable _args, string _key, Vector3 _baseline)
    {
        if (_args[_key] is Vector3 v)
        {
            return v;
        }
        if (_args["x"] is float x)
        {
            _baseline.x = x;
        }
        if (_args["y"] is float y)
        {
            _baseline.y = y;
        }
        if (_args["z"] is float z)
        {
            _baseline.z = z;
        }
        return _baseline;
    }

    private static Vector3 toVector3(object _value)
    {
        if (_value is Vector3 v3)
        {
            return v3;
        }
        if (_value is Vector2 v2)
        {
            return new Vector3(v2.x, v2.y, 0f);
        }
        return new Vector3(_value is float f ? f : 0f, 0f, 0f);
    }

    private float readFloat(string _key, float _default)
    {
        return args[_key] is float f ? f : _default;
    }

    private void Awake()
    {
        tweens.Add(this);
    }

    private void OnDestroy()
    {
        tweens.Remove(this);
    }

    private void Start()
    {
        // A clone made by Instantiate mid-tween goes on as it was.
        if (started)
        {
            return;
        }
        started = true;
        time = readFloat("time", 1f);
        delay = readFloat("delay", 0f);
        easeType = args["easetype"] is EaseType e ? e : EaseType.easeOutExpo;
        loopType = args["looptype"] is LoopType l ? l : LoopType.none;
        isLocal = args["islocal"] is bool local && local;
        ignoreTimeScale = args["ignoretimescale"] is bool ignore && ignore;
        lastRealTime = Time.realtimeSinceStartup;
        if (delay <= 0f)
        {
            tweenStart();
        }
    }

    /// <summary>
    /// On the first start (not on loops): ends an older running tween of the same kind on this
    /// object, or this one if the older one has the very same arguments, then takes the
    /// starting values.
    /// </summary>
    private void tweenStart()
    {
        if (!loop)
        {
            if (type != "value")
            {
                foreach (iTween other in GetComponents<iTween>())
                {
                    if (other == this || other.disposed || !other.isRunning || other.type != type || other.method != method)
                    {
                        continue;
                    }
                    if (sameArgs(other.args))
                    {
                        dispose();
                        return;
                    }
                    other.dispose();
                }
            }
            generateTargets();
        }
        isRunning = true;
    }

    private bool sameArgs(Hashtable _other)
    {
        if (_other.Count != args.Count)
        {
            return false;
        }
        foreach (DictionaryEntry entry in args)
        {
            if (!_other.ContainsKey(entry.Key) || !Equals(_other[entry.Key], entry.Value))
            {
                return false;
            }
        }
        return true;
    }

    private void generateTargets()
    {
        applied3 = Vector3.zero;
        switch (type)
        {
            case "move":
                if (method == "by")
                {
                    from3 = Vector3.zero;
                    to3 = readVector(args, "amount", Vector3.zero);
                }
                else
                {
                    from3 = isLocal ? transform.localPosition : transform.position;
                    to3 = readVector(args, "position", from3);
                }
                break;
            case "scale":
                from3 = transform.localScale;
                to3 = readVector(args, "scale", from3);
                break;
            case "rotate":
                from3 = Vector3.zero;
                to3 = readVector(args, "amount", Vector3.zero) * 360f;
                break;
            case "shake":
                to3 = readVector(args, "amount", Vector3.zero);
                break;
            case "audio":
                audioSource = GetComponent<AudioSource>();
                from3 = new Vector3(audioSource != null ? audioSource.volume : 0f, 0f, 0f);
                to3 = new Vector3(readFloat("volume", from3.x), 0f, 0f);
                break;
            default:
                from3 = toVector3(args["from"]);
                to3 = toVector3(args["to"]);
                break;
        }
    }

    #endregion

    #region Running

    private void Update()
    {
        float deltaTime = ignoreTimeScale ? Time.realtimeSinceStartup - lastRealTime : Time.deltaTime;
        lastRealTime = Time.realtimeSinceStartup;
        if (isPaused || disposed)
        {
            return;
        }
        // The tween's clock starts with its first Update and it ends in the frame the clock
        // reaches delay + time, so a WaitForSeconds of that length started beside the call
        // resumes after it has ended (coroutines resume after Update).
        if (isRunning)
        {
            runningTime += deltaTime;
        }
        else
        {
            delayTimer += deltaTime;
            if (delayTimer < delay - timeTolerance)
            {
                return;
            }
            runningTime = Math.Max(0f, delayTimer - delay);
            tweenStart();
            if (disposed)
            {
                return;
            }
        }
        percentage = time > 0f ? runningTime / time : 1f;
        if (reverse)
        {
            percentage = 1f - percentage;
        }
        if (runningTime >= time - timeTolerance)
        {
            tweenComplete();
            return;
        }
        apply();
        if (type == "value")
        {
            callBack("onupdate");
        }
    }

    /// <summary>Puts the last value in place, then ends, starts over or turns back.</summary>
    private void tweenComplete()
    {
        isRunning = false;
        percentage = percentage > 0.5f ? 1f : 0f;
        apply();
        if (type == "value")
        {
            callBack("onupdate");
        }
        if (loopType == LoopType.none)
        {
            dispose();
            callBack("oncomplete");
            return;
        }
        loop = true;
        runningTime = 0f;
        delayTimer = 0f;
        if (loopType == LoopType.loop)
        {
            percentage = 0f;
            apply();
        }
        else
        {
            reverse = !reverse;
        }
        if (delay <= 0f)
        {
            tweenStart();
        }
    }

    /// <summary>Sets the value for the current percentage on the target.</summary>
    private void apply()
    {
        float eased = percentage >= 1f ? 1f : percentage <= 0f ? 0f : ease(easeType, percentage);
        current3 = from3 + (to3 - from3) * eased;
        switch (type)
        {
            case "move":
                if (method == "by")
                {
                    transform.Translate(current3 - applied3);
                    applied3 = current3;
                }
                else if (isLocal)
                {
                    transform.localPosition = current3;
                }
                else
                {
                    transform.position = current3;
                }
                break;
            case "scale":
                transform.localScale = current3;
                break;
            case "rotate":
                transform.Rotate(current3 - applied3);
                applied3 = current3;
                break;
            case "shake":
                // Not eased: a new random offset each frame within an amplitude that falls
                // linearly to zero, so the object is back where it was at the end.
                float left = 1f - Math.Clamp(percentage, 0f, 1f);
                Vector3 offset = new Vector3(UnityEngine.Random.Range(-to3.x * left, to3.x * left),
                    UnityEngine.Random.Range(-to3.y * left, to3.y * left), UnityEngine.Random.Range(-to3.z * left, to3.z * left));
                if (method == "position")
                {
                    transform.position += offset - applied3;
                }
                else
                {
                    transform.Rotate(offset - applied3);
                }
                applied3 = offset;
                break;
            case "audio":
                if (audioSource != null)
                {
                    audioSource.volume = current3.x;
                }
                break;
        }
    }

    /// <summary>Sends the message named under the key to its target (or this object) by SendMessage.</summary>
    private void callBack(string _key)
    {
        if (!(args[_key] is string message))
        {
            return;
        }
        GameObject target = args.ContainsKey(_key + "target") ? args[_key + "target"] as GameObject : gameObject;
        if (target == null)
        {
            return;
        }
        object value = null;
        if (_key == "onupdate")
        {
            value = method == "vector3" ? current3 : method == "vector2" ? new Vector2(current3.x, current3.y) : (object)current3.x;
        }
        target.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
    }

    private void dispose()
    {
        disposed = true;
        isRunning = false;
        Destroy(this);
    }

    /// <summary>Progress 0..1 through the ease curve (the standard equations, as iTween has them).</summary>
    private static float ease(EaseType _type, float _t)
    {
        const float back = 1.70158f;
        switch (_type)
        {
            case EaseType.easeInQuad:
                return _t * _t;
            case EaseType.easeOutQuad:
                return -_t * (_t - 2f);
            case EaseType.easeInOutQuad:
                _t *= 2f;
                return _t < 1f ? 0.5f * _t * _t : -0.5f * ((_t - 1f) * (_t - 3f) - 1f);
            case EaseType.easeInCubic:
                return _t * _t * _t;
            case EaseType.easeOutCubic:
                _t -= 1f;
                return _t * _t * _t + 1f;
            case EaseType.easeInSine:
                return 1f - MathF.Cos(_t * MathF.PI * 0.5f);
            case EaseType.easeInOutSine:
                return -0.5f * (MathF.Cos(MathF.PI * _t) - 1f);
            case EaseType.easeOutExpo:
                return 1f - MathF.Pow(2f, -10f * _t);
            case EaseType.easeOutCirc:
                _t -= 1f;
                return MathF.Sqrt(1f - _t * _t);
            case EaseType.easeInBack:
                return _t * _t * ((back + 1f) * _t - back);
            case EaseType.easeOutBack:
                _t -= 1f;
                return _t * _t * ((back + 1f) * _t + back) + 1f;
            case EaseType.easeOutBounce:
                if (_t < 1f / 2.75f)
                {
                    return 7.5625f * _t * _t;
                }
                if (_t < 2f / 2.75f)
                {
                    _t -= 1.5f / 2.75f;
                    return 7.5625f * _t * _t + 0.75f;
                }
                if (_t < 2.5f / 2.75f)
                {
                    _t -= 2.25f / 2.75f;
                    return 7.5625f * _t * _t + 0.9375f;
                }
                _t -= 2.625f / 2.75f;
                return 7.5625f * _t * _t + 0.984375f;
            case EaseType.easeInElastic:
                // Period 0.3, amplitude 1.
                _t -= 1f;
                return -(MathF.Pow(2f, 10f * _t) * MathF.Sin((_t - 0.075f) * (2f * MathF.PI) / 0.3f));
            default:
                return _t;
        }
    }

    #endregion
}
