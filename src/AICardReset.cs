/*
 * Records the local position at Start so ForceReset can restore it.
 */
using UnityEngine;

public class AICardReset : MonoBehaviour {

	internal Vector3 cache;

	void Start () {
		cache = transform.localPosition;
	}

	public void ForceReset () {
		transform.localPosition = cache;
	}
}
