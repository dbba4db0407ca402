using UnityEngine;

/// <summary>
/// Shows the equipped trail behind the player on each hop: the trail prefab of Player.CurrentTrail
/// rides along with the player, faces away from the hop, and is removed after trailTime.
/// </summary>
public class BTrailController : MonoBehaviour
{
    private const float trailTime = 0.5f;

    private GameObject trailPrefab;

    private void Awake()
    {
        trailPrefab = Resources.Load<GameObject>("Prefabs/Trails/" + Player.CurrentTrail);
    }

    public void PlayMoveTrail(int _dir)
    {
        if (!trailPrefab)
        {
            return;
        }

        GameObject trail = Instantiate(trailPrefab);
        trail.transform.position = transform.position;
        trail.transform.SetParent(transform, true);

        // The prefab points right; a hop to the left mirrors it.
        Vector3 scale = trail.transform.localScale;
        scale.x = _dir > 0 ? Mathf.Abs(scale.x) : -Mathf.Abs(scale.x);
        trail.transform.localScale = scale;

        Destroy(trail, trailTime);
    }
}
