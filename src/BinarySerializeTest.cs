using UnityEngine;

public class BinarySerializeTest : MonoBehaviour {

	// Use this for initialization
	void Start () {
		float test = 184.12f;
		Debug.Log("Before serializing: " + test.ToString());
		Debug.Log("After serializing: " + FloatPacker.UnpackTime(FloatPacker.PackTime(test)));
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
