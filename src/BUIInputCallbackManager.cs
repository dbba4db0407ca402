using System.Collections;
using UnityEngine;

/// <summary>
/// On the GameManager object: shows the results screen at game over and ends the run behind the
/// closed curtains.
/// </summary>
public class BUIInputCallbackManager : MonoBehaviour
{
    /// <summary>
    /// Called with the curtains shut. Saves the run's coins and keys (the title reloads the save),
    /// opens the results screen and cleans the run up once, since every way off the results screen
    /// (restart, home, collection) starts the next run from this state.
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
