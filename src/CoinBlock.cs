/*
 * Pickup block drawn from the coin prefab, which is loaded from Resources on first use and cached
 * in a static field shared by all coins.
 */
using UnityEngine;

public class CoinBlock : PickupBlock
{
	static GameObject prefab;
	protected override GameObject getPrefab {
		get { 
			if(!prefab)
			{
				prefab = Resources.Load("Prefabs/Pickups/Coin") as GameObject;
			}
			return prefab;
		}
	}
	
	public CoinBlock(int _x, uint _y) : base(_x, _y)
	{
		
	}
}
