/*
 * Block subclass that adds nothing; only its type sets it apart.
 */
using UnityEngine;

public class HazardBlock : Block
{
	public HazardBlock(int _x, uint _y) : base(_x, _y)
	{
	
	}
}
