/*
 * Builds and runs a collection screen with three horizontally scrolling shelves: characters,
 * trails and boost badges. Each shelf is filled from one of the Skin, Trail or BoostBadge enums,
 * with one prefab clone per value placed in declaration order. A single ScrollRect is pointed at
 * whichever shelf is active, and the other shelves are parked far below the view. Every frame
 * Update finds the child nearest the scroll centre, enlarges it and shows its name and its
 * purchase or equip button. PurchaseItem and EquipItem reuse that index as both the child position
 * and the enum position, which only works because the children were created in enum order.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// nearestX is the shared key between Update, PurchaseItem and EquipItem. Reordering children or
/// enum values would make purchases and equips land on the wrong item.
/// </summary>
public class BCollectionsCallback : BUICallback
{
    /// <summary>
    /// Only one ScrollRect is used; resetCurrents swaps its content between the three shelf objects
    /// below.
    /// </summary>
    public ScrollRect CollectionScrollRect;
    public GameObject CharactersContent;
    public GameObject TrailsContent;
    public GameObject BoostsContent;
    /// <summary>
    /// Panel for the boosts shelf: SlideInOut(false) brings it up and SlideInOut(true) is used when
    /// leaving for another shelf.
    /// </summary>
    public BBoostInfoCallback BoostInfo;
    public GameObject PurchaseButton;
    /// <summary>
    /// Hidden by checkCoinCount when the displayed price is zero.
    /// </summary>
    public GameObject PurchaseButtonCoinImage;
    public GameObject EquipButton;
    public AudioClip ScrollSound;
    public AudioClip PurchaseSound;
    public AudioClip EquipSound;
    public Text Name;
    public Text Description;
    public GameObject SponsorContainer;
    public Image SponsorImage;
    public GameObject[] TabButtons;
    public GameObject PlayButton;
    public GameObject HomeButton;
    /// <summary>
    /// A single rays effect that is re-parented onto whichever item is equipped on the visible
    /// shelf.
    /// </summary>
    public GameObject RaysObject;
    public ParticleSystem PurchasePfx;
    public BLoadingScreen LoadingScreen;

    /// <summary>
    /// The active tab's button is kept non-interactable so it cannot be pressed again;
    /// resetCurrents re-enables the previous one.
    /// </summary>
    Button currentTabButton;
    GameObject currentContent;
    /// <summary>
    /// Kept so a new drag can stop a snap that is still running.
    /// </summary>
    Coroutine snapToDiscreteCoroutine;
    /// <summary>
    /// The three saved positions are normalized 0..1 values, written when leaving a shelf and
    /// restored when returning to it.
    /// </summary>
    float characterScrollX;
    float trailScrollX;
    float boostScrollX;
    /// <summary>
    /// Index of the centred child on the current shelf. A lastNearestX of -1 never matches a valid
    /// index, so the next Update always refreshes.
    /// </summary>
    int nearestX = 0;
    int lastNearestX = -1;
    /// <summary>
    /// Suppresses the scroll sound for the very first refresh after the screen opens.
    /// </summary>
    bool justLoaded = true;
    /// <summary>
    /// Latches after the first GoHome so repeated presses start only one transition.
    /// </summary>
    bool didGoHome;

    readonly Vector3 focusScale = Vector3.one * 1f;
    readonly Vector3 unfocusScale = Vector3.one * 0.5f;
    /// <summary>
    /// Evaluated once when the component is created. For example, a 1080-pixel-high screen gives an
    /// offset of 3,240,000 units downward, which is added to hidden shelves and subtracted to bring
    /// them back.
    /// </summary>
    readonly Vector3 offScreen = Vector3.down * (Screen.height * 3000);

    /// <summary>
    /// When true at Start, the screen opens on the boosts shelf at position 0.6 and then clears the
    /// flag, so the jump happens once.
    /// </summary>
    public static bool SkipToSaleBoostBadge = false;
#region private methods

    // Use this for initialization
    IEnumerator Start ()
    {
        // Set the stage.
        PlayButton.GetComponent<Animator>().enabled = false;
        // Both animators stay off until their scale-in tweens end; the onPlayButtonTweenedIn and
        // onHomeButtonTweenedIn callbacks turn them back on.
        HomeButton.GetComponent<Animator>().enabled = false;
        // Scale in nav buttons.
        var tabButtonsDelay = 0.8f;
        // Needs at least three TabButtons. They start scaling in at 0.8, 0.95 and 1.1 seconds.
        for (int i = 0; i < 3; i++)
        {
            iTween.ScaleFrom(TabButtons[i], iTween.Hash("scale", Vector3.zero, "time", 0.2f, "delay", tabButtonsDelay, "easetype", iTween.EaseType.easeOutBack));
            tabButtonsDelay += 0.15f;
        }
        // Play appears at 1.7 seconds and Home at 2 seconds, after the tabs. The oncomplete names
        // must match the callback methods below.
        iTween.ScaleFrom(PlayButton, iTween.Hash("scale", Vector3.zero, "time", 0.25f, "delay", 1.7f, "easetype", iTween.EaseType.easeOutBack, "oncompletetarget", gameObject, "oncomplete", "onPlayButtonTweenedIn"));
        iTween.ScaleFrom(HomeButton, iTween.Hash("scale", Vector3.zero, "time", 0.25f, "delay", 2f, "easetype", iTween.EaseType.easeOutBack, "oncompletetarget", gameObject, "oncomplete", "onHomeButtonTweenedIn"));
        // Load Sponsor Logo
        if ( BSponsorshipManager.ImageMapping != null && BSponsorshipManager.ImageMapping["collection"] != null )
        {
            // The logo is sized to its texture's pixel dimensions.
            SponsorImage.sprite = BSponsorshipManager.GetSponsorImage("collection");
            SponsorImage.GetComponent<RectTransform>().sizeDelta = new Vector2 ( SponsorImage.sprite.texture.width, SponsorImage.sprite.texture.height );
            SponsorContainer.SetActive(true);
        }

        // Set the currents.
        currentContent = CharactersContent;
        // The characters shelf and first tab are active at start; the other shelves are moved away
        // below.
        currentTabButton = TabButtons[0].GetComponent<Button>();
        currentTabButton.interactable = false;

        // Create the collection items for every tab.
        populateContentLists();

        // Set the arbitrary scroll position based on our current skin in player manager.
        var itemCollection = Enum.GetValues(typeof(Skin)).Cast<Skin>().ToList();
        // Maps the equipped skin's enum index onto the shelf. For example, index 2 of 5 children
        // gives 2 / 4 = 0.5. A skin not in the list gives -1, which clamps to 0.
        CollectionScrollRect.horizontalNormalizedPosition = Mathf.Clamp01(((float)itemCollection.IndexOf(Player.CurrentSkin)) / ((float)CharactersContent.transform.childCount - 1));
        // Saved right away because this shelf is visible now.
        characterScrollX = CollectionScrollRect.horizontalNormalizedPosition;
        
        // Set the arbitrary scroll position based on our current trail in player manager.
        var trailCollection = Enum.GetValues(typeof(Trail)).Cast<Trail>().ToList();
        // Only stored here; it is applied when the trails tab is opened.
        trailScrollX = Mathf.Clamp01(((float)trailCollection.IndexOf(Player.CurrentTrail)) / ((float)TrailsContent.transform.childCount - 1));

        // Set the arbitrary scroll position based on our current boostBadge in player manager.
        if (Player.CurrentBoostBadge != null)
        {
            // With no badge equipped, boostScrollX stays 0, which setNormalizedPosition treats as
            // "leave the position unchanged".
            var boostBadgeCollection = Enum.GetValues(typeof(BoostBadge)).Cast<BoostBadge>().ToList();
            boostScrollX = Mathf.Clamp01(((float)boostBadgeCollection.IndexOf(Player.CurrentBoostBadge.Type)) / ((float)BoostsContent.transform.childCount - 1));
        }
        
        // Hides the inactive shelves by shifting them by offScreen; resetCurrents subtracts the
        // same vector, so positions return exactly.
        TrailsContent.transform.localPosition += offScreen;
        BoostsContent.transform.localPosition += offScreen;
        // The sale-badge jump below runs one frame after this setup.
        yield return null;

        if (BCollectionsCallback.SkipToSaleBoostBadge )
        {
            // Goes through the normal tab switch, so the characters position is saved first.
            this.SwitchToBoosts( TabButtons[2].GetComponent< Button >() );
            setNormalizedPosition( .6f );
            BCollectionsCallback.SkipToSaleBoostBadge = false;
        }
    }

    /// <summary>
    /// Escape triggers GoHome, whose latch makes repeated presses harmless.
    /// </summary>
    void Update ()
    {
        // GO HOME!
        if (Input.GetKeyDown(KeyCode.Escape)) { GoHome(); }
        // Depending on the numbers of items in our scroll view, find which child is nearest the center of it and zoom it in.
        var nearestPercent = CollectionScrollRect.horizontalNormalizedPosition;
        // The spacing between slots in normalized units is 1 / (childCount - 1).
        var scrollUnit = currentContent.transform.childCount - 1f;
        // Rounds to the nearest slot. For example, with 5 children at 0.6: 4 × 0.6 + 0.5 = 2.9,
        // which truncates to 2 and is clamped to 0..4.
        nearestX = Mathf.Clamp((int)(scrollUnit * nearestPercent + 0.5f), 0, (int)(scrollUnit));  
        // Work happens only when the centred item changes, or after resetCurrents sets
        // lastNearestX to -1.
        if (nearestX != lastNearestX)
        {
            lastNearestX = nearestX;
            if (!justLoaded) { BAudioManager.Instance.CreateAndPlayAudio(ScrollSound, false, 0.8f); }
            else { justLoaded = false; }

            for(int i = 0; i < currentContent.transform.childCount; i++)
            {
                var child = currentContent.transform.GetChild(i);
                // Every child is re-tweened, so the previously centred item shrinks back while the
                // new one grows.
                iTween.ScaleTo(child.gameObject, iTween.Hash("scale", i == nearestX ? focusScale : unfocusScale, "time", .2f));
                if (i == nearestX)
                {
                    var itemInfo = child.GetComponent<BCollectionItemInfo>();
                    Name.text = itemInfo.Name;
                    Description.text = itemInfo.Description;

                    // Equipped items show no button, unlocked items show Equip, and locked items
                    // show Purchase with a price.
                    if (itemInfo.Equipped)
                    {
                        PurchaseButton.SetActive(false);
                        EquipButton.SetActive(false);
                    }
                    else if (itemInfo.Unlocked)
                    {
                        PurchaseButton.SetActive(false);
                        EquipButton.SetActive(true);
                    }
                    else 
                    {
                        // With a sponsor "boost" image and a non-zero DiscountedCoinCost, the item
                        // is shown as free. This check reads only the item's own field, so it
                        // applies on any shelf.
                        if ( BSponsorshipManager.ImageMapping != null && BSponsorshipManager.ImageMapping["boost"] != null && itemInfo.DiscountedCoinCost != 0 )
                        {
                            this.checkCoinCount( 0 );
                        }
                        else
                        {
                            checkCoinCount(itemInfo.CoinCost); // we need to check if the player has enough coins to buy the item, so we know to turn it red or not.
                        }
                        
                        PurchaseButton.SetActive(true);
                        EquipButton.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stops an in-progress snap so it does not pull against the user's finger.
    /// </summary>
    void onDrag()
    {
        if (snapToDiscreteCoroutine != null)
        {
            StopCoroutine(snapToDiscreteCoroutine);
        }
    }

    /// <summary>
    /// Each drag end starts a fresh snap and keeps its handle for onDrag.
    /// </summary>
    void onDragEnded()
    {
        snapToDiscreteCoroutine = StartCoroutine(scrollToItem());
    }

    /// <summary>
    /// Waits until the horizontal scroll speed is 500 or less, then eases to the nearest slot over
    /// 0.2 seconds.
    /// </summary>
    IEnumerator scrollToItem()
    {
        var currentItemCount = currentContent.transform.childCount - 1f;
        while (Mathf.Abs(CollectionScrollRect.velocity.x) > 500)
        {
            yield return null;
        }
        var normalizedScrollX = CollectionScrollRect.horizontalNormalizedPosition;
        // The int cast picks the slot before dividing by the float count. For example, 4 slots at
        // 0.6: (int)2.9 = 2, and 2 / 4 = 0.5.
        var nearestX = (int)((currentItemCount * normalizedScrollX) + 0.5f) / currentItemCount;
        nearestX = Mathf.Clamp01(nearestX);
        float timer = 0f;
        while (timer <= 0.2f)
        {
            // Interpolates from the captured start value rather than the live position, so the
            // motion stays linear in time.
            CollectionScrollRect.horizontalNormalizedPosition = Mathf.Lerp(normalizedScrollX, nearestX, timer / 0.2f);
            yield return null;
            timer += Time.deltaTime;
        }
        // Sets the exact target because the last loop step can stop short of t = 1.
        CollectionScrollRect.horizontalNormalizedPosition = nearestX;
        snapToDiscreteCoroutine = null;
    }

    /// <summary>
    /// Must run before currentContent changes, because it decides which slot to write by comparing
    /// currentContent.
    /// </summary>
    void storePreviousScrollPos()
    {
        if (currentContent == CharactersContent)
        {
            characterScrollX = CollectionScrollRect.horizontalNormalizedPosition;
        }
        else if (currentContent == TrailsContent)
        {
            trailScrollX = CollectionScrollRect.horizontalNormalizedPosition;
        }
        else if (currentContent == BoostsContent)
        {
            boostScrollX = CollectionScrollRect.horizontalNormalizedPosition;
        }
    }

    /// <summary>
    /// A target of exactly 0 leaves the scroll rect where it is; any other value is applied as a
    /// normalized position.
    /// </summary>
    void setNormalizedPosition(float _target)
    {
        if (_target != 0)
        {
            CollectionScrollRect.horizontalNormalizedPosition = _target;
        }
    }

    /// <summary>
    /// A cost of 0 shows "FREE!" without the coin icon. The button is enabled only when CoinCount
    /// is at least the cost; for example, 100 coins against a cost of 150 disables it.
    /// </summary>
    void checkCoinCount(uint _currentItemCost)
    {
        if (_currentItemCost == 0)
        {
            PurchaseButtonCoinImage.SetActive(false);
            PurchaseButton.GetComponentInChildren<Text>().text = "FREE!";
        }
        else
        {
            PurchaseButtonCoinImage.SetActive(true);
            PurchaseButton.GetComponentInChildren<Text>().text = _currentItemCost.ToString();    
        }
        PurchaseButton.GetComponent<Button>().interactable = Player.CoinCount < _currentItemCost ? false : true;
    }

    /// <summary>
    /// Invoked by name from the PlayButton tween set up in Start.
    /// </summary>
    void onPlayButtonTweenedIn()
    {
        PlayButton.GetComponent<Animator>().enabled = true;
    }

    /// <summary>
    /// Invoked by name from the HomeButton tween set up in Start.
    /// </summary>
    void onHomeButtonTweenedIn()
    {
        HomeButton.GetComponent<Animator>().enabled = true;
    }
#endregion
#region public methods

    public void GoHome()
    {
        if (!didGoHome)
        {
            didGoHome = true;
            // The coroutine runs on this component, so the transition depends on this object
            // staying active.
            StartCoroutine( closeCurtainAndGoHome() );
        }
    }
    
    /// <summary>
    /// The curtain fully closes before the save and the title switch.
    /// </summary>
    IEnumerator closeCurtainAndGoHome()
    {
        LoadingScreen.gameObject.SetActive(true);
        BAudioManager.Instance.StopMusic(1f);
        yield return StartCoroutine(LoadingScreen.CloseCurtains());
        SaveLoadManager.Save();
        BGameStateManager.GoToTitle();
    }

    /// <summary>
    /// This path has no latch like didGoHome; the loading screen is handed to BGameStateManager to
    /// run the curtain and restart.
    /// </summary>
    public void RestartGame()
    {
        LoadingScreen.gameObject.SetActive(true);
        BAudioManager.Instance.StopMusic(1f);
        StartCoroutine( BGameStateManager.CloseCurtainAndRestartGame( LoadingScreen ) );
    }

    /// <summary>
    /// Clears Equipped on every item of the visible shelf, equips the enum value at nearestX
    /// through Player, then marks that child and moves the rays effect onto it.
    /// </summary>
    public void EquipItem()
    {
        BAudioManager.Instance.CreateAndPlayAudio(EquipSound, false);
        // Reset all the item infos in this content.
        if (currentContent == CharactersContent)
        {
            foreach (var item in CharactersContent.GetComponentsInChildren<BCollectionItemInfo>())
            {
                item.Equipped = false;
            }
            var skins = Enum.GetValues(typeof(Skin)).Cast<Skin>();
            // nearestX must still match the visible shelf, which holds as long as Update has run
            // since the last tab switch.
            var currentSkin = skins.ElementAt(nearestX);
            Player.EquipSkinIfUnlocked(currentSkin);
        }
        else if (currentContent == TrailsContent)
        {
            foreach (var item in TrailsContent.GetComponentsInChildren<BCollectionItemInfo>())
            {
                item.Equipped = false;
            }
            var trails = Enum.GetValues(typeof(Trail)).Cast<Trail>().ToList();
            var currentTrail = trails.ElementAt(nearestX);
            Player.EquipTrailIfUnlocked(currentTrail);
        }
        else if (currentContent == BoostsContent)
        {
            var boostBadges = Enum.GetValues(typeof(BoostBadge)).Cast<BoostBadge>();
            foreach (var item in BoostsContent.GetComponentsInChildren<BCollectionItemInfo>())
            {
                item.Equipped = false;
            }
            var currentBoostBadge = boostBadges.ElementAt(nearestX);
            Player.EquipBadgeIfUnlocked(currentBoostBadge);
            BoostInfo.UpdateContent();
            // Makes the same SlideInOut(false) call that SwitchToBoosts uses, but only when the
            // unlocked count is exactly one.
            if (Player.UnlockedBadges.Count == 1)
            {
                BoostInfo.SlideInOut(false);
            }
        }

        // Add the Fx when we equip an item.
        var equippedItem = currentContent.transform.GetChild(nearestX);
        var newEquippedItemInfo = equippedItem.GetComponent<BCollectionItemInfo>();

        newEquippedItemInfo.Equipped = true;
        // The rays restart from zero scale at the new item's centre, so they grow in again.
        RaysObject.transform.localScale = Vector3.zero;
        RaysObject.transform.SetParent(equippedItem);
        RaysObject.transform.localPosition = Vector3.zero;
        iTween.ScaleTo(RaysObject, iTween.Hash("scale", Vector3.one, "time", .25f, "easetype", iTween.EaseType.easeOutBack));
        iTween.ScaleTo(equippedItem.gameObject, iTween.Hash("scale", Vector3.one * 1.2f, "time", .2f, "easetype", iTween.EaseType.easeOutQuad));
        // The 0.2-second delay chains this after the 1.2× pop, giving a bounce back to normal
        // size.
        iTween.ScaleTo(equippedItem.gameObject, iTween.Hash("scale", Vector3.one, "time", .2f, "delay", .2f, "easetype", iTween.EaseType.easeOutBack));
        // Update only rebuilds buttons when nearestX changes, so the Equip button is removed here
        // directly.
        StartCoroutine(deactivateButtonWithAnim(EquipButton));
        SaveLoadManager.Save();
    }
    
    /// <summary>
    /// Unlocks, equips and charges for the centred item, then plays the effects and saves.
    /// Already-unlocked items return early with nothing charged, though the purchase sound has
    /// already played.
    /// </summary>
    public void PurchaseItem()
    {
        BAudioManager.Instance.CreateAndPlayAudio(PurchaseSound, false);
        if (currentContent == CharactersContent)
        {
            var skins = Enum.GetValues(typeof(Skin)).Cast<Skin>();
            var currentSkin = skins.ElementAt(nearestX);
            // Player's unlocked list is consulted rather than the item's Unlocked flag.
            if (Player.UnlockedSkins.Contains(currentSkin))
            {
                return;
            }

            foreach (var item in CharactersContent.GetComponentsInChildren<BCollectionItemInfo>())
            {
                item.Equipped = false;
            }
            Player.UnlockSkin(currentSkin);
            Player.EquipSkinIfUnlocked(currentSkin);
            BGameCenterManager.CheckCharAchievements();
        }
        else if (currentContent == TrailsContent)
        {
            var trails = Enum.GetValues(typeof(Trail)).Cast<Trail>().ToList();
            var currentTrail = trails.ElementAt(nearestX);
            if (Player.UnlockedTrails.Contains(currentTrail))
            {
                return;
            }

            foreach (var item in TrailsContent.GetComponentsInChildren<BCollectionItemInfo>())
            {
                item.Equipped = false;
            }
            Player.UnlockTrail(currentTrail);
            Player.EquipTrailIfUnlocked(currentTrail);
            BGameCenterManager.CheckTrailAchievements();
        }
        else if (currentContent == BoostsContent)
        {
            var boostBadges = Enum.GetValues(typeof(BoostBadge)).Cast<BoostBadge>();
            var badge = boostBadges.ElementAt(nearestX);
            // SingleOrDefault expects at most one unlocked entry per badge type.
            if (Player.UnlockedBadges.SingleOrDefault(bb => bb.Type == badge) != null){
                return;
            }

            foreach (var item in BoostsContent.GetComponentsInChildren<BCollectionItemInfo>())
            {
                item.Equipped = false;
            }
            Player.UnlockBadge(badge);
            Player.EquipBadgeIfUnlocked(badge);
            BoostInfo.UpdateContent();
            if (Player.UnlockedBadges.Count == 1 )
            {
                BoostInfo.SlideInOut(false);
            }
            BGameCenterManager.CheckBoostAchievements();
        }
        // Check to see if player purchased everything.
        BGameCenterManager.CheckAllCollectionAchievements();
        // Add the Fx when we purchase an item.
        var purchasedItem = currentContent.transform.GetChild(nearestX);
        var newEquippedItemInfo = purchasedItem.GetComponent<BCollectionItemInfo>();

        // The item's flags are set directly so the shelf reflects the purchase without rebuilding
        // it.
        newEquippedItemInfo.Unlocked = true;
        newEquippedItemInfo.Equipped = true;
        
        // Passing true also plays any child particle systems.
        PurchasePfx.Play(true);
        RaysObject.transform.localScale = Vector3.zero;
        RaysObject.transform.SetParent(purchasedItem);
        RaysObject.transform.localPosition = Vector3.zero;
        iTween.ScaleTo(RaysObject, iTween.Hash("scale", Vector3.one, "time", .25f, "easetype", iTween.EaseType.easeOutBack));
        iTween.ScaleTo(purchasedItem.gameObject, iTween.Hash("scale", Vector3.one * 1.2f, "time", .2f, "easetype", iTween.EaseType.easeOutQuad));
        iTween.ScaleTo(purchasedItem.gameObject, iTween.Hash("scale", Vector3.one, "time", .2f, "delay", .2f, "easetype", iTween.EaseType.easeOutBack));
        
        // Fade item image in.
        if ( currentContent == TrailsContent )
        {
            // Trails show their locked state through CanvasGroup alpha, while the other shelves
            // use the Image alpha, matching populateContentLists.
            purchasedItem.GetComponent< CanvasGroup >().alpha = 1;
        }
        else
        {
            purchasedItem.GetComponent<Image>().CrossFadeAlpha(255f, .1f, true);
        }
        

        // Uses the same condition as the price display in Update, so an item shown as free is not
        // charged.
        if ( BSponsorshipManager.ImageMapping != null && BSponsorshipManager.ImageMapping["boost"] != null && newEquippedItemInfo.DiscountedCoinCost != 0 )
        {
            // We force the HUD to update the value while the discount is applied.
            Player.CoinCount = Player.CoinCount;
        }
        else
        {
            // The purchase button was only enabled when CoinCount covered CoinCost, and CoinCost
            // is what is subtracted here.
            Player.CoinCount -= newEquippedItemInfo.CoinCost;
        }
        

        SaveLoadManager.Save();
        // Removes the purchase button because Update will not refresh until the centred index
        // changes.
        StartCoroutine(deactivateButtonWithAnim(PurchaseButton));
    }

    /// <summary>
    /// Saves the old shelf's position before resetCurrents replaces currentContent, since
    /// storePreviousScrollPos depends on it. Then it restores this shelf's position and slides the
    /// boost panel away.
    /// </summary>
    public void SwitchToCharacters(Button _button)
    {
        if (currentContent != CharactersContent)
        {
            storePreviousScrollPos();
            resetCurrents(CharactersContent, _button);
            setNormalizedPosition(characterScrollX);
            BoostInfo.SlideInOut(true);
        }
    }

    public void SwitchToTrails(Button _button)
    {
        if (currentContent != TrailsContent)
        {
            storePreviousScrollPos();
            resetCurrents(TrailsContent, _button);
            setNormalizedPosition(trailScrollX);
            BoostInfo.SlideInOut(true);
        }
    }

    /// <summary>
    /// The boost panel is refreshed and shown only when at least one badge is unlocked.
    /// </summary>
    public void SwitchToBoosts(Button _button)
    {
        if (currentContent != BoostsContent)
        {
            storePreviousScrollPos();
            resetCurrents(BoostsContent, _button);
            setNormalizedPosition(boostScrollX);
            if (Player.UnlockedBadges.Count > 0)
            {
                BoostInfo.UpdateContent();
                BoostInfo.SlideInOut(false);
            }
        }
    }

    /// <summary>
    /// The animator is off during the shrink so it cannot override the tweened scale. After 0.3
    /// seconds the button is deactivated and its scale reset to 1, so it appears full size the next
    /// time it is activated.
    /// </summary>
    IEnumerator deactivateButtonWithAnim(GameObject _button)
    {
        _button.GetComponent<Animator>().enabled = false;
        iTween.ScaleTo(_button, iTween.Hash("scale", Vector3.zero, "time", .3f, "easetype", iTween.EaseType.easeInBack));
        yield return new WaitForSeconds(.3f);
        _button.SetActive(false);
        _button.GetComponent<Animator>().enabled = true;
        _button.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Swaps shelves by moving the old one off by offScreen and the new one back by the same
    /// vector, then retargets the ScrollRect. It also swaps tab interactivity and forces Update to
    /// refresh.
    /// </summary>
    void resetCurrents(GameObject _currentContent, Button _button)
    {
        currentContent.transform.localPosition += offScreen;
        currentContent = _currentContent;
        currentContent.transform.localPosition -= offScreen;
        CollectionScrollRect.content = _currentContent.GetComponent<RectTransform>();
        currentTabButton.interactable = true;
        currentTabButton = _button;
        currentTabButton.interactable = false;
        lastNearestX = -1;
        // The rays are hidden first, so they stay invisible if the new shelf has no equipped item.
        RaysObject.transform.localScale = Vector3.zero;
        Transform currentEquipped = null;
        // If several items were flagged Equipped, the last one found gets the rays.
        if (currentContent == CharactersContent)
        {
            foreach (var item in CharactersContent.GetComponentsInChildren<BCollectionItemInfo>())
            {
                if (item.Equipped)
                {
                    currentEquipped = item.gameObject.transform;                    
                }
            }

        }
        else if (currentContent == TrailsContent)
        {
            foreach (var item in TrailsContent.GetComponentsInChildren<BCollectionItemInfo>())
            {
                if (item.Equipped)
                {
                    currentEquipped = item.gameObject.transform;                    
                }
            }

        }
        else if (currentContent == BoostsContent)
        {
            foreach (var item in BoostsContent.GetComponentsInChildren<BCollectionItemInfo>())
            {
                if (item.Equipped)
                {
                    currentEquipped = item.gameObject.transform;                    
                }
            }

        }
        // The rays are re-parented and grown in only when an equipped item exists.
        if (currentEquipped != null)
        {
            RaysObject.transform.SetParent(currentEquipped);
            RaysObject.transform.localScale = Vector3.zero;
            RaysObject.transform.localPosition = Vector3.zero;
            iTween.ScaleTo(RaysObject, iTween.Hash("scale", Vector3.one, "time", .25f, "easetype", iTween.EaseType.easeOutBack));           
        }
    }

    /// <summary>
    /// For each enum value, loads the prefab named after that value from Resources, instantiates it
    /// under its shelf, lays it out and flags it unlocked or equipped from Player state.
    /// </summary>
    void populateContentLists()
    {
        var xOffset = 0f;
        // CHARACTERS
        var skins = Enum.GetValues(typeof(Skin)).Cast<Skin>();
        foreach(var skin in skins)
        {
            var skinPrefab = Resources.Load<GameObject>("Prefabs/UI/Characters/" + skin);
            var skinClone = Instantiate<GameObject>(skinPrefab);
            var cloneRect = skinClone.GetComponent<RectTransform>();
            cloneRect.SetParent(CharactersContent.transform);
            // Scale is set to 1 before positioning so lossyScale reflects only the parents. That
            // lets the local pixel offsets be turned into world offsets.
            cloneRect.localScale = Vector3.one;
            // The first item sits 576 to the right of the shelf origin, and each next one 300
            // further.
            cloneRect.position = CharactersContent.transform.position + new Vector3(576f * cloneRect.lossyScale.x, 0f, 0f) + new Vector3(xOffset * cloneRect.lossyScale.x,0f,0f);
            cloneRect.localScale = unfocusScale;
            // Each item gets its own Canvas with override sorting at order 2, separate from the
            // parent canvas order.
            var canvas = skinClone.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = 2;
            var itemInfo = skinClone.GetComponent<BCollectionItemInfo>();
            if (Player.UnlockedSkins.Contains(skin))
            {
                // Unlocked skins get a raised Image alpha; locked ones keep the prefab's alpha.
                skinClone.GetComponent<Image>().CrossFadeAlpha(255f, .1f, true);
                itemInfo.Unlocked = true;
            }
            else
            {
                itemInfo.Unlocked = false;
            }
            if (Player.CurrentSkin == skin)
            {
                itemInfo.Equipped = true;
                RaysObject.transform.SetParent(cloneRect);
                // The looping RotateBy of 1 on z turns the rays once every 5 seconds. It is only
                // set up on this skin pass.
                iTween.RotateBy(RaysObject, iTween.Hash("z", 1, "time", 5d, "looptype", iTween.LoopType.loop, "easetype", iTween.EaseType.linear));
                RaysObject.transform.localScale = Vector3.zero;
                RaysObject.transform.localPosition = Vector3.zero;
                RaysObject.SetActive(true);
                iTween.ScaleTo(RaysObject, iTween.Hash("scale", Vector3.one, "time", .25f, "easetype", iTween.EaseType.easeOutBack));  
            }
            
            xOffset += 300f;
        }
        var cRect = CharactersContent.GetComponent<RectTransform>();
        // Width is 1152 + 300 × (n − 1). For example, 5 skins give 1152 + 1500 − 300 = 2352, with
        // the last item at 1776, which is 576 from the right edge just as the first is from the
        // left.
        cRect.sizeDelta = new Vector2(1152f + xOffset - 300f, cRect.sizeDelta.y);

        // TRAILS
        xOffset = 0f;
        var trails = Enum.GetValues(typeof(Trail)).Cast<Trail>();
        foreach(var trail in trails)
        {
            var trailPrefab = Resources.Load<GameObject>("Prefabs/UI/Trails/" + trail);
            var trailClone = Instantiate<GameObject>(trailPrefab);
            var cloneRect = trailClone.GetComponent<RectTransform>();
            cloneRect.SetParent(TrailsContent.transform);
            cloneRect.localScale = Vector3.one;
            cloneRect.position = TrailsContent.transform.position + new Vector3(576f * cloneRect.lossyScale.x, 0f, 0f) + new Vector3(xOffset * cloneRect.lossyScale.x,0f,0f);
            cloneRect.localScale = unfocusScale;
            var canvas = trailClone.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = 2;
            var itemInfo = trailClone.GetComponent<BCollectionItemInfo>();
            if (Player.UnlockedTrails.Contains(trail))
            {
                trailClone.GetComponent< CanvasGroup >().alpha = 1;
                itemInfo.Unlocked = true;
            }
            else
            {
                itemInfo.Unlocked = false;
            }
            // the default trail is always unlocked
            if (trail == default(Trail))
            {
                // The enum's zero value is marked unlocked even when it is absent from
                // UnlockedTrails.
                itemInfo.Unlocked = true;
            }
            // Equipped is set, true or false, for every trail.
            itemInfo.Equipped = (Player.CurrentTrail == trail);
            xOffset += 300f;
        }
        var tRect = TrailsContent.GetComponent<RectTransform>();
        tRect.sizeDelta = new Vector2(1152f + xOffset - 300f, tRect.sizeDelta.y);

        // BOOSTS
        xOffset = 0f;
        var badges = Enum.GetValues(typeof(BoostBadge)).Cast<BoostBadge>();
        foreach(var badge in badges)
        {
            var badgePrefab = Resources.Load<GameObject>("Prefabs/UI/Boosts/" + badge);
            var badgeClone = Instantiate<GameObject>(badgePrefab);
            if (badge == BoostBadge.CoinBoost && BSponsorshipManager.ImageMapping != null && BSponsorshipManager.ImageMapping["boost"] != null)
            {
                // With a sponsor "boost" image, the CoinBoost badge's sprite is replaced by the
                // sponsor image.
                badgeClone.GetComponent< Image >().sprite = BSponsorshipManager.GetSponsorImage( "boost" );
            }
            var cloneRect = badgeClone.GetComponent<RectTransform>();
            cloneRect.SetParent(BoostsContent.transform);
            cloneRect.localScale = Vector3.one;
            cloneRect.position = BoostsContent.transform.position + new Vector3(576f * cloneRect.lossyScale.x, 0f, 0f) + new Vector3(xOffset * cloneRect.lossyScale.x,0f,0f);
            cloneRect.localScale = unfocusScale;
            var canvas = badgeClone.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = 2;
            var itemInfo = badgeClone.GetComponent<BCollectionItemInfo>();
            if (Player.UnlockedBadges.SingleOrDefault(b => b.Type == badge) != null)
            {
                badgeClone.GetComponent<Image>().CrossFadeAlpha(255f, .1f, true);
                itemInfo.Unlocked = true;
            }
            else
            {
                itemInfo.Unlocked = false;
            }
            // With no badge equipped, each badge keeps the Equipped value its prefab came with.
            if (Player.CurrentBoostBadge != null)
            {
                itemInfo.Equipped = (Player.CurrentBoostBadge.Type == badge);
            }
            xOffset += 300f;
        }
        var bRect = BoostsContent.GetComponent<RectTransform>();
        bRect.sizeDelta = new Vector2(1152f + xOffset - 300f, bRect.sizeDelta.y);
        // Frees assets loaded through Resources that are no longer referenced now that the clones
        // exist.
        Resources.UnloadUnusedAssets();
    }
#endregion
}
