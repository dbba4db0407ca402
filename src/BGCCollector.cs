/*
 * Forces a full garbage collection on each frame whose number is a multiple of FrameCount.
 */
using UnityEngine;

public class BGCCollector : MonoBehaviour
{
	public int FrameCount = 30;
	
	void Update ()
	{
		if(Time.frameCount % FrameCount == 0)
		{
			System.GC.Collect();
		}
	}
}
