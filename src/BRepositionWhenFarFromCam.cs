/*
 * Wraps this object around the main camera on each enabled axis. Once it falls more than 1.5 spans
 * away, it jumps three spans toward the other side, so three tiles spaced one span apart keep
 * covering the view.
 */
using UnityEngine;

public class BRepositionWhenFarFromCam : MonoBehaviour
{
	public bool CheckWidth;
	public int WidthToUse;
	public bool CheckHeight;
	public int HeightToUse;
	
	private GameObject mainCam;

	private void Awake()
	{
		mainCam = GameObject.FindGameObjectWithTag("MainCamera");
	}
	
	private void Update() 
	{
		if (CheckWidth)
		{
			// The span is WidthToUse × local x scale. With 100 and scale 1, an object more than
			// 150 to the right of the camera moves 300 left.
			if (mainCam.transform.position.x - transform.position.x < -1 * WidthToUse * transform.localScale.x * 1.5f)
			{
				transform.position -= new Vector3(WidthToUse * transform.localScale.x * 3.0f, 0, 0);
			}
			else if (mainCam.transform.position.x - transform.position.x > WidthToUse * transform.localScale.x * 1.5f)
			{
				transform.position += new Vector3(WidthToUse * transform.localScale.x * 3.0f, 0, 0);
			}
		}

		if (CheckHeight)
		{
			if (mainCam.transform.position.y - transform.position.y < -1 * HeightToUse * transform.localScale.y * 1.5f)
			{
				transform.position -= new Vector3(0, HeightToUse * transform.localScale.y * 3.0f, 0);
			}
			else if (mainCam.transform.position.y - transform.position.y > HeightToUse * transform.localScale.y * 1.5f)
			{
				transform.position += new Vector3(0, HeightToUse * transform.localScale.y * 3.0f, 0);
			}
		}
	}
}
