/*
 * Block subclass that adds nothing of its own and serves as the base type for doors.
 */
using UnityEngine;

public class EnterableBlock : Block
{
	public EnterableBlock(int _x, uint _y) : base(_x, _y)
	{
	
	}
}
