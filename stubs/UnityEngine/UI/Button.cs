// Stand-in for the engine's UnityEngine.UI.Button: a push button (its click wiring is done by the host).
namespace UnityEngine.UI
{
    /// <summary>
    /// A push button. What a click calls is wired by the scene, here by the host.
    /// </summary>
    public class Button : Selectable
    {
    }
}
