/*
 * Block that takes one to three hits, clamped in the constructor. With two or three hits left it
 * carries a crystal overlay from CrystalPool, parented to its visual and swapped on each hit. Its
 * own visual comes from BreakablePool with a weighted prefab choice. The IronFist badge breaks it
 * in a single hit.
 */
using UnityEngine;

public class BreakableBlock : Block
{
	public static readonly ObjectPool BreakablePool = new ObjectPool(createBlock, initBlock);
	public static readonly ObjectPool CrystalPool = new ObjectPool(createCrystal, initBlock);
	private static GameObject createBlock()	{ return GameObject.Instantiate(PrefabCache.CurrentCache.RandomNormal(1, 6)); }
	private static GameObject createCrystal(){ return GameObject.Instantiate(PrefabCache.CurrentCache.Crystal2Hit	); }
	
	private uint breakCount;
	private GameObject currentCrystal;
	
	public BreakableBlock(int _x, uint _y, uint _breakcount = 1) : base (_x, _y)
	{
		breakCount = (uint)Mathf.Clamp(_breakcount, 1, 3);
		poolHandle = BreakablePool;
	}
	
	protected override GameObject getPrefab {
		get { 
			// A rand up to 0.5 gives Normal1, up to 0.9 gives RandomNormal(2, 4), and above that
			// RandomNormal(5, 6): about 50%, 40% and 10%.
			float rand = Random.Range(0.0f, 1.0f);
			if(rand <= 0.5f)
			{
				return PrefabCache.CurrentCache.Normal1;
			}
			else if(rand <= 0.9f)
			{
				return PrefabCache.CurrentCache.RandomNormal(2, 4);
			}
			else
			{
				return PrefabCache.CurrentCache.RandomNormal(5, 6);
			}
		}
	}
	
	private void updateCrystals()
	{
		// Any old crystal goes back to the pool first; with one hit left, nothing replaces it.
		if(currentCrystal != null)
		{
			CrystalPool.Release(currentCrystal);
			currentCrystal = null;
		}
		if(breakCount == 3)
		{
			currentCrystal = CrystalPool.Acquire(PrefabCache.CurrentCache.Crystal3Hit);
		}
		else if(breakCount == 2)
		{
			currentCrystal = CrystalPool.Acquire(PrefabCache.CurrentCache.Crystal2Hit);
		}
		if(currentCrystal != null)
		{
			// Needs TransformHandle, so this only works after the visual exists.
			currentCrystal.transform.position = TransformHandle.position;
			currentCrystal.transform.SetParent(TransformHandle);
		}
	}
	
	public override GameObject CreateVisual(bool _forceNonPool = false)
	{
		var result = base.CreateVisual(_forceNonPool);
		
		updateCrystals();
		
		return result;
	}
	
	public bool IsBroken { get { return breakCount == 0; } }
	
	public void Break()
	{
		// Setting the count to zero skips the decrement below and leaves the block broken at once.
		if(Player.IsBadgeUsable(BoostBadge.IronFist))
		{
			breakCount = 0;
		}
		if(!IsBroken)
		{
			// Guarded by IsBroken, so the unsigned count never wraps below zero.
			breakCount--;
			updateCrystals();
		}
	}
	
	public override bool ReleaseInPool()
	{
		// A single child is treated as the crystal and returned to CrystalPool before the block
		// goes back to its own pool.
		if(TransformHandle.childCount == 1)
		{
			var child = TransformHandle.GetChild(0);
			CrystalPool.Release(child.gameObject);
			currentCrystal = null;
		}
		return base.ReleaseInPool();
	}
}
