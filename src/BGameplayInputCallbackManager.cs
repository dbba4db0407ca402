/*
 * Forwards the left and right buttons to player movement, ignoring presses unless play is
 * currently allowed.
 */
using UnityEngine;

public class BGameplayInputCallbackManager : MonoBehaviour
{

    public void OnLeftButtonClicked()
    {
        if (BGameStateManager.PlayerAllowedToPlay)
        {
            Player.MoveLeft();
        }
    }

    public void OnRightButtonClicked()
    {
        if (BGameStateManager.PlayerAllowedToPlay)
        {
            Player.MoveRight();
        }
    }
}
