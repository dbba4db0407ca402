using System;

/// <summary>
/// What BBlockBreak needs for one break: the block hit, the whole duration of the break and the
/// callbacks at its start and end.
/// </summary>
public class BreakPacket
{
	public readonly BreakableBlock Target;
	public readonly float Time;
	public readonly Action OnMotionStarted;
	public readonly Action OnMotionEnded;

	public BreakPacket(BreakableBlock _target, float _time, Action _onStarted, Action _onEnded)
	{
		Target = _target;
		Time = _time;
		OnMotionStarted = _onStarted;
		OnMotionEnded = _onEnded;
	}
}
