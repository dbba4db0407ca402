using System;
using UnityEngine;

/// <summary>
/// What BBlockElevator needs for one ride: where it ends, how long it takes and the optional
/// callbacks at its start and end.
/// </summary>
public class ElevatorPacket
{
	public readonly Vector3 Destination;
	public readonly float Time;
	public readonly Action OnMotionStarted;
	public readonly Action OnMotionEnded;

	public ElevatorPacket(Vector3 _destination, float _time, Action _onStarted = null, Action _onEnded = null)
	{
		Destination = _destination;
		Time = _time;
		OnMotionStarted = _onStarted;
		OnMotionEnded = _onEnded;
	}
}
