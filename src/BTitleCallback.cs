using System.Collections;
using UnityEngine;

/// <summary>
/// Title screen: fades in when coming back from another scene, shows the first-run agreement
/// until it is accepted, and opens the privacy policy and terms of use.
/// </summary>
public class BTitleCallback : BUICallback
{
    public BWidgetLauncher AgreementWidgetLauncher;

    private const string privacyPolicyUrl = "https://example.com/privacy";
    private const string termsOfUseUrl = "https://example.com/terms";

    private IEnumerator Start()
    {
        // hasSeenTitle is set when a scene leaves for the title with a fade-out, so the title fades
        // back in; the first title of a session opens without one.
        if (BGameStateManager.hasSeenTitle)
        {
            BSceneManager.Instance.StartFadeInOnly(null);
        }

        // The save is loaded in BGameStateManager.Start; after one frame every Start has run, so
        // HasSeenAgreement holds the saved value.
        yield return null;

        if (!Player.HasSeenAgreement)
        {
            AgreementWidgetLauncher.LaunchWidget();
        }
    }

    public void OpenPrivacyPolicy()
    {
        Application.OpenURL(privacyPolicyUrl);
    }

    public void OpenTermsOfUse()
    {
        Application.OpenURL(termsOfUseUrl);
    }
}
