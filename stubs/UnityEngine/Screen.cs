// Stand-in for the engine's UnityEngine.Screen: the device screen, fixed at 1152 x 2048 pixels.
namespace UnityEngine
{
    /// <summary>
    /// Size of the screen in pixels: the portrait size the gameplay camera settings assume.
    /// </summary>
    public static class Screen
    {
        public static int width => 1152;
        public static int height => 2048;
    }
}
