/*
 * Holds the achievement id strings passed to BGameCenterManager.ReportProgress as static read-only
 * fields, so callers use them without an instance even though the class is a MonoBehaviour. The
 * ids fall into first-time events, environment survival and collection milestones.
 */
using UnityEngine;

public class GameCenterConstants : MonoBehaviour
{
    public static readonly string AchFirstGift = "ach_firstgift";
    public static readonly string AchFirstPrizeMachine = "ach_firstprizemachine";
    public static readonly string AchFirstSecretRoom = "ach_firstsecretroom";

    /// <summary>
    /// Reported at 100 on boot for each Survived flag that is set; AchSurvivedAll is also reported
    /// by CheckEnvStreakBools.
    /// </summary>
    public static readonly string AchSurvivedSlimeSlopes = "ach_survivedslimeslopes";
    public static readonly string AchSurvivedMountFrostbite = "ach_survivedmountfrostbite";
    public static readonly string AchSurvivedTheFaceMelter = "ach_survivedthefacemelter";
    public static readonly string AchSurvivedLaserBaseX = "ach_survivedlaserbasex";
    public static readonly string AchSurvivedAll = "ach_survivedall";

    /// <summary>
    /// These collection goals receive percentages from the Check methods rather than a flat 100,
    /// except Ach1CharUnlocked.
    /// </summary>
    public static readonly string Ach1CharUnlocked = "ach_1charunlocked";
    public static readonly string Ach1TrailUnlocked = "ach_1trailunlocked";
    public static readonly string Ach1BoostUnlocked = "ach_1boostunlocked";
    public static readonly string Ach15CharsUnlocked = "ach_15charsunlocked";
    public static readonly string Ach15TrailsUnlocked = "ach_15trailsunlocked";
    public static readonly string Ach3BoostsUnlocked = "ach_3boostsunlocked";
    public static readonly string AchAllCharsUnlocked = "ach_allcharsunlocked";
    public static readonly string AchAllTrailsUnlocked = "ach_alltrailsunlocked";
    public static readonly string AchAllBoostsUnlocked = "ach_allboostsunlocked";
    public static readonly string AchEverythingUnlocked = "ach_everythingunlocked";
}
