using System.Collections;
using UnityEngine;

/// <summary>
/// On the GameManager object: shows the results screen at game over and ends the run behind the
/// closed curtains.
/// </summary>
public class BUIInputCallbackManager : MonoBehaviour
{
    /// <summary>
    /// Called with the curtains shut. The world is cleaned up here, once, because every way off the
    /// results screen (restart, home, collection and the collection's play) starts the next run
    /// from this state. The run's coins and keys are saved first: home returns to the title, which
    /// reloads the save, and after a revive nothing else on the way may have saved them.
    /// </summary>
    public void InitGameOverContainer()
    {
        SaveLoadManager.Save();
        GameObject resultsScreen = BResultsCallback.SpawnResultsScreen();
        StartCoroutine(endRunAndOpenCurtains(resultsScreen.GetComponentInChildren<BResultsCallback>()));
    }

    /// <summary>
    /// The clean-up resets the score, so it waits until the results screen has started: its Start
    /// sets BResultsCallback.Instance, and the score texts read the score in the same frame's Start.
    /// Coins, unlocks and the best score are not part of the run and stay for the results screen.
    /// </summary>
    private IEnumerator endRunAndOpenCurtains(BResultsCallback _results)
    {
        while (_results != null && BResultsCallback.Instance != _results)
        {
            yield return null;
        }

        yield return StartCoroutine(BGameStateManager.CleanUpGameplayWorld());

        BLoadingScreen loading = FindObjectOfType<BLoadingScreen>();
        yield return StartCoroutine(loading.OpenCurtains());
    }
}
