/*
 * Fades a tk2d sprite's color to FadeOutColor over the length of its default clip, starting 0.2
 * seconds after each enable. It then hands the object back to PoolHandle, or destroys it after
 * DestroyDelay.
 */
using System.Collections;
using UnityEngine;

public class BFadeOutOverAnim : MonoBehaviour
{
    public Color FadeOutColor;

    private tk2dSpriteAnimator animator;
    private tk2dSprite sprite;

    public ObjectPool PoolHandle;

    public int AnimSpeedInFps = 15;

    public float DestroyDelay = 0.2f;

    private void Awake()
    {
        animator = GetComponent<tk2dSpriteAnimator>();
        sprite = GetComponent<tk2dSprite>();
    }

    private void OnEnable()
    {
        StartCoroutine(fade());
    }

    private IEnumerator fade()
    {
        yield return new WaitForSeconds(0.2f);

        float timer = 0;

        animator.DefaultClip.fps = AnimSpeedInFps;
        float animLength = animator.DefaultClip.frames.Length / animator.DefaultClip.fps;

        Color colorToFade = sprite.color;

        while (timer <= animLength)
        {
            // Color.Lerp clamps t to 0..1, and the divisor is 0.2 s shorter than the loop. With 6
            // frames at 15 fps (0.4 s), the color reaches FadeOutColor at 0.2 s and holds until
            // the loop ends.
            sprite.color = Color.Lerp(colorToFade, FadeOutColor, timer / (animLength - 0.2f));
            yield return null;
            timer += Time.deltaTime;
        }

        sprite.color = FadeOutColor;

        if (PoolHandle != null)
        {
            PoolHandle.Release(gameObject);
            // Cleared so that a later enable without a new handle takes the Destroy path.
            PoolHandle = null;
        }
        else
        {
            Debug.Log("wrong break or crate");
            Destroy(gameObject, DestroyDelay);
        }
    }
}
