using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BCountdownCallback : MonoBehaviour
{
	public CanvasGroup canvasGroup;
	public UnityEngine.UI.Image image;
	public Sprite[] sprites;
	public AudioClip countdownVO;
	const float scaleTime = 0.3f;
	const float fadeTime = 0.55f;
	const float waitTime = 0.2f;
	// Use this for initialization
	IEnumerator Start ()
	{
		//Wait a little before playing countdown
		yield return new WaitForSeconds(.5f);
		//Start counting down
		BAudioManager.Instance.CreateAndPlayAudio(countdownVO,volume:.5f);
		// Counts down from sprites[1] to sprites[0], so sprites needs at least two entries and
		// index 0 is the final go image.
		for(int i = 1; i >=0; i--)
		{
			image.sprite = sprites[i];
			image.SetNativeSize();
			//Start the counter at zero
			image.transform.localScale = Vector3.zero;
			// Each pass reuses one image, so alpha is reset here after the previous fade drove it
			// to 0.
			canvasGroup.alpha = 1f;
			//Activate the image
			image.gameObject.SetActive(true);
			//then tween the scale to 1 in scaleTime seconds
			iTween.ValueTo(image.gameObject, iTween.Hash(
				"from", i == 0 ? Vector3.one * 3 : Vector3.zero, 
				"to", Vector3.one,
				"time", scaleTime,
				"easetype", iTween.EaseType.easeOutBack,
				"onupdatetarget", gameObject,
				"onupdate", "updateTextScale"));
			//wait to hold it scaled
			yield return new WaitForSeconds(scaleTime/2f);
			//if its the go text then shake it in z
			if(i == 0)
			{
				iTween.ShakeRotation(image.gameObject, iTween.Hash(
					"z", 15,
					"time", 0.5f)
				);
			}
			// The go image holds an extra waitTime, so it stays fully visible for 0.35s in total
			// against 0.15s for the number.
			yield return new WaitForSeconds(scaleTime/2f+(i==0?waitTime:0f));
			//then scale down
			//then tween out scale 0.9 and fade to 0 alpha
			iTween.ValueTo(image.gameObject, iTween.Hash(
				"from", Vector3.one, 
				"to", new Vector3(0.9f, 0.9f, 0.9f),
				"time", fadeTime,
				"easetype", iTween.EaseType.linear,
				"onupdatetarget", gameObject,
				"onupdate", "updateTextScale"
				));

			iTween.ValueTo(image.gameObject, iTween.Hash(
				"from", 1f,
				"to", 0f,
				"time", fadeTime,
				"easetype", iTween.EaseType.linear,
				"onupdatetarget", gameObject,
				"onupdate", "updateTextAlpha"
				));
			// Waits 0.75s, longer than fadeTime (0.55s), so both fade tweens finish before the
			// image is hidden.
			yield return new WaitForSeconds(0.75f);
			image.gameObject.SetActive(false);

			//Wait for the next frame
			yield return null;
		}

		// The flag is cleared before spawning so the gift is granted once per set flag.
		if (BSponsorBadgeOverlayCallback.ShouldEarnCoin) {
			BSponsorBadgeOverlayCallback.ShouldEarnCoin = false;
			//Give the user free gold, disable some input
			var input = GameObject.Find("GameplayInputCanvas");
			// Throws if no active object named GameplayInputCanvas exists, because Find only sees
			// active objects.
			input.SetActive(false);
			GameObject go = BGiftEvent.SpawnGiftEvent(GiftSpawner.GiftItem.Coin200);
			// Waits until the gift object is destroyed; input comes back only after that.
			while (go != null)
				yield return null;
			input.SetActive(true);
		}

		// Start the game after a short earn opp wait
		BGameStateManager.BeginNormalGameplay();
		// Gameplay starts before this object is destroyed, so the countdown never runs twice.
		Destroy(gameObject);

	}

	/// <summary>
	/// iTween onupdate target, called by name, so renaming it silently stops the scale tween.
	/// </summary>
	void updateTextScale(Vector3 _scale)
	{
		image.transform.localScale = _scale;
	}
	void updateTextAlpha(float _alpha)
	{
		canvasGroup.alpha = _alpha;
	}
}
