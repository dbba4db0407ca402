using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class BDebugCharSelectDropdown : MonoBehaviour
{
    private Dropdown charSelectDropdown;

    private void Awake()
    {
        // Get the dropdown this script is attached to
        charSelectDropdown = GetComponent<Dropdown>();

        // Clear all of its options
        charSelectDropdown.options.Clear();

        // Get all values in the Skins enum and read their titles as strings
        var allSkins = System.Enum.GetValues(typeof(Skin)).Cast<Skin>();

        // For each, add it to the dropdown's options
        foreach (Skin skin in allSkins)
        {
            // Options follow the enum's declaration order, so an option's index matches the value
            // order.
            charSelectDropdown.options.Add (new Dropdown.OptionData(skin.ToString()));
        }

        // Find the index of the Player's current skin
        for (int i = 0; i < charSelectDropdown.options.Count; i++)
        {
            // If it equals this option, update the dropdown to say this option is the selected one
            if (charSelectDropdown.options[i].text.Equals(Player.CurrentSkin.ToString()))
            {
                // Set that option as the selected one if it's the Player's current skin
                charSelectDropdown.value = i;
                charSelectDropdown.RefreshShownValue();
            }
        }
    }

    public void UpdateSkin()
    {
        Player.EquipSkinIfUnlocked((Skin) charSelectDropdown.value);
    }

}
