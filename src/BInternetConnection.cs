using System;
using System.Collections;
using UnityEngine;

public class BInternetConnection : MonoBehaviour
{
	private const bool allowCarrierDataNetwork	= true;
	private static readonly string pingAddress	= Environment.GetEnvironmentVariable("PING_ADDRESS") ?? "8.8.8.8";
	private const float waitingTime				= 1.0f;
	
	/// <summary>
	/// Coroutine that reports once through action whether a ping answers within waitingTime
	/// seconds.
	/// </summary>
	public static IEnumerator IsInternetAvailable(Action<bool> action)
	{
		bool internetPossiblyAvailable;
		// With no reachable network it reports false without pinging.
		switch(Application.internetReachability)
		{
		case NetworkReachability.ReachableViaLocalAreaNetwork:
			internetPossiblyAvailable = true;
			break;
		case NetworkReachability.ReachableViaCarrierDataNetwork:
			internetPossiblyAvailable = true;
			break;
		default:
			internetPossiblyAvailable = false;
			break;
		}
		
		if(!internetPossiblyAvailable)
		{
			action(false);
			yield break;
		}
		
		Ping ping = new Ping (pingAddress);
		// Ping and its start time belong to this check, so checks started meanwhile each get
		// their own answer; the wait is in real time, so it also ends while time is stopped.
		float pingStartTime = Time.realtimeSinceStartup;

		while (ping != null)
		{
			bool stopCheck = true;
			
			if(ping.isDone)
			{
				// A negative time means the ping failed.
				if(ping.time >= 0)
				{
					action(true);
				}
				else
				{
					action(false);
				}
			}
			else
			if(Time.realtimeSinceStartup - pingStartTime < waitingTime)
			{
				stopCheck = false;
			}
			else
			{
				action(false);
			}
			
			// Any result ends the loop, so action is called exactly once per check.
			if(stopCheck)
			{
				ping = null;
			}
			
			yield return null;
		}
	}
}
