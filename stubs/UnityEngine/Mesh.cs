// Stand-in for the engine's UnityEngine.Mesh: geometry that is never drawn here.
namespace UnityEngine
{
    /// <summary>
    /// A mesh without geometry: nothing is drawn.
    /// </summary>
    public class Mesh : Object
    {
        /// <summary>Merges the given meshes into this one; with no geometry kept, nothing changes.</summary>
        public void CombineMeshes(CombineInstance[] _combine)
        {
        }
    }
}
