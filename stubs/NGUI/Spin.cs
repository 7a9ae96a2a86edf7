// Stand-in for NGUI's Spin (this project's copy, with doSpin): turns its transform by rotationsPerSecond while doSpin is set.
using UnityEngine;

public class Spin : MonoBehaviour
{
	public Vector3 rotationsPerSecond = new Vector3(0f, 0.1f, 0f);
	public bool doSpin = true;

	protected void Update()
	{
		if (doSpin) transform.localRotation = transform.localRotation * Quaternion.Euler(rotationsPerSecond * (Time.deltaTime * 360f));
	}
}
