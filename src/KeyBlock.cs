/*
 * Pickup block drawn from the key prefab, which is loaded from Resources once and cached in a
 * static field for every key.
 */
using UnityEngine;

public class KeyBlock : PickupBlock
{
	static GameObject prefab;
	protected override GameObject getPrefab {
		get { 
			if(!prefab)
			{
				prefab = Resources.Load("Prefabs/Pickups/Key") as GameObject;
			}
			return prefab;
		}
	}
	
	public KeyBlock(int _x, uint _y) : base(_x, _y)
	{
	
	}
}
