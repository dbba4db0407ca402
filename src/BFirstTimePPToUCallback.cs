/*
 * Accept marks the agreement as seen, saves and closes the overlay; the two link buttons forward
 * to the BTitleCallback found at Start.
 */
using UnityEngine;


public class BFirstTimePPToUCallback : BUICallback
{
	BTitleCallback titleCallback;

	void Start()
	{
		titleCallback = FindObjectOfType<BTitleCallback>();
	}

	public void Accept()
	{
		Player.HasSeenAgreement = true;
		SaveLoadManager.Save();
		OverlayInstantiater.TransitionOutCurrentOverlay(false);
	}

	public void OpenPrivacyPolicy()
	{
		titleCallback.OpenPrivacyPolicy();
	}

	public void OpenTermsOfUse()
	{
		titleCallback.OpenTermsOfUse();
	}
}
