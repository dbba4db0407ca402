/*
 * Squashes a tk2dSprite to half height and shifts its object down 47 units over 0.1 s when Depress
 * is called.
 */
using UnityEngine;
using System.Collections;

public class BDepressButton : MonoBehaviour
{
    public void Depress()
    {
        StartCoroutine(depress());
    }

    private IEnumerator depress()
    {
        var sprite = GetComponent<tk2dSprite>();

        float timer = 0;
        Vector3 oldScale = sprite.scale;
        Vector3 targetScale = new Vector3(1, 0.5f, 1);

        Vector3 oldPos = transform.position;
        Vector3 targetPos = transform.position + Vector3.up * -47f;

        while (timer < 0.1f)
        {
            sprite.scale = Vector3.Lerp(oldScale, targetScale, timer / 0.1f);
            transform.position = Vector3.Lerp(oldPos, targetPos, timer / 0.1f);

            yield return null;
            timer += Time.deltaTime;
        }
        // Snaps to the exact targets, since the loop stops short of t = 1; the component then
        // removes itself.
        sprite.scale = targetScale;
        transform.position = targetPos;

        Destroy(this);
    }
}
