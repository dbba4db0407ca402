/*
 * Tracks environment progress in static flags and reports achievement percentages for the local
 * social user. Start waits one second and then authenticates. On success, ProcessAuthentication
 * loads saved data and re-reports each survival flag that is set, plus the character, trail, boost
 * and overall collection percentages. Collection percentages divide counts from Player's unlocked
 * lists by the number of names in the matching enum. CheckEnvStreakBools turns four Seen flags
 * into SurvivedAll, and ResetEnvStreakBools clears the Seen flags.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;

public class BGameCenterManager : MonoBehaviour
{
    /// <summary>
    /// Seen flags record which environments have been reached; SurvivedAll is the only value
    /// derived from them here.
    /// </summary>
    public static bool GrassSeen = false;
    public static bool IceSeen;
    public static bool LavaSeen;
    public static bool SpaceSeen;

    public static bool SurvivedGrass;
    public static bool SurvivedIce;
    public static bool SurvivedLava;
    public static bool SurvivedSpace;

    public static bool SurvivedAll;

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, so authentication begins one scaled-time
    /// second after the object starts.
    /// </summary>
    private IEnumerator Start()
    {
        yield return new WaitForSeconds(1f);

        AuthenticateGCUser();
    }

    private static void sendAchievementProgressOnBootUp()
    {
        if (SurvivedGrass)
        {
            ReportProgress(GameCenterConstants.AchSurvivedSlimeSlopes, 100.0f);
        }
        if (SurvivedIce)
        {
            ReportProgress(GameCenterConstants.AchSurvivedMountFrostbite, 100.0f);
        }
        if (SurvivedLava)
        {
            ReportProgress(GameCenterConstants.AchSurvivedTheFaceMelter, 100.0f);
        }
        if (SurvivedSpace)
        {
            ReportProgress(GameCenterConstants.AchSurvivedLaserBaseX, 100.0f);
        }
        if (SurvivedAll)
        {
            ReportProgress(GameCenterConstants.AchSurvivedAll, 100.0f);
        }

        CheckCharAchievements();
        CheckTrailAchievements();
        CheckBoostAchievements();
        CheckAllCollectionAchievements();
    }

    private static void ProcessAuthentication(bool success)
    {
        if (success)
        {
            if (!BDebugCallback.HideSDKLogs)
            {
                Debug.Log("Authenticated social platform as: " + Social.Active);
            }

            // Runs before the reports, which read the static flags and Player's unlocked lists.
            GameCenterSaveLoadManager.Load();

            sendAchievementProgressOnBootUp();
        }
        else
        {
            if (!BDebugCallback.HideSDKLogs)
            {
                Debug.Log("Failed to authenticate");
            }
        }
    }

    private static void ProcessScoreReported(bool _result)
    {
        if (_result)
        {
            if (!BDebugCallback.HideSDKLogs)
            {
                Debug.Log("Achievement progress submission successful");
            }
        }
        else
        {
            if (!BDebugCallback.HideSDKLogs)
            {
                Debug.Log("Achievement progress submission failed");
            }
        }
    }

    private static void ProcessProgressReported(bool _result)
    {
        if (_result)
        {
            if (!BDebugCallback.HideSDKLogs)
            {
                Debug.Log("Score submission successful");
            }
        }
        else
        {
            if (!BDebugCallback.HideSDKLogs)
            {
                Debug.Log("Score submission failed");
            }
        }
    }

    public static void ReportScore()
    {
        if (!BDebugCallback.HideSDKLogs)
        {
            Debug.Log("High Score reported");
        }
    }

    /// <summary>
    /// Logs the id and percentage unless SDK logs are hidden. The value is not clamped, so
    /// collection checks can pass numbers above 100.
    /// </summary>
    public static void ReportProgress(string _achid, double _progress)
    {
        if (!BDebugCallback.HideSDKLogs)
        {
            Debug.Log("Progress of " + _achid + " reported at " + _progress);
        }
    }

    public static void CheckCharAchievements()
    {
        // A double count makes the divisions below floating point: 6 skins gives 6 / 15 * 100 = 40
        // for the fifteen-character goal.
        double charCount = Player.UnlockedSkins.Count;

        // The single-character achievement needs at least two entries in UnlockedSkins.
        if (charCount >= 2)
        {
            ReportProgress(GameCenterConstants.Ach1CharUnlocked, 100.0f);
        }

        ReportProgress(GameCenterConstants.Ach15CharsUnlocked, (charCount / 15.0f) * 100.0f);
        ReportProgress(GameCenterConstants.AchAllCharsUnlocked, (charCount / Enum.GetNames(typeof(Skin)).Length) * 100.0f);
    }

    public static void CheckTrailAchievements()
    {
        // With 4 unlocked trails this is 3, which reports 300 for the one-trail goal and 20 for
        // fifteen; the all-trails denominator also drops one enum name.
        double trailCount = Player.UnlockedTrails.Count - 1; // Take away the base trail

        ReportProgress(GameCenterConstants.Ach1TrailUnlocked, (trailCount / 1.0f) * 100.0f);
        ReportProgress(GameCenterConstants.Ach15TrailsUnlocked, (trailCount / 15.0f) * 100.0f);
        ReportProgress(GameCenterConstants.AchAllTrailsUnlocked, (trailCount / (Enum.GetNames(typeof(Trail)).Length - 1)) * 100.0f);
    }

    public static void CheckBoostAchievements()
    {
        double boostCount = Player.UnlockedBadges.Count;

        ReportProgress(GameCenterConstants.Ach1BoostUnlocked, (boostCount / 1.0f) * 100.0f);
        ReportProgress(GameCenterConstants.Ach3BoostsUnlocked, (boostCount / 3.0f) * 100.0f);
        ReportProgress(GameCenterConstants.AchAllBoostsUnlocked, (boostCount / Enum.GetNames(typeof(BoostBadge)).Length) * 100.0f);
    }

    public static void CheckAllCollectionAchievements()
    {
        // The base trail is subtracted on both sides. With 6 skins, 4 trails and 2 badges against
        // enums of 20, 10 and 5 names, 11 / 34 gives about 32.4.
        double collectCount = Player.UnlockedSkins.Count + Player.UnlockedTrails.Count - 1 + Player.UnlockedBadges.Count; // Take away the base trail
        double totalCount = Enum.GetNames(typeof(Skin)).Length + Enum.GetNames(typeof(Trail)).Length - 1 + Enum.GetNames(typeof(BoostBadge)).Length;
        ReportProgress(GameCenterConstants.AchEverythingUnlocked, (collectCount / totalCount) * 100.0f);
    }

    public static bool CheckEnvStreakBools()
    {
        // Fires only on the first call that sees all four Seen flags while SurvivedAll is still
        // false; later calls return false.
        if (!SurvivedAll && GrassSeen && IceSeen && LavaSeen && SpaceSeen)
        {
            ReportProgress(GameCenterConstants.AchSurvivedAll, 100.0f);
            SurvivedAll = true;

            return true;
        }

        return false;
    }

    public static void ResetEnvStreakBools()
    {
        // Leaves SurvivedAll and the per-environment Survived flags untouched.
        GrassSeen = false;
        IceSeen = false;
        LavaSeen = false;
        SpaceSeen = false;
    }

    public static void AuthenticateGCUser()
    {
        // The result arrives later, in ProcessAuthentication.
        Social.localUser.Authenticate(ProcessAuthentication);
    }
}
