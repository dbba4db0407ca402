/*
 * Results screen shown after a run. Start plays the results music and a fading cheer, moves three
 * banners 1500 units to the left, waits for the curtains, and then slides the banners in one after
 * another. The earn banner offers coins or a gift for watching an ad, the free-gift banner shows a
 * countdown, and the win-a-prize banner follows the coin count. Update handles Escape and
 * refreshes the countdown until the gift is ready. The navigation buttons close the curtains,
 * destroy this screen and then switch the game state.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.Analytics;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class BResultsCallback : BUICallback
{
    /// <summary>
    /// Set in Start and cleared in OnDestroy, so it is null before Start has run.
    /// </summary>
    public static BResultsCallback Instance { get; private set; }
    /// <summary>
    /// Set while an ad or gift is in progress so that Escape cannot leave mid-reward; each new
    /// results screen resets it in Start.
    /// </summary>
    public static bool FreezeBackButton = false;

    /// <summary>
    /// Also read by BResultsScoreTexts, so the score count-up starts at the same moment the banners
    /// do.
    /// </summary>
    public const float WaitForCurtainsTime = 1.2f;

    public GameObject EarnBanner;
    public GameObject FreeBanner;
    public GameObject WinAPrizeBanner;
    public GameObject FreeGiftIcon;
    public GameObject ReadyBanner;
    public GameObject NotReadyBanner;

    public GameObject[] EarnCoinImages;
    public GameObject[] EarnGiftImages;

    public AudioClip CrowdSmallCheerSound;

    /// <summary>
    /// Lets OnAdWatched grant the reward only once, even if it is called again.
    /// </summary>
    private bool justGaveReward;
    /// <summary>
    /// Decided in Start's connectivity callback and passed to the earn gift spawn: true gives
    /// coins, false gives a gift item.
    /// </summary>
    private bool earnCoins;
    private BLoadingScreen loadingScreen;
    private RectTransform earnRT;
    private RectTransform freeRT;
    private RectTransform winAPrizeRT;
    /// <summary>
    /// Resting positions, captured in Start before the banners are moved off screen; tweens slide
    /// in to them and out from them.
    /// </summary>
    private Vector2 earnOriginalPos;
    private Vector2 freeOriginalPos;
    private Vector2 winAPrizeOriginalPos;
    private const float bannerTweenTime = 0.5f;
    private const float delayBetweenBanners = 0.3f;
    private Text timerText;

    private GameObject winAPrizeInstance;
    /// <summary>
    /// Makes GoHome start only one curtain transition, whether it is triggered by Escape or by
    /// repeated taps.
    /// </summary>
    private bool didGoHome;

    public static GameObject SpawnResultsScreen()
    {
        // Android loads its own prefab variant; every other platform uses the default one.
        string toLoad = Application.platform == RuntimePlatform.Android
            ? "Prefabs/UI/ResultsOverlayCanvasANDROID"
            : "Prefabs/UI/ResultsOverlayCanvas";

        return Instantiate(Resources.Load<GameObject>(toLoad));
    }

    private void disableEarnBanner()
    {
        foreach (Selectable button in EarnBanner.GetComponentsInChildren<Selectable>())
        {
            button.interactable = false;
        }
    }

    private bool updateTimerTextAndCheckIfDone()
    {
        // Remaining wait is the current tier's wait minus the time since the last free gift. For
        // example, a 4 h tier with 2 h 30 m elapsed leaves 1 h 30 m, shown as "1h 30m"; with 3 h
        // 10 m elapsed it shows "50m 0s".
        TimeSpan time = GiftSpawner.HoursTillFreeGift[GiftSpawner.FreeGiftWaitTier] - (DateTime.UtcNow - GiftSpawner.TimeSinceLastFreeGift);
        int hours = time.Hours;
        int minutes = time.Minutes;
        int seconds = time.Seconds;

        if (hours > 0)
        {
            timerText.text = string.Format("Free  Gift  in  {0}h  {1}m", hours, minutes);
        }
        else
        {
            timerText.text = string.Format("Free  Gift  in  {0}m  {1}s", minutes, seconds);
        }

        // The result turns zero or negative once the wait has passed, which is when the gift
        // becomes available.
        return time.TotalSeconds <= 0;
    }

    private void enableFreeGiftBanner()
    {
        FreeGiftIcon.SetActive(true);
        foreach (Selectable button in FreeBanner.GetComponentsInChildren<Selectable>())
        {
            button.interactable = true;
        }

        timerText.text = "Free Gift!                   ";
    }

    private IEnumerator disableFreeGiftBanner(bool _waitForGiftSpawn)
    {
        foreach (Selectable button in FreeBanner.GetComponentsInChildren<Selectable>())
        {
            button.interactable = false;
        }

        // When a gift is being spawned, the timer refresh waits one second. Hiding the icon
        // afterwards makes Update start polling the countdown again.
        yield return new WaitForSeconds(_waitForGiftSpawn ? 1f : 0);
        updateTimerTextAndCheckIfDone();
        FreeGiftIcon.SetActive(false);
    }

    private IEnumerator updateWinAPrize()
    {
        // While any badge, skin or trail can still be won, the banner shows whether enough coins
        // are held. When nothing is left, the whole banner group is destroyed.
        if (GiftDecider.AnyBadgesRemaining || GiftDecider.AnySkinsRemaining || GiftDecider.AnyTrailsRemaining)
        {
            if (Player.CoinCount < BWinAPrizeEvent.CoinsRequired)
            {
                ReadyBanner.SetActive(false);
                NotReadyBanner.SetActive(true);

                Text text = NotReadyBanner.GetComponentsInChildren<Text>().Single(ch => ch.name == "CointCountText");
                // Shows the coins still missing; for example, 100 required with 60 held shows 40.
                text.text = (BWinAPrizeEvent.CoinsRequired - Player.CoinCount).ToString();
            }
            else
            {
                ReadyBanner.SetActive(true);
                NotReadyBanner.SetActive(false);
            }
        }
        else
        {
            Transform parent = ReadyBanner.transform.parent;
            Destroy(parent.gameObject);
        }

        // The banner is re-checked every 0.1 s so it follows coin changes. Destroying
        // ReadyBanner's parent, here or in waitForWinAPrize, makes ReadyBanner test null on the
        // next pass, which ends the loop.
        yield return new WaitForSeconds(0.1f);

        if (ReadyBanner != null)
        {
            StartCoroutine(updateWinAPrize());
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // The canvas renders on the UI camera in the UI sorting layer, one unit in front of the
        // camera.
        Canvas canvas = GetComponent<Canvas>();
        canvas.worldCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
        canvas.sortingLayerName = "UI";
        canvas.planeDistance = 1f;

        // The first Text under the free banner is used as the countdown label.
        timerText = FreeBanner.GetComponentInChildren<Text>();
    }

    private IEnumerator Start() {
        FreezeBackButton = false;
        Instance = this;
        loadingScreen = FindObjectOfType<BLoadingScreen>();

        StartCoroutine(BAudioManager.Instance.PlayMusic(BAudioManager.Instance.ResultsSong, null, 0f, 0.4f));
        AudioSource cheerAS = BAudioManager.Instance.CreateAndPlayAudio(CrowdSmallCheerSound, false, 0f, AudioType.Sfx, 0);
        // The cheer rises to 0.2 volume over 0.4 s, then fades to silence over the rest of the
        // clip.
        iTween.AudioTo(cheerAS.gameObject, iTween.Hash("volume", 0.2f, "time", 0.4f));
        iTween.AudioTo(cheerAS.gameObject, iTween.Hash("volume", 0f, "time", cheerAS.clip.length - 0.4f, "delay", 0.4f));

        earnRT = EarnBanner.GetComponent<RectTransform>();
        earnOriginalPos = earnRT.anchoredPosition;

        freeRT = FreeBanner.GetComponent<RectTransform>();
        freeOriginalPos = freeRT.anchoredPosition;

        winAPrizeRT = WinAPrizeBanner.GetComponent<RectTransform>();
        winAPrizeOriginalPos = winAPrizeRT.anchoredPosition;

        // The banners start off screen; their in-tweens run from x = -1500 back to the saved
        // positions.
        earnRT.anchoredPosition += new Vector2(-1500f, 0f);
        freeRT.anchoredPosition += new Vector2(-1500f, 0f);
        winAPrizeRT.anchoredPosition += new Vector2(-1500f, 0f);

        yield return new WaitForSeconds(WaitForCurtainsTime);

        // The earn banner waits for an asynchronous connectivity check, so it can slide in after
        // the other banners have already started.
        StartCoroutine(BInternetConnection.IsInternetAvailable((bool isConnected) =>
        {
            // The banner is hidden when offline, or while the earn counter is still above zero
            // after this round's decrement. Because of short-circuiting, the counter is not
            // decremented when offline.
            if (!isConnected || GiftSpawner.DecrementRoundsSinceLastEarnOpportunity() > 0)
            {
                disableEarnBanner();
                EarnBanner.SetActive(false);
            }
            else
            {
                // With nothing left to unlock, the reward is always coins; otherwise it is coins
                // with a 70% chance and a gift with a 30% chance.
                if (!GiftDecider.AnySkinsRemaining && !GiftDecider.AnyTrailsRemaining && !GiftDecider.AnyBadgesRemaining)
                {
                    earnCoins = true;
                }
                else
                {
                    earnCoins = UnityEngine.Random.Range(0f, 1f) <= 0.7f;
                }

                // Only the image set that matches the chosen reward is shown.
                foreach (GameObject go in EarnCoinImages)
                {
                    go.SetActive(earnCoins);
                }
                foreach (GameObject go in EarnGiftImages)
                {
                    go.SetActive(!earnCoins);
                }

                tweenEarnBannerInOut(true);
            }
        }));

        // While the free-gift wait is still running, the banner's buttons are disabled and the
        // countdown is shown before the banner slides in.
        if (DateTime.UtcNow - GiftSpawner.TimeSinceLastFreeGift < GiftSpawner.HoursTillFreeGift[GiftSpawner.FreeGiftWaitTier])
        {
            StartCoroutine(disableFreeGiftBanner(false));
        }
        // The free banner and then the win-a-prize banner enter 0.3 s apart; the earn banner
        // enters whenever the connectivity check answers.
        yield return new WaitForSeconds(delayBetweenBanners);
        tweenFreeBannerInOut(true);

        StartCoroutine(updateWinAPrize());
        yield return new WaitForSeconds(delayBetweenBanners);
        tweenWinAPrizeBannerInOut(true);
    }

    void OnDestroy()
    {
        Instance = null;
    }

	void Update()
    {
        // Escape is ignored while the win-a-prize overlay is open.
        if (!FreezeBackButton && Input.GetKeyDown(KeyCode.Escape) && winAPrizeInstance == null)
        {
            GoHome();
        }

        // The icon is active only once the gift is ready, so the countdown is refreshed every
        // frame until it reaches zero, and then the banner is enabled.
        if (!FreeGiftIcon.activeInHierarchy)
        {
            if (updateTimerTextAndCheckIfDone())
            {
                enableFreeGiftBanner();
            }
        }
    }

    /// <summary>
    /// Slides in from x = -1500 to the saved position with an overshoot ease, or out from the saved
    /// position to x = +1500. iTween sends each interpolated Vector2 to the named update method on
    /// this object; the other two banners work the same way.
    /// </summary>
    private void tweenEarnBannerInOut(bool _in)
    {
        iTween.ValueTo(earnRT.gameObject, iTween.Hash(
            "from", _in ? new Vector2(-1500f, earnRT.anchoredPosition.y) : earnOriginalPos,
            "to", _in ? earnOriginalPos : new Vector2(1500f, earnRT.anchoredPosition.y), 
            "easetype", _in ? iTween.EaseType.easeOutBack : iTween.EaseType.easeInBack, 
            "time", bannerTweenTime, 
            "onupdatetarget", gameObject, 
            "onupdate", "updateEarnBannerPos"));
    }

    private void updateEarnBannerPos(Vector2 _pos)
    {
        earnRT.anchoredPosition = _pos;
    }

    private void tweenFreeBannerInOut(bool _in)
    {
        iTween.ValueTo(freeRT.gameObject, iTween.Hash(
            "from", _in ? new Vector2(-1500f, freeRT.anchoredPosition.y) : freeOriginalPos,
            "to", _in ? freeOriginalPos : new Vector2(1500f, freeRT.anchoredPosition.y),
            "easetype", _in ? iTween.EaseType.easeOutBack : iTween.EaseType.easeInBack,
            "time", bannerTweenTime,
            "onupdatetarget", gameObject,
            "onupdate", "updateFreeBannerPos"));
    }

    private void updateFreeBannerPos(Vector2 _pos)
    {
        freeRT.anchoredPosition = _pos;
    }

    private void tweenWinAPrizeBannerInOut(bool _in)
    {
        // The win-a-prize banner may already have been destroyed, in which case no tween is
        // started.
        if (winAPrizeRT != null)
        {
            iTween.ValueTo(winAPrizeRT.gameObject, iTween.Hash(
                "from", _in ? new Vector2(-1500f, winAPrizeRT.anchoredPosition.y) : winAPrizeOriginalPos,
                "to", _in ? winAPrizeOriginalPos : new Vector2(1500f, winAPrizeRT.anchoredPosition.y),
                "easetype", _in ? iTween.EaseType.easeOutBack : iTween.EaseType.easeInBack,
                "time", bannerTweenTime,
                "onupdatetarget", gameObject,
                "onupdate", "updateWinAPrizeBannerPos"));
        }
    }

    private void updateWinAPrizeBannerPos(Vector2 _pos)
    {
        winAPrizeRT.anchoredPosition = _pos;
    }

    public void RestartGame()
    {
        StartCoroutine(closeCurtainsAndPerformAction(BGameStateManager.RestartGame));
    }

    public void GoHome()
    {
        if (!didGoHome)
        {
            didGoHome = true;
            StartCoroutine(closeCurtainsAndPerformAction(BGameStateManager.GoToTitle));
        }
    }

    public void GoToCollection()
    {
        StartCoroutine(closeCurtainsAndPerformAction(BGameStateManager.GoToCollection));
    }

    /// <summary>
    /// Resets the earn counter and locks the banner and the back button. It then either hides the
    /// scene, mutes audio, disables buttons and requests an ad, or, when ads are skipped, grants
    /// the reward at once. OnAdWatched undoes the hiding and muting.
    /// </summary>
    public void PlayEarnAd()
    {
        FreezeBackButton = true;
        GiftSpawner.ResetRoundsSinceLastEarnOpportunity();

        disableEarnBanner();

        if (!BDebugCallback.SkipAds)
        {
            AdHelper.DisableRendering();

            BAudioManager.Instance.ForceMuteForAds(true);
            DisableAllButtons();
            FreeWheelController.instance.RequestPrerollAd();

            Analytics.CustomEvent("Freewheel_Ad_Type", new Dictionary<string, object>() { { "type", "Gift" } });
        }
        else
        {
            OnAdWatched();
        }
    }

    /// <summary>
    /// Restores rendering, buttons and audio, slides the earn banner out and spawns the reward 0.25
    /// s later.
    /// </summary>
    public void OnAdWatched()
    {
        if (!justGaveReward)
        {
            AdHelper.EnableRendering();

            justGaveReward = true;
            EnableAllButtons();
            BAudioManager.Instance.ForceMuteForAds(false);
            tweenEarnBannerInOut(false);
            StartCoroutine(waitForSpawnGift());
        }
    }

    public void PlayFreeGift()
    {
        FreezeBackButton = true;
        // The free-gift timer is restarted before the banner is disabled, so the countdown starts
        // from the full wait.
        GiftSpawner.ResetTimeSinceLastFreeGift();

        StartCoroutine(disableFreeGiftBanner(true));
        BGiftEvent.SpawnGiftEvent(GiftSpawner.GetItemForFreeGift());
    }

    public void PlayWinAPrize()
    {
        StartCoroutine(waitForWinAPrize());
    }

    public void OpenAchievements()
    {
        Social.ShowAchievementsUI();
    }

    public void OpenLeaderboards()
    {
        Social.ShowLeaderboardUI();
    }

    private IEnumerator waitForSpawnGift()
    {
        // The gift event is spawned 0.25 s after the earn banner starts sliding out.
        yield return new WaitForSeconds(0.25f);
        BGiftEvent.SpawnGiftEvent(GiftSpawner.GetItemForEarnGift(earnCoins));
    }

    /// <summary>
    /// The prize overlay is created behind closed curtains. The banner group is destroyed here,
    /// which ends the updateWinAPrize loop, and setting winAPrizeInstance makes Update ignore
    /// Escape.
    /// </summary>
    private IEnumerator waitForWinAPrize()
    {
        GameObject winAPrizePrefab = Resources.Load<GameObject>("Prefabs/UI/WinAPrizeOverlayCanvas");

        BLoadingScreen loading = FindObjectOfType<BLoadingScreen>();
        yield return StartCoroutine(loading.CloseCurtains());

        Transform parent = ReadyBanner.transform.parent;
        Destroy(parent.gameObject);

        winAPrizeInstance = Instantiate(winAPrizePrefab);

        yield return StartCoroutine(loading.OpenCurtains());
    }

    private IEnumerator waitForFakeAdTime()
    {
        yield return new WaitForSeconds(1f);
        FreeWheelController.instance.OnFreeWheelMessage("SHOW_ENDED");
    }

    private IEnumerator closeCurtainsAndPerformAction(Action _action)
    {
        // The loading screen is activated first, so the curtains can be shown even if it was
        // turned off.
        loadingScreen.gameObject.SetActive(true);

        BAudioManager.Instance.StopMusic(1);
        yield return StartCoroutine(loadingScreen.CloseCurtains());
        // Destroy takes effect at the end of the frame, so _action still runs in this step, and
        // the next state starts without this screen.
        Destroy(gameObject);
        _action();
    }
}
