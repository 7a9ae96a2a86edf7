/*
 * MonoBehaviour with empty Start and Update; it holds no state.
 */
using UnityEngine;

public class VersusGameHandler : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
