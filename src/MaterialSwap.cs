/*
 * Gives a renderer one material picked at random from a list, and does nothing when either is
 * missing.
 */
using UnityEngine;
using System.Collections.Generic;


public class MaterialSwap : MonoBehaviour
{
	public List<Material> materials;
	public Renderer rendererToSwap;

	public void RandomSwap()
	{
		if (materials.Count > 0 && rendererToSwap)
		{
			int rand = Random.Range(0, materials.Count);
			rendererToSwap.material = materials[rand];
		}
	}
}
