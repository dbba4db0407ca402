/*
 * Moves this object in local space by a scaled share of how far the main camera has travelled
 * since Start, on each axis whose flag is set, to make a parallax layer. The camera is found in
 * Awake and both starting positions are captured in Start, so offsets are measured from that
 * shared moment. With both flags off the object stays where it is.
 */
using UnityEngine;

public class BParallaxWithCamMovement : MonoBehaviour 
{
	public bool HasHorizontalParallax = true;
	public float XDeltaScalar;
	
	public bool HasVerticalParallax;
	public float YDeltaScalar;
	
	private GameObject mainCam;
	private Vector3 originalCamPos;
	private Vector3 originalObjectPos;
	
	private void Awake()
	{
		mainCam = GameObject.FindGameObjectWithTag("MainCamera");
	}

	private void Start() 
	{
		originalCamPos = mainCam.transform.position;
		originalObjectPos = transform.localPosition;
	}
	
	private void Update() 
	{
		if (mainCam != null)
		{
			if (HasHorizontalParallax && HasVerticalParallax)
			{
				// The offset runs opposite to camera motion: with XDeltaScalar 0.5, a camera move
				// of +100 in x gives a local x of the original minus 50. Z always keeps its
				// original value.
				transform.localPosition = originalObjectPos + new Vector3(XDeltaScalar * (originalCamPos.x - mainCam.transform.position.x), 
				                                                          YDeltaScalar * (originalCamPos.y - mainCam.transform.position.y), 
				                                                          0);
			}
			else if (HasHorizontalParallax)
			{
				transform.localPosition = originalObjectPos + new Vector3(XDeltaScalar * (originalCamPos.x - mainCam.transform.position.x), 
				                                                          0, 0);
			}
			else if (HasVerticalParallax)
			{
				transform.localPosition = originalObjectPos + new Vector3(0, YDeltaScalar * (originalCamPos.y - mainCam.transform.position.y), 
				                                                          0);
			}
		}
	}
}
