// Stand-in for the engine's UnityEngine.Matrix4x4: only carried from Transform.localToWorldMatrix into CombineInstance.
namespace UnityEngine
{
    /// <summary>
    /// A transform matrix. Nothing is drawn, so it holds no values.
    /// </summary>
    public struct Matrix4x4
    {
    }
}
