/*
 * Tracks a boost badge's charge and its uses. Charge is measured from a UTC timestamp over a
 * 15-minute period, and once fully charged each DecrementUses spends one of three uses, restarting
 * the charge when none remain. ForceReady sets the timestamp to DateTime.MinValue so the badge
 * reads as charged at once; DecrementUses and ForceReady both call SaveLoadManager.Save.
 */
using System;

[Serializable]
public class BoostBadgeEquipable {
    [NonSerialized]
    private const int chargeHours = 0;
    private const int chargeMinutes = 15;
    public BoostBadge Type;
    private DateTime timeStamp;
    private const int usesTillExpired = 3;
    private int remainingUsesTillExpired;
    
    public BoostBadgeEquipable(BoostBadge _type) {
        this.Type = _type;
        ForceReady();
    }

    public void DecrementUses() {
        // While still charging, no use is spent, but the save below still runs.
        if(IsFullyCharged) {
            --remainingUsesTillExpired;
            if(remainingUsesTillExpired == 0) { Reset(); }
        }
        SaveLoadManager.Save();
    }

    public void Reset() {
        timeStamp = System.DateTime.UtcNow; remainingUsesTillExpired = usesTillExpired;
    }

    public void ForceReady() {
        timeStamp = DateTime.MinValue;
        remainingUsesTillExpired = usesTillExpired;
        SaveLoadManager.Save();
    }

    public TimeSpan TimeLeftTilCharged { get { return (timeStamp.Add(new System.TimeSpan(chargeHours, chargeMinutes, 0)) - System.DateTime.UtcNow); } }
    /// <summary>
    /// 0.25 hours matches the 15-minute charge; for example, 6 minutes elapsed gives 0.1 / 0.25 =
    /// 0.4. The value keeps growing past 1.
    /// </summary>
    public double PercentCharged { get { return (DateTime.UtcNow - timeStamp).TotalHours / 0.25; } }
    public bool IsFullyCharged { get { return PercentCharged >= 1; } }
    public int RemainingUses { get { return remainingUsesTillExpired; } }
}
