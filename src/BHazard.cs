/*
 * Base trigger hazard. When the player's collider enters it during Gameplay, outside an elevator
 * and without a BInvulnerable component, it plays a hit sound and spawns particles at the player.
 * It then either consumes a shield or raises the static HandleHazardHitPlayer event with itself.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Collider2D))]
public class BHazard : MonoBehaviour
{
    public delegate void OnHazardHitPlayer(GameObject _hazard);
    /// <summary>
    /// Static, so one subscriber list serves every hazard instance.
    /// </summary>
    public static event OnHazardHitPlayer HandleHazardHitPlayer;

    public AudioClip HitSound;
    public GameObject HitParticles;

    private void OnTriggerEnter2D(Collider2D _other)
    {
        if (_other.CompareTag("Player") && BGameStateManager.CurrentGameState == GameState.Gameplay && !Player.InElevator)
        {
            if (!Player.PlayerBlock.PlayerGameObject.GetComponent<BInvulnerable>())
            {
                handleHitPlayer();
            }
        }
    }

    protected virtual void handleHitPlayer()
    {
        BAudioManager.Instance.CreateAndPlayAudio(HitSound, false, 1f, AudioType.Sfx);

        if (HitParticles != null)
        {
            GameObject go = Instantiate(HitParticles);
            go.transform.position = GameObject.FindGameObjectWithTag("Player").transform.position;
        }

        // With no subscribers, neither the shield nor the event is touched. A broken shield adds
        // BInvulnerable instead of raising the event.
        if (HandleHazardHitPlayer != null)
        {
            if (Player.PlayerBlock.BreakShield())
            {
                Player.LostShieldThisRound = true;
                Player.PlayerBlock.TransformHandle.gameObject.AddComponent<BInvulnerable>();
            }
            else if (!Player.PlayerBlock.IsInvulnerable)
            {
                HandleHazardHitPlayer(gameObject);
            }
        }
    }
}
