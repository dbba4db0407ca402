using UnityEngine;

public class ElevatorBlock : TraversableBlock
{
	public const int ElevatorChunkSize = 133;
	
	public static readonly ObjectPool ElevatorPool = new ObjectPool(createBlock, initBlock);
	/// <summary>
	/// No reset callback, so reused mid pieces keep their previous state.
	/// </summary>
	public static readonly ObjectPool ElevatorMidPool = new ObjectPool(	() => GameObject.Instantiate(PrefabCache.CurrentCache.ElevatorMid), 
																null);
	private static GameObject createBlock() { return GameObject.Instantiate(PrefabCache.CurrentCache.ElevatorIdle); }
	
	public ElevatorBlock(int _x, uint _y) : base(_x, _y)
	{
		poolHandle = ElevatorPool;
	}
	
	protected override GameObject getPrefab {
		get { 
			return PrefabCache.CurrentCache.ElevatorIdle;
		}
	}
	
	/// <summary>
	/// Swaps the idle elevator for a fixed base plus a movable top, and returns the holder of the
	/// top so the caller can animate it.
	/// </summary>
	public GameObject SetImageToBase()
	{
		// Remove block from world
		World.Instance.RemoveBlock(this, false, 0);
		
		// Release from pool
		if(World.InSpecial)
		{
			// Special areas destroy the visual instead of pooling it.
			GameObject.Destroy(TransformHandle.gameObject);
		}
		else
		{
			ReleaseInPool();
		}
		
		// Instantiate two portions of the elevator
		GameObject elevatorBase = PrefabCache.CurrentCache.ElevatorBase;
		GameObject elevatorBaseInstance = GameObject.Instantiate(elevatorBase);
		elevatorBaseInstance.transform.position = BlockSpaceToWorldSpace(x, y);
		// From here the block refers to the base, not the released idle visual.
		TransformHandle = elevatorBaseInstance.transform;
		elevatorBaseInstance.name = this.GetType().ToString();
		// we want to return the upper part of it so we can animate too. returned gameobject will be added to World.movingOwner.child
		GameObject holder = new GameObject("Elevator_Moving");
		GameObject elevatorTop = GameObject.Instantiate(PrefabCache.CurrentCache.ElevatorTop);
		elevatorTop.transform.SetParent(holder.transform);
		elevatorTop.transform.localPosition = Vector3.zero;
		
		return holder;
	}
}
