/*
 * Holds an audio clip; its Start and collision handlers are empty.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour {
	public AudioClip soundToPlay;

	void Start () {
	
	}
	
	void OnCollisionEnter(Collision collider){
	}
}
