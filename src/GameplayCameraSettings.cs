/*
 * Supplies grid and screen dimensions for gameplay layout. Target width and height come from the
 * tk2dCamera on the object tagged MainCamera, looked up again on every read. If that lookup
 * throws, for example because the object or component is absent, they fall back to 1152 by 2048.
 * Block size and rows per screen are fixed values.
 */
using UnityEngine;

public static class GameplayCameraSettings {
    /// Assumes 192x192
    /// Assumes 2048(over 192) col/row
    /// Phone Resolution with 120DPI => 1152x2048
    public const int BlockColumnsPerScreen = 6;

    public static int TargetHeight
    {
        get
        {
            // The bare catch covers a null result from the tag search as well as a missing
            // tk2dCamera, because both surface as exceptions on the following lines.
            try
            {
                tk2dCamera tk2dcam = UnityEngine.GameObject.FindGameObjectWithTag("MainCamera").GetComponent<tk2dCamera>();
                UnityEngine.Vector2 targetResolution = tk2dcam.NativeResolution;
                return (int)targetResolution.y;
            }
            catch
            {
                return 2048;
            }
        }
    }

    /// <summary>
    /// The fallback width of 1152 equals BlockColumnsPerScreen times BlockSize, that is 6 × 192.
    /// </summary>
    public static int TargetWidth
    {
        get
        {
            try
            {
                tk2dCamera tk2dcam = UnityEngine.GameObject.FindGameObjectWithTag("MainCamera").GetComponent<tk2dCamera>();
                UnityEngine.Vector2 targetResolution = tk2dcam.NativeResolution;
                return (int)targetResolution.x;
            }
            catch
            { return 1152; }
        }
    }

    public static int BlockSize
    {
        get
        {
            return 192;
        }
    }

    public static int BlockRowsPerScreen
    {
        get
        {
            return 11;   
        }
    }
}
