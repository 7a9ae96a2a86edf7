/*
 * A static registry that maps an enum key to a scene object. Any script can then look up that
 * object through mapping.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectFinder : MonoBehaviour {
	public enum ObjectName {
		GirlfriendAnimation,
		HouseAnimation,
		WindowSmash,
		Tiles,
		TutorialTriggers,
		Pool,
		ClothesDrop,
		AccessoryPool,
		RingDestination,
		WindowNotSmash
	};
	
	public ObjectName myKey;
	public static Dictionary<ObjectName, GameObject> mapping = new Dictionary<ObjectName, GameObject>();
	
	void Awake() {
		// The first object registered under a key keeps it; later ones with the same key are
		// ignored.
		if (!mapping.ContainsKey(myKey))
			mapping.Add(myKey, gameObject);
	}
	
	void OnDestroy() {
		// The key is removed even if it maps to a different object than this one.
		if (mapping.ContainsKey(myKey))
			mapping.Remove(myKey);
	}
}
