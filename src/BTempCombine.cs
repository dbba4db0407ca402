/*
 * Merges all child meshes, placed by their world matrices, into one new mesh on this object and
 * deactivates the source objects.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class BTempCombine : MonoBehaviour {
	void Start() {
		// combine children
        MeshFilter[] meshFilters = (GetComponentsInChildren<MeshFilter>());
        CombineInstance[] combine = new CombineInstance[meshFilters.Length];
        for (int i = 0; i < meshFilters.Length; i++)
        {
            combine[i].mesh = meshFilters[i].sharedMesh;
            combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
            meshFilters[i].gameObject.SetActive(false);
        }

        transform.GetComponent<MeshFilter>().mesh = new Mesh();
        transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
        // GetComponentsInChildren includes this object's own MeshFilter, so the loop deactivates
        // it too; this re-enables it.
        transform.gameObject.SetActive(true);
	}
}
