using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class CombineMeshes : MonoBehaviour {

	void Awake() {
		// grab our transform
		Transform myTransform = transform;
		// grab our mesh filter
		MeshFilter filter = GetComponent<MeshFilter>();
		// reset our transform
		transform.position = Vector3.zero;
		transform.rotation = Quaternion.identity;
		
		// grab all the mesh filters from our children
		MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
		
		// ready our combine array
		CombineInstance[] combine = new CombineInstance[meshFilters.Length];
		
		// go through each child and store the necessary data
		for(int i = 0; i < meshFilters.Length; i++) {
			combine[i].mesh = meshFilters[i].sharedMesh;
			combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
			// we don't need you
			meshFilters[i].gameObject.active = false;
		}
		
		// grab our mesh filter and set it to a new mesh
		GetComponent<MeshFilter>().mesh = new Mesh();
		
		// combine away
		GetComponent<MeshFilter>().mesh.CombineMeshes(combine);
		
		// save ourselves
		gameObject.active = true;

        filter.transform.localPosition = Vector3.zero;
	}
}
