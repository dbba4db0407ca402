using System;
using UnityEngine;

/// <summary>
/// What BBlockMotion needs for one jump: where to land, how long it takes, the curve the jump
/// follows and the callbacks at its start and end.
/// </summary>
public class JumpMotionPacket
{
	public readonly Vector3 Destination;
	public readonly float Time;
	public readonly AnimationCurve Curve;
	public readonly Action OnMotionStarted;
	public readonly Action OnMotionEnded;

	public JumpMotionPacket(Vector3 _destination, float _time, AnimationCurve _curve, Action _onStarted, Action _onEnded)
	{
		Destination = _destination;
		Time = _time;
		Curve = _curve;
		OnMotionStarted = _onStarted;
		OnMotionEnded = _onEnded;
	}
}
