/*
 * Declares an empty MonoBehaviour that does not derive from GameOverAdProvider.
 */
using UnityEngine;

public class TruckAdProvider : MonoBehaviour {
	
}
