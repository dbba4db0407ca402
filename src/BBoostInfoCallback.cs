using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Boost info panel on the collection screen: the equipped badge's charge time and remaining uses.
/// </summary>
public class BBoostInfoCallback : MonoBehaviour
{
    public Text ChargeText;
    public Text UsesText;

    /// <summary>
    /// True hides the panel, false shows it.
    /// </summary>
    public void SlideInOut(bool _slideOut)
    {
        gameObject.SetActive(!_slideOut);
    }

    public void UpdateContent()
    {
        BoostBadgeEquipable badge = Player.CurrentBoostBadge;
        if (badge == null)
        {
            ChargeText.text = "No boost equipped";
            UsesText.text = string.Empty;
            return;
        }

        if (badge.IsFullyCharged)
        {
            ChargeText.text = "Charged!";
        }
        else
        {
            TimeSpan time = badge.TimeLeftTilCharged;
            ChargeText.text = string.Format("Charged in {0}m {1:00}s", (int)time.TotalMinutes, time.Seconds);
        }
        UsesText.text = "Uses left: " + badge.RemainingUses;
    }

    /// <summary>
    /// Keeps the charge countdown running while the panel is shown.
    /// </summary>
    private void Update()
    {
        UpdateContent();
    }
}
