using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What a player sees on screen besides the numbers GameHost reports: the tutorial's prompts, the
/// collection's focused item, sponsor art, mute switches, the prize machine, the persistent managers,
/// credit lines and the scenery. Each look is a line that is printed when it changes.
/// </summary>
public class Watch
{
    private readonly Dictionary<string, string> last = new Dictionary<string, string>();
    private readonly HashSet<GameObject> creditItems = new HashSet<GameObject>();
    private List<string> lines;
    private string lightsStart;
    private GameObject lightsBackdrop;
    private Camera lastCam;
    private readonly Dictionary<string, (GameObject go, float y)> drifts = new Dictionary<string, (GameObject, float)>();

    /// <summary>The lines for what changed since the last frame.</summary>
    public List<string> Changes()
    {
        lines = new List<string>();
        tutorial();
        collection();
        BGameplaySponsorController banner = Object.FindObjectOfType<BGameplaySponsorController>();
        look("sponsor", banner == null ? null : banner.SponsorContainer.activeSelf ? "gameplay banner shown" : "gameplay banner gone", false);
        drift("banner", banner == null || !banner.SponsorContainer.activeSelf ? null : banner.SponsorContainer, "sponsor banner scrolled to y=", 500f);
        look("sound", (BAudioManager.SfxMuted ? "sfx muted" : "sfx on") + ", " + (BAudioManager.MusicMuted ? "music muted" : "music on"), false);
        Camera cam = Camera.main;
        look("camera background", cam == null ? null : colour(cam.backgroundColor), false);
        BWinAPrizeEvent prize = Object.FindObjectOfType<BWinAPrizeEvent>();
        look("prize machine", prize == null ? null : prize.MachineObjectToScaleAndShake.GetComponent<iTween>() != null ? "shakes" : "still", false);
        int managers = Object.FindObjectsOfType<BPersistentGameObject>().Length;
        look("persistent", managers == 0 ? null : managers == 1 ? "one set of persistent managers" : managers + " sets of persistent managers", true);
        credits();
        scenery(cam);
        return lines;
    }

    /// <summary>Prints "[key] value" when the value changed; a first value only when _first is set.</summary>
    private void look(string _key, string _value, bool _first)
    {
        last.TryGetValue(_key, out string old);
        last[_key] = _value;
        if (_value != null && _value != old && (old != null || _first)) lines.Add("[" + _key + "] " + _value);
    }

    private void tutorial()
    {
        BTutorialController tc = Object.FindObjectOfType<BTutorialController>();
        look("tutorial", tc != null && tc.SpeechBubble.activeInHierarchy ? "says: " + tc.BubbleText.text : null, true);
        BTutorialButtonBlink blink = Object.FindObjectOfType<BTutorialButtonBlink>();
        look("blink left", blink != null && blink.LeftButton.color.a > 0.05f ? "the left button lights up" : null, true);
        look("blink right", blink != null && blink.RightButton.color.a > 0.05f ? "the right button lights up" : null, true);
    }

    private void collection()
    {
        BCollectionsCallback cc = Object.FindObjectOfType<BCollectionsCallback>();
        string item = null, info = null;
        if (cc != null && cc.Name.text != "")
        {
            string offer = "equipped";
            if (cc.PurchaseButton.activeSelf)
            {
                offer = "buy for " + cc.PurchaseButton.GetComponent<Text>().text
                    + (cc.PurchaseButton.GetComponent<Button>().interactable ? "" : " (not enough coins)");
            }
            else if (cc.EquipButton.activeSelf) offer = "owned, equip";
            item = cc.Name.text + ": " + cc.Description.text + " - " + offer;
            info = cc.BoostInfo.gameObject.activeSelf
                ? (cc.BoostInfo.ChargeText.text.StartsWith("Charged in") ? "charging" : cc.BoostInfo.ChargeText.text) + ", " + cc.BoostInfo.UsesText.text
                : "hidden";
        }
        look("item", item, true);
        look("boost info", info, false);
        look("collection sponsor", cc != null && cc.SponsorContainer.activeSelf ? "sponsor art shown" : null, true);
    }

