// Stand-in for 2D Toolkit's tk2dCamera: only the native resolution the game reads.
using UnityEngine;

/// <summary>
/// The pixel-perfect camera's settings. The host sets <see cref="NativeResolution"/> when it
/// adds one; a scene without it makes the callers fall back to their defaults.
/// </summary>
public class tk2dCamera : MonoBehaviour
{
    public Vector2 NativeResolution;
}
