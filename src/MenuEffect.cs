/*
 * Base for pooled menu effects; the pools live in static dictionaries keyed by GameObject name and
 * are shared by every subclass.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class MenuEffect : MonoBehaviour {
	private int poolSize = 4;
	public static Dictionary<string, List<MenuEffect> > effectsPool = new Dictionary<string, List<MenuEffect>>();
	public static Dictionary<string, int> effectsPoolIdx = new Dictionary<string, int>();
		
	/// <summary>
	/// Only the first Init for a name builds the pool: 4 renamed clones plus this object, so 5
	/// entries. Renaming removes the "(Clone)" suffix so the clones share the key.
	/// </summary>
	public void Init(Transform parent) {
		if (!effectsPool.ContainsKey(name)) {
			effectsPool[name] = new List<MenuEffect>();
			effectsPoolIdx[name] = 0;
			for (int i = 0; i < poolSize; i++) {
				MenuEffect effect = Instantiate<MenuEffect>(this);
				effect.transform.parent = parent;
				effect.transform.localScale = transform.localScale;
				effect.name = name;
				effect.Init();
				effectsPool[name].Add(effect);
			}
			Init();
			effectsPool[name].Add(this);
		}
	}
	
	public bool PlayEffect(Vector3 target, string msg, Vector3 startLocation) {
		if (!effectsPool.ContainsKey(name)) {
			Debug.LogError("Effect not in pool");
			return false;
		}
		
		// Round-robin: with 5 entries, the sixth call wraps back to entry 0, which is Reset before
		// it plays again.
		if (effectsPoolIdx[name] >= effectsPool[name].Count) {
			effectsPoolIdx[name] = 0;
		}
		
		effectsPool[name][effectsPoolIdx[name]].Reset();
		effectsPool[name][effectsPoolIdx[name]].PlayEffectNow(target, msg, startLocation);

		++effectsPoolIdx[name];
		return true;
	}
	
	public abstract void Init();
	public abstract void Reset();
	public abstract void PlayEffectNow(Vector3 location, string message, Vector3 startLocation);
}
