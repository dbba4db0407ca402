/*
 * Shows the gameplay sponsor image in some rounds. When a mapping exists, the sprite is applied
 * and sized to its texture, and the coroutine waits for the Gameplay state before checking a
 * shared round counter. A second coroutine hides the container once it has dropped far enough.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class BGameplaySponsorController : MonoBehaviour 
{
	public GameObject SponsorContainer;
	public Image SponsorImage;

	private IEnumerator Start() 
	{
		if (BSponsorshipManager.ImageMapping != null && BSponsorshipManager.ImageMapping["gameplay"] != null)
		{
			SponsorImage.sprite = BSponsorshipManager.GetSponsorImage("gameplay");
			SponsorImage.GetComponent<RectTransform>().sizeDelta = new Vector2(SponsorImage.sprite.texture.width, SponsorImage.sprite.texture.height);

			while (BGameStateManager.CurrentGameState != GameState.Gameplay)
			{
				yield return null;
			}

			// A counter of 0 shows the sponsor and resets it to 3; the next three rounds count
			// 3→2, 2→1 and 1→0, so one round shows it and three skip.
			if (BSponsorshipManager.RoundsTilCanSeeGameplaySponsorship <= 0)
			{	

				yield return new WaitForSeconds(Random.Range(1f, 10f));

				BSponsorshipManager.RoundsTilCanSeeGameplaySponsorship = 3;
				SponsorContainer.SetActive(true);

				StartCoroutine(disableWhenOffBottom());
			}
			else
			{
				--BSponsorshipManager.RoundsTilCanSeeGameplaySponsorship;
			}
		}

		yield return null;
	}

	private IEnumerator disableWhenOffBottom()
	{
		while (SponsorContainer.activeSelf)
		{
			// Checked every frame; deactivating the container also ends this loop.
			if (SponsorContainer.transform.localPosition.y < -1500f)
			{
				SponsorContainer.SetActive(false);
			}

			yield return null;
		}
	}
}
