using UnityEngine;

/// <summary>
/// A MonoBehavior keeping track of the line of action taken by a block
/// over its <see cref="JumpMotionPacket"/>
/// </summary>
public class BJumpMotion : MonoBehaviour
{
    /// <summary>
    /// The continuous curve representing 
    /// the line of action taken by a block along 
    /// its jump motion, which has gone through linearizaion.
    /// </summary>
    public AnimationCurve MotionPath;

    /// <summary>
    /// The <see cref="MotionType"/> of this jump
    /// </summary>
    public MotionType CharMotionType;

    /// <summary>
    /// The time that this jump motion should last
    /// </summary>
    public float AltJumpTime;
}
