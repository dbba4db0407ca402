/*
 * Drives a prize machine screen. It keeps a coin label current and, in Start, enables the event
 * button only if at least CoinsRequired coins and some gift remain. On a win it spends the coins,
 * plays a timed shake, slime and power-down sequence, spawns a gift overlay and waits for it to go
 * away. Closing lowers the loading screen's curtains, destroys this object, then raises them on
 * another object's coroutine. The label follows Player.HandleCoinCountChange, which is subscribed
 * in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Newtonsoft.Json;

public class BWinAPrizeEvent : MonoBehaviour
{
	public const int CoinsRequired = 200;

	public Button EventButton;
	public Button HomeButton;
	public Text CoinCount;
	public Text CostText;
	public GameObject MachineObjectToScaleAndShake;
	public GameObject TubeSlime;
	public GameObject TubeShaft;
	public GameObject[] DriftingGifts;
	public BWidgetLauncher BuyPrizeOverlayWidgetLauncher;

	public AudioClip ButtonSfx;
	public AudioClip MachineLoopSfx;
	public AudioClip PowerDownSfx;
	
	private bool machineIsShaking = false;
	private bool didClose = false;
	
	private void Awake()
	{
		// Requires an object tagged UICamera with a Camera; each child canvas renders through it
		// on the UI sorting layer, one unit in front.
		var uiCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
		var canvases = GetComponentsInChildren<Canvas>();
		foreach(var canvas in canvases)
		{
			canvas.worldCamera = uiCamera;
			canvas.sortingLayerName = "UI";
			canvas.planeDistance = 1f;
		}
	}
	
	private void Start()
	{
		// Sets the label now, before any change arrives through the subscription below.
		onCoinCountChange(Player.CoinCount);
		// Button state is computed only here; later coin changes update the label but not
		// interactability.
		updateButtonBasedOnCoinCount();
		Player.HandleCoinCountChange += onCoinCountChange;
		CostText.text = CoinsRequired.ToString();
		
		// Pulses the button's height up to 1.1 and back every half second until WinAPrize stops
		// it.
		iTween.ScaleTo(EventButton.gameObject, iTween.Hash("y",1.1f, "time",0.5f, "easetype",iTween.EaseType.easeInQuad, "looptype",iTween.LoopType.pingPong));

		setGiftsDrifting();
	}
	
	private void Update()
	{
		// Escape is the home button, so it does nothing while the prize sequence has that button
		// locked.
		if(Input.GetKeyDown(KeyCode.Escape) && HomeButton.interactable)
		{
			// Close ignores its argument, so passing null is fine.
			Close(null);
		}
	}
	
	private void OnDestroy()
	{
		// Unsubscribes so the static event stops calling into this destroyed screen.
		Player.HandleCoinCountChange -= onCoinCountChange;
	}
	
	private void updateButtonBasedOnCoinCount()
	{
		// A gift remains if any of the three categories has one left; with enough coins but
		// nothing left, the button stays disabled.
		bool thereAreGiftsRemaining = (GiftDecider.AnyBadgesRemaining || GiftDecider.AnySkinsRemaining || GiftDecider.AnyTrailsRemaining);
		if(EventButton)
		{
			EventButton.interactable = (thereAreGiftsRemaining && Player.CoinCount >= CoinsRequired);
		}
	}
	
	private void onCoinCountChange(uint _count)
	{
		if(CoinCount)
		{
			CoinCount.text = _count.ToString();
		}
	}
	
	private void setGiftsDrifting()
	{		
		// Each gift gets a random z tilt and a scale of 1 to 1.3, then spins in loops of 20 to 35
		// seconds and pulses toward scale 1 over 2 to 4 seconds.
		for(int i = 0; i < DriftingGifts.Length; i++)
		{
			DriftingGifts[i].transform.Rotate(new Vector3(DriftingGifts[i].transform.rotation.x, DriftingGifts[i].transform.rotation.y, Random.Range(0.0f, 359.0f)));
			DriftingGifts[i].transform.localScale = Vector3.one * Random.Range(1f, 1.3f);
			iTween.RotateBy(DriftingGifts[i], iTween.Hash("z",1f, "time",Random.Range(20f, 35f), "easetype",iTween.EaseType.linear, "looptype",iTween.LoopType.loop));
			iTween.ScaleTo(DriftingGifts[i], iTween.Hash("scale",Vector3.one, "time",Random.Range(2f, 4f), "easetype",iTween.EaseType.easeInOutQuad, "looptype",iTween.LoopType.pingPong));
		}
	}
	
	//
	// Actions from scene
	//
	public void Close(Button _caller)
	{
		// didClose makes the close run once, whether it comes from the button, Escape or the end
		// of the prize sequence.
		if(!didClose)
		{
			didClose = true;
			StartCoroutine(closeAndOpenWithDelayedDestroy());
		}
	}
	
	public void OnEventButtonPressed()
	{
		// Players who hid the buy overlay win straight away; everyone else gets the overlay widget
		// instead.
		if(Player.HideBuyPrizeOverlay)
		{
			WinAPrize();
		}
		else
		{
			BuyPrizeOverlayWidgetLauncher.LaunchWidget();
		}
	}
	
	public void WinAPrize()
	{
		BAudioManager.Instance.CreateAndPlayAudio(ButtonSfx, false, 1.0f, AudioType.Sfx);
		// Spends the cost before the sequence starts; the button was only interactable with at
		// least CoinsRequired coins.
		Player.CoinCount -= CoinsRequired;
		// Stops the idle pulse on the event button.
		iTween.Stop(EventButton.gameObject);
		StartCoroutine(waitForGiftAnimation());
	}
	
	//
	// Coroutines
	//
	private IEnumerator bobGift(GameObject _gift, Vector3 _originalPos, float _bobTime)
	{
		// The rise is shortened by the share of the 100 units already covered: with _bobTime 2 and
		// the gift 50 units up, it takes 2 - 2 * 0.5 = 1 second.
		iTween.MoveTo(_gift, iTween.Hash(
			"name",		"giftBob",
			"y",		_originalPos.y + 100.0f,
			"time",		_bobTime - (_bobTime * ((_gift.transform.position.y - _originalPos.y) / 100.0f)),	// Adjust time depending to how far the gift is to the top
			"easetype",	iTween.EaseType.easeInOutSine
		));
		// While machineIsShaking is set, the waits and the restart are skipped, which ends the bob
		// loop.
		if(!machineIsShaking)
		{
			yield return new WaitForSeconds(_bobTime - (_bobTime * ((_gift.transform.position.y - _originalPos.y) / 100.0f)));
		}
		
		iTween.MoveTo(_gift, iTween.Hash(
			"name",		"giftBob",
			"y",		_originalPos.y,
			"time",		_bobTime,
			"easetype",	iTween.EaseType.easeInOutSine
		));
		if(!machineIsShaking)
		{
			yield return new WaitForSeconds(_bobTime);
			
			// Each cycle starts a fresh coroutine, so bobbing continues until machineIsShaking is
			// set.
			StartCoroutine(bobGift(_gift, _originalPos, _bobTime));
		}
		
		yield return null;
	}
	
	private IEnumerator closeAndOpenWithDelayedDestroy()
	{
		var loading = FindObjectOfType<BLoadingScreen>();
		// Requires a BLoadingScreen in the scene; the curtains finish closing before the screen is
		// destroyed.
		yield return StartCoroutine(loading.CloseCurtains());
		
		Destroy(gameObject);
		
		// Runs on BResultsCallback because this object's coroutines stop once it is destroyed.
		BResultsCallback.Instance.StartCoroutine(loading.OpenCurtains());
	}
	
	private IEnumerator waitForGiftAnimation()
	{	
		// Locks both buttons, so neither a second win nor Escape can interrupt the sequence.
		if(EventButton)
		{
			EventButton.interactable = false;
			HomeButton.interactable = false;
		}
		
		// Remembered so the x shake can be undone by tweening back to this position.
		float originalXPos = MachineObjectToScaleAndShake.transform.position.x;
		
		// These three loops share the name machineTween and run until the iTween.Stop calls below.
		iTween.ScaleTo(MachineObjectToScaleAndShake, iTween.Hash("name",	"machineTween",
																"y", 		1.01f,
																"time",		0.4f,
																"easetype",	iTween.EaseType.easeInOutQuad,
																"looptype",	iTween.LoopType.pingPong));
		iTween.ShakePosition(MachineObjectToScaleAndShake, iTween.Hash("name",	"machineTween",
																	"x",		7f,
																	"time",		1f,
																	"looptype",	iTween.LoopType.loop));
		
		iTween.ScaleTo(TubeShaft, iTween.Hash("name",	"machineTween",
												"y", 		0.85f,
												"time",		0.3f,
												"easetype",	iTween.EaseType.easeInSine,
												"looptype",	iTween.LoopType.pingPong));
		
		// Timings follow the clip lengths: a 2-second machine loop gives 0.4 s before the slime, 1
		// s of hold and 0.4 s for its end.
		yield return new WaitForSeconds(ButtonSfx.length * 0.5f);
		
		BAudioManager.Instance.CreateAndPlayAudio(MachineLoopSfx, false, 1.0f, AudioType.Sfx);
		
		yield return new WaitForSeconds(MachineLoopSfx.length * 0.2f);
		
		TubeSlime.SetActive(true);
		tk2dSpriteAnimator animator = TubeSlime.GetComponent<tk2dSpriteAnimator>();
		animator.Play();
		// When the first clip finishes, the slime switches to Hold and stays there until End
		// plays.
		animator.AnimationCompleted = delegate(tk2dSpriteAnimator _animator, tk2dSpriteAnimationClip _clip) {
			animator.Play("Hold");
		};
		
		yield return new WaitForSeconds(MachineLoopSfx.length * 0.5f);
		
		animator.Play("End");
		// Replaces the earlier callback, so finishing End hides the slime instead of replaying
		// Hold.
		animator.AnimationCompleted = delegate(tk2dSpriteAnimator _animator, tk2dSpriteAnimationClip _clip) {
			TubeSlime.SetActive(false);
		};
		
		yield return new WaitForSeconds(MachineLoopSfx.length * 0.2f);
		
		iTween.Stop(MachineObjectToScaleAndShake);
		iTween.Stop(TubeShaft);
		// Returns the machine to its resting scale and x position, and the shaft to full height,
		// over 0.75 s.
		iTween.ScaleTo(MachineObjectToScaleAndShake, iTween.Hash("y", 		1.0f,
																"time",		0.75f,
																"easetype",	iTween.EaseType.easeInOutQuad));
		
		iTween.MoveTo(MachineObjectToScaleAndShake, iTween.Hash("x",		originalXPos,
																"time",		0.75f,
																"easetype",	iTween.EaseType.easeInOutQuad));
		
		iTween.ScaleTo(TubeShaft, iTween.Hash( 	"y", 		1.0f,
												"time",		0.75f,
												"easetype",	iTween.EaseType.easeInOutQuad));
		
		BAudioManager.Instance.CreateAndPlayAudio(PowerDownSfx, false, 1.0f, AudioType.Sfx);
		
		yield return new WaitForSeconds(PowerDownSfx.length * 0.5f);
		
		BGameCenterManager.ReportProgress(GameCenterConstants.AchFirstPrizeMachine, 100.0);
		GameObject overlay = BGiftEvent.SpawnGiftEvent(GiftSpawner.GetItemForWinAPrizeGift());
		
		// Polled each frame; Unity's destroyed-object comparison makes overlay equal null once the
		// gift screen is gone.
		while(overlay != null)
		{
			yield return null; // Wait for it to complete
		}
		
		// The buttons stay locked; the sequence ends by closing the screen.
		Close(EventButton);
	}
}
