/*
 * Sprays particles around transforms that other scripts register in public lists. It keeps itself
 * as a static singleton so registrants can find it. Two repeating timers started in Awake emit
 * every 0.2 seconds for the powerup lists. PowerupControl adds a billboard to the sparkle list,
 * and to the sunburst list for some types, and removes it again. Null or destroyed entries are
 * skipped, not pruned.
 */
using UnityEngine;
using System.Collections.Generic;

public class GemParticleManager : MonoBehaviour {

	public List<Transform> gemsToSparkle;
	public List<Transform> powerupsToSparkle;
	public List<Transform> powerupsToSunburst;
	public static GemParticleManager instance;

	private ParticleEmitter gemParticleEmitter;
	private ParticleEmitter[] powerupParticleEmitters;
	private bool twist;

	void Awake() {
		instance = this;
		gemParticleEmitter = transform.GetComponent<ParticleEmitter>();
		// GetComponentsInChildren also returns this object's own emitter, so sunbursts use it too.
		powerupParticleEmitters = transform.GetComponentsInChildren<ParticleEmitter>();
		Reset();
						
		InvokeRepeating("DoPowerupSunbursts", 0.0f, 0.2f);
		InvokeRepeating("DoPowerupSparkles", 0.0f, 0.2f);
	}
	
	/// <summary>
	/// Only the two sparkle lists are replaced; powerupsToSunburst keeps its entries.
	/// </summary>
	public void Reset() {
		gemsToSparkle = new List<Transform>();
		powerupsToSparkle = new List<Transform>();
	}

	void DoGemSparkles() {
		for (int i = 0; i < gemsToSparkle.Count; i++) {
			// Only even indices emit, so with six gems only entries 0, 2 and 4 sparkle.
			if (i % 2 == 0 && gemParticleEmitter && gemsToSparkle[i] != null)
				gemParticleEmitter.Emit(
                    gemsToSparkle[i].position + new Vector3(Random.Range(-0.3f,0.3f),Random.Range(-0.3f,0.3f),Random.Range(-0.3f,0.3f)),
                    Vector3.up * 0.5f, 0.4f, 0.75f, Color.white);
		}
	}
	
	/// <summary>
	/// Each registered transform gets one particle from every emitter, at a random point within
	/// half a unit on each axis, sized 0.3 to 0.8, living 3 seconds.
	/// </summary>
	void DoPowerupSunbursts() {
		for (int i = 0; i < powerupsToSunburst.Count; i++) {
			if (powerupParticleEmitters.Length > 0 && powerupsToSunburst[i] != null) {
				foreach (ParticleEmitter p in powerupParticleEmitters) {
					p.Emit(
						powerupsToSunburst[i].position + new Vector3(
							Random.Range(-0.5f, 0.5f),
							Random.Range(-0.5f, 0.5f),
							Random.Range(-0.5f, 0.5f)
						),
						Vector3.up, 
						Random.Range(0.3f, 0.8f), 
						3.0f, 
						Color.white
					);
				}
			}
		}
	}
	
	void DoPowerupSparkles() {
		for (int i = 0; i < powerupsToSparkle.Count; i++) {
			if (gemParticleEmitter && powerupsToSparkle[i] != null) {
				gemParticleEmitter.Emit(
					powerupsToSparkle[i].position + new Vector3(
						Random.Range(-0.5f,0.5f),
						Random.Range(-0.5f,0.5f),
						Random.Range(-0.5f,0.5f)
					),
					Vector3.up, 0.6f, 0.75f, Color.white
				);					
			}
		}
	}
}
