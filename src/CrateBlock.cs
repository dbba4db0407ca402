/*
 * Breakable block with its own crate pool, showing Crate1 three times in four and Crate2
 * otherwise; hits and crystals work as in BreakableBlock.
 */
using UnityEngine;

public class CrateBlock : BreakableBlock
{
	public static new readonly ObjectPool CratePool = new ObjectPool(createBlock, initBlock);
	private static GameObject createBlock() { return GameObject.Instantiate(PrefabCache.CurrentCache.Crate1	); }
	
	public CrateBlock(int _x, uint _y, uint _breakcount = 1) : base(_x, _y, _breakcount)
	{
		// Replaces the BreakablePool set by the base constructor.
		poolHandle = CratePool;
	}
	
	protected override GameObject getPrefab {
		get { 
			float rand = Random.value;
			if(rand <= 0.75f)
			{
				return PrefabCache.CurrentCache.Crate1;
			}
			else
			{
				return PrefabCache.CurrentCache.Crate2;
			}
		}
	}
}
