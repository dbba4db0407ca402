using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Fades the screen to black and back around world swaps and scene loads, through the CanvasGroup
/// on this object (a full-screen black image). It starts clear; a scene reached by a fade-out fades
/// itself back in (BGameStateManager, the title, or the gameplay curtains). Fades run in real time.
/// </summary>
public class BSceneManager : MonoBehaviour
{
    /// <summary>
    /// A step run during or after a fade; it may return null when it has nothing to wait for.
    /// </summary>
    public delegate IEnumerator CoroutineType();

    public static BSceneManager Instance { get; private set; }

    private const float fadeTime = 0.3f;

    private CanvasGroup fadeGroup;
    private float alpha;
    private int fadeId;

    void Awake()
    {
        Instance = this;

        fadeGroup = GetComponent<CanvasGroup>();
        if (fadeGroup == null)
        {
            fadeGroup = gameObject.AddComponent<CanvasGroup>();
        }
        setAlpha(0f);
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Fades out, runs _duringFade to its end behind the black screen, fades in, then runs
    /// _onComplete (may be null).
    /// </summary>
    public void StartFade(CoroutineType _duringFade, CoroutineType _onComplete)
    {
        StartCoroutine(fadeAround(_duringFade, _onComplete));
    }

    /// <summary>
    /// Starts from black and fades in, then runs _onComplete (may be null).
    /// </summary>
    public void StartFadeInOnly(CoroutineType _onComplete)
    {
        StartCoroutine(fadeInOnly(_onComplete));
    }

    public static void FadeToTitle()
    {
        fadeToScene("Title");
    }

    public static void FadeToGame()
    {
        fadeToScene("Gameplay");
    }

    public static void FadeToCollection()
    {
        fadeToScene("Collection");
    }

    public static void FadeToStory()
    {
        fadeToScene("Story");
    }

    /// <summary>
    /// Without a scene manager in the scene the load happens at once, unfaded.
    /// </summary>
    private static void fadeToScene(string _scene)
    {
        if (Instance == null)
        {
            SceneManager.LoadScene(_scene);
            return;
        }
        Instance.StartCoroutine(Instance.fadeOutAndLoad(_scene));
    }

    /// <summary>
    /// A run still in progress (its world renderer alive, as on the debug restart) is cleaned up
    /// behind the black screen before the load, so the next run starts from scratch. Paths that
    /// already cleaned up have destroyed the renderer by the time the fade-out ends. The gameplay
    /// scene starts behind its own shut curtains and opens them itself, so once it has loaded the
    /// black screen is lifted; the other scenes fade themselves in.
    /// </summary>
    private IEnumerator fadeOutAndLoad(string _scene)
    {
        yield return StartCoroutine(fadeTo(1f));

        if (FindObjectOfType<BWorldRenderer>() != null)
        {
            yield return StartCoroutine(BGameStateManager.CleanUpGameplayWorld());
        }

        SceneManager.LoadScene(_scene);

        if (_scene == "Gameplay")
        {
            yield return null;
            setAlpha(0f);
        }
    }

    private IEnumerator fadeAround(CoroutineType _duringFade, CoroutineType _onComplete)
    {
        yield return StartCoroutine(fadeTo(1f));
        yield return StartCoroutine(run(_duringFade));
        yield return StartCoroutine(fadeTo(0f));
        yield return StartCoroutine(run(_onComplete));
    }

    private IEnumerator fadeInOnly(CoroutineType _onComplete)
    {
        setAlpha(1f);
        yield return StartCoroutine(fadeTo(0f));
        yield return StartCoroutine(run(_onComplete));
    }

    /// <summary>
    /// The step's body runs even when it returns no enumerator.
    /// </summary>
    private IEnumerator run(CoroutineType _step)
    {
        IEnumerator routine = _step != null ? _step() : null;
        if (routine != null)
        {
            yield return StartCoroutine(routine);
        }
    }

    /// <summary>
    /// Ends at the target alpha; a later fade takes over and ends this one.
    /// </summary>
    private IEnumerator fadeTo(float _target)
    {
        int id = ++fadeId;
        float from = alpha;
        float duration = fadeTime * Mathf.Abs(_target - from);
        float startTime = Time.realtimeSinceStartup;

        float t = 0f;
        while (t < 1f)
        {
            if (id != fadeId)
            {
                yield break;
            }

            t = duration > 0f ? Mathf.Clamp01((Time.realtimeSinceStartup - startTime) / duration) : 1f;
            setAlpha(Mathf.Lerp(from, _target, t));

            if (t < 1f)
            {
                yield return null;
            }
        }
    }

    private void setAlpha(float _alpha)
    {
        alpha = _alpha;
        fadeGroup.alpha = _alpha;
    }
}
