// Stand-in for the engine's UnityEngine.CombineInstance: one mesh and its matrix, input of Mesh.CombineMeshes.
namespace UnityEngine
{
    /// <summary>
    /// A mesh to merge and where it sits.
    /// </summary>
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }
}
