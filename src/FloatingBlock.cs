/*
 * Traversable block that always uses the current PrefabCache's Floating prefab, drawn from its own
 * pool, which reuses instances through initBlock.
 */
using UnityEngine;

public class FloatingBlock : TraversableBlock
{
	public static readonly ObjectPool FloatingPool = new ObjectPool(createBlock, initBlock);
	private static GameObject createBlock() { return GameObject.Instantiate(PrefabCache.CurrentCache.Floating); }
	
	public FloatingBlock(int _x, uint _y) : base(_x, _y)
	{
		poolHandle = FloatingPool;
	}
	
	protected override GameObject getPrefab {
		get { 
			return PrefabCache.CurrentCache.Floating;
		}
	}
}
