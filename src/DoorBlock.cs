/*
 * Enterable block whose prefab depends on its locked flag. The pool and both prefabs are static
 * and are set only by LoadResources, so that must run before doors are built; otherwise a door has
 * no pool and no prefab, and CreateVisual returns null.
 */
using UnityEngine;

public class DoorBlock : EnterableBlock
{
	static GameObject lockedPrefab   { get; set; }
	static GameObject unLockedPrefab { get; set; }
	public static  ObjectPool DoorPool { get; private set; }
	private bool locked;
	
	/// <summary>
	/// New pool instances start from the locked prefab; initBlock then copies the sprites of
	/// whichever prefab was requested.
	/// </summary>
	private static GameObject createBlock() { return GameObject.Instantiate(lockedPrefab); }
	protected override GameObject getPrefab {	get { return locked ? lockedPrefab : unLockedPrefab; } }
	
	public bool HasBeenEntered { get; set; }
	
	public DoorBlock(int _x, uint _y, bool _locked = true) : base(_x, _y)
	{
		poolHandle = DoorPool;
		locked = _locked;
		HasBeenEntered = false;
	}
	
	public static void LoadResources()
	{
		// Runs once; later calls keep the existing pool and prefabs.
		if(DoorPool == null)
		{
			DoorPool = new ObjectPool(createBlock, initBlock);
			lockedPrefab 	= Resources.Load<GameObject>("Prefabs/Environments/DoorLocked");
			unLockedPrefab 	= Resources.Load<GameObject>("Prefabs/Environments/DoorUnlocked");
		}
	}
}
