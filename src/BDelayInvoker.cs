using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Lazily created singleton that runs delayed actions on a shared "Static Behaviours" object.
/// </summary>
public class BDelayInvoker : MonoBehaviour
{
	private static BDelayInvoker instance;
	
	//
	// Getters / Setters
	//
	public static BDelayInvoker Instance
	{
		get
		{
			// If we don't already have an instance of anything, make one
			if(instance == null)
			{
				// Reuses the holder object if one exists so only one such object is made.
				GameObject holder = GameObject.Find("Static Behaviours");
				if(holder == null)
				{
					holder = new GameObject("Static Behaviours");
				}
				instance = holder.AddComponent<BDelayInvoker>();
			}
			return instance;
		}
	}
	
	// If the application is being closed and this instance still exists,
	// make sure it gets cleared out
	private void OnDestroy()
	{
		instance = null;
	}
	
	//
	// Public methods
	//
	public void InvokeAfterDelay(Action _fn, float _time)
	{
		StartCoroutine(delay(_fn, _time));
	}
	
	//
	// Coroutines
	//
	private IEnumerator delay(Action _fn, float _time)
	{
		// Scaled time: a paused timeScale holds back the action.
		yield return new WaitForSeconds(_time);
		_fn();
	}
}
