/*
 * Builds a 3×3 grid of scaffolding prefab copies under this object at local z 400, filled row by
 * row from the top.
 */
using UnityEngine;

public class BScaffoldingTiler : MonoBehaviour 
{
	private GameObject scaffoldingPrefab;

	private void Start()
	{
		scaffoldingPrefab = Resources.Load<GameObject>("Prefabs/Environments/Scaffolding");
		
		// At scale 1 the columns sit at x 384, 0 and −384, and the rows at y 683, 0 and −683.
		float modX = -384 * scaffoldingPrefab.transform.localScale.x;
		float modY = 683 * scaffoldingPrefab.transform.localScale.y;
		float x = -modX;
		float y = modY;
		
		for (int i = 1; i <= 9; ++i)
		{
			GameObject newScaffolding = Instantiate(scaffoldingPrefab);
			newScaffolding.transform.parent = transform;
			newScaffolding.transform.localPosition = new Vector3(x, y, 400);
			
			x += modX;
			
			if (i % 3 == 0)
			{
				y -= modY;
				x = -modX;
			}
		}
	}

	private void Update() 
	{
	}
}
