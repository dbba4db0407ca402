/*
 * Plays a timed tutorial overlay built from a host figure, a speech bubble and reference images,
 * then destroys itself. Start is one long coroutine: it waits for gameplay loading to end, then
 * runs pages in which elements slide or scale in, hold and animate out. Each animation is an
 * iTween.ValueTo call that reports every value back through one of the private update methods,
 * named as a string. Three static flags link it to gameplay: it raises CanStartBlinkingHalves,
 * skips a page if HasSteppedOnFirstElevator is already set, and holds the final page until
 * HasSteppedOffFirstElevator is true.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class BTutorialController : MonoBehaviour 
{	
	/// <summary>
	/// All three flags are cleared in Awake, so each load of the scene starts them at false.
	/// </summary>
	public static bool CanStartBlinkingHalves;
	public static bool HasSteppedOnFirstElevator;
	public static bool HasSteppedOffFirstElevator;
	
	public GameObject Host;
	public GameObject SpeechBubble;

	public GameObject RefSide;
	public GameObject RefBottomParent;
	public GameObject RefBottom1;
	public GameObject RefBottom2;
	public GameObject HandsOnDevice;

	public Text BubbleText;

	/// <summary>
	/// Cached in Awake and written by the iTween callbacks, so every referenced object must be
	/// assigned before the scene runs.
	/// </summary>
	private RectTransform hostTrans;
	private RectTransform bubbleTrans;
	private RectTransform refSideTrans;
	private RectTransform refBottomTrans;
	private RectTransform handsOnDeviceTrans;

	private string tutorialText1 = "Welcome to Super Slime Blitz!";
	private string tutorialText2 = "Hold your device like this.";
	private string tutorialText3 = "Tap the sides of the screen to move and to break blocks.";
	private string tutorialText4 = "Keep climbing!";
	private string tutorialText5 = "You're ready for the big leagues. Good luck!";

	private void Awake()
	{
		hostTrans = Host.GetComponent<RectTransform>();
		bubbleTrans = SpeechBubble.GetComponent<RectTransform>();
		refSideTrans = RefSide.GetComponent<RectTransform>();
		refBottomTrans = RefBottomParent.GetComponent<RectTransform>();
		handsOnDeviceTrans = HandsOnDevice.GetComponent<RectTransform>();

		CanStartBlinkingHalves = false;
		HasSteppedOnFirstElevator = false;
		HasSteppedOffFirstElevator = false;
	}

	private IEnumerator Start() 
	{
		// Waits one frame, so GenerateTutorial is read after the Start methods of the scene's
		// objects have run.
		yield return null;
		
		// Without a tutorial the whole object is destroyed, which ends this coroutine with it.
		if (!ChunkGenerator.GenerateTutorial)
		{
			Destroy(this.gameObject);
		}

		BubbleText.text = tutorialText1;

		// wait until we're finished loading
		while (BGameplayLoading.isLoading)
		{
			yield return null;
		}

		yield return new WaitForSeconds(1.3f);

		// Set a temporary offscreen x, then slide in to the real position
		Vector2 hostOutPos = hostTrans.anchoredPosition;
		// The host's laid-out position, saved above, becomes the tween target. It starts at x =
		// −width so it slides in from the left.
		hostTrans.anchoredPosition = new Vector2(-hostTrans.rect.width, hostTrans.anchoredPosition.y);
		Host.SetActive(true);
		// ValueTo only interpolates the value. Each step calls updateHostPos on this object by
		// name, so the string must match that method.
		iTween.ValueTo(Host, iTween.Hash("from", hostTrans.anchoredPosition, "to", hostOutPos, "time", 0.3f, 
			"easetype", iTween.EaseType.easeOutBack, "onupdatetarget", this.gameObject, "onupdate", "updateHostPos"));

		Vector2 refSideOutPos = refSideTrans.anchoredPosition;
		// RefSide starts at x = +width and, through the delay key, begins sliding back 0.2 s after
		// the host.
		refSideTrans.anchoredPosition = new Vector2(refSideTrans.rect.width, refSideTrans.anchoredPosition.y); 
		RefSide.SetActive(true);
		iTween.ValueTo(RefSide, iTween.Hash("from", refSideTrans.anchoredPosition, "to", refSideOutPos, "time", 0.3f, "delay", 0.2f,
			"easetype", iTween.EaseType.easeOutBack, "onupdatetarget", this.gameObject, "onupdate", "updateRefSidePos"));

		yield return new WaitForSeconds(0.2f);

		// Scale is zeroed before activation so the bubble never shows a frame at full size before
		// it pops in.
		bubbleTrans.localScale = Vector3.zero;
		SpeechBubble.SetActive(true);
		iTween.ValueTo(SpeechBubble, iTween.Hash("from", Vector3.zero, "to", Vector3.one, "time", 0.25f, 
			"easetype", iTween.EaseType.easeOutBack, "onupdatetarget", this.gameObject, "onupdate", "updateBubbleScale"));
		
		// The first page holds for 3 s after the bubble appears.
		yield return new WaitForSeconds(3f);

		// Animate ref ones away
		iTween.ValueTo(RefSide, iTween.Hash("to", new Vector2(refSideTrans.rect.width, refSideTrans.anchoredPosition.y), "from", refSideOutPos, "time", 0.3f,
			"easetype", iTween.EaseType.easeInBack, "onupdatetarget", this.gameObject, "onupdate", "updateRefSidePos"));

		// Each wait matches its 0.3 s tween, so an element is deactivated only after it has
		// finished moving out.
		yield return new WaitForSeconds(0.3f);

		RefSide.SetActive(false);

		// Bottom #1 (Hold device)
		Vector2 handsOnDevicePos = handsOnDeviceTrans.anchoredPosition;
		// Bottom elements start at y = −height/2 and rise to their laid-out positions.
		handsOnDeviceTrans.anchoredPosition = new Vector2(handsOnDeviceTrans.anchoredPosition.x, -handsOnDeviceTrans.rect.height / 2);
		HandsOnDevice.SetActive(true);
		iTween.ValueTo(HandsOnDevice, iTween.Hash("from", handsOnDeviceTrans.anchoredPosition, "to", handsOnDevicePos, "time", 0.3f,
			"easetype", iTween.EaseType.easeOutBack, "onupdatetarget", this.gameObject, "onupdate", "updateHandsOnDevicePos"));

		yield return new WaitForSeconds(0.3f);

		// Show text and fade bubble back in
		bubbleTrans.localScale = Vector3.zero;
		// The bubble was collapsed to zero just above, before the text changes, and pops in again
		// 0.1 s later, so the new text appears with the animation.
		BubbleText.text = tutorialText2;
		
		yield return new WaitForSeconds(0.1f);

		iTween.ValueTo(SpeechBubble, iTween.Hash("from", Vector3.zero, "to", Vector3.one, "time", 0.25f, 
			"easetype", iTween.EaseType.easeOutBack, "onupdatetarget", this.gameObject, "onupdate", "updateBubbleScale"));

		// Wait for a while before closing out and animating back out
		yield return new WaitForSeconds(3.0f);

		// The slide-out goes back to the same offscreen y as the slide-in but eases in
		// quadratically instead of backing out.
		iTween.ValueTo(HandsOnDevice, iTween.Hash("to", new Vector2(handsOnDeviceTrans.anchoredPosition.x, -handsOnDeviceTrans.rect.height / 2), "from", handsOnDevicePos, "time", 0.3f,
			"easetype", iTween.EaseType.easeInQuad, "onupdatetarget", this.gameObject, "onupdate", "updateHandsOnDevicePos"));

		yield return new WaitForSeconds(0.3f);

		HandsOnDevice.SetActive(false);

		// On to page 2
		Vector2 refBottomOutPos = refBottomTrans.anchoredPosition;
		refBottomTrans.anchoredPosition = new Vector2(refBottomTrans.anchoredPosition.x, -refBottomTrans.rect.height / 2); 
		RefBottomParent.SetActive(true);
		iTween.ValueTo(RefBottomParent, iTween.Hash("from", refBottomTrans.anchoredPosition, "to", refBottomOutPos, "time", 0.3f,
			"easetype", iTween.EaseType.easeOutBack, "onupdatetarget", this.gameObject, "onupdate", "updateRefBottomPos"));

		yield return new WaitForSeconds(0.3f);

		// Raised once the bottom reference has finished rising; nothing here clears it until the
		// next Awake.
		CanStartBlinkingHalves = true;

		bubbleTrans.localScale = Vector3.zero;
		BubbleText.text = tutorialText3;
		
		yield return new WaitForSeconds(0.1f);

		iTween.ValueTo(SpeechBubble, iTween.Hash("from", Vector3.zero, "to", Vector3.one, "time", 0.25f, 
			"easetype", iTween.EaseType.easeOutBack, "onupdatetarget", this.gameObject, "onupdate", "updateBubbleScale"));

		yield return new WaitForSeconds(1.5f);

		// Swaps the first bottom reference for the second 1.5 s after the tap instruction appears.
		RefBottom1.SetActive(false);
		RefBottom2.SetActive(true);

		yield return new WaitForSeconds(3f);

		// The bottom reference, the host and the bubble leave together, and the 0.3 s wait below
		// covers the longest of these tweens.
		iTween.ValueTo(RefBottomParent, iTween.Hash("from", refBottomTrans.anchoredPosition, 
			"to", new Vector2(refBottomTrans.anchoredPosition.x, -refBottomTrans.rect.height / 2), "time", 0.3f,
			"easetype", iTween.EaseType.easeInBack, "onupdatetarget", this.gameObject, "onupdate", "updateRefBottomPos"));

		iTween.ValueTo(Host, iTween.Hash("from", hostTrans.anchoredPosition, 
			"to", new Vector2(-hostTrans.rect.width, hostTrans.anchoredPosition.y), "time", 0.3f,
			"easetype", iTween.EaseType.easeInBack, "onupdatetarget", this.gameObject, "onupdate", "updateHostPos"));

		iTween.ValueTo(SpeechBubble, iTween.Hash("from", Vector3.one, "to", Vector3.zero, "time", 0.25f, 
			"easetype", iTween.EaseType.easeInBack, "onupdatetarget", this.gameObject, "onupdate", "updateBubbleScale"));

		yield return new WaitForSeconds(0.3f);

		RefBottomParent.SetActive(false);
		Host.SetActive(false);
		SpeechBubble.SetActive(false);

		yield return new WaitForSeconds(2.5f);

		// Checked once, about 2.5 s after the previous page closed: a player already on the first
		// elevator skips the "Keep climbing!" page.
		if (!HasSteppedOnFirstElevator)
		{
			// And again for page 3 - how to get up to the next chunk
			hostTrans.anchoredPosition = new Vector2(-hostTrans.rect.width, hostTrans.anchoredPosition.y);
			// hostOutPos from the first page is reused as the slide-in target, so later pages land
			// the host where it stood on the first page.
			Host.SetActive(true);
			iTween.ValueTo(Host, iTween.Hash("from", hostTrans.anchoredPosition, "to", hostOutPos, "time", 0.3f, 
				"easetype", iTween.EaseType.easeOutBack, "onupdatetarget", this.gameObject, "onupdate", "updateHostPos"));

			yield return new WaitForSeconds(0.2f);

			bubbleTrans.localScale = Vector3.zero;
			BubbleText.text = tutorialText4;
			SpeechBubble.SetActive(true);
			iTween.ValueTo(SpeechBubble, iTween.Hash("from", Vector3.zero, "to", Vector3.one, "time", 0.25f, 
				"easetype", iTween.EaseType.easeOutBack, "onupdatetarget", this.gameObject, "onupdate", "updateBubbleScale"));

			yield return new WaitForSeconds(1.5f);

			iTween.ValueTo(Host, iTween.Hash("from", hostTrans.anchoredPosition, 
				"to", new Vector2(-hostTrans.rect.width, hostTrans.anchoredPosition.y), "time", 0.3f,
				"easetype", iTween.EaseType.easeInBack, "onupdatetarget", this.gameObject, "onupdate", "updateHostPos"));

			iTween.ValueTo(SpeechBubble, iTween.Hash("from", Vector3.one, "to", Vector3.zero, "time", 0.25f, 
				"easetype", iTween.EaseType.easeInBack, "onupdatetarget", this.gameObject, "onupdate", "updateBubbleScale"));

			yield return new WaitForSeconds(0.3f);

			Host.SetActive(false);
			SpeechBubble.SetActive(false);
		}

		// Polled every frame; the final page does not start until this flag becomes true.
		while (!HasSteppedOffFirstElevator)
		{
			yield return null;
		}

		// And last page, finish up the tutorial
		hostTrans.anchoredPosition = new Vector2(-hostTrans.rect.width, hostTrans.anchoredPosition.y);
		Host.SetActive(true);
		iTween.ValueTo(Host, iTween.Hash("from", hostTrans.anchoredPosition, "to", hostOutPos, "time", 0.3f, 
			"easetype", iTween.EaseType.easeOutBack, "onupdatetarget", this.gameObject, "onupdate", "updateHostPos"));

		yield return new WaitForSeconds(0.2f);

		bubbleTrans.localScale = Vector3.zero;
		BubbleText.text = tutorialText5;
		SpeechBubble.SetActive(true);
		iTween.ValueTo(SpeechBubble, iTween.Hash("from", Vector3.zero, "to", Vector3.one, "time", 0.25f, 
			"easetype", iTween.EaseType.easeOutBack, "onupdatetarget", this.gameObject, "onupdate", "updateBubbleScale"));

		yield return new WaitForSeconds(3.0f);

		iTween.ValueTo(Host, iTween.Hash("from", hostTrans.anchoredPosition, 
			"to", new Vector2(-hostTrans.rect.width, hostTrans.anchoredPosition.y), "time", 0.3f,
			"easetype", iTween.EaseType.easeInBack, "onupdatetarget", this.gameObject, "onupdate", "updateHostPos"));

		iTween.ValueTo(SpeechBubble, iTween.Hash("from", Vector3.one, "to", Vector3.zero, "time", 0.25f, 
			"easetype", iTween.EaseType.easeInBack, "onupdatetarget", this.gameObject, "onupdate", "updateBubbleScale"));

		// 0.4 s covers the 0.3 s host tween before both are hidden and the object is destroyed.
		yield return new WaitForSeconds(0.4f);

		Host.SetActive(false);
		SpeechBubble.SetActive(false);

		// done
		Destroy(this.gameObject);
	}

	/// <summary>
	/// These are the callbacks named in the ValueTo hashes. Each writes the tweened value straight
	/// into its cached RectTransform.
	/// </summary>
	private void updateHostPos(Vector2 _pos)
	{
		hostTrans.anchoredPosition = _pos;
	}

	private void updateBubbleScale(Vector3 _scale)
	{
		bubbleTrans.transform.localScale = _scale;
	}
	
	private void updateRefSidePos(Vector2 _pos)
	{
		refSideTrans.anchoredPosition = _pos;
	}
	
	private void updateRefBottomPos(Vector2 _pos)
	{
		refBottomTrans.anchoredPosition = _pos;
	}

	private void updateHandsOnDevicePos(Vector2 _pos)
	{
		handsOnDeviceTrans.anchoredPosition = _pos;
	}
}
