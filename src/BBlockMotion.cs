using UnityEngine;

/// <summary>
/// A continuous-time-dependent Monobehavior which represents 
/// a block's traversal between the phases of a <see cref="JumpMotion"/>
/// </summary>
public class BBlockMotion : MonoBehaviour
{
    /// <summary>
    /// The <see cref="JumpMotionPacket"/> associated with 
    /// this block's jump motion behavior
    /// </summary>
    private JumpMotionPacket jumpMotionPacket;

    /// <summary>
    /// A timer which represents the elapsed time since the beginning of this 
    /// <see cref="JumpMotionPacket"/>
    /// </summary>
    private float timer;

    /// <summary>
    /// The start position for this jump motion
    /// </summary>
    private Vector3 start;

    /// <summary>
    /// The end position for this jump motion
    /// </summary>
    private Vector3 end;

    /// <summary>
    /// The total length of this jump motion
    /// </summary>
    private float totalTime;

    /// <summary>
    /// The curve which drives the phases of this jump motion
    /// </summary>
    private AnimationCurve curve;

    /// <summary>
    /// Tells the block logic to begin the jump motion on the block
    /// </summary>
    /// <param name="_target">The <see cref="GameObject"/> to jump</param>
    /// <param name="_motionPacket">The jump motion's <see cref="JumpMotionPacket"/></param>
    public static void SetBlockInJumpMotion(Transform _target, JumpMotionPacket _motionPacket)
    {
        // A block already jumping ignores new requests.
        if (!_target.GetComponent<BBlockMotion>())
        {
            var jumpMotion = _target.gameObject.AddComponent<BBlockMotion>();
            jumpMotion.jumpMotionPacket = _motionPacket;
        }
    }

    private void Start()
    {
        start = transform.position;
        end = jumpMotionPacket.Destination;
        totalTime = jumpMotionPacket.Time;
        curve = jumpMotionPacket.Curve;
    }

    private void Update()
    {
        // Keeps running during Transition even though play is disallowed, so jumps started then
        // still finish.
        if (!BGameStateManager.PlayerAllowedToPlay && BGameStateManager.CurrentGameState != GameState.Transition)
        {
            return;
        }


        if (Mathf.Approximately(timer, 0))
        {
            if (jumpMotionPacket.OnMotionStarted != null)
            {
                jumpMotionPacket.OnMotionStarted();
            }
        }

        bool jumpDown = (end.y < start.y);
        float t = timer / totalTime;
        float fromY = start.y;
        // Upward jumps read the second half of the curve, downward ones the first; either half is
        // rescaled to 0 to 1 below. For t = 0.5 going up, the curve is sampled at 0.75.
        float progress = curve.Evaluate(t / 2 + (jumpDown ? 0f : 1f / 2));
        progress = jumpDown ? progress / (1f / 2) : (progress - (1f / 2)) / (1f / 2);
        float toY = end.y;

        // if traveling down to the same height, add a floating point
        if (Mathf.Approximately(fromY, toY))
        {
            // A jump between rows of the same height rises 0.3 block: linear toward the raised
            // point in the first half, then from it down to the end.
            float floatPercentage = 0.3f * GameplayCameraSettings.BlockSize;

            if (t <= 0.5f)
            {
                toY += floatPercentage;
            }
            else
            {
                fromY += floatPercentage;
            }

            progress = t;
        }

        Vector3 newPos = new Vector3(lerp(start.x, end.x, t),
                        lerp(fromY, toY, progress),
                        start.z);

        transform.position = newPos;

        timer += Time.deltaTime;
        if (timer >= totalTime)
        {
            // Snaps to the exact destination so frame-time overshoot never leaves the block off
            // the grid.
            transform.position = end;

            if (jumpMotionPacket.OnMotionEnded != null)
            {
                jumpMotionPacket.OnMotionEnded();
            }

            Destroy(this);
        }
    }

    private static float lerp(float _a, float _b, float _t)
    {
        return _a + _t * (_b - _a);
    }
}
