using System;
using UnityEngine;

/// <summary>
/// Appends a random query value so each request URL differs.
/// </summary>
public static class AntiCache
{
	// Append a random key to the end of a url to prevent caching, shorter than a random string.
	
	// Extension method to allow: “URLString".URLAntiCacheRandomizer();
	public static string URLAntiCacheRandomizer(this string url) {
		string myKey = string.Empty;
		
		// Create our key (https://docs.unity3d.com/ScriptReference/Random.Range.html)
		myKey += UnityEngine.Random.Range(1000000, 8000000).ToString(); // Get a number between 1,000,000 and 7,999,999
		// Two seven-digit numbers give a 14-digit key such as 12345677654321.
		myKey += UnityEngine.Random.Range(1000000, 8000000).ToString();
		
		return url + "?p=" + myKey; // append the key as a parameter
	}
}
