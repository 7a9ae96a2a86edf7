/*
 * Keeps this object and its children alive across scene loads.
 */
using UnityEngine;

public class ObjectPersist : MonoBehaviour {
  void Awake() {
    // just taking top level objects out of the DontDestroyOnLoad scene
    DontDestroyOnLoad( transform.gameObject );
  }
}