    /// <summary>Each credit line or logo as it is spawned at the bottom of the screen.</summary>
    private void credits()
    {
        BCreditTextScroll scroll = Object.FindObjectOfType<BCreditTextScroll>();
        if (scroll == null) { creditItems.Clear(); return; }
        for (int i = 0; i < scroll.transform.childCount; i++)
        {
            Transform child = scroll.transform.GetChild(i);
            if (!child.name.EndsWith("(Clone)") || !creditItems.Add(child.gameObject)) continue;
            Text text = child.GetComponent<Text>();
            lines.Add("[credits] " + child.name.Replace("(Clone)", "") + (text != null ? ": " + text.text : ""));
        }
    }

    /// <summary>The backdrop, particle and scaffolding tiles behind the world, the blinking lights
    /// and how far the parallax layers have drifted against the camera.</summary>
    private void scenery(Camera _cam)
    {
        BBackgroundPicker picker = _cam == null ? null : _cam.GetComponent<BBackgroundPicker>();
        if (picker == null) { look("scenery", null, false); return; }
        string backdrop = "none", lit = "", particles = "";
        int scaffolds = 0;
        GameObject backdropObj = null;
        // A new scene's camera shows its scenery anew.
        if (_cam != lastCam) { lastCam = _cam; last.Remove("scenery"); }
        for (int i = 0; i < _cam.transform.childCount; i++)
        {
            Transform child = _cam.transform.GetChild(i);
            if (child.GetComponent<BParallaxWithCamMovement>() == null) continue;
            if (child.GetComponent<BScaffoldingTiler>() != null) scaffolds = child.childCount;
            else
            {
                // The backdrop holds its environment's particles; it shows once they are laid, a frame after it.
                Transform tiler = child.GetComponentInChildren<BParticlesTiler>().transform;
                if (tiler.childCount == 0) continue;
                particles = tiler.childCount + " " + tiler.GetChild(0).name.Replace("(Clone)", "");
                backdrop = child.name.Replace("(Clone)", "");
                backdropObj = child.gameObject;
                foreach (BLightsBlinker b in child.GetComponentsInChildren<BLightsBlinker>())
                {
                    foreach (GameObject l in b.LightsToBlink) if (l.activeSelf) lit += l.name + " ";
                }
            }
        }
        look("scenery", backdrop == "none" ? null : backdrop + " backdrop, " + particles + " tiles, " + scaffolds + " scaffolding tiles", true);
        // Printed once per backdrop: when its lights first differ from how they started.
        if (!ReferenceEquals(backdropObj, lightsBackdrop)) { lightsBackdrop = backdropObj; lightsStart = lit; last.Remove("lights"); }
        else if (backdropObj != null && lit != lightsStart) look("lights", backdrop + " lights blink", true);
        GameObject rig = GameObject.FindGameObjectWithTag("Scaffolding");
        drift("parallax", rig, "scaffolding drifted to y=", 100f);
    }

    /// <summary>Prints where the object has moved each time it is _step further than last printed
    /// (a camera shake does not print); a new object starts silently.</summary>
    private void drift(string _key, GameObject _go, string _text, float _step)
    {
        if (_go == null) { drifts.Remove(_key); return; }
        float y = _go.transform.localPosition.y;
        if (!drifts.TryGetValue(_key, out (GameObject go, float y) was) || was.go != _go) drifts[_key] = (_go, y);
        else if (System.Math.Abs(y - was.y) >= _step)
        {
            drifts[_key] = (_go, y);
            lines.Add("[" + _key + "] " + _text + round(y, _step));
        }
    }

    private static string round(float _v, float _step) => (System.Math.Round(_v / _step) * _step + 0.0).ToString(CultureInfo.InvariantCulture);

    private static string colour(Color _c) =>
        string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", _c.r, _c.g, _c.b);
}
