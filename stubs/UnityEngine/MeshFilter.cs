// Stand-in for the engine's UnityEngine.MeshFilter: the component that holds an object's mesh.
namespace UnityEngine
{
    /// <summary>
    /// Holds the mesh of its object.
    /// </summary>
    public class MeshFilter : Component
    {
        /// <summary>The mesh; the same one as <see cref="sharedMesh"/> here.</summary>
        public Mesh mesh
        {
            get { return sharedMesh; }
            set { sharedMesh = value; }
        }

        public Mesh sharedMesh { get; set; }
    }
}
