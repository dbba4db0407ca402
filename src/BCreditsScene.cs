/*
 * Starts the results song, waits 1.5 seconds, enables scrolling on this object's
 * BCreditTextScroll, then removes only this component.
 */
using UnityEngine;
using System.Collections;

public class BCreditsScene : MonoBehaviour
{
	// Use this for initialization
	IEnumerator Start ()
	{
		StartCoroutine(BAudioManager.Instance.PlayMusic(BAudioManager.Instance.ResultsSong));

		BCreditTextScroll scroll = GetComponent<BCreditTextScroll>();

		yield return StartCoroutine(BCoroutine.WaitForRealSecondsImpl(1.5f));

		scroll.AllowScrolling = true;

		Destroy(this);

	}
	

}
