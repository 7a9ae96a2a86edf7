/*
 * Recolours a mesh by writing one of several preset colours to every vertex. Awake prepares a full
 * vertex-colour array for each colour, so UpdateColor only swaps in a cached array.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeshColorizer : MonoBehaviour {
	
	private MeshFilter meshFilter;
	public List<Color> possibleColors;
	private Color[] vertexColors;
	private Color usingColor;

	Dictionary<Color,Color[]> colorsToArrays = new Dictionary<Color,Color[]>();
	
	// Use this for initialization
	void Awake() {
		meshFilter = GetComponent<MeshFilter>();
		
		foreach(Color c in possibleColors){
			// Each array is as long as the mesh's vertex count. Repeated colours in possibleColors
			// make Dictionary.Add throw.
			vertexColors = initColorArray(c, meshFilter.mesh.vertexCount);
			colorsToArrays.Add(c,vertexColors);
		}
	}
	
	Color[] initColorArray(Color c, int count) {
		Color[] array = new Color[count];
		for (int i = 0; i < count; i++)
			array[i] = c;
		return array;
	}
	
	public void UpdateColor() {
		// The integer Random.Range excludes its upper bound, so any index in the list can be
		// chosen.
		usingColor = possibleColors[Random.Range(0, possibleColors.Count)];
		
		if(meshFilter && meshFilter.mesh && colorsToArrays[usingColor] != null) {
			meshFilter.mesh.colors = colorsToArrays[usingColor];
		} else if (meshFilter == null) {
		}
	}
}
