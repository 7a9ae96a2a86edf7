/*
 * Swaps the renderer's material for the assigned high-detail one when the object wakes. Because
 * the device check below always returns false, the swap runs whenever a renderer, its material and
 * highDefMaterial are all present.
 */
using UnityEngine;

public class HighDefCheck : MonoBehaviour {
    public Material highDefMaterial;
	// Use this for initialization
	void Awake () 
    {
        if (isShittyDevice()) return;
        // All three must be non-null; a missing renderer or material leaves the object unchanged.
        if (gameObject.GetComponent<Renderer>() && gameObject.GetComponent<Renderer>().material && highDefMaterial)
        {
            gameObject.GetComponent<Renderer>().material = highDefMaterial;
        }
	}

    bool isShittyDevice()
    {

        return false;
        
    }
}
