/*
 * Base block of a grid with a signed column x and an unsigned row y; each block can own one
 * visual, whose Transform it tracks. CreateVisual takes the prefab from the overridable getPrefab,
 * gets the instance from poolHandle when a subclass has set one, and places and names it.
 * ReleaseInPool hands the visual back to that pool. Equality and hashing use only the coordinates.
 */
using UnityEngine;

public class Block
{
	public const string BlockTag = "SpawnedBlock";
	
	protected ObjectPool poolHandle;
	
	/// <summary>
	/// The origin is the camera position minus the world point at the screen's top centre; each
	/// grid unit adds GameplayCameraSettings.BlockSize.
	/// </summary>
	public static Vector3 BlockSpaceToWorldSpace(int x, uint y)
	{
		Vector3 cameraPos = Camera.main.transform.position;
		Vector3 screenStart = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width/2, Screen.height));
		Vector3 screenDif = cameraPos - screenStart; // get the distance from the camera position to the screens bottom left
		return new Vector3(screenDif.x + (x * GameplayCameraSettings.BlockSize), screenDif.y + (y * GameplayCameraSettings.BlockSize), screenDif.z);
	}
	
	/// <summary>
	/// Pool init step: makes a reused instance look like the requested prefab by copying the tk2d
	/// sprite names of the root and each child, plus the children's local positions. Children are
	/// matched by index over the instance's child count, and a count mismatch is logged.
	/// </summary>
	protected static void initBlock(GameObject _instance, GameObject _mimic)
	{
		if(_instance.transform.childCount != _mimic.transform.childCount)
		{
			Debug.Log(_instance.name + " " + _instance.transform.childCount + " vs " + _mimic.name + " " + _mimic.transform.childCount);
		}
		
		var instanceSprite = _instance.GetComponent<tk2dSprite>();
		if(instanceSprite)
		{
			instanceSprite.SetSprite(_mimic.GetComponent<tk2dSprite>().CurrentSprite.name);
		}
		
		for(int i = 0; i < _instance.transform.childCount; ++i)
		{
			var instanceChild = _instance.transform.GetChild(i).gameObject;
			var mimicChild = _mimic.transform.GetChild(i).gameObject;
			
			instanceSprite = instanceChild.GetComponent<tk2dSprite>();
			if(instanceSprite)
			{
				instanceSprite.SetSprite(mimicChild.GetComponent<tk2dSprite>().CurrentSprite.name);
			}
			
			instanceChild.transform.localPosition = mimicChild.transform.localPosition;
		}
	}
	
	public Block(int _x, uint _y)
	{
		x = _x;
		y = _y;
	}
	
	public int 		x {						get; protected set; }
	public uint 	y {						get; protected set; }
	public Transform TransformHandle { 		get; set; }
	public ChunkGenerator.Chunk ChunkHandle { get; set; }
	/// <summary>
	/// By default picks one of the normal variants 1 to 6 from the current PrefabCache.
	/// </summary>
	protected virtual GameObject getPrefab { 	get { return PrefabCache.CurrentCache.RandomNormal(1, 6); } }
	
	public virtual void UpdateLocationAndTransform(int _x, uint _y, bool _immediate = false, System.Action _onUpdateStart = null, System.Action _onUpdateEnd = null)
	{
		x = _x;
		y = _y;
		
		if(_onUpdateStart != null)
		{
			_onUpdateStart();
		}
		
		// Position is set between the two callbacks; _immediate is not read here.
		TransformHandle.position = BlockSpaceToWorldSpace(_x, _y);
		
		if(_onUpdateEnd != null)
		{
			_onUpdateEnd();
		}
	}
	
	public virtual GameObject CreateVisual(bool _forceNonPool = false)
	{
		// Returns null without creating anything when the subclass supplies no prefab.
		if(getPrefab == null)
		{
			return null;
		}
		GameObject instance = null;
		// _forceNonPool instantiates a fresh copy even for pooled types.
		if(poolHandle != null && !_forceNonPool)
		{
			instance = poolHandle.Acquire(getPrefab);
		} else {
			instance = GameObject.Instantiate(getPrefab);
		}
		// The tag marks every visual made here, pooled or not.
		instance.tag = BlockTag;
		
		instance.transform.position = BlockSpaceToWorldSpace(x, y);
		TransformHandle = instance.transform;
		instance.name = ToString();
		return instance;
	}
	
	public virtual void SetActive(bool _active)
	{
		if(TransformHandle != null)
		{
			TransformHandle.gameObject.SetActive(_active);
		}
	}
	
	public bool isBase<T>() where T : Block
	{
		// True only for exactly type T: on a CrateBlock, isBase<BreakableBlock>() is false even
		// though it is a BreakableBlock.
		return this is T && !this.GetType().IsSubclassOf(typeof(T));
	}
	
	public virtual bool ReleaseInPool()
	{
		// Without a pool it returns false and keeps TransformHandle, leaving the visual with the
		// caller.
		if(poolHandle != null)
		{
			poolHandle.Release(TransformHandle.gameObject);
			TransformHandle = null;
			return true;
		}
		return false;
	}
	
	public override string ToString()
	{
		return string.Format("{0} at {1}, {2}", this.GetType().ToString(), x, y);
	}
	
	public override bool Equals(object obj)
	{
        Block p = obj as Block;
        if ((object)p == null)
        {
            return false;
        }
		// Blocks at the same cell are equal whatever their subclass.
		return p.x == x && p.y == y;
	}
	
	public override int GetHashCode()
	{
		unchecked // Overflow is fine, just wrap
		{
    		// For example, x 2 and y 3 give (17 * 23 + 2) * 23 + 3 = 9042.
    		int hash = 17;
    		hash = hash * 23 + x;
    		hash = hash * 23 + (int)y;
    		return hash;
    	}
	}
}
