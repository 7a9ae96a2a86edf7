/*
 * An empty MonoBehaviour with no fields or methods; attaching it adds no behaviour.
 */
using UnityEngine;

public class TruckAds : MonoBehaviour {
	
}
