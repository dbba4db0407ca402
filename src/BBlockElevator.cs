/*
 * Moves a block vertically from where it stands to a packet's destination height over the packet's
 * time, eased by a curve taken from the "Static Behaviours" object. SetBlockInMotion attaches the
 * component, Start caches the endpoints and curve, and Update fires the start callback on the
 * first frame, repositions the block every frame, and at the end fires the end callback and
 * removes itself.
 */
using UnityEngine;
using System.Linq;

public class BBlockElevator : MonoBehaviour
{
    private ElevatorPacket elevatorPacket;
    private float timer;
    private Vector3 start;
    private Vector3 end;
    private float time;
    private AnimationCurve curve;

    /// <summary>
    /// Tells the elevator motion logic to begin the motion on the block
    /// </summary>
    /// <param name="_target">The <see cref="GameObject"/> to move</param>
    /// <param name="_elevatorPacket">The motion's <see cref="ElevatorPacket"/></param>
    public static void SetBlockInMotion(Transform _target, ElevatorPacket _elevatorPacket)
    {
        // An existing motion wins: a second call while the block is moving is ignored and its
        // packet dropped.
        if (!_target.GetComponent<BBlockElevator>())
        {
            var elevatorMotion = _target.gameObject.AddComponent<BBlockElevator>();
            elevatorMotion.elevatorPacket = _elevatorPacket;
        }
    }

    private static float lerp(float _a, float _b, float _t)
    {
        return _a + _t * (_b - _a);
    }

    private void Start()
    {
        start = transform.position;
        end = elevatorPacket.Destination;
        time = elevatorPacket.Time;
        // Single throws unless exactly one BInspectorAnimationCurve's Context contains "Elevator".
        curve = GameObject.Find("Static Behaviours").GetComponents<BInspectorAnimationCurve>()
                                                    .Single(b => b.Context.Contains("Elevator")).Curve;
    }

    private void doDestroy()
    {
        Destroy(this);
    }

    private void Update()
    {
        if (Mathf.Approximately(0, timer))
        {
            if (elevatorPacket.OnMotionStarted != null)
            {
                elevatorPacket.OnMotionStarted();
            }
        }

        // Only y moves, e.g. start.y 0, end.y 10 and a curve value of 0.5 give y 5.
        transform.position = new Vector3(start.x, lerp(start.y, end.y, curve.Evaluate(timer / time)),
                                                                     transform.position.z);


        if (timer >= time)
        {
            if (elevatorPacket.OnMotionEnded != null)
            {
                elevatorPacket.OnMotionEnded();
            }

            doDestroy();
        }

        timer += Time.deltaTime;
    }

}
