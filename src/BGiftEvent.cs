using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gift overlay: the item is granted and saved as the overlay spawns, and the overlay destroys
/// itself when dismissed, which is what callers polling the returned object wait for.
/// </summary>
public class BGiftEvent : MonoBehaviour
{
    /// <summary>
    /// Shows what was given.
    /// </summary>
    public Text GiftText;

    public static GameObject SpawnGiftEvent(GiftSpawner.GiftItem _item)
    {
        GameObject overlay = Instantiate(Resources.Load<GameObject>("Prefabs/UI/GiftOverlay"));
        overlay.GetComponent<BGiftEvent>().GiftText.text = grant(_item);
        return overlay;
    }

    /// <summary>
    /// Called by the overlay's button. The results screen's back key comes back with it.
    /// </summary>
    public void Dismiss()
    {
        BResultsCallback.FreezeBackButton = false;
        Destroy(gameObject);
    }

    /// <summary>
    /// An unlock picks something of that kind not yet owned; with none left it becomes 200 coins.
    /// </summary>
    private static string grant(GiftSpawner.GiftItem _item)
    {
        string given;
        if (_item == GiftSpawner.GiftItem.Skin && GiftDecider.AnySkinsRemaining)
        {
            Skin skin = GiftDecider.RandomRemainingSkin();
            Player.UnlockSkin(skin);
            BGameCenterManager.CheckCharAchievements();
            BGameCenterManager.CheckAllCollectionAchievements();
            given = "New character: " + skin;
        }
        else if (_item == GiftSpawner.GiftItem.Trail && GiftDecider.AnyTrailsRemaining)
        {
            Trail trail = GiftDecider.RandomRemainingTrail();
            Player.UnlockTrail(trail);
            BGameCenterManager.CheckTrailAchievements();
            BGameCenterManager.CheckAllCollectionAchievements();
            given = "New trail: " + trail;
        }
        else if (_item == GiftSpawner.GiftItem.Badge && GiftDecider.AnyBadgesRemaining)
        {
            BoostBadge badge = GiftDecider.RandomRemainingBadge();
            Player.UnlockBadge(badge);
            BGameCenterManager.CheckBoostAchievements();
            BGameCenterManager.CheckAllCollectionAchievements();
            given = "New boost: " + badge;
        }
        else
        {
            uint coins = _item == GiftSpawner.GiftItem.Coin100 ? 100u : 200u;
            Player.CoinCount += coins;
            given = "+" + coins + " coins";
        }

        BGameCenterManager.ReportProgress(GameCenterConstants.AchFirstGift, 100.0);
        SaveLoadManager.Save();
        Debug.Log("Gift: " + given);
        return given;
    }
}
