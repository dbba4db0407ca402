/*
 * Keeps at most one background instance, for the current environment, under this object.
 * CreateBackgroundForEnvironment loads and parents one only when none exists, and
 * DestroyCurrentBackground clears it so a later call can build a new one.
 */
using UnityEngine;

public class BBackgroundPicker : MonoBehaviour 
{
	private GameObject currentBgInstance;

	public void DestroyCurrentBackground()
	{
		if (currentBgInstance != null)
		{
			Destroy(currentBgInstance);
			currentBgInstance = null;
		}
	}

	public void CreateBackgroundForEnvironment() 
	{
		if (currentBgInstance == null)
		{
			GameObject prefab = Resources.Load<GameObject>("Prefabs/Environments/" + EnvironmentManager.CurrentEnvironment + "/Background");
			currentBgInstance = Instantiate(prefab);
			currentBgInstance.transform.parent = transform;
			currentBgInstance.transform.localPosition = Vector3.zero;
		}
	}
}
