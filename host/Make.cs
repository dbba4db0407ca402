using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small builders shared by the scenes and prefabs: plain objects, UI elements, sprites with blank
/// art, animators with clips of the right length, silent sounds.
/// </summary>
public static class Make
{
    public static GameObject Obj(string _name, GameObject _parent = null, string _tag = null, bool _active = true)
    {
        GameObject go = new GameObject(_name);
        if (_parent != null) go.transform.SetParent(_parent.transform, false);
        if (_tag != null) go.tag = _tag;
        if (!_active) go.SetActive(false);
        return go;
    }

    /// <summary>A UI element: an object with a RectTransform of that size.</summary>
    public static GameObject Ui(string _name, GameObject _parent = null, float _w = 200f, float _h = 100f, bool _active = true)
    {
        GameObject go = Obj(_name, _parent, null, _active);
        go.AddComponent<RectTransform>().sizeDelta = new Vector2(_w, _h);
        return go;
    }

    /// <summary>A root UI canvas.</summary>
    public static GameObject CanvasObj(string _name, string _tag = null)
    {
        GameObject go = Ui(_name, null, 1152f, 2048f);
        if (_tag != null) go.tag = _tag;
        go.AddComponent<Canvas>();
        return go;
    }

    public static Text Label(string _name, GameObject _parent, string _text = "")
    {
        Text t = Ui(_name, _parent).AddComponent<Text>();
        t.text = _text;
        return t;
    }

    /// <summary>An image element; the scripts set its sprite before they read it.</summary>
    public static Image Picture(string _name, GameObject _parent, bool _active = true) =>
        Ui(_name, _parent, 200f, 200f, _active).AddComponent<Image>();

    /// <summary>A button wired to that method, sending that value when given (the `click` command reads it).</summary>
    public static Button Btn(string _name, GameObject _parent, string _method, string _value = null) =>
        Wire(Ui(_name, _parent), _method, _value).AddComponent<Button>();

    /// <summary>A toggle wired to its setter.</summary>
    public static Toggle Switch(string _name, GameObject _parent, string _method) => Wire(Ui(_name, _parent), _method).AddComponent<Toggle>();

    /// <summary>Records the one method a control is wired to, under its screen's root and its own name.</summary>
    public static GameObject Wire(GameObject _control, string _method, string _value = null)
    {
        Transform root = _control.transform;
        while (root.parent != null) root = root.parent;
        Prefabs.Wired[root.name + "/" + _control.name] = (_method, _value);
        return _control;
    }

    public static Sprite BlankSprite(int _w, int _h) =>
        Sprite.Create(new Texture2D(_w, _h), new Rect(0, 0, _w, _h), new Vector2(0.5f, 0.5f));

    /// <summary>A world sprite: blank tk2dSprite with its mesh renderer.</summary>
    public static GameObject SpriteObj(string _name, GameObject _parent = null, string _tag = null, bool _active = true)
    {
        GameObject go = Obj(_name, _parent, _tag, _active);
        go.AddComponent<MeshRenderer>();
        go.AddComponent<tk2dSprite>();
        return go;
    }

    public static tk2dSpriteAnimationClip Clip(string _name, float _fps, int _frames, bool _loop = false) =>
        new tk2dSpriteAnimationClip
        {
            name = _name, fps = _fps, frames = new tk2dSpriteAnimationFrame[_frames],
            wrapMode = _loop ? tk2dSpriteAnimationClip.WrapMode.Loop : tk2dSpriteAnimationClip.WrapMode.Once
        };

    /// <summary>Adds an animator; the first clip is the default one.</summary>
    public static tk2dSpriteAnimator Anim(GameObject _go, params tk2dSpriteAnimationClip[] _clips)
    {
        tk2dSpriteAnimator a = _go.AddComponent<tk2dSpriteAnimator>();
        a.Clips = _clips;
        return a;
    }

    /// <summary>A silent sound of a plausible length.</summary>
    public static AudioClip Sound(string _name, float _seconds = 0.5f) => AudioClip.Create(_name, _seconds);

    public static AudioClip[] Sounds(string _name, int _count, float _seconds = 1f)
    {
        AudioClip[] clips = new AudioClip[_count];
        for (int i = 0; i < _count; i++) clips[i] = Sound(_name + (i + 1), _seconds);
        return clips;
    }

    /// <summary>Builds a prefab (not live) with the given builder.</summary>
    public static GameObject Prefab(System.Func<GameObject> _build) => Engine.BuildAsset(_build);

    /// <summary>A 2D box with a body, so it takes part in trigger overlaps.</summary>
    public static BoxCollider2D Box(GameObject _go, float _w, float _h)
    {
        BoxCollider2D box = _go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(_w, _h);
        _go.AddComponent<Rigidbody2D>();
        return box;
    }
}
