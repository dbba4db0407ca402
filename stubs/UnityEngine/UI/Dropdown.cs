// Stand-in for the engine's UnityEngine.UI.Dropdown: a list of options with the chosen index.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    /// <summary>
    /// A drop-down list; its options and chosen index are kept.
    /// </summary>
    public class Dropdown : Selectable
    {
        /// <summary>
        /// One entry of the list.
        /// </summary>
        public class OptionData
        {
            public OptionData(string _text)
            {
                text = _text;
            }

            public string text { get; set; }
        }

        public List<OptionData> options { get; } = new List<OptionData>();

        /// <summary>Index of the chosen option.</summary>
        public int value { get; set; }

        /// <summary>Updates the shown caption to the chosen option; nothing is shown here.</summary>
        public void RefreshShownValue()
        {
        }
    }
}
