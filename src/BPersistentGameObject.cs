/*
 * Keeps one object per name across scene loads: an object that is alone with its name persists,
 * and any other destroys itself in Start.
 */
using UnityEngine;

public class BPersistentGameObject : MonoBehaviour
{
	private bool isPrimary;
	
	private void Awake()
	{
		int duplicates = 0;
		var persists = FindObjectsOfType<BPersistentGameObject>();
		foreach(var persist in persists)
		{
			if(persist.name == gameObject.name)
			{
				duplicates++;
			}
		}
		
		// The count includes this object itself, so 1 means no other object shares its name.
		if(duplicates == 1)
		{
			isPrimary = true;
			DontDestroyOnLoad(this);
		}
	}
	
	private void Start()
	{
		if(!isPrimary)
		{
			Destroy(gameObject);
		}
	}
}
