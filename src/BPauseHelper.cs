/*
 * Escape toggles pause. When time is frozen, it resumes through the open pause menu; otherwise it
 * opens the pause menu through this object's UI callback. Nothing happens while FreezeBackButton
 * is set.
 */
using UnityEngine;

public class BPauseHelper : MonoBehaviour
{
    public static bool FreezeBackButton = false;

    void Update()
    {
        if (!FreezeBackButton && Input.GetKeyDown(KeyCode.Escape))
        {
            if (Mathf.Approximately(Time.timeScale, 0f))
            {
                BPauseCallback.UnPauseFromEscapeKey();
            }
            else
            {
                BUICallback callback = GetComponent<BUICallback>();
                callback.OpenPauseMenu(GetComponent<BWidgetLauncher>());
            }
        }
    }
}
