// Stand-in for the engine's UnityEngine.UI.Selectable: the base of UI controls the player can press.
namespace UnityEngine.UI
{
    /// <summary>
    /// A control that can be made non-interactable.
    /// </summary>
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }
}
