/*
 * Spawns the named prefab from Resources/Prefabs unless a persistent object already carries its
 * clone name, then removes itself, so every scene can request the object without duplicating it.
 */
using UnityEngine;

public class BPersistentGameObjectMaker : MonoBehaviour
{
	public string NameToCheck;
	
	private void Awake()
	{
		int count = 0;
		// Instantiate appends "(Clone)" to the prefab's name, so that is the name a spawned copy
		// carries.
		string nameWithClone = NameToCheck + "(Clone)";
		var persists = FindObjectsOfType<BPersistentGameObject>();
		foreach(BPersistentGameObject persist in persists)
		{
			if(persist.name == nameWithClone)
			{
				count++;
			}
		}
		
		if(count == 0)
		{
			// Does not exist; spawn it in!
			GameObject prefab = Resources.Load<GameObject>("Prefabs/" + NameToCheck);
			Instantiate(prefab);
		}
		
		Destroy(gameObject);
	}
}
