// Stand-in for the engine's UnityEngine.Input and KeyCode: key presses come from Engine.PressKey.
namespace UnityEngine
{
    /// <summary>
    /// Keyboard input (the Android back button is Escape).
    /// </summary>
    public static class Input
    {
        /// <summary>True during the frame after the host pressed the key.</summary>
        public static bool GetKeyDown(KeyCode _key) => Engine.keysDown.Contains(_key);
    }

    /// <summary>
    /// Keys.
    /// </summary>
    public enum KeyCode
    {
        Escape = 27,
    }
}
