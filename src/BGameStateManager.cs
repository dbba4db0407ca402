/*
 * Runs the game's state machine: a static GameState plus moves between the title, collection,
 * story and gameplay scenes, and the death sequence when the player is hit or leaves the screen.
 * Awake stores the component as a static instance so the static coroutines can be started on it.
 * Start subscribes to hit and off-screen events, and OnDestroy removes them. A death sets
 * Purgatory, plays game-over feedback, then either offers a revive or closes the curtains. The
 * transition waits until the state becomes GameOver or Gameplay and finishes to match. A saved
 * countdown of rounds decides when a revive is offered.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BGameStateManager : MonoBehaviour
{
    public AudioClip GameOverJingle;

    public AudioClip[] AnnouncerTakeHitVOClips;
    /// <summary>
    /// Stays set after the first trip to the title; GoToTitle sets it.
    /// </summary>
    public static bool hasSeenTitle = false;

    private BUIInputCallbackManager uiInputCallbackManager;
    /// <summary>
    /// Limits the revive offer to once per round; CleanUpGameplayWorld clears it.
    /// </summary>
    public static bool hasSeenReviveThisRound = false;


    #region Getters / Setters


    public static GameState CurrentGameState;
    public static bool PlayerAllowedToPlay
    {
        // Movement input and the pause-on-background check both rely on this, so play is only
        // allowed in Tutorial and Gameplay.
        get { return CurrentGameState == GameState.Tutorial || CurrentGameState == GameState.Gameplay; }
    }

    public const int RoundsTillReviveOpportunity = 3;

    /// <summary>
    /// Deaths left before a revive is offered; it is saved whenever it changes.
    /// </summary>
    public static int RoundsSinceLastReviveOppurtunty { get; set; }

    public static int DecrementRoundsSinceLastReviveOpportunity()
    {
        // Counts down by one with a lower bound of zero, e.g. 2 becomes 1 and 1 becomes 0.
        RoundsSinceLastReviveOppurtunty = Mathf.Clamp(RoundsSinceLastReviveOppurtunty - 1, 0, RoundsSinceLastReviveOppurtunty - 1);
        SaveLoadManager.Save();
        return RoundsSinceLastReviveOppurtunty;
    }

    public static void ResetRoundsSinceLastReviveOpportunity()
    {
        // The int overload of Random.Range excludes its maximum, so this yields 1 or 2.
        RoundsSinceLastReviveOppurtunty = Random.Range(1, RoundsTillReviveOpportunity);
        SaveLoadManager.Save();
    }

    #endregion



    #region Initing / Destroying

    private static BGameStateManager instance;

    /// <summary>
    /// Initialize member variables.
    /// </summary>
    void Awake()
    {
        // The static coroutines below call instance.StartCoroutine, so they need a live manager in
        // the scene.
        instance = this;

        // In the Story state the callback manager is not looked up and stays null.
        if (CurrentGameState != GameState.Story)
        {
            this.uiInputCallbackManager = GameObject.FindGameObjectWithTag("GameManager").GetComponent<BUIInputCallbackManager>();
        }
    }

    /// <summary>
    /// Hit the ground running by starting initial game state.
    /// </summary>
    void Start()
    {
        // Save data is only loaded when starting from the title.
        if (CurrentGameState == GameState.Title)
        {
            SaveLoadManager.Load();
        }

        BCameraCreepAndFollow.HandleTargetOffScreen += this.onPlayerOffScreen;
        BIncomingBlockSpawner.HandleIncomingBlockHitPlayer += this.onPlayerHit;
        BHazard.HandleHazardHitPlayer += this.onPlayerHit;

        switch (CurrentGameState)
        {
            case GameState.Title:
            case GameState.Loading:
            case GameState.Tutorial:
            case GameState.Gameplay:
                break;
            // Scenes outside the listed states get a fade-in with no completion callback.
            default:
                BSceneManager.Instance.StartFadeInOnly(null);
                break;
        }
    }

    void OnDestroy()
    {
        BCameraCreepAndFollow.HandleTargetOffScreen -= this.onPlayerOffScreen;
        BIncomingBlockSpawner.HandleIncomingBlockHitPlayer -= this.onPlayerHit;
        BHazard.HandleHazardHitPlayer -= this.onPlayerHit;

        instance = null;
    }

    #endregion



    #region Gameplay Input Handling

    void OnApplicationPause(bool lostFocus)
    {
        // Unity passes true when the app is backgrounded and false when it resumes.
        if (lostFocus)
        {
            GameNotifications.CreateNotifications();

            // Countdown is included so a backgrounded countdown also opens the pause menu.
            if (PlayerAllowedToPlay || CurrentGameState == GameState.Countdown)
            {
                GameObject pauseBtn = GameObject.FindGameObjectWithTag("PauseButton");
                if (pauseBtn)
                {
                    pauseBtn.GetComponent<BUICallback>().OpenPauseMenu(pauseBtn.GetComponent<BWidgetLauncher>());
                }
            }
        }
        else
        {
            GameNotifications.ClearNotifications();
            BGameCenterManager.AuthenticateGCUser();
        }
    }

    /// <summary>
    /// Two overloads match the two event signatures; hits allow a revive, leaving the screen does
    /// not.
    /// </summary>
    private void onPlayerHit(GameObject _source)
    {
        this.handlePlayerDied(true);
    }
    private void onPlayerHit()
    {
        this.handlePlayerDied(true);
    }
    private void onPlayerOffScreen()
    {
        this.handlePlayerDied(false);
    }

    #endregion


    #region State Handling


    public static void BeginNormalGameplay()
    {
        CurrentGameState = GameState.Gameplay;
        Player.LostShieldThisRound = false;
    }


    /// <summary>
    /// Static coroutine run on the instance; the special room is destroyed first, and the coroutine
    /// waits for it before the rest of the world is destroyed.
    /// </summary>
    public static IEnumerator CleanUpGameplayWorld()
    {
        hasSeenReviveThisRound = false;

        yield return instance.StartCoroutine(World.DestroySpecialRoomWorld());

        World.Instance.DestroyWorld();
        BWorldRenderer worldRenderer = FindObjectOfType<BWorldRenderer>();
        Destroy(worldRenderer);

        instance.gameObject.AddComponent<AudioListener>();

        BBackgroundPicker bkgPicker = GameObject.FindObjectOfType<BBackgroundPicker>();
        bkgPicker.DestroyCurrentBackground();

        BHazardSpawner.Reset();

        ScoreManager.Reset();

        Player.Reset();

        BGameplayLoading.isLoading = true;
        ChunkGenerator.SemanticZeroPoint = 0;

        PrefabCache.ClearCache();
    }

    /// <summary>
    /// Restarts each title scene completely from the start.
    /// </summary>
    public static void DebugRestart()
    {
        CurrentGameState = GameState.Title;
        BSceneManager.FadeToGame();
    }

    public static void RestartGame()
    {
        CurrentGameState = GameState.Loading;
        EnvironmentManager.CurrentEnvironment = GameEnvironment.Grass;
        Resources.UnloadUnusedAssets();
        SceneManager.LoadScene("Gameplay");
    }

    public static void GoToTitle()
    {
        GoToTitle(true);
    }

    /// <summary>
    /// A call with no arguments resolves to the parameterless overload, which passes true here.
    /// </summary>
    public static void GoToTitle(bool _doFade = true)
    {
        CurrentGameState = GameState.Title;

        if (_doFade)
        {
            BSceneManager.FadeToTitle();
        }
        else
        {
            // Load title scene without fading
            SceneManager.LoadScene("Title");
        }

        if (!hasSeenTitle)
        {
            hasSeenTitle = true;
        }
    }

    public static void GoToCollection()
    {
        CurrentGameState = GameState.Collection;
        BSceneManager.FadeToCollection();
    }

    public static void GoToStory()
    {
        CurrentGameState = GameState.Story;
        BSceneManager.FadeToStory();
    }

    public static IEnumerator CloseCurtainAndRestartGame(BLoadingScreen _loading)
    {
        // The loading screen is activated so its curtain animation is visible, and progress is
        // saved before the Gameplay scene reloads.
        _loading.gameObject.SetActive(true);
        yield return instance.StartCoroutine(_loading.CloseCurtains());
        SaveLoadManager.Save();
        RestartGame();
    }



    #endregion

    #region Internals

    private void handlePlayerDied(bool _allowedToRevive)
    {
        // Blocks a second death, e.g. a hit and going off-screen in the same frame, from starting
        // another transition.
        if (CurrentGameState == GameState.Purgatory)
        {
            return;
        }
        CurrentGameState = GameState.Purgatory;
        BInputManager.Instance.ClearQueue();
        // Pauses the music; the Gameplay branch of the transition toggles it back on after a
        // revive.
        BAudioManager.Instance.TogglePauseMusic();
        BAudioManager.Instance.CreateAndPlayAudio(this.GameOverJingle, false, 1f, AudioType.Sfx);
        // Picks a random take-hit clip (the int Random.Range excludes Length) and plays it 0.5 s
        // after the jingle.
        StartCoroutine(playAnnouncerAudioWithDelay(this.AnnouncerTakeHitVOClips[Random.Range(0, this.AnnouncerTakeHitVOClips.Length)], 0.5f));
        StartCoroutine(doGameOverTransition(_allowedToRevive));
    }
    private IEnumerator doGameOverTransition(bool _allowedToRevive)
    {
        BCameraShake.Instance.BigShake();
        Player.PlayerBlock.PlayerAnimator.Play("TakeHit");
        Vector3 originalPos = Player.PlayerBlock.PlayerGameObject.transform.position;
        // Lifts the player 100 units and bounces it back down over 0.5 s.
        Player.PlayerBlock.PlayerGameObject.transform.position += new Vector3(0, 100, 0);
        iTween.MoveTo(Player.PlayerBlock.PlayerGameObject,
            iTween.Hash("position", originalPos, "easetype", iTween.EaseType.easeOutBounce, "time", 0.5f));

        if (!hasSeenReviveThisRound)
        {
            // Counts down only when no revive has been offered this round, e.g. 2 goes to 1 on one
            // death and to 0 on the next, which allows an offer.
            DecrementRoundsSinceLastReviveOpportunity();
        }

        yield return new WaitForSeconds(1f);

        if (_allowedToRevive)
        {
            StartCoroutine(this.initAndWaitForRevive());
            // Waits each frame until the revive path leaves Purgatory, either GameOver set by
            // initAndWaitForRevive or another state set from outside.
            while (CurrentGameState == GameState.Purgatory)
            {
                yield return null;
            }
        }
        else
        {
            BLoadingScreen loading = FindObjectOfType<BLoadingScreen>();
            yield return StartCoroutine(loading.CloseCurtains());
            CurrentGameState = GameState.GameOver;
        }
        if (CurrentGameState == GameState.GameOver)
        {
            // reduce coin multiplier by one, if mutiplier matched highest number of uses
            if (Player.CurrentBoostBadge != null && Player.CurrentBoostBadge.IsFullyCharged)
            {
                // Only a fully charged boost badge loses a use.
                Player.CurrentBoostBadge.DecrementUses();
            }

            BGameCenterManager.ResetEnvStreakBools();

            BAudioManager.Instance.StopMusic(0f);
            BAudioManager.Instance.StopAmbience();

            Destroy(GameObject.FindGameObjectWithTag("HUDCanvas"));
            Destroy(GameObject.FindGameObjectWithTag("InputCanvas"));

            // This field is null if the manager woke in the Story state.
            this.uiInputCallbackManager.InitGameOverContainer();
        }
        else if (CurrentGameState == GameState.Gameplay)
        {
            BAudioManager.Instance.TogglePauseMusic();
            Player.PlayerBlock.PlayerAnimator.Play("Idle");

            // Re-center camera on quick timer
            StartCoroutine(Camera.main.GetComponent<BCameraCreepAndFollow>().RecenterCamera(0.5f));

            // After a revive the player gets an invulnerability component and slides back to the
            // world position of its grid cell.
            Player.PlayerBlock.PlayerGameObject.AddComponent<BInvulnerable>();
            iTween.MoveTo(Player.PlayerBlock.TransformHandle.gameObject,
                iTween.Hash("position", PlayerBlock.PlayerToWorldSpace(Player.PlayerBlock.x, Player.PlayerBlock.y), "time", 0.5f));
        }
        else
        {
            Debug.LogError("GameState should have been either GameOver or Gameplay!!");
        }
    }

    private IEnumerator initAndWaitForRevive()
    {
        // Defaults to connected; the callback overwrites it once the check finishes.
        bool isConnected = true;
        yield return StartCoroutine(BInternetConnection.IsInternetAvailable(delegate(bool _isConnected) { isConnected = _isConnected; }));

        if (isConnected && !hasSeenReviveThisRound)
        {
            // && binds tighter than ||: an offer is made when the countdown reached zero, or when
            // the first offer was seen and the score matches or beats the best.
            if (RoundsSinceLastReviveOppurtunty <= 0 || Player.HasSeenFirstReviveOpp && ScoreManager.CurrentScore >= ScoreManager.BestScore)
            {
                hasSeenReviveThisRound = true;

                BWidgetLauncher widgetLauncher = GetComponent<BWidgetLauncher>();
                yield return new WaitForSeconds(0.3f);
                widgetLauncher.LaunchWidget();
                // Leaves the state in Purgatory, so the transition keeps waiting until the revive
                // widget's outcome changes it.
                yield break;
            }
        }
        {
            BLoadingScreen loading = FindObjectOfType<BLoadingScreen>();
            yield return StartCoroutine(loading.CloseCurtains());
        }

        // Ends the wait loop in doGameOverTransition and selects its game-over branch.
        CurrentGameState = GameState.GameOver;
    }

    private IEnumerator playAnnouncerAudioWithDelay(AudioClip _clip, float _delay)
    {
        yield return new WaitForSeconds(_delay);

        BAudioManager.Instance.CreateAndPlayAudio(_clip,
                                                  false,
                                                  0.7f,
                                                  AudioType.Sfx);
    }
    #endregion
}
