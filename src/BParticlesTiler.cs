/*
 * Instantiates the current environment's ambient particle prefab under this object, either as a
 * 3×3 grid or as one copy at this object's position.
 */
using UnityEngine;

public class BParticlesTiler : MonoBehaviour 
{
	public bool Tile = true;
	
	private GameObject particlesPrefab;
	
	private void Start() 
	{
		particlesPrefab = Resources.Load<GameObject>("Prefabs/Effects/Environments/" + EnvironmentManager.CurrentEnvironment + "/AmbientParticles");

		if (Tile)
		{
			// Spacing scales with the prefab. At scale 1 the nine copies fill columns x 2000, 0
			// and −2000, row by row at y 4000, 0 and −4000, all at local z 400.
			float modX = -2000 * particlesPrefab.transform.localScale.x;
			float modY = 4000 * particlesPrefab.transform.localScale.y;
			float x = -modX;
			float y = modY;
			
			for (int i = 1; i <= 9; ++i)
			{
				GameObject newParticles = Instantiate(particlesPrefab);
				newParticles.transform.parent = transform;
				newParticles.transform.localPosition = new Vector3(x, y, 400);
				
				x += modX;
				
				if (i % 3 == 0)
				{
					y -= modY;
					x = -modX;
				}
			}
		}
		else
		{
			GameObject newParticles = Instantiate(particlesPrefab);
			newParticles.transform.parent = transform;
			newParticles.transform.position = transform.position;
		}
	}
}
