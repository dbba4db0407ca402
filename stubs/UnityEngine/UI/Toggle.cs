// Stand-in for the engine's UnityEngine.UI.Toggle: an on/off switch.
namespace UnityEngine.UI
{
    /// <summary>
    /// An on/off switch; its state is kept.
    /// </summary>
    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }
}
